/*
 * Builds the XML body of a GetMyeBaySelling call. It has one child per seller list (active,
 * scheduled, sold, unsold) carrying paging, sort and duration, plus optional watch-count,
 * selling-summary and variation flags. The constructor fixes the verb and response type and sets
 * HideVariations to true; BuildRequest then writes the nodes in a fixed order. Each static factory
 * asks for one page of one list at 200 entries. It leaves the other lists at zero entries, so they
 * go out with Include=false, and sets OutputSelector and CorrelationMessageID to that list's name.
 */
using System.Xml.Linq;

using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetMyEbaySellingRequest : GetMyEbayRequest
    {
        /// <summary>
        /// Used by each factory below as the page size for the one list it requests.
        /// </summary>
        public const int DefaultSellListEntriesPerPage = 200;

        #region APIParameters

        /// <summary>
        /// An entries-per-page of 0, the default, excludes that list from the reply. A list's page
        /// number and duration are sent only when non-zero.
        /// </summary>
        public int ActiveListEntriesPerPage { get; set; }
        public int SoldListEntriesPerPage { get; set; }
        public int UnsoldListEntriesPerPage { get; set; }
        public int ScheduledListEntriesPerPage { get; set; }

        public int ActiveListPageNumber { get; set; }
        public int SoldListPageNumber { get; set; }
        public int UnsoldListPageNumber { get; set; }
        public int ScheduledListPageNumber { get; set; }

        public bool IncludeWatchCount { get; set; }
        public bool IncludeSellingSummary { get; set; }
        public bool ExcludeNonSummary { get; set; }

        public int ActiveDurationInDays { get; set; }
        public int SoldDurationInDays { get; set; }
        public int UnsoldDurationInDays { get; set; }
        public int ScheduledDurationInDays { get; set; }

        #endregion

        public GetMyEbaySellingRequest() : base("GetMyeBaySellingRequest")
        {
            verb = "GetMyeBaySelling";
            ResponseClass = typeof(GetMyEbaySellingResponse);

            HideVariations = true;
        }

        #region Internal Methods

        internal override void BuildRequest()
        {
            base.BuildRequest();

            // The ReturnSummary detail level is always requested, whichever lists are included.
            AddNodeToXmlBodyRootNode("DetailLevel", "ReturnSummary");

            // Only the active list is given a sort (by time left); the other three pass null and
            // send no Sort node.
            SetupListNode("ActiveList", "TimeLeft",
                ActiveListPageNumber, ActiveListEntriesPerPage, ActiveDurationInDays);

            SetupListNode("ScheduledList", null,
                ScheduledListPageNumber, ScheduledListEntriesPerPage, ScheduledDurationInDays);

            SetupListNode("SoldList", null,
                SoldListPageNumber, SoldListEntriesPerPage, SoldDurationInDays);

            SetupListNode("UnsoldList", null,
                UnsoldListPageNumber, UnsoldListEntriesPerPage, UnsoldDurationInDays);

            if (IncludeWatchCount)
            {
                AddNodeToXmlBodyRootNode("IncludeWatchCount", "true");
            }

            if (IncludeSellingSummary)
            {
                var summaryNode = CreateNode("SellingSummary");

                var inc = CreateNode("Include", "true");
                summaryNode.Add(inc);

                AddNodeToXmlBodyRootNode(summaryNode);
            }

            if (HideVariations)
            {
                AddNodeToXmlBodyRootNode("HideVariations", "true");
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes one list element. ("ActiveList", "TimeLeft", 3, 200, 0) gives Sort=TimeLeft and
        /// Pagination with EntriesPerPage=200 and PageNumber=3, with no DurationInDays.
        /// ("SoldList", null, 5, 0, 30) gives only Include=false, because a zero page size ignores
        /// page, sort and duration.
        /// </summary>
        protected void SetupListNode(string nodeName, string sort,
            int pageNumber, int entriesPerPage, int durationInDays)
        {
            XElement node = null;

            var listNode = CreateNode(nodeName);

            if (entriesPerPage == 0)
            {
                node = CreateNode("Include", "false");
                listNode.Add(node);
            }
            else
            {
                if (!string.IsNullOrEmpty(sort))
                {
                    node = CreateNode("Sort", sort);
                    listNode.Add(node);
                }

                var pagination = CreateNode("Pagination");

                node = CreateNode("EntriesPerPage", entriesPerPage.ToString());
                pagination.Add(node);

                // A page number of 0 is left out rather than sent.
                if (pageNumber != 0)
                {
                    node = CreateNode("PageNumber", pageNumber.ToString());
                    pagination.Add(node);
                }

                listNode.Add(pagination);

                if (durationInDays != 0)
                {
                    node = CreateNode("DurationInDays", durationInDays.ToString());
                    listNode.Add(node);
                }
            }

            AddNodeToXmlBodyRootNode(listNode);
        }

        public static GetMyEbaySellingRequest CreateForActiveList(int pageNumber)
        {
            return new GetMyEbaySellingRequest()
            {
                ActiveListPageNumber = pageNumber,
                ActiveListEntriesPerPage = GetMyEbaySellingRequest.DefaultSellListEntriesPerPage,

                OutputSelector = "ActiveList",
                CorrelationMessageID = "ActiveList"
            };
        }

        public static GetMyEbaySellingRequest CreateForScheduledList(int pageNumber)
        {
            return new GetMyEbaySellingRequest()
            {
                ScheduledListPageNumber = pageNumber,
                ScheduledListEntriesPerPage = GetMyEbaySellingRequest.DefaultSellListEntriesPerPage,

                OutputSelector = "ScheduledList",
                CorrelationMessageID = "ScheduledList"
            };
        }

        /// <summary>
        /// Unlike the other factories, this one turns HideVariations off, so BuildRequest omits the
        /// HideVariations node.
        /// </summary>
        public static GetMyEbaySellingRequest CreateForSoldList(int pageNumber)
        {
            return new GetMyEbaySellingRequest()
            {
                SoldListPageNumber = pageNumber,
                SoldListEntriesPerPage = GetMyEbaySellingRequest.DefaultSellListEntriesPerPage,

                OutputSelector = "SoldList",
                CorrelationMessageID = "SoldList",
                HideVariations = false
            };
        }

        public static GetMyEbaySellingRequest CreateForUnsoldList(int pageNumber)
        {
            return new GetMyEbaySellingRequest()
            {
                UnsoldListPageNumber = pageNumber,
                UnsoldListEntriesPerPage = GetMyEbaySellingRequest.DefaultSellListEntriesPerPage,

                OutputSelector = "UnsoldList",
                CorrelationMessageID = "UnsoldList"
            };
        }
        #endregion
    }
}
