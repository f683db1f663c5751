/*
 * Tests the local helpers the UI relies on: value converters, date formatting, paid-status
 * grouping and error message mapping. It also covers logging, network status, alarms, hashing and
 * encoding, local file storage and saved settings. Most tests call a helper directly and compare
 * its output. Error mapping is tested on responses parsed from handcrafted XML. Tests that change
 * shared singletons (the logger, the alarm timer, saved settings) restore what they changed or
 * clear what they wrote. File helpers report failure by returning an exception and success by
 * returning null, and the tests assert on that return value.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using eBay.Common.eBay;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.Utilities;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using Windows.UI.Xaml;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Job 24: the local helpers the UI uses.</summary>
    [Collection("BackEnd")]
    public class LocalHelpersTests
    {
        public LocalHelpersTests()
        {
            TestHost.Start();
        }

        [Fact]
        public void TimeLeftConverterPicksTheTextForEachSpan()
        {
            var converter = new TimeSpanToTimeLeftStringConverter();
            // Days and hours are shown while minutes are dropped. With zero hours, "2d 0h 20m"
            // becomes just "2d".
            Assert.Equal("2d 3h", converter.Convert(new TimeSpan(2, 3, 20, 0), null, null, null));
            Assert.Equal("2d", converter.Convert(new TimeSpan(2, 0, 20, 0), null, null, null));
            Assert.Equal("5h 7m", converter.Convert(new TimeSpan(5, 7, 0), null, null, null));
            // Under an hour, only minutes are shown by default. Passing true as the parameter adds
            // seconds, giving "12m 30s".
            Assert.Equal("12m", converter.Convert(new TimeSpan(0, 12, 30), null, null, null));
            Assert.Equal("12m 30s", converter.Convert(new TimeSpan(0, 12, 30), null, true, null));
            // Under a minute, the text is "< 1m", or the seconds when the parameter is true.
            Assert.Equal("< 1m", converter.Convert(TimeSpan.FromSeconds(40), null, null, null));
            Assert.Equal("40s", converter.Convert(TimeSpan.FromSeconds(40), null, true, null));
            // A zero span and any value that is not a TimeSpan both give "Ended".
            Assert.Equal("Ended", converter.Convert(TimeSpan.Zero, null, null, null));
            Assert.Equal("Ended", converter.Convert("not a span", null, null, null));
        }

        [Fact]
        public void SiteNameConverterGivesTheSiteNameOrUnavailable()
        {
            var converter = new EbaySiteIdToStringConverter();
            Assert.Equal("United Kingdom", converter.Convert(EbaySiteId.UK, null, null, null));
            // A site with no name gives "Unavailable", while a string instead of a site id gives
            // null.
            Assert.Equal("Unavailable", converter.Convert(EbaySiteId.PL, null, null, null));
            Assert.Null(converter.Convert("UK", null, null, null));
        }

        [Fact]
        public void DateTimeExtFormatsForTheSite()
        {
            var date = new DateTime(2024, 1, 5, 15, 7, 9, 123, DateTimeKind.Utc);
            // The ISO 8601 text keeps milliseconds and marks UTC with "Z".
            Assert.Equal("2024-01-05T15:07:09.123Z", date.ToISO8601());
            Assert.Equal(date.ToLocalTime().ToString("d"), date.EbayToShortestLocalDate());
            // The short date format below depends on the current site, so the site is confirmed to
            // be US first.
            Assert.Equal(EbaySiteId.US, EbaySettings.Instance.CurrentSiteId);
            Assert.Equal(date.ToLocalTime().ToString("MMM. d, yyyy"), date.EbayToShortLocalDate());
        }

        [Fact]
        public void PaidStatusUtilGroupsTheStatuses()
        {
            // A bounced e-check does not count as paid, while payment through a payment service
            // does.
            Assert.False(PaidStatusUtil.GetIsPaidByStatus(PaidStatusType.BuyerECheckBounced));
            Assert.True(PaidStatusUtil.GetIsPaidByStatus(PaidStatusType.PaidWithPayPal));
            Assert.Equal(PaidStatusGenericType.Pending, PaidStatusUtil.GetPaidGenericStatusByStatus(PaidStatusType.PaymentPending));
            Assert.Equal(PaidStatusGenericType.Refunded, PaidStatusUtil.GetPaidGenericStatusByStatus(PaidStatusType.Refunded));
            Assert.Equal(PaidStatusGenericType.None, PaidStatusUtil.GetPaidGenericStatusByStatus(PaidStatusType.None));
        }

        /// <summary>
        /// Builds a failure response with a single error whose code and parameter value can be
        /// chosen. Parsing it with ReadDataFromStream lets the error helper be tested without the
        /// service.
        /// </summary>
        private static EbayTradingResponse TradingError(string code, string paramValue = "")
        {
            var xml = "<GetItemResponse xmlns=\"urn:ebay:apis:eBLBaseComponents\"><Ack>Failure</Ack><Errors>" +
                "<ShortMessage>s</ShortMessage><LongMessage>Service text.</LongMessage><ErrorCode>" + code + "</ErrorCode>" +
                "<SeverityCode>Error</SeverityCode><ErrorParameters ParamID=\"0\"><Value>" + paramValue + "</Value></ErrorParameters>" +
                "<ErrorClassification>RequestError</ErrorClassification></Errors></GetItemResponse>";
            var response = new GetItemResponse();
            response.ReadDataFromStream(new StreamReader(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xml))), "text/xml");
            return response;
        }

        [Fact]
        public void ErrorHelperMapsServiceErrorsToMessages()
        {
            // Code 35 has its own message, followed by the code with a "T" prefix.
            Assert.Equal("The user ID or password you entered is incorrect. (T35)",
                EbayErrorHelper.GetUserFriendlyApiErrorMessage(TradingError("35")));
            // An unmapped code falls back to the service's long message.
            Assert.Equal("Service text. (T12345)", EbayErrorHelper.GetUserFriendlyApiErrorMessage(TradingError("12345")));
            // Code 36 with the parameter "no.such.key" also falls back to the long message.
            Assert.Equal("Service text. (T36)", EbayErrorHelper.GetUserFriendlyApiErrorMessage(TradingError("36", "no.such.key")));
            Assert.Equal("Service text. (T5)", EbayErrorHelper.GetUserFriendlyApiErrorMessage(TradingError("T5")));
            // For code 79, the parameter value 3 gives the quantity message.
            Assert.Equal("The quantity you entered isn't available. (T79)", EbayErrorHelper.GetUserFriendlyApiErrorMessage(TradingError("79", "3")));
            Assert.Null(EbayErrorHelper.GetUserFriendlyApiErrorMessage(null));
        }

        [Fact]
        public void LoggingManagerWritesToConsoleAndFile()
        {
            var log = LoggingManager.Instance;
            var console = new StringWriter();
            var oldOut = Console.Out;
            Console.SetOut(console);
            try
            {
                log.SetEnableForDstLogger(LoggingDestination.ConsoleLogger, true);
                log.SetEnableForDstLogger(LoggingDestination.FileLogger, true);
                // The level is set to Info, so the Debug line below is filtered out of the console
                // output.
                log.SetLoggingLevelForSrcLogger(LoggingSource.Generic, LoggingLevel.Info);
                log.EnableLogging = true;
                log.Start();
                log.LogGeneric(LoggingLevel.Info, null, "hello log");
                log.LogGeneric(LoggingLevel.Debug, null, "too detailed");
                TestHost.Until(() => LogFileText().Contains("hello log"));
            }
            finally
            {
                // Logging is switched off and suspended, and the console restored, even if the
                // wait fails.
                log.EnableLogging = false;
                log.Suspend();
                Console.SetOut(oldOut);
            }
            // When the class is null, the console line carries the "unspecified class" prefix.
            Assert.Contains("unspecified class-> hello log", console.ToString());
            Assert.DoesNotContain("too detailed", console.ToString());
        }

        /// <summary>
        /// Returns the log file text, or an empty string on any IOException, such as a missing
        /// file. FileShare.ReadWrite allows the read while the logger may still hold the file open,
        /// and the empty string lets the polling condition retry.
        /// </summary>
        private static string LogFileText()
        {
            try
            {
                using (var stream = new FileStream(LoggingManager.Instance.FileLoggerFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return new StreamReader(stream).ReadToEnd();
            }
            catch (IOException)
            {
                return "";
            }
        }

        [Fact]
        public void NetworkMonitorSeesThisMachineConnected()
        {
            // This test depends on the test machine having a network connection.
            Assert.True(NetworkMonitor.Instance.IsConnected);
            Assert.NotEqual("", NetworkMonitor.Instance.dumpInformation());
        }

        [Fact]
        public async Task AlarmManagerRingsAddedAlarmsOnItsTimer()
        {
            var alarms = AlarmManager.InstanceCreator();
            // The private timer is found by reflection, and its interval is cut to 50 ms so the
            // alarm rings within the 5-second wait.
            var timer = (DispatcherTimer)typeof(AlarmManager).GetField("_timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(alarms);
            timer.Interval = TimeSpan.FromMilliseconds(50);
            var rang = new TaskCompletionSource<string>();
            bool removedRang = false;
            Assert.True(alarms.Add("test-kept", e => rang.TrySetResult(e.Identfier), 1));
            // Adding an id that is already present returns false, and so does an interval of 0.
            Assert.False(alarms.Add("test-kept", e => { }, 1));
            Assert.False(alarms.Add("test-bad", e => { }, 0));
            alarms.Add("test-removed", e => removedRang = true, 1);
            // An alarm removed before the timer starts must never ring, as the final assert
            // checks.
            alarms.Remove("test-removed");
            alarms.Start();
            // WhenAny returns the delay task if the alarm has not rung within 5 seconds, which
            // fails this assert.
            Assert.Same(rang.Task, await Task.WhenAny(rang.Task, Task.Delay(5000)));
            Assert.Equal("test-kept", await rang.Task);
            alarms.Remove("test-kept");
            // The alarm is removed and the timer's interval set back to one minute, because the
            // instance may be shared with later tests.
            timer.Interval = TimeSpan.FromMinutes(1);
            Assert.False(removedRang);
        }

        [Fact]
        public void CryptoUtilityHashesEncodesAndMakesRandomData()
        {
            Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", CryptoUtility.GetSHA1Hash("abc"));
            // Verification accepts a hash that differs only in letter case.
            Assert.True(CryptoUtility.VerifySHA1Hash("abc", "QZK+NKCGGWQ6PIVXEFDCBJZQ2J0="));
            Assert.False(CryptoUtility.VerifySHA1Hash("abd", "qZk+NkcGgWq6PiVxeFDCbJzQ2J0="));
            // Bytes become lowercase hex, two digits each.
            Assert.Equal("0aff10", CryptoUtility.ConvertDataToString(new byte[] { 0x0a, 0xff, 0x10 }));
            Assert.Equal("YWJj", CryptoUtility.ConvertStringToBase64String("abc"));
            // An empty string yields null rather than an empty Base64 string.
            Assert.Null(CryptoUtility.ConvertStringToBase64String(""));
            Assert.Equal(16, CryptoUtility.FillWithRandomData(16).Length);
        }

        [Fact]
        public async Task FileUtilityWritesReadsAndDeletes()
        {
            var location = new EbayLocation { Country = "US", PostalCode = "95125", TestedForSearch = true };
            // A location with longer text is written first. The file-length check after the second
            // write then shows that overwriting leaves no bytes of the old content.
            Assert.Null(await FileUtility.WriteToLocalFolderAsync(new EbayLocation { Country = "United States", PostalCode = "95125-0001" }, "location.bin"));
            Assert.Null(await FileUtility.WriteToLocalFolderAsync(location, "location.bin"));
            var written = new MemoryStream();
            location.Write(new BinaryWriter(written));
            Assert.Equal(written.Length, new FileInfo(Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "location.bin")).Length);
            var read = new EbayLocation();
            // Reading with true as the last argument removes the file after reading. The second
            // read therefore returns FileNotFoundException, and deleting afterwards returns an
            // error instead of null.
            Assert.Null(await FileUtility.ReadFromLocalFolderAsync(read, "location.bin", true));
            Assert.Equal("95125", read.PostalCode);
            Assert.IsType<FileNotFoundException>(await FileUtility.ReadFromLocalFolderAsync(read, "location.bin"));
            Assert.NotNull(await FileUtility.DeleteFromLocalFolderAsync("location.bin"));
        }
    
        [Fact]
        public async Task EbaySettingsSavesTheUserAndClearsIt()
        {
            var settings = EbaySettings.Instance;
            // The first call stores user name and token, and the second stores the user id,
            // country and postal code.
            settings.UpdateEbayUserPreferences("saveduser", "token-1", false);
            settings.UpdateEbayUserPreferences("uid-1", "US", "95125", true);
            var deviceId = settings.UniqueDeviceId;
            await settings.SavePrefsInBackground();
            var saved = new EbaySettingsPrefs();
            // A null result means the saved prefs file was read successfully.
            Assert.Null(await FileUtility.ReadFromLocalFolderAsync(saved, EbaySettings.kPrefsFile));
            Assert.Equal("saveduser", saved.UserName);
            Assert.Equal("token-1", saved.UserAuthTokenIAF);
            Assert.True(saved.HasAUserSignedIn);
            Assert.Equal("95125", saved.UserLocation.LocationFromTrading.PostalCode);
            Assert.Equal(deviceId, saved.UniqueDeviceID);

            // Clearing with true leaves an empty token and no location in the saved file, and a
            // null token in memory.
            settings.ClearEbayUserSettings(true);
            await settings.SavePrefsInBackground();
            saved = new EbaySettingsPrefs();
            await FileUtility.ReadFromLocalFolderAsync(saved, EbaySettings.kPrefsFile);
            Assert.Equal("", saved.UserAuthTokenIAF);
            Assert.Null(saved.UserLocation.LocationFromTrading);
            Assert.Null(settings.UserAuthTokenIaf);
        }
    }
}
