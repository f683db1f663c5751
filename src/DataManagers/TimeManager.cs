/*
 * Keeps an estimate of how far the device clock is from the server clock, and gives
 * server-corrected current times and time-left values. The constructor registers a named alarm
 * whose callback refetches the server time, then starts a first fetch. Each fetch records the
 * device send time and sends a GetEbayTime request on a background thread. The completion turns
 * the round trip and server time into a tick offset, and the public getters apply that offset to
 * the device clock under the same lock. On a failed reply it listens for network changes and
 * fetches again when connectivity returns. A static table maps whole-second UTC offsets to IANA
 * zone names.
 */
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace eBay.Common.eBay.DataManagers
{
    public class TimeManager
    {
        #region Constants

        /// <summary>
        /// Passed to AlarmManager.Add with the timer name; it sets how often the alarm callback
        /// refetches the server time.
        /// </summary>
        private const int kRefreshTimeSpan = 10;

        /// <summary>
        /// The same name is used for Add in the constructor and for Reset before each fetch, and
        /// both must refer to one alarm.
        /// </summary>
        private const string kTimerName = "TimeAlarm";

        #endregion

        #region Variables

        /// <summary>
        /// Device UTC time when the latest request was sent; the completion measures the round trip
        /// from it.
        /// </summary>
        protected DateTime _baseDeviceTime;
        /// <summary>
        /// Half of the measured round trip, used as the one-way delay of the server timestamp.
        /// </summary>
        protected long _networkLatencyTicks;
        /// <summary>
        /// Server time minus device time, in ticks; it stays zero until a successful reply, so the
        /// getters return plain device time until then.
        /// </summary>
        protected long _offsetInTicks;

        /// <summary>
        /// Guards the three time fields so a completion cannot change them while a getter is
        /// reading the offset.
        /// </summary>
        protected object _lockObject;

        #endregion
        #region Singleton Methods

        private static TimeManager _instance;
        public static TimeManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The first call builds the instance, which registers the alarm and starts the first
        /// fetch.
        /// </summary>
        public static TimeManager InstanceCreator()
        {
            if ( _instance == null )
            {
                _instance = new TimeManager();
            }

            return _instance;
        }

        #endregion

        #region Constructors

        protected TimeManager()
        {
            _lockObject = new object();

            // start setting up the fetch timer
            AlarmManager.Instance.Add( kTimerName, AlarmRangCallback, kRefreshTimeSpan, 0 );

            // attempt the first fetch
            FetchCurrentEbayTime();
        }

        #endregion

        /// <summary>
        /// Each time the alarm fires, the server time is refetched.
        /// </summary>
        public void AlarmRangCallback(AlarmManagerEventArgs eventArgs)
        {
            FetchCurrentEbayTime( );
        }

        #region Event handlers

        /// <summary>
        /// Subscribed only after a failed reply. Reconnecting starts a new fetch, which
        /// unsubscribes this handler again.
        /// </summary>
        private void NetworkMonitor_NetworkStateChanged(object sender, NetworkMonitorEventArgs inArgs)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "TimeManager NetworkMonitor_NetworkStateChanged called");

            if (inArgs.IsConnected)
            {
                FetchCurrentEbayTime( );
            }
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Unsubscribing here keeps at most one network subscription: each failed reply adds one,
        /// and each new fetch removes one first.
        /// </summary>
        protected void FetchCurrentEbayTime()
        {
            // reset the timer and turn off the network monitoring
            AlarmManager.Instance.Reset( kTimerName );
            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;

            // prepare the request
            GetEbayTimeRequest request = new GetEbayTimeRequest( );

            // remember the time of the request
            lock ( _lockObject )
            {
                // The send time is recorded just before sending, so the measured round trip
                // includes only the request itself.
                _baseDeviceTime = DateTime.UtcNow;
            }

            // send the request
            EbayConnector.SendRequestOnThread( request, FetchCurrentEbayTimeCompleted, this );
        }

        /// <summary>
        /// A null reply is ignored and does not trigger a retry on reconnect. A success without a
        /// time sets the offset back to zero, and only a failed reply starts network monitoring.
        /// </summary>
        protected void FetchCurrentEbayTimeCompleted( ApiResponse response)
        {
            if ( response == null )
                return;

            if ( response.Success( ) )
            {
                var timeResponse = response as GetEbayTimeResponse;

                if ( timeResponse.EbayTime != null && timeResponse.EbayTime.HasValue  )
                {
                    lock ( _lockObject )
                    {
                        // Example: the request goes out at device T0 and the reply arrives at
                        // T0+2s, so latency is 1s. If the server reports T0+61s, the offset is
                        // (T0+61s)+1s-(T0+2s) = 60s. The server time is assumed to be taken
                        // halfway through the round trip.
                        var duration = DateTime.UtcNow - _baseDeviceTime;
                        _networkLatencyTicks = duration.Ticks / 2;

                        long ourTimestampUsedAtServerInTicks = timeResponse.EbayTime.Value.Ticks;
                        long now = DateTime.UtcNow.Ticks;
                        _offsetInTicks = ourTimestampUsedAtServerInTicks + _networkLatencyTicks - now;
                    }
                }
                else
                {
                    lock ( _lockObject )
                    {
                        _networkLatencyTicks = 0;
                        _offsetInTicks = 0;
                    }
                }
            }
            else
            {
                // check network availability
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds the offset to device local time and keeps its Local kind; with a 60s offset, a
        /// device reading of 12:00:00 returns 12:01:00.
        /// </summary>
        public DateTime GetEbayLocalTimeNow( )
        {
            DateTime toReturn;

            lock ( _lockObject )
            {
                var toCorrected = DateTime.Now;
                toReturn = new DateTime( toCorrected.Ticks + _offsetInTicks, DateTime.Now.Kind );
            }

            return toReturn;
        }

        public DateTime GetEbayLocalTimeUtcNow( )
        {
            DateTime toReturn;

            lock ( _lockObject )
            {
                var toCorrected = DateTime.UtcNow;
                toReturn = new DateTime( toCorrected.Ticks + _offsetInTicks, DateTime.UtcNow.Kind );
            }

            return toReturn;
        }

        /// <summary>
        /// Local timestamps are compared with corrected local time; Utc and Unspecified timestamps
        /// both go to the UTC branch. A positive result is time still remaining.
        /// </summary>
        public TimeSpan GetEbayTimeLeftFromEbayTimestamp( DateTime inEbayTimeStamp )
        {
            if ( inEbayTimeStamp.Kind == DateTimeKind.Local )
            {
                return inEbayTimeStamp - GetEbayLocalTimeNow( );
            }
            else
            {
                return inEbayTimeStamp - GetEbayLocalTimeUtcNow( );
            }
        }

        /// <summary>
        /// A timestamp exactly equal to corrected now gives zero ticks, which does not count as
        /// past.
        /// </summary>
        public bool IsEbayTimeInThePast( DateTime inEbayTimeStamp )
        {
            var timeLeft = GetEbayTimeLeftFromEbayTimestamp( inEbayTimeStamp );
            return ( timeLeft.Ticks < 0 );
        }

        #endregion
        #region TimeZones

        protected static List<Tuple<long, string>> TimeZoneList;

        /// <summary>
        /// The first block covers whole-hour offsets and the rest covers fractional ones. The
        /// Etc/GMT names follow the IANA convention of inverted signs, so "Etc/GMT+5" is UTC-5 and
        /// pairs with -18000 seconds.
        /// </summary>
        static TimeManager( )
        {
            var list = new List<Tuple<long, string>>( );

            list.Add( new Tuple<long, string>( -43200, "Etc/GMT+12" ) );
            list.Add( new Tuple<long, string>( -39600, "Etc/GMT+11" ) );
            list.Add( new Tuple<long, string>( -36000, "Etc/GMT+10" ) );
            list.Add( new Tuple<long, string>( -32400, "Etc/GMT+9" ) );
            list.Add( new Tuple<long, string>( -28800, "Etc/GMT+8" ) );
            list.Add( new Tuple<long, string>( -25200, "Etc/GMT+7" ) );
            list.Add( new Tuple<long, string>( -21600, "Etc/GMT+6" ) );
            list.Add( new Tuple<long, string>( -18000, "Etc/GMT+5" ) );
            list.Add( new Tuple<long, string>( -14400, "Etc/GMT+4" ) );
            list.Add( new Tuple<long, string>( -10800, "Etc/GMT+3" ) );
            list.Add( new Tuple<long, string>( -7200, "Etc/GMT+2" ) );
            list.Add( new Tuple<long, string>( -3600, "Etc/GMT+1" ) );
            list.Add( new Tuple<long, string>( 0, "Etc/GMT+0" ) );
            list.Add( new Tuple<long, string>( 3600, "Etc/GMT-1" ) );
            list.Add( new Tuple<long, string>( 7200, "Etc/GMT-2" ) );
            list.Add( new Tuple<long, string>( 10800, "Etc/GMT-3" ) );
            list.Add( new Tuple<long, string>( 14400, "Etc/GMT-4" ) );
            list.Add( new Tuple<long, string>( 18000, "Etc/GMT-5" ) );
            list.Add( new Tuple<long, string>( 21600, "Etc/GMT-6" ) );
            list.Add( new Tuple<long, string>( 25200, "Etc/GMT-7" ) );
            list.Add( new Tuple<long, string>( 28800, "Etc/GMT-8" ) );
            list.Add( new Tuple<long, string>( 32400, "Etc/GMT-9" ) );
            list.Add( new Tuple<long, string>( 36000, "Etc/GMT-10" ) );
            list.Add( new Tuple<long, string>( 39600, "Etc/GMT-11" ) );
            list.Add( new Tuple<long, string>( 43200, "Etc/GMT-12" ) );
            list.Add( new Tuple<long, string>( 46800, "Etc/GMT-13" ) );
            list.Add( new Tuple<long, string>( 50400, "Etc/GMT-14" ) );

            list.Add( new Tuple<long, string>( -34200, "Pacific/Marquesas" ) );
            list.Add( new Tuple<long, string>( -16200, "America/Caracas" ) );
            list.Add( new Tuple<long, string>( -12600, "America/St_Johns" ) );

            list.Add( new Tuple<long, string>( 11224, "Asia/Riyadh87" ) );
            list.Add( new Tuple<long, string>( 12600, "Asia/Tehran" ) );
            list.Add( new Tuple<long, string>( 16200, "Asia/Kabul" ) );
            list.Add( new Tuple<long, string>( 19800, "Asia/Calcutta" ) );
            list.Add( new Tuple<long, string>( 20700, "Asia/Kathmandu" ) );
            list.Add( new Tuple<long, string>( 23400, "Asia/Rangoon" ) );
            list.Add( new Tuple<long, string>( 31500, "Australia/Eucla" ) );
            list.Add( new Tuple<long, string>( 34200, "ACT" ) );
            list.Add( new Tuple<long, string>( 37800, "Australia/LHI" ) );
            list.Add( new Tuple<long, string>( 41400, "Pacific/Norfolk" ) );
            list.Add( new Tuple<long, string>( 45900, "NZ-CHAT" ) );

            TimeZoneList = list;
        }

        /// <summary>
        /// Truncates the span to whole seconds and returns the first table entry with exactly that
        /// value. For example, +5:30 gives 19800 and "Asia/Calcutta", and -3:30 gives -12600 and
        /// "America/St_Johns". An offset not in the table returns null.
        /// </summary>
        public static string MapUTCOffsetToIANATimezoneName(TimeSpan inTimeSpan)
        {
            var secondsForLookup = (long)(inTimeSpan.TotalMilliseconds/1000);

            foreach(var currentTZ in TimeZoneList)
            {
                if ( currentTZ.Item1 == secondsForLookup )
                {
                    return currentTZ.Item2;
                }
            }

            return null;
        }

        #endregion
    }
}
