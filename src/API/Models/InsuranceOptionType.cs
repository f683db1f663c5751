/*
 * Insurance choices whose XML names equal the member names; Unknown is 0 and therefore the
 * default.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum InsuranceOptionType
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("IncludedInShippingHandling")]
        IncludedInShippingHandling,
        [XmlEnum("Optional")]
        Optional,
        [XmlEnum("Required")]
        Required
    }
}
