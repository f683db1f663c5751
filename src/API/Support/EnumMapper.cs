/*
 * Turns raw status and type strings into the model enums through independent static methods, one
 * per target enum. Each method first checks for null or empty input. It then compares the string
 * ordinally and case-sensitively against known spellings in order, returning on the first match,
 * and several spellings can collapse into one member. No state is shared. Anything unmatched falls
 * to a fixed fallback member or, for shipping types, to a default the caller chooses.
 */
using System;

namespace eBay.Common.eBay.API.Support
{
    using global::eBay.Common.eBay.API.Models;

    public static class EnumMapper
    {
        /// <summary>
        /// Input "Calculated" returns Calculated, but "calculated" fails every ordinal comparison
        /// and returns defaultValue. That is Unknown unless the caller passes another member, so
        /// "calculated".ToShippingType(ShippingTypes.Flat) gives Flat.
        /// </summary>
        public static ShippingTypes ToShippingType(this string value, ShippingTypes defaultValue = ShippingTypes.Unknown)
        {
            // Null and empty strings skip every comparison, so value.Equals is never called on
            // null.
            if (!string.IsNullOrEmpty(value))
            {
                // string.Equals(string) is ordinal and case-sensitive here, and the checks run top
                // to bottom, so the first matching branch decides the result.
                if (value.Equals("Calculated"))
                    return ShippingTypes.Calculated;
                if (value.Equals("CalculatedDomesticFlatInternational"))
                    return ShippingTypes.CalculatedDomesticFlatInternational;
                if (value.Equals("CustomCode"))
                    return ShippingTypes.CustomCode;
                if (value.Equals("Flat"))
                    return ShippingTypes.Flat;
                if (value.Equals("FlatDomesticCalculatedInternational"))
                    return ShippingTypes.FlatDomesticCalculatedInternational;
                if (value.Equals("Free"))
                    return ShippingTypes.Free;
                // Three freight spellings collapse into the single Freight member, so the input
                // spelling cannot be recovered from the result.
                if (value.Equals("Freight") || value.Equals("FreightShipping") || value.Equals("FreightFlat"))
                    return ShippingTypes.Freight;
                if (value.Equals("NotSpecified"))
                    return ShippingTypes.NotSpecified;
                if (value.Equals("FreightFlat"))
                    return ShippingTypes.Freight;
                // A FreePickup input and a Free input give the same result.
                if (value.Equals("FreePickup"))
                    return ShippingTypes.Free;
            }
            // Reached for null, empty or any unmatched string.
            return defaultValue;
        }

