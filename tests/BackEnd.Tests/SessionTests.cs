/*
 * Tests SignedInUserManager's sign-in, sign-out, error, cancel and restore paths, and how
 * EbaySettings tracks the user's location per site. The class shares the back end's one signed-in
 * state with other test classes. Dispose therefore waits for any sign-in still running, signs out,
 * clears errors and puts the site back to US after every test. SavedPrefs reads the preferences
 * file into a new EbaySettingsPrefs, so a test can see what was written to disk. Handlers are
 * added before a try and removed in finally, so a failed test leaves no subscriber on the static
 * events.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using eBay.Common.eBay;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.AddressBook;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.Utilities;
using eBay.Common.Shared.Utilities;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 1 and 2: sign-in, sign-out, restore, cancel, bad password; location per site.</summary>
    [Collection("BackEnd")]
    public class SessionTests : IDisposable
    {
        private static SignedInUserManager Users { get { return SignedInUserManager.Instance; } }

        public SessionTests()
        {
            TestHost.Start();
        }

        public void Dispose()
        {
            // Waiting first makes the sign-out run after any sign-in a test started has settled.
            TestHost.Until(() => !Users.IsSigningIn);
            Users.SignOut();
            Users.ClearErrors();
            // One test switches sites; resetting here keeps the next test on the US site.
            EbaySettings.Instance.CurrentSiteId = EbaySiteId.US;
        }

        private static async Task<EbaySettingsPrefs> SavedPrefs()
        {
            var prefs = new EbaySettingsPrefs();
            await FileUtility.ReadFromLocalFolderAsync(prefs, EbaySettings.kPrefsFile);
            return prefs;
        }

        [Fact]
        public async Task SignInFillsTheUserAndSignOutClearsIt()
        {
            bool signedIn = false, ready = false;
            string signedOutToken = null;
            EventHandler<EventArgs> onSignedIn = (s, e) => signedIn = true, onReady = (s, e) => ready = true;
            EventHandler<SignOutEventArgs> onSignedOut = (s, e) => signedOutToken = e.Token;
            EbayEvents.SignedIn += onSignedIn;
            EbayEvents.SignedInUserReady += onReady;
            EbayEvents.SignedOut += onSignedOut;
            try
            {
                // Typed as Alice but read back as alice, so the stored user name is the one the
                // sign-in returns, not the typed form.
                TestHost.SignIn("Alice", "alice-pass");
                TestHost.Until(() => ready);
                Assert.True(signedIn);
                Assert.Equal("alice", Users.CurrentEbayUser.Username);
                Assert.Equal("u-1001", EbaySettings.Instance.UserTradingUid);
                var location = EbaySettings.Instance.UserLocation;
                Assert.Equal("95125", location.PostalCodeTestedForSearch);
                Assert.Equal("US", location.LocationFromAddressBook.Country);
                string token = EbaySettings.Instance.UserAuthTokenIaf;
                // The token reaches the prefs file some time after sign-in, so the file is read
                // again on each poll, blocking through Result.
                TestHost.Until(() => SavedPrefs().Result.UserAuthTokenIAF == token);
                Assert.Equal("alice", (await SavedPrefs()).UserName);

                Users.SignOut();
                Assert.False(Users.IsSignedIn);
                // The SignedOut event carries the token of the session that just ended.
                Assert.Equal(token, signedOutToken);
                Assert.Null(Users.CurrentEbayUser);
                // On sign-out the saved token becomes an empty string, not null.
                TestHost.Until(() => SavedPrefs().Result.UserAuthTokenIAF == "");
            }
            finally
            {
                EbayEvents.SignedIn -= onSignedIn;
                EbayEvents.SignedInUserReady -= onReady;
                EbayEvents.SignedOut -= onSignedOut;
            }
        }

        [Fact]
        public void WrongPasswordRaisesTheSignInError()
        {
            bool failed = false;
            EventHandler<EventArgs> onError = (s, e) => failed = true;
            Users.SignInErrorOccurred += onError;
            try
            {
                // Calls the manager directly instead of TestHost.SignIn, whose wait for a
                // signed-in user could never pass.
                Users.SignIn("alice", "wrong");
                TestHost.Until(() => failed);
                Assert.False(Users.IsSignedIn);
                Assert.Equal("The user ID or password you entered is incorrect.", Users.SignInError);
                // An API call made without a valid session is reported as an expired sign-in.
                Assert.StartsWith("Your sign-in has expired.", EbayErrorHelper.GetUserFriendlyApiErrorMessage(TestHost.Send<GetAddressesResponse>(new GetAddressesRequest())));
            }
            finally
            {
                Users.SignInErrorOccurred -= onError;
            }
        }

        [Fact]
        public void CancelledSignInDropsTheReply()
        {
            bool cancelled = false;
            EventHandler<EventArgs> onCancel = (s, e) => cancelled = true;
            EbayEvents.SignInCancelled += onCancel;
            try
            {
                Users.SignIn("alice", "alice-pass");
                // Cancelling raises SignInCancelled and ends IsSigningIn before the call returns.
                Users.CancelSignIn();
                Assert.True(cancelled);
                Assert.False(Users.IsSigningIn);
                // The pause gives the dropped reply time to arrive; it must still not sign alice
                // in.
                System.Threading.Thread.Sleep(1000);
                Assert.False(Users.IsSignedIn);

                Users.SignIn("alice", "alice-pass");
                Users.CancelSignIn();
                // A sign-in started after a cancel is not undone by it: bob ends up signed in, not
                // alice.
                Users.SignIn("bob", "bob-pass");
                TestHost.Until(() => Users.IsSignedIn);
                Assert.Equal("bob", Users.CurrentUserName);
                TestHost.SignIn("alice", "alice-pass");
            }
            finally
            {
                EbayEvents.SignInCancelled -= onCancel;
            }
        }

        [Fact]
        public void AStartWithASavedTokenRestoresTheSession()
        {
            TestHost.SignIn("bob", "bob-pass");
            bool signedIn = false;
            EventHandler<EventArgs> onSignedIn = (s, e) => signedIn = true;
            EbayEvents.SignedIn += onSignedIn;
            // Clearing the private singleton field makes InstanceCreator build a new manager, as
            // at a fresh start with bob's token saved.
            var field = typeof(SignedInUserManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                field.SetValue(null, null);
                var restored = SignedInUserManager.InstanceCreator;
                // No wait precedes this check, so SignedIn must already have fired by the time
                // InstanceCreator returns.
                Assert.True(signedIn);
                Assert.Equal("bob", restored.CurrentEbayUser.Username);
                Assert.True(restored.IsSignedIn);
            }
            finally
            {
                EbayEvents.SignedIn -= onSignedIn;
            }
        }

        [Fact]
        public void AnInvalidPostalCodeIsNotUsedForSearch()
        {
            TestHost.SignIn("dave", "dave-pass");
            // dave's postal codes fail the search check from both sources, the trading record and
            // the address book.
            TestHost.Until(() => !EbaySettings.Instance.UserLocation.LocationFromTrading.TestedForSearch
                && !EbaySettings.Instance.UserLocation.LocationFromAddressBook.TestedForSearch);
            Assert.False(EbaySettings.Instance.UserLocation.IsPostalCodeTestedForSearch);
        }

        [Fact]
        public void ASiteChangeChecksThePostalCodeForTheNewSite()
        {
            TestHost.SignIn("alice", "alice-pass");
            TestHost.Until(() => EbaySettings.Instance.UserLocation.IsPostalCodeTestedForSearch);
            // Switching to UK clears the tested flag at once; back on US the check runs again and
            // passes after a wait.
            EbaySettings.Instance.CurrentSiteId = EbaySiteId.UK;
            Assert.False(EbaySettings.Instance.UserLocation.IsPostalCodeTestedForSearch);
            EbaySettings.Instance.CurrentSiteId = EbaySiteId.US;
            TestHost.Until(() => EbaySettings.Instance.UserLocation.IsPostalCodeTestedForSearch);
        }
    }
}
