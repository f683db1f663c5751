/*
 * Tests search suggestions, popular items, deals and high-resolution picture URLs served by the
 * test marketplace. The suggestion and picture tests check a two-step pattern. A first request is
 * answered asynchronously through a static or instance event. A second request covered by earlier
 * results is answered synchronously from the manager's cache, with no new event. The popular items
 * and deals tests wait for the managers to fill, then check content, ordering and computed fields.
 * Event handlers are always detached in finally blocks, because the managers outlive each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Deals;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.DataManagers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 4, 6, 7 and 23: suggestions, popular items, deals and larger pictures.</summary>
    [Collection("BackEnd")]
    public class DiscoveryTests
    {
        public DiscoveryTests()
        {
            TestHost.Start();
            // Popular items and deals depend on configuration switches, so every test waits for
            // configuration first.
            TestHost.Until(() => DcsManager.Instance.HasManagerBeenSuccessful);
        }

        [Fact]
        public void SuggestionsComeFromTheFeedThenFromTheCache()
        {
            var manager = SearchSuggestionsManager.Instance;
            string[] received = null;
            EventHandler<SearchSuggestionsEventArgs> onReady = (s, e) => received = e.WordSuggestions;
            SearchSuggestionsManager.SearchSuggestionsReady += onReady;
            try
            {
                manager.ClearSuggestions();
                manager.Suggest(this, "Vint");
                // Suggest returns before the feed answers, so nothing has been received yet.
                Assert.Null(received);
                TestHost.Until(() => received != null);
                Assert.Equal(new[] { "vintage camera canon" }, received);

                received = null;
                manager.Suggest(this, "vintage c");
                // "vintage c" extends the earlier "Vint" query, and the answer comes at once from
                // cached results, filtered to the matching phrase.
                Assert.Equal(new[] { "vintage camera canon" }, received);

                manager.ClearSuggestions();
                received = null;
                // After clearing the cache, a new prefix goes back to the feed and arrives
                // asynchronously.
                manager.Suggest(this, "ipho");
                Assert.Null(received);
                TestHost.Until(() => received != null);
                Assert.Contains("iphone 5 16gb", received);
                Assert.DoesNotContain("iphone 5 32gb", received);
            }
            finally
            {
                // The event is static, so an attached handler would outlive this test.
                SearchSuggestionsManager.SearchSuggestionsReady -= onReady;
            }
        }

        [Fact]
        public void PopularItemsFollowTheSwitch()
        {
            var manager = PopularItemsManager.Instance;
            TestHost.Until(() => manager.HasItems);
            var items = manager.GetAllPopularItems();
            Assert.Equal("110001", items[0].Id);
            Assert.Contains(items, i => i.Id == "110004");
            Assert.All(items, i => Assert.Equal(ItemOriginType.PopularItems, i.ItemOrigin));
            var none = TestHost.Send<FindPopularItemsResponse>(new FindPopularItemsRequest(new List<string> { "no such thing" }));
            Assert.True(none.Success());
            // A search with no matches still succeeds, but ResultList is null rather than an empty
            // list.
            Assert.Null(none.ResultList);
            try
            {
                DcsManager.Instance.SetOverrides(this, new Dictionary<string, object> { { "popular", false } });
                // Switching popular items off empties the manager at once. Once the override is
                // removed, the items load again.
                Assert.False(manager.HasItems);
            }
            finally
            {
                DcsManager.Instance.SetOverrides(this, null);
            }
            TestHost.Until(() => manager.HasItems);
        }

        [Fact]
        public void DealsComeBySectionWithPricesAndSavings()
        {
            var manager = DealsManager.Instance;
            TestHost.Until(() => manager.HasItems);
            var daily = manager.GetDailyDeals();
            Assert.Equal(new[] { "110001", "110003" }, daily.Select(d => d.ItemId));
            Assert.Equal(199.99, daily[0].CurrentPrice.Value);
            Assert.Equal(299.00, daily[0].MSRP.Value);
            // The savings rate is derived from MSRP and price: (299.00 - 199.99) / 299.00 is about
            // 0.331, shown as "33%".
            Assert.Equal("33%", daily[0].SavingsRate);
            Assert.True(daily[0].HasFreeShipping);
            Assert.Equal("Phones", manager.GetWeeklyDeals().Single().Title);
            // GetMoreDeals returns groups of deals; here there is one group holding one deal.
            Assert.Equal("110004", manager.GetMoreDeals().Single().Single().ItemId);

            var blast = TestHost.Send<DealBlastFeedResponse>(new DealBlastFeedRequest());
            Assert.Equal("110003", blast.DealBlast.ItemId);
            Assert.Equal("35%", blast.DealBlast.SavingsRate);

            var finder = TestHost.Send<DealFinderResponse>(new DealFinderRequest { CategoryId = (int)DealFinderRequest.CategoryType.Electronics, MaxResults = 2 });
            // With MaxResults of 2, the Electronics finder returns 110004 before 110003, and the
            // first carries a score of 64.
            Assert.Equal(new[] { "110004", "110003" }, finder.Deals.Select(d => d.Id));
            Assert.Equal(64, finder.Deals[0].Score);
            Assert.Equal(220.00, finder.Deals[0].MerchantPrice.Value);
            // A finder request with default values returns an empty list.
            Assert.Empty(TestHost.Send<DealFinderResponse>(new DealFinderRequest()).Deals);
        }

        [Fact]
        public void LargerPicturesComeFromTheServiceThenFromTheCache()
        {
            var manager = PictureUrlManager.Instance;
            // Clearing the cache first makes the first request go to the service.
            manager.ClearPictureUrlList();
            List<string> announced = null;
            EventHandler<PictureUrlEventArgs> onAvailable = (s, e) => announced = e.ItemIdList;
            manager.HighResUrlAvailable += onAvailable;
            try
            {
                var items = new List<MyEbayItem> { new MyEbayItem { Id = "110001" }, new MyEbayItem { Id = "120002" } };
                manager.GetItemPictureUrls(items);
                TestHost.Until(() => announced != null);
                Assert.Equal(new[] { "110001", "120002" }, announced);
                // The URL is written into the item objects that were passed in, not only announced
                // by the event.
                Assert.Equal("http://127.0.0.1/pictures/110001/large.jpg", items[0].ThumbPictureUrlHighRes);

                announced = null;
                var again = new MyEbayItem { Id = "120002" };
                manager.GetItemPictureUrls(new List<MyEbayItem> { again });
                // 120002 is now cached, so the URL is filled synchronously and no event is raised.
                Assert.Equal("http://127.0.0.1/pictures/120002/large.jpg", again.ThumbPictureUrlHighRes);
                Assert.Null(announced);
            }
            finally
            {
                manager.HighResUrlAvailable -= onAvailable;
            }
        }
    }
}
