/*
 * Keeps the seller's active listings and, derived from them, the listings that have best offers,
 * loading them from the server in up to two pages. A fetch starts at page 1 on a worker thread;
 * the completion handler either chains to page 2 or merges the pages, rebuilds both lists in one
 * locked step, asks for picture URLs and reschedules the refresh alarm. _pendingMyEbayRequest and
 * _pendingCollection carry state between a request and its completion and are cleared when a fetch
 * ends.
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

namespace eBay.Common.eBay.DataManagers
{
    public class MyEbaySellActiveManager : MyEbayBaseManager
    {
        /// <summary>
        /// Rebuilt from the main list by UpdateLists; set in the constructor and replaced, never
        /// set to null, so readers always get a list.
        /// </summary>
        private List<MyEbayItem> _sellBestOfferList;

        #region Singleton
        /* a mobile application will create an instance by calling InstanceCreator() */
        private static MyEbaySellActiveManager _instance;
        /// <summary>
        /// Null until InstanceCreator has run.
        /// </summary>
        public static MyEbaySellActiveManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// First call creates the instance and wires its handlers once; later calls return it
        /// unchanged.
        /// </summary>
        public static MyEbaySellActiveManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbaySellActiveManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbaySellActiveManager()
            : base(kTimerName)
        {
            _sellBestOfferList = new List<MyEbayItem>();
        }
        #endregion Singleton

        #region Public accessors

        public IReadOnlyList<MyEbayItem> ActiveList
        {
            get
            {
                IReadOnlyList<MyEbayItem> list;

                // Callers get the stored list object, not a copy; the lock guards only the
                // reference read.
                lock (_lockObject)
                {
                    list = _mainList;
                }
                return list;
            }
        }

        public IReadOnlyList<MyEbayItem> BestOfferList
        {
            get
            {

                IReadOnlyList<MyEbayItem> list;

                lock (_lockObject)
                {
                    // UpdateLists replaces the list rather than refilling it, so holders keep a
                    // whole list.
                    list = _sellBestOfferList;
                }
                return list;
            }
        }

        public bool IsUserSellActive(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }

        public bool IsUserSellBestOffer(EbayItem inItem)
        {
            bool containsItem;
            lock (_lockObject)
            {
                // IndexOfItem returning -1 means the item is not in the best-offer list.
                containsItem = (IndexOfItem(_sellBestOfferList, inItem) != -1);
            }
            return containsItem;
        }

        #endregion Public accessors

        protected override void FetchMainList()
        {
            FetchSellActiveList();
        }

        /// <summary>
        /// Empties the best-offer list in place, so a list already handed out by BestOfferList is
        /// emptied too, unlike after UpdateLists; then the base clears its own state.
        /// </summary>
        protected override void Clear()
        {
            lock (_lockObject)
            {
                _sellBestOfferList.Clear();
            }
            base.Clear();
        }

        /// <summary>
        /// Sets both lists and _lastUpdateTime under one lock, so a reader never sees a new main
        /// list beside an old best-offer list. This override assigns _mainList itself and doesn't
        /// call the base method.
        /// </summary>
        protected override void UpdateLists(List<MyEbayItem> newList)
        {
            lock (_lockObject)
            {
                _mainList = newList;

                // Example: items with BestOfferSellerCount 0, 3 and 1 give a best-offer list of
                // two items; a null newList leaves it empty.
                _sellBestOfferList = new List<MyEbayItem>();
                // Calc the best offer list
                if (_mainList != null)
                {
                    foreach (MyEbayItem item in newList)
                    {
                        if (item.BestOfferSellerCount > 0)
                        {
                            _sellBestOfferList.Add(item);
                        }
                    }
                }
                _lastUpdateTime = DateTime.Now;
            }

        }

        #region Private properties
        const string kTimerName = "SellActiveRefreshAlarm";
        const int kMaxPages = 2;
        #endregion Private properties

        #region Request sending
        /// <summary>
        /// Only page 1 resets and fires Loading, so page 2 continues the same fetch; an inactive
        /// manager sends nothing.
        /// </summary>
        protected void FetchSellActiveList(int pageNumber = 1)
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
            // Stored so the completion handler can drop answers to older requests.
            _pendingMyEbayRequest = GetMyEbaySellingRequest.CreateForActiveList(pageNumber);
            if (pageNumber == 1)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading));
            }
            EbayConnector.SendRequestOnThread(_pendingMyEbayRequest, EbayConnector_GetMyEbaySellingRequest_GetList_Completed, this);
        }
        #endregion Request sending

        #region Response handling

        protected void EbayConnector_GetMyEbaySellingRequest_GetList_Completed(ApiResponse response)
        {
            // A stale response changes nothing: no update, no alarm, no events.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                return;
            }

            var listChanged = false;
            ApiResponse errorResponse = null;

            try {
                if (response.Success())
                {
                    // A failed cast throws inside the try and is reported as an error through the
                    // catch.
                    var sellActiveResponse = (GetMyEbaySellingResponse)response;
                    PagedCollection<MyEbayItem> activeCollection = sellActiveResponse.ActivePagedCollection;

                    // With kMaxPages 2: page 1 with next page 2 chains to page 2; page 2 with next
                    // page 3 stops, since 3 > 2.
                    if (activeCollection != null && activeCollection.HasMoreItems && activeCollection.NextPageNumber <= kMaxPages)
                    {
                        // Replaces, not appends, so only the page just before the last one is
                        // merged.
                        _pendingCollection = activeCollection.Items;
                        FetchSellActiveList(activeCollection.NextPageNumber);
                        // Alarm, cleanup and the Finished event run once per full fetch, not per
                        // page.
                        return;
                    }

                    List<MyEbayItem> newList = MergeLists(activeCollection != null ? activeCollection.Items : null, _pendingCollection);
                    UpdateLists(newList);
                    // Without a PictureUrlManager instance the list is still published, just with
                    // no URL request.
                    if (PictureUrlManager.Instance != null)
                    {

                        // Picture URLs are requested for the merged list, earlier pages included.
                        PictureUrlManager.Instance.GetItemPictureUrls(newList);
                    }
                    listChanged = true;
                }
                else
                {
                    errorResponse = response;
                    // Removing before adding keeps one subscription however many fetches fail.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            } catch (Exception) {
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                errorResponse = response;
            }

            // One named refresh alarm at a time, rescheduled after success or failure with a
            // random delay of 8 to 12.
            AlarmManager.Instance.Remove(kTimerName);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, ToolboxUtility.RandomNumberInRange(8, 12));

            lock (_lockObject)
            {
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (listChanged)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load); // let the world know we've got new stuff
            }
            // Fires for every finished fetch; errorResponse is null on success.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorResponse));
        }
        #endregion Response handling

    }
}
