/*
 * Kinds of log destination: null, console or file.
 */
namespace eBay.Common.Shared.Logging
{
    public enum LoggingDestination
    {
        NullLogger = 0,
        ConsoleLogger = 1,
        FileLogger = 2,
    }
}
