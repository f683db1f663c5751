/*
 * Reads the reply to a save-favorite-search call. Once the base class reports that content is
 * ready, it takes the search id and the search name from the favoriteSearchRecordResponse child of
 * the content node.
 */
using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.FindingUser
{
    //Example:
	/*
        <?xml version="1.0" encoding="UTF-8"?>
	    <findSavedSearchesResponse xmlns="http://www.ebay.com/marketplace/myebay/v1/services">
		    <ack>Success</ack>
		    <version>1.7.1</version>
		    <timestamp>2012-10-18T09:36:39.150Z</timestamp>
		    <SaveFavoriteResponse>
		        <favoriteSearchRecordResponse>
		            <searchId>14532</searchId>
		            <searchName>iPhone 5</searchName>
		        </favoriteSearchRecordResponse>
		    </SaveFavoriteResponse>
	    </findSavedSearchesResponse>
	 */

	public class SaveFavoriteResponse : EbayFindingUserResponse
	{
        /// <summary>
        /// The id is kept as a string, so a value such as 14532 is not parsed into a number.
        /// </summary>
        public String SearchId { get; set; }
        public String SearchName { get; set; }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        private void ProcessResponse()
        {
            // If there is no content node, or no record element, SearchId and SearchName keep
            // their earlier values, which start as null.
            if (contentNode != null)
            {
                // The lookup is qualified with serviceNS. An element with the same name in another
                // namespace, or in no namespace, is not matched.
                XElement recordNode = contentNode.Element(serviceNS + "favoriteSearchRecordResponse");
                if (recordNode != null)
                {
                    SearchId = recordNode.GetChildString(serviceNS + "searchId");
                    SearchName = recordNode.GetChildString(serviceNS + "searchName");
                }
            }
     
        }
	}
}
