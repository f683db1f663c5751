/*
 * Log output target with a destination kind, an enabled flag, output and lifecycle calls.
 */
namespace eBay.Common.Shared.Logging
{
    public interface IDstLogger
    {
        LoggingDestination DType { get; set; }
        bool Enabled { get; set; }

        void Output(string message);
        void Start();
        void Suspend();
        void Resume();
    }
}
