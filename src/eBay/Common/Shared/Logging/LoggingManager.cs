/*
 * Central logging hub, reached as a singleton that InstanceCreator builds. Its private constructor
 * sets up six source loggers, each holding a level threshold, and two destinations, console and
 * file, then switches everything off. Each Log* call passes InitialCheck (logging enabled and a
 * non-empty message). It then passes its source's level check, plus a type-name filter for API
 * messages. The text is formatted by BaseSrcLogger.FormatMessage and handed to every destination,
 * and each destination writes only if it is enabled. Start, Suspend and Resume forward lifecycle
 * calls to all destinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.Shared.Logging
{
    public class LoggingManager 
    {
        /// <summary>
        /// Each source field is also in SrcLoggingList. The list drives the lookups by LType, while
        /// the fields serve the dedicated Log* methods and the casts to ApiSrcLogger and
        /// ApiProfilerSrcLogger.
        /// </summary>
        private ISrcLogger _genericLogger;
        private ISrcLogger _apiLogger;
        private ISrcLogger _apiProfilerLogger;
        private ISrcLogger _eventLogger;
        private ISrcLogger _trackingLogger;
        private ISrcLogger _startupLogger;

        private IDstLogger _consoleLogger;
        private IDstLogger _fileLogger;

        /// <summary>
        /// List of SourceLoggers
        /// </summary>
        public List<ISrcLogger> SrcLoggingList
        {
            get;
            protected set;
        }

        /// <summary>
        /// List of DestLoggers
        /// </summary>
        public List<IDstLogger> DstLoggingList
        {
            get;
            protected set;
        }

        /// <summary>
        /// Turn logging on and off
        /// </summary>
        public bool EnableLogging 
        { 
            get;           
            set;
        }

        /// <summary>
        /// Every entry whose LType matches is updated. A source with no entry is silently ignored.
        /// </summary>
        public void SetLoggingLevelForSrcLogger(LoggingSource inSource, LoggingLevel inLevel)
        {
            foreach (var item in SrcLoggingList)
            {
                if (item.LType == inSource)
                    item.Level = inLevel;
            }
        }

        /// <summary>
        /// Returns the level of the first matching entry, or LoggingLevel.None when no entry
        /// matches.
        /// </summary>
        public LoggingLevel GetLoggingLevelForSrcLogger(LoggingSource inSource)
        {
            foreach (var item in SrcLoggingList)
            {
                if (item.LType == inSource)
                    return item.Level;
            }

            return LoggingLevel.None;
        }

        /// <summary>
        /// Updates every matching destination. An unknown destination changes nothing.
        /// </summary>
        public void SetEnableForDstLogger(LoggingDestination inDestination, bool inEnabled)
        {
            foreach (var item in DstLoggingList)
            {
                if (item.DType == inDestination)
                    item.Enabled = inEnabled;
            }
        }

        /// <summary>
        /// Returns false when no destination of that type exists.
        /// </summary>
        public bool GetEnableForDstLogger(LoggingDestination inDestination)
        {
            foreach (var item in DstLoggingList)
            {
                if (item.DType == inDestination)
                    return item.Enabled;
            }

            return false;
        }

        /// <summary>
        /// Leaves the manager fully quiet. Logging is off, all sources are set to None except
        /// ApiProfiler at Info, and both destinations are disabled. Callers must enable logging,
        /// raise a level and enable a destination before any output appears.
        /// </summary>
        protected void InitialSetup()
        {
            EnableLogging = false;

            if (_genericLogger != null)
                _genericLogger.Level = LoggingLevel.None;

            if (_apiLogger != null)
            {
                _apiLogger.Level = LoggingLevel.None;
            }

            if (_apiProfilerLogger != null)
            {
                _apiProfilerLogger.Level = LoggingLevel.Info;
            }

            if (_eventLogger != null)
            {
                _eventLogger.Level = LoggingLevel.None;
            }

            if (_trackingLogger != null)
            {
                _trackingLogger.Level = LoggingLevel.None;
            }

            if (_startupLogger != null)
            {
                _startupLogger.Level = LoggingLevel.None;
            }

            if (_consoleLogger != null)
            {
                _consoleLogger.Enabled = false;
            }

            if (_fileLogger != null)
            {
                _fileLogger.Enabled = false;
            }

        }

        static LoggingManager _instance;        

        /// <summary>
        /// Returns null until InstanceCreator has run once. LogStartupIfInit relies on this.
        /// </summary>
        public static LoggingManager Instance
        {
            get
            {
                return _instance;
            }

        }

        /// <summary>
        /// Creates the instance on the first call and returns the same instance afterwards.
        /// </summary>
        public static LoggingManager InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new LoggingManager();
            }

            return _instance;
        }

        private LoggingManager()
        {
            this.SrcLoggingList = new List<ISrcLogger>();
            this.DstLoggingList = new List<IDstLogger>();

            //Set up initial Source Loggers
            _genericLogger = new BaseSrcLogger(LoggingSource.Generic, "Generic");
            _apiLogger = new ApiSrcLogger(LoggingSource.Api, "Api");
            _apiProfilerLogger = new ApiProfilerSrcLogger(LoggingSource.ApiProfiler, "ApiProfiler");            
            _eventLogger = new BaseSrcLogger(LoggingSource.Events, "Events");
            _trackingLogger = new BaseSrcLogger(LoggingSource.Tracking, "Tracking");
            _startupLogger = new BaseSrcLogger(LoggingSource.Startup, "Startup");

            // The order of addition decides which entry the first-match lookups return.
            this.SrcLoggingList.Add(_genericLogger);
            this.SrcLoggingList.Add(_apiLogger);
            this.SrcLoggingList.Add(_apiProfilerLogger);
            this.SrcLoggingList.Add(_eventLogger);
            this.SrcLoggingList.Add(_trackingLogger);
            this.SrcLoggingList.Add(_startupLogger);

            _consoleLogger = new ConsoleLogger();
            _fileLogger = new FileLogger();

            this.DstLoggingList.Add(_consoleLogger);
            this.DstLoggingList.Add(_fileLogger);

            // Runs last, because it needs the fields above to be assigned.
            this.InitialSetup();
        }

        /// <summary>
        /// BASE level layer Logging
        /// </summary>
        /// <param name="message"></param>
        public void LogGeneric(string message)
        {
            // Logs at LoggingLevel.All with no sender. Whether it is written depends on the
            // generic logger's IsLevelLogged for that level.
            if (InitialCheck(message))
                LogGeneric(LoggingLevel.All, null, message);
        }

        /// <summary>
        /// BASE level layer Logging
        /// </summary>
        /// <param name="message"></param>
        public void LogGeneric(LoggingLevel level, object sender, string message)
        {
            if (InitialCheck(message) && (_genericLogger != null) && (_genericLogger.IsLevelLogged(level) == true))
            {
                // The message is prefixed with the value ToolboxUtility.GetJustClassName returns
                // for the sender, then "-> ". With message "x", the text becomes "<that value>->
                // x".
                Log(level, LoggingSource.Generic, string.Format("{0}-> {1}", ToolboxUtility.GetJustClassName(sender), message));
            }
        }

        public void LogApi(LoggingLevel level, object inRequestOrResponse, string message)
        {
            // Unlike the other sources, API messages also pass IsClassLogged, so they are dropped
            // unless inRequestOrResponse is null or its type name contains an enabled service
            // name.
            if (InitialCheck(message) && (_apiLogger != null) && (IsClassLogged(LoggingSource.Api, inRequestOrResponse) == true) && (_apiLogger.IsLevelLogged(level) == true))
            {
                Log(level, LoggingSource.Api, message);
            }
        }

        public void LogApiProfiler(LoggingLevel level, ApiRequest request, ApiResponse response)
        {
            if ((_apiProfilerLogger != null) && (_apiProfilerLogger.IsLevelLogged(level) == true))
            {
                // The message is built before InitialCheck runs, so formatting happens even when
                // logging is disabled. Only an empty or null result, or disabled logging, stops
                // the write.
                var tempMessage = ((ApiProfilerSrcLogger)_apiProfilerLogger).FormatMessage(request, response);
                if (InitialCheck(tempMessage))
                    Log(level, LoggingSource.ApiProfiler, tempMessage);
            }
        }

        /// <summary>
        /// EVENT level layer Logging
        /// </summary>
        /// <param name="message"></param>
        public void LogEvent(LoggingLevel level, string message)
        {
            if (InitialCheck(message) && (_eventLogger != null) && (_eventLogger.IsLevelLogged(level) == true))
            {
                // Event text is prefixed, so message "Saved" is logged as "Firing event: Saved".
                Log(level, LoggingSource.Events, string.Format("Firing event: {0}", message));
            }
        }

        /// <summary>
        /// TRACKING level layer Logging
        /// </summary>
        /// <param name="message"></param>
        public void LogTracking(LoggingLevel level, string message)
        {
            if (InitialCheck(message) && (_trackingLogger != null) && (_trackingLogger.IsLevelLogged(level) == true))
            {
                Log(level, LoggingSource.Tracking, message);
            }
        }

        /// <summary>
        /// STARTUP level layer Logging
        /// </summary>
        /// <param name="message"></param>
        public void LogStartup(LoggingLevel level, string message)
        {
            if (InitialCheck(message) && (_startupLogger != null) && (_startupLogger.IsLevelLogged(level) == true))
            {
                Log(level, LoggingSource.Startup, message);
            }
        }

        /// <summary>
        /// Lets code that may run before the manager is created log startup messages. The call is a
        /// no-op while Instance is null.
        /// </summary>
        public static void LogStartupIfInit(LoggingLevel level, string message)
        {
            if (Instance != null)
                Instance.LogStartup(level, message);
        }

        /// <summary>
        /// Exceptions are logged as Error under the Generic source. Only EnableLogging is checked,
        /// not the generic level, so they are written even when that level is None. With
        /// inExtraMessage "Load", the text is "Load: " followed by the formatted exception.
        /// </summary>
        public void Log(Exception ex, string inExtraMessage = null)
        {
            if (this.EnableLogging)
            {
                if (inExtraMessage != null)
                    Log(LoggingLevel.Error, LoggingSource.Generic, string.Format("{0}: {1}", inExtraMessage, BaseSrcLogger.FormatException(ex)));
                else
                    Log(LoggingLevel.Error, LoggingSource.Generic, BaseSrcLogger.FormatException(ex));
            }
        }

        /// <summary>
        /// Goes straight to Log, with no EnableLogging or level check. Only each destination's
        /// Enabled flag decides whether the stats appear.
        /// </summary>
        public void LogApiProfilerSummary()
        {
            Log(LoggingLevel.All, LoggingSource.ApiProfiler, ((ApiProfilerSrcLogger)_apiProfilerLogger).StatsToString());
        }

        /// <summary>
        /// See if the source / level should be logged based on current settings
        /// </summary>
        /// <param name="source"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public bool IsLevelLogged(LoggingSource source, LoggingLevel level)
        {
            if(this.EnableLogging == false)
                return false;

            foreach (var item in this.SrcLoggingList)
            {
                if (item.LType == source)
                {
                    return item.IsLevelLogged(level);
                }
            }

            return false;
        }

        public bool IsClassLogged(LoggingSource source, object inRequestOrResponse)
        {
            if (this.EnableLogging == false)
                return false;

            // Only the Api source filters by type name, through ApiSrcLogger.IsClassLogged. Every
            // other source passes.
            if (source == LoggingSource.Api) 
            {
                return ((ApiSrcLogger)this._apiLogger).IsClassLogged(inRequestOrResponse);
            }
            else
            {
                return true; //we are not filtering by class name other than API
            }            
        }

        /// <summary>
        /// The final output that send the logging meassage to all dest logger classes
        /// </summary>
        /// <param name="message">message that full filled the request</param>
        protected void LogIt(string message)
        {
            // Each destination applies its own Enabled check inside Output.
            foreach (var item in this.DstLoggingList)
            {
                item.Output(message);
            }
        }

        #region Support Functions

        /// <summary>
        /// Shared first gate for the Log* methods. It rejects everything while logging is off, and
        /// it rejects null or empty messages.
        /// </summary>
        protected bool InitialCheck(string message)
        {
            if (this.EnableLogging == false)
                return false;

            if (string.IsNullOrEmpty(message))
                return false;

            return true;
        }

        /// <summary>
        /// Every path to the destinations goes through here, so all output carries BaseSrcLogger's
        /// formatting of level and source.
        /// </summary>
        protected void Log(LoggingLevel level, LoggingSource type, string message)
        {
            LogIt(BaseSrcLogger.FormatMessage(level, type, message));
        }

        #endregion Support Functions

        //Task manager for starting, suspending, and stopping logging
        public void Start()
        {
            // Must be called for destinations that need setup. FileLogger's OnStart launches its
            // background writing loop.
            foreach (var item in this.DstLoggingList)
            {
                item.Start();
            }
        }

        /// <summary>
        /// FileLogger stops its writing loop here, and Resume starts a new one.
        /// </summary>
        public void Suspend()
        {
            foreach (var item in this.DstLoggingList)
            {
                item.Suspend();
            }
        }

        public void Resume()
        {
            foreach (var item in this.DstLoggingList)
            {
                item.Resume();
            }
        }

        public string FileLoggerFileName
        {
            get
            {
                // The cast holds because the constructor assigns a FileLogger. The value is
                // FileLogger.FileName, the log file's path in the app's temporary folder.
                if (_fileLogger != null)
                    return ((FileLogger)_fileLogger).FileName;
                else 
                    return null;
            }
        }

        public List<NameValue<bool>> GetApiServicesList()
        {
            // Returns the thirteen service flags from the API logger, or null if there is no API
            // logger.
            if (_apiLogger != null)
                return ((ApiSrcLogger)_apiLogger).GetServicesList();
            else
                return null;
             
        }

        public void SetApiServicesList(List<NameValue<bool>> services)
        {
            // Forwards to ApiSrcLogger.SetServicesList, which also ignores a null list.
            if (_apiLogger != null)
                ((ApiSrcLogger)_apiLogger).SetServicesList(services);

        }

    }
}
