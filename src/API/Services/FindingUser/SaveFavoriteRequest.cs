/*
 * Builds a saveFavoriteSearch call whose body holds two sibling elements under the base-built
 * root: first a favoriteSearchRecordRequest with the search name and email flag, then a
 * findItemsAdvancedRequest generated from the favorite's search parameters. Favorite must be
 * assigned before BuildRequest runs, since it is dereferenced without a check.
 */
#region Using Directives

using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    /// <summary>
    /// ApiRequest for eBay SaveFavorite
    /// </summary>
    public class SaveFavoriteRequest : EbayFindingUserRequest
    {
        /// <summary>
        /// The saved search that needs to be saved.
        /// </summary>
        public FavoriteSearch Favorite { get; set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public SaveFavoriteRequest()
        {
            soaOperationName = "saveFavoriteSearch";

            ResponseClass = typeof(SaveFavoriteResponse);
        }

        /// <summary>
        /// Build the request
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();

            // Passing the namespace as a string hands XmlBuilder the same service namespace that
            // the other body nodes use.
            string ns = _serviceNS.ToString();

            XElement saveRecord = new XElement(_serviceNS + "favoriteSearchRecordRequest");
            saveRecord.Add(CreateNode("searchName", Favorite.SearchName));

            // emailMe is always written, as lowercase "true" or "false".
            if (Favorite.EmailMe)
            {
                saveRecord.Add(CreateNode("emailMe", "true"));
            }
            else
            {
                saveRecord.Add(CreateNode("emailMe", "false"));
            }

            AddNodeToXmlBodyRootNode(saveRecord);

            // now fixup the find request.
            XElement findNode = new XElement(_serviceNS + "findItemsAdvancedRequest");
            XmlBuilder.FromFindingParameters(ns, findNode, Favorite.Parameters);
            AddNodeToXmlBodyRootNode(findNode);
        }

    }
}
