/*
 * Two values only; Unknown, at 0, is what an unset field holds.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum ShippingServiceTypes
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("LocalPickup")]
        LocalPickup
    }
}
