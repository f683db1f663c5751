/*
 * Extracts single ItemTransaction objects from a GetItemTransactions reply, reading Transaction
 * elements under TransactionArray in the inherited contentNode using the inherited serviceNS
 * namespace. Each public method picks one Transaction element: the only one for a given buyer, the
 * first in document order, or the one with the latest CreatedDate. It then hands that element to
 * the inherited ToItemTransaction to fill an ItemTransaction. Nothing is cached, so each call
 * searches the XML again.
 */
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
            // Stays null for an empty buyerId, a missing or childless TransactionArray, no
            // matching buyer, or more than one matching buyer.
            ItemTransaction result = null;
            if (string.IsNullOrEmpty(buyerId)) {
                return result;
            }
            var transArrayElement = this.contentNode.Element(this.serviceNS + "TransactionArray");
            if (transArrayElement != null && transArrayElement.HasElements) {
                XElement matchedTransaction = null;
                XElement buyerElement = null;

                // Descendants searches every depth below TransactionArray, so nested Transaction
                // elements count as well as direct children.
                var transactionList = transArrayElement.Descendants(this.serviceNS + "Transaction");
                if (transactionList != null) {
                    foreach (var transaction in transactionList) {
                        //check buyer id of the transaction to make sure it is from this buyer.
                        buyerElement = transaction.Element(this.serviceNS + "Buyer");
                        if (buyerElement != null) {
                            string id = buyerElement.GetChildString(this.serviceNS + "UserID");
                            // string.Equals here is ordinal and case-sensitive, so a UserID of
                            // "Alice" does not match a buyerId of "alice".
                            if (!string.IsNullOrEmpty(id) && id.Equals(buyerId)) {
                                // A second match for the same buyer clears the first and stops the
                                // loop, so the result is null rather than an arbitrary
                                // transaction. For example, two Transactions with UserID "bob"
                                // give null for "bob".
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
            // Fills the caller's object from only the first Transaction in document order and
            // ignores any later ones. The object is left untouched when TransactionArray is
            // missing or has no child elements.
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
                DateTime? createdDate = null;
                var transactionList = transArrayElement.Descendants(this.serviceNS + "Transaction");
                if (transactionList != null) {
                    foreach (var transaction in transactionList) {
                        // A Transaction whose CreatedDate cannot be read as a DateTime is skipped
                        // and can never be chosen.
                        var element = transaction.GetChildDateTime(this.serviceNS, "CreatedDate");
                        if (element.HasValue) {
                            if (createdDate.HasValue) {
                                // Only a strictly later date replaces the current pick, so ties
                                // keep the earlier element. For dates 10:00, 12:00 and 12:00, the
                                // first 12:00 Transaction wins.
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
    }
}
