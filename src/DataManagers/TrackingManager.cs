using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using eBay.Common.eBay.API.Services;
using eBay.Common.Shared.Interfaces;
using System.IO;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Tracking;
using eBay.Common.eBay.API.Services.Tracking;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.Shared;
using eBay.Common.Shared.Utilities;
using eBay.Common.Shared.Logging;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using Windows.ApplicationModel;
using Windows.Storage;
using Windows.UI.ViewManagement;

namespace eBay.Common.eBay.DataManagers
{
//-----------------------------------------------------------------
//-----------------------------------------------------------------
	public class TrackingManager : IBinarySerializable
	{
		private const bool _kTurnOnTesting = false;

		private const string kTrackingDataFile = "TrackingDataFile.bin";
		private const int kSessionPackageEventLimit = 1;

		protected const string kLevelAll = "all";
		protected const string kLevelRequired = "required";
		protected const string kLevelNone = "none";
		protected const string kLevelOptional = "optional";

		public const string kRoverPartnerId = "1";
		public const string kRoverChannel = "4";

		protected TrackingLevelType _currentTrackingLevel;
		protected DateTime _sessionStartTime;
		protected object _lockListObject;
		protected object _lockCurrentSessionObject;
		protected int _cTagBotBuster;

		private static TrackingManager _instance;

		public enum TrackingLaunchType
		{
			eNormal=0,
			eResume=1,
			eSearch=2,
			eNotification=3,
			eProtocol = 4,
		}

        //--------------------------------
        static TrackingManager()                // runs prior to any code running. 
        {

            // Maps a site ISO code to the rover ID used in rover URLs and tags; GetRoverId looks
            // codes up here.
            var theList = new List<Tuple<string, string>>();

            theList.Add(new Tuple<string, string>("AU", "705-144900-44482-0"));
            theList.Add(new Tuple<string, string>("AT", "5221-144903-44482-0"));
            theList.Add(new Tuple<string, string>("BE", "1553-144905-44482-0"));
            theList.Add(new Tuple<string, string>("CA", "706-144907-44482-0"));
            theList.Add(new Tuple<string, string>("CN", "4080-144908-44482-0"));
            theList.Add(new Tuple<string, string>("FR", "709-144909-44482-0"));
            theList.Add(new Tuple<string, string>("DE", "707-144910-44482-0"));
            theList.Add(new Tuple<string, string>("HK", "3422-144911-44482-0"));
            theList.Add(new Tuple<string, string>("IN", "4686-144912-44482-0"));
            theList.Add(new Tuple<string, string>("IE", "5282-144913-44482-0"));
            theList.Add(new Tuple<string, string>("IT", "724-144914-44482-0"));
            theList.Add(new Tuple<string, string>("MY", "4825-144915-44482-0"));
            theList.Add(new Tuple<string, string>("NL", "1346-144916-44482-0"));
            theList.Add(new Tuple<string, string>("PH", "4824-144917-44482-0"));
            theList.Add(new Tuple<string, string>("PL", "4908-144918-44482-0"));
            theList.Add(new Tuple<string, string>("SG", "3423-144919-44482-0"));
            theList.Add(new Tuple<string, string>("ES", "1185-144920-44482-0"));
            theList.Add(new Tuple<string, string>("CH", "5222-144921-44482-0"));
            theList.Add(new Tuple<string, string>("GB", "710-144922-44482-0"));
            theList.Add(new Tuple<string, string>("US", "711-144923-44482-0"));

            RoverIDList = theList;

            // testCounter starts at zero for the TestROIEvents cycle.
            testCounter = 0;        // for Windows IZAT testing. 
        }

        //--------------------------------
        public static List<Tuple<string, string>> RoverIDList;


		//--------------
		public static async Task<Tuple<string,string>> ReadOEMFileAsync()
		{
            // Read and verify the OEM file version data. If verified, return the data. 

	        try
	        {
		        string mppid = null;
		        string oemid = null;

                // Open up the OEM file for reading. 
		        StorageFile PackageMetadataFile = await Windows.ApplicationModel.Package.Current.InstalledLocation.GetFileAsync("microsoft.system.package.metadata\\custom.data");


		        // If the file is missing, GetFileAsync throws rather than returning null; the
		        // catch below turns that into a null result.
		        if ( PackageMetadataFile != null )                          // This should not be null, ever.
                { 

                    // get the file stream.

                    using (Stream stream = await PackageMetadataFile.OpenStreamForReadAsync())
			        {
				        using (XmlReader xmlFile = XmlReader.Create(stream))
				        {
					        var customData = XElement.Load(xmlFile);
					        if ( customData != null )
					        {
						        var mppidElement = customData.Element("mppid");
						        if ( mppidElement != null )
						        {
							        mppid = mppidElement.Value.ToString();
							        // An empty mppid or oemid counts as no OEM data, just like a
							        // missing element.
							        if (mppid == "")
								        return null;
						        }
						        else
							        return null;

						        var oemidElement = customData.Element("oemid");
						        if ( oemidElement != null )
						        {
							        oemid = oemidElement.Value.ToString();
							        if (oemid == "")
								        return null;
						        }
						        else
							        return null;

						        var countries = customData.Element("countries");
						        // A missing "countries" element makes countries null, and the next
						        // line then throws, which the catch turns into null.
						        var aCountryList = countries.Elements("country");
						        // The data is valid only for the current site's country; the
						        // result must be re-read whenever the site changes, as
						        // EbayEvents_SiteChanged does.
						        var isoCode = EbaySettings.Instance.IsoCodeFromSiteId(EbaySettings.Instance.CurrentSiteId);
						        foreach ( var country in aCountryList )
						        {
							        // Values are upper-cased before comparison, so "us" in the
							        // file matches site code "US". If no country matches the
							        // current site, the method returns null.
							        if (country.Value.ToString().ToUpper() == isoCode)
								        // Found the country
								        return new Tuple<string, string>(mppid, oemid);
						        }
					        }
				        }
			        }
		        }
	        }
	        catch (Exception)
	        {
	        }
	        return null;                                    // check for null;
		}

