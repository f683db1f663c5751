/*
 * Reads the searchId and searchName echoed back by a removeFavoriteSearch call. This parsing runs
 * only after the base setup has run and reports the content as ready.
 */
#region Using Directives

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    public class RemoveFavoriteResponse : EbayFindingUserResponse
    {
        public string SearchId { get; set; }
        public string SearchName { get; set; }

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
                // Both properties stay null when contentNode or the favoriteSearchRecordResponse
                // element is absent.
                var recordNode = contentNode.Element(serviceNS + "favoriteSearchRecordResponse");        
                if (recordNode != null)
                {
                    SearchId = recordNode.GetChildString(serviceNS + "searchId");
                    SearchName = recordNode.GetChildString(serviceNS + "searchName");
                }
            }
        }

    }

}
