// Stand-in for the marketplace's Shopping service (POST, routed by X-EBAY-API-CALL-NAME), answering
// in its XML form from the site's items and searches.
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        /// <summary>Shopping error codes ("hi.lo"): wrong input, invalid item id, invalid user id.</summary>
        public const string kShoppingInvalidQuery = "10.1";
        public const string kShoppingInvalidItem = "10.12";
        public const string kShoppingInvalidUser = "10.73";

        private Reply Shopping(Call call, string callName)
        {
            string site = State.SiteGlobalId("number", call.Header("X-EBAY-API-SITE-ID"));
            switch (callName)
            {
                case "GeteBayTime":
                    return new Reply { Xml = UrnResponse(callName, "Success") };
                case "FindPopularSearches":
                    return FindPopularSearches(call, site);
                case "FindPopularItems":
                    return FindPopularItems(call, site);
                case "GetMultipleItems":
                    return GetMultipleItems(call);
                case "GetUserProfile":
                    return GetUserProfile(call);
                case "GetSingleItem":
                case "GetItemStatus":
                case "GetShippingCosts":
                    return ShoppingItemCall(call, callName);
                default:
                    return TradingError(callName, kShoppingInvalidQuery, "Unsupported call " + callName + ".");
            }
        }

        /// <summary>The site's most searched keywords, most searched first.</summary>
        private Reply FindPopularSearches(Call call, string site)
        {
            int max = (int?)call.Body.Element(Urn + "MaxEntries") ?? 5;
            var keywords = State.Searches.Where(s => s.Key.Item1 == site).OrderByDescending(s => s.Value).Take(max).Select(s => s.Key.Item2);
            return new Reply
            {
                Xml = UrnResponse("FindPopularSearches", "Success", new XElement(Urn + "PopularSearchResult",
                    new XElement(Urn + "RelatedSearches", string.Join(";", keywords))))
            };
        }

        /// <summary>The site's active items matching any quoted phrase of the query, most watched first.</summary>
        private Reply FindPopularItems(Call call, string site)
        {
            int max = (int?)call.Body.Element(Urn + "MaxEntries") ?? 20;
            string[] phrases = ((string)call.Body.Element(Urn + "QueryKeywords") ?? "").Split('"').Where((p, i) => i % 2 == 1).ToArray();
            var items = State.Items.Where(i => i.Site == site && i.End > Now && i.Start <= Now
                    && phrases.Any(p => p.Split(' ').All(w => i.Title.IndexOf(w, System.StringComparison.OrdinalIgnoreCase) >= 0)))
                .OrderByDescending(i => (int)i.Data.Attribute("watchers")).Take(max).ToList();
            return new Reply
            {
                Xml = UrnResponse("FindPopularItems", "Success", items.Count == 0 ? null : new XElement(Urn + "ItemArray", items.Select(i => new XElement(Urn + "Item",
                    new XElement(Urn + "ItemID", i.Id),
                    new XElement(Urn + "Title", i.Title),
                    new XElement(Urn + "Site", (string)State.Sites.First(s => (string)s.Attribute("globalId") == i.Site).Attribute("name")),
                    new XElement(Urn + "WatchCount", i["watchers"]),
                    new XElement(Urn + "HitCount", i["views"]),
                    new XElement(Urn + "ListingType", i.Format.StartsWith("Auction") ? "Chinese" : "FixedPriceItem"),
                    new XElement(Urn + "TimeLeft", TimeLeft(i)),
                    new XElement(Urn + "GalleryURL", "http://127.0.0.1/pictures/" + i.Id + "/small.jpg"),
                    new XElement(Urn + "CurrentPrice", new XAttribute("currencyID", i.Currency), Money(i.Price)),
                    new XElement(Urn + "ConvertedCurrentPrice", new XAttribute("currencyID", i.Currency), Money(i.Price)),
                    new XElement(Urn + "BidCount", i.Bids),
                    new XElement(Urn + "ShippingCostSummary",
                        new XElement(Urn + "ShippingServiceCost", new XAttribute("currencyID", i.Currency), Money(i.Shipping)),
                        new XElement(Urn + "ShippingType", i["shippingType"]))))))
            };
        }

        /// <summary>A member's profile and feedback history from the data file.</summary>
        private Reply GetUserProfile(Call call)
        {
            string id = ((string)call.Body.Element(Urn + "UserID") ?? "").ToLowerInvariant();
            MarketplaceState.User user;
            if (!State.Users.TryGetValue(id, out user))
                return TradingError("GetUserProfile", kShoppingInvalidUser, "Invalid user ID.", id);
            XElement data = user.Data;
            return new Reply
            {
                Xml = UrnResponse("GetUserProfile", "Success",
                    new XElement(Urn + "User",
                        new XElement(Urn + "UserID", user.Id),
                        new XElement(Urn + "FeedbackScore", (string)data.Attribute("feedbackScore")),
                        new XElement(Urn + "PositiveFeedbackPercent", (string)data.Attribute("feedbackPercent") ?? "0"),
                        new XElement(Urn + "RegistrationDate", (string)data.Attribute("registered") + "T00:00:00.000Z"),
                        new XElement(Urn + "RegistrationSite", (string)user.Registration.Attribute("country")),
                        new XElement(Urn + "NewUser", (int)data.Attribute("feedbackScore") < 10 ? "true" : "false"),
                        new XElement(Urn + "TopRatedSeller", State.Items.Any(i => i.Seller == user.Id && i.Flag("topRated")) ? "true" : "false"),
                        new XElement(Urn + "MyWorldSmallImage", "http://127.0.0.1/members/" + user.Id + "/small.jpg")),
                    new XElement(Urn + "FeedbackHistory", new[] { "Positive", "Neutral", "Negative" }.SelectMany(kind =>
                        data.Elements("feedback").Select(f => new XElement(Urn + (kind + "FeedbackPeriods"),
                            new XElement(Urn + "PeriodInDays", (string)f.Attribute("days")),
                            new XElement(Urn + "Count", (string)f.Attribute(kind.ToLowerInvariant())))))))
            };
        }

        /// <summary>The large picture of each asked item; an unknown id gives the Shopping error form.</summary>
        private Reply GetMultipleItems(Call call)
        {
            var ids = call.Body.Elements(Urn + "ItemID").Select(e => e.Value).ToList();
            string unknown = ids.FirstOrDefault(id => State.FindItem(id) == null);
            if (unknown != null)
                return TradingError("GetMultipleItems", kShoppingInvalidItem, "Invalid item ID.", unknown);
            // GetMultipleItems here gives only each item's id and a local picture URL, while the
            // real Shopping call returns the full item details.
            return new Reply
            {
                Xml = UrnResponse("GetMultipleItems", "Success", ids.Select(id => new XElement(Urn + "Item",
                    new XElement(Urn + "ItemID", id),
                    new XElement(Urn + "PictureURL", "http://127.0.0.1/pictures/" + id + "/large.jpg"))))
            };
        }
    }
}
