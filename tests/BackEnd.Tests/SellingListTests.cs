/*
 * Follows alice's listing 110011 through the seller-side lists as bob acts on it. A best offer
 * shows it in both the active and best-offer lists, and a purchase moves it to the sold list and
 * out of the active list. Place sends PlaceOffer as whichever user was last signed in, so the test
 * switches between bob and alice before each step. The lists fill in the background, so every
 * check polls with TestHost.Until instead of reading once.
 */
using System.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.DataManagers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Job 15: the selling lists follow what happens to the seller's items.</summary>
    [Collection("BackEnd")]
    public class SellingListTests
    {
        public SellingListTests()
        {
            TestHost.Start();
        }

        /// <summary>
        /// MaxBid carries the offer amount; for a purchase the test passes zero.
        /// </summary>
        private static void Place(string itemId, OfferAction action, double amount, int quantity)
        {
            Assert.True(TestHost.Send<PlaceOfferResponse>(new PlaceOfferRequest
            {
                ItemID = itemId, Offer = new Offer { Action = action, MaxBid = amount, Quantity = quantity }
            }).Success());
        }

        [Fact]
        public void SellingListsShowTheSellersItemsInEachState()
        {
            TestHost.SignIn("bob", "bob-pass");
            Place("110011", OfferAction.Offer, 40, 1);

            TestHost.SignIn("alice", "alice-pass");
            var active = MyEbaySellActiveManager.Instance;
            TestHost.Until(() => active.ActiveList?.Any(i => i.Id == "110011") == true && active.BestOfferList.Any(i => i.Id == "110011"));
            Assert.Equal(ItemOriginType.SellingActive, active.ActiveList.First().ItemOrigin);
            var heldOffers = active.BestOfferList;
            // Refresh swaps in a new BestOfferList while the reference kept above still holds
            // 110011, so the wait checks for a replaced list, not a changed one.
            active.Refresh();
            TestHost.Until(() => active.BestOfferList != heldOffers && heldOffers.Any(i => i.Id == "110011"));
            TestHost.Until(() => MyEbaySellScheduledManager.Instance.ScheduledList?.Any(i => i.Id == "110009") == true);
            var scheduled = MyEbaySellScheduledManager.Instance.ScheduledList.First(i => i.Id == "110009");
            // A scheduled listing must start after the server's current time.
            Assert.True(scheduled.IsScheduled && scheduled.ListingStartTime > TestHost.Marketplace.Now);
            TestHost.Until(() => MyEbaySellUnsoldManager.Instance.UnsoldList?.Any(i => i.Id == "110010") == true);
            // Before the purchase 110011 must not be sold; a null list counts as empty.
            Assert.DoesNotContain(MyEbaySellSoldManager.Instance.SoldList ?? new MyEbayItem[0], i => i.Id == "110011");

            TestHost.SignIn("bob", "bob-pass");
            Place("110011", OfferAction.Purchase, 0, 1);

            TestHost.SignIn("alice", "alice-pass");
            TestHost.Until(() => MyEbaySellSoldManager.Instance.SoldList?.Any(i => i.Id == "110011") == true);
            var sold = MyEbaySellSoldManager.Instance.SoldList.First(i => i.Id == "110011");
            Assert.True(sold.IsWonOrSold && sold.Transaction.QuantityPurchased == 1);
            // After the sale the item must leave the active list too.
            TestHost.Until(() => active.ActiveList != null && !active.ActiveList.Any(i => i.Id == "110011"));
        }
    }
}
