namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/FindPopularSearches.html

    // NOTE: You must have an eBay Partner Network account and be approved for the FindPopularSearches call.

    public class FindPopularSearchesRequest : EbayShoppingRequest
    {
        #region Init

        public FindPopularSearchesRequest() : base("FindPopularSearchesRequest")
        {
            // defaults
            verb = "FindPopularSearches";
            ResponseClass = typeof(FindPopularSearchesResponse);
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            // Asks for at most 5 popular searches.
            AddNodeToXmlBodyRootNode("MaxEntries", "5");

        }
        #endregion
    }
}
