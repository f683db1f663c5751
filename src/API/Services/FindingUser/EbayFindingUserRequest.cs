#region Using Directives

using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    /// <summary>
    /// Base class for eBay Finding (UserSettings) ApiRequest
    /// </summary>
    public class EbayFindingUserRequest : EbaySoaRequest
    {
        /// <summary>
        /// Basic constructor
        /// </summary>
        public EbayFindingUserRequest() : base("http://www.ebay.com/marketplace/search/v1/services")
        {
            // These SOA settings feed the headers built by the base request. The app name goes
            // under a SECURITY header, which GetHeaders masks when logging.
            soaServiceName = "FindingUserSettingsService";
            soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";
			soaResponseDataFormat = "XML";
            soaApiVersion = EbaySettings.Instance.FindingUserSettingsServiceVersion;

            // Indicate that this service require recalling with
            // new user token and triggers new auth token process
            // during service call.
            iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
            // The user IAF token is sent with every call, so these operations only work for a
            // signed-in user.
            requiresIAFTokenRef = true;
        }

        /// <summary>
        /// Returns the ApiUrl used to issue the request.
        /// </summary>
        internal override string ApiUrl()
        {
            return EbaySettings.Instance.FindingUserSettingsServiceUrl;
        }

        /// <summary>
        /// Build the request
        /// </summary>
        internal override void BuildRequest()
        {
            // The root element is named after the operation. For example, "saveFavoriteSearch"
            // gives "saveFavoriteSearchRequest". Subclasses must set soaOperationName before
            // calling this.
            _rootNode = new XElement(_serviceNS + (soaOperationName + "Request"));
            BuildXmlBodyAsXmlDocument();
        }
    }
}
