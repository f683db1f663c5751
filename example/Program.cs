/*
 * Runs one sign-in round trip against a local marketplace server. Main starts the server, then
 * StartBackEnd builds the back end's singletons. A wait handle is released by either the ready
 * event or the sign-in error event, and Main blocks on it until sign-in settles. Main then reads
 * the signed-in state, the user's location, the marketplace time and the DCS flags, and signs out.
 * The using block disposes the server on every exit path, including the early return after a
 * failed sign-in.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using eBay.Common.eBay;
using eBay.Common.eBay.DataManagers;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using Marketplace;

namespace Example
{
    /// <summary>
    /// Does the app's part: starts the marketplace stand-in on the port of the shipped settings,
    /// creates the back end's managers, signs in as a user of the stand-in's data and prints what
    /// comes back.
    /// </summary>
    public static class Program
    {
        /// <summary>Creates the singletons in the order the back end needs them.</summary>
        public static async Task StartBackEnd()
        {
            LoggingManager.InstanceCreator();
            EbaySettings.InstanceCreator();
            NetworkMonitor.InstanceCreator();
            ToolboxUtility.InstanceCreator();
            AlarmManager.InstanceCreator().Start();
            TimeManager.InstanceCreator();
            (await TrackingManager.InstanceCreator()).TrackActivity_SessionStart(DateTime.Now, true);
            // The DCS and shipping service creators are awaited, so no later manager is created
            // until both have completed.
            await DcsManager.InstanceCreator();
            await ShippingServiceManager.InstanceCreator();
            SearchSuggestionsManager.InstanceCreator();
            FavoriteSearchesManager.InstanceCreator();
            PopularItemsManager.InstanceCreator();
            DealsManager.InstanceCreator();
            PictureUrlManager.InstanceCreator();
            RecentUserManager.InstanceCreator();
            MyEbayWatchManager.InstanceCreator();
            MyEbayBuyBidManager.InstanceCreator();
            MyEbayBuyBestOfferManager.InstanceCreator();
            MyEbayBuyWonManager.InstanceCreator();
            MyEbayBuyLostManager.InstanceCreator();
            MyEbaySellActiveManager.InstanceCreator();
            MyEbaySellScheduledManager.InstanceCreator();
            MyEbaySellSoldManager.InstanceCreator();
            MyEbaySellUnsoldManager.InstanceCreator();
            var signedInUserManager = SignedInUserManager.InstanceCreator;
        }

        public static async Task Main(string[] args)
        {
            // With no arguments the defaults alice and alice-pass are used. A single argument
            // replaces only the user name and keeps the default password.
            string user = args.Length > 0 ? args[0] : "alice";
            string password = args.Length > 1 ? args[1] : "alice-pass";
            using (var marketplace = new MarketplaceServer())
            {
                marketplace.Start(8090);
                await StartBackEnd();

                // The handle is never reset, so whichever event fires first releases the wait, and
                // a later event only sets it again.
                var ready = new ManualResetEventSlim();
                // Both handlers are attached before SignIn is called, so an event raised while
                // SignIn is still running is not missed.
                EbayEvents.SignedInUserReady += (s, e) => ready.Set();
                SignedInUserManager.Instance.SignInErrorOccurred += (s, e) => ready.Set();
                // A session still marked signed in is ended first, so the events that follow
                // belong to this sign-in.
                if (SignedInUserManager.Instance.IsSignedIn)
                    SignedInUserManager.Instance.SignOut();
                SignedInUserManager.Instance.SignIn(user, password);
                // The result of Wait is ignored. After a 20-second timeout the code still goes on,
                // checks HasError and prints whatever state it finds.
                ready.Wait(TimeSpan.FromSeconds(20));

                // On an error the method returns early, and leaving the using block still disposes
                // the marketplace server.
                if (SignedInUserManager.Instance.HasError)
                {
                    Console.WriteLine("Sign-in failed: {0}", SignedInUserManager.Instance.SignInError);
                    return;
                }
                var location = EbaySettings.Instance.UserLocation;
                Console.WriteLine("Signed in as {0}, located in {1} {2}", SignedInUserManager.Instance.CurrentUserName,
                    location.Country, location.PostalCode);
                Thread.Sleep(1000);
                // The u format prints the time as universal sortable text ending in Z.
                Console.WriteLine("Marketplace time: {0:u}", TimeManager.Instance.GetEbayLocalTimeUtcNow());
                Console.WriteLine("Deals {0}, popular searches {1}, tracking level {2}", DcsManager.Instance.IsDealsEnabled,
                    DcsManager.Instance.IsPopularSearchesEnabled, DcsManager.Instance.TrackingLevel);
                SignedInUserManager.Instance.SignOut();
                // Prints True when SignOut has cleared the signed-in state by the time this line
                // runs.
                Console.WriteLine("Signed out: {0}", !SignedInUserManager.Instance.IsSignedIn);
            }
        }
    }
}
