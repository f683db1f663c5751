/*
 * Turns a GetSingleItem reply into item data in one of two ways, chosen by the request's
 * WaitToParseResponse. When it is false, ProcessResponse builds a new Item from the first Item
 * node and adds item specifics and the description when the request asked for them. When it is
 * true, nothing is built, and the caller later passes an existing item to UpdateItem, which fills
 * it from the same node. Both paths read Request as a GetSingleItemRequest to see which parts were
 * asked for.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;
using System;
using System.Linq;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class GetSingleItemResponse : EbayShoppingResponse
    {
        #region Properties

        public EbayItem Item { get; set; }

        /// <summary>
        /// Set only on the ProcessResponse path, and only when the request included the
        /// description.
        /// </summary>
        public string Description { get; set; }
        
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
            var request = Request as GetSingleItemRequest;

            // With the default WaitToParseResponse of true, this whole block is skipped and Item
            // stays null.
            if (!request.WaitToParseResponse)
            {
                var itemContents = ((from itemContent in contentNode.Descendants(serviceNS + "Item")
                                     select itemContent));

                if (itemContents != null && itemContents.Count() > 0)
                {
                    XElement itemContent = itemContents.FirstOrDefault();

                    // Item
                    if (itemContent != null)
                    {
                        Item = ModelBuilder.ToEbayItemFromShopping(itemContent, null, this);

                        if (request.IncludeItemSpecifics && Item != null)
                        {
                            Item.ItemSpecifics = ModelBuilder.ToItemSpecifics(itemContent);
                        }

                        if (request.IncludeDescription)
                        {
                            Description = ModelBuilder.ToItemDescription(itemContent);
                            if (Item != null)
                            {
                                Item.Description = Description;
                            }
                        }
                    }
                }
            }
        }
        #endregion

        #region Misc

        /// <summary>
        /// Does nothing unless content is ready and an Item node exists. The first Item node is
        /// applied to the given item, and specifics and description are replaced only when the
        /// request asked for them.
        /// </summary>
        public void UpdateItem(ref EbayItem item)
        {
            if (IsContentReady())
            {
                var request = Request as GetSingleItemRequest;

                var itemContents = ((from itemContent in contentNode.Descendants(serviceNS + "Item")
                                     select itemContent));

                if (itemContents != null && itemContents.Count() > 0)
                {
                    XElement itemContent = itemContents.FirstOrDefault();

                    ModelBuilder.ToEbayItemFromShopping(itemContent, item, this);

                    if (request.IncludeItemSpecifics)
                    {
                        item.ItemSpecifics = ModelBuilder.ToItemSpecifics(itemContent);
                    }

                    if (request.IncludeDescription)
                    {
                        item.Description = ModelBuilder.ToItemDescription(itemContent);
                    }
                }
            }
        }

        #endregion

        #region Warnings

        /// <summary>
        /// True when HasWarning finds the code "10.94" in the reply.
        /// </summary>
        public bool HasShippingWarning
        {
            get { return HasWarning("10.94"); }
        }

        #endregion
       
    };

}
