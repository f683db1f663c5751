/*
 * Reads a FindPopularSearches reply: once content is ready, the semicolon-separated
 * RelatedSearches text under PopularSearchResult is split into KeywordArray.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class FindPopularSearchesResponse : EbayShoppingResponse
    {
        #region Properties

        /// <summary>
        /// Null when the reply has no PopularSearchResult.
        /// </summary>
        public string[] KeywordArray;

        #endregion

        #region SetupFromResponse
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
                ProcessResponse();
        }
        #endregion

        #region ProcessResponse
        internal override void ProcessResponse()
        {
            XElement popularSearchResult = contentNode.Element(serviceNS + "PopularSearchResult");
            if (popularSearchResult != null)
            {
                // relatedSearches
                string searches = popularSearchResult.GetChildString(serviceNS + "RelatedSearches");
                // "a;b;c" yields ["a", "b", "c"]; string.Split keeps the empty pieces between
                // doubled semicolons.
                KeywordArray = searches.Split(';');
            }
        }

        #endregion


    }
}
