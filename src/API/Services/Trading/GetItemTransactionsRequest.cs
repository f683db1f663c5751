/*
 * Builds a GetItemTransactions call for one item, asking for full detail with the output limited
 * to the TransactionArray. A transaction ID narrows the request to that one transaction; without
 * one, the request asks for a one-day window instead. Both IDs can be changed after construction,
 * because BuildRequest reads the backing fields only when the body is built.
 */
using System;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetItemTransactionsRequest : EbayTradingRequest
    {
        #region Declaration

        private string _itemID;
        private string _transactionID;

        public string ItemID 
        { 
            get { return _itemID; } 
            set { _itemID = value; } 
        }

        public string TransactionID
        {
            get { return _transactionID; }
            set { _transactionID = value; }
        }
        #endregion

        #region Constructors
        public GetItemTransactionsRequest(string itemID
            , string transactionID = null) 
            : base("GetItemTransactionsRequest") 
        {
            verb = "GetItemTransactions";
            ResponseClass=typeof(GetItemTransactionsResponse);

            // OutputSelector trims the reply to the TransactionArray, which the response parses.
            OutputSelector = "TransactionArray";

            _itemID = itemID;
            _transactionID = transactionID;            
        }
        #endregion

        #region Override
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("DetailLevel", "ReturnAll");
            AddNodeToXmlBodyRootNode("ItemID", _itemID); 

            // A null and an empty transaction ID both take the NumberOfDays branch, so an empty
            // string acts like no transaction at all.
            if (!String.IsNullOrEmpty(_transactionID))
            {
                AddNodeToXmlBodyRootNode("TransactionID", _transactionID);
            }
            else
            {
                // eBay backs off if you have an ItemID without TransactionID
                AddNodeToXmlBodyRootNode("NumberOfDays", 1);
            }
        }
        #endregion Override
    }
}
