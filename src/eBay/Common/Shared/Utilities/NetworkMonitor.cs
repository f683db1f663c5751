/*
 * Tracks the device's internet connection profile and raises NetworkStateChanged when its derived
 * connectivity, transfer-suitability or adapter-type value changes. The single instance from
 * InstanceCreator reads the current profile, caches the three derived values and subscribes to the
 * platform's NetworkStatusChanged. Each notification re-reads the profile under a lock, lets
 * UpdateInternalState compare it and replace the cache, then fires the event outside the lock.
 * Every update also logs diagnostic text sized to the enabled level, built by dump methods that
 * turn platform network objects into indented lines, writing a NULL line for any absent object.
 */
using System;
using System.Collections.Generic;
using System.Text;
using eBay.Common.Shared.Logging;
using System.Diagnostics;


using Windows.Networking;
using Windows.Networking.Connectivity;

namespace eBay.Common.Shared.Utilities
{
	public class NetworkMonitor
	{
		/// <summary>
		/// Thresholds for ComputeSquander: adapter or data-plan speeds below 1,000,000 bits per
		/// second in either direction, or a data-plan transfer cap below 5000 MB, mark the
		/// connection as unsuitable for heavy transfers.
		/// </summary>
		private const uint kMinInboundBitsPerSecond = 1000000; // 1 Mbps
		private const uint kMinOutboundBitsPerSecond = 1000000; // 1 Mbps
		private const uint kMinMaxTransferSizeInMegabytes = 5000; // Wi-Fi hotspot max transfer size

		/// <summary>
		/// Profile behind the cached values below; null when the platform reported no internet
		/// profile. It is replaced only when UpdateInternalState finds a difference, so a new
		/// profile object with identical derived values leaves the older object here.
		/// </summary>
		private ConnectionProfile _lastConnectionProfile;
		/// <summary>
		/// The three derived values are always recomputed together from _lastConnectionProfile, so
		/// they describe the same profile.
		/// </summary>
		private bool _lastIsConnected;
		private bool _lastSquanderDataXfer;
		private string _lastNetworkType;

		/// <summary>
		/// Serializes the read, compare and replace of the cached state when status notifications
		/// overlap; the public getters read the fields without taking it.
		/// </summary>
		private object _lockObject;

		public bool IsConnected { get { return _lastIsConnected; } }

		/// <summary>
		/// True when ComputeSquander found no reason to limit transfers, including when there is no
		/// profile at all.
		/// </summary>
		public bool SquanderOnDataXfer { get { return _lastSquanderDataXfer; } }

		public string NetworkType { get { return _lastNetworkType; } }

		/// <summary>
		/// Raised with the new connected and squander flags; a change in network type alone also
		/// raises it, though the type is not among the arguments.
		/// </summary>
		public event EventHandler<NetworkMonitorEventArgs> NetworkStateChanged;

		/// <summary>
		/// Logs a Debug event on every call, including calls with null arguments, which
		/// UpdateNetworkMonitorState passes when nothing changed or nobody was subscribed; handlers
		/// run only for non-null arguments.
		/// </summary>
		protected void FireNetworkStateChanged(NetworkMonitorEventArgs inArgs)
		{
			LoggingManager.Instance.LogEvent(LoggingLevel.Debug,"NetworkStateChanged");

			if (inArgs != null)
			{
				if (NetworkStateChanged != null)
				{
					NetworkStateChanged(this, inArgs);
				}
			}
		}

		/// <summary>
		/// Access this instance through its singleton.
		/// </summary>
		private static NetworkMonitor _instance;
        /// <summary>
        /// Null until InstanceCreator has run at least once.
        /// </summary>
        public static NetworkMonitor Instance { get { return _instance; } }
		
		/// <summary>
		/// Constructor, initializing singleton
		/// </summary>
		public static NetworkMonitor InstanceCreator()
		{
			// The first call builds the monitor, which reads the current profile and subscribes to
			// platform notifications; later calls return that same object.
			if (_instance == null)
			{
				_instance = new NetworkMonitor();
			}

            // There is not thread safety here
			return _instance;
		}

