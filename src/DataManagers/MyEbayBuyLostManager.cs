/*
 * Keeps the signed-in user's lost-items list for the My eBay buying view, loading it from the
 * server in up to two pages. A fetch starts at page 1 and sends a request on a worker thread. Its
 * completion handler either chains to the next page or merges the pages, publishes the list and
 * schedules the next refresh alarm. _pendingMyEbayRequest and _pendingCollection carry state from
 * a request to its completion and are cleared when a fetch ends. Removal drops items locally
 * first, then asks the server, and reloads the whole list if that call fails.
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
    public class MyEbayBuyLostManager : MyEbayBaseManager
    {
        #region Singleton
        /* a mobile application will create an instance by calling InstanceCreator() */
        private static MyEbayBuyLostManager _instance;
        /// <summary>
        /// Returns null until InstanceCreator has run once; nothing is created here.
        /// </summary>
        public static MyEbayBuyLostManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the instance on the first call and wires its event handlers only then, so later
        /// calls return the same object without adding handlers again.
        /// </summary>
        public static MyEbayBuyLostManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new MyEbayBuyLostManager();
                _instance.SetupEventHandlers();
            }
            return _instance;
        }

        private MyEbayBuyLostManager()
            : base(kTimerName)
        {
        }
        #endregion Singleton

        #region Public accessors

        public IReadOnlyList<MyEbayItem> LostList
        {
            get
            {
                IReadOnlyList<MyEbayItem> list;

                // The lock covers only the read of the reference; callers get the list object
                // itself, not a copy.
                lock (_lockObject)
                {
                    list = _mainList;
                }
                return list;
            }
        }

        public bool IsUserBuyLost(MyEbayItem inItem)
        {
            return IsInList(inItem);
        }

        /// <summary>
        /// Null or empty lists are ignored, so no server request goes out for them.
        /// </summary>
        public void RemoveFromBuyLostList(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            if (items != null && items.Count > 0)
                RemoveBuyLostItems(items, removeDelegate);
        }

        /// <summary>
        /// Wraps one item in a list so both overloads share one removal path; a null item does
        /// nothing.
        /// </summary>
        public void RemoveFromBuyLostList(MyEbayItem item, MyEbayActionCallback removeDelegate)
        {
            if (item != null)
            {
                List<MyEbayItem> itemList = new List<MyEbayItem>();
                itemList.Add(item);
                RemoveFromBuyLostList(itemList, removeDelegate);
            }
        }
        #endregion Public accessors

        protected override void FetchMainList()
        {
            FetchBuyLostList();
        }

        #region Private properties
        const string kTimerName = "BuyLostRefreshAlarm";
        const int kMaxPages = 2;
        #endregion Private properties

        #region Request sending
        /// <summary>
        /// Only page 1 calls Reset and fires Loading, so a continuation page neither resets the
        /// fetch in progress nor reports Loading twice. An inactive manager returns before any
        /// request is built.
        /// </summary>
        protected void FetchBuyLostList(int pageNumber = 1)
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
            // Stored so the completion handler can tell this request's response from an older one.
            _pendingMyEbayRequest = GetMyEbayBuyingRequest.CreateForLostList(pageNumber);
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
            // Responses that don't match the pending request are dropped with no list update,
            // alarm or status event.
            if (!ApiResponse.IsResponseCurrent(response, _pendingMyEbayRequest))
            {
                return;
            }

            var listChanged = false;
            ApiResponse errorResponse = null;

            try {
                if (response.Success())
                {
                    // The cast is inside the try, so a response of another type lands in the catch
                    // and is reported as an error.
                    var lostResponse = (GetMyEbayBuyingResponse)response;
                    PagedCollection<MyEbayItem> listCollection = lostResponse.LostPagedCollection;

                    // With kMaxPages at 2: page 1 reports more items and next page 2, and 2 <= 2,
                    // so its items are held and page 2 is requested; page 2 reports next page 3,
                    // and 3 > 2, so the chain stops and page 2 is merged with page 1.
                    if (listCollection != null && listCollection.HasMoreItems && listCollection.NextPageNumber <= kMaxPages)
                    {
                        // Assigned, not appended, so only the page just before the final one
                        // reaches MergeLists.
                        _pendingCollection = listCollection.Items;
                        FetchBuyLostList(listCollection.NextPageNumber);
                        // Returning here skips the alarm, the cleanup and the Finished event, so
                        // these happen once per full fetch, not once per page.
                        return;
                    }

                    // Reached also when listCollection is null; then only the earlier pages are kept.
                    UpdateLists(MergeLists(listCollection != null ? listCollection.Items : null, _pendingCollection));
                    listChanged = true;
                }
                else
                {
                    errorResponse = response;
                    // Removing before adding keeps a single subscription however many fetches fail
                    // in a row.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            } catch (Exception) {
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                errorResponse = response;
            }

            // Removing the named alarm first leaves one pending refresh; it is rescheduled after
            // success and failure alike, with a random delay from 8 to 12.
            AlarmManager.Instance.Remove(kTimerName);
            AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, ToolboxUtility.RandomNumberInRange(8, 12));

            // Clears the chain state so the next fetch starts with no held page and no request to
            // match.
            lock (_lockObject)
            {
                _pendingCollection = null;
                _pendingMyEbayRequest = null;
            }

            if (listChanged)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Load); // let the world know we've got new stuff
            }
            // Fires for every completed fetch; errorResponse stays null on success.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorResponse));
        }
        #endregion Response handling

        #region Remove Items Management
        protected void RemoveBuyLostItems(List<MyEbayItem> items, MyEbayActionCallback removeDelegate)
        {
            // The local list changes before the server answers, so the items disappear at once.
            RemoveFromList(items);
            var removeFromDidntWinListRequest = new RemoveFromDidntWinListRequest();
            var itemListToRemove = new List<string>();
            foreach (var item in items)
            {
                itemListToRemove.Add(item.Id);
            }
            removeFromDidntWinListRequest.IdsToRemoveList = itemListToRemove;
            // The callback travels on the request and is read back from response.Request in the
            // completion handler.
            removeFromDidntWinListRequest.SenderObject = removeDelegate;

            EbayConnector.SendRequestOnThread(removeFromDidntWinListRequest, EbayConnector_RemoveFromBuyLostListRequest_Completed, this);
        }

        protected void EbayConnector_RemoveFromBuyLostListRequest_Completed(ApiResponse response)
        {
            if (response == null)
            {
                return;
            }
            // The callback runs whether the server call succeeded or not, and gets the response
            // unchanged.
            var removeFromDidntWinListRequest = response.Request as RemoveFromDidntWinListRequest;
            if (removeFromDidntWinListRequest != null)
            {
                if (removeFromDidntWinListRequest.SenderObject != null)
                {
                    var myEbayActionCallback = removeFromDidntWinListRequest.SenderObject as MyEbayActionCallback;
                    if (myEbayActionCallback != null)
                    {
                        myEbayActionCallback(response);
                    }
                }
            }
            // On failure the list is reloaded from page 1, so items removed locally but kept on
            // the server come back.
            if (!(response.Success()))
                FetchBuyLostList();
        }
        #endregion
    }
}
