/*
 * Builds GetMyeBayBuying request XML that asks for one page of one buyer list, or for saved
 * searches, sellers or a summary. A caller either sets the properties directly or uses a static
 * factory, then BuildRequest writes the body. BuildRequest calls the base build first, then
 * appends the optional sections and all five list nodes through SetupListNode. A list whose
 * entries-per-page is zero is sent with Include false. Each factory sets only its own list's
 * count, so every other list is turned off. It also sets OutputSelector and CorrelationMessageID
 * to that list's name.
 */
using System;
using System.Xml.Linq;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Trading {
    public class GetMyEbayRequest : EbayTradingRequest {
        public int PreferredGalleryUrlSize { get; set; }
        public bool HideVariations { get; set; }

        /// <summary>
        /// Sets the gallery size default to 140; callers may override it after construction.
        /// </summary>
        public GetMyEbayRequest( string requestName ) : base( requestName ) {
            PreferredGalleryUrlSize = 140;
        }
    }

    public class GetMyEbayBuyingRequest : GetMyEbayRequest {
        /// <summary>
        /// Sets the request name, verb and response type. HideVariations starts true, so every
        /// factory except CreateForWonList sends HideVariations.
        /// </summary>
        public GetMyEbayBuyingRequest() : base( "GetMyeBayBuyingRequest" ) {
            verb = "GetMyeBayBuying";
            ResponseClass = typeof(GetMyEbayBuyingResponse);
            HideVariations = true;
        }

        internal override void BuildRequest() {
            // The base build must run first so that the root node exists before this method
            // appends children to it; the nodes then follow in the order written here.
            base.BuildRequest();
            AddNodeToXmlBodyRootNode( "DetailLevel", "ReturnSummary" );

            XElement node;
            XElement listNode;

            if ( IncludeFavoriteSearches ) {
                listNode = CreateNode( "FavoriteSearches" );
                node = CreateNode( "Include", "true" );
                listNode.Add( node );

                // MaxResults is fixed at DefaultSavedSearchListEntriesPerPage (50) and does not
                // use any page-number property.
                node = CreateNode( "MaxResults", DefaultSavedSearchListEntriesPerPage.ToString() );
                listNode.Add( node );

                AddNodeToXmlBodyRootNode( listNode );
            }

            if ( IncludeFavoriteSellers ) {
                listNode = CreateNode( "FavoriteSellers" );
                node = CreateNode( "Include", "true" );
                listNode.Add( node );

                AddNodeToXmlBodyRootNode( listNode );
            }

            if ( IncludeBuyingSummary ) {
                listNode = CreateNode( "BuyingSummary" );
                node = CreateNode( "Include", "true" );
                listNode.Add( node );

                AddNodeToXmlBodyRootNode( listNode );
            }

            if ( HideVariations ) {
                AddNodeToXmlBodyRootNode( "HideVariations", "true" );
            }

            // All five list nodes are always written, whatever else is set. With
            // CreateForBidList(2), BidList gets EntriesPerPage 200 and PageNumber 2, while
            // LostList, WonList, WatchList and BestOfferList each get only Include false.
            SetupListNode( "BidList", BidListPageNumber, BidListEntriesPerPage );

            SetupListNode( "LostList", LostListPageNumber, LostListEntriesPerPage );

            SetupListNode( "WonList", WonListPageNumber, WonListEntriesPerPage );

            SetupListNode( "WatchList", WatchListPageNumber, WatchListEntriesPerPage );

            SetupListNode( "BestOfferList", BestOfferListPageNumber, BestOfferListEntriesPerPage );
        }

        /// <summary>
        /// Appends one list node to the body root. An entries count of zero gives a bare Include
        /// false. Any other count gives Sort (for some lists), IncludeNotes, a Pagination block and
        /// an optional DurationInDays.
        /// </summary>
        protected void SetupListNode( string nodeName, int pageNumber, int entriesPerPage ) {
            XElement node = null;
            XElement listNode = CreateNode( nodeName );

            if ( entriesPerPage == 0 ) {
                // we don't need this list at all.
                node = CreateNode( "Include", "false" );
                listNode.Add( node );
            } else {
                // WonList and LostList get no Sort element; every other list is sorted by
                // TimeLeft.
                if ( !string.Equals( nodeName, "WonList" ) && !string.Equals( nodeName, "LostList" ) ) {
                    node = CreateNode( "Sort", "TimeLeft" );
                    listNode.Add( node );
                }

                node = CreateNode( "IncludeNotes", IncludeNotes );
                listNode.Add( node );

                XElement paginationNode = CreateNode( "Pagination" );

                node = CreateNode( "EntriesPerPage",  entriesPerPage.ToString());
                paginationNode.Add( node );

                // A page number of zero leaves PageNumber out of Pagination, so the request names
                // no page.
                if ( pageNumber != 0 ) {
                    node = CreateNode( "PageNumber", pageNumber.ToString());
                    paginationNode.Add( node );
                }
                listNode.Add( paginationNode );

                // DurationInDays is one shared value, so a non-zero setting is written into every
                // included list, and zero leaves it out.
                if ( DurationInDays != 0 ) {
                    node = CreateNode( "DurationInDays", DurationInDays.ToString());
                    listNode.Add( node );
                }
            }
            AddNodeToXmlBodyRootNode( listNode );
        }


        /// <summary>
        /// Passed to CreateNode as the IncludeNotes value of every list whose entries count is
        /// non-zero.
        /// </summary>
        public bool  IncludeNotes { get; set; }
      
        public bool  IncludeFavoriteSearches { get; set; }
      
        public bool  IncludeFavoriteSellers { get; set; }
       
        public bool  IncludeBuyingSummary { get; set; }

        #region These are all the properties associated with getting lists from ebay

        /// <summary>The page of data we want to receive in response to this request</summary>
        public int BidListPageNumber { get; set; }

        /// <summary>The page of data we want to receive in response to this request</summary>
        public int LostListPageNumber { get; set; }

        /// <summary>The page of data we want to receive in response to this request</summary>
        public int WonListPageNumber { get; set; }

        /// <summary>The page of data we want to receive in response to this request</summary>
        public int WatchListPageNumber { get; set; }

        /// <summary>The page of data we want to receive in response to this request</summary>
        public int BestOfferListPageNumber { get; set; }

        /// <summary>The number of records we want on a data page</summary>
        public int BidListEntriesPerPage { get; set; }

        /// <summary>The number of records we want on the data page</summary>
        public int LostListEntriesPerPage { get; set; }

        /// <summary>The number of records we want on the data page</summary>
        public int WonListEntriesPerPage { get; set; }

        /// <summary>The number of records we want on the data page</summary>
        public int WatchListEntriesPerPage { get; set; }

        /// <summary>The number of records we want on the data page</summary>
        public int BestOfferListEntriesPerPage { get; set; }

        /// <summary>The number of days we want back in terms of how far back in time we go</summary>
        public int DurationInDays { get; set; }

        /// <summary>
        /// Page sizes used by the factories: 100 for the watch list, 200 for the bid, lost and won
        /// lists, and 50 as the favorite-search MaxResults.
        /// </summary>
        public const int DefaultWatchListEntriesPerPage = 100;
        public const int DefaultBuyListEntriesPerPage = 200;
        public const int DefaultSavedSearchListEntriesPerPage = 50;

        
        /// <summary>
        /// Uses a fixed 25 entries per page instead of one of the named defaults.
        /// </summary>
        public static GetMyEbayBuyingRequest CreateForBestOfferList( int pageNumber ) {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForBestOfferList" );
            return new GetMyEbayBuyingRequest() {
                BestOfferListPageNumber = pageNumber,
                BestOfferListEntriesPerPage = 25,
                OutputSelector = "BestOfferList",
                CorrelationMessageID = "BestOfferList"
            };
        }

        /// <summary>
        /// Only BidList has a non-zero count, so all other lists are sent with Include false.
        /// </summary>
        public static GetMyEbayBuyingRequest CreateForBidList( int pageNumber ) {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForBidList" );
            return new GetMyEbayBuyingRequest() {
                BidListPageNumber = pageNumber,
                BidListEntriesPerPage = DefaultBuyListEntriesPerPage,
                OutputSelector = "BidList",
                CorrelationMessageID = "BidList"
            };
        }

        public static GetMyEbayBuyingRequest CreateForLostList( int pageNumber ) {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForLostList" );
            return new GetMyEbayBuyingRequest() {
                LostListPageNumber = pageNumber,
                LostListEntriesPerPage = DefaultBuyListEntriesPerPage,
                OutputSelector = "LostList",
                CorrelationMessageID = "LostList"
            };
        }

        /// <summary>
        /// The only factory that turns HideVariations off, so the won list includes variations.
        /// </summary>
        public static GetMyEbayBuyingRequest CreateForWonList( int pageNumber ) {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForWonList" );
            return new GetMyEbayBuyingRequest() {
                WonListPageNumber = pageNumber,
                WonListEntriesPerPage = DefaultBuyListEntriesPerPage,
                OutputSelector = "WonList",
                CorrelationMessageID = "WonList",
                HideVariations = false
            };
        }

        public static GetMyEbayBuyingRequest CreateForWatchList( int pageNumber ) {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForWatchList" );
            return new GetMyEbayBuyingRequest() {
                WatchListPageNumber = pageNumber,
                WatchListEntriesPerPage = DefaultWatchListEntriesPerPage,
                OutputSelector = "WatchList",
                CorrelationMessageID = "WatchList"
            };
        }

        /// <summary>
        /// Every list count stays zero, so all five lists are sent with Include false, and only the
        /// FavoriteSearches block carries data.
        /// </summary>
        public static GetMyEbayBuyingRequest CreateForFavoriteSearches() {
            LoggingManager.Instance.LogGeneric( LoggingLevel.Debug, null, "GetMyEbayBuyingRequest CreateForFavoriteSearches" );
            return new GetMyEbayBuyingRequest() {
                IncludeFavoriteSearches = true,
                OutputSelector = "FavoriteSearches",
                CorrelationMessageID = "FavoriteSearches"
            };
        }
        #endregion

    }
}
