/*
 * Holds the settings of one item search (keywords, category, sort order, listing filter, price and
 * distance limits, condition IDs and several yes/no filters) and checks whether they form a
 * combination the search accepts. Validate runs the individual checks in a fixed order, and
 * several of them read the current site from EbaySettings.Instance, so the same parameters can
 * pass on one site and fail on another. GetSortOrderList reuses ValidateSortOrder to offer only
 * the sort orders that the current filters and site allow. Copy and the copy constructor duplicate
 * a parameter set, DeepCompare tells whether two sets ask for the same results, and the static
 * helpers classify keywords and condition IDs.
 */
using eBay.Common;
using eBay.Common.Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models.Finding
{
    public class FindingParameters
    {
        /// <summary>
        /// IsNew and IsUsed accept these words in any letter case, alongside their numeric
        /// condition IDs.
        /// </summary>
        public static readonly string kConditionIdNew = "New";
        public static readonly string kConditionIdUsed = "Used";
        public static readonly string kConditionIdUnspecified = "Unspecified";

        #region Constructors

        /// <summary>
        /// Starts from the defaults set by Init; every member Init does not touch keeps its type
        /// default, so Keywords, CategoryId, BuyerPostalCode and ConditionIdList start out null.
        /// </summary>
        public FindingParameters()
        {
            Init();
        }

        /// <summary>
        /// Init runs before Copy so that a null argument, which Copy ignores, still yields the
        /// default settings rather than zeroed fields.
        /// </summary>
        public FindingParameters(FindingParameters inFindingParameters)
        {
            Init();
            Copy(inFindingParameters);
        }

        protected void Init()
        {
            // Set default values.
            this.PageNumber = 1;
            this.EntriesPerPage = 10;
            this.SortOrder = SortOrderType.BestMatch;
            this.FilterListing = FilterListingTypes.None;
            // Hiding duplicates starts on, and HasRefinements does not look at this flag, so the
            // default does not count as a refinement.
            this.HideDuplicateItems = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Paging starts at page 1 with 10 entries; Copy carries both values over, but DeepCompare
        /// and HasRefinements ignore them.
        /// </summary>
        public int PageNumber { get; set; }

        public int EntriesPerPage { get; set; }

        public SortOrderType SortOrder { get; set; }

        public string Keywords { get; set; }

        public string CategoryId { get; set; }

        public string BuyerPostalCode { get; set; }

        public bool DescriptionSearch { get; set; }

        public bool BestOfferOnly { get; set; }

        /// <summary>
        /// Condition IDs to match, in any order; null and an empty list both mean no condition
        /// filter to HasConditions and HasRefinements, but DeepCompare treats them as different.
        /// </summary>
        public List<string> ConditionIdList { get; set; }

        public bool FreeShippingOnly { get; set; }

        public bool HideDuplicateItems { get; set; }

        public FilterListingTypes FilterListing { get; set; }

        /// <summary>
        /// Raw requested distance; GetMaxDistance maps it onto an allowed value, and zero means no
        /// distance limit.
        /// </summary>
        public int MaxDistance { get; set; }

        /// <summary>
        /// A zero amount means no limit on that side; ValidatePriceRange decides how the two limits
        /// may combine.
        /// </summary>
        public AmountType MaxPrice { get; set; }

        public AmountType MinPrice { get; set; }

        public bool ReturnsAcceptedOnly { get; set; }

        public bool TopRatedSellerOnly { get; set; }

        public bool SearchCompletedItems { get; set; }

        /// <summary>
        /// Maps MaxDistance onto the first entry of validDistances that is at least as large: with
        /// MaxDistance 30 and the list 10, 25, 50, 100 the result is 50. The list is walked in its
        /// given order, so it has to be ascending for the result to be the nearest allowed
        /// distance. Returns 0 when MaxDistance is zero or negative, when the list is null, or when
        /// MaxDistance is larger than every entry.
        /// </summary>
        public int GetMaxDistance(List<int> validDistances)
        {
            if (MaxDistance > 0 && validDistances != null)
            {
                foreach (int distance in validDistances)
                {
                    if (MaxDistance <= distance)
                    {
                        return distance;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Validates the search parameters based on parameter combinations.
        /// The different parameters cannot be combined in arbitrary combinations.
        /// </summary>
        /// <returns></returns>
        public bool Validate()
        {
            // Only the first failing check in the else-if chain is reached and later ones are
            // skipped; a search needs Keywords or CategoryId, and empty strings count as missing,
            // so two empty values fail before any other check runs.
            bool isValid = true;

            if (string.IsNullOrEmpty(Keywords) && string.IsNullOrEmpty(CategoryId))
            {
                isValid = false;
            }
            else if (!ValidatePriceRange())
            {
                isValid = false;
            }
            else if (!string.IsNullOrEmpty(Keywords) && !ValidateKeywords())
            {
                // Keywords are checked only when given, so a category-only search passes.
                isValid = false;
            }
            else if (!ValidateSortOrder(SortOrder))
            {
                // The sort-order, returns-accepted and top-rated checks all read the current site,
                // so switching sites can make the same parameters invalid.
                isValid = false;
            }
            else if (!ValidateReturnsAcceptedOnly(ReturnsAcceptedOnly))
            {
                isValid = false;
            }
            else if (!ValidateTopRatedSeller(TopRatedSellerOnly))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Decides whether a sort order fits the current site and this instance's FilterListing and
        /// BuyerPostalCode. The sort order is passed in rather than read from SortOrder so that
        /// GetSortOrderList can test every candidate against the same filters; any sort order not
        /// named in the switch is always accepted.
        /// </summary>
        public bool ValidateSortOrder(SortOrderType sortOrder)
        {
            // Some sort types are not allowed in some combinations with filters.
            switch (sortOrder)
            {
                case SortOrderType.BidCountFewest:
                case SortOrderType.BidCountMost:
                    // Bid-count sorts pass the site test only on the US, DE and AU sites, and then
                    // also need a listing filter of Auction, AuctionWithBIN or AllAuctions, so
                    // with FilterListing None they are rejected even on those sites.
                    if (EbaySettings.Instance.CurrentSiteId != EbaySiteId.US &&
                        EbaySettings.Instance.CurrentSiteId != EbaySiteId.DE &&
                        EbaySettings.Instance.CurrentSiteId != EbaySiteId.AU)
                    {
                        // Sort not supported in specific site.
                        return false;
                    }

                    if (FilterListing != FilterListingTypes.Auction &&
                        FilterListing != FilterListingTypes.AuctionWithBIN &&
                        FilterListing != FilterListingTypes.AllAuctions)
                    {
                        // A combination of "BidCountFewest" or "BidCountMost" and only BIN would not return any items.
                        // Or the sort order is not allowed when BIN is included.
                        return false;
                    }
                    break;

                // Uses the same non-empty BuyerPostalCode test as CanRefineByDistance, so the two
                // agree on when distance can be used.
                case SortOrderType.DistanceNearest:
                    if (string.IsNullOrEmpty(BuyerPostalCode))
                    {
                        // Distance is not applicable without a postal code.
                        return false;
                    }
                    break;

                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// Instance form of the static ValidateKeywords applied to this.Keywords; Validate calls it
        /// only when Keywords is non-empty.
        /// </summary>
        public bool ValidateKeywords()
        {
            return ValidateKeywords(this.Keywords);
        }

        /// <summary>
        /// Both limits at zero means no price filter and passes. Otherwise the maximum must not be
        /// below the minimum: min 5 with max 20 passes, while min 20 with max 5, and min 5 with max
        /// 0, are rejected by the max-below-min test. The comparisons rely on AmountType's own
        /// operators against plain numbers.
        /// </summary>
        public bool ValidatePriceRange()
        {
            if (MaxPrice == 0 && MinPrice == 0)
            {
                return true;
            }
            if (MaxPrice < MinPrice)
            {
                return false;
            }
            if (MaxPrice == 0)
            {
                return false; // max 0 AND min > 0
            }
            return true;
        }

        /// <summary>
        /// An unset flag always passes; when the flag is set, only a CurrentSiteId of
        /// EbaySiteId.Unknown passes and every named site fails.
        /// </summary>
        public bool ValidateReturnsAcceptedOnly(bool inFlag)
        {
            if (!inFlag)
            {
                return true;
            }
            switch (EbaySettings.Instance.CurrentSiteId)
            {
                case EbaySiteId.Unknown:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// An unset flag always passes; when it is set, the site must be US, CA, CAFR, FR, DE, IT,
        /// UK or Unknown, and any other site makes Validate fail.
        /// </summary>
        public bool ValidateTopRatedSeller(bool inFlag)
        {
            if (!inFlag)
            {
                return true;
            }
            switch (EbaySettings.Instance.CurrentSiteId)
            {
                case EbaySiteId.US:
                case EbaySiteId.CA:
                case EbaySiteId.CAFR:
                case EbaySiteId.FR:
                case EbaySiteId.DE:
                case EbaySiteId.IT:
                case EbaySiteId.UK:
                case EbaySiteId.Unknown:
                    return true;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Builds the sort orders to offer by testing each of the eleven candidates with
        /// ValidateSortOrder, in the fixed order below. With no postal code and FilterListing None,
        /// for example, both bid-count sorts and DistanceNearest drop out and the other eight
        /// remain. The list is rebuilt on every call, so it follows later changes to the filters
        /// and the site.
        /// </summary>
        public List<SortOrderType> GetSortOrderList()
        {
            List<SortOrderType> sortOrders = new List<SortOrderType>();
            if (ValidateSortOrder(SortOrderType.BestMatch))
            {
                sortOrders.Add(SortOrderType.BestMatch);
            }
            if (ValidateSortOrder(SortOrderType.BidCountFewest))
            {
                sortOrders.Add(SortOrderType.BidCountFewest);
            }
            if (ValidateSortOrder(SortOrderType.BidCountMost))
            {
                sortOrders.Add(SortOrderType.BidCountMost);
            }
            if (ValidateSortOrder(SortOrderType.CurrentPriceHighest))
            {
                sortOrders.Add(SortOrderType.CurrentPriceHighest);
            }
            if (ValidateSortOrder(SortOrderType.EndTimeSoonest))
            {
                sortOrders.Add(SortOrderType.EndTimeSoonest);
            }
            if (ValidateSortOrder(SortOrderType.StartTimeNewest))
            {
                sortOrders.Add(SortOrderType.StartTimeNewest);
            }
            if (ValidateSortOrder(SortOrderType.PricePlusShippingHighest))
            {
                sortOrders.Add(SortOrderType.PricePlusShippingHighest);
            }
            if (ValidateSortOrder(SortOrderType.PricePlusShippingLowest))
            {
                sortOrders.Add(SortOrderType.PricePlusShippingLowest);
            }
            if (ValidateSortOrder(SortOrderType.DistanceNearest))
            {
                sortOrders.Add(SortOrderType.DistanceNearest);
            }
            if (ValidateSortOrder(SortOrderType.CountryAscending))
            {
                sortOrders.Add(SortOrderType.CountryAscending);
            }
            if (ValidateSortOrder(SortOrderType.CountryDescending))
            {
                sortOrders.Add(SortOrderType.CountryDescending);
            }
            return sortOrders;
        }

        /// <summary>
        /// Overwrites this instance's settings with those of the argument; a null argument leaves
        /// everything unchanged. SearchCompletedItems is not among the assigned members, so it
        /// keeps this instance's value.
        /// </summary>
        public void Copy(FindingParameters inFindingParameters)
        {
            if (inFindingParameters != null)
            {
                this.PageNumber = inFindingParameters.PageNumber;
                this.EntriesPerPage = inFindingParameters.EntriesPerPage;
                this.SortOrder = inFindingParameters.SortOrder;
                this.Keywords = inFindingParameters.Keywords;
                this.CategoryId = inFindingParameters.CategoryId;
                this.BuyerPostalCode = inFindingParameters.BuyerPostalCode;
                this.DescriptionSearch = inFindingParameters.DescriptionSearch;
                // A null list stays null; otherwise the entries go into a new list, so later edits
                // to either instance's ConditionIdList do not reach the other.
                if (inFindingParameters.ConditionIdList == null)
                {
                    this.ConditionIdList = inFindingParameters.ConditionIdList;
                }
                else
                {
                    this.ConditionIdList = new List<string>();
                    foreach (string conditionId in inFindingParameters.ConditionIdList)
                    {
                        this.ConditionIdList.Add(conditionId);
                    }
                }
                this.HideDuplicateItems = inFindingParameters.HideDuplicateItems;
                this.FilterListing = inFindingParameters.FilterListing;
                this.MaxDistance = inFindingParameters.MaxDistance;
                this.MaxPrice = inFindingParameters.MaxPrice;
                this.MinPrice = inFindingParameters.MinPrice;
                this.ReturnsAcceptedOnly = inFindingParameters.ReturnsAcceptedOnly;
                this.FreeShippingOnly = inFindingParameters.FreeShippingOnly;
                this.BestOfferOnly = inFindingParameters.BestOfferOnly;
                this.TopRatedSellerOnly = inFindingParameters.TopRatedSellerOnly;
            }
        }

        /// <summary>
        /// Compares the members that shape the result set and returns false at the first
        /// difference. PageNumber, EntriesPerPage and SearchCompletedItems are not compared, so two
        /// sets that differ only in these count as equal. The argument must not be null, because
        /// its members are read right after the reference check.
        /// </summary>
        public bool DeepCompare(FindingParameters inFindingParameters)
        {
            if (this == inFindingParameters)
            {
                return true;
            }
            if (this.SortOrder != inFindingParameters.SortOrder)
            {
                return false;
            }
            // String == compares by value and with case, so keywords that differ only in letter
            // case count as different searches.
            if (this.Keywords != inFindingParameters.Keywords)
            {
                return false;
            }
            if (this.CategoryId != inFindingParameters.CategoryId)
            {
                return false;
            }
            if (this.BuyerPostalCode != inFindingParameters.BuyerPostalCode)
            {
                return false;
            }
            if (this.DescriptionSearch != inFindingParameters.DescriptionSearch)
            {
                return false;
            }
            // A null list and a non-null one differ even when the non-null list is empty.
            if (this.ConditionIdList == null && inFindingParameters.ConditionIdList != null)
            {
                return false;
            }
            if (this.ConditionIdList != null && inFindingParameters.ConditionIdList == null)
            {
                return false;
            }
            // Order is ignored: the counts must match and each entry of this list must be found in
            // the other, so A,B equals B,A.
            if (this.ConditionIdList != null && inFindingParameters.ConditionIdList != null)
            {
                if (this.ConditionIdList.Count != inFindingParameters.ConditionIdList.Count)
                {
                    return false;
                }
                for (int i=0; i<this.ConditionIdList.Count; i++)
                {
                    if (!inFindingParameters.ConditionIdList.Contains(this.ConditionIdList[i]))
                    {
                        return false;
                    }
                }
            }
            if (this.HideDuplicateItems != inFindingParameters.HideDuplicateItems)
            {
                return false;
            }
            if (this.FilterListing != inFindingParameters.FilterListing)
            {
                return false;
            }
            if (this.MaxDistance != inFindingParameters.MaxDistance)
            {
                return false;
            }
            if (this.MaxPrice != inFindingParameters.MaxPrice)
            {
                return false;
            }
            if (this.MinPrice != inFindingParameters.MinPrice)
            {
                return false;
            }
            if (this.ReturnsAcceptedOnly != inFindingParameters.ReturnsAcceptedOnly)
            {
                return false;
            }
            if (this.FreeShippingOnly != inFindingParameters.FreeShippingOnly)
            {
                return false;
            }
            if (this.BestOfferOnly != inFindingParameters.BestOfferOnly)
            {
                return false;
            }
            if (this.TopRatedSellerOnly != inFindingParameters.TopRatedSellerOnly)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks if Keywords is a possible item ID. If true, then the keywords string is typically searched as an 12+ digitid number.
        /// 
        /// True if there is no other filter than Keywords and Keywords is a 12+ digit number.
        /// </summary>
        public bool IsPossibleItemIdKeyword
        {
            get
            {
                // Only FilterListing is checked here; a category, price or other filter does not
                // stop a numeric keyword from counting.
                return (FilterListing == FilterListingTypes.None && IsPossibleItemId(this.Keywords));
            }
        }


        /// <summary>
        /// Checks if Keywords is a product search keyword. If true, then the keywords string is typically searched as a product ID like EAN, ISBN or UPC.
        /// 
        /// True if Keywords starts with the alias for EAN, ISBN or UPC.
        /// 
        /// </summary>
        public bool IsProductKeyword
        {
            get
            {
                // The prefix test is case-sensitive and needs at least one character after the
                // colon: "ISBN:123" passes, while "ISBN:" and "isbn:123" do not. Leading spaces
                // are not trimmed, so " EAN:1" also fails.
                var keyword = this.Keywords;
                if (!string.IsNullOrEmpty(keyword))
                {
                    if ((keyword.StartsWith("EAN:") && keyword.Length > "EAN:".Length)
                        || (keyword.StartsWith("ISBN:") && keyword.Length > "ISBN:".Length)
                        || (keyword.StartsWith("UPC:") && keyword.Length > "UPC:".Length))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool CanRefineByDistance
        {
            get
            {
                return !string.IsNullOrEmpty(this.BuyerPostalCode);
            }
        }

        public bool HasRefinements
        {
            get
            {
                // Any member that narrows or reorders results beyond plain keywords counts,
                // including a non-empty CategoryId and a non-empty condition list. Keywords,
                // BuyerPostalCode, HideDuplicateItems and paging are not looked at. Any non-zero
                // MaxDistance counts, even a negative one, while a price counts only when above
                // zero.
                if (this.SortOrder != SortOrderType.BestMatch ||
                    this.FilterListing != FilterListingTypes.None ||
                    !string.IsNullOrEmpty(this.CategoryId) ||
                    this.DescriptionSearch == true ||
                    this.ReturnsAcceptedOnly == true ||
                    this.BestOfferOnly == true ||
                    this.FreeShippingOnly == true ||
                    this.MaxDistance != 0 ||
                    this.MinPrice > 0 || this.MaxPrice > 0 ||
                    this.TopRatedSellerOnly == true ||
                    this.SearchCompletedItems == true ||
                    (this.ConditionIdList != null && this.ConditionIdList.Count > 0))
                    return true;
                return false;
            }
        }

        public bool HasConditions
        {
            get
            {
                // An empty list counts the same as a null one: no conditions.
                if (this.ConditionIdList != null && this.ConditionIdList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match through List.Contains; a null or empty ID, or a null or
        /// empty list, gives false.
        /// </summary>
        public bool HasCondition(string conditionId)
        {
            if (!string.IsNullOrEmpty(conditionId))
            {
                if (this.HasConditions)
                {
                    if (this.ConditionIdList.Contains(conditionId)) return true;
                }
            }
            return false;
        }

    #endregion Properties

    #region Static methods

    /// <summary>
    /// Validates the keywords. 
    /// </summary>
    /// <param name="keywords">The keywords.</param>
    /// <returns></returns>
    public static bool ValidateKeywords(string keywords)
        {
            if (string.IsNullOrEmpty(keywords))
            {
                return false;
            }
            // The length limits apply after trimming outer whitespace: "a " trims to one character
            // and fails, 350 characters pass and 351 fail.
            string keyword = keywords.Trim();
            if (keyword.Length < 2)
            {
                return false;
            }
            if (keyword.Length > 350)
            {
                return false;
            }

            bool isValid = true;
            // Words are split on single spaces only, so every run between spaces, including the
            // empty strings between doubled spaces, must be at most 98 characters; one
            // 99-character word anywhere fails the whole string.
            var keywordArray = keyword.Split(' ');
            foreach (var item in keywordArray)
            {
                if (item.Length > 98)
                {
                    isValid = false;
                    break;
                }
            }
            return isValid;
        }

        /// <summary>
        /// Checks if the given ID is a possible item ID. 
        /// 
        /// item IDs (12+ digits)
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public static bool IsPossibleItemId(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Any space splits the text into more than one word and rejects it at once.
                var words = id.Split(' ');
                if (words.Length == 1)
                {
                    long val = 0;
                    // The length must be 12 to 19 and the text must parse as a 64-bit integer:
                    // 123456789012 passes, 12345678901 is too short, and a 19-digit string above
                    // 9223372036854775807 fails the parse. The parsed value itself is not used.
                    if (id.Length >= 12
                        && id.Length <= 19
                        && Int64.TryParse(id, out val))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the give itemConditionID is new.
        /// </summary>
        /// <param name="id">The condition identifier.</param>
        /// <returns></returns>
        public static bool IsNew(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Accepts the word held in kConditionIdNew in any case, or one of the numeric IDs
                // listed; the numeric strings must match exactly, so "01000" or " 1000" fail.
                if (
                    id.Equals(kConditionIdNew, StringComparison.OrdinalIgnoreCase)
                    || id.Equals("1000", StringComparison.OrdinalIgnoreCase)
                    || id.Equals("1500", StringComparison.OrdinalIgnoreCase)
                    || id.Equals("1750", StringComparison.OrdinalIgnoreCase)
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the given conditionID is used.
        /// </summary>
        /// <param name="id">The condition identifier.</param>
        /// <returns>true if used</returns>
        public static bool IsUsed(string id)
        {
            if (!string.IsNullOrEmpty(id))
            {
                // Same matching as IsNew, with kConditionIdUsed and the numeric IDs listed; an ID
                // that neither method accepts, such as kConditionIdUnspecified, returns false from
                // both.
                if (
                     id.Equals(kConditionIdUsed, StringComparison.OrdinalIgnoreCase)
                     || id.Equals("2000", StringComparison.OrdinalIgnoreCase)
                     || id.Equals("2500", StringComparison.OrdinalIgnoreCase)
                     || id.Equals("3000", StringComparison.OrdinalIgnoreCase) 
                     || id.Equals("4000", StringComparison.OrdinalIgnoreCase)
                     || id.Equals("5000", StringComparison.OrdinalIgnoreCase)
                     || id.Equals("6000", StringComparison.OrdinalIgnoreCase)
                     || id.Equals("7000", StringComparison.OrdinalIgnoreCase)
                     )
                {
                    // "Used" is condition id 3000
                    // US Used conditions
                    // 2000   Manufacturer refurbished
                    // 2500   Seller refurbished
                    // 3000   Used  console
                    // 4000   Very Good
                    // 5000   Good
                    // 6000   Acceptable
                    // 7000   For parts or not working
                    // 
                    // DE Used conditions
                    // 2000   Hersteller überholt
                    // 2500   Überholt
                    // 3000   Gebraucht
                    // 4000   sehr gut
                    // 5000   gut
                    // 6000   Akzeptabel
                    // 7000   Für Ersatzteile oder defekt

                    return true;
                }
            }
            return false;
        }

        #endregion Static methods
    }
}
