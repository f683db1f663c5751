/*
 * Payment failure and progress states, serialized under their XmlEnum names; Unknown is 0 and the
 * default.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum PaymentStatusType
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("BuyerCreditCardFailed")]
        BuyerCreditCardFailed,
        [XmlEnum("BuyerECheckBounced")]
        BuyerECheckBounced,
        [XmlEnum("BuyerFailedPaymentReportedBySeller")]
        BuyerFailedPaymentReportedBySeller,
        /// <summary>
        /// Numbered 4 here but 1 in PaidStatusType; names shared between these enums do not share
        /// numbers.
        /// </summary>
        [XmlEnum("NoPaymentFailure")]
        NoPaymentFailure,
        [XmlEnum("PaymentInProcess")]
        PaymentInProcess,
        [XmlEnum("PayPalPaymentInProcess")]
        PayPalPaymentInProcess
    }
}
