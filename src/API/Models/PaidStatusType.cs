/*
 * Detailed payment states, numbered implicitly from None as 0 to Disputed as 25 and serialized
 * under their XmlEnum names.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum PaidStatusType
    {
        /// <summary>
        /// The default value, so a field that is never assigned reads as None.
        /// </summary>
        [XmlEnum("None")]
        None,
        /// <summary>
        /// NoPaymentFailure is 1 here but 4 in PaymentStatusType, and BuyerCreditCardFailed is 2
        /// here but 1 there.
        /// </summary>
        [XmlEnum("NoPaymentFailure")]
        NoPaymentFailure,
        [XmlEnum("BuyerCreditCardFailed")]
        BuyerCreditCardFailed,
        [XmlEnum("BuyerECheckBounced")]
        BuyerECheckBounced,
        [XmlEnum("BuyerFailedPaymentReportedBySeller")]
        BuyerFailedPaymentReportedBySeller,
        [XmlEnum("BuyerHasNotCompletedCheckout")]
        BuyerHasNotCompletedCheckout,
        [XmlEnum("EscrowPaymentCancelled")]
        EscrowPaymentCancelled,
        [XmlEnum("MarkedAsPaid")]
        MarkedAsPaid,
        [XmlEnum("PaymentHold")]
        PaymentHold,
        /// <summary>
        /// NotPaid is 9 and Paid is 10 here, but 4 and 1 in PaidStatusGenericType, so casting a
        /// number from one enum to the other lands on a different state; converting between them
        /// has to go through the names.
        /// </summary>
        [XmlEnum("NotPaid")]
        NotPaid,
        [XmlEnum("Paid")]
        Paid,
        [XmlEnum("PaidCOD")]
        PaidCOD,
        [XmlEnum("PaidWithEscrow")]
        PaidWithEscrow,
        [XmlEnum("PaidWithPaisaPay")]
        PaidWithPaisaPay,
        [XmlEnum("PaidWithPaisaPayEscrow")]
        PaidWithPaisaPayEscrow,
        [XmlEnum("PaidWithPayPal")]
        PaidWithPayPal,
        [XmlEnum("PaisaPayNotPaid")]
        PaisaPayNotPaid,
        [XmlEnum("PaymentPending")]
        PaymentPending,
        [XmlEnum("PaymentPendingWithEscrow")]
        PaymentPendingWithEscrow,
        [XmlEnum("PaymentPendingWithPaisaPay")]
        PaymentPendingWithPaisaPay,
        [XmlEnum("PaymentPendingWithPaisaPayEscrow")]
        PaymentPendingWithPaisaPayEscrow,
        [XmlEnum("PaymentPendingWithPayPal")]
        PaymentPendingWithPayPal,
        /// <summary>
        /// Refunded is 22 here and 3 in PaidStatusGenericType.
        /// </summary>
        [XmlEnum("Refunded")]
        Refunded,
        [XmlEnum("WaitingForCODPayment")]
        WaitingForCODPayment,
        [XmlEnum("PartiallyPaid")]
        PartiallyPaid,
        [XmlEnum("Disputed")]
        Disputed
    }
}
