/*
 * Log severity levels with rising values; All is 99, far above DebugVerbose.
 */
namespace eBay.Common.Shared.Logging
{
    public enum LoggingLevel
    {
        None = 0,
        Error = 1,
        Warn = 2,
        Info = 3,
        Debug = 4,
        DebugVerbose = 5,
        All = 99,
    }
}
