/*
 * Log source with a name, source kind, level, and a level check.
 */
namespace eBay.Common.Shared.Logging
{
    public interface ISrcLogger
    {
        string Name { get; set; }
        LoggingSource LType { get; set; }
        LoggingLevel Level { get; set; }
        bool IsLevelLogged(LoggingLevel level);
    }
}
