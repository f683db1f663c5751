/*
 * Sends a GetSingleItem call for one item id, always flagged as a mobile client, with an optional
 * IncludeSelector listing extra parts to return. The selector is built from the Include flags when
 * BuildRequest runs. WaitToParseResponse tells GetSingleItemResponse whether to build its own Item
 * or leave the data for UpdateItem.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/GetSingleItem.html

    public class GetSingleItemRequest : EbayShoppingRequest
    {
        #region Properties

        public bool IncludeDetails { get; set; }
        public bool IncludeDescription { get; set; }
        public bool IncludeShippingCosts { get; set; }
        public bool IncludeItemSpecifics { get; set; }
        public bool IncludeVariations { get; set; }
        public string ItemID { get; set; }

        /// <summary>
        /// Defaults to true, which makes the response skip building Item in ProcessResponse.
        /// </summary>
        public bool WaitToParseResponse { get; set; }

        #endregion

        #region Init

        public GetSingleItemRequest(string itemID)
            : base("GetSingleItemRequest")
        {
            // defaults
            verb = "GetSingleItem";
            ResponseClass = typeof(GetSingleItemResponse);
            ItemID = itemID;
            WaitToParseResponse = true;
        }

        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("ItemID", ItemID);
            AddNodeToXmlBodyRootNode("MobileClient", true);

            // An empty selector leaves the node out, so with no Include flag set the default reply
            // is asked for.
            string selector = GetIncludeSelector();
            if (!string.IsNullOrEmpty(selector))
            {
                AddNodeToXmlBodyRootNode("IncludeSelector", selector);
            }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Joins the set flags with commas in a fixed order: Details, Description, ShippingCosts,
        /// ItemSpecifics, Variations. With IncludeDescription and IncludeVariations set the result
        /// is "Description,Variations"; with no flag set it is empty.
        /// </summary>
        private string GetIncludeSelector()
        {
            string selector = string.Empty;

            if (IncludeDetails)
            {
                selector += "Details";
            }

            if (IncludeDescription)
            {
                if (!string.IsNullOrEmpty(selector))
                    selector += ",";

                selector += "Description";
            }

            if (IncludeShippingCosts)
            {
                if (!string.IsNullOrEmpty(selector))
                    selector += ",";

                selector += "ShippingCosts";
            }

            if (IncludeItemSpecifics)
            {
                if (!string.IsNullOrEmpty(selector))
                    selector += ",";

                selector += "ItemSpecifics";
            }

            if (IncludeVariations)
            {
                if (!string.IsNullOrEmpty(selector))
                    selector += ",";

                selector += "Variations";
            }


            return selector;
        }
        #endregion
    }
}