		/// <summary>
		/// Initial values are computed before subscribing, so the first notification is compared
		/// against the state at creation time rather than against empty defaults.
		/// </summary>
		private NetworkMonitor()
		{
			_lockObject = new Object();

			//  Retrieve the new profile
			_lastConnectionProfile = NetworkInformation.GetInternetConnectionProfile();
			_lastIsConnected = ComputeConnected(_lastConnectionProfile);
			_lastSquanderDataXfer = ComputeSquander(_lastConnectionProfile);
			_lastNetworkType = ComputeNetworkType(_lastConnectionProfile);

			//  Register my event
			NetworkInformation.NetworkStatusChanged += OnNetworkStatusChanged;
		}

		/// <summary>
		/// Handler for NetworkInformation.NetworkStatusChanged, whose delegate passes only the
		/// sender; it ignores the sender and re-queries the platform through
		/// UpdateNetworkMonitorState.
		/// </summary>
		public void OnNetworkStatusChanged(object sender)
		{
			UpdateNetworkMonitorState();
		}

		/// <summary>
		/// Re-reads the internet profile, updates the cache and notifies subscribers if anything
		/// derived changed, then logs; the diagnostic log is written even when nothing changed.
		/// </summary>
		public void UpdateNetworkMonitorState()
		{
			//  Do as little as possible to access the stuff that needs to be synchronized.
			NetworkMonitorEventArgs args = null;
			ConnectionProfile localConnectionProfile;
			// Reading the profile and comparing it inside one locked block keeps two overlapping
			// notifications from interleaving their compare and replace steps.
			lock (_lockObject)
			{
				//  Need to handle the case where the profile isn't updated by the "InternetConnectionProfile"
				localConnectionProfile = NetworkInformation.GetInternetConnectionProfile();
				if (UpdateInternalState(localConnectionProfile))
				{
					if (NetworkStateChanged != null)
					{
						// Arguments are captured inside the lock so they match the state just
						// stored; with no subscribers none are made and the event is skipped.
						args = new NetworkMonitorEventArgs(_lastIsConnected, _lastSquanderDataXfer);
					}
				}
			}

			// Handlers are invoked outside the lock, so they do not hold up other updates waiting
			// on _lockObject.
			FireNetworkStateChanged(args);

			//  Emit the diagnostics if we're in debug mode
			if (LoggingManager.Instance.IsLevelLogged(LoggingSource.Generic, LoggingLevel.DebugVerbose))
			{
				LoggingManager.Instance.LogGeneric(LoggingLevel.DebugVerbose, this, dumpInformation());
			}
			else if (LoggingManager.Instance.IsLevelLogged(LoggingSource.Generic, LoggingLevel.Debug))
			{
				LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, dumpConnectionProfile("", _lastConnectionProfile));
			}
			else
			{
				LoggingManager.Instance.LogGeneric(LoggingLevel.Info, this, dumpJustConnectivityLevel());
			}
		}

		/// <summary>
		/// Counts only InternetAccess as connected; LocalAccess, ConstrainedInternetAccess, None,
		/// any other level and a null profile all give false.
		/// </summary>
		protected bool ComputeConnected(ConnectionProfile inProfile)
		{
			if (inProfile == null)
			{
				return false;
			}

			var connectivity = inProfile.GetNetworkConnectivityLevel();
			switch (connectivity)
			{
				case NetworkConnectivityLevel.InternetAccess:
					return true;

				case NetworkConnectivityLevel.None:
				case NetworkConnectivityLevel.LocalAccess:
				case NetworkConnectivityLevel.ConstrainedInternetAccess:
				default:
					return false;
			}
		}

