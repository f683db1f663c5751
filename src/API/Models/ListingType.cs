/*
 * Listing formats named as they appear in XML; members such as Chinese and Half keep those names
 * unchanged. Unknown is 0 and the default.
 */
using System.Xml.Serialization;
namespace eBay.Common.eBay.API.Models
{
    public enum ListingType
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("AdType")]
        AdType,
        [XmlEnum("Chinese")]
        Chinese,
        [XmlEnum("FixedPriceItem")]
        FixedPriceItem,
        [XmlEnum("LeadGeneration")]
        LeadGeneration,
        [XmlEnum("PersonalOffer")]
        PersonalOffer,
        [XmlEnum("Half")]
        Half,
        [XmlEnum("Classified")]
        Classified
    }
}
