/*
 * Exposes error messages as static properties backed by a second ResW file, with the same lazily
 * created, shared ResourceLoader pattern as CommonStrings but its own loader and file. Each
 * property does a fresh GetString lookup with its own name as the key. EbayErrorHelper reads these
 * properties to replace service error text. It also calls GetString on ResourceManager with a key
 * taken from a response, so keys not listed here can be looked up against this file too.
 */
namespace eBay.Common.eBay.Resources
{
    public class ErrorStrings
    {
        /// <summary>
        /// Get the current resource loader.
        /// </summary>
        static Windows.ApplicationModel.Resources.ResourceLoader resourceLoader;
        /// <summary>
        /// Created on the first read and reused afterwards; it is kept apart from the CommonStrings
        /// loader, so keys here resolve only against this file.
        /// </summary>
        public static Windows.ApplicationModel.Resources.ResourceLoader ResourceLoader
        {
            get
            {
                if (resourceLoader == null)
                {
                    // Make sure this always points to the ResW file under /Strings and NOT /Strings/en-US.
                    resourceLoader = new Windows.ApplicationModel.Resources.ResourceLoader("eBay.Common/ErrorStrings");
                }
                return resourceLoader;
            }
        }

        /// <summary>
        /// Gets the current resource manager (Now for 32-bit UI aggregation code compatibility only).
        /// </summary>
        public static Windows.ApplicationModel.Resources.ResourceLoader ResourceManager
        {
            get
            {
                // Same object as ResourceLoader; EbayErrorHelper uses this name for its lookup by
                // a key taken from a response.
                return ErrorStrings.ResourceLoader;
            }
        }

        /// <summary>
        /// Property names double as keys, so each key in the file must match its literal here.
        /// </summary>
        public static string ErrorTrustAndSafety
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorTrustAndSafety");
            }
        }

        public static string ErrorInvalidUserNameOrPass
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorInvalidUserNameOrPass");
            }
        }

        public static string ErrorQuantity
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorQuantity");
            }
        }

        public static string ErrorHighUsage
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorHighUsage");
            }
        }

        public static string ErrorNetwork
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorNetwork");
            }
        }

        public static string ErrorToken
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorToken");
            }
        }

        public static string ErrorSearchBackend
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorSearchBackend");
            }
        }

        public static string ErrorTimeout
        {
            get
            {
                return ErrorStrings.ResourceManager.GetString("ErrorTimeout");
            }
        }
    }
}
