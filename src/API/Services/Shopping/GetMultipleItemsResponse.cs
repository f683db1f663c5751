/*
 * Collects (item id, picture URL) pairs from a GetMultipleItems reply once content is ready. Only
 * Item elements sitting directly under the content node are read.
 */
using eBay.Common.eBay.API.Support;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class GetMultipleItemsResponse : EbayShoppingResponse
    {
        #region Properties

        // List of Tuples (ItemId, PictureURL)
        public List<Tuple<string, string>> ListOfPictureUrls; 
        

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
            var itemNodeList = contentNode.Elements(serviceNS + "Item");

            string itemId;
            string pictureUrl;

            foreach (var itemNode in itemNodeList)
            {
                itemId = itemNode.GetChildString(serviceNS + "ItemID");
                pictureUrl = itemNode.GetChildString(serviceNS + "PictureURL");

                // An item missing either its id or its picture URL is dropped, so the list can be
                // shorter than the request. The list stays null when no item qualifies.
                if (!string.IsNullOrEmpty(itemId) && !string.IsNullOrEmpty(pictureUrl))
                {
                    if (ListOfPictureUrls == null)
                        ListOfPictureUrls = new List<Tuple<string, string>>();

                    ListOfPictureUrls.Add(new Tuple<string, string>(itemId, pictureUrl));
                }
            }
        }
        #endregion

    }
}
