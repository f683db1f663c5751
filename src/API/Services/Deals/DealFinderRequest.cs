/*
 * Requests the deal finder feed for one category. The constructor picks the Movies category and a
 * cap of 20 results. ApiUrl fills the settings URL template with CategoryId as the first argument
 * and MaxResults as the second.
 */
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Deals
{
    public class DealFinderRequest : GenericRequest
    {
        /// <summary>
        /// Each member's value goes straight into the URL as CategoryId.
        /// </summary>
        public enum CategoryType
        {
            Movies = 11232,
            Music = 11233,
            Electronics = 293,
            VideoGames = 1249,
            Books = 267
        }

        public int CategoryId { get; set; }
        public int MaxResults { get; set; }

        public DealFinderRequest()
        {
            ResponseClass = typeof (DealFinderResponse);
            CategoryId = (int) CategoryType.Movies;
            MaxResults = 20;
        }

        internal override string ApiUrl()
        {
            return string.Format(EbaySettings.Instance.DealFinderFeedUrl, CategoryId, MaxResults);
        }
    }
}
