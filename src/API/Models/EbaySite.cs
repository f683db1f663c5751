/*
 * Describes one eBay site, covering its names, identifiers, web addresses, image file names,
 * currency, units and feature switches, with no logic of its own.
 */
using System.Runtime.Serialization;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Under a data contract only members marked DataMember are serialized, so a new property needs
    /// the attribute to survive a round trip.
    /// </summary>
    [DataContract]
    public class EbaySite
    {
        // -----------------------------------------------------------------------------------------------------

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string IsoCode { get; set; }

        /// <summary>
        /// Uses the same EbaySiteId type that FindingItem uses for its SiteId.
        /// </summary>
        [DataMember]
        public EbaySiteId Id { get; set; }

        [DataMember]
        public string Domain { get; set; }

        [DataMember]
        public string SearchCompleteUrlBase { get; set; }

        [DataMember]
        public string LogoFileName { get; set; }

        [DataMember]
        public string FlagFileName { get; set; }

        [DataMember]
        public string CurrencyId { get; set; }

        /// <summary>
        /// A plain flag; nothing in this class converts values between unit systems.
        /// </summary>
        [DataMember]
        public bool MetricUnits { get; set; }

        [DataMember]
        public string RegistrationSite { get; set; }

        [DataMember]
        public string ForgotUserIdSite { get; set; }

        [DataMember]
        public string ForgotPasswordSite { get; set; }

        [DataMember]
        public string PayNowUrlFormat { get; set; }

        [DataMember]
        public string PayPalUrl { get; set; }

        [DataMember]
        public string MotorsCategoryId { get; set; }

        [DataMember]
        public string GlobalId { get; set; }

        [DataMember]
        public bool AllowBestOfferTerms { get; set; }

        [DataMember]
        public bool AllowBestOffer { get; set; }

        [DataMember]
        public string ICCC { get; set; }

        [DataMember]
        public string TradingSiteCode { get; set; }

        [DataMember]
        public string CultureName { get; set; }

        [DataMember]
        public string AutoCompleteQueryServiceID { get; set; }

        [DataMember]
        public string DcsPropertyAutofillVersion { get; set; }
    }
}
