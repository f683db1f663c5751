/*
 * Keeps one cached deals feed, loads it through a background request and hands it out by section
 * id. A site change clears the cache; a DCS change clears it and then fetches again.
 * FetchDealsFeed always calls Reset first, which removes the refresh alarm, unhooks the network
 * listener and cancels any pending request, so only one request is tracked in _dealFeedRequest.
 * The completion handler stores the sections and schedules a refresh alarm of 480. On failure it
 * schedules an alarm of 5 and a network listener that refetches on reconnect. Listeners follow
 * progress through ListChanged and StatusChanged.
 */
using System;
using System.Collections.Generic;

using eBay.Common.eBay.API.Services.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    public class DealsManager
    {
        /// <summary>
        /// Set only by InstanceCreator, so Instance returns null until that has been called once.
        /// </summary>
        private static DealsManager _instance;

        /// <summary>
        /// Delay passed to AlarmManager.Add after a successful load; failed loads pass 5 instead.
        /// </summary>
        private const int kRefreshTimeSpan = 480;

        /// <summary>
        /// One shared alarm name, so every Remove and Add acts on the same refresh timer.
        /// </summary>
        private const String kTimerName = "DealsRefreshAlarm";

        /// <summary>
        /// Null means no feed is held, both before the first load and after ClearAndReset.
        /// </summary>
        private List<DealSection> _dealSections;
        private DateTime? _lastUpdateTime;
        /// <summary>
        /// Non-null only while a request is in flight; the completion handler nulls it in its
        /// finally block.
        /// </summary>
        private DealFeedRequest _dealFeedRequest;
        /// <summary>
        /// Guards the cached sections, the update time and the tracked request across the request
        /// thread and callers.
        /// </summary>
        private object lockObject;

        public bool IsManagerActive { get { return DcsManager.Instance.IsDealsEnabled; } }
        /// <summary>
        /// True from a successful load until ClearAndReset forgets the feed.
        /// </summary>
        public bool HasManagerBeenSuccessful { get { bool b = false; lock (lockObject) {b = (_lastUpdateTime != null); } return b; } }
        public bool IsListLoading { get { bool b = false; lock (lockObject) { b = (_dealFeedRequest != null); } return b; } }
        /// <summary>
        /// Reads through GetAllDeals so the check happens under the lock; an empty list counts as
        /// having no items.
        /// </summary>
        public bool HasItems { get { IReadOnlyList<DealSection> deals = GetAllDeals(); return (deals != null && deals.Count > 0); } }

        public event EventHandler<ListChangedEventArgs> ListChanged;
        protected void FireListChanged(ListChangedEventArgs.ReasonType reason)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "DealsManager.FireListChanged");
            if (ListChanged != null)
            {
                this.ListChanged(this, new ListChangedEventArgs(reason));
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "DealsManager.FireListChanged - none registered");
            }
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
        protected void FireStatusChanged(StatusEventArgs inArgs)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "DealsManager.StatusChanged");
            if (StatusChanged != null)
            {
                this.StatusChanged(this, inArgs);
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "DealsStatusChanged - none registered");
            }
        }

        public static DealsManager Instance { get { return _instance; } }
        /// <summary>
        /// Creates the singleton on the first call and returns that same object afterwards; its
        /// constructor subscribes to site and DCS events.
        /// </summary>
        public static DealsManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new DealsManager();
            }

            return _instance;
        }

        private DealsManager()
        {
            // The lock object must exist before any property that locks on it is read.
            this.lockObject = new object();

            // Listen for site changes
            EbayEvents.SiteChanged += EbayEvents_SiteChanged;
            EbayEvents.DcsChanged += EbayEvents_DcsChanged;
        }

        #region Site DCS Watching
        private void EbayEvents_SiteChanged(object sender, EventArgs e)
        {
            ClearAndReset();
        }

        private void EbayEvents_DcsChanged(object sender, EventArgs e)
        {
            // Reuses the site-change path to drop the cache before refetching; the sender and args
            // are ignored there.
            EbayEvents_SiteChanged(this, null);

            FetchDealsFeed();
        }
        #endregion

        #region NetworkMonitor
        private void NetworkMonitor_NetworkStateChanged(object sender, NetworkMonitorEventArgs inArgs)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "DealsManager NetworkMonitor_NetworkStateChanged called");

            // Only reconnection triggers a fetch. This handler is attached after a failed load and
            // detached by Reset.
            if (inArgs.IsConnected)
            {
                FetchDealsFeed();
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Always cancels pending work; when a feed is cached it also forgets it and the last
        /// success time and raises a Clear list change so listeners drop their views.
        /// </summary>
        protected void ClearAndReset()
        {
            // Reset runs even with nothing cached, so a pending request and alarm are still
            // dropped.
            Reset();
            if (this._dealSections != null)
            {
                _dealSections.Clear();
                _dealSections = null;
                _lastUpdateTime = null;

                FireListChanged(ListChangedEventArgs.ReasonType.Clear);
            }
        }

        protected void Reset()
        {
            AlarmManager.Instance.Remove(kTimerName);

            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;

            bool wasLoading = false;
            lock (lockObject)
            {
                // IsListLoading takes lockObject again; C# monitor locks are reentrant, so this
                // nested lock does not block.
                wasLoading = IsListLoading;
                _dealFeedRequest = (DealFeedRequest)ApiRequest.CancelRequest(_dealFeedRequest);
            }

            if (wasLoading)
            {
                // Sends Finished only when a request was pending, so listeners that saw Loading
                // get a matching end.
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, null));
            }
        }

        protected void FetchDealsFeed()
        {
            // Clears any earlier request, alarm and network hook before starting; when deals are
            // disabled, nothing is left pending.
            Reset();

            if (IsManagerActive == false)
            {
                return;
            }

            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading, null));

            _dealFeedRequest = new DealFeedRequest();
            // The completion handler compares each response against this request, so a superseded
            // request's response is ignored.
            EbayConnector.SendRequestOnThread(_dealFeedRequest, EbayConnector_DealFeedRequest_Completed, this);

        }

        protected void EbayConnector_DealFeedRequest_Completed(ApiResponse response)
        {
            // Was this a old call that shouldn't be processed because a higher priority has replaced it
            if (ApiResponse.IsResponseCurrent(response, _dealFeedRequest) == false)
            {
                return;
            }

            // These two values decide which events the finally block raises; apiResponse stays
            // null on success and on an exception.
            bool wasItemListLoaded = false;
            ApiResponse apiResponse = null;
            try
            {
                if (ApiResponse.IsResponseSuccess(response))
                {
                    DealFeedResponse dealFeedResponse = response as DealFeedResponse;

                    lock (lockObject)
                    {
                        _dealSections = dealFeedResponse.DealSections;
                        _lastUpdateTime = DateTime.Now;
                    }

                    // Removing first ensures only one alarm with this name is scheduled.
                    AlarmManager.Instance.Remove(kTimerName);
                    AlarmManager.Instance.Add(kTimerName, this.AlarmRangCallback, kRefreshTimeSpan, 0);

                    wasItemListLoaded = true;
                }
                else
                {
                    apiResponse = response;

                    // A failure retries after 5 rather than 480, and the network listener below
                    // allows an earlier retry on reconnect.
                    AlarmManager.Instance.Add(kTimerName, this.AlarmRangCallback, 5, 0);

                    // Unsubscribing before subscribing keeps a single handler attached across
                    // repeated failures.
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            }
            catch
            {
                // An exception is handled like a failed response, but apiResponse stays null, so
                // the Finished status carries no response.
                AlarmManager.Instance.Add(kTimerName, this.AlarmRangCallback, 5, 0);

                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
            }
            finally
            {
                // Clearing the request ends IsListLoading, which lets the alarm callback and
                // Refresh start a new fetch.
                _dealFeedRequest = null;

                if (wasItemListLoaded)
                {
                    // Load is raised before Finished, so listeners get the new data before the
                    // loading state ends.
                    FireListChanged(ListChangedEventArgs.ReasonType.Load);
                }

                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, apiResponse));
            }
        }
        #endregion

        #region DressDeals API
        /// <summary>
        /// Callers hold lockObject. It returns null both when nothing is loaded and when no id
        /// matches, never an empty list. For ids "1", "3", "1" and input "1", it returns the first
        /// and third sections.
        /// </summary>
        protected List<DealSection> FindDealSection(String inSectionID)
        {
            if (_dealSections == null)
            {
                return null;
            }

            List<DealSection> retSections = new List<DealSection>();
            foreach (DealSection section in _dealSections)
            {
                if (inSectionID == section.SectionId)
                {
                    retSections.Add(section);
                }
            }

            if (retSections.Count > 0)
            {
                return retSections;
            }

            return null;
        }

        public IReadOnlyList<DealItem> GetDailyDeals()
        {
            List<DealItem> retDealsItem = null;
            lock (lockObject)
            {
                List<DealSection> sections = FindDealSection("0");

                if (sections != null && sections.Count > 0)
                {
                    // Only the first section with id "0" is used, and it is returned directly as
                    // the item list.
                    retDealsItem = sections[0];
                }
            }

            return retDealsItem;
        }

        public IReadOnlyList<DealSection> GetWeeklyDeals()
        {
            List<DealSection> sections = null;
            lock (lockObject)
            {
                sections = FindDealSection("1");
            }

            return sections;
        }

        public IReadOnlyList<DealSection> GetMoreDeals()
        {
            List<DealSection> sections = null;
            lock (lockObject)
            {
                sections = FindDealSection("3");
            }

            return sections;
        }

        public IReadOnlyList<DealSection> GetAllDeals()
        {
            List<DealSection> sections = null;
            lock (lockObject)
            {
                // Hands out the cached list itself, so a caller holding it sees it emptied when
                // ClearAndReset calls Clear.
                sections = _dealSections;
            }

            return sections;
        }
        #endregion

        #region Other DealsManager Methods
        /// <summary>
        /// Skips while a request is in flight. Otherwise FetchDealsFeed's Reset removes this alarm
        /// before the handler schedules a new one.
        /// </summary>
        public void AlarmRangCallback(AlarmManagerEventArgs e)
        {
            if (this.IsListLoading)
            {
                return;
            }

            FetchDealsFeed();
        }

        /// <summary>
        /// Same guard as the alarm callback: a manual refresh during a load is ignored rather than
        /// restarting it.
        /// </summary>
        public void Refresh()
        {
            if (this.IsListLoading)
            {
                return;
            }

            FetchDealsFeed(); 
        }
        #endregion
    }

}
