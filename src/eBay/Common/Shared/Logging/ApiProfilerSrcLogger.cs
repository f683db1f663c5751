/*
 * Provides a basic named source logger with a level threshold and message formatting, and a
 * profiler subclass that keeps counters per request type. The profiler's FormatMessage is called
 * per request/response pair. It keys stats by the request's full type name, adds the call, byte
 * counts and errors, and returns a one-line summary. StatsToString later reports every key and the
 * totals. Both methods share the dictionary and start time under one lock object, and the first
 * recorded call sets the start time.
 */
using eBay.Common.eBay.API.Services.Base;
using System;
using System.Collections.Generic;
using System.Text;
using Windows.Storage;

namespace eBay.Common.Shared.Logging
{
    /// <summary>
    /// Running totals for one request type; the profiler mutates them only while holding its lock.
    /// </summary>
    class ApiStats
    {
        internal long Count = 0;
        internal long ErrorCount = 0;
        internal long RequestBytes = 0;
        internal long ResponseBytes = 0;
    }

    /// <summary>
    ///  Base source logger with a name, source type and logging level.
    /// </summary>
    public class BaseSrcLogger : ISrcLogger
    {
        #region Properties

        // ISrcLogger implementation
        public string Name { get; set; }
        public LoggingSource LType { get; set; }
        public LoggingLevel Level { get; set; }

        #endregion  // Properties

        #region Public Methods

        public BaseSrcLogger()
        {
            this.Name = "Not Defined";
            this.LType = LoggingSource.Generic;
            // Level starts at None; whether that admits any message depends on where None falls in
            // the LoggingLevel ordering used by IsLevelLogged.
            this.Level = LoggingLevel.None;
        }

        public BaseSrcLogger(LoggingSource inType, string inName)
        {
            Name = inName;
            LType = inType;
            Level = LoggingLevel.None;
        }

        // ISrcLogger method
        public bool IsLevelLogged(LoggingLevel level)
        {
            // A level is logged when it does not exceed the configured Level in the enum's
            // ordering, so a higher Level admits more levels.
            if (Level < level)
                return false;
            else
                return true;
        }

        public override string ToString()
        {
            return Name;
        }

        public static string FormatException(System.Exception ex)
        {
            if (ex != null)
            {
                // Puts message and stack trace on one line; a null exception gives a fixed
                // placeholder instead of throwing.
                return String.Format("Exception thrown {0}. Trace: {1}", ex.Message, ex.StackTrace);
            }
            else
                return "no exception details";
        }

        public static string FormatMessage(LoggingLevel level, LoggingSource type, string message)
        {
            StringBuilder sb = new StringBuilder();
            // Local time with milliseconds and no date; enum values print by name, giving e.g.
            // "12:03:04.567 : (Error,Generic) : text" where the culture's time separator is ':'.
            sb.Append(DateTime.Now.ToString(@"HH:mm:ss.fff : "));
            sb.Append("(" + level + "," + type + ") : ");
            sb.Append(message);
            return sb.ToString();
        }

        #endregion  // Public Methods
    }

    /// <summary>
    ///  Simple API profiler to track usage stats
    ///  by request type and to aggregate counters in a Dictionary.
    /// </summary>
    public class ApiProfilerSrcLogger : BaseSrcLogger
    {
        /// <summary>
        /// {0} and {1} are the date and short time of the first recorded call, followed by days,
        /// hours, minutes and seconds since then.
        /// </summary>
        private const string FormatTitle = "API Profiler Stats started at: {0} {1}, elapsed time = {2}d {3}h {4}m {5}s";
        private const string FormatHeader = "Name, Count, ElapsedTime, Sent, Received, Errors";
        /// <summary>
        /// Count, bytes and errors are running totals for that request type, while the elapsed time
        /// is this call's alone.
        /// </summary>
        private const string FormatOutput = "{0}, #:{1}, {2}ms, s:{3}, r:{4}, e:{5}";

        // To store and track stats
        private Dictionary<string, ApiStats> _profilerStats = null;
        /// <summary>
        /// Set when the dictionary is first created by the first recorded request; before that it
        /// holds the default DateTime.
        /// </summary>
        private DateTime _startTime;

        // Used for profiler stats lock
        private object _lockObject = null;

        #region Public Methods

        public ApiProfilerSrcLogger()
        {
            // Each constructor creates the lock object, since both reporting methods lock on it.
            _lockObject = new object();
        }

