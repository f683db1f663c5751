// Stand-in for the marketplace's Finding service (findItemsAdvanced): searches the items of the
// request's site that are still active, with the request's keywords and filters, sorts and pages
// them, and adds the category and condition histograms that the request asks for.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        public static string Money(decimal value)
        {
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>The ISO 8601 duration from now to the item's end, zero once ended.</summary>
        public string TimeLeft(MarketplaceState.Item item)
        {
            TimeSpan left = item.End - Now;
            if (left <= TimeSpan.Zero)
                return "PT0S";
            return string.Format("P{0}DT{1}H{2}M{3}S", left.Days, left.Hours, left.Minutes, left.Seconds);
        }

        private Reply FindItemsAdvanced(Call call, XNamespace ns)
        {
            XElement request = call.Body;
            string site = call.Header("X-EBAY-SOA-GLOBAL-ID") ?? "";
            string country;
            State.SiteCountries.TryGetValue(site, out country);
            string postalCode = (string)request.Element(ns + "buyerPostalCode");
            if (postalCode != null && !State.IsPostalCodeOf(country, postalCode))
                return SoaError(ns, "findItemsAdvanced", "18", "Request", "Invalid postal code for the site.", "Marketplace", "Search");

            var filters = request.Elements(ns + "itemFilter").ToDictionary(
                f => (string)f.Element(ns + "name"), f => f.Elements(ns + "value").Select(v => v.Value).ToList());
            Func<string, bool> on = name => filters.ContainsKey(name) && filters[name].Contains("true");
            string[] words = ((string)request.Element(ns + "keywords") ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string category = (string)request.Element(ns + "categoryId");
            if (words.Length > 0)
            {
                var key = Tuple.Create(site, string.Join(" ", words).ToLowerInvariant());
                State.Searches[key] = State.Searches.GetValueOrDefault(key) + 1;
            }

            // Each keyword is matched as a case-insensitive substring of the title, so car also
            // matches scarf. The Finding API matches keywords as words instead.
            IEnumerable<MarketplaceState.Item> found = State.Items.Where(i => i.Site == site && i.End > Now && i.Start <= Now
                && words.All(w => i.Title.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)
                && (category == null || i["category"] == category));
            if (filters.ContainsKey("Seller"))
                found = found.Where(i => filters["Seller"].Contains(i.Seller, StringComparer.OrdinalIgnoreCase));
            if (filters.ContainsKey("MinPrice"))
                found = found.Where(i => i.Price >= decimal.Parse(filters["MinPrice"][0], CultureInfo.InvariantCulture));
            if (filters.ContainsKey("MaxPrice"))
                found = found.Where(i => i.Price <= decimal.Parse(filters["MaxPrice"][0], CultureInfo.InvariantCulture));
            if (filters.ContainsKey("ListingType") && !filters["ListingType"].Contains("All"))
                found = found.Where(i => filters["ListingType"].Contains(i.Format));
            if (filters.ContainsKey("Condition"))
                found = found.Where(i => filters["Condition"].Contains(i["condition"])
                    || filters["Condition"].Contains(i["condition"] == "1000" ? "New" : i["condition"] == "3000" ? "Used" : "Unspecified"));
            if (on("FreeShippingOnly"))
                found = found.Where(i => i.Shipping == 0);
            if (on("BestOfferOnly"))
                found = found.Where(i => i.Flag("bestOffer"));
            if (on("ReturnsAcceptedOnly"))
                found = found.Where(i => i.Flag("returns"));
            if (on("TopRatedSellerOnly"))
                found = found.Where(i => i.Flag("topRated"));

            // Orders not listed here, such as BestMatch and CurrentPriceLowest, keep the items in
            // stored order. The Finding API ranks BestMatch by relevance and sorts
            // CurrentPriceLowest by ascending price.
            switch ((string)request.Element(ns + "sortOrder"))
            {
                case "CurrentPriceHighest": found = found.OrderByDescending(i => i.Price); break;
                case "PricePlusShippingLowest": found = found.OrderBy(i => i.Price + i.Shipping); break;
                case "PricePlusShippingHighest": found = found.OrderByDescending(i => i.Price + i.Shipping); break;
                case "EndTimeSoonest": found = found.OrderBy(i => i.End); break;
                case "StartTimeNewest": found = found.OrderByDescending(i => i.Start); break;
                case "BidCountMost": found = found.OrderByDescending(i => i.Bids); break;
                case "BidCountFewest": found = found.OrderBy(i => i.Bids); break;
            }
            List<MarketplaceState.Item> all = found.ToList();

            XElement paging = request.Element(ns + "paginationInput");
            // There is no upper limit on entriesPerPage or pageNumber here, while the Finding API
            // allows at most 100 for each.
            int perPage = Math.Max(1, (int?)paging?.Element(ns + "entriesPerPage") ?? 100);
            int page = Math.Max(1, (int?)paging?.Element(ns + "pageNumber") ?? 1);
            List<MarketplaceState.Item> shown = all.Skip((page - 1) * perPage).Take(perPage).ToList();
            var selectors = request.Elements(ns + "outputSelector").Select(o => o.Value).ToList();

            return SoaReply(ns, "findItemsAdvanced",
                new XElement(ns + "searchResult", new XAttribute("count", shown.Count), shown.Select(i => FindingItem(ns, i))),
                new XElement(ns + "paginationOutput",
                    new XElement(ns + "pageNumber", page), new XElement(ns + "entriesPerPage", perPage),
                    new XElement(ns + "totalPages", (all.Count + perPage - 1) / perPage), new XElement(ns + "totalEntries", all.Count)),
                !selectors.Contains("CategoryHistogram") ? null : new XElement(ns + "categoryHistogramContainer",
                    all.GroupBy(i => i["category"]).Select(g => new XElement(ns + "categoryHistogram",
                        new XElement(ns + "categoryId", g.Key), new XElement(ns + "categoryName", g.First()["categoryName"]),
                        new XElement(ns + "count", g.Count())))),
                !selectors.Contains("ConditionHistogram") ? null : new XElement(ns + "conditionHistogramContainer",
                    all.GroupBy(i => i["condition"]).Select(g => new XElement(ns + "conditionHistogram",
                        new XElement(ns + "condition", new XElement(ns + "conditionId", g.Key),
                            new XElement(ns + "conditionDisplayName", g.First()["conditionName"])),
                        new XElement(ns + "count", g.Count())))));
        }

        private XElement FindingItem(XNamespace ns, MarketplaceState.Item i)
        {
            // convertedCurrentPrice repeats the item's own price and currency, and autoPay and
            // shipToLocations are fixed values. The Finding API converts the price into the site's
            // currency and reports each listing's own settings.
            return new XElement(ns + "item",
                new XElement(ns + "itemId", i.Id),
                new XElement(ns + "title", i.Title),
                new XElement(ns + "globalId", i.Site),
                new XElement(ns + "primaryCategory", new XElement(ns + "categoryId", i["category"])),
                new XElement(ns + "galleryURL", "http://127.0.0.1/pictures/" + i.Id + "/small.jpg"),
                new XElement(ns + "pictureURLLarge", "http://127.0.0.1/pictures/" + i.Id + "/large.jpg"),
                new XElement(ns + "location", i["location"]),
                new XElement(ns + "autoPay", "false"),
                new XElement(ns + "shippingInfo",
                    new XElement(ns + "shippingServiceCost", new XAttribute("currencyId", i.Currency), Money(i.Shipping)),
                    new XElement(ns + "shippingType", i["shippingType"]),
                    new XElement(ns + "shipToLocations", "Worldwide")),
                new XElement(ns + "sellingStatus",
                    new XElement(ns + "currentPrice", new XAttribute("currencyId", i.Currency), Money(i.Price)),
                    new XElement(ns + "convertedCurrentPrice", new XAttribute("currencyId", i.Currency), Money(i.Price)),
                    i.Format.StartsWith("Auction") ? new XElement(ns + "bidCount", i.Bids) : null,
                    new XElement(ns + "sellingState", "Active"),
                    new XElement(ns + "timeLeft", TimeLeft(i))),
                new XElement(ns + "listingInfo",
                    i["buyItNow"] == null ? null : new XElement(ns + "buyItNowPrice", new XAttribute("currencyId", i.Currency), i["buyItNow"]),
                    new XElement(ns + "buyItNowAvailable", i["buyItNow"] != null && i.Bids == 0 ? "true" : "false"),
                    new XElement(ns + "startTime", Iso(i.Start)),
                    new XElement(ns + "endTime", Iso(i.End)),
                    new XElement(ns + "listingType", i.Format)),
                new XElement(ns + "condition", new XElement(ns + "conditionId", i["condition"]),
                    new XElement(ns + "conditionDisplayName", i["conditionName"])));
        }
    }
}
