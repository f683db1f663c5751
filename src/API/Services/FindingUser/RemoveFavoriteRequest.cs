#region Using Directives

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    /// <summary>
    /// ApiRequest for eBay RemoveFavorite
    /// </summary>
    public class RemoveFavoriteRequest : EbayFindingUserRequest
    {
        /// <summary>
        /// The saved search that needs to be deleted.
        /// It is identified by its search ID if one is set,
        /// otherwise by its search name.
        /// </summary>
        
        public FavoriteSearch Favorite { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public RemoveFavoriteRequest()
        {
            // Favorite must be set before BuildRequest runs, because it is dereferenced there
            // without a null check.
            soaOperationName = "removeFavoriteSearch";

            ResponseClass = typeof(RemoveFavoriteResponse);
        }

        /// <summary>
        /// Build the request
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();

            // ApiRequest
            if (!string.IsNullOrEmpty(Favorite.SearchId))
            {
                AddNodeToXmlBodyRootNode(CreateNode("searchId", Favorite.SearchId));
            }
            else
            {
                AddNodeToXmlBodyRootNode(CreateNode("searchName", Favorite.SearchName));
            }
            

        }

    }
}