        public ApiProfilerSrcLogger(LoggingSource inType, string inName) :
            base(inType, inName)
        {
            _lockObject = new object();
        }

        /// <summary>
        ///  Returns a formatted string containing
        ///  the stats from a request and response.
        /// </summary>
        /// <param name="inRequest">Request to track</param>
        /// <param name="inResponse">Corresponding response</param>
        public string FormatMessage(ApiRequest inRequest, ApiResponse inResponse)
        {
            // Track api performance stats, if found
            string resultMessage = null;
            string name;
            ApiStats stats;

            if (inRequest != null)
            {
                // Stats are grouped by runtime type, so all calls of one request class share one
                // entry whatever their content.
                name = inRequest.GetType().FullName;
                if (!String.IsNullOrEmpty(name))
                {
                    lock (_lockObject)
                    {
                        if (_profilerStats == null)
                        {
                            _profilerStats = new Dictionary<string, ApiStats>();
                            _startTime = DateTime.Now;
                        }

                        stats = null;
                        // Grab, or construct representative object
                        if (_profilerStats.ContainsKey(name))
                        {
                            stats = _profilerStats[name];
                        }
                        else
                        {
                            stats = new ApiStats();
                            _profilerStats.Add(name, stats);
                        }

                        // Update with new information
                        stats.Count++;
                        // E.g. three 200-byte requests of one type give s:600.
                        stats.RequestBytes += inRequest.ContentLength;
                        if (inResponse != null)
                        {
                            stats.ResponseBytes += inResponse.ContentLength;
                            // A call with no response still counts toward Count and sent bytes but
                            // not toward errors.
                            if (!inResponse.Success())
                            {
                                stats.ErrorCount++;
                            }
                        }

                        // ElapsedTime.Value throws if the response has no elapsed time.
                        // The whole time is given in milliseconds, so 2.5 s shows as 2500ms.
                        resultMessage = String.Format(FormatOutput,
                            name, stats.Count, inResponse != null ? (long)inResponse.ElapsedTime.Value.TotalMilliseconds : 0,
                            stats.RequestBytes, stats.ResponseBytes, stats.ErrorCount);
                    }
                }
            }

            return resultMessage;
        }

        /// <summary>
        ///  Returns the collected stats as a formatted string,
        ///  read under the stats lock.
        /// </summary>
        public string StatsToString()
        {
            StringBuilder results = new StringBuilder();
            if (results != null)
            {
                // The first call sets the start time inside the lock, so it is read there too.
                DateTime startTime;
                lock (_lockObject)
                {
                    startTime = _startTime;
                }
                TimeSpan span = DateTime.Now - startTime;
                results.AppendFormat(FormatTitle,
                    startTime.ToString("d"), startTime.ToString("t"),
                    span.Days, span.Hours, span.Minutes, span.Seconds);
                results.AppendLine();

                lock (_lockObject)
                {
                    if (_profilerStats != null)
                    {
                        Dictionary<string, ApiStats>.KeyCollection keys = _profilerStats.Keys;
                        ApiStats stats;
                        double countSend = 0;
                        double countRecv = 0;
                        double callCount = 0;
                        // Sums are kept as doubles so the per-call averages below keep their
                        // fraction until f0 rounds them, e.g. 1000 bytes over 3 calls shows 333.
                        foreach (string name in keys)
                        {
                            stats = _profilerStats[name];
                            results.AppendLine(
                                String.Format("{0}, #:{1}, s:{2}, r:{3}, e:{4}",
                                name, stats.Count, stats.RequestBytes,
                                stats.ResponseBytes, stats.ErrorCount)
                                );
                            countSend += stats.RequestBytes;
                            countRecv += stats.ResponseBytes;
                            callCount += stats.Count;
                        }

                        // The dictionary exists only after a call has been counted into it, so
                        // callCount is at least 1 here.
                        results = results.AppendLine(
                            String.Format("Total calls: {0:f0} , Total sent: {1:f0} ({2:f0}/call), Total recv: {3:f0} ({4:f0}/call)",
                            callCount, countSend, countSend / callCount, countRecv, countRecv / callCount)
                            );
                    }
                }

                return results.ToString();
            }
            return null;
        }

        public void StatsToConsole()
        {
        }
        #endregion  // Public Methods
    }
}
