namespace eBay.Common.eBay.API.Services.Trading {
    #region

    using System;
    using System.Linq;
    using System.Xml.Linq;

    using Models;

    using Support;

    #endregion

    /// <summary>
    /// Class GetItemTransactionsResponse used as the respons from calling the eBay service class.
    /// </summary>
    public class GetItemTransactionsResponse : EbayTradingResponse {
        #region Constructors

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the item transaction for buyer.
        /// </summary>
        /// <param name="buyerId">The buyer identifier.</param>
        /// <returns>ItemTransaction.</returns>
        public ItemTransaction GetItemTransactionForBuyer(string buyerId) {
            // Returns null when the buyer id is null or empty, when the response has no
            // TransactionArray or no children, when no transaction belongs to the buyer, and when
            // more than one does.
            ItemTransaction result = null;
            if (string.IsNullOrEmpty(buyerId)) {
                return result;
            }
            var transArrayElement = this.contentNode.Element(this.serviceNS + "TransactionArray");
            if (transArrayElement != null && transArrayElement.HasElements) {
                XElement matchedTransaction = null;
                XElement buyerElement = null;

                var transactionList = transArrayElement.Descendants(this.serviceNS + "Transaction");
                if (transactionList != null) {
                    foreach (var transaction in transactionList) {
                        //check buyer id of the transaction to make sure it is from this buyer.
                        buyerElement = transaction.Element(this.serviceNS + "Buyer");
                        if (buyerElement != null) {
                            string id = buyerElement.GetChildString(this.serviceNS + "UserID");
                            // The comparison is ordinal and case-sensitive, so "Buyer1" does not
                            // match "buyer1".
                            if (!string.IsNullOrEmpty(id) && id.Equals(buyerId)) {
                                // A second match for the same buyer makes the result ambiguous, so
                                // the first match is dropped and the search stops; the caller then
                                // gets null rather than an arbitrary one of them.
                                if (matchedTransaction != null) {
                                    matchedTransaction = null;
                                    break;
                                }
                                matchedTransaction = transaction;
                            }
                        }
                    }
                }
                if (matchedTransaction != null) {
                    result = new ItemTransaction();
                    this.ToItemTransaction(matchedTransaction, ref result);
                }
            }
            return result;
        }

        /// <summary>
        /// Updates the item transaction.
        /// </summary>
        /// <param name="itemTransaction">The item transaction.</param>
        public void UpdateItemTransaction(ref ItemTransaction itemTransaction) {
            // Fills the caller's object from the first Transaction only, in document order; with
            // no TransactionArray the object is left untouched.
            var transArrayElement = this.contentNode.Element(this.serviceNS + "TransactionArray");
            if (transArrayElement != null && transArrayElement.HasElements) {
                var transactionList = transArrayElement.Descendants(this.serviceNS + "Transaction");
                if (transactionList != null) {
                    var transactionElement = transactionList.FirstOrDefault();
                    this.ToItemTransaction(transactionElement, ref itemTransaction);
                }
            }
        }

        /// <summary>
        /// Gets the latest item transaction.
        /// </summary>
        /// <returns>ItemTransaction.</returns>
        public ItemTransaction GetLatestItemTransaction() {
            ItemTransaction result = null;
            var transArrayElement = this.contentNode.Element(this.serviceNS + "TransactionArray");
            if (transArrayElement != null && transArrayElement.HasElements) {
                XElement matchedTransaction = null;
                // Holds the newest CreatedDate seen so far; transactions without a readable
                // CreatedDate are never chosen.
                DateTime? createdDate = null;
                var transactionList = transArrayElement.Descendants(this.serviceNS + "Transaction");
                if (transactionList != null) {
                    foreach (var transaction in transactionList) {
                        var element = transaction.GetChildDateTime(this.serviceNS, "CreatedDate");
                        if (element.HasValue) {
                            if (createdDate.HasValue) {
                                // Using "<= 0" means that on equal dates the first transaction in
                                // document order is kept, e.g. two sales both created at 10:00
                                // keep the earlier element.
                                if (element.Value.CompareTo(createdDate.Value) <= 0) {
                                    continue;
                                }
                            }

                            createdDate = element;
                            matchedTransaction = transaction;
                        }
                    }
                }
                if (matchedTransaction != null) {
                    result = new ItemTransaction();
                    this.ToItemTransaction(matchedTransaction, ref result);
                }
            }
            return result;
        }
        #endregion

        #region Methods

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

                                // if it was refunded already we want to preserve this paid status for ever.
                                // because the raw item will reverse the refund in its payment and order status node.
                                if (paidStatus == PaidStatusType.Refunded) {
                                    itemTransaction.PaidStatus = PaidStatusType.Refunded;
                                }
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
        #endregion
    }
}
