/*
 * Mirrors the sold-list manager for the seller's unsold items, reading UnsoldPagedCollection from
 * the same selling call. A load starts at page 1, keeps the items of a page that reports more in
 * _pendingCollection, and then requests the next page. When no further page is allowed, it merges
 * everything into the main list. The completion handler drops responses that do not belong to the
 * current _pendingMyEbayRequest. Whatever the outcome, it reschedules the refresh alarm, clears
 * the pending request and raises Finished. Instance stays null until InstanceCreator runs.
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
    public class MyEbaySellUnsoldManager : MyEbayBaseManager
    {
        private const string kTimerName = "SellUnsoldRefreshAlarm";

        /// <summary>
        /// Caps a load at two pages: NextPageNumber 2 after page 1 passes the test below, while
        /// NextPageNumber 3 after page 2 ends the load.
        /// </summary>
        private const int kMaxPages = 2;

        private static MyEbaySellUnsoldManager _instance;

        public static MyEbaySellUnsoldManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the single instance and its event wiring on first use only.
        /// </summary>
        public static MyEbaySellUnsoldManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbaySellUnsoldManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbaySellUnsoldManager()
            : base(kTimerName)
        {

        }

        protected override void FetchMainList()
        {
            FetchSellUnsoldList(1);
        }

        protected void FetchSellUnsoldList(int pageNumber = 1)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, string.Format(" page = {0}", pageNumber));

            if (!IsManagerActive)
            {
                return;
            }

            // Page 1 marks the start of a load: the base Reset runs and Loading is raised, while
            // later pages continue silently.
            if (pageNumber == 1)
            {
                Reset();
            }
            _pendingMyEbayRequest = GetMyEbaySellingRequest.CreateForUnsoldList(pageNumber);
            if (pageNumber == 1)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading));
            }
            EbayConnector.SendRequestOnThread(_pendingMyEbayRequest, EbayConnector_GetMyEbaySellingRequest_GetList_Completed, this);
        }

        protected void EbayConnector_GetMyEbaySellingRequest_GetList_Completed(ApiResponse response)
        {
            //stupid check. MEM could have a pending page request so handle it accordingly.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                // Stale responses, whose request has been replaced or cleared, leave all state
                // untouched.
                return;
            }
            bool success = false;
            ApiResponse fireStatusResponse = null;

            try
            {
                if (response.Success())
                {
                    // A response of another type makes the cast null and the next line throw,
                    // which lands in the catch as a failure.
                    GetMyEbaySellingResponse internalResponse = response as GetMyEbaySellingResponse;
                    PagedCollection<MyEbayItem> pagedCollectionUnsold = internalResponse.UnsoldPagedCollection;

                    if (pagedCollectionUnsold == null || !pagedCollectionUnsold.HasMoreItems || pagedCollectionUnsold.NextPageNumber > kMaxPages)
                    {
                        List<MyEbayItem> newList = MergeLists(pagedCollectionUnsold != null ? pagedCollectionUnsold.Items : null, _pendingCollection);

                        UpdateLists(newList);
                        success = true;
                    }
                    else
                    {
                        //record the items retrieved so far and load the next page
                        _pendingCollection = pagedCollectionUnsold.Items;
                        // Only one earlier page is kept in _pendingCollection, enough for the
                        // two-page cap; the early return leaves the alarm, pending request and
                        // status for the final page.
                        FetchSellUnsoldList(pagedCollectionUnsold.NextPageNumber);
                        return;
                    }
                }
                else
                {
                    fireStatusResponse = response;
                    // Detaching first keeps exactly one network-change subscription across
                    // repeated failures.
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

            // The alarm named kTimerName is removed and added again, so every finished load
            // schedules the next refresh after a random 8 to 12 delay.
            AlarmManager.Instance.Remove(kTimerName);
            int randval = ToolboxUtility.RandomNumberInRange(8, 12);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, randval, 0);

            lock (_lockObject)
            {
                // With the pending request cleared, a late reply to it is treated as stale.
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (success)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load);
            }
            // Raised after ListChanged so that listeners see the new list before the load is
            // reported finished.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, fireStatusResponse));
        }

        #region Data accessors

        public IReadOnlyList<MyEbayItem> UnsoldList
        {
            get
            {
                IReadOnlyList<MyEbayItem> retVal;
                lock (_lockObject)
                {
                    retVal = _mainList;
                }
                return retVal;
            }
        }

        #endregion

        #region methods related to user actions

        /// <summary>
        /// Checks the item against the list from the last load through the base IsInList.
        /// </summary>
        public bool IsUserSellUnsold(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }

        #endregion
    }
}
