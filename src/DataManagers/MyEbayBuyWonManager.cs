/*
 * Keeps the signed-in user's won-items list for the My eBay buying view, loading it from the
 * server in up to two pages. A fetch starts at page 1 and sends a request on a worker thread; the
 * completion handler either requests the next page or merges what it has, publishes it and
 * reschedules the refresh alarm. _pendingMyEbayRequest and _pendingCollection hold state between a
 * request and its completion and are reset when a fetch ends. Removing items updates the local
 * list at once, sends a server request, and triggers a full reload if that request fails.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.MyEbayApplication;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Models;
using eBay.Common.Shared.Utilities;
using System;
using System.Collections.Generic;

namespace eBay.Common.eBay.DataManagers
{
    public class MyEbayBuyWonManager: MyEbayBaseManager
    {
        #region Singleton
        /* a mobile application will create an instance by calling InstanceCreator() */
        private static MyEbayBuyWonManager _instance;
        /// <summary>
        /// Stays null until InstanceCreator has been called.
        /// </summary>
        public static MyEbayBuyWonManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Builds the single instance on first use and sets up its event handlers just once;
        /// repeated calls hand back the same object.
        /// </summary>
        public static MyEbayBuyWonManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbayBuyWonManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbayBuyWonManager()
            : base(kTimerName)
        {
        }
        #endregion Singleton

        #region Public accessors

        public IReadOnlyList<MyEbayItem> WonList
        {
            get
            {
                IReadOnlyList<MyEbayItem> list;

                // Only the reference read is locked; the caller receives the list object itself.
                lock (_lockObject)
                {
                    list = _mainList;
                }
                return list;
            }
        }

        public bool IsUserBuyWon(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }

        /// <summary>
        /// A null or empty list sends nothing to the server.
        /// </summary>
        public void RemoveFromBuyWonList(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            if (items != null && items.Count > 0)
                RemoveBuyWonItems(items, removeDelegate);
        }

        /// <summary>
        /// Puts one item into a new list and goes through the list overload; null is ignored.
        /// </summary>
        public void RemoveFromBuyWonList(MyEbayItem item, MyEbayActionCallback removeDelegate)
        {
            if (item != null)
            {
                List<MyEbayItem> itemList = new List<MyEbayItem>();
                itemList.Add(item);
                RemoveFromBuyWonList(itemList, removeDelegate);
            }
        }
        #endregion Public accessors

        protected override void FetchMainList()
        {
            FetchBuyWonList();
        }

        #region Private properties
        const string kTimerName = "BuyWonRefreshAlarm";
        const int kMaxPages = 2;
        #endregion Private properties

        #region Request sending
        /// <summary>
        /// Reset and the Loading event belong to page 1 only, so page 2 continues the same fetch.
        /// Nothing is sent while the manager is inactive.
        /// </summary>
        protected void FetchBuyWonList(int pageNumber = 1)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, String.Format(" page = {0}", pageNumber));
            if (!IsManagerActive)
            {
                return;
            }
            if (pageNumber == 1)
            {
                Reset();
            }
            // Kept so the completion handler can recognise the answer to this request and ignore
            // stale ones.
            _pendingMyEbayRequest = GetMyEbayBuyingRequest.CreateForWonList(pageNumber);
            if (pageNumber == 1)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading));
            }
            EbayConnector.SendRequestOnThread(_pendingMyEbayRequest, EbayConnector_GetMyEbayBuyingRequest_GetList_Completed, this);
        }
        #endregion Request sending

        #region Response handling

        protected void EbayConnector_GetMyEbayBuyingRequest_GetList_Completed(ApiResponse response)
        {
            // A response that doesn't match the pending request changes nothing: no list update,
            // no alarm, no events.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                return;
            }

            var listChanged = false;
            ApiResponse errorResponse = null;

            try {
                if (response.Success())
                {
                    // A failed cast throws inside the try and is reported through the catch as an
                    // error.
                    var wonResponse = (GetMyEbayBuyingResponse)response;
                    PagedCollection<MyEbayItem> listCollection = wonResponse.WonPagedCollection;

                    // Example with kMaxPages 2: page 1 says more items, next page 2, so page 2 is
                    // fetched; page 2 says next page 3, which exceeds 2, so pages 2 and 1 are
                    // merged.
                    if (listCollection !=null && listCollection.HasMoreItems && listCollection.NextPageNumber <= kMaxPages)
                    {
                        // Replaces any earlier held page rather than adding to it.
                        _pendingCollection = listCollection.Items;
                        FetchBuyWonList(listCollection.NextPageNumber);
                        // The alarm, cleanup and Finished event below run only when the chain
                        // ends, once per whole fetch.
                        return;
                    }

                    // Reached also when listCollection is null; then only the earlier pages are kept.
                    UpdateLists(MergeLists(listCollection != null ? listCollection.Items : null, _pendingCollection));
                    listChanged = true;
                }
                else
                {
                    errorResponse = response;
                    // Unsubscribing first stops repeated failures from stacking handlers.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            } catch (Exception) {
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                errorResponse = response;
            }

            // One named refresh alarm at a time, rescheduled on success or failure with a random
            // delay of 8 to 12.
            AlarmManager.Instance.Remove(kTimerName);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, ToolboxUtility.RandomNumberInRange(8, 12));

            // Clears the held page and pending request under the lock so the next fetch starts
            // fresh.
            lock (_lockObject)
            {
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (listChanged)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load); // let the world know we've got new stuff
            }
            // Sent on every finished fetch, with errorResponse null when the fetch succeeded.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorResponse));
        }
        #endregion Response handling

        #region Remove Items Management
        protected void RemoveBuyWonItems(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            // Items leave the local list before the server confirms.
            RemoveFromList(items);
            var removeFromWonListRequest = new RemoveFromWonListRequest();
            var itemListToRemove = new List<string>();
            foreach (var item in items)
            {
                itemListToRemove.Add(item.Id);
            }
            removeFromWonListRequest.IdsToRemoveList = itemListToRemove;
            // Carries the callback to the completion handler through the request object.
            removeFromWonListRequest.SenderObject = removeDelegate;

            EbayConnector.SendRequestOnThread(removeFromWonListRequest, EbayConnector_RemoveFromBuyWonListRequest_Completed, this);
        }

        protected void EbayConnector_RemoveFromBuyWonListRequest_Completed(ApiResponse response)
        {
            if (response == null)
            {
                return;
            }
            // The callback is called for success and failure alike, receiving the response.
            var removeFromWonListRequest = response.Request as RemoveFromWonListRequest;
            if (removeFromWonListRequest != null)
            {
                if (removeFromWonListRequest.SenderObject != null)
                {
                    var myEbayActionCallback = removeFromWonListRequest.SenderObject as MyEbayActionCallback;
                    if (myEbayActionCallback != null)
                    {
                        myEbayActionCallback(response);
                    }
                }
            }
            // A failed removal reloads the list from page 1 so the local copy matches the server
            // again.
            if (!(response.Success()))
                FetchBuyWonList();
        }
        #endregion
    }
}
