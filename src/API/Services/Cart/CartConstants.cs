/*
 * Holds the local element names shared by the cart request builders and response parsers. Each
 * name is combined with the service namespace through XName.Get, which matches names
 * case-sensitively, so every value must match the service's spelling exactly.
 */
namespace eBay.Common.eBay.API.Services.Cart
{
    public class CartConstants
    {
        public const string kLineItemInput = "lineItemInput";
        public const string kLineItemIdentifier = "lineItemIdentifier";
        /// <summary>
        /// Used both as a child of lineItemIdentifier and as an error's domain field.
        /// </summary>
        public const string kDomain = "domain";
        public const string kBaseIdentifier = "baseIdentifier";
        public const string kExtendedIdentifier = "extendedIdentifier";
        public const string kRequestedQuantity = "requestedQuantity";
        /// <summary>
        /// Parsed as the cart element under cartResponse or shippingResponse.
        /// </summary>
        public const string kCart = "cart";
        public const string kCartIdentifier = "cartIdentifier";
        public const string kBuyer = "buyer";
        public const string kUserIdentifier = "userIdentifier";
        public const string kGroup = "group";
        public const string kLineItem = "lineItem";
        public const string kTitle = "title";
        public const string kQuantity = "quantity";
        public const string kPrice = "price";
        public const string kCheckoutAllowedUntilDate = "checkoutAllowedUntilDate";
        public const string kAttribute = "attribute";
        public const string kAvailableShippingService = "availableShippingService";
        public const string kShippingServiceIdentifier = "shippingServiceIdentifier";
        public const string kShippingServiceName = "shippingServiceName";
        public const string kShippingServiceToken = "shippingServiceToken";
        /// <summary>
        /// The constant's casing differs from its value, which is "shippingServiceCategory".
        /// </summary>
        public const string kShippingserviceCategory = "shippingServiceCategory";
        public const string kLineItemPurchaseStatus = "lineItemPurchaseStatus";
        public const string kTax = "tax";
        public const string kSalesTaxAmount = "salesTaxAmount";
        public const string kSalesTaxPercent = "salesTaxPercent";
        public const string kShippingIncludedInTax = "shippingIncludedInTax";
        public const string kAvailablePaymentMethod = "availablePaymentMethod";
        public const string kPaymentMethodName = "paymentMethodName";
        public const string kProblemStatus = "problemStatus";
        public const string kStatus = "status";
        public const string kSeller = "seller";
        public const string kTotalSummary = "totalSummary";
        public const string kPriceSubtotal = "priceSubtotal";
        public const string kTaxSubtotal = "taxSubtotal";
        public const string kTotal = "total";
        public const string kPaymentStatus = "paymentStatus";
        public const string kCartGroupIdentifier = "cartGroupIdentifier";
        public const string kSelectedShippingService = "selectedShippingService";
        /// <summary>
        /// The default element name in AddressToNode, and the optional cart child read by
        /// CartFromNode.
        /// </summary>
        public const string kAddress = "address";
        public const string kSavingsAmount = "savingsAmount";
        /// <summary>
        /// The value is "incentiveTotal", not "incentiveSubtotal", and TotalSummaryFromNode reads
        /// it into IncentiveTotal.
        /// </summary>
        public const string kIncentiveSubtotal = "incentiveTotal";
        public const string kShippingSubtotal = "shippingSubtotal";
        public const string kInsuranceSubtotal = "insuranceSubtotal";
        public const string kAdjustmentsSubtotal = "adjustmentsSubtotal";
        public const string kShippingCost = "shippingCost";
        public const string kDeliveryDateMin = "deliveryDateMin";
        public const string kDeliveryDateMax = "deliveryDateMax";
        public const string kDeliveryDateMaxSpecified = "deliveryDateMaxSpecified";
        public const string kDeliveryDateMinSpecified = "deliveryDateMinSpecified";
        /// <summary>
        /// Holds zero or more error elements that OperationErrorsFromNode maps.
        /// </summary>
        public const string kOperationErrors = "operationErrors";
        public const string kError = "error";
        public const string kErrorId = "errorId";
        public const string kSeverity = "severity";
        public const string kCategory = "category";
        public const string kMessage = "message";
        /// <summary>
        /// Serves both the request's payment method parameters and the parameters inside an error,
        /// each carrying an unqualified name attribute.
        /// </summary>
        public const string kParameter = "parameter";
        public const string kEntityDomain = "entityDomain";
        public const string kNativeErrorCode = "nativeErrorCode";
        public const string kNativeErrorMsg = "nativeErrorMsg";
        public const string kReturnURL = "returnURL";
        public const string kPaymentToken = "paymentToken";
        public const string kBillingAddress = "billingAddress";
        public const string kErrorURL = "errorURL";
        public const string kPaymentMethod = "paymentMethod";
        public const string kPaymentMethodParameters = "paymentMethodParameters";
        public const string kItemShippingService = "itemShippingService";
        public const string kCartLineItemIdentifier = "cartLineItemIdentifier";
        /// <summary>
        /// These two values begin with an uppercase letter, unlike the other constants; a lookup
        /// using them matches only that exact casing.
        /// </summary>
        public const string kShippingService = "ShippingService";
        public const string kApplyIncentive = "ApplyIncentive";
        public const string kIncentiveCodesToApply= "incentiveCodesToApply";

    }
}
