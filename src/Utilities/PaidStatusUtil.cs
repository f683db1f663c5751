/*
 * Maps detailed paid-status values onto a few generic groups and derives a paid or not-paid flag
 * from that grouping.
 */
using eBay.Common.eBay.API.Models;
using System;

namespace eBay.Common.eBay.Utilities
{
    public class PaidStatusUtil
    {
        /// <summary>
        /// Only the NotPaid group counts as unpaid, so Pending, Refunded and None all return true;
        /// e.g. PaymentPending gives Pending and therefore true.
        /// </summary>
        public static Boolean GetIsPaidByStatus(PaidStatusType status)
        {
            PaidStatusGenericType generic = GetPaidGenericStatusByStatus(status);
            switch (generic)
            {
                case PaidStatusGenericType.NotPaid:
                    return false;

                default:
                    return true;
            }
        }

        public static PaidStatusGenericType GetPaidGenericStatusByStatus(PaidStatusType status)
        {
            // Failed, bounced, cancelled or unfinished payments collapse into NotPaid, the pending
            // variants into Pending, and the paid or marked-as-paid variants into Paid.
            switch (status)
            {
                case PaidStatusType.BuyerCreditCardFailed:
                case PaidStatusType.BuyerECheckBounced:
                case PaidStatusType.BuyerFailedPaymentReportedBySeller:
                case PaidStatusType.BuyerHasNotCompletedCheckout:
                case PaidStatusType.EscrowPaymentCancelled:
                case PaidStatusType.NotPaid:
                case PaidStatusType.PaisaPayNotPaid:
                    return PaidStatusGenericType.NotPaid;

                case PaidStatusType.PaymentPending:
                case PaidStatusType.PaymentPendingWithEscrow:
                case PaidStatusType.PaymentPendingWithPaisaPay:
                case PaidStatusType.PaymentPendingWithPaisaPayEscrow:
                case PaidStatusType.PaymentPendingWithPayPal:
                    return PaidStatusGenericType.Pending;


                case PaidStatusType.MarkedAsPaid:
                case PaidStatusType.Paid:
                case PaidStatusType.PaidCOD:
                case PaidStatusType.PaidWithEscrow:
                case PaidStatusType.PaidWithPaisaPay:
                case PaidStatusType.PaidWithPaisaPayEscrow:
                case PaidStatusType.PaidWithPayPal:
                    return PaidStatusGenericType.Paid;

                case PaidStatusType.Refunded:
                    return PaidStatusGenericType.Refunded;

                // Any status with no case here maps to None, which GetIsPaidByStatus treats as
                // paid.
                default:
                    return PaidStatusGenericType.None;
            }
        }
    }
}
