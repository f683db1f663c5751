using System;
using System.IO;
using eBay.Common.eBay;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;
using Windows.Storage;

namespace BackEnd.Tests
{
    /// <summary>
    /// Does the app's part once for all tests: a fresh data folder, then the singletons in the
    /// order the app creates them.
    /// </summary>
    public static class TestHost
    {
        static TestHost()
        {
            ApplicationData.BaseFolder = Path.Combine(Path.GetTempPath(), "BackEnd.Tests", Guid.NewGuid().ToString("N"));
            LoggingManager.InstanceCreator();
            EbaySettings.InstanceCreator();
            NetworkMonitor.InstanceCreator();
            ToolboxUtility.InstanceCreator();
        }

        public static void Start()
        {
        }
    }
}
