namespace eBay.Common.Shared.Logging
{
    /// <summary>
    /// Generic is the source NetworkMonitor checks before emitting its diagnostics.
    /// </summary>
    public enum LoggingSource
    {
        Generic = 0,
        Api = 1, // These logging types are reserved for specific logging calls
        ApiProfiler = 2,
        Events = 3,
        Tracking = 4,
        Startup = 5,
    }
}
