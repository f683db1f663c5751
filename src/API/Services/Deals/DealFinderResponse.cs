/*
 * Reads deal finder items from the Items element into DealFinderItem objects. After the base
 * setup, the reply counts as successful only when Items exists. Each Item with an ItemID becomes
 * one deal, and every price uses the current site's currency.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Deals
{
    
    public class DealFinderResponse : XmlApiResponse
    {
        /// <summary>
        /// Null when the reply has no Items element; an empty list when Items holds no Item with an
        /// ItemID.
        /// </summary>
        public List<DealFinderItem> Deals { get; set; }

        public DealFinderResponse()
            : base("urn:ebay:apis:eBLBaseComponents")
        {}

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady()) { return; }

            // Grab all the deals from the <Items> node
            var itemsNode = contentNode.Element("Items");
            if (itemsNode == null) { return; }

            Ack = "Success";

            // One currency, the current site's, is applied to every amount of every deal.
            var currencyId = EbaySettings.Instance.CurrentSite.CurrencyId;

            // Get The "Item" elements.
            string itemId;
            var deals = new List<DealFinderItem>();

            var items = itemsNode.Elements("Item");
            foreach (var item in items)
            {
                
                // Get the Item ID. Without it, the Deal is really only usefull to Merchants, not us.
                itemId = item.GetChildString(XName.Get("ItemID"));
                if (string.IsNullOrEmpty(itemId))
                {
                    // An Item lacking ItemID is skipped without affecting the others.
                    continue;
                }

                var deal = new DealFinderItem();
                deal.Id = itemId;

                // Populate some basic info, optional values are ignored.
                deal.GalleryURL = item.GetChildString("GalleryURL");

                deal.CurrentPrice = new AmountType(item.GetChildDouble("CurrentPrice"), currencyId);

                deal.ItemName = item.GetChildString("ItemName");

                deal.IsTopRatedSeller = item.GetChildBool("TopRatedSeller");
                deal.ShippingCost = new AmountType(item.GetChildDouble("ShippingServiceCost"), currencyId);

                deal.HasFreeShipping = item.GetChildBool("HasFreeShipping");
                // PercentOff and PositiveFeedbackPercent are kept as raw doubles, unlike the
                // formatted savings text of the deals feed.
                deal.PositiveFeedbackPercent = item.GetChildDouble("PositiveFeedbackPercent");
                // -1 is passed as the default for both Quantity and Score, so a missing value
                // reads differently from zero.
                deal.QuantityAvailable = item.GetChildInteger("Quantity", -1);

                deal.PercentOff = item.GetChildDouble("PercentOff");
                deal.ProductName = item.GetChildString("ProductTitle");
                deal.ProductImageURL = item.GetChildString("ProductImageURL");
                deal.MerchantName = item.GetChildString("Merchant");

                deal.MerchantPrice = new AmountType(item.GetChildDouble("MerchantPrice"), currencyId);
                deal.Score = item.GetChildInteger("Score", -1);

                deals.Add(deal);             
            }

            // Deals is set once, after every Item has been read.
            Deals = deals;
        }


    }
}