        /// <summary>
        /// async void: an exception thrown after the await has no caller to catch it. The session
        /// is switched before the OEM data reloads, so the new session's OemID still holds the
        /// value for the previous site.
        /// </summary>
        private async void EbayEvents_SiteChanged(object sender, EventArgs e)
		{
			// Start a new session for the new site, then reload OEM data. 

			lock (_lockCurrentSessionObject)
			{
				CloseCurrentSession();
				OpenNewSession();
			}

			// The OEM match depends on the current site's country, so changing site can clear
			// Mppid and OemId, which turns off the ROI events below.
			var OEMData = await ReadOEMFileAsync();
            if (OEMData != null)
			{
				Mppid = OEMData.Item1;
				OemId = OEMData.Item2;
			}
            else
            {
                Mppid = null;
                OemId = null;
            }
		}

		//-----------
		protected TrackingManager()
		{
			// Attach to events

			EbayEvents.SignedIn += EbayEvents_SignedIn;
			EbayEvents.SignedOut += EbayEvents_SignedOut;
			EbayEvents.SiteChanged += EbayEvents_SiteChanged;
			EbayEvents.DcsChanged += EbayEvents_DcsChanged;


			// Build our sessions

			CurrentTrackingSessionPackage = new TrackingSessionPackage();

			// create a list of events to load and save

			ListOfUnsentTrackingSessions = new List<TrackingSessionPackage>();

			// assume dcs takes care of the tracking so no events occur until it either says do or does not care. 

			_currentTrackingLevel = TrackingLevelType.Unspecified;		// nbnote: it may have already been initialized. 

			// Initialize lock objects

			_lockListObject = new object();
			_lockCurrentSessionObject = new object();

			// Initialize the bot buster values. Note that bot buster is now turned on by default. It needs to be turned off if you don't want it used. 

			_cTagBotBuster = 1;

		}

        //--------------------------------
        public static async Task<TrackingManager> InstanceCreator()
        {
            // This was a constructor. However, Windows 8 appears to have had a shit-brownout while I was implementing this code, as 
            // it refused to allow this to be a constructor! So...instancecreator it is. 
	        if (TrackingManager._instance == null)
	        {
                // The instance is published before the OEM file is read, so Instance can return it
                // while Mppid and OemId are still null.
                TrackingManager._instance = new TrackingManager();

		        var identificationData = await ReadOEMFileAsync();
                if (identificationData != null)
		        {
			        TrackingManager._instance.Mppid = identificationData.Item1;
			        TrackingManager._instance.OemId = identificationData.Item2;
		        }
            }
			return (TrackingManager._instance);
        }

		//--------------
		private void EbayEvents_SignedIn(object sender, EventArgs e)
		{
			// This user always becomes the active session (probably wrong in the long run, but I don't have time to find this answer right now)

			// Close the current session from the previous user, and open a new one for the new user

			lock (_lockCurrentSessionObject)
			{
				CloseCurrentSession();
				OpenNewSession();
			}
		}

		//--------------
		private void EbayEvents_SignedOut(object sender, EventArgs e)
		{
			// This user becomes the active session (probably wrong in the long run, but I don't have time to find this answer right now)

			lock (_lockCurrentSessionObject)
			{
				CloseCurrentSession();
				OpenNewSession();
			}
		}

		//--------------
		private  void EbayEvents_DcsChanged(object sender, DataChangedEventArgs e)
		{
			// DCS found out about us again!!!

			// A Clear reason means a reload: the level goes back to Unspecified, so nothing is sent
			// until the next level update, and events keep being collected without filtering.
			if (e.Reason == DataChangedEventArgs.ReasonType.Clear)			// Reload event!
			{

				// if we had a event pending, chuck it because there was no way it reached us 
				_currentTrackingLevel = TrackingLevelType.Unspecified;
                lock (_lockCurrentSessionObject)
                {
                    CloseCurrentSession();
                    OpenNewSession();
                }
			}
			else
			{
				// Update the level
				_currentTrackingLevel = DcsManager.Instance.TrackingLevel;

				ProcessPackagesNowThatWeHaveATrackingLevel();
			}

			// Write out the data !
			if (SessionStartTimeSetFlag)
			{
				UploadSessions();
			}

		}

