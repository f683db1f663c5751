/*
 * Reads a FindPopularItems reply into a list of MyEbayItem objects. SetupFromResponse runs the
 * base setup and then, only when content is ready, ProcessResponse. ProcessResponse walks each
 * Item under ItemArray, converts it with ToMyEbayItem and tags it as a popular item. ResultList is
 * created when the first Item node is seen, so a reply with no items leaves it null.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using System.Collections.Generic;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class FindPopularItemsResponse : EbayShoppingResponse
    {
        #region Structs

        /// <summary>
        /// Stays null when the reply has no ItemArray or no Item nodes under it.
        /// </summary>
        public List<MyEbayItem> ResultList { get; set; }

        #endregion

        #region SetupFromResponse
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
                ProcessResponse();
        }
        #endregion

        #region ProcessResponse
        internal override void ProcessResponse()
        {
            XElement itemArray = contentNode.Element(serviceNS + "ItemArray");
            if (itemArray == null)
                return;
            IEnumerable<XElement> itemList = itemArray.Elements(serviceNS + "Item");

            foreach (XElement itemNode in itemList)
            {
                if (ResultList == null)
                    ResultList = new List<MyEbayItem>();

                var item = ToMyEbayItem(itemNode);
                item.ItemOrigin = ItemOriginType.PopularItems;

                if (item != null)
                    ResultList.Add(item);
            }
        }

        /// <summary>
        /// Will create a MyEbayItem.
        /// URC and URU from finding may have something similar, but typed differently. 
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private MyEbayItem ToMyEbayItem(XElement element)
        {
            if (element == null)
                return null;

            XNamespace ns = EbayConstants.BaseResultServiceNamespace;
            string tempStr;

            MyEbayItem item = new MyEbayItem();

            // Without a Site node, the item is assigned the currently configured site.
            XElement site = element.Element(ns + "Site");
            if (site != null)
            {
                item.SiteId = EbaySettings.Instance.SiteIdFromSiteCode(site.Value);
            }
            else
            {
                item.SiteId = EbaySettings.Instance.CurrentSiteId;
            }


            item.Id = element.GetChildString(ns + "ItemID");
            item.Title = element.GetChildString(ns + "Title");

            item.WatchCount = element.GetChildInteger(ns + "WatchCount"); 
            item.ViewCount = element.GetChildInteger(ns + "HitCount");   // may be "-1" for non personal items

            tempStr = element.GetChildString(ns + "ListingType");
            item.ListingType = EnumMapper.ToListingType(tempStr);

            tempStr = element.GetChildString(ns + "TimeLeft");
            item.TimeLeft = ParseUtils.ParseTimeLeft(tempStr);

            item.ThumbPictureUrl = element.GetChildString(ns + "GalleryURL");
            item.CurrentPrice = ModelBuilder.ToAmountType(element.Element(ns + "CurrentPrice"));
            item.ConvertedCurrentPrice = ModelBuilder.ToAmountType(element.Element(ns + "ConvertedCurrentPrice"));

            // HACK
            if (item.CurrentPrice == null && item.ConvertedCurrentPrice != null && EbaySettings.Instance.CurrentSite.CurrencyId == item.ConvertedCurrentPrice.CurrencyID)
            {
                // When no CurrentPrice came back, the converted price stands in for it. This
                // happens only if its currency matches the current site's currency, so a price in
                // another currency is never shown as the listed one.
                item.CurrentPrice = item.ConvertedCurrentPrice;
            }

            item.BidCount = element.GetChildInteger(ns + "BidCount");
            item.BuyItNowPrice = ModelBuilder.ToAmountType(element.Element(ns + "BuyItNowPrice"));

            // Shipping comes only from ShippingCostSummary. When the summary carries a cost, the
            // item gets a single non-pickup option holding that cost; otherwise no option list is
            // created.
            var shippingCostSummary = element.Element(ns + "ShippingCostSummary");
            if (shippingCostSummary != null)
            {
                // Unknown is passed as the fallback for a missing or unrecognized shipping type.
                item.ShippingType = shippingCostSummary.GetChildString(ns + "ShippingType").ToShippingType(ShippingTypes.Unknown);
                AmountType shippingServiceCost = ModelBuilder.ToAmountType(shippingCostSummary.Element(serviceNS + "ShippingServiceCost"));
                if (shippingServiceCost != null)
                {
                    item.MyEbayShippingServiceOptions = new List<MyEbayShippingServiceOption>();
                    var so = new MyEbayShippingServiceOption();
                    so.ShippingServiceCost = shippingServiceCost;
                    so.LocalPickup = false;
                    item.MyEbayShippingServiceOptions.Add(so);
                }
            }

            return item;
        }
        #endregion

    }
}
