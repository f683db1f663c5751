/*
 * Turns the XML content of a My eBay buying reply into typed results: five paged item lists (best
 * offers, active bids, lost, won, watched), a list of favourite searches, and three summary
 * counts. SetupFromResponse runs the base setup first. Only when content is ready does it call
 * ProcessResponse, which looks each section up under serviceNS and hands it to a parser together
 * with the page number taken from the originating request. Each favourite search's stored query
 * URL is split into name/value pairs and repacked into FindingParameters. Keywords, query keywords
 * and display name are then filled from one another, so none is left empty while another has a
 * value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Models;
using System.Net;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetMyEbayBuyingResponse : GetMyEbayResponse
    {
        /// <summary>
        /// The three counts are filled from BuyingSummary, with -1 passed as the fallback for a
        /// missing child. When BuyingSummary itself is absent they keep whatever they already held,
        /// which is 0 on a new instance.
        /// </summary>
        public int WinningCount { get; protected set; }
        public int WonCount { get; protected set; }
        public int BiddingCount { get; protected set; }
        /// <summary>
        /// Each paged collection is built from its own list element and the page number the request
        /// asked for that list, so it holds one page of that list.
        /// </summary>
        public PagedCollection<MyEbayItem> BestOfferPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> BidPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> WonPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> LostPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> WatchPagedCollection { get; protected set; }
        /// <summary>
        /// Assigned only when a FavoriteSearches element exists in the reply; otherwise it is left
        /// unassigned.
        /// </summary>
        public List<FavoriteSearch> FavoriteSearches { get; protected set; }

        #region Internal Methods

        internal override void SetupFromResponse()
        {
            // Base setup runs first. Parsing is then attempted only when IsContentReady reports
            // content, so a reply without usable content leaves every property here unset.
            base.SetupFromResponse();

            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        internal override void ProcessResponse()
        {
            // The cast uses 'as'. If Request is not a GetMyEbayBuyingRequest, request is null and
            // the first page-number read below throws, so this response must only be paired with
            // that request type.
            GetMyEbayBuyingRequest request = Request as GetMyEbayBuyingRequest;

            // Element returns null when a list is missing from the reply. That null is passed on
            // as-is, along with the ItemOriginType for that list.
            XElement node = contentNode.Element(serviceNS + "BestOfferList");
            BestOfferPagedCollection = ParseGetMyeBayResponse(node, request.BestOfferListPageNumber,
                ItemOriginType.BuyingBestOffer);

            node = contentNode.Element(serviceNS + "BidList");
            BidPagedCollection = ParseGetMyeBayResponse(node, request.BidListPageNumber,
                ItemOriginType.BuyingActiveBid);

            node = contentNode.Element(serviceNS + "LostList");
            LostPagedCollection = ParseGetMyeBayResponse(node, request.LostListPageNumber,
                ItemOriginType.BuyingLost);

            node = contentNode.Element(serviceNS + "WonList");
            WonPagedCollection = ParseGetMyeBayResponse(node, request.WonListPageNumber,
                ItemOriginType.BuyingWon);

            node = contentNode.Element(serviceNS + "WatchList");
            WatchPagedCollection = ParseGetMyeBayResponse(node, request.WatchListPageNumber,
                ItemOriginType.Watching);

            // Only direct children of the content node are looked up here; the individual searches
            // inside are then found at any depth.
            node = contentNode.Element(serviceNS + "FavoriteSearches");
            ParseFavoriteSearches(node);

            // The summary is parsed last and on its own, so its absence does not affect the lists
            // above.
            ParseBuyingSummary(contentNode.Element(serviceNS + "BuyingSummary"));
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// The -1 passed to GetChildInteger is the value a count gets when the summary omits it,
        /// which keeps "not reported" distinct from a real zero.
        /// </summary>
        private void ParseBuyingSummary(XElement node)
        {
            if (node == null)
                return;

            WinningCount = node.GetChildInteger(serviceNS + "WinningCount", -1);
            WonCount = node.GetChildInteger(serviceNS + "WonCount", -1);
            BiddingCount = node.GetChildInteger(serviceNS + "BiddingCount", -1);
        }

        /// <summary>
        /// A fresh list is filled and only assigned after every entry has been parsed, so the
        /// property is replaced as a whole rather than appended to. A FavoriteSearches element with
        /// no entries yields an empty list, not null.
        /// </summary>
        private void ParseFavoriteSearches(XElement node)
        {
            if (node == null)
                return;

            var searches = new List<FavoriteSearch>();

            // Descendants matches FavoriteSearch elements at any depth below the node, in document
            // order.
            foreach (XElement search in node.Descendants(serviceNS + "FavoriteSearch"))
            {
                var fs = ParseFavoriteSearch(search);
                searches.Add(fs);
            }

            FavoriteSearches = searches;
        }

        /// <summary>
        /// Builds one FavoriteSearch from its element, or returns null when the element is null.
        /// Children are read in BaseResultServiceNamespace. The steps run in order: SearchName
        /// first, then the SearchQuery URL is parsed into Parameters, then QueryKeywords is read,
        /// then the fallbacks fill the gaps. A non-null element always yields an object with
        /// non-null Parameters and DisplayName equal to SearchName.
        /// </summary>
        protected static FavoriteSearch ParseFavoriteSearch(XElement element)
        {
            FavoriteSearch fs = null;

            if (element != null)
            {
                if (fs == null)
                {
                    fs = new FavoriteSearch();
                }

                // A missing SearchName leaves the field null; that null later flows into
                // DisplayName and can become the keyword fallback.
                XElement e = element.Element(EbayConstants.BaseResultServiceNamespace + "SearchName");

                if (e != null)
                {
                    fs.SearchName = e.Value;
                }

                e = element.Element(EbayConstants.BaseResultServiceNamespace + "SearchQuery");

                if (e != null)
                {
                    /*
                     * The search url is in the following format (Some vals have been updated):
                     *
                     * http://ebay.com/sch/i.html?
                     * _from=R40&
                     * _trksid=p2245116.m646&
                     * fdrt=0&
                     * _nkw=swirl&
                     * _sacat=0&
                     * _udlo=50&
                     * _udhi=80&
                     * pifl=2&
                     * _pfl=1&
                     * rw=hw_1&
                     * _mPrRngCbx=1&
                     * rt=nc&
                     * _frm=search&
                     * pt=Headphones&
                     * cp_p=FOLK&
                     * cp_m=HCR&
                     * _t_MP31822481_cl=3
                     */

                    string searchUrl = e.Value;

                    // Skip the first portion of the url...
                    string urlParams = searchUrl.Substring(searchUrl.IndexOf("?") + 1);

                    // IndexOf returns -1 when there is no '?', so the Substring above starts at 0
                    // and the whole value is treated as the query. A URL ending in '?' gives an
                    // empty string and skips parsing, leaving Parameters null until the fallback
                    // below creates it.
                    if (!string.IsNullOrEmpty(urlParams))
                    {
                        // Unfortunatley eBay searchURL's sometimes use & and sometimes &amp; ...

                        string[] paramPairs = null;

                        // "&amp;" is tested first because it also contains "&". Splitting on "&"
                        // alone would leave "amp;" stuck to every key after the first.
                        if (urlParams.Contains("&amp;"))
                        {
                            // Example: "_nkw=lamp&amp;_sacat=0" splits into "_nkw=lamp" and
                            // "_sacat=0". RemoveEmptyEntries drops blanks left by doubled or
                            // trailing separators.
                            paramPairs = urlParams.Split(
                                new string[] { "&amp;" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else if (urlParams.Contains("&"))
                        {
                            // The same split for plain ampersands: "a=1&&b=2" gives two pairs, not
                            // three.
                            paramPairs = urlParams.Split(
                                new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
                        }
                        else
                        {
                            // A query with no separator is a single parameter.
                            paramPairs = new string[] { urlParams };
                        }

                        // paramPairs is always assigned above. It is empty only when the query
                        // consisted solely of separators, and in that case Parameters stays null
                        // here.
                        if (paramPairs != null && paramPairs.GetLength(0) > 0)
                        {
                            // Parameters is created once per search and filled in place. Later
                            // keys overwrite earlier ones for single-valued fields, listing flags
                            // are OR'd together, and condition IDs are appended.
                            fs.Parameters = new FindingParameters();

                            for (int p = 0; p < paramPairs.GetLength(0); p++)
                            {
                                // A pair must split into exactly two parts. A bare key with no
                                // '=', or a value that itself contains '=', gives a different
                                // count and the whole pair is ignored.
                                string[] pVal = paramPairs[p].Split('=');

                                if (pVal != null && pVal.GetLength(0) == 2)
                                {
                                    string key = pVal[0];
                                    string val = pVal[1];

                                    #region Repacking from Finding.nsxd

                                    // Any key not matched by a case below is ignored.
                                    switch (key)
                                    {
                                        // Keywords

                                        case "_nkw":
                                            // WebUtility.UrlDecode turns both "%20" and "+" into
                                            // spaces, so "red%20shoes" and "red+shoes" both become
                                            // "red shoes".
                                            string kw = WebUtility.UrlDecode(pVal[1]);

                                            fs.Parameters.Keywords = kw.Replace('+', ' ');
                                            break;

                                        // Category

                                        case "_sacat":
                                            // Cleared first so a repeated _sacat does not keep an
                                            // older value. Only a non-empty value other than "0"
                                            // that parses as an int is stored, and it is stored
                                            // re-formatted: "0293" becomes "293", while "abc"
                                            // leaves null.
                                            fs.Parameters.CategoryId = null;

                                            if (val != "" && val != "0")
                                            {
                                                int catVal;

                                                if(int.TryParse(val, out catVal))
                                                {
                                                    fs.Parameters.CategoryId = catVal.ToString();
                                                }
                                            }

                                            break;

                                        // Price Range (currently w/ respect to current site currency)

                                        case "_udhi":
                                            // Parsed with double.TryParse under the current
                                            // culture and paired with the current site's currency.
                                            // "_udhi=80" gives a maximum price of 80 in that
                                            // currency; an unparseable value leaves MaxPrice as it
                                            // was.
                                            double upPrice;

                                            if (double.TryParse(val, out upPrice))
                                            {
                                                fs.Parameters.MaxPrice = new AmountType(upPrice, EbaySettings.Instance.CurrentSite.CurrencyId);
                                            }

                                            break;

                                        // Same as _udhi but for the lower bound: "_udlo=50" gives
                                        // MinPrice 50.
                                        case "_udlo":
                                            double lowPrice;

                                            if (double.TryParse(val, out lowPrice))
                                            {
                                                fs.Parameters.MinPrice = new AmountType(lowPrice, EbaySettings.Instance.CurrentSite.CurrencyId);
                                            }

                                            break;

                                        // Condition

                                        case "LH_ItemCondition":

                                            // The list is created on first use and kept across
                                            // repeated keys, so several LH_ItemCondition pairs add
                                            // to one list.
                                            if (fs.Parameters.ConditionIdList == null)
                                            {
                                                fs.Parameters.ConditionIdList = new List<string>();
                                            }

                                            string condidVal = WebUtility.UrlDecode(pVal[1]);
                                            // The decoded value is pipe-separated: "x%7Cy" decodes
                                            // to "x|y" and yields two candidate IDs.
                                            string[] conditionIDS = condidVal.Split('|');

                                            for (int i = 0; i < conditionIDS.GetLength(0); i++)
                                            {
                                                // Each ID is classified by IsNew/IsUsed and replaced
                                                // by the matching constant. IDs that are neither are
                                                // dropped, and the same constant can be added more
                                                // than once.
                                                if (FindingParameters.IsNew(conditionIDS[i]))
                                                {
                                                    fs.Parameters.ConditionIdList.Add(FindingParameters.kConditionIdNew);
                                                }
                                                else if (FindingParameters.IsUsed(conditionIDS[i]))
                                                {
                                                    fs.Parameters.ConditionIdList.Add(FindingParameters.kConditionIdUsed);
                                                }
                                            }

                                            break;

                                        case "LH_SiteWideCondition":
                                            // Site-wide condition values can't be mapped
                                            break;

                                        // Listing Types

                                        case "fslistingtypes":

                                            // Split on a literal '|'. Each recognised name ORs one
                                            // flag into FilterListing, unknown names are skipped,
                                            // and flags set by earlier keys are kept.
                                            string[] listTypes = pVal[1].Split('|');

                                            for (int t = 0; t < listTypes.GetLength(0); t++)
                                            {
                                                string lType = listTypes[t];

                                                switch (lType)
                                                {
                                                    case "AUCTION_NOT_WITH_BIN":
                                                        fs.Parameters.FilterListing |= FilterListingTypes.Auction;
                                                        break;

                                                    case "AUCTION_WITH_BIN":
                                                        fs.Parameters.FilterListing |= FilterListingTypes.AuctionWithBIN;
                                                        break;

                                                    case "CLASSIFIED":
                                                        fs.Parameters.FilterListing |= FilterListingTypes.Classified;
                                                        break;
                                                }
                                            }

                                            break;

                                        // For LH_Auction, LH_BIN and LH_CAds, only the exact value
                                        // "1" sets a flag. Any other value leaves FilterListing
                                        // untouched and never clears a flag.
                                        case "LH_Auction":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.FilterListing |= FilterListingTypes.AllAuctions;
                                            }
                                            break;

                                        case "LH_BIN":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.FilterListing |= FilterListingTypes.AllBuyNow;
                                            }
                                            break;

                                        case "LH_CAds":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.FilterListing |= FilterListingTypes.Classified;
                                            }
                                            break;

                                        // Other

                                        case "LH_Complete":
                                            // These boolean filters are only ever switched on: "1"
                                            // sets true, and any other value leaves the current
                                            // setting alone.
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.SearchCompletedItems = true;
                                            }
                                            break;

                                        case "LH_FS":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.FreeShippingOnly = true;
                                            }
                                            break;

                                        case "LH_TopRatedSellers":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.TopRatedSellerOnly = true;
                                            }
                                            break;

                                        case "LH_RPA":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.ReturnsAcceptedOnly = true;
                                            }
                                            break;

                                        case "LH_BO":
                                            if (pVal[1] == "1")
                                            {
                                                fs.Parameters.BestOfferOnly = true;
                                            }
                                            break;

                                        // "os" (payment) no longer built into Finding AdvancedSearch...

                                        // Sorting

                                        case "_sop":

                                            // Numeric sort codes map to SortOrderType values, for
                                            // example "_sop=12" sets BestMatch. A code without a
                                            // case here, including the unmapped sorts listed
                                            // below, leaves SortOrder untouched.
                                            switch (pVal[1])
                                            {
                                                case "1":
                                                    fs.Parameters.SortOrder = SortOrderType.EndTimeSoonest;
                                                    break;

                                                case "3":
                                                    fs.Parameters.SortOrder = SortOrderType.CurrentPriceHighest;
                                                    break;

                                                case "4":
                                                    fs.Parameters.SortOrder = SortOrderType.BidCountFewest;
                                                    break;

                                                case "5":
                                                    fs.Parameters.SortOrder = SortOrderType.BidCountMost;
                                                    break;

                                                case "7":
                                                    fs.Parameters.SortOrder = SortOrderType.DistanceNearest;
                                                    break;

                                                case "10":
                                                    fs.Parameters.SortOrder = SortOrderType.StartTimeNewest;
                                                    break;

                                                case "12":
                                                    fs.Parameters.SortOrder = SortOrderType.BestMatch;
                                                    break;

                                                case "15":
                                                    fs.Parameters.SortOrder = SortOrderType.PricePlusShippingLowest;
                                                    break;

                                                case "16":
                                                    fs.Parameters.SortOrder = SortOrderType.PricePlusShippingHighest;
                                                    break;

                                                case "27":
                                                    fs.Parameters.SortOrder = SortOrderType.CountryAscending;
                                                    break;

                                                case "28":
                                                    fs.Parameters.SortOrder = SortOrderType.CountryDescending;
                                                    break;

                                                    /*
                                                    Unmapped Sorts
                                                    Time when ending within 1 day
                                                    Time when ending within 2 days 
                                                    Time when ending within 3 days
                                                    Time when ending within 4 days 
                                                    Time when ending within 5 days 
                                                    Time when ending within 7 days 
                                                    Time when ending within 10 days
                                                    Time when ending within 12 days
                                                    Time Newly Listed
                                                    Time: ending last day
                                                    Time: ending last 2 days 
                                                    Time: ending last 3 days 
                                                    Time: ending last 4 days 
                                                    Time: ending last 5 days 
                                                    Time: ending last 7 days 
                                                    Time: ending last 10 days 
                                                    Time: ending last 12 days 
                                                    Listing Type: alphabetical 
                                                    Lot Size: Low-High 
                                                    Lot Size: High-Low 
                                                    Time: ending recently 
                                                    Time: shortest 
                                                    Total available per piece Low-High 
                                                    Total available per piece High-Low 
                                                    Unit price
                                                    */
                                            }

                                            break;
                                    }

                                    #endregion
                                }
                            }
                        }
                    }
                }

                // Read after the URL, so the fallbacks below can compare it with keywords taken
                // from _nkw.
                e = element.Element(EbayConstants.BaseResultServiceNamespace + "QueryKeywords");

                if (e != null)
                {
                    fs.QueryKeywords = e.Value;
                }

                // Ensure we always have keywords
                //
                if (fs.Parameters == null)
                {
                    // Created here when the URL was absent, empty or yielded no pairs, so callers
                    // can rely on Parameters being non-null.
                    fs.Parameters = new FindingParameters();
                }
                // Keyword precedence is _nkw from the URL, then QueryKeywords, then SearchName.
                // Example: with no URL keywords, an empty QueryKeywords and SearchName "Lamps",
                // Keywords becomes "Lamps".
                if (string.IsNullOrEmpty(fs.Parameters.Keywords))
                {
                    if (!string.IsNullOrEmpty(fs.QueryKeywords))
                    {
                        fs.Parameters.Keywords = fs.QueryKeywords;
                    }
                    else
                    {
                        fs.Parameters.Keywords = fs.SearchName;
                    }
                }

                // Ensure we always have query keywords
                //
                if (string.IsNullOrEmpty(fs.QueryKeywords))
                {
                    // Back-fills QueryKeywords from the resolved Keywords, so in the example above
                    // it also becomes "Lamps". Both stay null or empty only when every source was.
                    fs.QueryKeywords = fs.Parameters.Keywords;
                }

                // DisplayName = SearchName
                //
                fs.DisplayName = fs.SearchName;
            }

            // Null only when the element passed in was null.
            return fs;
        }

        #endregion
    }
}
