/*
 * Keeps the app's remote configuration, a map from configuration name to name/value lists fetched
 * with GetConfigurationRequest, caches it on disk and exposes it through typed getters.
 * InstanceCreator builds the single instance, restores the last saved set for the current site
 * from local storage, then starts a network fetch. A successful reply replaces _configurations,
 * stamps _lastUpdateTime, saves in the background and arms a 240-minute alarm. A failure or
 * exception arms a 5-minute alarm and listens for reconnection; either path may publish a
 * DcsChanged event. Values given to SetOverrides take precedence over fetched values in the
 * application-setting getters and TrackingLevel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using eBay.Common.eBay.API.Services.DeviceConfiguration;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Tracking;
using eBay.Common.eBay.API.Services.Base;

using Windows.Storage;
using Windows.Storage.Streams;
using System.Runtime.CompilerServices;

namespace eBay.Common.eBay.DataManagers
{
	public class DcsManager
	{
		#region Const

		/// <summary>
		/// Name of the file in the app's local folder that holds the last fetched configurations,
		/// in the layout written by Write and read back by Read.
		/// </summary>
		private const string kDcsDataFile = "ebaydcsdata.bin";

		/// <summary>
		/// Delay given to AlarmManager after a successful fetch; 240 minutes is four hours, against
		/// the 5 used for a retry after a failure.
		/// </summary>
		private const int kRefreshTimeSpan = 240;	// In minutes
		/// <summary>
		/// One alarm name serves both refresh and retry, so CallDcsGetConfiguration can remove
		/// whichever one is armed before it sends a request.
		/// </summary>
		private const string kTimerName = "DcsRefreshAlarm";

        #endregion

        #region Properties & Variables


        /* Properties */
        public static readonly string PropertyMec = "mec";
        public static readonly string PropertyDeals = "deals";
        public static readonly string PropertyPopularSearches = "popular";
        public static readonly string PropertySelling = "selling";
        /// <summary>
        /// Read as a string and mapped to TrackingLevelType by TrackingLevel, unlike the
        /// neighbouring keys, which are read as enabled flags.
        /// </summary>
        public static readonly string PropertyTracking = "mts";
        public static readonly string PropertyLargeImages = "largeimages";

        /* Configuration Names */
        static readonly string CfgAutofillVersion = "AutofillVersion";
        /// <summary>
        /// Configuration whose values GetApplicationSetting and GetApplicationSettingBool read.
        /// </summary>
        static readonly string CfgApplicationSettings = "ApplicationSettings";

		// Internal variables
		DateTime? _lastUpdateTime;
		/// <summary>
		/// Set once a DcsChanged event has been published for the current data set; Clear resets
		/// it, so a failure after a site change publishes again.
		/// </summary>
		bool _haveHandledFiringDcsChanged = false;

        protected string _currentSiteIdAsString;
		/// <summary>
		/// Fetched or restored configurations keyed by configuration name; null until Read or a
		/// successful reply fills it, and set back to null by Clear. Readers copy the reference to
		/// a local before use.
		/// </summary>
		protected Dictionary<string,NameValueList> _configurations;
		/// <summary>
		/// Values set through SetOverrides, checked before _configurations, with keys matching the
		/// Property constants.
		/// </summary>
		protected Dictionary<string, object> _configurationOverrides;
		/// <summary>
		/// Cache for AutofillVersion, dropped by Clear.
		/// </summary>
		protected string _currentAutofillVersion;

		/* Variables */
		GetConfigurationRequest _getConfigurationRequest;

		/// <summary>
		/// Only this exact, case-sensitive value counts as true in GetSettingBool.
		/// </summary>
		static readonly string ValueEnabled = "enabled";
		/// <summary>
		/// These are matched ignoring case by TrackingLevel.
		/// </summary>
		static readonly string ValueMtsNone = "none";
		static readonly string ValueMtsRequired = "required";
		static readonly string ValueMtsAll = "all";

        /* Property Values */
        public string AutofillVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_currentAutofillVersion))
                {
                    // A null or empty result is not cached, so the lookup repeats on each read
                    // until the configurations supply a value. The property name comes from the
                    // current site's settings.
                    _currentAutofillVersion = GetSetting(CfgAutofillVersion, EbaySettings.Instance.CurrentSite.DcsPropertyAutofillVersion);
                }
                return _currentAutofillVersion;
            }
        }

        /// <summary>
        /// Each feature flag defaults to false, so it stays off until an override or a fetched
        /// "enabled" value turns it on.
        /// </summary>
        public bool IsMecEnabled
        {
            get
            {
                return GetApplicationSettingBool(PropertyMec, false);
            }
        }

        public bool IsDealsEnabled
        {
            get
            {
                return GetApplicationSettingBool(PropertyDeals, false);
            }
        }

        public bool IsPopularSearchesEnabled
        {
            get
            {
                return GetApplicationSettingBool(PropertyPopularSearches, false);
            }
        }

        public bool IsSellingEnabled
        {
            get
            {
                return GetApplicationSettingBool(PropertySelling, false);
            }
        }

        public bool IsLargeImagesEnabled
        {
            get
            {
                return GetApplicationSettingBool(PropertyLargeImages, false);
            }
        }

		public TrackingLevelType TrackingLevel
		{
			get
			{
				// A TrackingLevelType override is returned as is; otherwise a string override or
				// the fetched value is parsed below.
				TrackingLevelType returnValue = GetOverride<TrackingLevelType>(PropertyTracking, TrackingLevelType.Unspecified);
				if(returnValue == TrackingLevelType.Unspecified)
				{
					
					string trackingLevel = GetApplicationSetting(PropertyTracking);
					// The comparison ignores case, so "ALL" gives All; an absent or unrecognised
					// value leaves Unspecified.
					if(!string.IsNullOrEmpty(trackingLevel))
					{
						if (ValueMtsNone.Equals(trackingLevel, StringComparison.OrdinalIgnoreCase))
						{
							returnValue = TrackingLevelType.None;
						} 
						else if (ValueMtsRequired.Equals(trackingLevel, StringComparison.OrdinalIgnoreCase))
						{
							returnValue = TrackingLevelType.Required;
						}
						else if (ValueMtsAll.Equals(trackingLevel, StringComparison.OrdinalIgnoreCase))
						{
							returnValue = TrackingLevelType.All;
						}//if
					}//if
				}//if

				return returnValue;
			}
		}

        //Variables
		public bool HasManagerBeenSuccessful
		{
            get
            {
                // _lastUpdateTime is set only by a successful network reply, so data restored from
                // disk by Read leaves this false.
                return _lastUpdateTime.HasValue;
            }
        }

		public bool IsDataLoading
        {
            get
            {
                // Set by CallDcsGetConfiguration and cleared in the completion handler's finally
                // block when the reply for that request arrives.
                return _getConfigurationRequest != null;
            }
        }

		private static DcsManager _instance = null;

		public static DcsManager Instance
		{
			get
			{
				// Null until InstanceCreator has run.
				return _instance;
			}
		}

        public static async Task<DcsManager> InstanceCreator()
        {
            // The first call restores saved data before the fetch starts, so getters have values
            // while the request is outstanding; the fetch itself is not awaited. Later calls
            // return the same instance.
            if (_instance == null)
            {
                _instance = new DcsManager();
                await _instance.LoadDcsDataAsync();
                _instance.CallDcsGetConfiguration();
            }
            return _instance;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Private, so instances come only from InstanceCreator; the SiteChanged subscription lasts
        /// for the instance's lifetime.
        /// </summary>
        DcsManager()
		{
			EbayEvents.SiteChanged += EbayEvents_SiteChanged;
		}

		private bool Clear()
		{
			// Returns whether a configuration set existed before clearing. Resetting the fired
			// flag lets the next failed fetch publish an event again.
			bool returnValue = _configurations != null;
            _currentAutofillVersion = null;
            _configurations = null;
            _lastUpdateTime = null;
			_haveHandledFiringDcsChanged = false;
            return returnValue;
		}

        private void Reset()
        {
            // The field takes whatever CancelRequest returns, and CallDcsGetConfiguration then
            // overwrites it with the new request.
            _getConfigurationRequest = (GetConfigurationRequest)ApiRequest.CancelRequest(_getConfigurationRequest);
        }

		private void HandleFiringDcsChanged(bool inSuccessfulLoad)
		{
			// A success always publishes Load. A failure publishes at most once per data set:
			// Clear when nothing is held, Load when only restored disk data is held, and nothing
			// when a successful fetch already filled the data.
			if(inSuccessfulLoad)
			{
				_haveHandledFiringDcsChanged = true;
				EbayEvents.PublishDcsChanged(this,DataChangedEventArgs.ReasonType.Load);
			}
			else
			{
				if(!_haveHandledFiringDcsChanged)
				{
					_haveHandledFiringDcsChanged = true;
					if(_configurations == null)
					{
						// We get here when there is no local value, and the call has failed
						EbayEvents.PublishDcsChanged(this,DataChangedEventArgs.ReasonType.Clear);
					}
					else if(!_lastUpdateTime.HasValue)
					{
						// We get here when there is a local value, but the call to DCS has failed
						EbayEvents.PublishDcsChanged(this,DataChangedEventArgs.ReasonType.Load);
					}
				}
			}
		}

		/// <summary>
		/// The cached data belongs to the old site, so it is dropped before refetching; if that
		/// fetch fails, HandleFiringDcsChanged publishes Clear.
		/// </summary>
		private void EbayEvents_SiteChanged(object sender, EventArgs e)
		{
			Clear();
			CallDcsGetConfiguration();
		}

        void NetworkMonitor_NetworkStateChanged(object sender, NetworkMonitorEventArgs inArgs)
        {
            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "DcsManager NetworkMonitor_NetworkStateChanged called");
            // Only a reconnection triggers a fetch; the handler is subscribed after failures and
            // removed before each new request and after success.
            if (inArgs.IsConnected)
            {
				CallDcsGetConfiguration();
            }
        }

		protected void CallDcsGetConfiguration()
		{
            // Removing the alarm and the handler first leaves the completion handler to rearm
            // whichever one fits the outcome, so an older retry does not also fire.
            AlarmManager.Instance.Remove(kTimerName);
            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
            Reset();       
			_getConfigurationRequest = new GetConfigurationRequest();
			_getConfigurationRequest.ApplicationName = EbaySettings.Instance.ApplicationName;
			_getConfigurationRequest.ApplicationVersion = EbaySettings.Instance.ApplicationVersion;
			// The reply is delivered to EbayConnector_GetConfigurationRequest_Completed.
			EbayConnector.SendRequestOnThread(_getConfigurationRequest,EbayConnector_GetConfigurationRequest_Completed,this);
		}

		protected void EbayConnector_GetConfigurationRequest_Completed(ApiResponse response)
		{
			try
			{
				// A reply for a replaced request is treated as a failure for event purposes, but
				// it changes no data, alarm or listener.
				if (!ApiResponse.IsResponseCurrent(response, _getConfigurationRequest)) //kick out if this is not the most recent request
				{
					HandleFiringDcsChanged(false);
					return;
				}

				if (ApiResponse.IsResponseSuccess(response))
				{
					GetConfigurationResponse getConfigurationResponse = (response as GetConfigurationResponse);

					// The reply's dictionary replaces the whole set, with no merge with restored
					// values.
					_configurations = getConfigurationResponse.Configurations;
					_lastUpdateTime = DateTime.Now;

					// Schedules the next refresh under the shared alarm name, which
					// CallDcsGetConfiguration removed before sending.
					AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, kRefreshTimeSpan, 0);

                    //turn off listening for network change
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                
					// Saving starts after _configurations is replaced, so Write picks up this
					// reply's set.
					SaveDcsDataInBackground();

					HandleFiringDcsChanged(true);

				}
				else
				{
					// retry in 5 min
					AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, 5, 0);

                    // listen for connection change
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    // Removing before adding keeps a single subscription even after repeated
                    // failures.
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;

					HandleFiringDcsChanged(false);
				}
			}
			catch
			{
				// retry in 5 min
				AlarmManager.Instance.Add(kTimerName, AlarmRangCallback, 5, 0);

                // listen for connection change
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;

				// An exception anywhere above takes the same retry path as an unsuccessful
				// response.
				HandleFiringDcsChanged(false);
			}
            finally
            {
                // Clears the loading flag so IsDataLoading turns false and the alarm callback can
                // start a new request; a stale reply leaves the newer request pending.
                if (ApiResponse.IsResponseCurrent(response, _getConfigurationRequest))
                    _getConfigurationRequest = null;
            }
		}

		// Get setting from DCS
		protected string GetSetting(string configName, string propertyName)
		{
			// A single read of the field keeps the null check and the lookup on the same
			// dictionary if another thread replaces it. Returns null when no data is held or the
			// configuration is missing, otherwise the result of XGet.
			Dictionary<string, NameValueList> configurations = _configurations;
			if (configurations != null)
			{
				NameValueList configuration;
				if(configurations.TryGetValue(configName, out configuration))
				{
					return configuration.XGet(propertyName);
				}
			}
			// If setting not present
			return null;
		}

		// Get a bool setting value from DCS
		protected bool GetSettingBool(string configName, string propertyName, bool defaultValue)
		{
			// Only a value exactly equal to "enabled" returns true; any other value, present or
			// absent, returns defaultValue, so with a default of true a fetched "disabled" still
			// yields true.
			bool returnValue = defaultValue;
			Dictionary<string, NameValueList> configurations = _configurations;
			if (configurations != null)
			{
				NameValueList configuration;
				if(configurations.TryGetValue(configName, out configuration))
				{
					string value = configuration.XGet(propertyName);
					if (!string.IsNullOrEmpty(value)
						&& string.Equals(value, ValueEnabled))
					{
						returnValue = true;
					}
				}
			}
			return returnValue;
		}

        public void AlarmRangCallback(AlarmManagerEventArgs e)
        {
            // Skips a tick while a request is outstanding, so an alarm firing mid-fetch does not
            // cancel that fetch through Reset.
            if (IsDataLoading)
                return;
            CallDcsGetConfiguration();
        }

        public string GetApplicationSetting(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return null;
            }
            // An empty-string override counts as unset and falls through to the fetched value.
            string valueOverride = GetOverride<string>(propertyName, null);
            if (!string.IsNullOrEmpty(valueOverride))
            {
                return valueOverride;
            } 
            else
            {
                return GetSetting(CfgApplicationSettings, propertyName);
            }
        }

        public bool GetApplicationSettingBool(string propertyName, bool defaultValue)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return defaultValue;
            }
            // A bool override wins even when false, which is how an override can switch off a
            // fetched "enabled".
            bool? valueOverride = GetOverrideBool(propertyName);
            if (valueOverride != null)
            {
                return (bool)valueOverride;
            }
            else
            {
                return GetSettingBool(CfgApplicationSettings, propertyName, defaultValue);
            }
        }

        public T GetOverride<T>(string propertyName, T defaultValue)
        {
            if (_configurationOverrides != null && _configurationOverrides.ContainsKey(propertyName))
            {
                object overrideValue = _configurationOverrides[propertyName];
                // The runtime type must match exactly: for example, an int override asked for as
                // long fails the check and defaultValue is returned.
                if (overrideValue != null && overrideValue.GetType() == typeof(T))
                {
                    return (T)overrideValue;
                }
            }
            return defaultValue;
        }

        public void SetOverrides(object sender, Dictionary<string, object> newValues)
        {
            var oldValues = _configurationOverrides;
            _configurationOverrides = newValues;
            bool shouldAlert = false;
            // Publishes whenever newValues is non-null or overrides are being removed; only null
            // replacing null publishes nothing. The reason is Load in each case.
            if (oldValues == null && newValues != null || oldValues != null && newValues == null)
            {
                shouldAlert = true;
            }
            else if (newValues != null)
            {
                shouldAlert = true;
            }
            if (shouldAlert) EbayEvents.PublishDcsChanged(this, DataChangedEventArgs.ReasonType.Load);
        }

        public bool IsOverrideSet(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName)) return false;
            // True for a key present with a null value, even though the getters then ignore it.
            if (_configurationOverrides != null && _configurationOverrides.ContainsKey(propertyName)) return true;
            return false;
        }

        public bool? GetOverrideBool(string propertyName)
        {
            if (_configurationOverrides != null && _configurationOverrides.ContainsKey(propertyName))
            {
                object overrideValue = _configurationOverrides[propertyName];
                if (overrideValue != null && overrideValue is bool)
                {
                    return (bool)overrideValue;
                }
            }
            return null;
        }

		public TrackingLevelType GetOverrideTrackingLevel(string propertyName)
		{
			if(_configurationOverrides != null && _configurationOverrides.ContainsKey(propertyName))
			{
				object overrideValue = _configurationOverrides[propertyName];
				// Same check as the override branch of TrackingLevel, but it returns Unspecified
				// instead of going on to parse a fetched value.
				if(overrideValue != null && overrideValue is TrackingLevelType)
				{
					return (TrackingLevelType)overrideValue;
				}
			}
			return TrackingLevelType.Unspecified;
		}

		public string GetDiagnosticDescription()
		{
			var description = new StringBuilder();
			// The output lists every name: value pair across all configurations without the
			// configuration names, or "none" when no data is held.
			description.AppendLine(string.Format("dcs settings for {0} - {1}",
				EbaySettings.Instance.ApplicationName, EbaySettings.Instance.ApplicationVersion));

			var configurations = _configurations;
			if (configurations != null && configurations.Count > 0)
			{
				foreach (string configurationName in configurations.Keys)
				{
					NameValueList configuration = configurations[configurationName];
					if (configuration != null && configuration.Count > 0)
					{
						foreach (NameValue<string> nameValue in configuration)
						{
							description.AppendLine(string.Format("{0}: {1}", nameValue.Name, nameValue.Value));
						}
					}
				}
			}
			else
			{
				description.AppendLine("none");
			}
			return description.ToString();
		}

        protected void SaveDcsDataInBackground()
        {
            // The caller does not wait for the save, and SaveDcsDataAsync logs any failure itself.
            Task.Run(() => SaveDcsDataAsync());
        }

        protected async Task SaveDcsDataAsync()
        {
            try
            {
                StorageFolder LocalFolder = ApplicationData.Current.LocalFolder;
                // ReplaceExisting overwrites the previous save, so the file holds only the most
                // recent set written.
                StorageFile storageFile = await LocalFolder.CreateFileAsync(kDcsDataFile, CreationCollisionOption.ReplaceExisting);
                if (storageFile != null)
                {
                    IRandomAccessStream storageStream = await storageFile.OpenAsync(FileAccessMode.ReadWrite);
                    using (BinaryWriter writer = new BinaryWriter(storageStream.AsStreamForWrite()))
                    {
                        Write(writer);
                        writer.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.Log(ex);
            }
        }

        protected async Task LoadDcsDataAsync()
        {
            try
            {
                StorageFolder LocalFolder = ApplicationData.Current.LocalFolder;
                // A missing file, as on first run, raises an exception that is logged and leaves
                // _configurations unchanged.
                StorageFile storageFile = await LocalFolder.GetFileAsync(kDcsDataFile);
                if (storageFile != null)
                {
                    IRandomAccessStreamWithContentType storageStream = await storageFile.OpenReadAsync();
                    using (BinaryReader reader = new BinaryReader(storageStream.AsStreamForRead()))
                    {
                        Read(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Instance.Log(ex);
            }
        }

        protected void Write(BinaryWriter writer)
        {
            // Locking on the instance keeps a write from interleaving with Read refilling the
            // dictionary.
            lock (this)
            {
                // A local copy, so a site change or a new reply replacing the field mid-write
                // cannot mix two sets.
                Dictionary<string, NameValueList> configurations = _configurations;
                // Layout: version string, site id string, configuration count, then for each
                // configuration its name, pair count and name/value strings; Read expects the same
                // order.
                writer.Write("1.0.0");
                writer.Write(EbaySettings.Instance.CurrentSiteId.ToString());
                if (configurations != null && configurations.Count > 0)
                {
                    writer.Write(configurations.Count);
                    Dictionary<string, NameValueList>.KeyCollection names = configurations.Keys;
                    foreach (string configName in names)
                    {
                        writer.Write(configName);
                        NameValueList configuration = configurations[configName];
                        writer.Write(configuration.Count);
                        foreach (NameValue<string> nameValue in configuration)
                        {
                            writer.Write(nameValue.Name);
                            writer.Write(nameValue.Value);
                        }
                    }
                }
                else
                {
                    // A zero count makes Read stop and keep whatever it already holds.
                    writer.Write(0); // no configurations
                }
            }
        }

        protected void Read(BinaryReader reader)
        {
            string version = reader.ReadString();
            // Each early return leaves _configurations as it was, so a file saved under another
            // version or site is ignored rather than loaded.
            if (version != "1.0.0") return; // restore for a different version of the data not supported

            if (reader.ReadString() != EbaySettings.Instance.CurrentSiteId.ToString()) return; // restore only for current site id
            
            int configurationCount = reader.ReadInt32();
            if (configurationCount == 0) return;

            lock (this)
            {
                if (_configurations == null)
                {
                    _configurations = new Dictionary<string, NameValueList>();
                }
                // Existing entries are dropped and the dictionary is refilled in place, so the
                // restored set replaces the held one instead of merging with it.
                _configurations.Clear();

                for (int configIndex = 0; configIndex < configurationCount; configIndex++)
                {
                    string configName = reader.ReadString();
                    int nameValueCount = reader.ReadInt32();
                    var configuration = new NameValueList();
                    for (int nameValueIndex = 0; nameValueIndex < nameValueCount; nameValueIndex++)
                    {
                        string name = reader.ReadString();
                        string value = reader.ReadString();
                        configuration.Add(new NameValue<string>(name, value));
                    }
                    // Dictionary.Add throws on a repeated configuration name; LoadDcsDataAsync
                    // catches and logs that, and entries added before it stay in the dictionary.
                    _configurations.Add(configName, configuration);
                }
            }
        }

    #endregion

    }
}
