/*
 * Lists checkout states whose XML names match the member names; the numbers are implicit, starting
 * with Unknown as 0.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum CheckoutStatusType
    {
        /// <summary>
        /// Because Unknown is 0, it is what an unassigned field holds.
        /// </summary>
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("BuyerRequestsTotal")]
        BuyerRequestsTotal,
        [XmlEnum("CheckoutComplete")]
        CheckoutComplete,
        [XmlEnum("CheckoutIncomplete")]
        CheckoutIncomplete,
        [XmlEnum("CustomCode")]
        CustomCode,
        [XmlEnum("SellerResponded")]
        SellerResponded
    }
}
