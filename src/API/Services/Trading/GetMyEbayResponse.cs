/*
 * Turns one list node of a My eBay reply into a PagedCollection of MyEbayItem. ModelBuilder first
 * fills each Item from the fields shared with other calls. The item is then completed from its
 * SellingStatus, ListingDetails, Transaction and BestOfferDetails children and stamped with the
 * caller's origin. Page numbers come from the node's pagination data, with the requested page as
 * the fallback. Every lookup uses the serviceNS namespace.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Common part of the My eBay buying and selling replies: one paged item list.
    /// </summary>
    public class GetMyEbayResponse : EbayTradingResponse
    {
        /// <summary>
        /// Reads the ItemArray/Item entries, each with its Transaction where it has one, and the
        /// PaginationResult of a list node. A missing node gives an empty page, never null.
        /// </summary>
        protected PagedCollection<MyEbayItem> ParseGetMyeBayResponse(XElement listNode, int requestedPage, ItemOriginType origin)
        {
            var items = new List<MyEbayItem>();
            // A null node gives the requested page with zero pages and zero entries.
            if (listNode == null)
                return new PagedCollection<MyEbayItem>(items, requestedPage, 0, 0);

            XElement itemArray = listNode.Element(serviceNS + "ItemArray");
            if (itemArray != null)
            {
                foreach (XElement itemNode in itemArray.Elements(serviceNS + "Item"))
                {
                    EbayItem item = ModelBuilder.ToEbayItemFromShared(new EbayItem(), itemNode);
                    XElement sellingStatus = itemNode.Element(serviceNS + "SellingStatus");
                    // Each block below runs only when its child node is present. For example, an
                    // item without SellingStatus keeps whatever ModelBuilder set for its price and
                    // bid count.
                    if (sellingStatus != null)
                    {
                        item.CurrentPrice = ModelBuilder.ToAmountType(sellingStatus.Element(serviceNS + "CurrentPrice"));
                        item.ConvertedCurrentPrice = ModelBuilder.ToAmountType(sellingStatus.Element(serviceNS + "ConvertedCurrentPrice"));
                        // A missing BidCount gives 0.
                        item.BidCount = sellingStatus.GetChildInteger(serviceNS + "BidCount", 0);
                    }
                    XElement listingDetails = itemNode.Element(serviceNS + "ListingDetails");
                    if (listingDetails != null)
                    {
                        item.ListingEndTime = listingDetails.GetChildDateTime(serviceNS + "EndTime");
                        item.ListingStartTime = listingDetails.GetChildDateTime(serviceNS + "StartTime");
                    }
                    XElement transactionNode = itemNode.Element(serviceNS + "Transaction");
                    if (transactionNode != null)
                    {
                        var transaction = new ItemTransaction();
                        // A new transaction is filled in place through ref and only then attached
                        // to the item.
                        ToItemTransaction(transactionNode, ref transaction);
                        item.Transaction = transaction;
                    }
                    XElement bestOfferDetails = itemNode.Element(serviceNS + "BestOfferDetails");
                    if (bestOfferDetails != null)
                    {
                        // A missing BestOfferCount gives 0.
                        item.BestOfferSellerCount = bestOfferDetails.GetChildInteger(serviceNS + "BestOfferCount", 0);
                    }
                    // Each item carries the origin passed in, so items read from different lists
                    // can be told apart.
                    item.ItemOrigin = origin;
                    items.Add(item);
                }
            }

            PagedResults<MyEbayItem> paging = ModelBuilder.ToPagedResultsFromTrading(listNode, items, serviceNS);
            // When no pagination can be read, the result is one page holding everything parsed.
            // For example, 7 items give the requested page, 1 page and 7 entries. A present node
            // without pagination therefore reports 1 page even with no items, while a null node
            // reports 0.
            if (paging == null)
                return new PagedCollection<MyEbayItem>(items, requestedPage, 1, items.Count);
            // A page number of 0 or below is replaced by the requested page. For example, paging
            // page 0 with requested page 3 gives page 3. Total pages and entries always come from
            // the paging data.
            return new PagedCollection<MyEbayItem>(items, paging.PageNumber > 0 ? paging.PageNumber : requestedPage,
                paging.TotalPages, paging.TotalEntries);
        }
    }
}
