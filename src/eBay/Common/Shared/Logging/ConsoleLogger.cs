/*
 * Writes log messages to the system console, serialised by a lock. Long messages are written one
 * line at a time.
 */
using System.IO;

namespace eBay.Common.Shared.Logging
{
    public class ConsoleLogger : BaseDstLogger
    {
        /// <summary>
        /// Static, so all ConsoleLogger instances share one lock and their output does not
        /// interleave.
        /// </summary>
        private static object _lockObject;

        public ConsoleLogger()
            : base(LoggingDestination.ConsoleLogger, "Console")
        {

        }

        protected override void WriteLine(string message)
        {
            // Null and empty messages are skipped, so LogIt can read message.Length.
            if (!string.IsNullOrEmpty(message))
                this.LogIt(message);
        }

        private void LogIt(string message)
        {
            if (_lockObject == null)
            {
                _lockObject = new object();
            }

            lock (_lockObject)
            {
                // Messages longer than 512 characters are written line by line.
                if (message.Length > 512)
                {
                    // ReadLine splits on \n, \r\n and \r, and drops the line-break characters
                    // themselves.
                    using (StringReader sr = new StringReader(message))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {
                            System.Console.WriteLine(line);
                        }
                    }
                }
                else
                {
                    System.Console.WriteLine(message);
                }
            }
        }
    }
}
