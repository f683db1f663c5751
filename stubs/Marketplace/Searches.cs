// Stand-in for the marketplace's saved searches: the FindingUserSettingsService operations that
// save, remove and list them, and their search URL as GetMyeBayBuying gives it, built from the
// stored search request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        private static readonly Dictionary<string, string> SortCodes = new Dictionary<string, string>
        {
            { "EndTimeSoonest", "1" }, { "CurrentPriceHighest", "3" }, { "BidCountFewest", "4" }, { "BidCountMost", "5" },
            { "DistanceNearest", "7" }, { "StartTimeNewest", "10" }, { "BestMatch", "12" },
            { "PricePlusShippingLowest", "15" }, { "PricePlusShippingHighest", "16" }
        };

        private Reply SavedSearches(Call call, XNamespace ns, string operation)
        {
            MarketplaceState.User user = SoaUser(call);
            if (user == null)
                return SoaError(ns, operation, kBadToken, "Security", "The IAF token is not valid.", "Security");
            if (operation == "retrieveFavoriteSearchWithAttributes")
                return SoaReply(ns, operation, user.Searches.Select(s => new XElement(ns + "favoriteSearchRecordWithAttributesResponse",
                    new XElement(ns + "searchId", (string)s.Attribute("id")),
                    new XElement(ns + "searchName", (string)s.Attribute("name")),
                    new XElement(ns + "emailMe", (string)s.Attribute("emailMe")),
                    new XElement(ns + "createDate", (string)s.Attribute("created")),
                    new XElement(ns + "searchFrequency", "Daily"))));

            XElement saved;
            if (operation == "removeFavoriteSearch")
            {
                string id = (string)call.Body.Element(ns + "searchId");
                string name = (string)call.Body.Element(ns + "searchName");
                saved = user.Searches.FirstOrDefault(s => id != null ? (string)s.Attribute("id") == id : (string)s.Attribute("name") == name);
                if (saved == null)
                    return SoaError(ns, operation, "21", "Request", "No such saved search.");
                user.Searches.Remove(saved);
            }
            else
            {
                XElement record = call.Body.Element(ns + "favoriteSearchRecordRequest");
                string name = (string)record.Element(ns + "searchName");
                if (user.Searches.Any(s => string.Equals((string)s.Attribute("name"), name, StringComparison.OrdinalIgnoreCase)))
                    return SoaError(ns, operation, "20", "Request", "A saved search with this name exists.");
                saved = new XElement("saved", new XAttribute("id", State.NextId("S")), new XAttribute("name", name),
                    new XAttribute("emailMe", (string)record.Element(ns + "emailMe")), new XAttribute("created", Iso(Now)),
                    call.Body.Element(ns + "findItemsAdvancedRequest"));
                user.Searches.Add(saved);
            }
            return SoaReply(ns, operation, new XElement(ns + "favoriteSearchRecordResponse",
                new XElement(ns + "searchId", (string)saved.Attribute("id")), new XElement(ns + "searchName", (string)saved.Attribute("name"))));
        }

        /// <summary>A saved search as GetMyeBayBuying lists it: its name, keywords and search URL.</summary>
        private XElement FavoriteSearch(XElement saved)
        {
            XElement search = saved.Elements().First();
            XNamespace ns = search.Name.Namespace;
            var filters = search.Elements(ns + "itemFilter").ToDictionary(
                f => (string)f.Element(ns + "name"), f => f.Elements(ns + "value").Select(v => v.Value).ToList());
            var query = new List<string> { "_from=R40" };
            Action<string, string> add = (key, value) => query.Add(key + "=" + WebUtility.UrlEncode(value));
            string keywords = (string)search.Element(ns + "keywords");
            if (keywords != null)
                add("_nkw", keywords);
            add("_sacat", (string)search.Element(ns + "categoryId") ?? "0");
            if (filters.ContainsKey("MinPrice"))
                add("_udlo", filters["MinPrice"][0]);
            if (filters.ContainsKey("MaxPrice"))
                add("_udhi", filters["MaxPrice"][0]);
            if (filters.ContainsKey("Condition"))
                add("LH_ItemCondition", string.Join("|", filters["Condition"].Select(c => c == "New" ? "1000" : c == "Used" ? "3000" : c)));
            var types = filters.ContainsKey("ListingType") ? filters["ListingType"] : new List<string>();
            if (types.Contains("FixedPrice") || types.Contains("StoreInventory"))
                add("LH_BIN", "1");
            var auctionTypes = types.Select(t => t == "Auction" ? "AUCTION_NOT_WITH_BIN" : t == "AuctionWithBIN" ? "AUCTION_WITH_BIN" : t == "Classified" ? "CLASSIFIED" : null)
                .Where(t => t != null).ToList();
            if (auctionTypes.Count > 0)
                add("fslistingtypes", string.Join("|", auctionTypes));
            foreach (var flag in new[] { "FreeShippingOnly:LH_FS", "TopRatedSellerOnly:LH_TopRatedSellers", "ReturnsAcceptedOnly:LH_RPA", "BestOfferOnly:LH_BO" })
                if (filters.ContainsKey(flag.Split(':')[0]))
                    add(flag.Split(':')[1], "1");
            string sort;
            if (SortCodes.TryGetValue((string)search.Element(ns + "sortOrder") ?? "", out sort))
                add("_sop", sort);
            return new XElement(Urn + "FavoriteSearch",
                new XElement(Urn + "SearchName", (string)saved.Attribute("name")),
                new XElement(Urn + "SearchQuery", "http://127.0.0.1/sch/i.html?" + string.Join("&", query)),
                keywords == null ? null : new XElement(Urn + "QueryKeywords", keywords));
        }
    }
}
