/*
 * Keeps one static settings object in two halves. The application half is deserialized with
 * DataContractSerializer from the settings file under the install path. The preference half is
 * read from the local folder into a new EbaySettingsPrefs. Getters read the preference object
 * directly. Setters either save in the background themselves or leave saving to the caller's
 * savePrefs flag. Site lookups search the Sites list on every call, by id, global id or trading
 * site code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay
{
    /// <summary>
    /// The settings singleton: the service endpoints (ApiSettings), the application's identity, the
    /// site table and the error languages, read from the settings file in the install folder, and the
    /// user's preferences (EbaySettingsPrefs), kept in the local folder.
    /// </summary>
    [DataContract]
    public class EbaySettings : ApiSettings
    {
        public const string kSettingsFile = "EbaySettings.xml";
        public const string kPrefsFile = "EbaySettingsPrefs.bin";
        public const string kSiteShippingFile = "SiteShipping.bin";
        public const string kShippingRegionMappingFile = "ShippingRegionMapping.plist";

        /// <summary>
        /// Assigned only in InstanceCreator, so it is set for any instance obtained from there.
        /// Every user and site property reads from it, and the same object serves as the lock for
        /// saves.
        /// </summary>
        private EbaySettingsPrefs _prefs;

        private static EbaySettings _instance;
        public static EbaySettings Instance { get { return _instance; } }

        /// <summary>
        /// Loads the settings file and the saved preferences once; a missing preferences file starts
        /// with fresh ones on the first site.
        /// </summary>
        public static EbaySettings InstanceCreator()
        {
            // Only the first call loads anything. Later calls return the same object, and Instance
            // stays null until this has run.
            if (_instance == null)
            {
                using (var stream = File.OpenRead(Windows.ApplicationModel.Package.Current.InstalledLocation.Path + kSettingsFile))
                {
                    // DataContractSerializer does not run constructors, so only DataMember
                    // properties are set here. That is why _prefs is created explicitly just
                    // after.
                    _instance = (EbaySettings)new DataContractSerializer(typeof(EbaySettings)).ReadObject(stream);
                }
                _instance._prefs = new EbaySettingsPrefs();
                // Blocking on the read means callers get settings whose preferences are already
                // loaded.
                FileUtility.ReadFromLocalFolderAsync(_instance._prefs, kPrefsFile).Wait();
                // Unknown means no site came back from the preferences. The fallback indexes
                // Sites[0], so a settings file with an empty site list throws here.
                if (_instance._prefs.SiteId == EbaySiteId.Unknown)
                    _instance._prefs.SiteId = _instance.Sites[0].Id;
            }
            return _instance;
        }

        #region Application settings
        [DataMember]
        public string AppId { get; set; }

        [DataMember]
        public string DevId { get; set; }

        [DataMember]
        public string CertId { get; set; }

        [DataMember]
        public string MtsAppId { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        [DataMember]
        public string ApplicationVersion { get; set; }

        [DataMember]
        public string DealBlastFeedUrl { get; set; }

        [DataMember]
        public List<EbaySite> Sites { get; set; }

        [DataMember]
        public ErrorLanguages ErrorLanguages { get; set; }
        #endregion

        #region Site
        /// <summary>
        /// Setting another site saves it and publishes EbayEvents.SiteChanged.
        /// </summary>
        public EbaySiteId CurrentSiteId
        {
            get { return _prefs.SiteId; }
            set
            {
                // Assigning the current value returns without saving or publishing, so SiteChanged
                // fires only on a real change.
                if (_prefs.SiteId == value)
                    return;
                _prefs.SiteId = value;
                // The save is not awaited, so SiteChanged is published while the write may still
                // be running.
                SavePrefsInBackground();
                EbayEvents.PublishSiteChanged(this);
            }
        }

        /// <summary>
        /// Null when no entry in Sites has the current site id.
        /// </summary>
        public EbaySite CurrentSite { get { return Sites.Find(s => s.Id == CurrentSiteId); } }

        /// <summary>
        /// The error language code of the current site's culture, or an empty string.
        /// </summary>
        public string ChosenSiteErrorLanguage { get { return ErrorLanguages.FindCode(CurrentSite.CultureName) ?? string.Empty; } }

        public string IsoCodeFromSiteId(EbaySiteId siteId)
        {
            var site = Sites.Find(s => s.Id == siteId);
            // Null when no site has that id. Find returns the first match, so duplicate ids
            // resolve to the earliest entry.
            return site == null ? null : site.IsoCode;
        }

        public EbaySiteId SiteIdFromGlobalId(string globalId)
        {
            var site = Sites.Find(s => s.GlobalId == globalId);
            // Unknown when no site has that global id.
            return site == null ? EbaySiteId.Unknown : site.Id;
        }

        public EbaySiteId SiteIdFromSiteCode(string siteCode)
        {
            var site = Sites.Find(s => s.TradingSiteCode == siteCode);
            // Unknown when no site has that trading site code.
            return site == null ? EbaySiteId.Unknown : site.Id;
        }
        #endregion

        #region User preferences
        public string UserName { get { return _prefs.UserName; } }

        public string UserAuthTokenIaf { get { return _prefs.UserAuthTokenIAF; } }

        public string UserTradingUid { get { return _prefs.UserTradingUid; } }

        public string MediaPlexId { get { return _prefs.MediaPlexId; } }

        public bool HasAUserSignedIn { get { return _prefs.HasAUserSignedIn; } }

        public EbayLocations UserLocation { get { return _prefs.UserLocation; } }

        /// <summary>
        /// Made and saved the first time it is read.
        /// </summary>
        public string UniqueDeviceId
        {
            get
            {
                // A null or empty id both cause a new GUID. The id is returned before the
                // background save has necessarily written it.
                if (string.IsNullOrEmpty(_prefs.UniqueDeviceID))
                {
                    _prefs.UniqueDeviceID = Guid.NewGuid().ToString();
                    SavePrefsInBackground();
                }
                return _prefs.UniqueDeviceID;
            }
        }

        /// <summary>
        /// Saves the preferences on a worker thread, one save at a time.
        /// </summary>
        public Task SavePrefsInBackground()
        {
            // Task.Run moves the blocking Wait onto a pool thread. Because of the lock, a site
            // change and a new device id saved close together write the file in turn rather than
            // at the same time.
            return Task.Run(() =>
            {
                lock (_prefs)
                {
                    FileUtility.WriteToLocalFolderAsync(_prefs, kPrefsFile).Wait();
                }
            });
        }

        public void ClearEbayUserSettings(bool savePrefs)
        {
            // ClearUserSettings always runs because it sits to the left of &&. The save happens
            // only when it returns true and savePrefs is set.
            if (_prefs.ClearUserSettings() && savePrefs)
                SavePrefsInBackground();
        }

        public void UpdateEbayUserPreferences(string userName, string iafToken, bool savePrefs)
        {
            _prefs.UserName = userName;
            _prefs.UserAuthTokenIAF = iafToken;
            // Every call marks a user as signed in, whether or not the preferences are saved.
            _prefs.HasAUserSignedIn = true;
            if (savePrefs)
                SavePrefsInBackground();
        }

        /// <summary>
        /// This overload never saves. The trading id and location reach the file only with a later
        /// save.
        /// </summary>
        public void UpdateEbayUserPreferences(string msuuid, string country, string postalCode, bool testedForSearch)
        {
            _prefs.UserTradingUid = msuuid;
            _prefs.UserLocation.UpdateLocationFromTrading(country, postalCode, testedForSearch);
        }

        /// <summary>
        /// Unlike the other overloads, this one always saves.
        /// </summary>
        public void UpdateEbayUserPreferences(string mediaPlexId)
        {
            _prefs.MediaPlexId = mediaPlexId;
            SavePrefsInBackground();
        }
        #endregion
    }
}