		protected TrackingSessionPackage CurrentTrackingSessionPackage { get; set; }
		protected List<TrackingSessionPackage> ListOfUnsentTrackingSessions { get; set; }
		public bool SessionStartTimeSetFlag { get; set; }
		public DateTime SessionStartTime { 
			get
			{
				return (_sessionStartTime);
			}
			// Setting the time also sets SessionStartTimeSetFlag, and nothing shown ever clears
			// it. Once a start time is known, it stays known for the life of the instance.
			set
			{
				_sessionStartTime = value;
				SessionStartTimeSetFlag = true;
			}

		}

		public string Mppid { get; set; }
		public string OemId { get; set; }

		// Nbbotbuster

		public int CTagBotBuster { 

			// Each read returns the current value and then increments it, so reads after a reset
			// to 1 give 1, 2, 3 and so on. Even a read made only for debugging moves the counter
			// on.
			get
			{
				_cTagBotBuster++;								// Incremenet after each get. 
				return(_cTagBotBuster - 1);
			} 
			set
			{
				_cTagBotBuster = value;
			}
		}

		/// <summary>
		/// Returns null until InstanceCreator has run.
		/// </summary>
		public static TrackingManager Instance
		{
			get
			{
				return _instance;
			}
		}


		/// <summary>
		/// Every access to ListOfUnsentTrackingSessions that can race with an upload callback goes
		/// through _lockListObject; these two helpers are the usual way in.
		/// </summary>
		protected void AddPackageToListOfUnsentTrackingSessions(TrackingSessionPackage inPackage)
		{
			lock (_lockListObject)
			{
				ListOfUnsentTrackingSessions.Add(inPackage);
			}
		}

		protected void RemovePackageFromListOfUnsentTrackingSessions(TrackingSessionPackage inPackage)
		{
			lock (_lockListObject)
			{
				ListOfUnsentTrackingSessions.Remove(inPackage);
			}
		}

		//--------------
		protected void ProcessPackagesNowThatWeHaveATrackingLevel()
		{
			// At level All every queued event is already allowed, so the queue and the current
			// session are left as they are.
			if (_currentTrackingLevel == TrackingLevelType.All)
			{
				// noop
				return;
			}

			// lock the lock
			lock (_lockCurrentSessionObject)
			{
				// Close out any existing session 
				CloseCurrentSession();		

				// Check to see if tracking is enabled
				if (_currentTrackingLevel == TrackingLevelType.None)
				{
					// Goodbye to all to those previously collected events.
					lock (_lockListObject)
					{
						// At level None every queued event is dropped, including ones recorded
						// while the level was still Unspecified.
						ListOfUnsentTrackingSessions.Clear();
					}
					// Open up a new session				// nbnote: this always happens in the original code too. 
					OpenNewSession();
					return;
				}
				// Not none, therefore required. "optional" has no representation.

				// Scrub the events we have

				// First process all the unsent events of all packages, removing ones that don't match the current tracklevel 
				lock (_lockListObject)
				{
					// Scrub the sessions we know about
					List<TrackingSessionPackage> thePackagesToRemove = new List<TrackingSessionPackage>();
					foreach (TrackingSessionPackage aPackage in ListOfUnsentTrackingSessions)
					{
						// Cleanse each session indifidually
						List<TrackingEvent> theEventsToRemove = new List<TrackingEvent>();
						foreach (TrackingEvent anEvent in aPackage.EventList)
						{
							if (!Enabled(anEvent.EventLevel))
							{
								// Cast off! We're off tracklevel for this event
								theEventsToRemove.Add(anEvent);
							}

						}
						// Remove the unwanted events
						foreach (var eventToRemove in theEventsToRemove)
						{
							aPackage.EventList.Remove(eventToRemove);
						}
						// Toss the House
						theEventsToRemove.Clear();
						theEventsToRemove = null;
						// If the whole session is empty as a result, prepare to remove the session from the list as well
						if (aPackage.EventList.Count == 0)
						{
							thePackagesToRemove.Add(aPackage);
						}
					}

					// Remove all the TrackingPackages that are now empty
					foreach (var packageToRemove in thePackagesToRemove)
					{
						ListOfUnsentTrackingSessions.Remove(packageToRemove);
					}
				}
				// Whew! we've filtered out, let's start anew. 
				OpenNewSession();

			}
		}

		//--------------
		protected void ProcessPackagesNowThatWeHaveASessionStartTime()
		{

				// lock the list
				lock (_lockListObject)
				{
					// Update the sessions we know about
					foreach (TrackingSessionPackage aPackage in ListOfUnsentTrackingSessions)
					{
						// Only packages without a start time are stamped; a package that already
						// has one keeps it, even if it came from an earlier session.
						if (!aPackage.Session.SessionStartTimeSetFlag)
						{
							aPackage.Session.SessionStartTime = this.SessionStartTime;
						}
					}

					// The current session is updated under the list lock only
					if (CurrentTrackingSessionPackage == null) return;
					if (!CurrentTrackingSessionPackage.Session.SessionStartTimeSetFlag)
					{
						CurrentTrackingSessionPackage.Session.SessionStartTime = this.SessionStartTime;
					}
				}
			}

