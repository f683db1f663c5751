/*
 * Event data for NetworkStateChanged: a connected flag and a transfer-suitability flag. The
 * parameterless constructor matches the monitor's no-profile result: disconnected, squander true.
 */
using System;
namespace eBay.Common.Shared.Utilities
{
    public class NetworkMonitorEventArgs : EventArgs
    {
        public NetworkMonitorEventArgs()
        {
            IsConnected = false;
            SquanderDataXfer = true;
        }

        public NetworkMonitorEventArgs(bool inConnected, bool inSquanderDataXfer)
        {
            IsConnected = inConnected;
            SquanderDataXfer = inSquanderDataXfer;
        }

        public bool IsConnected { get; set; }
        public bool SquanderDataXfer { get; set; }
    }
}
