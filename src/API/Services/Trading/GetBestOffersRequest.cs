/*
 * Builds a GetBestOffers call that asks for full detail and offers of every status. The item
 * filter is optional, so a request built with the parameterless constructor and no ItemID is not
 * tied to one item.
 */
using System;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetBestOffersRequest : EbayTradingRequest
    {
        #region Declaration
        public string ItemID { get; set; }
        #endregion

        #region Constructors
        public GetBestOffersRequest()
            : base("GetBestOffersRequest")
        {
            verb = "GetBestOffers";
            ResponseClass = typeof(GetBestOffersResponse);
        }

        public GetBestOffersRequest(string itemid) : this()
        {
            ItemID = itemid;
        }
        #endregion

        #region Override
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("DetailLevel", "ReturnAll");
            AddNodeToXmlBodyRootNode("BestOfferStatus", "All");
            // A null or empty ItemID leaves the ItemID element out of the body entirely.
            if (!String.IsNullOrEmpty(ItemID))
            {
                AddNodeToXmlBodyRootNode("ItemID", ItemID);
            }
        }
        #endregion Override

    }
}