		//--------------
		protected bool Enabled(string inLevel)
		{
			// check on DCS level here! if noneset, return true, else, do the following.
			// check if we're turned off

			if (_currentTrackingLevel == TrackingLevelType.Unspecified)
			{
				return(true);				
			}

			if (_currentTrackingLevel == TrackingLevelType.All)
			{
				return (true);				
			}

			// check if this level is a required and enabled 
			if (_currentTrackingLevel == TrackingLevelType.Required &&
				inLevel == kLevelRequired)
			{
				return (true);
			}

			// "optional" returns false at every level except All and Unspecified, so optional
			// events are never recorded at level Required.
			return (false);
		}

		//--------------
		public void Start()
		{
			CTagBotBuster = 1;
		}

		//--------------
		public void Suspend()
		{
			CTagBotBuster = 1;
		}

		//--------------
		public void Resume()
		{
			CTagBotBuster = 1;
		}

		//--------------
		protected  void OpenNewSession()
		{
			CurrentTrackingSessionPackage = new TrackingSessionPackage();

			if (SessionStartTimeSetFlag)
			{
				CurrentTrackingSessionPackage.Session.SessionStartTime = SessionStartTime;
			}
			CurrentTrackingSessionPackage.Session.UserID = EbaySettings.Instance.UserTradingUid;
			CurrentTrackingSessionPackage.Session.UserName = EbaySettings.Instance.UserName;
			CurrentTrackingSessionPackage.Session.SiteID = String.Format("{0}", (int)(EbaySettings.Instance.CurrentSiteId));
			CurrentTrackingSessionPackage.Session.OemID = OemId;			// nb: check the OEM hash file for this value ( this CAN change in mid app flight! ). 
		}

		//--------------
		protected void CloseCurrentSession()
		{
			// Just in case, we should have a list of `partially` filled sessions that we need to send out. Add it first so it 'gets there' first.
			if (CurrentTrackingSessionPackage == null)
			{
				return;
			}
			if (CurrentTrackingSessionPackage.EventList.Count > 0)
			{
				// Add it, if there's anything to report. 
				AddPackageToListOfUnsentTrackingSessions(CurrentTrackingSessionPackage);
			}
			CurrentTrackingSessionPackage = null;				// explicit, on principle.
		}

		//--------------
		protected void AddEventToSession(TrackingEvent inEvent)
		{
            // Send Debug info to logmgr regardless of tracklevel.
			LoggingManager.Instance.LogTracking(LoggingLevel.Debug, "Tracking Event" + Environment.NewLine + inEvent.ToDebugString());

			// if no session, open it
			if (CurrentTrackingSessionPackage == null)
			{
				OpenNewSession();
			}

			// Add it
			CurrentTrackingSessionPackage.EventList.Add(inEvent);

			// If the filter is full, send it up 
			// nbimportant: this is pretty ghetto, but the service call doesn't do what it says it does - it doesn't stack up sessions
			if (CurrentTrackingSessionPackage.EventList.Count >= TrackingManager.kSessionPackageEventLimit)
			{
				// Now `start a new session`
				lock (_lockCurrentSessionObject)
				{
					CloseCurrentSession();	
					OpenNewSession();
				}
				// Send up whatever is in the queue
				UploadSessions();
			}

		}

		//--------------
		protected  void UploadSessions()
		{
			// Send the first queued package. It is re-queued if the request fails.
            if (ListOfUnsentTrackingSessions.Count > 0)
            {
                SendTrackingSessionPackage(ListOfUnsentTrackingSessions[0]);
            }
		}

		//--------------
		protected void SendTrackingSessionPackage(TrackingSessionPackage inPackage)
        {
            // Send session data to Tracking service 

            // Exit if we don't have a tracking level ( This is so we don't send anything before being told to do so)
            if (_currentTrackingLevel == TrackingLevelType.Unspecified)
            {
                return;
            }

            // Do not send until we have a start time. This may be overridden by the result from DCS in the future. 
            // Also, don't remove from the queue - hold on until we have the first tracklevel, then send up. 
            if (!SessionStartTimeSetFlag)
            {
                return;
            }


            // Remove the package from the list. If our upload fails, we'll re-add it.

            RemovePackageFromListOfUnsentTrackingSessions(inPackage);

            MtsTrackEventRequest request = new MtsTrackEventRequest();
            request.SessionPackage = inPackage;
            EbayConnector.SendRequestOnThread(request, EbayConnector_MtsTrackEventRequest_Completed, this);
        }

