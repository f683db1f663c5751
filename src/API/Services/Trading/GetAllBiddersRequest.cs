/*
 * Builds a GetAllBidders trading call for one item. The constructor sets the verb, the response
 * type and an output selector limited to HighBidder. BuildRequest appends ItemID and CallMode
 * ViewAll after the base body is built.
 */
namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetAllBiddersRequest : EbayTradingRequest
    {
        //
        // 'GetAllBidders' requests an auction's complete 'BidArray;' list.
        //
        #region Declaration

        private string _itemID;

        public string ItemID 
        { 
            get { return _itemID; } 
            set { _itemID = value; } 
        }

        #endregion

        #region Constructors

        public GetAllBiddersRequest(string itemID) 
            : base("GetAllBiddersRequest") 
        {
            verb = "GetAllBidders";
            // The base request uses this type to build the reply object for this call.
            ResponseClass = typeof(GetAllBiddersResponse);

            // Input        
            _itemID = itemID;

            // Output
            OutputSelector = "HighBidder";

           
        }
        #endregion

        #region Override
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("ItemID", _itemID);
            AddNodeToXmlBodyRootNode("CallMode", "ViewAll");
        }
        #endregion Override
    }
}
