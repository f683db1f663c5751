/*
 * Drives FavoriteSearchesManager through saving, rejecting a duplicate name, renaming and removing
 * a saved search. After each change it checks what a reload of the list gives. Act wraps the
 * manager's callback-style calls so each step blocks until its ApiResponse arrives or ten seconds
 * pass. Reload waits out any load in progress both before and after Refresh, so it reads the list
 * that refresh produced. The constructor signs in as alice before every test.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Job 5: saved searches are listed, saved, renamed and removed.</summary>
    [Collection("BackEnd")]
    public class SavedSearchTests
    {
        public SavedSearchTests()
        {
            TestHost.Start();
            TestHost.SignIn("alice", "alice-pass");
        }

        /// <summary>
        /// The action receives a callback that completes the task; the ten-second Wait fails the
        /// test when no reply comes.
        /// </summary>
        private static ApiResponse Act(System.Action<FavoriteSearchesManager.FavoriteActionCallback> action)
        {
            var done = new TaskCompletionSource<ApiResponse>();
            action(r => done.TrySetResult(r));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        /// <summary>Reloads the list from the stand-in and gives the named search, or null.</summary>
        private static FavoriteSearch Reload(string name)
        {
            var manager = FavoriteSearchesManager.Instance;
            // Waiting before Refresh makes the second wait watch the load Refresh starts, not one
            // begun by an earlier step.
            TestHost.Until(() => !manager.IsListLoading);
            manager.Refresh();
            TestHost.Until(() => !manager.IsListLoading);
            // Gives null both when the manager has no list and when no search has that exact name.
            return manager.GetFavoriteSearches()?.FirstOrDefault(f => f.SearchName == name);
        }

        [Fact]
        public void SavedSearchesKeepTheirFiltersAndCanBeRenamedAndRemoved()
        {
            var manager = FavoriteSearchesManager.Instance;
            var parameters = new FindingParameters
            {
                Keywords = "iphone 5", CategoryId = "9355", MinPrice = new AmountType(10, "USD"), MaxPrice = new AmountType(300, "USD"),
                FreeShippingOnly = true, BestOfferOnly = true, ConditionIdList = new List<string> { "New" },
                FilterListing = FilterListingTypes.Auction, SortOrder = SortOrderType.CurrentPriceHighest
            };
            // Saved with EmailMe true; every filter set above is read back after a reload.
            Assert.True(Act(cb => manager.SaveFavoriteSearch("Cheap phones", true, parameters, cb)).Success());
            // Once saved, the name counts as taken regardless of case, so "cheap PHONES" fails
            // validation; Until allows for the manager learning of the save late.
            TestHost.Until(() => !manager.ValidateFavoriteSearchName("cheap PHONES"));
            // Passing the current name as the second argument lets a search keep its own name, so
            // the case variant is accepted here.
            Assert.True(manager.ValidateFavoriteSearchName("cheap phones", "Cheap phones"));

            var saved = Reload("Cheap phones");
            Assert.NotNull(saved.SearchId);
            Assert.True(saved.EmailMe);
            var back = saved.Parameters;
            Assert.Equal("iphone 5", back.Keywords);
            Assert.Equal("9355", back.CategoryId);
            Assert.Equal(10, back.MinPrice.Value);
            Assert.Equal(300, back.MaxPrice.Value);
            Assert.True(back.FreeShippingOnly && back.BestOfferOnly);
            Assert.Equal(new[] { "New" }, back.ConditionIdList);
            Assert.Equal(FilterListingTypes.Auction, back.FilterListing);
            Assert.Equal(SortOrderType.CurrentPriceHighest, back.SortOrder);

            // A second save under a name already in use fails.
            Assert.False(Act(cb => manager.SaveFavoriteSearch("Cheap phones", false, parameters, cb)).Success());

            // The overload taking the saved search renames it: the old name disappears and EmailMe
            // takes the new false value.
            Assert.True(Act(cb => manager.SaveFavoriteSearch("Phones", false, parameters, saved, cb)).Success());
            Assert.Null(Reload("Cheap phones"));
            var renamed = Reload("Phones");
            Assert.False(renamed.EmailMe);

            Assert.True(Act(cb => manager.RemoveFavoriteSearch(renamed, cb)).Success());
            Assert.Null(Reload("Phones"));
        }
    }
}
