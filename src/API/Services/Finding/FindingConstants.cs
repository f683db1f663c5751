/*
 * Holds, in one place, the XML element and attribute names used to write Finding requests and to
 * read their responses, so the builders and parsers share one spelling of each name.
 */
namespace eBay.Common.eBay.API.Services.Finding
{
    internal class FindingConstants
    {
        #region Request

        /// <summary>
        /// These are request-side names: the type attribute, the aspect filter elements, and the
        /// filter names that follow.
        /// </summary>
        public const string kAttributeNameType = "type";

        public const string kElementNameAspectFilter = "aspectFilter";
        public const string kElementNameAspectName = "aspectName";
        public const string kElementNameAspectValueName = "aspectValueName";

        /// <summary>
        /// These filter names are capitalized (EndTimeFrom, SoldItemsOnly), unlike the camel-case
        /// element names elsewhere in this class, and they must keep that exact form.
        /// </summary>
        public const string kElementNameFilterEndTimeFrom = "EndTimeFrom";
        public const string kElementNameFilterEndTimeTo = "EndTimeTo";
        public const string kElementNameFilterLocatedIn = "LocatedIn";
        public const string kElementNameFilterCurrency = "Currency";
        public const string kelementNameFilterTopRatedSeller = "TopRatedSellerOnly";
        public const string kElementNameFilterSeller = "Seller";
        public const string kElementNameFilterHideDuplicateItems = "HideDuplicateItems";
        public const string kElementNameFilterFreeShippingOnly = "FreeShippingOnly";
        public const string kElementNameFilterSoldItems = "SoldItemsOnly";
        #endregion

		/// <summary>
		/// These are response-side names for the children of each item element, as the sample
		/// findItemsAdvanced reply shows, for example itemId, title and globalId.
		/// </summary>
		public const string FindingItemElement = "item";
		public const string FindingItemIdElement = "itemId";
		public const string FindingTitleElement = "title";
		public const string FindingSubtitleElement = "subtitle";
		public const string FindingGalleryURLElement = "galleryURL";
		public const string FindingGlobalIdElement = "globalId";
		public const string FindingLocationElement = "location";

		/// <summary>
		/// These are children of shippingInfo; in the sample, shippingServiceCost carries a
		/// currencyId attribute.
		/// </summary>
		public const string FindingShippingInfoElement = "shippingInfo";
		public const string FindingShippingServiceCostElement = "shippingServiceCost";
		public const string FindingShippingTypeElement = "shippingType";
		public const string FindingShipToLocationsElement = "shipToLocations";

		/// <summary>
		/// These are children of sellingStatus. bidCount appears only on some items, such as
		/// auctions in the sample.
		/// </summary>
		public const string FindingSellingStatusElement = "sellingStatus";
		public const string FindingCurrentPriceElement = "currentPrice";
		public const string FindingConvertedCurrentPriceElement = "convertedCurrentPrice";
		public const string FindingSellingStateElement = "sellingState";
		public const string FindingBidCountElement = "bidCount";
		public const string FindingTimeLeftElement = "timeLeft";

		/// <summary>
		/// These are children of listingInfo. The buyItNowPrice elements are absent when
		/// buyItNowAvailable is false, as in the third sample item.
		/// </summary>
		public const string FindingListingInfoElement = "listingInfo";
		public const string FindingBuyItNowPriceElement = "buyItNowPrice";
		public const string FindingConvertedBuyItNowPriceElement = "convertedBuyItNowPrice";
		public const string FindingListingTypeElement = "listingType";
		public const string FindingBuyItNowAvailable = "buyItNowAvailable";
    }
}
