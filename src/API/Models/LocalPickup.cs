/*
 * A three-way pickup answer; CannotBeDetermined is 0, so an unset value means undetermined rather
 * than No.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum LocalPickup
    {
        [XmlEnum("CannotBeDetermined")]
        CannotBeDetermined,
        [XmlEnum("No")]
        No,
        [XmlEnum("Yes")]
        Yes
    }
}
