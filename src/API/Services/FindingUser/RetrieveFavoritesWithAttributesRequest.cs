/*
 * Requests the user's saved searches with their attributes through the
 * retrieveFavoriteSearchWithAttributes operation. It names RetrieveFavoritesWithAttributesResponse
 * as the class that parses the reply.
 */
#region Using Directives

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    /// <summary>
    /// ApiRequest for eBay RetrieveFavoritesWithAttributes
    /// </summary>
    public class RetrieveFavoritesWithAttributesRequest : EbayFindingUserRequest
    {
        
        public FavoriteSearch Favorite { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public RetrieveFavoritesWithAttributesRequest()
        {
            soaOperationName = "retrieveFavoriteSearchWithAttributes";

            ResponseClass = typeof(RetrieveFavoritesWithAttributesResponse);
        }

        /// <summary>
        /// Build the request
        /// </summary>
        internal override void BuildRequest()
        {
            // This override adds no nodes of its own to the root element that the base class
            // builds.
            base.BuildRequest();
        }

    }
}
