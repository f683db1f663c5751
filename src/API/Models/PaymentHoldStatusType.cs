/*
 * Hold states for a payment. Unknown, at 0, is the default, and None is a separate value (4), so
 * an unset field is not the same as no hold.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum PaymentHoldStatusType
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("CustomCode")]
        CustomCode,
        [XmlEnum("MerchantHold")]
        MerchantHold,
        [XmlEnum("NewSellerHold")]
        NewSellerHold,
        [XmlEnum("None")]
        None,
        /// <summary>
        /// Has the same name as PaidStatusType.PaymentHold (8) but is numbered 5 here.
        /// </summary>
        [XmlEnum("PaymentHold")]
        PaymentHold,
        [XmlEnum("PaymentReview")]
        PaymentReview,
        [XmlEnum("ReleaseConfirmed")]
        ReleaseConfirmed,
        [XmlEnum("Released")]
        Released,
        [XmlEnum("ReleaseFailed")]
        ReleaseFailed,
        [XmlEnum("ReleasePending")]
        ReleasePending
    }
}
