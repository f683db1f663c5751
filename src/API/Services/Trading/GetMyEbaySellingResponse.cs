/*
 * Reads a GetMyeBaySelling reply into four paged collections (active, scheduled, sold, unsold) and
 * two summary counts. After the base setup, ProcessResponse runs only when content is ready. It
 * looks each list up under serviceNS, parses it with the page number from the originating
 * GetMyEbaySellingRequest, and then reads the Summary element.
 */
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetMyEbaySellingResponse : GetMyEbayResponse
    {
        public int ActiveListCount { get; protected set; }
        public int SoldListCount { get; protected set; }
        public PagedCollection<MyEbayItem> ActivePagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> ScheduledPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> SoldPagedCollection { get; protected set; }
        public PagedCollection<MyEbayItem> UnsoldPagedCollection { get; protected set; }

        #region Internal Methods

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        internal override void ProcessResponse()
        {
            // Request must be a GetMyEbaySellingRequest; otherwise the cast yields null and the
            // page-number reads below throw.
            GetMyEbaySellingRequest request =
                Request as GetMyEbaySellingRequest;

            // Active List

            XElement node = contentNode.Element(serviceNS + "ActiveList");

            ActivePagedCollection = ParseGetMyeBayResponse(
                node, request.ActiveListPageNumber, ItemOriginType.SellingActive);

            // Scheduled List

            node = contentNode.Element(serviceNS + "ScheduledList");

            ScheduledPagedCollection = ParseGetMyeBayResponse(
                node, request.ScheduledListPageNumber, ItemOriginType.SellingScheduled);

            // Sold List

            node = contentNode.Element(serviceNS + "SoldList");

            SoldPagedCollection = ParseGetMyeBayResponse(
                node, request.SoldListPageNumber, ItemOriginType.SellingSold);

            // Unsold List

            node = contentNode.Element(serviceNS + "UnsoldList");

            UnsoldPagedCollection = ParseGetMyeBayResponse(
                node, request.UnsoldListPageNumber, ItemOriginType.SellingUnsold);

            // Summary

            ParseSellingSummary(contentNode.Element(serviceNS + "Summary"));
        }

        #endregion

        #region Private Helper Methods

        private void ParseSellingSummary(XElement node)
        {
            // A missing Summary leaves both counts unchanged, and a count missing inside it gets
            // the -1 fallback. ActiveListCount comes from the summary's ActiveAuctionCount, not
            // from the size of ActivePagedCollection.
            if (node != null)
            {
                ActiveListCount = node.GetChildInteger(serviceNS + "ActiveAuctionCount", -1);
                SoldListCount = node.GetChildInteger(serviceNS + "TotalSoldCount", -1);
            }
        }

        #endregion
    }
}
