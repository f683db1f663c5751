/*
 * Tests remote device configuration (DcsManager), marketplace time (TimeManager) and usage
 * tracking (TrackingManager) against the test host. Several tests reach private members by
 * reflection. They reset the DcsManager singleton, read the TrackingManager's unsent-session list,
 * and build non-singleton TrackingManager instances. Configuration overrides and URL changes are
 * always undone in finally blocks, because the managers are shared by every test in the
 * collection. Most tests first wait for the configuration to load, since tracking depends on the
 * tracking level it supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using eBay.Common.eBay;
using eBay.Common.eBay.API.Models.Tracking;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.DataManagers;
using eBay.Common.Shared.Utilities;
using Windows.UI.ViewManagement;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 19, 20 and 21: remote configuration, marketplace time, usage tracking.</summary>
    [Collection("BackEnd")]
    public class ConfigurationTimeTrackingTests
    {
        public ConfigurationTimeTrackingTests()
        {
            TestHost.Start();
        }

        [Fact]
        public async Task DcsSwitchesComeFromTheServiceAndAreKeptForTheNextStart()
        {
            // The fetched switches are only checked after the first successful load.
            TestHost.Until(() => DcsManager.Instance.HasManagerBeenSuccessful);
            var dcs = DcsManager.Instance;
            Assert.True(dcs.IsDealsEnabled && dcs.IsPopularSearchesEnabled && dcs.IsMecEnabled && dcs.IsSellingEnabled);
            Assert.False(dcs.IsLargeImagesEnabled);
            Assert.Equal(TrackingLevelType.All, dcs.TrackingLevel);
            Assert.Equal("v3", dcs.AutofillVersion);

            string url = EbaySettings.Instance.DeviceConfigurationUrl;
            // The unreachable URL is paired with clearing the private static _instance, so
            // InstanceCreator builds a fresh manager that cannot fetch.
            EbaySettings.Instance.DeviceConfigurationUrl = url + "-offline";
            DcsManager next;
            try
            {
                typeof(DcsManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                next = await DcsManager.InstanceCreator();
                TestHost.Until(() => !next.IsDataLoading);
                // The fetch fails, yet the fresh manager still reports deals enabled and autofill
                // "v3", so values saved from the earlier successful load are restored.
                Assert.False(next.HasManagerBeenSuccessful);
                Assert.True(next.IsDealsEnabled);
                Assert.Equal("v3", next.AutofillVersion);
            }
            finally
            {
                // The real URL is restored even if an assert above throws.
                EbaySettings.Instance.DeviceConfigurationUrl = url;
            }
            // Ringing the alarm callback by hand makes the fresh manager fetch again, now from the
            // restored URL, and it succeeds.
            next.AlarmRangCallback(null);
            TestHost.Until(() => next.HasManagerBeenSuccessful);
        }

        [Fact]
        public void DcsOverridesWinOverTheFetchedValues()
        {
            TestHost.Until(() => DcsManager.Instance.HasManagerBeenSuccessful);
            var dcs = DcsManager.Instance;
            try
            {
                // Overrides are registered under an owner object. A string "yes" still reads as
                // enabled, and "mts" overrides the tracking level.
                dcs.SetOverrides(this, new Dictionary<string, object> { { "deals", false }, { "mts", TrackingLevelType.Required }, { "popular", "yes" } });
                Assert.False(dcs.IsDealsEnabled);
                Assert.True(dcs.IsPopularSearchesEnabled);
                Assert.Equal(TrackingLevelType.Required, dcs.TrackingLevel);
                Assert.True(dcs.IsOverrideSet("deals"));
            }
            finally
            {
                // Passing null removes this owner's overrides, after which deals fall back to the
                // fetched value of true.
                dcs.SetOverrides(this, null);
            }
            Assert.True(dcs.IsDealsEnabled);
        }

        [Fact]
        public void TimeManagerFollowsTheMarketplaceClock()
        {
            var time = TimeManager.Instance;
            // The condition holds only once the manager's time runs more than 80 minutes ahead of
            // the machine clock, showing that the marketplace's offset has been applied.
            TestHost.Until(() => time.GetEbayLocalTimeUtcNow() - DateTime.UtcNow > TimeSpan.FromMinutes(80));
            DateTime marketNow = TestHost.Marketplace.Now;
            Assert.InRange(time.GetEbayLocalTimeUtcNow() - marketNow, TimeSpan.FromSeconds(-30), TimeSpan.FromSeconds(30));
            // A timestamp two hours after market time yields about 120 minutes left; the range
            // allows a minute either way.
            Assert.InRange(time.GetEbayTimeLeftFromEbayTimestamp(marketNow.AddHours(2)), TimeSpan.FromMinutes(119), TimeSpan.FromMinutes(121));
            // Machine time plus 30 minutes is still in the past by marketplace time, because the
            // offset is over 80 minutes.
            Assert.True(time.IsEbayTimeInThePast(DateTime.UtcNow.AddMinutes(30)));
        }

        /// <summary>
        /// Reads the private ListOfUnsentTrackingSessions property by reflection, so callers see
        /// the manager's own list and not a copy made here.
        /// </summary>
        private static List<TrackingSessionPackage> Unsent(TrackingManager tracking)
        {
            return (List<TrackingSessionPackage>)typeof(TrackingManager)
                .GetProperty("ListOfUnsentTrackingSessions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tracking);
        }

        [Fact]
        public async Task TrackingEventsAreUploadedAndTheRoverCookieKept()
        {
            TestHost.Until(() => DcsManager.Instance.HasManagerBeenSuccessful);
            TrackingManager.Instance.TrackActivity_PageLoad("UploadedPage", ApplicationViewState.Filled);
            var sessions = TestHost.Marketplace.State.TrackingSessions;
            // The sessions are copied with ToList before searching, so the check runs over a
            // snapshot.
            TestHost.Until(() => sessions.ToList().Any(s => s.ToString().Contains("UploadedPage")));
            // This is the cookie the marketplace issued for this device id. The settings must
            // adopt it as MediaPlexId, and it must also reach the saved prefs file.
            string cookie = TestHost.Marketplace.State.RoverCookies[EbaySettings.Instance.UniqueDeviceId];
            TestHost.Until(() => EbaySettings.Instance.MediaPlexId == cookie);
            var prefs = new EbaySettingsPrefs();
            // A null result from ReadFromLocalFolderAsync means the read succeeded.
            TestHost.Until(() => FileUtility.ReadFromLocalFolderAsync(prefs, EbaySettings.kPrefsFile).Result == null && prefs.MediaPlexId == cookie);
        }

        [Fact]
        public async Task EventsWaitingForATrackingLevelAreSavedAndRestored()
        {
            // The non-public constructor gives a separate manager, not the singleton. The event it
            // records stays queued as unsent, as Assert.Single confirms.
            var waiting = (TrackingManager)Activator.CreateInstance(typeof(TrackingManager), true);
            waiting.TrackActivity_PageLoad("WaitingPage", ApplicationViewState.Snapped);
            Assert.Single(Unsent(waiting));
            await waiting.SaveTrackingDataAsync();
            // A second fresh instance loads what the first one saved, so the queued event survives
            // a restart.
            var restored = (TrackingManager)Activator.CreateInstance(typeof(TrackingManager), true);
            await restored.RestoreTrackingDataAsync();
            Assert.Contains(Unsent(restored), p => p.EventList.Any(e => e.ToDebugString().Contains("WaitingPage")));
        }

        [Fact]
        public async Task TrackingLevelNoneDropsTheEvents()
        {
            var tracking = TrackingManager.Instance;
            try
            {
                // The level "none" is given as a string override.
                DcsManager.Instance.SetOverrides(this, new Dictionary<string, object> { { "mts", "none" } });
                tracking.TrackActivity_PageLoad("DroppedPage", ApplicationViewState.Snapped);
                await tracking.SaveTrackingDataAsync();
                Assert.Empty(Unsent(tracking));
                // The half-second wait gives any upload time to arrive before the marketplace is
                // checked for the dropped page.
                await Task.Delay(500);
                Assert.DoesNotContain(TestHost.Marketplace.State.TrackingSessions.ToList(), s => s.ToString().Contains("DroppedPage"));
            }
            finally
            {
                DcsManager.Instance.SetOverrides(this, null);
            }
        }
    }
}