		//--------------
		protected void EbayConnector_MtsTrackEventRequest_Completed(ApiResponse response)
		{
			// A null response loses the package for good, because it was already taken off the
			// queue before sending.
			if (response == null)
			{
				// nbnote: fail. ugh what do we about this!??? There's not much we can do
				return;
			}
			// Process response

			MtsTrackEventResponse trackResponse = response as MtsTrackEventResponse;
			// Assumes every response passed here is an MtsTrackEventResponse whose Request is the
			// MtsTrackEventRequest built in SendTrackingSessionPackage; any other type makes these
			// casts yield null.
			MtsTrackEventRequest trackRequest = trackResponse.Request as MtsTrackEventRequest;

			if (response.Success()) 
			{
                // Log it
                LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "MTS Session upload succeeded");
                

				// Store MediaPlex ID received
				if (string.IsNullOrEmpty(EbaySettings.Instance.MediaPlexId) &&
					!string.IsNullOrEmpty(trackResponse.MediaPlexId))
				{
					EbaySettings.Instance.UpdateEbayUserPreferences(trackResponse.MediaPlexId);
				}

                if (NetworkMonitor.Instance.SquanderOnDataXfer)
                {
                    UploadSessions();
                }
                return;
			}
			else
			{
				// On failure the package is appended to the end of the queue, so the retry comes
				// after packages queued in the meantime. Nothing sends it again until the next
				// upload trigger.
				AddPackageToListOfUnsentTrackingSessions(trackRequest.SessionPackage);
			}

			return;
		}

		//--------------
		public void Write(BinaryWriter writer)
		{
			// Write the stream marker
			writer.Write(1);

			// Finish up the current session
			if (CurrentTrackingSessionPackage != null)
			{
				// Serializing closes the current session so its events are saved as well. After
				// this call CurrentTrackingSessionPackage is null until the next event or session
				// change.
				CloseCurrentSession();
			}

			// Write out all the current packages
			lock (_lockListObject)
			{
				writer.Write(ListOfUnsentTrackingSessions.Count);
				foreach (TrackingSessionPackage aPackage in ListOfUnsentTrackingSessions)
				{
					aPackage.Write(writer);
				}
			}

			return;
		}

		//--------------
		public void Read(BinaryReader reader)
		{
			int marker;
			// Get the marker - single int tells us if we're a valid serialized file by marker
			marker = reader.ReadInt32();

			// if we don't have a valid marker, return
			if (marker != 1)
			{
				return;
			}

			// Read all the packages
			int packageCount = reader.ReadInt32();
			for (int packageIndex = 0; packageIndex < packageCount; packageIndex++)
			{
				// Read a packet
				TrackingSessionPackage aPackage = new TrackingSessionPackage();
				aPackage.Read(reader);
				AddPackageToListOfUnsentTrackingSessions(aPackage);

			}

			// nbnote: if these packages are old, they will get scrubbed when DCS decides we're back online. 
			return;
		}

		public async Task SaveTrackingDataAsync()
		{
            if (LoggingManager.Instance != null)
            {
                LoggingManager.Instance.LogGeneric(LoggingLevel.Info, this, "Saving tracking data");
            }
            // Get the current session, and add it to the queue to be serialized. 
			CloseCurrentSession();

			// Write out session queue to the file
			if (ListOfUnsentTrackingSessions.Count > 0)
			{
				await FileUtility.WriteToLocalFolderAsync(this, TrackingManager.kTrackingDataFile);
			}

			return;
		}

		//--------------
		public async Task RestoreTrackingDataAsync()
		{
            if (LoggingManager.Instance != null)
            {
                LoggingManager.Instance.LogGeneric(LoggingLevel.Info, this, "Restoring tracking data");
            }

			await FileUtility.ReadFromLocalFolderAsync(this, TrackingManager.kTrackingDataFile, true);
		}

		public async Task DeleteTrackingDataAsync()
		{
            if (LoggingManager.Instance != null)
            {
                LoggingManager.Instance.LogGeneric(LoggingLevel.Info, this, "Deleting tracking data");
            }

			await FileUtility.DeleteFromLocalFolderAsync(TrackingManager.kTrackingDataFile);
		}

		//---------------
		public string GetRoverId(string inSiteIsoCode)
		{
			// First match wins. An ISO code not in RoverIDList returns null, and that null then
			// goes into rover URLs and tags.
			foreach (var rover in RoverIDList)
			{
				if (rover.Item1 == inSiteIsoCode)
				{
					return rover.Item2;
				}
			}
			
			return null;
		}


		//-----------
		// Some pretty nasty cache-busting
		protected string MptCacheBusterValue()
		{
			// The value is local date-time text plus a random number, with spaces, slashes and
			// colons replaced by underscores. For example "1/2/2013 3:04:05 PM" plus 42 gives
			// "1_2_2013_3_04_05_PM42". The date format depends on the current culture, so other
			// characters may remain.
			var aDate = DateTime.Now.ToString();
			var aRandomizer = new Random();
			string aNumString = aDate + (aRandomizer.Next().ToString());
			aNumString = aNumString.Replace(' ', '_');						//check ios, make sure there's no badness in the url
			aNumString = aNumString.Replace('/', '_');
			aNumString = aNumString.Replace(':', '_');
			return aNumString;
		}

