/*
 * Supplies device, operating-system and version details for the running app, plus static helpers
 * for sleeping, class names and random numbers. Most instance properties compute their value on
 * first read and cache it in a field; a value that comes out null, such as a screen size read with
 * no current window, is recomputed on the next read. The instance itself comes from
 * InstanceCreator, and Instance returns null until that has been called.
 */
using System;
using System.Text;
using System.Reflection;
using System.Threading;
using Windows.ApplicationModel;
using Windows.Security.ExchangeActiveSyncProvisioning;
using Windows.UI.Xaml;

namespace eBay.Common.Shared.Utilities
{
    public class ToolboxUtility
    {
        private string _assemblyVersion;
        private string _deviceManufacturer;
        private string _deviceProductName;
        private string _deviceMemorySize;
        private string _deviceScreenSize;
        private string _osVersion;
        private string _packageVersion;

        public string AssemblyVersion
        {
            get
            {
                // Reads the file version attribute of the assembly containing this class once and
                // returns the cached text afterwards.
                if (_assemblyVersion == null)
                {
                    //  Assembly information
                    var assembly = typeof(ToolboxUtility).GetTypeInfo().Assembly;

                    //  Access the AssemblyFileVersion because the Custom attribute is missing for this
                    var attribute = assembly.GetCustomAttribute(typeof(AssemblyFileVersionAttribute))
                                        as AssemblyFileVersionAttribute;
                    _assemblyVersion = attribute.Version;
                }

                return _assemblyVersion;
            }
        }

        /// <summary>
        /// Reads the system manufacturer once from the device information and caches it.
        /// </summary>
        public string DeviceManufacterer
        {
            get
            {
                if (_deviceManufacturer == null)
                {
                    //  Manufacturer Information
                    EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
                    _deviceManufacturer = deviceInfo.SystemManufacturer;
                }

                return _deviceManufacturer;
            }
        }

        /// <summary>
        /// Combines product name and SKU as Product - SKU, so X1 and 123 give X1 - 123; without a
        /// SKU only the product name is used, and without a product name the result stays null and
        /// is retried on the next read.
        /// </summary>
        public string DeviceProductName
        {
            get
            {
                if (_deviceProductName == null)
                {
                    //  Manufacturer Information
                    EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
                    if (!String.IsNullOrEmpty(deviceInfo.SystemProductName))
                    {
                        if (!String.IsNullOrEmpty(deviceInfo.SystemSku))
                        {
                            _deviceProductName = String.Format("{0} - {1}", deviceInfo.SystemProductName,
                                deviceInfo.SystemSku);
                        }
                        else
                        {
                            _deviceProductName = String.Format("{0}", deviceInfo.SystemProductName);
                        }
                    }
                }

                return _deviceProductName;
            }
        }

		/// <summary>
		/// Read from the environment on every access; not cached.
		/// </summary>
		public int DeviceProcessorCount
		{
			get
			{
				return Environment.ProcessorCount;
			}
		}

        public string DeviceMemoryInMB
        {
            get
            {
                return _deviceMemorySize;
            }
        }

        /// <summary>
        /// Measures the current window, not the physical display, truncating each dimension: bounds
        /// of 1366.7 by 768 give 1366x768. Once set, it is not refreshed when the window resizes.
        /// </summary>
        public string DeviceScreenSize
        {
            get
            {
                if (_deviceScreenSize == null)
                {
                    if (Window.Current != null)
                    {
                        var windowBounds = Window.Current.Bounds;
                        _deviceScreenSize = String.Format("{0:d}x{1:d}", (int)windowBounds.Width, (int)windowBounds.Height);
                    }
                }

                return _deviceScreenSize;
            }
        }

        public string OSVersion
        {
            get
            {
                if (_osVersion == null)
                {
                    //  Manufacturer Information
                    EasClientDeviceInformation deviceInfo = new EasClientDeviceInformation();
                    _osVersion = deviceInfo.OperatingSystem;
                }

                return _osVersion;
            }
        }

        /// <summary>
        /// Formats the app package version as Major.Minor.Build.Revision, for example 1.4.0.12.
        /// </summary>
        public string PackageVersion
        {
            get
            {
                if (_packageVersion == null)
                {
                    //  Application Package version
                    PackageVersion version = Package.Current.Id.Version;
                    StringBuilder versionBuilder = new StringBuilder();
                    versionBuilder.Append(String.Format("{0:d}.{1:d}.{2:d}.{3:d}", version.Major, version.Minor,
                        version.Build, version.Revision));

                    _packageVersion = versionBuilder.ToString();
                }

                return _packageVersion;
            }
        }

        /// <summary>
        /// Access this instance through its singleton.
        /// </summary>
        private static ToolboxUtility _instance;
        public static ToolboxUtility Instance { get { return _instance; } }
		/// <summary>
		/// Constructor, initializing singleton
		/// </summary>
		public static ToolboxUtility InstanceCreator()
		{
			// The first call creates the instance; later calls return the same one.
			if (_instance == null)
			{
				_instance = new ToolboxUtility();
			}


            // There is not thread safety here
			return _instance;
		}

		//  Constructor
		private ToolboxUtility()
		{
		}

		/// <summary>
		/// Blocks the calling thread for the given time by waiting on a zero-count semaphore that
		/// nothing releases, so Wait simply times out; -1 waits forever and other negative values
		/// throw.
		/// </summary>
		public static void Sleep(int inMilliseconds)
		{
			SemaphoreSlim sleepy = new SemaphoreSlim(0);

			sleepy.Wait(inMilliseconds);
		}

		/// <summary>
		/// Returns the text after the last dot, so a.b.Widget gives Widget; with no dot, or a dot
		/// at the very end, the input comes back unchanged.
		/// </summary>
		public static string StripNamespaceFromClassName(string inFullClass)
		{
			int index = inFullClass.LastIndexOf('.');
			if (index >= 0 && index + 1 < inFullClass.Length)
			{
				return inFullClass.Substring(index + 1);
			}

			return inFullClass;
		}

		/// <summary>
		/// Uses the runtime type name with its namespace removed; a null object gives the fixed
		/// text unspecified class.
		/// </summary>
		public static string GetJustClassName(object inObject)
		{
			if (inObject == null)
			{
				return "unspecified class";
			}
			else
			{
				return StripNamespaceFromClassName(inObject.GetType().ToString());
			}
		}

		/// <summary>
		/// The upper bound is exclusive, so (1, 6) returns 1 to 5; equal bounds return loValue, and
		/// loValue above hiValue throws.
		/// </summary>
		public static int RandomNumberInRange(int loValue, int hiValue)
		{
			Random random = new Random();

			return random.Next(loValue, hiValue);
		}
    }
}
