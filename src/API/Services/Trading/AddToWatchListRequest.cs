using System;
using System.Collections.Generic;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Watch List Operations - required to Create Watch Lists.  
    /// </summary>
    public class AddToWatchListRequest : EbayTradingRequest
    {
        // The list of ItemIDs
        public IEnumerable<String> ItemIDs { get; set; }

        /// <summary>
        /// If the WatchList is NULL or does not exist, eBay will create a new WatchList
        /// If the WatchList exists, the item's ID will be added to the watch list
        /// </summary>
        /// <param name="itemID"></param>
        public AddToWatchListRequest(String itemID)
            : base("AddToWatchListRequest")
        {
            List<String> idList = null;
            // A null or empty id leaves ItemIDs null, and the body then carries no ItemID at all.
            if (String.IsNullOrEmpty(itemID) == false)
            {
                idList = new List<String>(1);
                idList.Add(itemID);
            }
            this.Init(idList);
        }

        /// <summary>
        /// If the WatchList is NULL or does not exist, eBay will create a new WatchList
        /// If the WatchList exists, the item's ID will be added to the watch list
        /// </summary>
        /// <param name="items"></param>
        public AddToWatchListRequest(IEnumerable<MyEbayItem> items)
            : base("AddToWatchListRequest")
        {
            // A null collection gives null ItemIDs; an empty one gives an empty list, and both
            // send no ItemID.
            List<String> idList = null;
            if (items != null)
            {
                idList = new List<String>();
                foreach (MyEbayItem anItem in items)
                {
                    // Ids are copied as they are, so a null Id still yields an ItemID node.
                    idList.Add(anItem.Id);
                }
            }
            this.Init(idList);
        }

        /// <summary>
        /// private init function shared by constructors
        /// </summary>
        /// <param name="items"></param>
        protected void Init(IEnumerable<String> items)
        {
            this.verb = "AddToWatchList";
            this.ResponseClass = typeof(AddToWatchListResponse);
            this.ItemIDs = items;
        }

        /// <summary>
        /// for this request
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();
            if (this.ItemIDs != null)
            {
                foreach (String anItemID in this.ItemIDs)
                {
                    // One ItemID element is written per id, in enumeration order; duplicates are
                    // sent as they are.
                    this.AddNodeToXmlBodyRootNode("ItemID", anItemID);
                }
            }
        }
    }
}