        /// <summary>
        /// Only answers whether a service code is in the pickup group. The listed codes, including
        /// LocalDelivery and SG_Delivery, give LocalPickup, and every other code, such as
        /// "UPSGround", gives Unknown. Adding another code to the group means extending this single
        /// condition.
        /// </summary>
        public static ShippingServiceTypes ToShippingServiceType(this string value)
        {
            // A null or empty code counts as Unknown, not as LocalPickup.
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("AT_Pickup") || value.Equals("AU_Pickup") || value.Equals("BEFR_Pickup") || value.Equals("BENL_Pickup") || value.Equals("CA_Pickup") ||
                    value.Equals("CH_Pickup") || value.Equals("DE_Pickup") || value.Equals("ES_Pickup") || value.Equals("FR_Pickup") || value.Equals("FR_RemiseEnMainPropre") ||
                    value.Equals("HK_LocalPickUpOnly") || value.Equals("IT_Pickup") || value.Equals("LocalDelivery") || value.Equals("NL_Pickup") || value.Equals("Pickup") ||
                    value.Equals("PL_Pickup") || value.Equals("SG_Delivery") || value.Equals("SG_LocalPickUpOnly") || value.Equals("TW_SelfPickup") || value.Equals("UK_CollectInPerson"))
                    return ShippingServiceTypes.LocalPickup;
            }
            return ShippingServiceTypes.Unknown;
        }

        /// <summary>
        /// Alternate format names collapse onto a smaller set: "Dutch", "Auction" and
        /// "AuctionWithBIN" all return Chinese, and "StoresFixedPrice" or "StoreInventory" return
        /// FixedPriceItem.
        /// </summary>
        public static ListingType ToListingType(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("Chinese") || value.Equals("Dutch") || value.Equals("Auction") || value.Equals("AuctionWithBIN"))
                    return ListingType.Chinese;
                if (value.Equals("FixedPriceItem") || value.Equals("StoresFixedPrice") || value.Equals("FixedPrice") || value.Equals("StoreInventory"))
                    return ListingType.FixedPriceItem;
                if (value.Equals("AdType") || value.Equals("AdFormat"))
                    return ListingType.AdType;
                if (value.Equals("LeadGeneration"))
                    return ListingType.LeadGeneration;
                if (value.Equals("PersonalOffer"))
                    return ListingType.PersonalOffer;
                if (value.Equals("Half"))
                    return ListingType.Half;
                if (value.Equals("Classified"))
                    return ListingType.Classified;
            }
            return ListingType.Unknown;
        }

        /// <summary>
        /// Three spellings map one-to-one, and anything else, including case variants such as
        /// "optional", returns Unknown.
        /// </summary>
        public static InsuranceOptionType ToInsuranceOptionType(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("Optional"))
                    return InsuranceOptionType.Optional;
                if (value.Equals("Required"))
                    return InsuranceOptionType.Required;
                if (value.Equals("IncludedInShippingHandling"))
                    return InsuranceOptionType.IncludedInShippingHandling;
            }
            return InsuranceOptionType.Unknown;
        }

        /// <summary>
        /// Case-sensitive like the rest, so "VATTax" maps to VATTax but "VatTax" returns Unknown.
        /// </summary>
        public static VatStatusCodeType ToVATStatusCodeType(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("NoVATTax"))
                    return VatStatusCodeType.NoVATTax;
                if (value.Equals("VATExempt"))
                    return VatStatusCodeType.VATExempt;
                if (value.Equals("VATTax"))
                    return VatStatusCodeType.VATTax;
            }
            return VatStatusCodeType.Unknown;
        }

        /// <summary>
        /// Unlike the mappers above, this method and the three below lack the this modifier. They
        /// are called as EnumMapper.ToPaidStatusType(s), not as s.ToPaidStatusType().
        /// </summary>
        public static PaidStatusType ToPaidStatusType(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("NoPaymentFailure"))
                    return PaidStatusType.NoPaymentFailure;
                if (value.Equals("BuyerCreditCardFailed"))
                    return PaidStatusType.BuyerCreditCardFailed;
                if (value.Equals("BuyerECheckBounced"))
                    return PaidStatusType.BuyerECheckBounced;
                if (value.Equals("BuyerFailedPaymentReportedBySeller"))
                    return PaidStatusType.BuyerFailedPaymentReportedBySeller;
                if (value.Equals("BuyerHasNotCompletedCheckout"))
                    return PaidStatusType.BuyerHasNotCompletedCheckout;
                if (value.Equals("EscrowPaymentCancelled"))
                    return PaidStatusType.EscrowPaymentCancelled;
                if (value.Equals("MarkedAsPaid"))
                    return PaidStatusType.MarkedAsPaid;
                if (value.Equals("PaymentHold"))
                    return PaidStatusType.PaymentHold;
                if (value.Equals("NotPaid"))
                    return PaidStatusType.NotPaid;
                if (value.Equals("PaidCOD"))
                    return PaidStatusType.PaidCOD;
                if (value.Equals("PaidWithEscrow"))
                    return PaidStatusType.PaidWithEscrow;
                if (value.Equals("PaidWithPaisaPay"))
                    return PaidStatusType.PaidWithPaisaPay;
                if (value.Equals("PaidWithPaisaPayEscrow"))
                    return PaidStatusType.PaidWithPaisaPayEscrow;
                if (value.Equals("PaidWithPayPal"))
                    return PaidStatusType.PaidWithPayPal;
                if (value.Equals("PaisaPayNotPaid"))
                    return PaidStatusType.PaisaPayNotPaid;
                // Both pending spellings give PaymentPending, so "PaymentInProcess" lands here,
                // while ToPaymentStatusType keeps it as its own PaymentInProcess member.
                if (value.Equals("PaymentPending") || value.Equals("PaymentInProcess"))
                    return PaidStatusType.PaymentPending;
                if (value.Equals("PaymentPendingWithEscrow"))
                    return PaidStatusType.PaymentPendingWithEscrow;
                if (value.Equals("PaymentPendingWithPaisaPay"))
                    return PaidStatusType.PaymentPendingWithPaisaPay;
                if (value.Equals("PaymentPendingWithPaisaPayEscrow"))
                    return PaidStatusType.PaymentPendingWithPaisaPayEscrow;
                // Likewise, "PayPalPaymentInProcess" is folded into PaymentPendingWithPayPal.
                if (value.Equals("PaymentPendingWithPayPal") || value.Equals("PayPalPaymentInProcess"))
                    return PaidStatusType.PaymentPendingWithPayPal;
                if (value.Equals("Refunded"))
                    return PaidStatusType.Refunded;
                if (value.Equals("WaitingForCODPayment"))
                    return PaidStatusType.WaitingForCODPayment;
                if (value.Equals("PartiallyPaid"))
                    return PaidStatusType.PartiallyPaid;
                if (value.Equals("Disputed"))
                    return PaidStatusType.Disputed;
            }
            // None is the fallback here rather than an Unknown member, so a result of None means
            // the input was missing or unrecognised.
            return PaidStatusType.None;
        }

        /// <summary>
        /// Recognises only these six failure and in-process codes. A paid status such as
        /// "PaidWithPayPal", which ToPaidStatusType accepts, returns Unknown here.
        /// </summary>
        public static PaymentStatusType ToPaymentStatusType(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("BuyerCreditCardFailed"))
                    return PaymentStatusType.BuyerCreditCardFailed;
                if (value.Equals("BuyerECheckBounced"))
                    return PaymentStatusType.BuyerECheckBounced;
                if (value.Equals("BuyerFailedPaymentReportedBySeller"))
                    return PaymentStatusType.BuyerFailedPaymentReportedBySeller;
                if (value.Equals("NoPaymentFailure"))
                    return PaymentStatusType.NoPaymentFailure;
                if (value.Equals("PaymentInProcess"))
                    return PaymentStatusType.PaymentInProcess;
                if (value.Equals("PayPalPaymentInProcess"))
                    return PaymentStatusType.PayPalPaymentInProcess;
            }
            return PaymentStatusType.Unknown;
        }

        /// <summary>
        /// Five exact spellings, and "CustomCode" is matched as a literal value like any other.
        /// </summary>
        public static CheckoutStatusType ToCheckoutStatusType(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("BuyerRequestsTotal"))
                    return CheckoutStatusType.BuyerRequestsTotal;
                if (value.Equals("CheckoutComplete"))
                    return CheckoutStatusType.CheckoutComplete;
                if (value.Equals("CheckoutIncomplete"))
                    return CheckoutStatusType.CheckoutIncomplete;
                if (value.Equals("CustomCode"))
                    return CheckoutStatusType.CustomCode;
                if (value.Equals("SellerResponded"))
                    return CheckoutStatusType.SellerResponded;
            }
            return CheckoutStatusType.Unknown;
        }

        /// <summary>
        /// The literal string "None" returns PaymentHoldStatusType.None, whereas null, empty or
        /// unmatched input returns Unknown. This lets callers tell an explicit "None" from a
        /// missing or unrecognised value.
        /// </summary>
        public static PaymentHoldStatusType ToPaymentHoldStatusType(string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                if (value.Equals("CustomCode"))
                    return PaymentHoldStatusType.CustomCode;
                if (value.Equals("MerchantHold"))
                    return PaymentHoldStatusType.MerchantHold;
                if (value.Equals("NewSellerHold"))
                    return PaymentHoldStatusType.NewSellerHold;
                if (value.Equals("None"))
                    return PaymentHoldStatusType.None;
                if (value.Equals("PaymentHold"))
                    return PaymentHoldStatusType.PaymentHold;
                if (value.Equals("PaymentReview"))
                    return PaymentHoldStatusType.PaymentReview;
                if (value.Equals("ReleaseConfirmed"))
                    return PaymentHoldStatusType.ReleaseConfirmed;
                if (value.Equals("Released"))
                    return PaymentHoldStatusType.Released;
                if (value.Equals("ReleaseFailed"))
                    return PaymentHoldStatusType.ReleaseFailed;
                if (value.Equals("ReleasePending"))
                    return PaymentHoldStatusType.ReleasePending;
            }
            return PaymentHoldStatusType.Unknown;
        }



    }
}
