using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Models;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    /// <summary>
    /// Manages our collection of bids on items for myeBay.
    /// </summary>
    public class MyEbayBuyBidManager : MyEbayBaseManager
    {
        #region Constants

        const string kTimerName = "BuyBidRefreshAlarm";

        /// <summary>
        /// Maximum pages of Bid items to get
        /// </summary>
        const int kMaxPages = 2;

        #endregion

        #region Members
        private static MyEbayBuyBidManager _instance;
        public static MyEbayBuyBidManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Not locked; two threads calling this at the same time could each create an instance.
        /// SetupEventHandlers runs once per instance, so the sign-in handlers are attached only
        /// once.
        /// </summary>
        public static MyEbayBuyBidManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbayBuyBidManager();
                _instance.SetupEventHandlers();
            }

            return _instance;
        }

        private MyEbayBuyBidManager() : base(kTimerName)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Start the fetch (at page 1)
        /// </summary>
        protected override void FetchMainList()
        {
            FetchBuyBidList(1);
        }

        /// <summary>
        /// Fetch a page of results - if there are more tell the fetcher to get that one too.
        /// The final set are merged into one series for attaching to the main list (_mainList)
        /// </summary>
        protected void FetchBuyBidList(int pageNumber = 1)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, " page = " + pageNumber);

            if (!IsManagerActive)
            {
                return;
            }

            // Wipe the slate clean
            if (pageNumber == 1)
            {
                Reset();
            }

            // Replacing the pending request makes the previous page's response stale for
            // IsResponseCurrent.
            _pendingMyEbayRequest = GetMyEbayBuyingRequest.CreateForBidList(pageNumber);
            if (pageNumber == 1)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading, null));
            }
            EbayConnector.SendRequestOnThread(_pendingMyEbayRequest, EbayConnector_GetMyEbayBuyingRequest_GetList_Completed, this);
            return;
        }

        /// <summary>
        /// Handle information return from the service call.
        /// </summary>
        protected void EbayConnector_GetMyEbayBuyingRequest_GetList_Completed(ApiResponse response)
        {
            // We only care about the response if it is the one we requested last
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                return;
            }

            bool didUpdateList = false;
            ApiResponse resp = null; // Grab this so we can report the most recent error or status if the request fails somewhere

            try
            {
                if (response.Success())
                {
                    GetMyEbayBuyingResponse webBuyingResponse = response as GetMyEbayBuyingResponse;

                    // ACTIVITY ITEMS 
                    // This call does not fill it!  So cannot support local cache for this, always get it

                    // BID ITEMS
                    PagedCollection<MyEbayItem> bidPagedCollection = webBuyingResponse.BidPagedCollection;
                    // Continue only while the server has more pages and the next one is within
                    // kMaxPages; otherwise this page is the last one stored.
                    if (bidPagedCollection != null && bidPagedCollection.HasMoreItems && bidPagedCollection.NextPageNumber <= kMaxPages)
                    {
                        // This copying is to prepare for a network error where we don't wipe the old data
                        _pendingCollection = bidPagedCollection.Items;
                        
                        // Snap, we need to fetch more pages now
                        FetchBuyBidList(bidPagedCollection.NextPageNumber);
                        // DON'T reset the pending My Ebay Request yet, we need it for the next page!
                        // This return is important to bail out of this method without "finishing", keeping the UI refresh spinning, as we need to do more work
                        return;
                    }
                    else
                    {
                        // Well now update the list, since we're done
                        List<MyEbayItem> newList = MergeLists(bidPagedCollection != null ? bidPagedCollection.Items : null, _pendingCollection);
                        UpdateLists(newList);
                        if (PictureUrlManager.Instance != null)
                        {
                            PictureUrlManager.Instance.GetItemPictureUrls(newList);
                        }
                    }
                    
                    // ********************************************************
                    // FINAL
                    didUpdateList = true;
                }
                else
                {
                    resp = response;

                    // Try and let us know when network comes back if we have a network error on this call so we can refresh.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            }
            catch
            { // Var closure omitted to avoid warning
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                resp = response;
                Debug.WriteLine("MyEbayBuyBidManager(GetMyBuyingRequestAsync) - Exception");
            }
            
            // Next, Schedule Next Update
            AlarmManager.Instance.Remove(kTimerName);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, ToolboxUtility.RandomNumberInRange(8, 12), 0);

            // Clearing these here ends the loading state before Finished fires, so listeners see
            // IsListLoading as false.
            lock (_lockObject)
            {
                // Cleanup for next refresh
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (didUpdateList)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load);
            }
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, resp));
        }

        #endregion
        
        #region List Access
        
        /// <summary>
        /// Active Bid List
        /// </summary>
        public IReadOnlyList<MyEbayItem> BidList
        {
            get
            {
                IReadOnlyList<MyEbayItem> currentList;
                lock (_lockObject)
                {
                    // Hands out the live list rather than a copy; later changes and removals show
                    // up in it.
                    currentList = _mainList; // the list of all bids, WON or otherwise
                }
                return currentList;
            }
        }

        /// <summary>
        /// Check if the item is in our buy bid list.
        /// </summary>
        public bool IsUserBuyBid(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }
        #endregion
    }
}
