/*
 * Keeps one shared AlarmManager with a list of named countdown entries, counts them down once a
 * minute on a DispatcherTimer, and runs the callbacks of due entries on a thread-pool task.
 * Callers obtain it through InstanceCreator, register entries with Add, and call Start before
 * anything counts down; Reset restarts an entry's countdown and Remove drops it. On each tick the
 * wall-clock gap since the previous tick is measured: a backward jump or a gap over 65 minutes
 * makes every entry due at once, otherwise each entry loses one minute. The entry list and its
 * entries are changed only under lock(this), and callbacks run outside that lock.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using eBay.Common.Shared.Logging;
using Windows.UI.Xaml;

namespace eBay.Common.eBay.DataManagers
{
    public class AlarmManager
    {
        #region Delegates
        /// <summary>
        /// Receives the identifier of the entry whose countdown reached zero.
        /// </summary>
        public delegate void AlarmRang(AlarmManagerEventArgs eventArgs);
        #endregion

        #region Members
        private DispatcherTimer _timer;
        private List<AlarmManagerEntry> _entries;
        /// <summary>
        /// UTC time of the previous tick, so each tick can tell a normal one-minute step from a
        /// clock jump.
        /// </summary>
        private DateTime _lastTimeTimerRan;

        private static AlarmManager _instance;
        public static AlarmManager Instance { get { return _instance; } }
        #endregion

        #region Creator
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards; Instance
        /// stays null until this has been called once.
        /// </summary>
        public static AlarmManager InstanceCreator()
        {
            if (_instance == null)
                _instance = new AlarmManager();
            return _instance;
        }

        private AlarmManager()
        {
            _entries = new List<AlarmManagerEntry>();

            _timer = new DispatcherTimer();
            // One tick takes exactly one minute off each entry's MinutesRemaining, so entry
            // minutes map to ticks.
            _timer.Interval = TimeSpan.FromMinutes(1d);
            _timer.Tick += Timer_Tick;

            // Seeds the reference time so the first tick measures its gap from construction.
            _lastTimeTimerRan = DateTime.UtcNow;
        }
        #endregion

        #region Timer
        protected void StartTimer()
        {
            if (_timer.IsEnabled == false)
                _timer.Start();
        }
        protected void StopTimer()
        {
            if (_timer.IsEnabled)
                _timer.Stop();
        }
        private void Timer_Tick(object sender, object e)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "Tick the alarm");

            // Example: if the previous tick ran 70 minutes ago, the delta minus 65 minutes is
            // positive, so every entry fires instead of counting down by one.
            TimeSpan MaxTimeTillFireAlarms = new TimeSpan(1, 5, 0);
            DateTime now = DateTime.UtcNow;
            TimeSpan delta = now - _lastTimeTimerRan;
            // Stored before branching so the next tick measures from this tick whichever case
            // runs.
            _lastTimeTimerRan = now;

            // First lets check for two specials cases:
            // case 1 The delta difference is negative and indicates 
            //          we have rolled over the 24:00:00 and clocked have
            //          changed to days end.
            //
            // case 2 The delta difference is so big, we think the phone has
            //          changed timezones.
            //
            if (delta.Ticks < 0)        // case 1
            {
                FireAllEntries();
            }
            else if (delta.Subtract(MaxTimeTillFireAlarms).Ticks > 0)    // case 2
            {
                FireAllEntries();
            }
            //
            // The standard lineair case.
            //
            else
            {
                CheckEntries();
            }
        } // Timer_Tick
        #endregion

        #region Entries
        /// <summary>
        /// Returns false when an entry with this identifier already exists; the existing entry
        /// keeps its callback and countdown.
        /// </summary>
        protected bool AddEntry(string identifier, AlarmRang callback, int minutes, int initialOffset = 0)
        {
            bool entryAdded = false;

            lock (this)
            {
                AlarmManagerEntry entry = FindEntry(identifier);
                if (entry == null)
                {
                    _entries.Add(new AlarmManagerEntry(identifier, callback, minutes, initialOffset));
                    entryAdded = true;
                }
            }
            return (entryAdded);
        } // AddEntry

        protected void RemoveEntry(string identifier)
        {
            AlarmManagerEntry entry;

            lock (this)
            {
                entry = FindEntry(identifier);
                if (entry != null)
                {
                    _entries.Remove(entry);
                }
            }
        } // RemoveEntry

        protected void UpdateEntry(string identifier)
        {
            AlarmManagerEntry entry;

            lock (this)
            {
                entry = FindEntry(identifier);
                if (entry != null)
                {
                    // Restarts the countdown from the full period; an initial offset given at Add
                    // is not applied again.
                    entry.MinutesRemaining = entry.MinutesSet;
                }
            }
        } // UpdateEntry
        #endregion

        #region Entry Helpers
        /// <summary>
        /// Returns the first entry whose identifier matches exactly, or null; callers hold the lock
        /// while iterating.
        /// </summary>
        protected AlarmManagerEntry FindEntry(string identfier)
        {
            AlarmManagerEntry entry = null;
            foreach (AlarmManagerEntry e in _entries)
            {
                if (string.Equals(identfier, e.Identfier))
                {
                    entry = e;
                    break;
                }
            }
            return (entry);
        } // FindEntry

        /// <summary>
        /// Example: an entry added with 3 minutes reaches 0 on the third tick and fires. Due
        /// entries are not reset here, so they keep decrementing and fire again on every later tick
        /// until Reset is called.
        /// </summary>
        protected void CheckEntries()
        {
            List<AlarmManagerEntry> executeEntries = null;
            lock (this)
            {
                foreach (AlarmManagerEntry e in _entries)
                {
                    e.MinutesRemaining--;
                    if (e.MinutesRemaining <= 0)
                    {
                        if (executeEntries == null)
                            executeEntries = new List<AlarmManagerEntry>();
                        executeEntries.Add(e);
                    }
                }
            }

            // Do we have something to run
            if (executeEntries != null)
                LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, string.Format("Going to fire {0} alarms", executeEntries.Count.ToString()));

            // Callbacks run on a thread-pool task so slow callbacks do not hold the lock or the
            // timer's UI thread; the collected list is separate, but its entries are the same
            // shared objects.
            if (executeEntries != null)
                Task.Run(() =>      // Note:  Could do with i.e. async Task, but the await in the ExecuteEntriesWorker will take the Task.Run over.
                    {
                        ExecuteEntriesWorker(executeEntries);
                    });
        } // CheckEntries

        protected void FireAllEntries()
        {
            lock (this)
            {
                foreach (AlarmManagerEntry e in _entries)
                {
                    // Zero becomes -1 after the decrement in CheckEntries, so every entry is
                    // collected as due.
                    e.MinutesRemaining = 0;
                }
            }
            CheckEntries();
        } // FireAllEntries
        #endregion

        #region Worker
        private void ExecuteEntriesWorker(List<AlarmManagerEntry> entriesToRun)
        {
            foreach (AlarmManagerEntry e in entriesToRun)
            {
                // Callbacks run one after another; an exception from one skips the remaining
                // entries in this batch.
                e.Callback(new AlarmManagerEventArgs(e.Identfier));
            }
        } // ExecuteEntriesWorker
        #endregion

        #region Interface
        /// <summary>
        /// Rejects an empty identifier, a null callback or a period under one minute. The offset is
        /// not checked, so minutes 10 with offset -5 makes the first alarm fire after 5 ticks.
        /// </summary>
        public bool Add(string identifier, AlarmRang callback, int minutes, int initialOffset = 0)
        {
            // Some checks:
            if (string.IsNullOrEmpty(identifier) || callback == null || minutes < 1)
                return (false);

            return (AddEntry(identifier, callback, minutes, initialOffset));
        } // Add

        public void Remove(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return;

            RemoveEntry(identifier);
        } // Remove

        public void Reset(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return;

            UpdateEntry(identifier);
        } // Reset
        #endregion

        #region Timer
        /// <summary>
        /// Starting twice is harmless because StartTimer only starts a stopped timer.
        /// </summary>
        public void Start()
        {
            StartTimer();
        }

        public void Stop()
        {
            StopTimer();
        }
        #endregion
    }

    /// <summary>
    /// The parameterless constructor leaves Identfier and Callback null.
    /// </summary>
    public class AlarmManagerEntry
    {
        #region Construction
        public AlarmManagerEntry()
        {
            MinutesSet = 0;
            MinutesRemaining = 0;
        }

        public AlarmManagerEntry(string identifier, AlarmManager.AlarmRang callback, int minutes, int initialOffset = 0)
        {
            Identfier = identifier;
            Callback = callback;
            MinutesSet = minutes;
            //
            // The intial offset is added to the remaining time. This allows us to shift the next fire in time
            //
            MinutesRemaining = minutes + initialOffset;
        }
        #endregion

        #region Public Propertys
        public string Identfier { get; set; }
        public AlarmManager.AlarmRang Callback { get; set; }
        /// <summary>
        /// The period that Reset copies back into MinutesRemaining.
        /// </summary>
        public long MinutesSet { get; set; }
        public long MinutesRemaining { get; set; }
        #endregion
    }

    /// <summary>
    /// Tells a shared callback which registered alarm fired.
    /// </summary>
    public class AlarmManagerEventArgs : EventArgs
    {
        #region Construction
        public AlarmManagerEventArgs()
        {
        }
        public AlarmManagerEventArgs(string identifier)
        {
            Identfier = identifier;
        }
        #endregion

        #region Properties
        public string Identfier { get; set; }
        #endregion
    }
}
