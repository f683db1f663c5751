using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.DataManagers;
using Marketplace;
using Windows.Storage;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// Does the app's part once for all tests: a fresh data folder, the marketplace stand-in on a
    /// free port with the settings pointed at it, then the example's start of the back end.
    /// </summary>
    public static class TestHost
    {
        public static MarketplaceServer Marketplace { get; private set; }

        static TestHost()
        {
            ApplicationData.BaseFolder = Path.Combine(Path.GetTempPath(), "BackEnd.Tests", Guid.NewGuid().ToString("N"));
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Marketplace = new MarketplaceServer();
            Marketplace.Start(port);

            var settings = EbaySettings.InstanceCreator();
            string host = "127.0.0.1:" + port;
            foreach (var property in typeof(EbaySettings).GetProperties().Where(p => p.CanWrite))
            {
                var url = property.GetValue(settings) as string;
                if (url != null)
                    property.SetValue(settings, url.Replace("127.0.0.1:8090", host));
            }
            settings.Sites.ForEach(s => s.SearchCompleteUrlBase = s.SearchCompleteUrlBase.Replace("127.0.0.1:8090", host));
            Example.Program.StartBackEnd().GetAwaiter().GetResult();
        }

        public static void Start()
        {
        }

        /// <summary>Sends a request as the app does and waits for its reply.</summary>
        public static T Send<T>(ApiRequest request) where T : ApiResponse
        {
            var reply = new TaskCompletionSource<ApiResponse>();
            EbayConnector.SendRequestOnThread(request, r => reply.TrySetResult(r), null);
            Assert.True(reply.Task.Wait(10000));
            return Assert.IsAssignableFrom<T>(reply.Task.Result);
        }

        /// <summary>Signs in as the user (signing out another first) and waits until the location is known.</summary>
        public static void SignIn(string user, string password)
        {
            var users = SignedInUserManager.Instance;
            if (users.IsSignedIn && users.CurrentUserName == user)
                return;
            users.SignOut();
            users.SignIn(user, password);
            Until(() => users.IsSignedIn && EbaySettings.Instance.UserLocation.LocationFromAddressBook != null
                && EbaySettings.Instance.UserLocation.LocationFromTrading != null);
        }

        /// <summary>Waits up to ten seconds for the condition.</summary>
        public static void Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition());
        }
    }

    /// <summary>Tests that share the back end's global state run one at a time.</summary>
    [CollectionDefinition("BackEnd")]
    public class BackEndCollection
    {
    }
}
