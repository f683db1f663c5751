/*
 * Turns each favoriteSearchRecordWithAttributesResponse element in the response content into a
 * FavoriteSearch, keeping document order. Parsing happens only after the base setup reports the
 * content ready.
 */
#region Using Directives

using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    public class RetrieveFavoritesWithAttributesResponse : EbayFindingUserResponse
    {
        public List<FavoriteSearch> FavoriteList { get; set; }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        /// <summary>
        /// Process the response
        /// </summary>
        private void ProcessResponse()
        {
            if (contentNode != null)
            {
                var recordNodes = contentNode.Elements(serviceNS + "favoriteSearchRecordWithAttributesResponse");
                foreach (XElement recordNode in recordNodes)
                {
                    FavoriteSearch item = new FavoriteSearch();
                    item.SearchId = recordNode.GetChildString(serviceNS + "searchId");
                    item.SearchName = recordNode.GetChildString(serviceNS + "searchName");
                    // false is passed as the emailMe default.
                    item.EmailMe = recordNode.GetChildBool(serviceNS + "emailMe", false);
                    item.CreateDate = recordNode.GetChildDateTime(serviceNS + "createDate");
                    item.SearchFrequency = recordNode.GetChildString(serviceNS + "searchFrequency");

                    // The list is created lazily on the first record. A missing contentNode or a
                    // response with no records therefore leaves FavoriteList null rather than
                    // empty, so callers must check for null.
                    if (FavoriteList == null)
                    {
                        FavoriteList = new List<FavoriteSearch>();
                    }

                    FavoriteList.Add(item);
                }
            }
        }
    }
}
