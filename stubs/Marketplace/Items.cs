// Stand-in for the item calls of the marketplace's Shopping and Trading services: an item's
// details, status and shipping costs, and the shipping services of a site, all from the items of
// the data file as the calls of the session have changed them.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        private XElement Amount(string name, MarketplaceState.Item item, decimal value)
        {
            return new XElement(Urn + name, new XAttribute("currencyID", item.Currency), Money(value));
        }

        public int QuantitySold(MarketplaceState.Item item)
        {
            return State.Transactions.Where(t => t.Item == item).Sum(t => t.Quantity);
        }

        /// <summary>The lowest bid the item takes now.</summary>
        public decimal MinimumToBid(MarketplaceState.Item item)
        {
            // The increment is a flat 1.00 whatever the price, so an item at 250.00 with bids asks
            // 251.00, while the real marketplace's bid increment grows with the current price; an
            // item with no bids takes its current price.
            return item.Bids == 0 ? item.Price : item.Price + 1.00m;
        }

        /// <summary>An item in the Shopping and Trading form; details adds the bidding and seller parts.</summary>
        private XElement ItemNode(MarketplaceState.Item item, bool details)
        {
            var high = State.HighBid(item);
            MarketplaceState.User seller = State.Users[item.Seller];
            bool auction = item.Format.StartsWith("Auction");
            // Several fields are fixed here, not read from the listing, unlike the real Item:
            // payment is always PayPal, the reserve always counts as met, handling is 2 days,
            // shipping goes worldwide, and pictures point at 127.0.0.1. The converted price
            // repeats the price with no currency conversion, and the description is made up from
            // the title and seller.
            return new XElement(Urn + "Item",
                new XElement(Urn + "ItemID", item.Id),
                new XElement(Urn + "Title", item.Title),
                new XElement(Urn + "Site", (string)State.Sites.First(s => (string)s.Attribute("globalId") == item.Site).Attribute("name")),
                new XElement(Urn + "ListingType", auction ? "Chinese" : "FixedPriceItem"),
                new XElement(Urn + "StartTime", Iso(item.Start)),
                new XElement(Urn + "EndTime", Iso(item.End)),
                new XElement(Urn + "TimeLeft", TimeLeft(item)),
                new XElement(Urn + "ListingStatus", item.End > Now ? "Active" : "Completed"),
                new XElement(Urn + "PrimaryCategoryID", item["category"]),
                new XElement(Urn + "PrimaryCategoryName", item["categoryName"]),
                new XElement(Urn + "ConditionID", item["condition"]),
                new XElement(Urn + "ConditionDisplayName", item["conditionName"]),
                new XElement(Urn + "Location", item["location"]),
                new XElement(Urn + "PaymentMethods", "PayPal"),
                new XElement(Urn + "GalleryURL", "http://127.0.0.1/pictures/" + item.Id + "/small.jpg"),
                new XElement(Urn + "PictureURL", "http://127.0.0.1/pictures/" + item.Id + "/large.jpg"),
                new XElement(Urn + "Quantity", item["quantity"]),
                new XElement(Urn + "QuantitySold", QuantitySold(item)),
                new XElement(Urn + "BidCount", item.Bids),
                Amount("CurrentPrice", item, item.Price),
                Amount("ConvertedCurrentPrice", item, item.Price),
                auction ? Amount("MinimumToBid", item, MinimumToBid(item)) : null,
                item["buyItNow"] == null ? null : Amount("BuyItNowPrice", item, decimal.Parse(item["buyItNow"], System.Globalization.CultureInfo.InvariantCulture)),
                new XElement(Urn + "BuyItNowAvailable", item["buyItNow"] != null && item.Bids == 0 ? "true" : "false"),
                new XElement(Urn + "BestOfferEnabled", item.Flag("bestOffer") ? "true" : "false"),
                new XElement(Urn + "ReserveMet", "true"),
                new XElement(Urn + "HandlingTime", 2),
                new XElement(Urn + "ShipToLocations", "Worldwide"),
                new XElement(Urn + "ShippingCostSummary",
                    Amount("ShippingServiceCost", item, item.Shipping),
                    new XElement(Urn + "ShippingType", item["shippingType"]),
                    Amount("ListedShippingServiceCost", item, item.Shipping),
                    new XElement(Urn + "ShippingServiceName", ShippingServiceOf(item))),
                new XElement(Urn + "ReturnPolicy", new XElement(Urn + "ReturnsAccepted", item.Flag("returns") ? "ReturnsAccepted" : "ReturnsNotAccepted")),
                new XElement(Urn + "Seller",
                    new XElement(Urn + "UserID", seller.Id),
                    new XElement(Urn + "FeedbackScore", (string)seller.Data.Attribute("feedbackScore")),
                    new XElement(Urn + "PositiveFeedbackPercent", (string)seller.Data.Attribute("feedbackPercent")),
                    new XElement(Urn + "SellerInfo", new XElement(Urn + "StoreOwner", seller.StoreOwner ? "true" : "false"))),
                new XElement(Urn + "ItemSpecifics",
                    new XElement(Urn + "NameValueList", new XElement(Urn + "Name", "Condition"), new XElement(Urn + "Value", item["conditionName"])),
                    new XElement(Urn + "NameValueList", new XElement(Urn + "Name", "Category"), new XElement(Urn + "Value", item["categoryName"]))),
                new XElement(Urn + "Description", "<p>" + item.Title + ", sold by " + seller.Id + ".</p>"),
                !details ? null : new XElement(Urn + "SellingStatus",
                    new XElement(Urn + "BidCount", item.Bids),
                    Amount("CurrentPrice", item, item.Price),
                    auction ? Amount("BidIncrement", item, 1.00m) : null,
                    auction ? Amount("MinimumToBid", item, MinimumToBid(item)) : null,
                    high == null ? null : new XElement(Urn + "HighBidder", new XElement(Urn + "UserID", high.Buyer.Id)),
                    new XElement(Urn + "QuantitySold", QuantitySold(item))),
                !details ? null : new XElement(Urn + "ShippingDetails",
                    new XElement(Urn + "ShippingType", item["shippingType"]),
                    new XElement(Urn + "ShippingServiceOptions",
                        new XElement(Urn + "ShippingService", ShippingServiceOf(item)),
                        Amount("ShippingServiceCost", item, item.Shipping)),
                    (item["exclude"] ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => new XElement(Urn + "ExcludeShipToLocation", c))),
                !details ? null : new XElement(Urn + "WatchCount", item["watchers"]),
                !details ? null : new XElement(Urn + "HitCount", item["views"]));
        }

        private string ShippingServiceOf(MarketplaceState.Item item)
        {
            // Only two service names come out: EBAY-GB items get Royal Mail First Class and every
            // other site gets USPS Priority. The site's shipping services from the data file are
            // not consulted, whereas the real item reports the services its seller chose.
            return item.Site == "EBAY-GB" ? "UK_RoyalMailFirstClassStandard" : "USPSPriority";
        }

        private Reply ShoppingItemCall(Call call, string callName)
        {
            string itemId = (string)call.Body.Element(Urn + "ItemID");
            MarketplaceState.Item item = State.FindItem(itemId);
            if (item == null)
                return TradingError(callName, kShoppingInvalidItem, "Invalid item ID.", itemId);
            switch (callName)
            {
                case "GetSingleItem":
                    return new Reply { Xml = UrnResponse(callName, "Success", ItemNode(item, false)) };
                case "GetItemStatus":
                    return new Reply
                    {
                        Xml = UrnResponse(callName, "Success", new XElement(Urn + "Item",
                            new XElement(Urn + "ItemID", item.Id),
                            new XElement(Urn + "BidCount", item.Bids),
                            Amount("CurrentPrice", item, item.Price),
                            Amount("ConvertedCurrentPrice", item, item.Price),
                            new XElement(Urn + "BuyItNowAvailable", item["buyItNow"] != null && item.Bids == 0 ? "true" : "false"),
                            new XElement(Urn + "TimeLeft", TimeLeft(item))))
                    };
                default:
                    return GetShippingCosts(call, item);
            }
        }

        /// <summary>
        /// The item's service to the destination: its own cost within the seller's site country,
        /// twice that (at least 10) abroad.
        /// </summary>
        private Reply GetShippingCosts(Call call, MarketplaceState.Item item)
        {
            string destination = (string)call.Body.Element(Urn + "DestinationCountryCode");
            bool abroad = destination != null && destination != State.SiteCountries[item.Site];
            // The cost abroad is worked out, not listed by the seller as on the real service:
            // shipping of 3.50 becomes 10 abroad, and 8.00 becomes 16.00.
            decimal cost = abroad ? Math.Max(10m, item.Shipping * 2) : item.Shipping;
            string service = abroad ? "InternationalPriorityShipping" : ShippingServiceOf(item);
            return new Reply
            {
                Xml = UrnResponse("GetShippingCosts", "Success",
                    new XElement(Urn + "ShippingCostSummary",
                        Amount("ShippingServiceCost", item, cost),
                        new XElement(Urn + "ShippingType", cost == 0 ? "Free" : "Flat"),
                        new XElement(Urn + "ShippingServiceName", service)),
                    new XElement(Urn + "ShippingDetails",
                        new XElement(Urn + (abroad ? "InternationalShippingServiceOption" : "ShippingServiceOption"),
                            new XElement(Urn + "ShippingServiceName", service),
                            Amount("ShippingServiceCost", item, cost),
                            Amount("ListedShippingServiceCost", item, cost))))
            };
        }

        /// <summary>The shipping services of the request's site, from the data file.</summary>
        private Reply GetEbayDetails(Call call)
        {
            string site = State.SiteGlobalId("number", call.Header("X-EBAY-API-SITEID"));
            return new Reply
            {
                Xml = UrnResponse("GeteBayDetails", "Success", State.ShippingServices.Where(s => (string)s.Attribute("site") == site)
                    .Select(s => new XElement(Urn + "ShippingServiceDetails",
                        new XElement(Urn + "ShippingService", (string)s.Attribute("name")),
                        new XElement(Urn + "Description", (string)s.Attribute("description")))))
            };
        }
    }
}
