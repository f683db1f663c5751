/*
 * Sends a GetMultipleItems call with one ItemID body node for each id in the given list, in list
 * order.
 */
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Services.Shopping
{
    //http://developer.ebay.com/DevZone/shopping/docs/CallRef/GetMultipleItems.html

    public class GetMultipleItemsRequest : EbayShoppingRequest
    {
        #region Properties

        /// <summary>
        /// Must be non-null when BuildRequest runs; an empty list sends no ItemID nodes.
        /// </summary>
        public List<string> ItemIDList { get; set; }
        #endregion

        #region Init

        public GetMultipleItemsRequest(List<string> itemIDs) : base("GetMultipleItemsRequest")
        {
            // defaults
            verb = "GetMultipleItems";
            ResponseClass = typeof(GetMultipleItemsResponse);
            ItemIDList = itemIDs;
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            foreach (var itemID in ItemIDList)
            {
                AddNodeToXmlBodyRootNode("ItemID", itemID); 
            }
        }
        #endregion
    }
}
