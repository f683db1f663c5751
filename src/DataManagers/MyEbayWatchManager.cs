/*
 * Keeps the user's watch list in four shared structures, all guarded by _lockObject: the main
 * list, its split into active and ended items, and a list of watched item IDs. A full load works
 * like the other My eBay managers: up to two pages are fetched, merged, and then split by
 * UpdateLists. Adds and removes change the local lists first, then send the server request with
 * the caller's callback in SenderObject. The completion handler calls that callback and reloads
 * page 1 whenever the server reports failure, so local state is brought back in line with the
 * server.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Models;
using eBay.Common.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace eBay.Common.eBay.DataManagers
{
    public class MyEbayWatchManager : MyEbayBaseManager
    {
        private const string kTimerName = "WatchRefreshAlarm";

        /// <summary>
        /// Limits a load to pages 1 and 2, since page 2 reports NextPageNumber 3, which exceeds the
        /// cap.
        /// </summary>
        private const int kMaxPages = 2;

        /// <summary>
        /// Active and ended lists partition _mainList by IsActive at the time each item was loaded
        /// or added.
        /// </summary>
        private List<MyEbayItem> _activeWatchList;
        private List<MyEbayItem> _endedWatchList;
        /// <summary>
        /// Holds IDs rather than items, so an add by ID alone is reflected here without an entry in
        /// the item lists.
        /// </summary>
        private List<string> _listOfWatchedItems;

        #region public Data Accessors

        /// <summary>
        /// These return the live lists, not copies; a load replaces them, and single adds and
        /// removes change them in place under _lockObject.
        /// </summary>
        public IReadOnlyList<MyEbayItem> ActiveWatchList
        {
            get
            {
                return _activeWatchList;
            }
        }
        
        public IReadOnlyList<MyEbayItem> EndedWatchList
        {
            get
            {
                return _endedWatchList;
            }
        }

        #endregion

        private static MyEbayWatchManager _instance;

        public static MyEbayWatchManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// First call creates the instance and wires its handlers; Instance is null before that.
        /// </summary>
        public static MyEbayWatchManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbayWatchManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        /// <summary>
        /// The three collections start empty so that the adds, removes and counts work before any
        /// load.
        /// </summary>
        private MyEbayWatchManager() : base(kTimerName)
        {
            _listOfWatchedItems = new List<string>();
            _activeWatchList = new List<MyEbayItem>();
            _endedWatchList = new List<MyEbayItem>();
        }

        protected override void FetchMainList()
        {
            FetchWatchList(1);
        }

        /// <summary>
        /// Empties the derived collections under the lock before the base clears its own state.
        /// </summary>
        protected override void Clear()
        {
            lock (_lockObject)
            {
                _activeWatchList.Clear();
                _endedWatchList.Clear();
                _listOfWatchedItems.Clear();
            }
            base.Clear();
        }

        protected override void UpdateLists(List<MyEbayItem> newList)
        {
            lock (_lockObject)
            {
                // New list objects are built instead of clearing the old ones, so a list handed
                // out earlier by ActiveWatchList or EndedWatchList keeps its previous contents.
                _mainList = newList;
                _listOfWatchedItems.Clear();
                _activeWatchList = new List<MyEbayItem>();
                _endedWatchList = new List<MyEbayItem>();
                // A null newList leaves all three derived collections empty.
                if (_mainList != null)
                {
                    foreach (MyEbayItem item in newList)
                    {
                        _listOfWatchedItems.Add(item.Id);
                        if (item.IsActive)
                        {
                            _activeWatchList.Add(item);
                        }
                        else
                        {
                            _endedWatchList.Add(item);
                        }
                    }
                }
                _lastUpdateTime = DateTime.Now;
            }

            // Pictures are requested only for active items, outside the lock, and only if the
            // PictureUrlManager singleton exists.
            if (PictureUrlManager.Instance != null)
            {
                PictureUrlManager.Instance.GetItemPictureUrls(_activeWatchList);
            }
        }


        /// <summary>
        /// Removes the item from every list that holds it; IndexOfItem returning -1 means absent,
        /// so a missing item is skipped rather than an error.
        /// </summary>
        protected override void RemoveSingleItemFromList(MyEbayItem inItem)
        {
            if (inItem == null)
            {
                return;
            }
            int index;
            lock (_lockObject)
            {
                // List.Remove drops only the first matching ID, so an ID added twice stays watched
                // after one removal.
                _listOfWatchedItems.Remove(inItem.Id);
                index = IndexOfItem(_mainList, inItem);
                if (index != -1)
                {
                    _mainList.RemoveAt(index);
                }

                index = IndexOfItem(_activeWatchList, inItem);
                if (index != -1)
                {
                    _activeWatchList.RemoveAt(index);
                }

                index = IndexOfItem(_endedWatchList, inItem);
                if (index != -1)
                {
                    _endedWatchList.RemoveAt(index);
                }
            }
        }

        /// <summary>
        /// No duplicate check is made, so adding an item already present puts a second copy in
        /// every list.
        /// </summary>
        private void AddSingleItemToWatchLists(MyEbayItem item)
        {
            if (item == null)
            {
                return;
            }
            lock (_lockObject)
            {
                _listOfWatchedItems.Add(item.Id);
                if (_mainList == null)
                {
                    _mainList = new List<MyEbayItem>();
                }
                _mainList.Add(item);

                if (item.IsActive)
                {
                    _activeWatchList.Add(item);
                }
                else
                {
                    _endedWatchList.Add(item);
                }
            }
        }

        private void AddToWatchLists(List<MyEbayItem> items)
        {
            foreach (MyEbayItem item in items)
            {
                AddSingleItemToWatchLists(item);
            }
            // One ItemAdd event is raised for the whole batch, after all items are in place.
            FireListChanged(ListChangedEventArgs.ReasonType.ItemAdd);
        }

        protected void FetchWatchList(int pageNumber = 1)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, string.Format("FetchWatchList page = {0}", pageNumber));

            if (!IsManagerActive)
            {
                return;
            }

            // A page-1 fetch starts a new load: the base Reset runs, and listeners see Loading
            // once per load.
            if (pageNumber == 1)
            {
                Reset();
            }
            _pendingMyEbayRequest = GetMyEbayBuyingRequest.CreateForWatchList(pageNumber);
            if (pageNumber == 1)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading));
            }
            EbayConnector.SendRequestOnThread(_pendingMyEbayRequest, EbayConnector_GetMyEbayBuyingRequest_GetList_Completed, this);
        }

        protected void EbayConnector_GetMyEbayBuyingRequest_GetList_Completed(ApiResponse response)
        {
            //stupid check. MEM could have a pending page request so handle it accordingly.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                // Replies to a request that is no longer pending, such as one replaced by a newer
                // load, are dropped.
                return;
            }
            bool success = false;
            ApiResponse fireStatusResponse = null;

            try
            {
                if (response.Success())
                {
                    // A response of another type leaves internalResponse null; the following line
                    // then throws and the catch reports failure.
                    GetMyEbayBuyingResponse internalResponse = response as GetMyEbayBuyingResponse;
                    PagedCollection<MyEbayItem> pagedCollectionWatch = internalResponse.WatchPagedCollection;

                    if (pagedCollectionWatch == null || !pagedCollectionWatch.HasMoreItems || pagedCollectionWatch.NextPageNumber > kMaxPages)
                    {
                        List<MyEbayItem> newList = MergeLists(pagedCollectionWatch != null ? pagedCollectionWatch.Items : null, _pendingCollection);

                        UpdateLists(newList);
                        success = true;
                    }
                    else
                    {    
                        //record the items retrieved so far and load the next page
                        _pendingCollection = pagedCollectionWatch.Items;
                        // Only the previous page is kept in _pendingCollection, which with the
                        // two-page cap is page 1; the return postpones alarm, cleanup and Finished
                        // until the last page.
                        FetchWatchList(pagedCollectionWatch.NextPageNumber);
                        return;
                    }
                }
                else
                {
                    fireStatusResponse = response;
                    // Unsubscribing first leaves a single network-change handler even after many
                    // failures.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            }
            catch (Exception)
            {
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                fireStatusResponse = response;
            }

            // Every finished load, successful or failed, reschedules the refresh with a random
            // delay between 8 and 12.
            AlarmManager.Instance.Remove(kTimerName);
            int randval  = ToolboxUtility.RandomNumberInRange(8, 12);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, randval, 0);

            lock (_lockObject)
            {
                // Clearing the pending request makes any late reply fail the IsResponseCurrent
                // check.
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (success)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load);
            }
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, fireStatusResponse));
        }

        protected void AddToWatchedItems(List<MyEbayItem> items, MyEbayActionCallback saveDelegate)
        {
            // Local lists and ItemAdd change before the server answers; a failed answer triggers a
            // full reload in the completion handler.
            AddToWatchLists(items);
            AddToWatchListRequest request = new AddToWatchListRequest(items);
            request.SenderObject = saveDelegate;
            EbayConnector.SendRequestOnThread(request, EbayConnector_SaveToWatchListRequest_Completed, this);
        }

        protected void AddToWatchedItems(string itemId, MyEbayActionCallback saveDelegate)
        {
            lock (_lockObject)
            {
                // Only the ID is recorded because no item object is available, so IsUserWatching
                // turns true while the item lists stay unchanged.
                _listOfWatchedItems.Add(itemId);
            }
            AddToWatchListRequest request = new AddToWatchListRequest(itemId);
            request.SenderObject = saveDelegate;
            EbayConnector.SendRequestOnThread(request, EbayConnector_SaveToWatchListRequest_Completed, this);
        }

        protected void EbayConnector_SaveToWatchListRequest_Completed(ApiResponse response)
        {
            if (response == null)
            {
                // A null response ends here without running the caller's callback.
                return;
            }

            AddToWatchListRequest request = response.Request as AddToWatchListRequest;
            if (request != null)
            {
                if (request.SenderObject != null)
                {
                    // The callback runs for both success and failure, before any reload.
                    MyEbayActionCallback actionCallback = request.SenderObject as MyEbayActionCallback;
                    if (actionCallback != null)
                    {
                        actionCallback(response);
                    }
                }
            }

            // On failure the optimistic local change is discarded by reloading the whole list from
            // page 1.
            if (!response.Success())
            {
                FetchWatchList(1);
            }
        }

        protected void RemoveWatchedItems(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            // The base RemoveFromList updates local state before the request is sent, and a failed
            // reply reloads the list.
            RemoveFromList(items);
            RemoveFromWatchListRequest request = new RemoveFromWatchListRequest(items);
            request.SenderObject = removeDelegate;
            EbayConnector.SendRequestOnThread(request, EbayConnector_RemoveFromWatchListRequest_Completed, this);
        }
        
        protected void RemoveWatchedItems(string itemId, MyEbayActionCallback removeDelegate)
        {
            lock (_lockObject)
            {
                // Only the ID is dropped here; item lists keep the entry until the next load.
                _listOfWatchedItems.Remove(itemId);
            }
            RemoveFromWatchListRequest request = new RemoveFromWatchListRequest(itemId);
            request.SenderObject = removeDelegate;
            EbayConnector.SendRequestOnThread(request, EbayConnector_RemoveFromWatchListRequest_Completed, this);
        }

        protected void EbayConnector_RemoveFromWatchListRequest_Completed(ApiResponse response)
        {
            if (response == null)
            {
                return;
            }

            RemoveFromWatchListRequest request = response.Request as RemoveFromWatchListRequest;
            if (request != null)
            {
                if (request.SenderObject != null)
                {
                    MyEbayActionCallback actionCallback = request.SenderObject as MyEbayActionCallback;
                    if (actionCallback != null)
                    {
                        actionCallback(response);
                    }
                }
            }

            // A failed remove reloads page 1 so the local lists match the server again.
            if (!response.Success())
            {
                FetchWatchList(1);
            }
        }

        #region methods related to user actions

        /// <summary>
        /// Answers from the ID list, which also reflects adds and removes made by ID alone.
        /// </summary>
        public bool IsUserWatching(string itemId)
        {
            bool retVal = false;
            lock (_lockObject)
            {
                retVal = _listOfWatchedItems.Contains(itemId);
            }
            return retVal;
        }
	
        /// <summary>
        /// A null or empty list is ignored and the callback is never called.
        /// </summary>
        public void RemoveFromWatchList(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            if (items != null && items.Count > 0)
            {
                RemoveWatchedItems(items, removeDelegate);
            }
        }

        /// <summary>
        /// Wraps the item in a one-element list and sends it through the list overload.
        /// </summary>
        public void RemoveFromWatchList(MyEbayItem item, MyEbayActionCallback removeDelegate)
        {
            if (item != null)
            {
                List<MyEbayItem> itemList = new List<MyEbayItem>();
                itemList.Add(item);
                RemoveFromWatchList(itemList, removeDelegate);
            }
        }

        /// <summary>
        /// A null or empty ID does nothing, including not calling the callback.
        /// </summary>
        public void RemoveFromWatchList(string itemId, MyEbayActionCallback saveDelegate)
        {
            if (!string.IsNullOrEmpty(itemId))
            {
                RemoveWatchedItems(itemId, saveDelegate);
            }
        }

        /// <summary>
        /// A null or empty list sends no request and does not call the callback.
        /// </summary>
        public void AddToWatchList(List<MyEbayItem> items, MyEbayActionCallback saveDelegate)
        {
            if (items != null && items.Count > 0)
            {
                AddToWatchedItems(items, saveDelegate);
            }
        }

        public void AddToWatchList(MyEbayItem item, MyEbayActionCallback saveDelegate)
        {
            if (item != null)
            {
                List<MyEbayItem> itemList = new List<MyEbayItem>();
                itemList.Add(item);
                AddToWatchList(itemList, saveDelegate);
            }
        }

        /// <summary>
        /// A null or empty ID is ignored; any other ID is added without an item object.
        /// </summary>
        public void AddToWatchList(string itemId, MyEbayActionCallback saveDelegate)
        {
            if (!string.IsNullOrEmpty(itemId))
            {
                AddToWatchedItems(itemId, saveDelegate);
            }
        }

        #endregion

        public int WatchCountEndingToday
        {
            get
            {
                int count = 0;
                lock (_lockObject)
                {
                    if (_activeWatchList != null && _activeWatchList.Count > 0)
                    {
                        // now is eBay local time from TimeManager, and each end time is derived
                        // from it using the item's TimeLeft.
                        DateTime now = TimeManager.Instance.GetEbayLocalTimeUtcNow();

                        foreach (MyEbayItem item in _activeWatchList)
                        {
                            // Items flagged IsEnded are skipped even though they are still in the
                            // active list.
                            if (!item.IsEnded)
                            {
                            // End time is computed from now; an end before midnight counts as
                            // today.
                            DateTime endTime = now.Add(item.TimeLeft);
                            DateTime tempTime = endTime.Date;

                            // With now at 22:00, a TimeLeft of 1h30 ends at 23:30 on the same date
                            // and counts, while 3h ends at 01:00 the next date and does not.
                            if (tempTime == now.Date)
                            {
                                count++;
                            }
                        }
                    }
                }
            }
                return count;
            }
        }

        /// <summary>
        /// A fixed 200; none of the add methods here checks it.
        /// </summary>
        public int MaxWatchListEntries
        {
            get
            {
                return 200;
            }
        }
    }
}
