/*
 * Gives each output destination an enabled gate and Start/Suspend/Resume lifecycle hooks.
 * Subclasses override WriteLine and the On* hooks, which do nothing in the base class.
 */
namespace eBay.Common.Shared.Logging
{
    public class BaseDstLogger : IDstLogger
    {
        public LoggingDestination DType { get; set; }
        protected string Name { get; set; }
        /// <summary>
        /// The constructor never sets this, so a new destination stays disabled until Enabled is
        /// set to true.
        /// </summary>
        public bool Enabled { get; set; }

        public BaseDstLogger(LoggingDestination type, string inName)
        {
            this.DType = type;
            this.Name = inName;
        }

        /// <summary>
        /// Messages passed while disabled are dropped, not queued.
        /// </summary>
        public void Output(string message)
        {
            if (this.Enabled)
            {
                WriteLine(message);
            }
        }

        public void Start()
        {
            this.OnStart();
        }

        public void Suspend()
        {
            this.OnSuspend();
        }

        public void Resume()
        {
            this.OnResume();
        }

        protected virtual void WriteLine(string message)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnSuspend()
        {
        }

        protected virtual void OnResume()
        {
        }
    }
}
