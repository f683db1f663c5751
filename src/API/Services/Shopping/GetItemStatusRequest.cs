/*
 * Sends a GetItemStatus call for one item id. The id comes from the constructor and is written as
 * the ItemID body node after the base body.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/GetItemStatus.html

    public class GetItemStatusRequest : EbayShoppingRequest
    {
        #region Properties

        /// <summary>
        /// Read when BuildRequest runs, so a change made after construction is still sent.
        /// </summary>
        public string ItemID { get; set; }

        #endregion

        #region Init

        public GetItemStatusRequest(string itemID)
            : base("GetItemStatusRequest")
        {
            // defaults
            verb = "GetItemStatus";
            ResponseClass = typeof(GetItemStatusResponse);
            ItemID = itemID;
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("ItemID", ItemID);
        }
        #endregion
    }
}
