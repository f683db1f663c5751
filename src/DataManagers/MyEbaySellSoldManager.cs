/*
 * Keeps the seller's sold items in one main list, loaded in up to two pages. A fetch resets state
 * and reports Loading. It then requests page 1 of the sold list on a worker thread. The completion
 * handler either parks that page in _pendingCollection and requests the next page, or merges what
 * it has into the main list. Responses are matched against _pendingMyEbayRequest, so a newer fetch
 * supersedes one in flight. Each finished load, successful or not, re-arms the refresh alarm,
 * clears the pending state under _lockObject, and ends with a Finished status.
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
    public class MyEbaySellSoldManager : MyEbayBaseManager
    {
        private const string kTimerName = "SellSoldRefreshAlarm";

        /// <summary>
        /// With a limit of 2, a load stops after page 2: page 1 reports NextPageNumber 2, which is
        /// not above 2, so page 2 is requested; page 2 reports 3, which is, so both pages are
        /// merged.
        /// </summary>
        private const int kMaxPages = 2;

        private static MyEbaySellSoldManager _instance;

        /// <summary>
        /// Returns null until InstanceCreator has been called once.
        /// </summary>
        public static MyEbaySellSoldManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Builds the singleton on the first call and wires its event handlers once; later calls
        /// return the same object.
        /// </summary>
        public static MyEbaySellSoldManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbaySellSoldManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbaySellSoldManager()
            : base(kTimerName)
        {

        }

        protected override void FetchMainList()
        {
            FetchSellSoldList(1);
        }

        protected void FetchSellSoldList(int pageNumber = 1)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, string.Format(" page = {0}", pageNumber));

            if (!IsManagerActive)
            {
                return;
            }

            // Only a fresh load (page 1) resets state and reports Loading, so a multi-page load
            // shows listeners one Loading and one Finished.
            if (pageNumber == 1)
            {
                Reset();
            }
            _pendingMyEbayRequest = GetMyEbaySellingRequest.CreateForSoldList(pageNumber);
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
                // A response whose request is no longer the pending one, for example after a newer
                // fetch replaced it, is ignored without touching state, alarms or status.
                return;
            }
            bool success = false;
            ApiResponse fireStatusResponse = null;

            try
            {
                if (response.Success())
                {
                    // If the response is not a GetMyEbaySellingResponse, the cast yields null and
                    // the next line throws; the catch below treats that as a failure.
                    GetMyEbaySellingResponse internalResponse = response as GetMyEbaySellingResponse;
                    PagedCollection<MyEbayItem> pagedCollectionSold = internalResponse.SoldPagedCollection;
                    
                    if (pagedCollectionSold == null || !pagedCollectionSold.HasMoreItems || pagedCollectionSold.NextPageNumber > kMaxPages)
                    {
                        List<MyEbayItem> newList = MergeLists(pagedCollectionSold != null ? pagedCollectionSold.Items : null, _pendingCollection);

                        UpdateLists(newList);
                        success = true;
                    }
                    else 
                    {
                        //record the items retrieved so far and load the next page
                        _pendingCollection = pagedCollectionSold.Items;
                        // _pendingCollection holds only the previous page's items, which with
                        // kMaxPages at 2 is page 1; returning here delays the alarm and Finished
                        // status until the last page arrives.
                        FetchSellSoldList(pagedCollectionSold.NextPageNumber);
                        return;
                    }
                }
                else
                {
                    fireStatusResponse = response;
                    // Removing before adding keeps a single subscription to network changes,
                    // however many failures occur.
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

            // The refresh alarm is re-armed after success and failure alike, with a random delay
            // drawn by ToolboxUtility between 8 and 12.
            AlarmManager.Instance.Remove(kTimerName);
            int randval = ToolboxUtility.RandomNumberInRange(8, 12);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, randval, 0);

            lock (_lockObject)
            {
                // Clearing the pending request makes any late response to it fail the
                // IsResponseCurrent check.
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (success)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load);
            }
            // Finished carries the failing response, or null on success.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, fireStatusResponse));
        }

        #region Data accessors

        public IReadOnlyList<MyEbayItem> SoldList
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
        /// Membership is decided by the base IsInList against the last loaded list.
        /// </summary>
        public bool IsUserSellSold(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }

        #endregion
    }
}
