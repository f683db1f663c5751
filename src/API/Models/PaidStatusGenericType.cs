/*
 * Coarse paid states; here Paid is 1 and NotPaid is 4, unlike the same names in PaidStatusType, so
 * conversion has to go by name.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum PaidStatusGenericType
    {
        [XmlEnum("None")]
        None,
        [XmlEnum("Paid")]
        Paid,
        [XmlEnum("Pending")]
        Pending,
        [XmlEnum("Refunded")]
        Refunded,
        [XmlEnum("NotPaid")]
        NotPaid
    }
}