		//--------------
		public string WrapUriForPaidAppTracking(string inURL, string inMfe)
		{
			var returnString = new StringBuilder();
            // inURL and inMfe are inserted as given, without URL encoding, so callers must pass
            // values already safe for a query string.
            returnString.Append(string.Format(@"http://rover.ebay.example/rover/{0}/{1}/{2}?mfe={3}&mpre={4}&mpt={5}",
                kRoverPartnerId, GetRoverId(EbaySettings.Instance.IsoCodeFromSiteId(EbaySettings.Instance.CurrentSiteId)), kRoverChannel, inMfe, inURL, MptCacheBusterValue()));

			// OEM parameters are added only when both IDs are known; if either is missing, neither
			// is added.
			if (OemId != null && Mppid != null)
			{
				returnString.Append(
					String.Format("&oemid={0}&mppid={1}", OemId, Mppid));
			}

			return returnString.ToString();
		}




//-----------------------------------------------------------------
// Begin Prototype Code
//-----------------------------------------------------------------

		//--------------
		// For prototype track testing
		public void TestTracking(string inValue, string inType)
		{

			TrackingEvent trackingEvent = new TrackingEvent("Windows8TestEvent01", inType);
			trackingEvent.AddTagValue("count", inValue);
			AddEventToSession(trackingEvent);

			return;
		}

		public string ToDebugString()
		{
			// For debug builds
			StringBuilder returnString = new StringBuilder();
			returnString.AppendLine("Tracking Manager data");
			returnString.AppendLine("Current Session");
			if (CurrentTrackingSessionPackage != null)
			{
				returnString.Append(CurrentTrackingSessionPackage.ToDebugString());
			}
			else
			{
				returnString.Append("No current tracking session");
			}

			returnString.AppendLine("Unsent Sessions");
			foreach (TrackingSessionPackage aSession in ListOfUnsentTrackingSessions)
			{
				returnString.Append("  pkg***");
				returnString.Append(aSession.ToDebugString());
			}

			return (returnString.ToString());
		}

		//--------------------------------
		// Adding rover tags primarily if the item is watchable. nbnote: could revisit the architecture such that there's an IEbayitemeventdata base class
		// or something to differentiate what it is
		protected void AddRoverTags(TrackingEvent inEvent, string inRoverType)
		{
			inEvent.AddTagValue("rvrcmd", inRoverType);
			inEvent.AddTagValue("rvrpartnerid", kRoverPartnerId);
			inEvent.AddTagValue("rvrrotnid", GetRoverId(EbaySettings.Instance.IsoCodeFromSiteId(EbaySettings.Instance.CurrentSiteId)));
			inEvent.AddTagValue("rvrchannel", kRoverChannel);
		}

