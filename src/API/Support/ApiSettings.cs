/*
 * Holds service endpoint URLs and, for some services, matching version strings, as a data
 * contract. Every property carries [DataMember] with no explicit name, so DataContractSerializer
 * writes and reads each one under its property name. A value missing from the input is left null.
 */
using System.Linq;
using System.Runtime.Serialization;

using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace eBay.Common.eBay.API.Support
{
    /// <summary>
    /// Renaming a property changes its serialized name, so existing serialized settings would no
    /// longer fill it unless the attribute is given the old Name.
    /// </summary>
    [DataContract]
    public class ApiSettings
    {
        #region Key control settings from server

        [DataMember]
        public string UserAuthenticationServiceUrl
        {
            get;
            set;
        }

        [DataMember]
        public string TradingServiceUrl
        {
            get;
            set;
        }
        /// <summary>
        /// Version strings exist only for Trading, Shopping, Finding, Finding user settings and
        /// mobile tracking; the other services have a URL alone. Versions are free strings and
        /// nothing here checks their format.
        /// </summary>
        [DataMember]
        public string TradingServiceVersion
        {
            get;
            set;
        }

        [DataMember]
        public string ShoppingServiceUrl
        {
            get;
            set;
        }
        [DataMember]
        public string ShoppingServiceVersion
        {
            get;
            set;
        }

        [DataMember]
        public string FindingServiceUrl
        {
            get;
            set;
        }
        [DataMember]
        public string FindingServiceVersion
        {
            get;
            set;
        }
        /// <summary>
        /// Kept apart from FindingServiceUrl, so the two Finding endpoints can be set
        /// independently.
        /// </summary>
        [DataMember]
        public string FindingServiceSecuredUrl
        {
            get;
            set;
        }

        [DataMember]
        public string FindingUserSettingsServiceUrl
        {
            get;
            set;
        }
        [DataMember]
        public string FindingUserSettingsServiceVersion
        {
            get;
            set;
        }

        [DataMember]
        public string DeviceNotificationUrl
        {
            get;
            set;
        }
        [DataMember]
        public string DeviceConfigurationUrl
        {
            get;
            set;
        }

        [DataMember]
        public string AddressBookServiceUrl
        {
            get;
            set;
        }

        [DataMember]
        public string CartServicesUrl
        {
            get;
            set;
        }

        [DataMember]
        public string CommonMobileAppSvcUrl
        {
            get;
            set;
        }

        [DataMember]
        public string DealFeedUrl
        {
            get;
            set;
        }

        [DataMember]
        public string DealFinderFeedUrl
        {
            get;
            set;
        }

        [DataMember]
        public string ListingDraftingServiceUrl
        {
            get;
            set;
        }

        [DataMember]
        public string ProductServiceUrl
        {
            get;
            set;
        }

        // Auto Complete
        [DataMember]
        public string AutoCompleteQueryServiceUrl
        {
            get;
            set;
        }

        // PayPal
        [DataMember]
        public string PayPalGmAdapterUrl
        {
            get;
            set;
        }

        // Mobile tracking
        [DataMember]
        public string MobileTrackingServiceUrl
        {
            get;
            set;
        }

        [DataMember]
        public string MobileTrackingServiceVersion
        {
            get;
            set;
        }
        // Remote MyEbay
        [DataMember]
        public string MyEbayApplicationServiceUrl
        {
            get;
            set;
        }
        #endregion

    }
}
