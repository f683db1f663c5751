/*
 * Keeps the seller's scheduled listings, loading them from the server in up to two pages and
 * refreshing them on an alarm. A fetch starts at page 1 on a worker thread, and the completion
 * handler either chains to page 2 or merges the pages, publishes them, requests picture URLs and
 * reschedules the alarm. _pendingMyEbayRequest and _pendingCollection link a request to its
 * completion and are cleared when the fetch ends. Only reading and membership checks are offered
 * here.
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
    public class MyEbaySellScheduledManager : MyEbayBaseManager
    {
        #region Singleton
        /* a mobile application will create an instance by calling InstanceCreator() */
        private static MyEbaySellScheduledManager _instance;
        /// <summary>
        /// Null until InstanceCreator has been called.
        /// </summary>
        public static MyEbaySellScheduledManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the instance and wires its handlers only on the first call.
        /// </summary>
        public static MyEbaySellScheduledManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbaySellScheduledManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbaySellScheduledManager()
            : base(kTimerName)
        {
        }
        #endregion Singleton

        #region Public accessors

        public IReadOnlyList<MyEbayItem> ScheduledList
        {
            get
            {
                IReadOnlyList<MyEbayItem> list;

                // Only the reference read is locked; callers get the list object itself.
                lock (_lockObject)
                {
                    list = _mainList;
                }
                return list;
            }
        }

        public bool IsUserSellScheduled(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }
        #endregion Public accessors

        protected override void FetchMainList()
        {
            FetchSellScheduledList();
        }

        #region Private properties
        const string kTimerName = "SellScheduledRefreshAlarm";
        const int kMaxPages = 2;
        #endregion Private properties

        #region Request sending
        /// <summary>
        /// Page 1 alone resets and fires Loading; an inactive manager sends nothing.
        /// </summary>
        protected void FetchSellScheduledList(int pageNumber = 1)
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
            // Kept so the completion handler can ignore answers to older requests.
            _pendingMyEbayRequest = GetMyEbaySellingRequest.CreateForScheduledList(pageNumber);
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
            // A stale response leaves the list, alarm and status untouched.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                return;
            }

            var listChanged = false;
            ApiResponse errorResponse = null;

            try
            {
                if (response.Success())
                {
                    // A failed cast throws inside the try and is reported through the catch.
                    var sellScheduledResponse = (GetMyEbaySellingResponse)response;
                    PagedCollection<MyEbayItem> scheduledCollection = sellScheduledResponse.ScheduledPagedCollection;

                    // With kMaxPages 2: page 1 with next page 2 fetches page 2; page 2 with next
                    // page 3 stops there.
                    if (scheduledCollection != null && scheduledCollection.HasMoreItems && scheduledCollection.NextPageNumber <= kMaxPages)
                    {
                        // Assigned rather than appended, so only the preceding page joins the
                        // merge.
                        _pendingCollection = scheduledCollection.Items;
                        FetchSellScheduledList(scheduledCollection.NextPageNumber);
                        // Skips the alarm, cleanup and Finished event until the chain ends.
                        return;
                    }

                    List<MyEbayItem> newList = MergeLists(scheduledCollection != null ? scheduledCollection.Items : null, _pendingCollection);
                    UpdateLists(newList);
                    // The list is published even when no PictureUrlManager instance exists.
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
                    // Unsubscribing first keeps a single subscription across repeated failures.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            }
            catch (Exception)
            {
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                errorResponse = response;
            }

            // One named alarm per manager, rescheduled after success or failure with a random
            // delay of 8 to 12.
            AlarmManager.Instance.Remove(kTimerName);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, ToolboxUtility.RandomNumberInRange(8, 12));

            // Clears the held page and pending request so the next fetch starts fresh.
            lock (_lockObject)
            {
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (listChanged)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load); // let the world know we've got new stuff
            }
            // Sent after every finished fetch; errorResponse is null on success.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorResponse));
        }
        #endregion Response handling
    }
}
