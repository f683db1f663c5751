/*
 * Shipping cost models serialized by XML name. Unknown (0) is the default and differs from
 * NotSpecified (8), which has to be set explicitly.
 */
using System.Xml.Serialization;
namespace eBay.Common.eBay.API.Models
{
    public enum ShippingTypes
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("Calculated")]
        Calculated,
        [XmlEnum("CalculatedDomesticFlatInternational")]
        CalculatedDomesticFlatInternational,
        [XmlEnum("CustomCode")]
        CustomCode,
        [XmlEnum("Flat")]
        Flat,
        [XmlEnum("FlatDomesticCalculatedInternational")]
        FlatDomesticCalculatedInternational,
        [XmlEnum("Free")]
        Free,
        [XmlEnum("Freight")]
        Freight,
        [XmlEnum("NotSpecified")]
        NotSpecified
    }
}