		/// <summary>
		/// Decides whether large transfers are acceptable, returning false at the first failing
		/// check in this order: adapter speed, data-plan limits, cost type. Missing data skips a
		/// check, and passing or skipping all three gives true. For example, an adapter reporting
		/// 500,000 inbound bits per second fails at once, even on an unrestricted network.
		/// </summary>
		protected bool ComputeSquander(ConnectionProfile inProfile)
		{
			if (inProfile == null)
			{
				return true;
			}

			//  Check if we're on a fast internet connection
			NetworkAdapter network = inProfile.NetworkAdapter;
			if (network != null)
			{
				if (network.InboundMaxBitsPerSecond < kMinInboundBitsPerSecond ||
					network.OutboundMaxBitsPerSecond < kMinOutboundBitsPerSecond)
				{
					return false;
				}
			}

			//  Verify the network connection -- Connections over mobile networks, or satellite networks.  Not NetworkAdapter
			DataPlanStatus status = inProfile.GetDataPlanStatus();
			if (status != null)
			{
				// The data-plan check runs only when all three values are present: a plan with
				// 10,000,000 bits per second each way and a 2000 MB cap fails on the cap, but a
				// plan that omits the cap is not checked at all.
				if (status.InboundBitsPerSecond != null &&
					status.MaxTransferSizeInMegabytes != null &&
					status.OutboundBitsPerSecond != null &&
					(status.InboundBitsPerSecond < kMinInboundBitsPerSecond ||
					 status.MaxTransferSizeInMegabytes < kMinMaxTransferSizeInMegabytes ||
					 status.OutboundBitsPerSecond < kMinOutboundBitsPerSecond))
				{
					return false;
				}
			}

			//  Verify the type of connection -- unrestricted, fixed, variable
			ConnectionCost cost = inProfile.GetConnectionCost();
			// Fixed, Variable and Unknown cost types all count as unsuitable; a null cost object
			// skips this check.
			if (cost != null && cost.NetworkCostType != NetworkCostType.Unrestricted)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Maps the adapter's IANA interface type code to a label; a null profile, a null adapter
		/// or an unlisted code gives Unknown.
		/// </summary>
		protected string ComputeNetworkType(ConnectionProfile inProfile)
		{
			if (inProfile == null)
			{
				return "Unknown";
			}

			if (inProfile.NetworkAdapter != null)
			{
				var type = inProfile.NetworkAdapter.IanaInterfaceType;
				switch (type)
				{
					case 6:
						return "Ethernet";

					case 37:
						return "Cellular";

					case 71:
						return "WiFi";

					case 144:
						return "Firewire";

					default:
						break;
				}
			}

			return "Unknown";
		}

		/// <summary>
		/// Returns whether the new profile differs from the cached one and, if so, stores it and
		/// recomputes all three derived values. Both null means no change; exactly one null means
		/// change; otherwise the derived values are compared in turn and the first difference
		/// decides. For example, a cached profile at InternetAccess followed by one at LocalAccess
		/// differs on ComputeConnected, so the cache switches and IsConnected becomes false.
		/// </summary>
		protected bool UpdateInternalState(ConnectionProfile inConnectionProfile)
		{
			bool stateDifferent = false;

			//  Verify the updated state is actually new
			if (inConnectionProfile == null && _lastConnectionProfile == null)
			{
				return stateDifferent;
			}
            if ((inConnectionProfile == null && _lastConnectionProfile != null) ||
                (inConnectionProfile != null && _lastConnectionProfile == null))
            {
                stateDifferent = true;
            }
            else if (_lastIsConnected != ComputeConnected(inConnectionProfile))
            {
				stateDifferent = true;
            }
			else if (_lastSquanderDataXfer != ComputeSquander(inConnectionProfile))
			{
				stateDifferent = true;
			}
			else if (_lastNetworkType != ComputeNetworkType(inConnectionProfile))
			{
				stateDifferent = true;
			}

			if (stateDifferent)
			{
				_lastConnectionProfile = inConnectionProfile;
				_lastIsConnected = ComputeConnected(_lastConnectionProfile);
				_lastSquanderDataXfer = ComputeSquander(_lastConnectionProfile);
				_lastNetworkType = ComputeNetworkType(_lastConnectionProfile);
			}

			return stateDifferent;
		}
		
		/// <summary>
		/// Renders the flag value as one line; a value combining Internet and PrivateNetwork
		/// matches no single case and prints Unknown.
		/// </summary>
		public string dumpNetworkTypes(string inLeader, NetworkTypes inType)
		{
			switch (inType)
			{
				case NetworkTypes.None:
					{
						return (string.Format("{0}NetworkType: None{1}", inLeader, Environment.NewLine));
					}
				case NetworkTypes.Internet:
					{
						return (string.Format("{0}NetworkType: Internet{1}", inLeader, Environment.NewLine));
					}
				case NetworkTypes.PrivateNetwork:
					{
						return (string.Format("{0}NetworkType: PrivateNetwork{1}", inLeader, Environment.NewLine));
					}
				default:
					{
						return (string.Format("{0}NetworkType: Unknown{1}", inLeader, Environment.NewLine));
					}
			}
		}

		/// <summary>
		/// Like the other dump methods, it writes an unindented ***Name*** header, then a NULL line
		/// and returns if the object is missing, otherwise one line per field prefixed with
		/// inLeader; nested dumps get inLeader plus two spaces.
		/// </summary>
		public string dumpNetworkItem(string inLeader, NetworkItem inItem)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***NetworkItem***");
			if (inItem == null)
			{
				builder = builder.AppendLine("NetworkItem NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("{1}NetworkId: {0}", inItem.NetworkId, inLeader));
			builder = builder.Append(dumpNetworkTypes(inLeader + "  ", inItem.GetNetworkTypes()));

			return builder.ToString();
		}

		/// <summary>
		/// The nested NetworkItem section is written between the adapter id and the outbound speed,
		/// so its lines interrupt the adapter's own fields.
		/// </summary>
		public string dumpNetworkAdapter(string inLeader, NetworkAdapter inAdapter)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***NetworkAdapter***");
			if (inAdapter == null)
			{
				builder = builder.AppendLine("NetworkAdapter NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("{1}IanaInterfaceType: {0:d}", inAdapter.IanaInterfaceType, inLeader));
			builder = builder.AppendLine(string.Format("{1}InboundMaxBitsPerSecond: {0:d}", inAdapter.InboundMaxBitsPerSecond, inLeader));
			builder = builder.AppendLine(string.Format("{1}NetworkAdapterId: {0}", inAdapter.NetworkAdapterId, inLeader));
			builder = builder.Append(dumpNetworkItem(inLeader + "  ", inAdapter.NetworkItem));
			builder = builder.AppendLine(string.Format("{1}OutboundMaxBitsPerSecond: {0:d}", inAdapter.OutboundMaxBitsPerSecond, inLeader));

			return builder.ToString();
		}

		/// <summary>
		/// Unknown and any unlisted cost type print the same Unknown line.
		/// </summary>
		public string dumpNetworkCostType(string inLeader, NetworkCostType inCostType)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***NetworkCostType***");
			switch (inCostType)
			{
				case NetworkCostType.Unknown:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkCostType: Unknown", inLeader));
						break;
					}
				case NetworkCostType.Unrestricted:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkCostType: Unrestricted", inLeader));
						break;
					}
				case NetworkCostType.Fixed:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkCostType: Fixed", inLeader));
						break;
					}
				case NetworkCostType.Variable:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkCostType: Variable", inLeader));
						break;
					}
				default:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkCostType: Unknown", inLeader));
						break;
					}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Boolean flags are written as the words true and false; the cost type section is nested
		/// two spaces deeper.
		/// </summary>
		public string dumpConnectionCost(string inLeader, ConnectionCost inConnectionCost)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***ConnectionCost***");
			if (inConnectionCost == null)
			{
				builder = builder.AppendLine("ConnectionCost NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("{1}ApproachingDataLimit: {0}", inConnectionCost.ApproachingDataLimit ? "true" : "false", inLeader));
			builder = builder.Append(dumpNetworkCostType(inLeader + "  ", inConnectionCost.NetworkCostType));
			builder = builder.AppendLine(string.Format("{1}OverDataLimit: {0}", inConnectionCost.OverDataLimit ? "true" : "false", inLeader));
			builder = builder.AppendLine(string.Format("{1}Roaming: {0}", inConnectionCost.Roaming ? "true" : "false", inLeader));

			return builder.ToString();
		}

		public string dumpDataPlanUsage(string inLeader, DataPlanUsage inUsage)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***DataPlanUsage***");
			if (inUsage == null)
			{
				builder = builder.AppendLine("DataPlanUsage NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("{1}LastSyncTime {0}", inUsage.LastSyncTime, inLeader));
			builder = builder.AppendLine(string.Format("{1}MegabytesUsed {0:d}", inUsage.MegabytesUsed, inLeader));

			return builder.ToString();
		}

		/// <summary>
		/// Each nullable field is checked separately and printed as its own NULL line, which,
		/// unlike the value lines, carries no leader.
		/// </summary>
		public string dumpDataPlanStatus(string inLeader, DataPlanStatus inDataPlanStatus)
        {
            StringBuilder builder = new StringBuilder();

            builder = builder.AppendLine("***DataPlanStatus***");
            if (inDataPlanStatus == null)
            {
                builder = builder.AppendLine("DataPlanStatus NULL");

                return builder.ToString();
            }

            if (inDataPlanStatus.DataLimitInMegabytes == null)
            {
                builder = builder.AppendLine("DataLimitInMegabytes NULL");
			}
            else
            {
                builder = builder.AppendLine(string.Format("{1}DataLimitInMegabytes {0:d}", inDataPlanStatus.DataLimitInMegabytes, inLeader));
            }

            builder = builder.Append(dumpDataPlanUsage(inLeader + "  ", inDataPlanStatus.DataPlanUsage));

            if (inDataPlanStatus.InboundBitsPerSecond == null)
            {
                builder = builder.AppendLine("InboundBitsPerSecond NULL");
			}
            else
            {
                builder = builder.AppendLine(string.Format("{1}InboundBitsPerSecond {0:d}", inDataPlanStatus.InboundBitsPerSecond, inLeader));
            }

            if (inDataPlanStatus.MaxTransferSizeInMegabytes == null)
            {
                builder = builder.AppendLine("MaxTransferSizeInMegabytes NULL");
			}
            else
            {
                builder = builder.AppendLine(string.Format("{1}MaxTransferSizeInMegabytes {0:d}", inDataPlanStatus.MaxTransferSizeInMegabytes, inLeader));
            }

            if (inDataPlanStatus.NextBillingCycle == null)
            {
                builder = builder.AppendLine("NextBillingCycle NULL");
			}
            else
            {
                builder = builder.AppendLine(string.Format("{1}NextBillingCycle {0}", inDataPlanStatus.NextBillingCycle, inLeader));
            }

            if (inDataPlanStatus.OutboundBitsPerSecond == null)
            {
                builder = builder.AppendLine("OutboundBitsPerSecond NULL");
			}
            else
            {
                builder = builder.AppendLine(string.Format("{1}OutboundBitsPerSecond {0:d}", inDataPlanStatus.OutboundBitsPerSecond, inLeader));
            }

            return builder.ToString();
        }

		/// <summary>
		/// Prints bytes received and sent from the DataUsage passed in; the caller chooses the time
		/// window.
		/// </summary>
		public string dumpLocalUsage(string inLeader, DataUsage inDataUsage)
        {
            StringBuilder builder = new StringBuilder();

            builder = builder.AppendLine("***DataUsage***");
            if (inDataUsage == null)
            {
                builder = builder.AppendLine("DataUsage NULL");

                return builder.ToString();
            }

            builder = builder.AppendLine(string.Format("{1}BytesReceived: {0:d}", inDataUsage.BytesReceived, inLeader));
            builder = builder.AppendLine(string.Format("{1}BytesSent: {0:d}", inDataUsage.BytesSent, inLeader));

            return builder.ToString();
        }

		public string dumpNetworkConnectivityLevel(string inLeader, NetworkConnectivityLevel inConnectivityLevel)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***NetworkConnectivityLevel***");
			switch (inConnectivityLevel)
			{
				case NetworkConnectivityLevel.None:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkConnectivityLevel: None", inLeader));
						break;
					}
				case NetworkConnectivityLevel.LocalAccess:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkConnectivityLevel: LocalAccess", inLeader));
						break;
					}
				case NetworkConnectivityLevel.ConstrainedInternetAccess:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkConnectivityLevel: ConstrainedInternetAccess", inLeader));
						break;
					}
				case NetworkConnectivityLevel.InternetAccess:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkConnectivityLevel: InternetAccess", inLeader));
						break;
					}
				default:
					{
						builder = builder.AppendLine(string.Format("{0}NetworkConnectivityLevel: Unknown", inLeader));
						break;
					}
			}

			return builder.ToString();
		}

		/// <summary>
		/// Writes one line per name without the leader; an empty list leaves only the header.
		/// </summary>
		public string dumpNetworkNames(string inLeader, IReadOnlyList<string> inNames)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***NetworkNames***");
			if (inNames == null)
			{
				builder = builder.AppendLine("NetworkNames NULL");

				return builder.ToString();
			}

			foreach (string name in inNames)
			{
				builder = builder.AppendLine(string.Format("NetworkNames {0}", name));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Assembles a profile report from adapter, profile name, cost, data plan, local usage,
		/// connectivity level and network names, each queried from the profile at call time.
		/// </summary>
		public string dumpConnectionProfile(string inLeader, ConnectionProfile inProfile)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***ConnectionProfile***");
			if (inProfile == null)
			{
				builder = builder.AppendLine("ConnectionProfile NULL");

				return builder.ToString();
			}

			builder = builder.Append(dumpNetworkAdapter(inLeader + "  ", inProfile.NetworkAdapter));
			builder = builder.AppendLine(string.Format("ProfileName: {0}", inProfile.ProfileName));
			builder = builder.Append(dumpConnectionCost(inLeader + "  ", inProfile.GetConnectionCost()));
			builder = builder.Append(dumpDataPlanStatus(inLeader + "  ", inProfile.GetDataPlanStatus()));

			// Start and end of the usage window are both read from DateTimeOffset.Now at call
			// time, moments apart.
			builder = builder.Append(dumpLocalUsage(inLeader + "  ", inProfile.GetLocalUsage(DateTimeOffset.Now, DateTimeOffset.Now)));
			builder = builder.Append(dumpNetworkConnectivityLevel(inLeader + "  ", inProfile.GetNetworkConnectivityLevel()));
			builder = builder.Append(dumpNetworkNames(inLeader + "  ", inProfile.GetNetworkNames()));

			return builder.ToString();
		}

		/// <summary>
		/// Uses the cached profile rather than querying the platform again; with no cached profile
		/// it reports None.
		/// </summary>
		public string dumpJustConnectivityLevel()
		{
			StringBuilder builder = new StringBuilder();

			if (_lastConnectionProfile != null)
			{
				builder = builder.Append(dumpNetworkConnectivityLevel("", _lastConnectionProfile.GetNetworkConnectivityLevel()));
			}
			else
			{
				builder = builder.Append(dumpNetworkConnectivityLevel("", NetworkConnectivityLevel.None));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Writes the canonical, display and raw forms of the host name.
		/// </summary>
		public string dumpHostName(string inLeader, HostName inHostName)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***HostName***");
			if (inHostName == null)
			{
				builder = builder.AppendLine("HostName NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("CanonicalName: {0}", inHostName.CanonicalName));
			builder = builder.AppendLine(string.Format("DisplayName: {0}", inHostName.DisplayName));
			builder = builder.AppendLine(string.Format("RawName: {0}", inHostName.RawName));

			return builder.ToString();
		}

		/// <summary>
		/// Writes the identifier's Type, then every byte of its Value as a decimal number on a
		/// separate line.
		/// </summary>
		public string dumpLanIdentifierData(string inLeader, LanIdentifierData inLanData)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***LanIdentifierData***");
			if (inLanData == null)
			{
				builder = builder.AppendLine("LanIdentifierData NULL");

				return builder.ToString();
			}

			builder = builder.AppendLine(string.Format("LLDP: {0}", inLanData.Type));
			IReadOnlyList<byte> value = inLanData.Value;
			foreach (var element in value)
			{
				builder = builder.AppendLine(string.Format("byte: {0:d}", element));
			}

			return builder.ToString();
		}

		/// <summary>
		/// Reports infrastructure id, adapter id and port id, reusing dumpLanIdentifierData for
		/// both identifier payloads.
		/// </summary>
		public string dumpLanIdentifier(string inLeader, LanIdentifier inLan)
		{
			StringBuilder builder = new StringBuilder();

			builder = builder.AppendLine("***LanIdentifier***");
			if (inLan == null)
			{
				builder = builder.AppendLine("LanIdentifier NULL");

				return builder.ToString();
			}

			builder = builder.Append(dumpLanIdentifierData(inLeader + "  ", inLan.InfrastructureId));
			builder = builder.AppendLine(string.Format("NetworkAdapterId: {0}", inLan.NetworkAdapterId));
			builder = builder.Append(dumpLanIdentifierData(inLeader + "  ", inLan.PortId));

			return builder.ToString();
		}

		/// <summary>
		/// Queries the platform afresh for every connection profile and host name, then appends the
		/// current internet profile on its own; this is the text UpdateNetworkMonitorState logs at
		/// DebugVerbose.
		/// </summary>
		public string dumpInformation()
		{
			StringBuilder builder = new StringBuilder();

			//  Dump all Connection Profiles, including the default one
			IReadOnlyList<ConnectionProfile> profiles = NetworkInformation.GetConnectionProfiles();
			foreach (ConnectionProfile profile in profiles)
			{
				builder = builder.Append(dumpConnectionProfile("", profile));
			}

			//  Dump all listed host names
			IReadOnlyList<HostName> hostNames = NetworkInformation.GetHostNames();
			foreach (HostName hostName in hostNames)
			{
				builder = builder.Append(dumpHostName("", hostName));
			}

			//  Dump the Internet connection profile
			ConnectionProfile connectionProfile = NetworkInformation.GetInternetConnectionProfile();
			builder = builder.Append(dumpConnectionProfile("", connectionProfile));

			return builder.ToString();
		}
	}
}
