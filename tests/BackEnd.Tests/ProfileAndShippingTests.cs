/*
 * Checks seller profile lookups through RecentUserManager, and shipping-service names, pickup
 * flags and region tests through ShippingServiceManager and ShippingLocationSet, against the
 * marketplace server that TestHost starts. Profile turns the manager's callback into a blocking
 * wait, so each assertion reads a finished lookup. The profile test shows that a repeat lookup of
 * the same user is answered from the recent list. It only reaches the server again after that list
 * is cleared. It edits the server's record for bob and restores it in finally, so other tests in
 * the shared collection see the original score.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.DataManagers;
using Windows.Storage;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 9 and 22: seller profiles and recent users; shipping service names and regions.</summary>
    [Collection("BackEnd")]
    public class ProfileAndShippingTests
    {
        public ProfileAndShippingTests()
        {
            // Touching TestHost runs its static constructor once for the whole run; Start itself
            // is empty.
            TestHost.Start();
        }

        private static RecentUserManagerEventArgs Profile(EbayUser user)
        {
            // TrySetResult ignores any second callback, and the ten-second Wait fails the test
            // instead of hanging when no callback comes.
            var done = new TaskCompletionSource<RecentUserManagerEventArgs>();
            RecentUserManager.Instance.GetUserProfile(user, e => done.TrySetResult(e));
            Assert.True(done.Task.Wait(10000));
            return done.Task.Result;
        }

        [Fact]
        public void SellerProfilesComeFromTheServiceThenFromTheRecentList()
        {
            TestHost.SignIn("alice", "alice-pass");
            // Clearing first makes bob's lookup reach the server instead of reusing an entry left
            // by an earlier test.
            RecentUserManager.Instance.ClearRecentUserList();
            var bob = new EbayUser(null) { Username = "bob" };
            // A null Response is the success case: the lookup fills the passed EbayUser in place,
            // which is why the asserts below read bob itself.
            Assert.Null(Profile(bob).Response);
            Assert.Equal(2210, bob.Score);
            Assert.Equal(99.5, bob.FeedbackRate);
            Assert.Equal(90, bob.Positive1MO);
            Assert.Equal(new DateTime(2004, 11, 2), bob.UserSince.Value.Date);

            var data = TestHost.Marketplace.State.Users["bob"].Data;
            // Raising the server's score to 2211 lets the test tell a cached answer (2210) from a
            // fresh one (2211).
            data.SetAttributeValue("feedbackScore", 2211);
            try
            {
                var again = new EbayUser(null) { Username = "bob" };
                Profile(again);
                // Still 2210 while the server says 2211, so this profile came from the recent
                // list, image and registration site included.
                Assert.Equal(2210, again.Score);
                Assert.Equal(bob.UserImageUrl, again.UserImageUrl);
                Assert.Equal(bob.UserRegistrationSite, again.UserRegistrationSite);
                RecentUserManager.Instance.ClearRecentUserList();
                Profile(again);
                // With the list cleared, the same lookup now goes to the server and picks up 2211.
                Assert.Equal(2211, again.Score);
            }
            finally
            {
                // Runs even when an assert above fails, so later tests see 2210 again.
                data.SetAttributeValue("feedbackScore", 2210);
            }

            // An unknown user name gives a non-null Response, the error path of the callback.
            Assert.NotNull(Profile(new EbayUser(null) { Username = "nobody" }).Response);
        }

        [Fact]
        public async Task ShippingServicesComeFromTheShippedFilesAndCanBeRebuilt()
        {
            var manager = ShippingServiceManager.Instance;
            // Lookups go both ways per site: code to display name here, display name back to code
            // on the next line.
            Assert.Equal("USPS Priority Mail", manager.ShippingNameFromShippingService("USPSPriority", EbaySiteId.US));
            Assert.Equal("UK_CollectInPerson", manager.ShippingServiceFromShippingName("Collection in person", EbaySiteId.UK));
            Assert.True(manager.IsLocalPickupShippingService("Collection in person", EbaySiteId.UK));
            Assert.False(manager.IsLocalPickupShippingService("USPS Priority Mail", EbaySiteId.US));
            // An unknown code comes back unchanged instead of null or empty.
            Assert.Equal("Unknown", manager.ShippingNameFromShippingService("Unknown", EbaySiteId.DE));
            // A region such as Europe or Worldwide is expanded to country codes when a country is
            // tested.
            Assert.True(ShippingLocationSet.InitWithLocationArray(new[] { "Europe" }).ContainsCountry("DE"));
            Assert.False(ShippingLocationSet.InitWithLocationArray(new[] { "Asia" }).ContainsCountry("DE"));
            Assert.True(ShippingLocationSet.InitWithLocationArray(new[] { "Worldwide" }).ContainsCountry("US"));

            string rebuilt = Path.Combine(ApplicationData.Current.LocalFolder.Path, "SiteShipping.bin");
            // Deleting the local copy first means the wait below can only pass once the rebuild
            // writes a new file.
            File.Delete(rebuilt);
            manager.BuildANewSiteShippingFile();
            // The file is awaited by polling instead of assumed after the call; the 300 ms delay
            // leaves time for writing to end before its size is read.
            TestHost.Until(() => File.Exists(rebuilt));
            await Task.Delay(300);
            // The rebuilt file must be the same size as the one shipped beside the tests, and
            // lookups must still work afterwards.
            Assert.Equal(new FileInfo(Path.Combine(AppContext.BaseDirectory, "SiteShipping.bin")).Length, new FileInfo(rebuilt).Length);
            Assert.Equal("Abholung", manager.ShippingNameFromShippingService("DE_Pickup", EbaySiteId.DE));
        }
    }
}
