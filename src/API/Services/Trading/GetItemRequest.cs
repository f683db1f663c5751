using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetItemRequest : EbayTradingRequest
    {
        // 'GetItem' requests an auction's complete 'ItemObj' information.
        #region Declaration

        private string _itemID;
        private string _transactionID;

        private bool _includeWatchCount;
        private bool _includeItemCompatibilityList;
        private bool _includeTaxTable;

        public string ItemID 
        { 
            get { return _itemID; } 
            set { _itemID = value; } 
        }

        public bool IncludeWatchCount
        {
            get { return _includeWatchCount; }
            set { _includeWatchCount = value; }
        }

        public bool IncludeItemCompatibilityList
        {
            get { return _includeItemCompatibilityList; }
            set { _includeItemCompatibilityList = value; }
        }

        public bool IncludeTaxTable
        {
            get { return _includeTaxTable; }
            set { _includeTaxTable = value; }
        }

        public string TransactionID
        {
            get { return _transactionID; }
            set { _transactionID = value; }
        }

        /// <summary>
        /// This is applicable to multi-variant items
        /// to indicate that we care about a particular variant
        /// 
        /// This requires knowledge of the selected variant's 'VariationSpecifics'
        /// in the response from GetItem with IncludeVariations = true.
        /// 
        /// If IncludeVariations = false then only one variation will be in the response
        /// and there is no need to assert a CurrentVariant.
        /// </summary>
        public Variation CurrentVariation { get; set; }

        #endregion

        #region Constructors

        public GetItemRequest(string itemID) 
            : base("GetItemRequest") 
        {
            verb = "GetItem";
            ResponseClass=typeof(GetItemResponse);
            _itemID = itemID;
           
        }
        #endregion

        #region Override
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("ItemID", _itemID);
            // The detail level is always sent and cannot be changed through this class.
            AddNodeToXmlBodyRootNode("DetailLevel","ItemReturnAttributes");

            // The optional flags are written only when true, so a false value omits the element
            // rather than sending false.
            if (_includeWatchCount == true)
                AddNodeToXmlBodyRootNode("IncludeWatchCount", true);

            if (_includeItemCompatibilityList == true)
                AddNodeToXmlBodyRootNode("IncludeItemCompatibilityList", true);

            if (_includeTaxTable == true)
                AddNodeToXmlBodyRootNode("IncludeTaxTable", true);

            // The transaction id is included only when it is non-empty.
            if (!String.IsNullOrEmpty(_transactionID))
                AddNodeToXmlBodyRootNode("TransactionID", _transactionID);

            // Allow the user to specify a 'CurrentVariation' which would be required
            // (Within their code) to know which variation they are shopping for.
            // We already have the values to send!
            if (CurrentVariation != null)
            {
                // The selected variation is sent as a specifics node in the request namespace; it
                // is left out when no node can be built.
                XElement variationNode = VariationSpecificsToNode(CurrentVariation, _serviceNS);
                if (variationNode != null)
                    AddNodeToXmlBodyRootNode(variationNode);
            }
        }
        #endregion Override
    }
}
