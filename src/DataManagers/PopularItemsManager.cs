/*
 * Maintains a list of popular items fetched in two chained calls: a popular-searches request
 * yields keywords, and those keywords feed a popular-items request whose result becomes the shared
 * list. The request fields double as the loading flag, and _lockObject guards them together with
 * the lists and the last-update time. A successful load stores the list, asks PictureUrlManager
 * for pictures, schedules the next refresh through AlarmManager and raises ListChanged. A failure
 * instead schedules a short retry alarm and listens for network reconnects. Site and DCS change
 * events, subscribed in the constructor, cancel work and drop the data, and a DCS change also
 * starts a new fetch.
 */
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace eBay.Common.eBay.DataManagers
{
    public class PopularItemsManager
    {
        /// <summary>
        /// Passed as the alarm delay after a successful load; failures pass 5 in the same position
        /// to get a much earlier retry.
        /// </summary>
        private const int kRefreshTimeSpan = 8 * 60; //number of minutes to wait before refreshing. (8 hours)
        private const string kTimerName = "PopularItemsRefreshAlarm";

        private List<string> _popularSearchesList;
        private List<MyEbayItem> _popularItemsList;

        private DateTime? _lastUpdateTime;
        private FindPopularSearchesRequest _findPopularSearchesRequest;
        private FindPopularItemsRequest _findPopularItemsRequest;

        private object _lockObject;

        /// <summary>
        /// Read on every call rather than stored, so a change to the DcsManager setting takes
        /// effect on the next fetch.
        /// </summary>
        public bool IsManagerActive
        {
            get
            {
                return DcsManager.Instance.IsPopularSearchesEnabled;
            }
        }

        /// <summary>
        /// True from the first successful items load until Clear resets the timestamp; a failed
        /// refresh leaves it true and keeps the previous list.
        /// </summary>
        public bool HasManagerBeenSuccessful
        {
            get
            {
                bool retVal = false;

                lock (_lockObject)
                {
                    retVal = _lastUpdateTime.HasValue;
                }

                return retVal;
            }
        }

        /// <summary>
        /// Loading is inferred from the two request fields, which each completion handler sets to
        /// null in its finally block.
        /// </summary>
        public bool IsListLoading
        {
            get
            {
                bool retVal = false;

                lock (_lockObject)
                {
                    retVal = ((_findPopularSearchesRequest != null) || (_findPopularItemsRequest != null));
                }

                return retVal;
            }
        }

        /// <summary>
        /// Reads the list without taking the lock.
        /// </summary>
        public bool HasItems
        {
            get
            {
                return ((_popularItemsList != null) && (_popularItemsList.Count > 0));
            }
        }
        #region List Change Event Details
        public event EventHandler<ListChangedEventArgs> ListChanged;
        /// <summary>
        /// Raised with Load after a successful fetch and with Clear when an existing items list is
        /// dropped.
        /// </summary>
        protected void FireListChanged(ListChangedEventArgs.ReasonType reason)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "PopularItemsManager.FireListChanged");

            if (ListChanged != null)
            {
                ListChanged(this, new ListChangedEventArgs(reason));
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "PopularItemsManager.FireListChanged - none registered");
            }
        }
        #endregion List Change Event Details

        #region Status Change Event Details
        public event EventHandler<StatusEventArgs> StatusChanged;
        protected void FireStatusChanged(StatusEventArgs inArgs)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "PopularItemsManager.StatusChanged");

            if (StatusChanged != null)
            {
                StatusChanged(this, inArgs);
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "PopularItemsManager.StatusChanged - none registered");
            }
        }
        #endregion Status Change Event Details

        #region Timer/Alarm Refresh
        /// <summary>
        /// The alarm is ignored while either request is outstanding, so a retry does not start a
        /// second fetch on top of one in progress.
        /// </summary>
        public void AlarmRangCallback(AlarmManagerEventArgs e)
        {
            if (IsListLoading == true)
            {
                return;
            }

            FetchPopularItems();
        }
        #endregion

        //private constructor plus static kind of forces it to be a singleton
        private static PopularItemsManager _instance;
        public static PopularItemsManager Instance
        {
            get { return _instance; }
        }

        public static PopularItemsManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new PopularItemsManager();
            }

            return _instance;
        }

        private PopularItemsManager()
        {
            _lockObject = new object();

            // These subscriptions are made once here and never removed, so the handlers run for
            // the life of the instance.
            EbayEvents.SiteChanged += new EventHandler<EventArgs>(EbayEvents_SiteChanged);
            EbayEvents.DcsChanged += new EventHandler<DataChangedEventArgs>(EbayEvents_DcsChanged);
        }

        private void EbayEvents_SiteChanged(object sender, EventArgs e)
        {
            Reset();
            Clear();
        }

        /// <summary>
        /// Unlike a site change, a DCS change starts a new fetch at once; FetchPopularItems still
        /// does nothing if the feature is now disabled.
        /// </summary>
        private void EbayEvents_DcsChanged(object sender, DataChangedEventArgs e)
        {
            Reset();
            Clear();
            FetchPopularItems();
        }

        #region Network State Changes
        /// <summary>
        /// This handler is subscribed only after a failure, so a reconnect retries the fetch; Reset
        /// removes the subscription again.
        /// </summary>
        private void NetworkMonitor_NetworkStateChanged(object sender, NetworkMonitorEventArgs inArgs)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "PopularItemsManager NetworkMonitor_NetworkStateChanged called");

            if (inArgs.IsConnected == true)
            {
                FetchPopularItems();
            }
        }
        #endregion Network State Changes

        /// <summary>
        /// The timestamp is cleared and ListChanged raised only when an items list existed, so a
        /// second Clear in a row raises nothing. Callers holding the list from GetAllPopularItems
        /// see it emptied, because that same instance is cleared before the field is dropped.
        /// </summary>
        protected void Clear()
        {
            if (_popularSearchesList != null)
            {
                _popularSearchesList.Clear();
                _popularSearchesList = null;
            }
            if (_popularItemsList != null)
            {
                _popularItemsList.Clear();
                _popularItemsList = null;
                _lastUpdateTime = null;
                FireListChanged(ListChangedEventArgs.ReasonType.Clear);
            }
        }

        protected void Reset()
        {
            // Both retry triggers, the alarm and the network subscription, are removed before the
            // requests are cancelled, so neither can restart the fetch during the reset.
            AlarmManager.Instance.Remove(kTimerName);

            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;

            bool isLoading = false;

            lock (_lockObject)
            {
                // Monitor locks are reentrant, so the lock taken inside IsListLoading on this same
                // thread does not block.
                isLoading = IsListLoading;
                // Each field takes whatever CancelRequest returns for the request it held.
                _findPopularSearchesRequest = (FindPopularSearchesRequest)ApiRequest.CancelRequest(_findPopularSearchesRequest);
                _findPopularItemsRequest = (FindPopularItemsRequest)ApiRequest.CancelRequest(_findPopularItemsRequest);
            }

            //if we are loading and then canceled, let people know that we are done
            if (isLoading == true)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, null));
            }
        }

        protected void FetchPopularItems()
        {
            // When the feature is disabled, no request is made and no status event is raised.
            if (IsManagerActive == false)
            {
                return;
            }

            //create find popular searches call
            _findPopularSearchesRequest = new FindPopularSearchesRequest();

            // Loading is raised before the request is sent, so listeners always get it before any
            // Finished from the completion handlers.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading, null));

            //send request out on separate thread and call protected method
            EbayConnector.SendRequestOnThread(_findPopularSearchesRequest, new EbayConnector.RequestCompleted(EbayConnector_PopularSearchesRequest_Completed), this);
        }

        protected void EbayConnector_PopularSearchesRequest_Completed(ApiResponse response)
        {
            //if no response, just exit
            if (response == null)
            {
                return;
            }

            //make sure this is the most recent request that we make, otherwise ignore it
            if (ApiResponse.IsResponseCurrent(response, _findPopularSearchesRequest) == false)
            {
                // Stale responses return before the try, so their finally block never runs: they
                // neither clear the request field nor raise Finished.
                return;
            }

            ApiResponse errorRes = null;

            try
            {
                // On success, the items request field is set before the finally block clears the
                // searches field, so IsListLoading stays true across the handoff and no Finished
                // is raised until the second call completes.
                if (response.Success() == true)
                {
                    FindPopularSearchesResponse popularSearchesResponse = response as FindPopularSearchesResponse;

                    lock (_lockObject)
                    {
                        // A new list is built on each success, replacing the previous keywords
                        // rather than appending to them.
                        _popularSearchesList = new List<string>();

                        for (int i = 0; i < popularSearchesResponse.KeywordArray.Length; i++)
                        {
                            _popularSearchesList.Add(popularSearchesResponse.KeywordArray[i]);
                        }
                    }

                    //create find popular items call finally
                    _findPopularItemsRequest = new FindPopularItemsRequest(_popularSearchesList);

                    //send request out on separate thread and call protected method
                    EbayConnector.SendRequestOnThread(_findPopularItemsRequest, new EbayConnector.RequestCompleted(EbayConnector_PopularItemsRequest_Completed), this);
                }
                else
                {
                    errorRes = response;

                    // The retry uses a short alarm plus a network subscription; removing the
                    // handler before adding it keeps at most one subscription, since removing a
                    // handler that is not attached does nothing.
                    AlarmManager.Instance.Add(kTimerName, new AlarmManager.AlarmRang(AlarmRangCallback), 5, 0);
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                    FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorRes));
                }
            }
            catch
            {
                // Same retry as for a failed response, but errorRes may still be null here, in
                // which case listeners get Finished without a response to inspect.
                AlarmManager.Instance.Add(kTimerName, new AlarmManager.AlarmRang(AlarmRangCallback), 5, 0);
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorRes));
            }
            finally
            {
                // Runs on every path past the currency check and clears this stage's share of the
                // loading state.
                _findPopularSearchesRequest = null;
            }
        }

        protected void EbayConnector_PopularItemsRequest_Completed(ApiResponse response)
        {
            //if no response, just exit
            if (response == null)
            {
                return;
            }

            //make sure this is the most recent request that we make, otherwise ignore it
            if (ApiResponse.IsResponseCurrent(response, _findPopularItemsRequest) == false)
            {
                return;
            }

            ApiResponse errorRes = null;

            try
            {
                if (response.Success() == true)
                {
                    FindPopularItemsResponse popularItemsResponse = response as FindPopularItemsResponse;

                    lock (_lockObject)
                    {
                        // The list from the response is stored as it is, replacing the previous
                        // list rather than merging with it.
                        _popularItemsList = popularItemsResponse.ResultList;
                        _lastUpdateTime = DateTime.Now;
                    }

                    // Pictures are requested only if PictureUrlManager.InstanceCreator has already
                    // run; that manager then looks at just the first few items.
                    if (PictureUrlManager.Instance != null)
                    {
                        PictureUrlManager.Instance.GetItemPictureUrls(_popularItemsList);
                    }

                    // Removing first clears any pending retry alarm under the same name before the
                    // long refresh alarm is added.
                    AlarmManager.Instance.Remove(kTimerName);
                    AlarmManager.Instance.Add(kTimerName, new AlarmManager.AlarmRang(AlarmRangCallback), kRefreshTimeSpan, 0);
                    FireListChanged(ListChangedEventArgs.ReasonType.Load);
                }
                else
                {
                    // Unlike the searches stage, this branch raises no status itself; the finally
                    // block reports Finished with this response.
                    errorRes = response;

                    AlarmManager.Instance.Add(kTimerName, new AlarmManager.AlarmRang(AlarmRangCallback), 5, 0);
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;

                    //do not clear list, so last list could still be used
                }
            }
            catch
            {
                AlarmManager.Instance.Add(kTimerName, new AlarmManager.AlarmRang(AlarmRangCallback), 5, 0);
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
            }
            finally
            {
                _findPopularItemsRequest = null;
                // Finished is raised for every completion that passes the currency check: with
                // null on success, with the response on a failed response, and with whatever
                // errorRes held if an exception was caught.
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorRes));
            }
        }

        /// <summary>
        /// Returns the live list instance typed as read-only, or null before the first load and
        /// after Clear; only taking the reference happens under the lock, and later reads of the
        /// list do not.
        /// </summary>
        public IReadOnlyList<MyEbayItem> GetAllPopularItems()
        {
            List<MyEbayItem> retVal = null;

            lock (_lockObject)
            {
                retVal = _popularItemsList;
            }

            return retVal;
        }

        /// <summary>
        /// Calls made while a fetch is outstanding are dropped rather than queued.
        /// </summary>
        public void Refresh()
        {
            if (IsListLoading == true)
            {
                return;
            }

            FetchPopularItems();
        }

    }
}
