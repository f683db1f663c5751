// Stand-in for the marketplace's bidding and buying calls (Trading PlaceOffer, GetAllBidders,
// GetBestOffers, GetItemTransactions): bids with a one-unit increment, purchases that make
// transactions and end a sold-out listing, and best offers that the seller accepts, declines or
// counters.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        /// <summary>Trading error codes: bid too low, quantity not available, action not allowed.</summary>
        public const int kBidTooLow = 10;
        public const int kQuantity = 79;
        public const int kNotAllowed = 21;

        private Reply PlaceOffer(Call call, MarketplaceState.User user, MarketplaceState.Item item)
        {
            XElement offer = call.Body.Element(Urn + "Offer");
            string action = (string)offer.Element(Urn + "Action");
            decimal amount = decimal.Parse((string)offer.Element(Urn + "MaxBid") ?? "0", CultureInfo.InvariantCulture);
            int quantity = (int?)offer.Element(Urn + "Quantity") ?? 1;
            if (item.End <= Now)
                return TradingError("PlaceOffer", kNotAllowed, "This listing has ended.");
            bool seller = item.Seller == user.Id;
            XElement result = null;
            switch (action)
            {
                case "Bid":
                    if (seller || !item.Format.StartsWith("Auction"))
                        return TradingError("PlaceOffer", kNotAllowed, "You can't bid on this item.");
                    if (amount < MinimumToBid(item))
                        return TradingError("PlaceOffer", kBidTooLow, "Your bid must be at least " + Money(MinimumToBid(item)) + ".", Money(MinimumToBid(item)));
                    var high = State.HighBid(item);
                    item.Price = high == null ? MinimumToBid(item)
                        : amount > high.Amount ? Math.Min(amount, high.Amount + 1.00m) : Math.Min(high.Amount, amount + 1.00m);
                    State.Bids.Add(new MarketplaceState.Deal { Id = State.NextId("BID"), Item = item, Buyer = user, Amount = amount, Quantity = 1, Time = Now });
                    item.Bids++;
                    break;
                case "Purchase":
                    if (seller || !(item.Format == "FixedPrice" || item.Format == "StoreInventory" || (item["buyItNow"] != null && item.Bids == 0)))
                        return TradingError("PlaceOffer", kNotAllowed, "You can't buy this item now.");
                    int available = int.Parse(item["quantity"]) - QuantitySold(item);
                    if (quantity > available)
                        return TradingError("PlaceOffer", kQuantity, "The quantity is not available.", available.ToString());
                    decimal price = item["buyItNow"] != null ? decimal.Parse(item["buyItNow"], CultureInfo.InvariantCulture) : item.Price;
                    var sale = new MarketplaceState.Deal { Id = State.NextId("T"), Item = item, Buyer = user, Amount = price, Quantity = quantity, Time = Now };
                    State.Transactions.Add(sale);
                    if (quantity == available || item.Format.StartsWith("Auction"))
                        item.End = Now;
                    result = new XElement(Urn + "TransactionID", sale.Id);
                    break;
                case "Offer":
                    if (seller || !item.Flag("bestOffer"))
                        return TradingError("PlaceOffer", kNotAllowed, "Best offers are not accepted on this item.");
                    var made = new MarketplaceState.Deal
                    {
                        Id = State.NextId("BO"), Item = item, Buyer = user, Amount = amount, Quantity = quantity,
                        Status = "Pending", Message = (string)offer.Element(Urn + "Message"), Time = Now
                    };
                    State.Offers.Add(made);
                    result = BestOfferResult(made);
                    break;
                case "Accept":
                case "Decline":
                case "Counter":
                    var answered = State.Offers.FirstOrDefault(o => o.Id == (string)offer.Element(Urn + "BestOfferID") && o.Item == item);
                    if (!seller || answered == null || answered.Status != "Pending")
                        return TradingError("PlaceOffer", kNotAllowed, "There is no pending best offer to answer.");
                    answered.Status = action == "Accept" ? "Accepted" : action == "Decline" ? "Declined" : "Countered";
                    if (action == "Counter")
                        answered.Amount = amount;
                    if (action == "Accept")
                        State.Transactions.Add(new MarketplaceState.Deal { Id = State.NextId("T"), Item = item, Buyer = answered.Buyer, Amount = answered.Amount, Quantity = answered.Quantity, Time = Now });
                    result = BestOfferResult(answered);
                    break;
                default:
                    return TradingError("PlaceOffer", kNotAllowed, "Unknown action " + action + ".");
            }
            var highBid = State.HighBid(item);
            // ReserveMet is always "true" in this stub, whatever the item, while the real Trading
            // API reports whether the listing's reserve price has been reached.
            return new Reply
            {
                Xml = UrnResponse("PlaceOffer", "Success", result, new XElement(Urn + "SellingStatus",
                    Amount("CurrentPrice", item, item.Price),
                    Amount("ConvertedCurrentPrice", item, item.Price),
                    Amount("MinimumToBid", item, MinimumToBid(item)),
                    highBid == null ? null : new XElement(Urn + "HighBidder", new XElement(Urn + "UserID", highBid.Buyer.Id)),
                    new XElement(Urn + "ReserveMet", "true")))
            };
        }

        private static XElement BestOfferResult(MarketplaceState.Deal offer)
        {
            return new XElement(Urn + "BestOffer", new XElement(Urn + "BestOfferID", offer.Id), new XElement(Urn + "Status", offer.Status));
        }

        private Reply GetAllBidders(MarketplaceState.Item item)
        {
            var high = State.HighBid(item);
            return new Reply { Xml = UrnResponse("GetAllBidders", "Success", high == null ? null : new XElement(Urn + "HighBidder", high.Buyer.Id)) };
        }

        /// <summary>The offers on the item for its seller, or the offers the user made.</summary>
        private Reply GetBestOffers(MarketplaceState.User user, MarketplaceState.Item item)
        {
            var offers = State.Offers.Where(o => item != null ? o.Item == item && (item.Seller == user.Id || o.Buyer == user) : o.Buyer == user);
            return new Reply
            {
                Xml = UrnResponse("GetBestOffers", "Success", new XElement(Urn + "BestOfferArray", offers.Select(o => new XElement(Urn + "BestOffer",
                    new XElement(Urn + "BestOfferID", o.Id),
                    new XElement(Urn + "ExpirationTime", Iso(o.Time.AddDays(2))),
                    new XElement(Urn + "Buyer",
                        new XElement(Urn + "UserID", o.Buyer.Id),
                        new XElement(Urn + "FeedbackScore", (string)o.Buyer.Data.Attribute("feedbackScore")),
                        new XElement(Urn + "PositiveFeedbackPercent", (string)o.Buyer.Data.Attribute("feedbackPercent"))),
                    Amount("Price", o.Item, o.Amount),
                    new XElement(Urn + "Status", o.Status),
                    new XElement(Urn + "BestOfferCodeType", "BuyerBestOffer"),
                    new XElement(Urn + "Quantity", o.Quantity),
                    new XElement(Urn + "BuyerMessage", o.Message)))))
            };
        }

        /// <summary>The item's transactions: the asked one, or those of the last NumberOfDays.</summary>
        private Reply GetItemTransactions(Call call, MarketplaceState.Item item)
        {
            string id = (string)call.Body.Element(Urn + "TransactionID");
            int days = (int?)call.Body.Element(Urn + "NumberOfDays") ?? 30;
            var sales = State.Transactions.Where(t => t.Item == item && (id != null ? t.Id == id : t.Time > Now.AddDays(-days)));
            return new Reply
            {
                Xml = UrnResponse("GetItemTransactions", "Success", new XElement(Urn + "TransactionArray", sales.Select(TransactionNode)))
            };
        }

        /// <summary>A sale as GetItemTransactions and the won and sold lists give it.</summary>
        private XElement TransactionNode(MarketplaceState.Deal t)
        {
            // AmountPaid is always zero and the payment, checkout and complete statuses are fixed
            // here, whereas the real service reports each sale's actual payment and checkout
            // state.
            return new XElement(Urn + "Transaction",
                new XElement(Urn + "TransactionID", t.Id),
                new XElement(Urn + "CreatedDate", Iso(t.Time)),
                new XElement(Urn + "QuantityPurchased", t.Quantity),
                Amount("TransactionPrice", t.Item, t.Amount),
                Amount("ConvertedTransactionPrice", t.Item, t.Amount),
                Amount("AmountPaid", t.Item, 0),
                new XElement(Urn + "Status",
                    new XElement(Urn + "eBayPaymentStatus", "NoPaymentFailure"),
                    new XElement(Urn + "CheckoutStatus", "CheckoutIncomplete"),
                    new XElement(Urn + "CompleteStatus", "Incomplete")),
                new XElement(Urn + "Buyer", new XElement(Urn + "UserID", t.Buyer.Id)),
                new XElement(Urn + "ShippingServiceSelected",
                    new XElement(Urn + "ShippingService", ShippingServiceOf(t.Item)),
                    Amount("ShippingServiceCost", t.Item, t.Item.Shipping)));
        }
    }
}
