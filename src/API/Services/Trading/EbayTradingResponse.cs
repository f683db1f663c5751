using System;
using System.Xml.Linq;

using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Error reproting for ebay.trading.versionNNN.dll
    /// The problem with ebay.trading.dll is that it has a Xml namespace that might partially overlap with that
    /// ebay.shopping.dll uses.
    /// The response object has to be able to report an eBay error code as updated by the errors it has found
    /// So far I know that there are error codes that come in form of:
    ///     0
    ///     T5
    /// </summary>
    public class EbayTradingResponse : EbayResponse
    {
        protected bool _haveSetErrorCode;

        public int TradingErrorCode { get; protected set; }

        public bool TokenWasBad { get; protected set; }

        public string UglyErrorKey { get; protected set; }

        public EbayTradingResponse()
            : base("urn:ebay:apis:eBLBaseComponents")
        {
            // It stays false until a non-warning error with a severity is recorded, which lets
            // PostProcessApiError keep the first such error.
            _haveSetErrorCode = false;
        }

        /// <summary>
        /// The trading API uses 'T' as its error prefix
        /// </summary>
        public override string ErrorCodeDescription()
        {
            // A stored code of zero means no qualifying error was recorded, so the base class
            // builds the description with the "T" prefix instead.
            if (TradingErrorCode != 0)
            {
                return String.Format("T{0}", TradingErrorCode);
            }
            else
            {
                return base.ErrorCodeDescription("T");
            }       
        }


        internal override ApiError ProcessErrorNode(XElement node)
        {
            return ProcessErrorNode_Flavor2(node);
        }

        /// <summary>
        /// Concerned about error:
        ///     17470: The token is invalid. Verify that the user's stored token has not been query string
        /// modified stored token itself has not been modified in the database
        /// </summary>
        public override void PostProcessApiError(ApiError inApiError)
        {
            base.PostProcessApiError(inApiError);

            // Only look at Error for the top level Error code
            // Also, there may be multiple top level error codes
            // Once set, the first one will be respected.
            if (_haveSetErrorCode)
                 return;

            // Look for a blank Serverity like:
            // <ebl:ErrorCode>17470</ebl:ErrorCode> // TokenIsInvalid
            // <ebl:Message>The eBay authentication token is invalid.</ebl:Message>
            // <ebl:ErrorParameters ParamID="0">
            //    <ebl:Value>eBay.MyWorld.ebay.token      </ebl:Value>
            // </ebl:ErrorParameters>
            if (String.IsNullOrEmpty(inApiError.Severity))
                return;

            if (inApiError.IsWarningSeverity)
                return;

            // Only an error with a non-empty severity that is not a warning gets here.
            // A code like "T5" is stored as 5; one that is still not a number is stored as 0.
            int errorCode;
            Int32.TryParse((inApiError.ErrorCode ?? "0").TrimStart('T'), out errorCode);
            TradingErrorCode = errorCode;
            // Set only after the code is stored, so later errors in the same reply cannot
            // overwrite the first qualifying one.
            _haveSetErrorCode = true;

            // See if we can make a connection between errors and ebay.UI error keys
            if ((TradingErrorCode == EbayErrorCodes.kInvalidIAFToken )
                || (TradingErrorCode == EbayErrorCodes.kExpiredIAFToken )
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenNotValidError )
                || (TradingErrorCode == EbayErrorCodes.kApplicationNameInvalidError)
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenWasHardExpiredError)
                || (TradingErrorCode == EbayErrorCodes.kTokenInvalidatedError)
                || (TradingErrorCode == EbayErrorCodes.kTokenDoesNotExistError )
                || (TradingErrorCode == EbayErrorCodes.kTokenRevokedError)
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenRevokedByApp))
            {
                // TokenWasBad is only ever set to true here and is never cleared, so one response
                // reports at most one bad-token verdict.
                TokenWasBad = true;
            }
            else if (TradingErrorCode == EbayErrorCodes.kGenericTradingError)
            {
                // So other errors should be tested to see if we can relate them to an RV key
                if (inApiError.ParametersList != null)
                {
                    foreach (Tuple<string, string> paramsTuple in inApiError.ParametersList)
                    {
                        // Only the parameter whose ParamID is "0" is used, and the first match
                        // wins.
                        if (String.Compare(paramsTuple.Item1, "0", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            // The key is built by replacing dots with underscores and
                            // upper-casing; for example "a.b.c" becomes "A_B_C".
                            UglyErrorKey = paramsTuple.Item2.Replace('.', '_');
                            UglyErrorKey = UglyErrorKey.ToUpperInvariant();                            
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Merges one Transaction element into an existing object: most fields fall back to their
        /// current value when the element is absent, so repeated calls refresh rather than reset.
        /// Nothing is written unless the TransactionID is non-empty.
        /// </summary>
        internal void ToItemTransaction(XElement node, ref ItemTransaction itemTransaction) {
            if (node != null) {
                string id = node.GetChildString(this.serviceNS + "TransactionID");
                if (!string.IsNullOrEmpty(id)) {
                    itemTransaction.TransactionId = id;
                    itemTransaction.CreatedDate = node.GetChildDateTime(this.serviceNS, "CreatedDate", itemTransaction.CreatedDate);
                    itemTransaction.PaidTime = node.GetChildDateTime(this.serviceNS, "PaidTime", itemTransaction.PaidTime);
                    itemTransaction.ShippedTime = node.GetChildDateTime(this.serviceNS, "ShippedTime", itemTransaction.ShippedTime);
                    itemTransaction.QuantityPurchased = node.GetChildInteger(this.serviceNS + "QuantityPurchased", itemTransaction.QuantityPurchased);
                    itemTransaction.AmountPaid = node.Element(this.serviceNS + "AmountPaid").ToAmountType(itemTransaction.AmountPaid);
                    itemTransaction.ConvertedAmountPaid = node.Element(this.serviceNS + "ConvertedAmountPaid").ToAmountType(itemTransaction.ConvertedAmountPaid);
                    itemTransaction.TransactionPrice = node.Element(this.serviceNS + "TransactionPrice").ToAmountType(itemTransaction.TransactionPrice);
                    itemTransaction.ConvertedTransactionPrice = node.Element(this.serviceNS + "ConvertedTransactionPrice").ToAmountType(itemTransaction.ConvertedTransactionPrice);
                    itemTransaction.BestOfferSale = node.GetChildBool(this.serviceNS, "BestOfferSale");
                   
                    var statusNode = node.Element(this.serviceNS + "Status");
                    if (statusNode != null) {
                        try {
                            string co = statusNode.GetChildString(this.serviceNS, "CheckoutStatus");
                            string pm = statusNode.GetChildString(this.serviceNS, "PaymentMethodUsed");
                            string hold = statusNode.GetChildString(this.serviceNS, "PaymentHoldStatus");
                            string status = statusNode.GetChildString(this.serviceNS, "eBayPaymentStatus");
                            string complete = statusNode.GetChildString(this.serviceNS, "CompleteStatus");

                            var paymentStatus = EnumMapper.ToPaymentStatusType(status);

                            // Captures the status before this pass so a Refunded state from an
                            // earlier call can be restored at the end of the block.
                            var paidStatus = itemTransaction.PaidStatus;
                            // A payment still in process takes precedence over checkout and
                            // method; those two only count when both are present.
                            if (paymentStatus == PaymentStatusType.PaymentInProcess) {
                                itemTransaction.PaidStatus = PaidStatusType.PaymentPending;
                            } else if (paymentStatus == PaymentStatusType.PayPalPaymentInProcess) {
                                itemTransaction.PaidStatus = PaidStatusType.PaymentPendingWithPayPal;
                            } else if (!string.IsNullOrEmpty(co) && !string.IsNullOrEmpty(pm)) {
                                var coStatus = EnumMapper.ToCheckoutStatusType(co);
                                var pmHoldStatus = EnumMapper.ToPaymentHoldStatusType(hold);

                                if (coStatus == CheckoutStatusType.CheckoutComplete) {
                                    if (pm.Equals("PayPal", StringComparison.CurrentCultureIgnoreCase)) {
                                        itemTransaction.PaidStatus = PaidStatusType.PaidWithPayPal;
                                    } else if (pm.Equals("StandardPayment")) {
                                        // Only the listed hold states count as paid; every other
                                        // hold state is treated as money still held.
                                        switch (pmHoldStatus) {
                                            case PaymentHoldStatusType.Unknown:
                                            case PaymentHoldStatusType.Released:
                                            case PaymentHoldStatusType.ReleaseConfirmed:
                                            case PaymentHoldStatusType.None:
                                                itemTransaction.PaidStatus = PaidStatusType.Paid;
                                                break;
                                            default:
                                                itemTransaction.PaidStatus = PaidStatusType.PaymentHold;
                                                break;
                                        }
                                    }
                                } else {
                                    //CheckoutStatus == Incomplete
                                    if (complete.Equals("Incomplete", StringComparison.CurrentCultureIgnoreCase)) {
                                        // A status the user set to MarkedAsPaid is not replaced by
                                        // the unfinished-checkout state.
                                        if (itemTransaction.PaidStatus != PaidStatusType.MarkedAsPaid) {
                                            itemTransaction.PaidStatus = PaidStatusType.BuyerHasNotCompletedCheckout;
                                        }
                                    }
                                }
                            }

                            // if it was refunded already we want to preserve this paid status for ever.
                            // because the raw item will reverse the refund in its payment and order status node.
                            if (paidStatus == PaidStatusType.Refunded) {
                                itemTransaction.PaidStatus = PaidStatusType.Refunded;
                            }
                        } catch {
                        }
                    }

                    var buyerNode = node.Element(this.serviceNS + "Buyer");
                    if (buyerNode != null) {
                        itemTransaction.Buyer = buyerNode.ToEbayUser(itemTransaction.Buyer);
                    }
                    var shippingDetailsNode = node.Element(this.serviceNS + "ShippingDetails");
                    if (shippingDetailsNode != null) {
                        itemTransaction.IsThirdPartyCheckout = shippingDetailsNode.GetChildBool(this.serviceNS, "ThirdPartyCheckout", itemTransaction.IsThirdPartyCheckout);

                        var salesTaxNode = shippingDetailsNode.Element(this.serviceNS + "SalesTax");
                        if (salesTaxNode != null) {
                            // A zero or negative amount leaves any earlier SalesTax in place; the
                            // currency is taken from AmountPaid, which must be non-null here.
                            var tax = salesTaxNode.GetChildDouble(this.serviceNS, "SalesTaxAmount");
                            if (tax > 0.0d) {
                                itemTransaction.SalesTax = new AmountType(tax, itemTransaction.AmountPaid.CurrencyID);
                            }
                        }
                    }
                    var shippingServiceSelectedNode = node.Element(this.serviceNS + "ShippingServiceSelected");
                    if (shippingServiceSelectedNode != null) {
                        var newShippingCost = shippingServiceSelectedNode.Element(this.serviceNS + "ShippingServiceCost").ToAmountType(null);
                        itemTransaction.ShippingService = shippingServiceSelectedNode.GetChildString(this.serviceNS, "ShippingService", itemTransaction.ShippingService);
                        // For freight, a missing or zero cost in the response keeps the last known
                        // cost; for every other service the new cost, even null, replaces it.
                        if (itemTransaction.ShippingService.ToShippingType() != ShippingTypes.Freight) { //2013/08/23 Added exclude freight and preserve last freight cost.
                            itemTransaction.ShippingCost = newShippingCost;
                        } else {
                            if (AmountType.HasNonZeroValue(newShippingCost)) {
                                itemTransaction.ShippingCost = newShippingCost;
                            }
                        }
                        // The literal "NotSelected" is stored as null so it is not treated as a
                        // real service; local pickup is then computed from the cleaned value.
                        if (itemTransaction.ShippingService == "NotSelected") {
                            itemTransaction.ShippingService = null;
                        }
                        itemTransaction.IsLocalPickup = EnumMapper.ToShippingServiceType(itemTransaction.ShippingService) == ShippingServiceTypes.LocalPickup;
                    } else {
                        //Cannot trust previous values query to the shipping may have changed.
                        itemTransaction.ShippingCost = null;
                        //very important to null this. we do not overwrite it in the shipping detail request above. so we have to set it to null if new status is empty
                        itemTransaction.ShippingService = null;
                    }
                }
            }
        }
    }
}
