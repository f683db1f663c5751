using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Builds a RemoveFromWatchList call that sends one ItemID element per ID.
    /// </summary>
    public class RemoveFromWatchListRequest : EbayTradingRequest
    {
        /// <summary>
        /// A list of ItemIds that should be removed from the eBay Watch List.
        /// </summary>
        public IEnumerable<string> ItemIds
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a new RemoveFromWatchListRequest with just one item to remove
        /// </summary>
        /// <param name="itemId"></param>
        public RemoveFromWatchListRequest(string itemId) : base("RemoveFromWatchListRequest")
        {
            // An empty or null ID leaves the list null, so the request goes out with no ItemID at
            // all.
            List<string> itemIds = null;

            if (!string.IsNullOrEmpty(itemId))
            {
                // Remove that one item
                itemIds = new List<string>(1);
                itemIds.Add(itemId);
            }
            
            Init(itemIds);
        }

        /// <summary>
        /// Creates a new RemoveFromWatchListRequest with a series of items to remove
        /// </summary>
        /// <param name="items"></param>
        public RemoveFromWatchListRequest(IEnumerable<MyEbayItem> items) : base("RemoveFromWatchListRequest")
        {
            List<string> itemIds = null;
            
            if (items != null)
            {
                // Remove the items specified
                itemIds = new List<string>();
                foreach (MyEbayItem item in items)
                {
                    // Each item's Id is copied as is; a null Id is still added and sent.
                    itemIds.Add(item.Id);
                }
            }

            Init(itemIds);
        }

        protected void Init(IEnumerable<string> items)
        {
            this.verb = "RemoveFromWatchList";
            this.ResponseClass = typeof(RemoveFromWatchListResponse);
            this.ItemIds = items;
        }

        /// <summary>
        /// Base body must exist before the ItemID nodes are appended to its root.
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();

            if (this.ItemIds != null)
            {
                foreach (string id in this.ItemIds)
                {
                    AddNodeToXmlBodyRootNode(EbayConstants.kElementNameItemID, id);
                }
            }
        }
    }
}
