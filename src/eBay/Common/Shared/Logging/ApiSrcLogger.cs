/*
 * Decides which API request and response objects the Api source logger lets through, by matching
 * their runtime type names against a list of enabled service names. The list is read and edited as
 * a fixed set of thirteen named on/off flags through GetServicesList and SetServicesList.
 * IsClassLogged consults the same list for each call. LoggingManager routes its API messages
 * through this filter.
 */
using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.Shared.Logging
{
    public class ApiSrcLogger : BaseSrcLogger
    {
        /// <summary>
        /// Holds the service names whose types are logged. It starts empty, so every non-null
        /// object is filtered out until names are added. It is public, so callers can also add
        /// names directly, bypassing SetServicesList.
        /// </summary>
        public List<string> LoggingEnabledList = new List<string>(); 

        public ApiSrcLogger()
        {

        }

        public ApiSrcLogger(LoggingSource inType, string inName)
            : base(inType, inName)
        {
        
        }

        /// <summary>
        /// A null argument counts as logged. Otherwise this is a substring test on the full type
        /// name, not an exact match. With "Cart" enabled, a type named
        /// "Services.Cart.GetCartRequest" matches; a type containing none of the names returns
        /// false.
        /// </summary>
        public bool IsClassLogged(object inRequestOrResponse)
        {
            if (inRequestOrResponse == null)
                return true;

            string typeName = inRequestOrResponse.GetType().ToString();

            foreach (var item in LoggingEnabledList)
            {
                if (typeName.Contains(item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always returns the same thirteen names in a fixed order. Each flag uses exact list
        /// membership. A name added outside this set still affects IsClassLogged but never appears
        /// here.
        /// </summary>
        public List<NameValue<bool>> GetServicesList()
        {
            List<NameValue<bool>> list = new List<NameValue<bool>>();

            list.Add(new NameValue<bool>("AddressBook", this.LoggingEnabledList.Contains("AddressBook")));
            list.Add(new NameValue<bool>("UserAuthentication", this.LoggingEnabledList.Contains("UserAuthentication")));
            list.Add(new NameValue<bool>("Cart", this.LoggingEnabledList.Contains("Cart")));
            list.Add(new NameValue<bool>("CommonMobileApp", this.LoggingEnabledList.Contains("CommonMobileApp")));
            list.Add(new NameValue<bool>("Deals", this.LoggingEnabledList.Contains("Deals")));
            list.Add(new NameValue<bool>("DeviceConfiguration", this.LoggingEnabledList.Contains("DeviceConfiguration")));
            list.Add(new NameValue<bool>("Finding", this.LoggingEnabledList.Contains("Finding")));
            list.Add(new NameValue<bool>("FindingUser", this.LoggingEnabledList.Contains("FindingUser")));
            list.Add(new NameValue<bool>("MobileDeviceNotification", this.LoggingEnabledList.Contains("MobileDeviceNotification")));
            list.Add(new NameValue<bool>("Other", this.LoggingEnabledList.Contains("Other")));
            list.Add(new NameValue<bool>("Shopping", this.LoggingEnabledList.Contains("Shopping")));
            list.Add(new NameValue<bool>("Tracking", this.LoggingEnabledList.Contains("Tracking")));
            list.Add(new NameValue<bool>("Trading", this.LoggingEnabledList.Contains("Trading")));

            return list;
        }

        /// <summary>
        /// A null list is ignored. Each entry adds its name when true and not present, or removes
        /// it when false. Repeated names are never added twice, and entries with any name are
        /// accepted.
        /// </summary>
        public void SetServicesList(List<NameValue<bool>> services)
        {
            if (services != null)
            {
                foreach (var item in services)
                {
                    if (item.Value && !this.LoggingEnabledList.Contains(item.Name))
                    {
                        this.LoggingEnabledList.Add(item.Name);
                    }
                    else if (!item.Value && this.LoggingEnabledList.Contains(item.Name))
                    {
                        this.LoggingEnabledList.Remove(item.Name);
                    }
                }
            }
        }
    }
}
