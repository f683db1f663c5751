/*
 * Keeps one list of MyEbayItem per manager and shares bookkeeping for the buy and sell managers.
 * Subclasses implement FetchMainList and must call SetupEventHandlers after construction: sign-in
 * then resets, clears and refetches, and sign-out resets and clears. The list, its timestamp and
 * the in-flight request are guarded by _lockObject. Alarms and network reconnection trigger
 * refreshes. Static members report combined state across the singleton buy and sell managers and
 * track feedback-left and paid-for keys shared by every manager.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    /// <summary>
    /// Base Manager for all MyeBay stuff
    /// </summary>
    public abstract class MyEbayBaseManager
    {
        #region Delegates

        public delegate void MyEbayActionCallback(ApiResponse response);

        #endregion

        #region Constants

        /// <summary>
        /// Name under which the refresh alarm is scheduled; Reset passes it to AlarmManager.Remove
        /// so a pending refresh is cancelled.
        /// </summary>
        protected string _alarmName;

        #endregion

        #region Properties

        /// <summary>
        /// Null until the first UpdateLists call and again after Clear; read and written under
        /// _lockObject in this class.
        /// </summary>
        protected List<MyEbayItem> _mainList;

        /// <summary>
        /// Set by UpdateLists and cleared only when Clear drops a non-null list;
        /// HasManagerBeenSuccessful reports whether it has a value.
        /// </summary>
        protected DateTime? _lastUpdateTime;

        /// <summary>
        /// Non-null while a fetch is outstanding, which is what IsListLoading reports. Reset stores
        /// the result of CancelRequest cast with "as", so any non-GetMyEbayRequest result leaves
        /// the field null.
        /// </summary>
        protected GetMyEbayRequest _pendingMyEbayRequest;

        /// <summary>
        /// Holds the items of an earlier page while the subclasses fetch the next one; they pass it
        /// to MergeLists and then set it to null.
        /// </summary>
        protected IEnumerable<MyEbayItem> _pendingCollection;

        /// <summary>
        /// Created in the constructor before any property can run, since every state property below
        /// locks on it.
        /// </summary>
        protected object _lockObject;

        /// <summary>
        /// Entries are "itemId:transactionId" keys from BuildItemTransactionString; created lazily
        /// by AddFeedbackLeftForItem and emptied by each subscribed manager on sign-in and
        /// sign-out.
        /// </summary>
        protected static List<string> _listOfFeedbackLeftItems; // Cross-platform key function & item ids. This is not per Manager; it is shared.

        /// <summary>
        /// Same key format and lifetime as the feedback list, filled by AddPaidForItem.
        /// </summary>
        protected static List<string> _listOfPaidForItems; // Cross-platform key function & item ids. This is not per Manager; it is shared.

        /// <summary>
        /// Follows the signed-in state alone, so every instance gives the same answer at the same
        /// moment; fetches return early when it is false.
        /// </summary>
        public bool IsManagerActive
        {
            get
            {
                return SignedInUserManager.Instance.IsSignedIn;
            }
        }

        /// <summary>
        /// True once UpdateLists has run and no Clear has dropped the list since.
        /// </summary>
        public bool HasManagerBeenSuccessful
        {
            get
            {
                bool result = false;
                lock (_lockObject)
                {
                    result = _lastUpdateTime.HasValue;
                }
                return result;
            }
        }

        /// <summary>
        /// The lock gives a read of the pending request that is consistent with writers that hold
        /// _lockObject.
        /// </summary>
        public virtual bool IsListLoading
        {
            get
            {
                bool result = false;
                lock (_lockObject)
                {
                    result = _pendingMyEbayRequest != null;
                }
                return result;
            }
        }

        /// <summary>
        /// False both when no list exists yet and when the loaded list is empty.
        /// </summary>
        public bool HasItems
        {
            get
            {
                lock (_lockObject)
                {
                    return _mainList != null && _mainList.Count > 0;
                }
            }
        }

        #endregion

        #region Events

        // Virtual list refreshed with totally different items - e.g. for login,logout
        event EventHandler<ListChangedEventArgs> _listChanged;
        /// <summary>
        /// Raised with a reason: Clear from Clear, ItemRemove from RemoveFromList, and Load from
        /// the subclasses after a completed fetch.
        /// </summary>
        public event EventHandler<ListChangedEventArgs> ListChanged
        {
            add
            {
                _listChanged += value;
            }
            remove
            {
                _listChanged -= value;
            }
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so a handler removed between
        /// the check and the call cannot cause a null invocation. Handlers run synchronously on the
        /// calling thread.
        /// </summary>
        protected void FireListChanged(ListChangedEventArgs.ReasonType reason)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, string.Format("{0}.FireListChanged", ToolboxUtility.StripNamespaceFromClassName(GetType().ToString())));
            var handler = _listChanged;
            if (handler != null)
            {
                handler(this, new ListChangedEventArgs(reason));
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, string.Format("{0}.FireListChanged - none registered", ToolboxUtility.StripNamespaceFromClassName(GetType().ToString())));
            }
        }

        // Changes of loading status
        event EventHandler<StatusEventArgs> _statusChanged;
        public event EventHandler<StatusEventArgs> StatusChanged
        {
            add
            {
                _statusChanged += value;
            }
            remove
            {
                _statusChanged -= value;
            }
        }

        /// <summary>
        /// Uses the same local-copy pattern as FireListChanged. Loading is sent when page 1 is
        /// requested, and Finished is sent by the fetch completion or by Reset.
        /// </summary>
        protected void FireStatusChanged(StatusEventArgs inArgs)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, string.Format("{0}.StatusChanged", ToolboxUtility.StripNamespaceFromClassName(GetType().ToString())));
            var handler = _statusChanged;
            if (handler != null)
            {
                handler(this, inArgs);
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, string.Format("{0}.StatusChanged - none registered", ToolboxUtility.StripNamespaceFromClassName(GetType().ToString())));
            }
        }

        #endregion

        #region Common Entry Points

        /// <summary>
        /// Returns early while a fetch is outstanding, because page-1 fetches begin with Reset,
        /// which would cancel the request still in flight.
        /// </summary>
        public void AlarmRangCallback(AlarmManagerEventArgs e)
        {
            // make sure there isn't an already in-flight update
            if (IsListLoading)
            {
                return;
            }

            // refresh the list
            LoggingManager.Instance.LogGeneric(LoggingLevel.Info, this, "Alarm fired, refresh list");
            FetchMainList();
        }

        #endregion

        #region Constructor, Destructor, & Initializer

        /// <summary>
        /// Does not subscribe to sign-in events; the singleton creators call SetupEventHandlers
        /// once right after construction.
        /// </summary>
        protected MyEbayBaseManager(string inAlarmName)
        {
            _alarmName = inAlarmName;
            _lockObject = new object();
        }

        /// <summary>
        /// Each call adds another subscription, so calling it twice would make every sign-in fetch
        /// twice.
        /// </summary>
        protected void SetupEventHandlers()
        {
            EbayEvents.SignedIn += EbayEvents_SignedIn;
            EbayEvents.SignedOut += EbayEvents_SignedOut;
        }

        /// <summary>
        /// Implementations start at page 1, which resets the manager and sends Loading before the
        /// request goes out.
        /// </summary>
        protected abstract void FetchMainList();

        /// <summary>
        /// Reset cancels any outstanding request and alarm, and Clear drops the previous user's
        /// list and fires Clear. The shared key lists are then emptied before the new user's list
        /// is fetched.
        /// </summary>
        private void EbayEvents_SignedIn(object sender, EventArgs e)
        {
            // in case the manager was created when the user was
            // signed out then reset
            Reset();

            // in case the manager was created whtn the user was signed out then clear
            Clear();

            // Clear the 'feedback left' history
            if (_listOfFeedbackLeftItems != null)
            {
                _listOfFeedbackLeftItems.Clear();
            }

            if (_listOfPaidForItems != null)
            {
                _listOfPaidForItems.Clear();
            }

            FetchMainList();
        }

        /// <summary>
        /// Same teardown as sign-in but with no fetch, so HasItems stays false and IsListLoading
        /// false until the next sign-in.
        /// </summary>
        private void EbayEvents_SignedOut(object sender, EventArgs e)
        {
            Reset();
            Clear();

            // Clear the 'feedback left' history
            if (_listOfFeedbackLeftItems != null)
            {
                _listOfFeedbackLeftItems.Clear();
            }

            if (_listOfPaidForItems != null)
            {
                _listOfPaidForItems.Clear();
            }
        }

        /// <summary>
        /// Subclasses subscribe this after a failed fetch, and Reset unsubscribes it. Disconnect
        /// notifications are ignored, and a reconnect refetches without checking IsListLoading.
        /// </summary>
        protected void NetworkMonitor_NetworkStateChanged(object sender,
                            NetworkMonitorEventArgs inArgs)
        {
            // refresh our data
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "NetworkMonitor_NetworkStateChanged called");
            if (inArgs.IsConnected)
            {
                FetchMainList();
            }
        }

        /// <summary>
        /// Sometimes we don't want to call reset manager to prevent firing events
        /// but we also want to clear list and reset manager
        /// </summary>
        protected void ClearAndReset()
        {
            // Reset runs first so the outstanding request is cancelled before the list is dropped.
            Reset();
            Clear();
        }

        /// <summary>
        /// The event is raised after the lock is released, so handlers run without holding
        /// _lockObject. It fires only when a list existed, so a second Clear in a row stays silent.
        /// </summary>
        protected virtual void Clear()
        {
            bool cleared = false;
            lock (_lockObject)
            {
                if (_mainList != null)
                {
                    _mainList.Clear();
                    _mainList = null;
                    _lastUpdateTime = null;
                    cleared = true;
                }
            }
            if (cleared)
            {
                FireListChanged(ListChangedEventArgs.ReasonType.Clear);
            }
        }

        /// <summary>
        /// Does not touch the list. Removing a handler that was never added is a no-op for events,
        /// so this is fine on a fresh manager.
        /// </summary>
        protected void Reset()
        {
            AlarmManager.Instance.Remove(_alarmName);

            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;

            // If we are currently loading then we need to finish that
            bool currentlyLoading = IsListLoading;
            _pendingMyEbayRequest = ApiRequest.CancelRequest(_pendingMyEbayRequest) as GetMyEbayRequest;
            if (currentlyLoading)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, null));
            }
        }

        /// <summary>
        /// Stores the caller's list object itself as the main list and timestamps it with local
        /// time. It raises no event; the subclasses fire Load after the alarm is rescheduled.
        /// </summary>
        protected virtual void UpdateLists(List<MyEbayItem> newList)
        {
            lock (_lockObject)
            {
                _mainList = newList;
                _lastUpdateTime = DateTime.Now;// Remember when the last update happened.
            }
        }

        #endregion

        #region Server Verbs

        /// <summary>
        /// Matches on Id, then on transaction, and returns the first match or -1 for a null list or
        /// item. Example: an item with transaction "7" matches an entry with Id equal and
        /// TransactionId "7". An item without a transaction matches only entries whose
        /// TransactionId is null, empty or "0". Callers here hold _lockObject.
        /// </summary>
        protected int IndexOfItem(List<MyEbayItem> list, MyEbayItem item)
        {
            if (list != null && item != null)
            {
                bool inTransaction = item.HasTransaction;
                for (int i = 0; i < list.Count; i++)
                {
                    var searchItem = list[i];
                    if (searchItem.Id == item.Id)
                    {
                        var searchItemTransactionId = searchItem.TransactionId;

                        if (inTransaction && item.Transaction.TransactionId == searchItemTransactionId)
                        {
                            return i;
                        }
                        else if (!inTransaction && (String.IsNullOrEmpty(searchItemTransactionId) || searchItemTransactionId == "0"))
                        {
                            return i;
                        }
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns null only when both inputs are null; otherwise list1's items come first, then
        /// list2's, and duplicates are kept. Example: list1 null and list2 [x] gives [x]. The
        /// subclasses pass the last page as list1, so its items precede the earlier page's.
        /// </summary>
        protected List<MyEbayItem> MergeLists(IEnumerable<MyEbayItem> list1, IEnumerable<MyEbayItem> list2)
        {
            List<MyEbayItem> result = null;

            if (list1 != null)
            {
                result = new List<MyEbayItem>();
                foreach (var l in list1)
                {
                    result.Add(l);
                }
            }

            if (list2 != null)
            {
                if (result == null)
                {
                    result = new List<MyEbayItem>();
                }

                foreach (var l in list2)
                {
                    result.Add(l);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes only the first matching entry and raises no event; with no list, IndexOfItem
        /// returns -1 and nothing happens.
        /// </summary>
        protected virtual void RemoveSingleItemFromList(MyEbayItem inItem)
        {
            if (inItem == null)
            {
                return;
            }

            lock (_lockObject)
            {
                int itemIndex = IndexOfItem(_mainList, inItem);
                if (itemIndex != -1)
                {
                    _mainList.RemoveAt(itemIndex);
                }
            }
        }

        /// <summary>
        /// Each removal takes the lock separately. One ItemRemove event is fired after the loop,
        /// even when nothing matched.
        /// </summary>
        protected virtual void RemoveFromList(List<MyEbayItem> items)
        {
            foreach (var item in items)
            {
                RemoveSingleItemFromList(item);
            }
            FireListChanged(ListChangedEventArgs.ReasonType.ItemRemove);
        }

        /// <summary>
        /// Ignored while a fetch is outstanding, for the same reason as AlarmRangCallback.
        /// </summary>
        public void Refresh()
        {
            if (IsListLoading)
            {
                return;
            }

            FetchMainList();
        }

        /// <summary>
        /// Returns the stored instance, which can be a different object from the argument because
        /// matching is by Id and transaction.
        /// </summary>
        public MyEbayItem FindInList(MyEbayItem item)
        {
            lock (_lockObject)
            {
                int i = IndexOfItem(_mainList, item);
                if (i != -1)
                {
                    return _mainList[i];
                }
            }

            return null;
        }

        public bool IsInList(MyEbayItem item)
        {
            bool b = false;
            lock (_lockObject)
            {
                b = IndexOfItem(_mainList, item) != -1;
            }

            return b;
        }

        #endregion

        #region Item Lookup
        /// <summary>
        /// Example: itemId "123" and transactionId "4" give "123:4", the exact string the Is...
        /// lookups compare against.
        /// </summary>
        protected static string BuildItemTransactionString(string itemId, string transactionId)
        {
            return String.Format("{0}:{1}", itemId, transactionId);
        }

        #endregion

        #region Buy Managers

        public static int MaxBuyListEntries
        {
            get
            {
                return 400;
            }
        }

        /// <summary>
        /// Reads only the bid manager, which must already exist through InstanceCreator; the answer
        /// is the shared signed-in state.
        /// </summary>
        public static bool IsAnyBuyManagerActive
        {
            get
            {
                return MyEbayBuyBidManager.Instance.IsManagerActive;
            }
        }

        /// <summary>
        /// Short-circuits on the first loading manager and returns false whenever signed out. All
        /// four buy singletons must have been created.
        /// </summary>
        public static bool IsAnyBuyListLoading
        {
            get
            {
                if (IsAnyBuyManagerActive)
                {
                    if (MyEbayBuyBidManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbayBuyBestOfferManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbayBuyLostManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbayBuyWonManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True if any buy manager has stored a list since its last Clear; false when signed out.
        /// </summary>
        public static bool HasAnyBuyManagerBeenSuccessful
        {
            get
            {
                if (IsAnyBuyManagerActive)
                {
                    if (MyEbayBuyBidManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbayBuyBestOfferManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbayBuyLostManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbayBuyWonManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True if any buy manager holds a non-empty list; false when signed out.
        /// </summary>
        public static bool HasAnyBuyItems
        {
            get
            {
                if (IsAnyBuyManagerActive)
                {
                    if (MyEbayBuyBidManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbayBuyBestOfferManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbayBuyLostManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbayBuyWonManager.Instance.HasItems)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Sell Managers

        public static int MaxSellListEntries
        {
            get
            {
                return 400;
            }
        }

        /// <summary>
        /// Reads only MyEbaySellActiveManager, which must already exist.
        /// </summary>
        public static bool IsAnySellManagerActive
        {
            get
            {
                return MyEbaySellActiveManager.Instance.IsManagerActive;
            }
        }

        /// <summary>
        /// Same short-circuit pattern as the buy side, over the four sell managers.
        /// </summary>
        public static bool IsAnySellListLoading
        {
            get
            {
                if (IsAnySellManagerActive)
                {
                    if (MyEbaySellActiveManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbaySellScheduledManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbaySellSoldManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                    if (MyEbaySellUnsoldManager.Instance.IsListLoading)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool HasAnySellManagerBeenSuccessful
        {
            get
            {
                if (IsAnySellManagerActive)
                {
                    if (MyEbaySellActiveManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbaySellScheduledManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbaySellSoldManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                    if (MyEbaySellUnsoldManager.Instance.HasManagerBeenSuccessful)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool HasAnySellItems
        {
            get
            {
                if (IsAnySellManagerActive)
                {
                    if (MyEbaySellActiveManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbaySellScheduledManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbaySellSoldManager.Instance.HasItems)
                    {
                        return true;
                    }
                    if (MyEbaySellUnsoldManager.Instance.HasItems)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        #endregion

        #region Feedback & Paid Tracking

        /// <summary>
        /// Null or empty ids are ignored. Keys are appended without a duplicate check, so repeated
        /// calls store repeated entries.
        /// </summary>
        public static void AddFeedbackLeftForItem(string itemId, string transactionId)
        {
            if (String.IsNullOrEmpty(itemId) || String.IsNullOrEmpty(transactionId))
            {
                return;
            }

            string key = BuildItemTransactionString(itemId, transactionId);
            if (_listOfFeedbackLeftItems == null)
            {
                _listOfFeedbackLeftItems = new List<string>();
            }
            _listOfFeedbackLeftItems.Add(key);
        }

        /// <summary>
        /// A linear Contains over the keys; false for null or empty ids or when nothing has been
        /// recorded.
        /// </summary>
        public static bool IsFeedbackLeft(string itemId, string transactionId)
        {
            if (String.IsNullOrEmpty(itemId) || String.IsNullOrEmpty(transactionId) || _listOfFeedbackLeftItems == null || _listOfFeedbackLeftItems.Count == 0)
            {
                return false;
            }

            string key = BuildItemTransactionString(itemId, transactionId);
            return _listOfFeedbackLeftItems.Contains(key);
        }

        /// <summary>
        /// Same rules as AddFeedbackLeftForItem, recorded in the paid-for list.
        /// </summary>
        public static void AddPaidForItem(string itemId, string transactionId)
        {
            if (String.IsNullOrEmpty(itemId) || String.IsNullOrEmpty(transactionId))
            {
                return;
            }

            string key = BuildItemTransactionString(itemId, transactionId);
            if (_listOfPaidForItems == null)
            {
                _listOfPaidForItems = new List<string>();
            }
            _listOfPaidForItems.Add(key);
        }

        /// <summary>
        /// Same lookup as IsFeedbackLeft against the paid-for list.
        /// </summary>
        public static bool IsPaidForItem(string itemId, string transactionId)
        {
            if (String.IsNullOrEmpty(itemId) || String.IsNullOrEmpty(transactionId) || _listOfPaidForItems == null || _listOfPaidForItems.Count == 0)
            {
                return false;
            }

            string key = BuildItemTransactionString(itemId, transactionId);
            return _listOfPaidForItems.Contains(key);
        }

        #endregion
    }
}
