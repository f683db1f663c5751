/*
 * Builds a FindPopularItems call that asks for at most 20 entries. The constructor turns the
 * keyword list into one quoted, parenthesized query string, and BuildRequest sends it after the
 * base body.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/FindPopularItems.html

    // NOTE: You must have an eBay Partner Network account and be approved for the FindPopularItems call.

    public class FindPopularItemsRequest : EbayShoppingRequest
    {
        #region Properties 

        protected string Keywords { get; set; }
        #endregion

        #region Init

        public FindPopularItemsRequest(List<string> inList) : base("FindPopularItemsRequest")
        {
            // defaults
            verb = "FindPopularItems";
            ResponseClass = typeof(FindPopularItemsResponse);

            // keywords
            var keywordsBuilder = new StringBuilder();
            keywordsBuilder.Append("(");
            // The builder already holds "(", so a space is written before every keyword, the first
            // one included: ["red", "shoes"] becomes ( "red" "shoes"), and an empty list gives ().
            foreach (string keyword in inList)
            {
                if (keywordsBuilder.Length > 0)
                    keywordsBuilder.Append(" ");

                keywordsBuilder.Append(string.Format("\"{0}\"", keyword));
            }
            keywordsBuilder.Append(")");

            Keywords = keywordsBuilder.ToString();
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("MaxEntries", "20");

            AddNodeToXmlBodyRootNode("QueryKeywords", Keywords); 
        }
        #endregion
    }
}