		//--------------
		public void TrackActivity_SessionStart(DateTime inSessionStartTime, bool inFromLaunch)			// nbnote: start and end time might not be necessary. 
		{
			SessionStartTime = inSessionStartTime;

			// An event added below needs a session to go into.
			// ProcessPackagesNowThatWeHaveASessionStartTime returns early when there is no current
			// package.
			if (CurrentTrackingSessionPackage == null)								// nbnote: this is a bit sneaky to put in here, but if there's a call to UpdateTimeStamp and there's no session, we need one. 
			{
				OpenNewSession();
			}


			// Now that we know the session start time, process all packages, and update all pending time stamps with good data now
			ProcessPackagesNowThatWeHaveASessionStartTime();

			// Session Start time event is an DCS `optional` level event
			if (!Enabled(kLevelOptional))
			{
				// Nothing more to do
				return;
			}

			// NB: tracklevel optional
			var trackingEvent = new TrackingEvent("SessionStartTime", kLevelOptional);

			// The literal Z is added to a local time with no UTC conversion. The end event below
			// uses the same pattern without the Z.
			trackingEvent.AddTagValue("tsl", SessionStartTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"));				// nbnote: For some reason the TimeStampLocalUnTyped takes a local time and changes it to UTC!?!? 

			// "fg" is the inverse of inFromLaunch: it is "true" when the session did not start
			// from a launch.
			trackingEvent.AddTagValue("fg", inFromLaunch ? "false" : "true");

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_SessionEnd(DateTime inSessionEndTime)
		{
			// The load time must be added at the end of the session, due to shutdown issues

			// Tracklevel functionality
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("SessionEndTime", kLevelOptional);
			trackingEvent.AddTagValue("tsl", inSessionEndTime.ToString("yyyy-MM-ddTHH:mm:ss.fff"));

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_PageLoad(string inPageName, ApplicationViewState inState)
		{
			// Tag the event with the page tag

			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("PageLoad", kLevelOptional);
			trackingEvent.AddTagValue("pcls", ToolboxUtility.StripNamespaceFromClassName(inPageName));

			switch (inState)
			{
				case ApplicationViewState.FullScreenLandscape: trackingEvent.AddTagValue("pgorient", "FullScreenLandscape"); break;
				case ApplicationViewState.Filled: trackingEvent.AddTagValue("pgorient", "Filled"); break;
				case ApplicationViewState.Snapped: trackingEvent.AddTagValue("pgorient", "Snapped"); break;
				case ApplicationViewState.FullScreenPortrait: trackingEvent.AddTagValue("pgorient", "FullScreenPortrait"); break;
			}

			AddEventToSession(trackingEvent);            
            
			return;
		}

		//--------------
		public void TrackActivity_PageUnload(string inPageName)
		{
			// Tag the event with the page tag
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("PageUnload", kLevelOptional);
			trackingEvent.AddTagValue("pcls", ToolboxUtility.StripNamespaceFromClassName(inPageName));

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_PageSizeChanged(string inPageName, ApplicationViewState inState)
		{
			// Tag the event with the page tag
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("PageSizeChange", kLevelOptional);
			trackingEvent.AddTagValue("pcls", ToolboxUtility.StripNamespaceFromClassName(inPageName));

			switch (inState)
			{
				case ApplicationViewState.FullScreenLandscape: trackingEvent.AddTagValue("pgorient", "FullScreenLandscape"); break;
				case ApplicationViewState.Filled: trackingEvent.AddTagValue("pgorient", "Filled"); break;
				case ApplicationViewState.Snapped: trackingEvent.AddTagValue("pgorient", "Snapped"); break;
				case ApplicationViewState.FullScreenPortrait: trackingEvent.AddTagValue("pgorient", "FullScreenPortrait"); break;
			}

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_UserSignedIn(string inUserName, bool inAutoSignIn, bool inFirstTimeEver)
		{
			// Tag the event with the page tag

			if (inFirstTimeEver)
			{
				TrackActivity_ROIUserSignIn();
			}


            if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("UserSignIn", kLevelOptional);

			trackingEvent.AddTagValue("user_name", inUserName);
			trackingEvent.AddTagValue("autosi", inAutoSignIn ? "true" : "false");
			trackingEvent.AddTagValue("uft", inFirstTimeEver ? "true" : "false");

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_UserSignedOut(string inUserName)
		{
			// Tag the event with the page tag

			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("UserSignOut", kLevelOptional);
			trackingEvent.AddTagValue("user_name", inUserName);
			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_Launch(bool inFirstLaunch, TrackingLaunchType inLaunchType, string inReferrerURL, string inPreviousVersion)
		{
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("Launch", kLevelOptional);
			trackingEvent.AddTagValue("aft", inFirstLaunch ? "true" : "false");

			switch (inLaunchType)
			{
				// eProtocol, and any value not listed, is recorded as "Normal".
				case TrackingLaunchType.eNormal:
				default:
					{
						trackingEvent.AddTagValue("altype", "Normal");
						break;
					}

				case TrackingLaunchType.eSearch:
					{
						trackingEvent.AddTagValue("altype", "Search");
						break;
					}

				case TrackingLaunchType.eResume:
					{
						trackingEvent.AddTagValue("altype", "Resume");
						break;
					}

				case TrackingLaunchType.eNotification:
					{
						trackingEvent.AddTagValue("altype", "Notification");
						break;
					}
			}

			if (inReferrerURL != null)
			{
				trackingEvent.AddTagValue("arefurl", inReferrerURL);
			}

			if (inPreviousVersion != null)
			{
				trackingEvent.AddTagValue("apver", inPreviousVersion);
			}
			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_NotificationStateChange(string inNotificationName, bool inNotificationState, int inNotificationLimit = -1)
		{
			if (!Enabled(kLevelOptional)) 
			{			
				return;
			}
			var trackingEvent = new TrackingEvent("NotificationStateChange", kLevelOptional);
			trackingEvent.AddTagValue("nname", inNotificationName);
			trackingEvent.AddTagValue("nstate", inNotificationState ? "on" : "off");

			// The default of -1, and any value of zero or below, leaves out the "ntlimit" tag.
			if (inNotificationLimit > 0)
			{
				trackingEvent.AddTagValue("ntlimit", String.Format("{0}",inNotificationLimit));
			}
			AddEventToSession(trackingEvent);

			return;

		}


		//--------------
		public void TrackActivity_ViewItem(EbayItem inItem)
		{
			// See also categories
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("ViewItem", kLevelOptional);

			trackingEvent.AddTagValue("itm", inItem.Id);
			trackingEvent.AddTagValue("leaf", inItem.CategoryId);
			trackingEvent.AddTagValue("curprice", inItem.CurrentPrice.FormattedLong);
			trackingEvent.AddTagValue("shipsiteid", inItem.SiteId.ToString());
			// inItem.IsActive is written as "AAAB" when true and "AAAA" when false.
			trackingEvent.AddTagValue("flag23", inItem.IsActive? "AAAB" : "AAAA");				// Checkout supported - boolean string "AAAB" : "AAAA"
			AddRoverTags(trackingEvent, "roverimp");
			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_WatchItem(EbayItem inItem)
		{
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("WatchItem", kLevelOptional);

			trackingEvent.AddTagValue("itm", inItem.Id);
			trackingEvent.AddTagValue("leaf", inItem.CategoryId);
			trackingEvent.AddTagValue("curprice", inItem.CurrentPrice.FormattedLong);
			trackingEvent.AddTagValue("shipsiteid", inItem.SiteId.ToString());
			AddRoverTags(trackingEvent, "roverimp");
			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_UnwatchItem(EbayItem inItem)
		{
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("UnwatchItem", kLevelOptional);

			trackingEvent.AddTagValue("itm", inItem.Id);
			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_SearchResults(string inItm, string inSqr, int inShit, int inNai, int inNbi, string inCat, string inTcatid, int inCpnip)
		{
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("SearchResults", kLevelOptional);
			trackingEvent.AddTagValue("itm", inItm);
			trackingEvent.AddTagValue("sQr", inSqr);
			trackingEvent.AddTagValue("sHit", inShit.ToString());
			trackingEvent.AddTagValue("nai", inNai.ToString());
			trackingEvent.AddTagValue("nbi", inNbi.ToString());

			trackingEvent.AddTagValue("cat", inCat);
			trackingEvent.AddTagValue("tcatid", inTcatid);
			trackingEvent.AddTagValue("cpnip", inCpnip.ToString());
			AddRoverTags(trackingEvent, "roverimp");
			AddEventToSession(trackingEvent);

			return;
		}




		//--------------
		public void TrackActivity_LinkClick(string inURLString, bool inUserFollowedLink)
		{
			// Did the user click anything?
			if (!Enabled(kLevelOptional)) return;

			var trackingEvent = new TrackingEvent("LinkClick", kLevelOptional);
			trackingEvent.AddTagValue("lurl", inURLString);
			trackingEvent.AddTagValue("lrid", GetRoverId(EbaySettings.Instance.IsoCodeFromSiteId(EbaySettings.Instance.CurrentSiteId)));
			trackingEvent.AddTagValue("lf", inUserFollowedLink ? "true" : "false");

			AddEventToSession(trackingEvent);

			return;
		}

		//--------------
		public void TrackActivity_ROILaunch(bool isUpgrade)
		{
			if (!Enabled(kLevelRequired)) return;

			// ROI events need both OEM IDs. Without them nothing is recorded, even when the level
			// allows it.
			if ((Mppid != null) && (OemId != null))
			{

			TrackingEvent trackingEvent;
			if (isUpgrade)
			{
				trackingEvent = new TrackingEvent("Install", kLevelRequired);

				AddRoverTags(trackingEvent, "roverimp");
				trackingEvent.AddTagValue("mppid", Mppid);
				trackingEvent.AddTagValue("mlch", "1");
				trackingEvent.AddTagValue("maup", "1");
				trackingEvent.AddTagValue("mfe", "upgrade-core");
			}
			else
			{
				trackingEvent = new TrackingEvent("Launch", kLevelRequired);
				AddRoverTags(trackingEvent, "roverimp");
				trackingEvent.AddTagValue("mppid", Mppid);
				trackingEvent.AddTagValue("mlch", "1");
				trackingEvent.AddTagValue("mfe", "first-launch-core");

			}
				AddEventToSession(trackingEvent);
			}

			return;
		}

		//--------------
		public void TrackActivity_ROIUserSignIn()
		{
			if (!Enabled(kLevelRequired)) return;

			if ((Mppid != null) && (OemId != null))
			{
				var trackingEvent = new TrackingEvent("SignInSuccess", kLevelRequired);

				AddRoverTags(trackingEvent, "roverimp");
				trackingEvent.AddTagValue("mppid", Mppid);
				trackingEvent.AddTagValue("mafs", "1");
				trackingEvent.AddTagValue("mfe", "activate-core");

				AddEventToSession(trackingEvent);
			}
		}

		//--------------
		public void TrackActivity_ROIBidState(EbayItem inItem, string inTransactionID, string inType, string inRoverROIUrl)
		{
			if (!Enabled(kLevelRequired)) return;

			if ((Mppid != null) && (OemId != null))
			{
				var bidStateEvent = new TrackingEvent("BidState", kLevelRequired);

				AddRoverTags(bidStateEvent, "roverimp");
				bidStateEvent.AddTagValue("mppid", Mppid);
				bidStateEvent.AddTagValue("itm", inItem.Id);
				bidStateEvent.AddTagValue("shipsiteid", inItem.SiteId.ToString());
				bidStateEvent.AddTagValue("leaf", inItem.CategoryId);
				bidStateEvent.AddTagValue("curprice", inItem.CurrentPrice.FormattedLong);
				AddEventToSession(bidStateEvent);


				// The second event has no rover tags or mppid; it carries only the ROI command and
				// URL. With the limit of 1, each of the two events goes out as its own package.
				var roiEvent = new TrackingEvent("ROIEvent", kLevelRequired);

				roiEvent.AddTagValue("rvrcmd", "roverroi");
				roiEvent.AddTagValue("ru", inRoverROIUrl);
				AddEventToSession(roiEvent);
			}

			return;
		}

		//--------------
		protected static int testCounter;
		public void TestROIEvents()
		{
			// Each call moves one step through a cycle of three: first launch, upgrade, sign-in,
			// then back to the first.
			if (testCounter == 0)
			{
				TrackActivity_ROILaunch(false);			// state : none
				testCounter++;
			}
			else if (testCounter == 1)
			{
				TrackActivity_ROILaunch(true);			// state : first launch
				testCounter++;
			}
			else if (testCounter == 2)
			{
				TrackActivity_ROIUserSignIn();			// state : signin
				testCounter = 0;
			}
			return;
		}
	}
//--------------------------------
}
