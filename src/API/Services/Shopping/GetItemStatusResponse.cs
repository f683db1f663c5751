/*
 * Reads the status of one item (bids, prices, Buy It Now and time left) from a GetItemStatus reply
 * and copies it onto an existing EbayItem. SetupFromResponse parses only when content is ready.
 * Parse reads the first Item node into nullable properties, and UpdateItem writes the values that
 * are present over the caller's item.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using System;
using System.Linq;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class GetItemStatusResponse : EbayShoppingResponse
    {
        #region Properties

        /// <summary>
        /// All values stay null when the reply has no Item node.
        /// </summary>
        public string ItemId { get; protected set; }
        public int? BidCount { get; protected set; }
        public AmountType BuyItNowPrice { get; protected set; }
        public bool? BuyItNowAvailable { get; protected set; }
        public AmountType CurrentPrice { get; protected set; }
        public AmountType ConvertedCurrentPrice { get; protected set; }

        public TimeSpan? TimeLeft { get; protected set; }
 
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
            // Only the first Item node in the reply is read; a reply with none leaves the values unset.
            var itemContents = from itemContent in contentNode.Descendants(serviceNS + "Item")
                select itemContent;

            if (itemContents.Any())
                Parse(itemContents.First());
        }

        protected void Parse(XElement node)
        {
            ItemId = node.GetChildString(serviceNS + "ItemID");

            // The nullable getters leave a missing node as null, which UpdateItem treats as no
            // change.
            BidCount = node.GetChildIntegerNullable(serviceNS + "BidCount");
            BuyItNowPrice = ModelBuilder.ToAmountType(node.Element(serviceNS + "BuyItNowPrice"));
            BuyItNowAvailable = node.GetChildBoolNullable(serviceNS + "BuyItNowAvailable");

            CurrentPrice = ModelBuilder.ToAmountType(node.Element(serviceNS + "CurrentPrice"));
            ConvertedCurrentPrice = ModelBuilder.ToAmountType(node.Element(serviceNS + "ConvertedCurrentPrice"));

            XElement timeLeft = node.Element(serviceNS + "TimeLeft");
            // Empty TimeLeft text is skipped, so TimeLeft stays null rather than being parsed.
            if (timeLeft != null && !string.IsNullOrEmpty(timeLeft.Value))
            {
                TimeLeft = ParseUtils.ParseTimeLeft(timeLeft.Value);
            }
        }


        #endregion

        #region Misc
        /// <summary>
        /// Only values that are present overwrite the item, with one exception: a missing
        /// BuyItNowAvailable sets the flag to false.
        /// </summary>
        public void UpdateItem(EbayItem item)
        {
            if (item == null)
                return;

            if (BidCount != null)
                item.BidCount = BidCount.Value;

            // Prices are assigned only when they differ, by Equals, from the item's current
            // amount.
            if (BuyItNowPrice != null && !BuyItNowPrice.Equals(item.BuyItNowPrice))
                item.BuyItNowPrice = BuyItNowPrice;

            if (BuyItNowAvailable != null)
                item.BuyItNowAvailable = BuyItNowAvailable.Value;
            else
                item.BuyItNowAvailable = false;
    
            if (CurrentPrice != null && !CurrentPrice.Equals(item.CurrentPrice))
                item.CurrentPrice = CurrentPrice;

            if (ConvertedCurrentPrice != null && !ConvertedCurrentPrice.Equals(item.ConvertedCurrentPrice))
                item.ConvertedCurrentPrice = ConvertedCurrentPrice;

            // TimeLeft changes only when the reply carried one.
            if (TimeLeft != null && TimeLeft != null)
                item.TimeLeft = TimeLeft.Value;
        }

        #endregion
    };

}
