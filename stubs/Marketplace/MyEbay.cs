// Stand-in for the marketplace's My eBay calls: the watch list (Trading AddToWatchList,
// RemoveFromWatchList), the buying lists (Trading GetMyeBayBuying) computed from what the user
// watched, bid on, offered and bought, the selling lists (Trading GetMyeBaySelling) of the user's
// own items, and the removals from the won and lost lists (SOA
// MyEbayApplicationService).
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        /// <summary>SOA security error for a missing or unknown token.</summary>
        public const string kBadToken = "11002";

        private Reply ChangeWatchList(Call call, MarketplaceState.User user, string callName)
        {
            var ids = call.Body.Elements(Urn + "ItemID").Select(e => e.Value).ToList();
            string unknown = ids.FirstOrDefault(id => State.FindItem(id) == null);
            if (unknown != null)
                return TradingError(callName, kNoItem, "Item \"" + unknown + "\" is invalid.", unknown);
            foreach (string id in ids)
            {
                bool changed = callName == "AddToWatchList" ? user.Watching.Add(id) : user.Watching.Remove(id);
                if (!changed)
                    return TradingError(callName, callName == "AddToWatchList" ? 21003 : 21002,
                        callName == "AddToWatchList" ? "The item is already in the watch list." : "The item is not in the watch list.", id);
            }
            return new Reply { Xml = UrnResponse(callName, "Success", new XElement(Urn + "WatchListCount", user.Watching.Count)) };
        }

        private bool BidOn(MarketplaceState.User user, MarketplaceState.Item item)
        {
            return State.Bids.Any(b => b.Item == item && b.Buyer == user);
        }

        private bool Won(MarketplaceState.User user, MarketplaceState.Item item)
        {
            return State.Transactions.Any(t => t.Item == item && t.Buyer == user);
        }

        /// <summary>Items as list entries without a sale.</summary>
        private static IEnumerable<MarketplaceState.Deal> Entries(IEnumerable<MarketplaceState.Item> items)
        {
            return items.Select(i => new MarketplaceState.Deal { Item = i });
        }

        /// <summary>Each asked list, paged as asked, with the buying summary counts; a won entry is one of the user's purchases.</summary>
        private Reply GetMyEbayBuying(Call call, MarketplaceState.User user)
        {
            var lists = new Dictionary<string, IEnumerable<MarketplaceState.Deal>>
            {
                { "WatchList", Entries(State.Items.Where(i => user.Watching.Contains(i.Id)).OrderBy(i => i.End)) },
                { "BidList", Entries(State.Items.Where(i => i.End > Now && BidOn(user, i)).OrderBy(i => i.End)) },
                { "BestOfferList", Entries(State.Items.Where(i => i.End > Now && State.Offers.Any(o => o.Item == i && o.Buyer == user)).OrderBy(i => i.End)) },
                { "WonList", State.Transactions.Where(t => t.Buyer == user && !user.HiddenWon.Contains(t.Item.Id)) },
                { "LostList", Entries(State.Items.Where(i => i.End <= Now && BidOn(user, i) && !Won(user, i) && !user.HiddenLost.Contains(i.Id))) }
            };
            var content = ListNodes(call, lists);
            if (call.Body.Element(Urn + "FavoriteSearches") != null)
                content.Add(new XElement(Urn + "FavoriteSearches", user.Searches.Select(FavoriteSearch)));
            content.Add(new XElement(Urn + "BuyingSummary",
                new XElement(Urn + "BiddingCount", lists["BidList"].Count()),
                new XElement(Urn + "WinningCount", lists["BidList"].Count(e => State.HighBid(e.Item).Buyer == user)),
                new XElement(Urn + "WonCount", lists["WonList"].Count())));
            return new Reply { Xml = UrnResponse("GetMyeBayBuying", "Success", content) };
        }

        /// <summary>Each list the request asks for, paged as asked; an entry with a sale carries its transaction.</summary>
        private List<XElement> ListNodes(Call call, Dictionary<string, IEnumerable<MarketplaceState.Deal>> lists)
        {
            var content = new List<XElement>();
            foreach (var list in lists)
            {
                XElement asked = call.Body.Element(Urn + list.Key);
                if (asked == null || (string)asked.Element(Urn + "Include") == "false")
                    continue;
                XElement paging = asked.Element(Urn + "Pagination");
                int perPage = (int?)paging?.Element(Urn + "EntriesPerPage") ?? 25;
                int page = (int?)paging?.Element(Urn + "PageNumber") ?? 1;
                var all = list.Value.ToList();
                content.Add(new XElement(Urn + list.Key,
                    new XElement(Urn + "ItemArray", all.Skip((page - 1) * perPage).Take(perPage).Select(e =>
                    {
                        XElement node = ItemNode(e.Item, true);
                        node.Add(new XElement(Urn + "ListingDetails", new XElement(Urn + "StartTime", Iso(e.Item.Start)), new XElement(Urn + "EndTime", Iso(e.Item.End))),
                            e.Id == null ? null : TransactionNode(e));
                        return node;
                    })),
                    new XElement(Urn + "PaginationResult",
                        new XElement(Urn + "TotalNumberOfPages", (all.Count + perPage - 1) / perPage),
                        new XElement(Urn + "TotalNumberOfEntries", all.Count))));
            }
            return content;
        }

        private Reply GetMyEbaySelling(Call call, MarketplaceState.User user)
        {
            var own = State.Items.Where(i => i.Seller == user.Id).ToList();
            var lists = new Dictionary<string, IEnumerable<MarketplaceState.Deal>>
            {
                { "ActiveList", Entries(own.Where(i => i.Start <= Now && i.End > Now).OrderBy(i => i.End)) },
                { "ScheduledList", Entries(own.Where(i => i.Start > Now)) },
                { "SoldList", State.Transactions.Where(t => t.Item.Seller == user.Id) },
                { "UnsoldList", Entries(own.Where(i => i.End <= Now && !State.Transactions.Any(t => t.Item == i))) }
            };
            var content = ListNodes(call, lists);
            foreach (XElement item in content.Descendants(Urn + "Item"))
                item.Add(new XElement(Urn + "BestOfferDetails", new XElement(Urn + "BestOfferCount",
                    State.Offers.Count(o => o.Item.Id == (string)item.Element(Urn + "ItemID") && o.Status == "Pending"))));
            content.Add(new XElement(Urn + "Summary",
                new XElement(Urn + "ActiveAuctionCount", lists["ActiveList"].Count()),
                new XElement(Urn + "TotalSoldCount", State.Transactions.Where(t => t.Item.Seller == user.Id).Sum(t => t.Quantity))));
            return new Reply { Xml = UrnResponse("GetMyeBaySelling", "Success", content) };
        }

        private Reply HideFromList(Call call, XNamespace ns, string operation)
        {
            MarketplaceState.User user = SoaUser(call);
            if (user == null)
                return SoaError(ns, operation, kBadToken, "Security", "The IAF token is not valid.", "Security");
            foreach (XElement id in call.Body.Elements(ns + "itemID"))
                (operation == "removeFromWonList" ? user.HiddenWon : user.HiddenLost).Add(id.Value);
            return SoaReply(ns, operation);
        }
    }
}
