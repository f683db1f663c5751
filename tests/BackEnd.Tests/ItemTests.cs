/*
 * Tests the item view and the buying actions by sending Shopping and Trading requests through
 * TestHost. Responses are merged into an EbayItem through UpdateItem or UpdateItemProperties
 * passed by ref, which shows how separate calls build up one item. The buying tests use the Place
 * helper for bids, purchases and best offers. The best-offer test switches to the seller bob and
 * back to alice, because the signed-in user is shared state.
 */
using System.Linq;
using eBay.Common.eBay;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.CommonMobileApp;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.DataManagers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 8 and 16: viewing an item; bidding, buying and best offers.</summary>
    [Collection("BackEnd")]
    public class ItemTests
    {
        public ItemTests()
        {
            TestHost.Start();
        }

        [Fact]
        public void ViewingAnItemFillsItsDetails()
        {
            // Each test signs in itself, because the best-offer test changes the signed-in user.
            TestHost.SignIn("alice", "alice-pass");
            var single = TestHost.Send<GetSingleItemResponse>(new GetSingleItemRequest("110004")
            {
                IncludeDetails = true, IncludeDescription = true, IncludeItemSpecifics = true
            });
            // Even without waiting to parse, the response still carries the two item specifics.
            Assert.Equal(2, TestHost.Send<GetSingleItemResponse>(new GetSingleItemRequest("110004")
            {
                WaitToParseResponse = false, IncludeItemSpecifics = true
            }).Item.ItemSpecifics.Count);
            var item = new EbayItem();
            // UpdateItem copies the response's fields into the EbayItem passed by ref.
            single.UpdateItem(ref item);
            Assert.Equal("Vintage Camera Canon AE-1", item.Title);
            Assert.Equal(EbaySiteId.US, item.SiteId);
            Assert.Equal("carol", item.Seller.Username);
            Assert.Equal(150.00, item.BuyItNowPrice.Value);
            Assert.Contains("sold by carol", item.Description);
            Assert.Equal(2, item.ItemSpecifics.Count);

            var status = TestHost.Send<GetItemStatusResponse>(new GetItemStatusRequest("110004"));
            Assert.Equal(0, status.BidCount);
            // The item ends between 28 and 31 hours from now, with no bids yet.
            Assert.InRange(status.TimeLeft.Value.TotalHours, 28, 31);

            var full = TestHost.Send<GetItemResponse>(new GetItemRequest("110004"));
            // GetItem adds fields that GetSingleItem did not fill, such as the bid increment and
            // the shipping flag.
            full.UpdateItemProperties(ref item);
            Assert.Equal(1.00, item.BidIncrement.Value);
            Assert.True(item.HasShipping);
            var bench = new EbayItem();
            TestHost.Send<GetItemResponse>(new GetItemRequest("120002")).UpdateItemProperties(ref bench);
            // Item 120002 offers no shipping, so HasShipping stays false.
            Assert.False(bench.HasShipping);

            var costs = TestHost.Send<GetShippingCostsResponse>(new GetShippingCostsRequest("110004"));
            // UpdateItem returns true when shipping options were applied; here there is one option
            // costing 15.00.
            Assert.True(costs.UpdateItem(ref item));
            Assert.Equal(15.00, item.ShippingServiceOptions.Single().ShippingServiceCost.Value);

            var rewards = TestHost.Send<GetItemIncentivesResponse>(new GetItemIncentivesRequest { ItemId = "110004", Quantity = 2 });
            // For a quantity of 2 the rewards come to 3.20. An unknown item makes the request
            // fail.
            Assert.Equal(3.20, rewards.RewardsAmount);
            Assert.False(TestHost.Send<GetItemIncentivesResponse>(new GetItemIncentivesRequest { ItemId = "999" }).Success());

            var unknown = TestHost.Send<GetSingleItemResponse>(new GetSingleItemRequest("999"));
            Assert.False(unknown.Success());
            // The friendly message ends with the service error code in brackets.
            Assert.Equal("Invalid item ID. (S10.12)", eBay.Common.eBay.Utilities.EbayErrorHelper.GetUserFriendlyApiErrorMessage(unknown));
        }

        /// <summary>
        /// Builds a PlaceOfferRequest. The amount goes into MaxBid, and offerId names the best
        /// offer being accepted or declined.
        /// </summary>
        private static PlaceOfferResponse Place(string itemId, OfferAction action, double amount = 0, int quantity = 0, string offerId = null)
        {
            return TestHost.Send<PlaceOfferResponse>(new PlaceOfferRequest
            {
                ItemID = itemId, Offer = new Offer { Action = action, MaxBid = amount, Quantity = quantity, BestOfferID = offerId }
            });
        }

        [Fact]
        public void BidsRaiseThePriceAndALowBidIsRefused()
        {
            TestHost.SignIn("alice", "alice-pass");
            var low = Place("110002", OfferAction.Bid, 40);
            Assert.False(low.Success());
            // A bid of 40 is refused, and the error names the 46.00 minimum.
            Assert.Contains("at least 46.00", low.LongErrorMessage);

            var bid = Place("110002", OfferAction.Bid, 60);
            Assert.True(bid.Success());
            Assert.Equal("alice", bid.HighBidderID);
            // A maximum bid of 60 leaves the current price at the 46.00 minimum, not at 60.
            Assert.Equal(46.00, bid.CurrentPrice.Value);
            Assert.Equal("alice", TestHost.Send<GetAllBiddersResponse>(new GetAllBiddersRequest("110002")).HighBidder);
        }

        [Fact]
        public void APurchaseMakesATransactionAndTooManyIsRefused()
        {
            TestHost.SignIn("alice", "alice-pass");
            var before = TestHost.Send<GetSingleItemResponse>(new GetSingleItemRequest("110003"));
            // A purchase of 2 units creates a transaction. That transaction is fetched by its id
            // and records 2 units purchased.
            var bought = Place("110003", OfferAction.Purchase, quantity: 2);
            Assert.True(bought.Success());
            var transactions = TestHost.Send<GetItemTransactionsResponse>(new GetItemTransactionsRequest("110003", bought.TransactionID));
            var transaction = transactions.GetLatestItemTransaction();
            Assert.Equal(bought.TransactionID, transaction.TransactionId);
            Assert.Equal(2, transaction.QuantityPurchased);

            var tooMany = Place("110003", OfferAction.Purchase, quantity: 100);
            // Asking for 100 units gives a quantity error, and the adjusted quantity available
            // falls between 1 and 38.
            Assert.True(tooMany.IsQuantityError);
            Assert.InRange(tooMany.AdjustedQuantityAvailable, 1, 38);
        }

        [Fact]
        public void TheSellerAnswersBestOffers()
        {
            TestHost.SignIn("alice", "alice-pass");
            var first = Place("110001", OfferAction.Offer, 150, 1);
            var second = Place("110001", OfferAction.Offer, 180, 1);
            // A second offer from the same buyer stays pending.
            Assert.Equal(BestOfferStatusType.Pending, second.BestOfferStatus);
            // An offer on 110002 fails.
            Assert.False(Place("110002", OfferAction.Offer, 10, 1).Success());

            // The seller bob must be signed in to see and answer the offers on 110001.
            TestHost.SignIn("bob", "bob-pass");
            var offers = TestHost.Send<GetBestOffersResponse>(new GetBestOffersRequest("110001")).BestOffers;
            Assert.Contains(offers, o => o.Id == second.BestOfferID && o.Buyer.Username == "alice" && o.Price.Value == 180);
            Assert.Equal(BestOfferStatusType.Declined, Place("110001", OfferAction.Decline, offerId: first.BestOfferID).BestOfferStatus);
            Assert.Equal(BestOfferStatusType.Accepted, Place("110001", OfferAction.Accept, offerId: second.BestOfferID).BestOfferStatus);
            // After the second offer is accepted, the declined first offer can no longer be
            // accepted.
            Assert.False(Place("110001", OfferAction.Accept, offerId: first.BestOfferID).Success());
            var sale = TestHost.Send<GetItemTransactionsResponse>(new GetItemTransactionsRequest("110001")).GetLatestItemTransaction();
            // The resulting sale uses the accepted offer's price of 180.00.
            Assert.Equal(180.00, sale.TransactionPrice.Value);
            // Signing back in as alice leaves the signed-in user as the other tests expect it.
            TestHost.SignIn("alice", "alice-pass");
        }
    }
}
