/*
 * Holds one search-result listing: its identity and site, listing type, title and images, time
 * left and start time, prices, bids, location and shipping. Derived read-only properties classify
 * the listing type, pick an image, and tell whether the listing starts in the future using
 * TimeManager's eBay-local clock. They also build a per-unit price string. The empty constructor
 * and a non-null EbayItem both set ItemOrigin to Finding.
 */
using System;

using eBay.Common.eBay.DataManagers;

namespace eBay.Common.eBay.API.Models.Finding
{
    public class FindingItem
    {
        // -------------------------------------------------------------------------------------
        // Generic item values
        // -------------------------------------------------------------------------------------

        public string Id { get; set; }
        public EbaySiteId SiteId { get; set; }
        /// <summary>
        /// Its setter is protected, so only this class and derived types can change the origin.
        /// </summary>
        public ItemOriginType ItemOrigin { get; protected set; }

        public ListingType ListingType { get; set; }
        public bool IsAuctionType { get { return ListingType == ListingType.Chinese; } }
        /// <summary>
        /// Chinese is the auction type, FixedPriceItem and PersonalOffer count as fixed price, and
        /// every other ListingType is view-only.
        /// </summary>
        public bool IsFixedPriceType { get { return (ListingType == ListingType.FixedPriceItem || ListingType == ListingType.PersonalOffer); } }
        public bool IsViewOnlyType // No "buy it now"
        {
            get
            {
                if (IsAuctionType || IsFixedPriceType) return false;
                return true;
            }
        }
        /// <summary>
        /// An auction counts as having buy-it-now only while BuyItNowPrice is non-zero and it has
        /// no bids yet.
        /// </summary>
        public bool IsAuctionWithBIN { get { return IsAuctionType && AmountType.HasNonZeroValue(BuyItNowPrice) && BidCount < 1; } }

        public string Title { get; set; }
        public string PictureUrl { get; set; }
        public string ThumbPictureUrl { get; set; }
        /// <summary>
        /// PictureUrl is preferred; the thumbnail is used only when PictureUrl is null, not when it
        /// is empty.
        /// </summary>
        public string Image { get { return PictureUrl ?? ThumbPictureUrl; } }

        public TimeSpan TimeLeft { get; set; }

        // Can be returned from FindItemsAdvanced in some contexts such as ViewScheduledItems
        public DateTime? ListingStartTime { get; set; }

        public bool IsScheduled
        {
            get
            {
                // A null start time means not scheduled; otherwise the start is converted to local
                // time before being compared with TimeManager's eBay local now.
                if (ListingStartTime != null && ListingStartTime.Value.ToLocalTime() > TimeManager.Instance.GetEbayLocalTimeNow()) return true;
                return false;
            }
        }

        public AmountType CurrentPrice { get; set; }
        public AmountType ConvertedCurrentPrice { get; set; }
        public AmountType BuyItNowPrice { get; set; }
        public AmountType ConvertedBuyItNowPrice { get; set; }
        public bool BuyItNowAvailable { get; set; }
        public int BidCount { get; set; }

        public string Location { get; set; }

        public bool AutoPay { get; set; }

        public AmountType ShippingCost { get; set; }
        public ShippingTypes ShippingType { get; set; }

        public ShippingLocationSet ShipToLocations { get; set; }
        public bool IsLocalPickup { get; set; }

        public string UnitType { get; set; }
        public double UnitQuantity { get; set; }
        public string PricePerUnitString
        {
            get
            {
                // UnitQuantity must be positive, so a zero quantity never reaches the per-unit
                // division.
                if (String.IsNullOrEmpty(UnitType) == false && UnitQuantity > 0)
                {
                    AmountType unitAmount = null;

                    // BuyItNowPrice is tried first, but for fixed-price listings a non-zero
                    // CurrentPrice overrides it. For example, a fixed-price listing with UnitType
                    // "kg", UnitQuantity 2 and a non-zero CurrentPrice gets "(x / kg)" computed
                    // from CurrentPrice.
                    if (AmountType.HasNonZeroValue(BuyItNowPrice))
                    {
                        unitAmount = BuyItNowPrice.AmountTypeByDividingByUnitQuantity(UnitQuantity);
                    }

                    if (IsFixedPriceType && AmountType.HasNonZeroValue(CurrentPrice))
                    {
                        unitAmount = CurrentPrice.AmountTypeByDividingByUnitQuantity(UnitQuantity);
                    }

                    if (AmountType.HasNonZeroValue(unitAmount))
                    {
                        return String.Format("({0} / {1})", unitAmount.FormattedShort, UnitType);
                    }
                }

                return null;
            }
        }

        // -----------------------------------------------------------------------------------------------------
        public FindingItem()
        {
            ItemOrigin = ItemOriginType.Finding;
        }

        // -----------------------------------------------------------------------------------------------------
        public FindingItem(EbayItem item)
        {
            // For a null item nothing is set, including ItemOrigin, which keeps its default value.
            if (item != null)
            {
                Id = item.Id;
                SiteId = item.SiteId;
                ItemOrigin = ItemOriginType.Finding;
                ListingType = item.ListingType;
                Title = item.Title;
                PictureUrl = item.PictureUrl;
                ThumbPictureUrl = item.ThumbPictureUrl;
                TimeLeft = item.TimeLeft;
                ListingStartTime = item.ListingStartTime;
                // Price, location and shipping values are assigned from the source item, not
                // rebuilt.
                CurrentPrice = item.CurrentPrice;
                ConvertedCurrentPrice = item.ConvertedCurrentPrice;
                BuyItNowPrice = item.BuyItNowPrice;
                ConvertedBuyItNowPrice = item.ConvertedBuyItNowPrice;
                // A null BuyItNowAvailable on the source becomes false.
                BuyItNowAvailable = item.BuyItNowAvailable.GetValueOrDefault();
                BidCount = item.BidCount;
                Location = item.Location;
                AutoPay = item.AutoPay;
                ShippingCost = item.ShippingCost;
                ShippingType = item.ShippingType;
                ShipToLocations = item.ShipToLocations;
                IsLocalPickup = item.IsLocalPickup;
            }
        }
    }
}
