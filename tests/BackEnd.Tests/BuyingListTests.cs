/*
 * Tests the buyer-side list managers against the in-process marketplace that TestHost serves. Each
 * test signs in as alice, then drives a manager singleton (watch, bid, best offer, won or lost) or
 * sends raw requests through TestHost. It then checks both the manager's lists and the
 * marketplace's stored user state. Callback-style manager actions become blocking calls through
 * Act. Asynchronous list loads are awaited by handing a condition to TestHost.Until. Because the
 * managers are shared singletons, the watch test unwatches both items it added before it ends.
 */
using System.Linq;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.DataManagers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 10 to 14: watch list, bids, best offers, won and lost lists.</summary>
    [Collection("BackEnd")]
    public class BuyingListTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test starts the host and signs in
        /// again. Tests in the shared "BackEnd" collection are not run in parallel with one
        /// another.
        /// </summary>
        public BuyingListTests()
        {
            TestHost.Start();
            TestHost.SignIn("alice", "alice-pass");
        }

        /// <summary>
        /// Turns a callback API into a synchronous result. The action is handed a callback that
        /// completes the TaskCompletionSource, and the test fails if no callback arrives within 10
        /// seconds. TrySetResult rather than SetResult keeps a second callback from throwing.
        /// </summary>
        private static ApiResponse Act(System.Action<MyEbayBaseManager.MyEbayActionCallback> action)
        {
            var done = new TaskCompletionSource<ApiResponse>();
            action(r => done.TrySetResult(r));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        [Fact]
        public void WatchingAndUnwatchingChangesTheLists()
        {
            var watch = MyEbayWatchManager.Instance;
            Assert.True(Act(cb => watch.AddToWatchList("110002", cb)).Success());
            Assert.True(watch.IsUserWatching("110002"));
            // This is the overload that takes an item object instead of an id.
            Assert.True(Act(cb => watch.AddToWatchList(new MyEbayItem { Id = "110007" }, cb)).Success());
            Assert.Contains("110007", TestHost.Marketplace.State.Users["alice"].Watching);

            watch.Refresh();
            // After the refresh, 110002 must be in the active list and 110007 in the ended list,
            // so the manager splits the watch list by whether each item has ended.
            TestHost.Until(() => !watch.IsListLoading && watch.ActiveWatchList != null && watch.ActiveWatchList.Any(i => i.Id == "110002")
                && watch.EndedWatchList.Any(i => i.Id == "110007"));
            var marketNow = TestHost.Marketplace.Now;
            // The expected count depends on whether market time plus two hours is still the same
            // calendar date. For example, at 23:00 the date rolls over and 0 is expected; at 10:00
            // it is 1.
            Assert.Equal(marketNow.AddHours(2).Date == marketNow.Date ? 1 : 0, watch.WatchCountEndingToday);
            var held = watch.ActiveWatchList;
            watch.Refresh();
            // A second refresh must replace the list object rather than mutate it: the held
            // reference still contains 110002 after the new list arrives.
            TestHost.Until(() => watch.ActiveWatchList != held && held.Any(i => i.Id == "110002"));

            Assert.True(Act(cb => watch.RemoveFromWatchList("110002", cb)).Success());
            Assert.False(watch.IsUserWatching("110002"));
            Assert.DoesNotContain("110002", TestHost.Marketplace.State.Users["alice"].Watching);
            // This is cleanup only, so its result is not asserted.
            Act(cb => watch.RemoveFromWatchList("110007", cb));
        }

        [Fact]
        public void BidsOffersWinsAndLossesShowInTheirLists()
        {
            var bids = MyEbayBuyBidManager.Instance;
            // A bid and a best offer are placed directly through the service so that the bid and
            // best-offer managers have something to load.
            TestHost.Send<PlaceOfferResponse>(new PlaceOfferRequest { ItemID = "110002", Offer = new Offer { Action = OfferAction.Bid, MaxBid = 70 } });
            TestHost.Send<PlaceOfferResponse>(new PlaceOfferRequest { ItemID = "110001", Offer = new Offer { Action = OfferAction.Offer, MaxBid = 170, Quantity = 1 } });
            bids.Refresh();
            MyEbayBuyBestOfferManager.Instance.Refresh();
            MyEbayBuyWonManager.Instance.Refresh();
            MyEbayBuyLostManager.Instance.Refresh();
            TestHost.Until(() => bids.BidList != null && bids.BidList.Any(i => i.Id == "110002"));
            // Items loaded by the bid manager are tagged with the BuyingActiveBid origin.
            Assert.Equal(ItemOriginType.BuyingActiveBid, bids.BidList.First(i => i.Id == "110002").ItemOrigin);
            TestHost.Until(() => MyEbayBuyBestOfferManager.Instance.BestOfferList?.Any(i => i.Id == "110001") == true);

            var won = MyEbayBuyWonManager.Instance;
            var lost = MyEbayBuyLostManager.Instance;
            TestHost.Until(() => won.WonList?.Any(i => i.Id == "110008") == true && lost.LostList?.Any(i => i.Id == "110007") == true);
            // 110007 is a lost item and must appear only in the lost list, never in the won list.
            Assert.DoesNotContain(won.WonList, i => i.Id == "110007");

            TestHost.Until(() => !won.IsListLoading && !lost.IsListLoading);
            var leica = won.WonList.First(i => i.Id == "110008");
            Assert.True(leica.IsWonOrSold && !leica.IsActive);
            // The won item carries the id of the marketplace's single transaction for 110008.
            Assert.Equal(TestHost.Marketplace.State.Transactions.Single(t => t.Item.Id == "110008").Id, leica.TransactionId);
            // Removing an item from the won list records it as hidden on the server side for
            // alice, as the next assert checks.
            Assert.True(Act(cb => won.RemoveFromBuyWonList(leica, cb)).Success());
            Assert.Contains("110008", TestHost.Marketplace.State.Users["alice"].HiddenWon);
            TestHost.Until(() => !won.IsUserBuyWon(leica));
            Assert.True(Act(cb => lost.RemoveFromBuyLostList(lost.LostList.First(i => i.Id == "110007"), cb)).Success());
            Assert.Contains("110007", TestHost.Marketplace.State.Users["alice"].HiddenLost);

            // The paid record is keyed by both item and transaction, so asking with a null
            // transaction id reports not paid.
            MyEbayBaseManager.AddPaidForItem("110008", leica.TransactionId);
            Assert.True(MyEbayBaseManager.IsPaidForItem("110008", leica.TransactionId));
            Assert.False(MyEbayBaseManager.IsPaidForItem("110008", null));
            Assert.False(leica.IsFeedbackLeft);
        }

        [Fact]
        public void ListsEmptyOnSignOutAndLoadOnSignIn()
        {
            var bids = MyEbayBuyBidManager.Instance;
            TestHost.Until(() => bids.HasManagerBeenSuccessful);
            // Signing out empties the manager at once. Signing in again makes it load successfully
            // once more.
            SignedInUserManager.Instance.SignOut();
            Assert.False(bids.HasItems);
            TestHost.SignIn("alice", "alice-pass");
            TestHost.Until(() => bids.HasManagerBeenSuccessful);
        }
    }
}
