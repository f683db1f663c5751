/*
 * Runs findItemsAdvanced requests through TestHost.Send against the marketplace server's fixed
 * listings. It checks which item ids come back, in what order, and with what paging, histogram and
 * error data. Search builds a request from FindingParameters and turns on both histograms only
 * when asked. Ids reduces a response to its item ids in returned order, so each equality assertion
 * fixes both the matching set and the sort.
 */
using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Services.Finding;
using eBay.Common.eBay.Utilities;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Job 3: search with filters, sort, paging and histograms.</summary>
    [Collection("BackEnd")]
    public class SearchTests
    {
        public SearchTests()
        {
            TestHost.Start();
        }

        private static FindItemsAdvancedResponse Search(FindingParameters parameters, bool histograms = false)
        {
            // Category and condition histograms share one flag, so a caller gets both or neither.
            var request = new FindItemsAdvancedRequest(parameters) { IncludeCategoryHistogram = histograms, IncludeConditionHistogram = histograms };
            return TestHost.Send<FindItemsAdvancedResponse>(request);
        }

        private static List<string> Ids(FindItemsAdvancedResponse response)
        {
            return response.Results.Items.Select(i => i.Id).ToList();
        }

        [Fact]
        public void SearchGivesTheSitesActiveMatchesSortedAndPaged()
        {
            // Three listings match; two per page, highest price first, puts 110006 and 110001 on
            // page 1 and leaves 110003 for page 2.
            var response = Search(new FindingParameters { Keywords = "iphone 5", SortOrder = SortOrderType.CurrentPriceHighest, EntriesPerPage = 2 }, true);
            Assert.True(response.Success());
            Assert.Equal(new[] { "110006", "110001" }, Ids(response));
            Assert.Equal(3, response.Results.TotalEntries);
            Assert.True(response.Results.HasMoreItems);
            var first = response.Results.Items[0];
            Assert.Equal(EbaySiteId.US, first.SiteId);
            Assert.Equal(289.00, first.CurrentPrice.Value);
            Assert.Equal("USD", first.CurrentPrice.CurrencyID);
            Assert.Equal(ListingType.FixedPriceItem, first.ListingType);
            // A range, not an exact value, because time left counts down while the test runs;
            // about ten days.
            Assert.InRange(first.TimeLeft.TotalHours, 238, 241);
            // The category counts 2 + 1 add up to the three matches in TotalEntries, more than the
            // two items on this page.
            Assert.Equal(2, response.CategoryHistogramList.Single(c => c.Id == "9355").ItemHitCount);
            Assert.Equal(1, response.CategoryHistogramList.Single(c => c.Id == "20349").ItemHitCount);
            Assert.Contains(response.ConditionHistogramList, c => c.Name == "New other" && c.ItemHitCount == 1);

            // Same sort and size with PageNumber 2 gives the one remaining item, and HasMoreItems
            // turns false on the last page.
            var page2 = Search(new FindingParameters { Keywords = "iphone 5", SortOrder = SortOrderType.CurrentPriceHighest, EntriesPerPage = 2, PageNumber = 2 });
            Assert.Equal(new[] { "110003" }, Ids(page2));
            Assert.False(page2.Results.HasMoreItems);
        }

        [Fact]
        public void FiltersNarrowTheResult()
        {
            Assert.Equal(new[] { "110001" }, Ids(Search(new FindingParameters { Keywords = "iphone", FreeShippingOnly = true })));
            Assert.Equal(new[] { "110002" }, Ids(Search(new FindingParameters { Keywords = "iphone", FilterListing = FilterListingTypes.Auction })));
            Assert.Equal(new[] { "110001", "110006" }, Ids(Search(new FindingParameters { Keywords = "iphone", BestOfferOnly = true })));
            // A seller: prefix in the keywords restricts the result to that seller's listings.
            Assert.Equal(new[] { "110002", "110004" }, Ids(Search(new FindingParameters { Keywords = "seller:carol" })));
            // A category with no keywords is enough for a search.
            Assert.Equal(new[] { "110003" }, Ids(Search(new FindingParameters { CategoryId = "20349" })));
            Assert.Equal(new[] { "110002" }, Ids(Search(new FindingParameters { Keywords = "iphone", ConditionIdList = new List<string> { "Used" } })));
            // Price bounds are AmountType values; 10 to 200 USD keeps two of the iphone listings.
            Assert.Equal(new[] { "110001", "110002" }, Ids(Search(new FindingParameters
            {
                Keywords = "iphone", MinPrice = new AmountType(10, "USD"), MaxPrice = new AmountType(200, "USD")
            })));
            Assert.Equal(new[] { "110001" }, Ids(Search(new FindingParameters { Keywords = "iphone", TopRatedSellerOnly = true, BuyerPostalCode = "95125" })));
        }

        [Fact]
        public void AnEmptyResultAndAnErrorReachTheCaller()
        {
            // No match is still a success, with an empty, non-null item list and a total of zero.
            var none = Search(new FindingParameters { Keywords = "nothing matches this" });
            Assert.True(none.Success());
            Assert.Empty(none.Results.Items);
            Assert.Equal(0, none.Results.TotalEntries);

            // A postal code the server cannot use makes it reply with an error, so Results is
            // null.
            var error = Search(new FindingParameters { Keywords = "iphone", BuyerPostalCode = "not a code" });
            Assert.False(error.Success());
            Assert.Null(error.Results);
            // EbayErrorHelper maps the reply to a readable message with the error code in
            // parentheses.
            Assert.Equal("Invalid postal code for the site. (F18)", EbayErrorHelper.GetUserFriendlyApiErrorMessage(error));
        }
    }
}
