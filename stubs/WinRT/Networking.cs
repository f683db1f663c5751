// Stand-in for Windows.Networking and Windows.Networking.Connectivity: the connection profiles are
// read from this machine's network interfaces (System.Net.NetworkInformation). An interface that is
// up, not loopback, and has a gateway gives Internet access.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Windows.Networking
{
    public class HostName
    {
        public HostName(string name)
        {
            CanonicalName = DisplayName = RawName = name;
        }

        public string CanonicalName { get; private set; }

        public string DisplayName { get; private set; }

        public string RawName { get; private set; }
    }
}

namespace Windows.Networking.Connectivity
{
    public enum NetworkConnectivityLevel { None, LocalAccess, ConstrainedInternetAccess, InternetAccess }

    public enum NetworkCostType { Unknown, Unrestricted, Fixed, Variable }

    [Flags]
    public enum NetworkTypes { None = 0, Internet = 1, PrivateNetwork = 2 }

    public delegate void NetworkStatusChangedEventHandler(object sender);

    public static class NetworkInformation
    {
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged;

        static NetworkInformation()
        {
            NetworkChange.NetworkAddressChanged += (s, e) => NetworkStatusChanged?.Invoke(null);
            NetworkChange.NetworkAvailabilityChanged += (s, e) => NetworkStatusChanged?.Invoke(null);
        }

        public static IReadOnlyList<ConnectionProfile> GetConnectionProfiles()
        {
            // Only interfaces that are up and not loopback become profiles, unlike WinRT, which
            // also lists profiles of connections that are not active.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new ConnectionProfile(n)).ToList();
        }

        /// <summary>The first profile with Internet access, or null.</summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            return GetConnectionProfiles().FirstOrDefault(p => p.GetNetworkConnectivityLevel() == NetworkConnectivityLevel.InternetAccess);
        }

        public static IReadOnlyList<HostName> GetHostNames()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(a => new HostName(a.Address.ToString())).ToList();
        }
    }

    public class ConnectionProfile
    {
        private readonly NetworkInterface _interface;

        public ConnectionProfile(NetworkInterface networkInterface)
        {
            _interface = networkInterface;
            NetworkAdapter = new NetworkAdapter(networkInterface);
        }

        public NetworkAdapter NetworkAdapter { get; private set; }

        public string ProfileName { get { return _interface.Name; } }

        public NetworkConnectivityLevel GetNetworkConnectivityLevel()
        {
            // Only a gateway is checked: an interface with one reports InternetAccess and one
            // without reports LocalAccess, so None and ConstrainedInternetAccess never come back
            // here, whereas Windows probes whether the Internet is really reachable.
            return _interface.GetIPProperties().GatewayAddresses.Count > 0
                ? NetworkConnectivityLevel.InternetAccess : NetworkConnectivityLevel.LocalAccess;
        }

        /// <summary>No data plan is known for a machine's interface: every value is null.</summary>
        public DataPlanStatus GetDataPlanStatus()
        {
            return new DataPlanStatus();
        }

        public ConnectionCost GetConnectionCost()
        {
            return new ConnectionCost
            {
                NetworkCostType = _interface.NetworkInterfaceType == NetworkInterfaceType.Wwanpp ||
                    _interface.NetworkInterfaceType == NetworkInterfaceType.Wwanpp2 ? NetworkCostType.Variable : NetworkCostType.Unrestricted
            };
        }

        /// <summary>The interface's totals since it started; the time range is not kept.</summary>
        public DataUsage GetLocalUsage(DateTimeOffset startTime, DateTimeOffset endTime)
        {
            IPInterfaceStatistics stats = _interface.GetIPStatistics();
            return new DataUsage { BytesReceived = (ulong)stats.BytesReceived, BytesSent = (ulong)stats.BytesSent };
        }

        public IReadOnlyList<string> GetNetworkNames()
        {
            // The adapter's own name stands in here, where WinRT gives the names of the connected
            // network, such as a Wi-Fi SSID.
            return new[] { _interface.Name };
        }
    }

    public class NetworkAdapter
    {
        public NetworkAdapter(NetworkInterface networkInterface)
        {
            ulong speed = networkInterface.Speed > 0 ? (ulong)networkInterface.Speed : 0;
            InboundMaxBitsPerSecond = OutboundMaxBitsPerSecond = speed;
            IanaInterfaceType = (uint)networkInterface.NetworkInterfaceType;
            // An MD5 hash of the interface id, stable for each interface but not the adapter GUID
            // that WinRT reports.
            NetworkAdapterId = new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(networkInterface.Id)));
            NetworkItem = new NetworkItem { NetworkId = NetworkAdapterId };
        }

        public ulong InboundMaxBitsPerSecond { get; private set; }

        public ulong OutboundMaxBitsPerSecond { get; private set; }

        public uint IanaInterfaceType { get; private set; }

        public Guid NetworkAdapterId { get; private set; }

        public NetworkItem NetworkItem { get; private set; }
    }

    public class NetworkItem
    {
        public Guid NetworkId { get; set; }

        public NetworkTypes GetNetworkTypes()
        {
            return NetworkTypes.Internet;
        }
    }

    public class ConnectionCost
    {
        public bool ApproachingDataLimit { get; set; }

        public NetworkCostType NetworkCostType { get; set; }

        public bool OverDataLimit { get; set; }

        public bool Roaming { get; set; }
    }

    public class DataPlanUsage
    {
        public DateTimeOffset LastSyncTime { get; set; }

        public uint MegabytesUsed { get; set; }
    }

    public class DataPlanStatus
    {
        public uint? DataLimitInMegabytes { get; set; }

        public DataPlanUsage DataPlanUsage { get; set; }

        public ulong? InboundBitsPerSecond { get; set; }

        public uint? MaxTransferSizeInMegabytes { get; set; }

        public DateTimeOffset? NextBillingCycle { get; set; }

        public ulong? OutboundBitsPerSecond { get; set; }
    }

    public class DataUsage
    {
        public ulong BytesReceived { get; set; }

        public ulong BytesSent { get; set; }
    }

    public class LanIdentifierData
    {
        public uint Type { get; set; }

        public IReadOnlyList<byte> Value { get; set; }
    }

    /// <summary>No LLDP data is read here; nothing creates one.</summary>
    public class LanIdentifier
    {
        public LanIdentifierData InfrastructureId { get; set; }

        public Guid NetworkAdapterId { get; set; }

        public LanIdentifierData PortId { get; set; }
    }
}
