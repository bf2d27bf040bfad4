using System.Diagnostics;

namespace Kernel.Helpers
{
    /// <summary>
    /// Counts down a timeout from the moment it is created or reset. The database managers give
    /// it the connect timeout in milliseconds, the database editor its retry or polling interval
    /// in milliseconds, and History.DatabaseManager a number of seconds.
    /// </summary>
    public class TimeoutCounter
    {
        private readonly Stopwatch _watch = Stopwatch.StartNew();

        private readonly long _timeoutMilliseconds;

        private readonly bool _autoReset;

        /// <summary>
        /// A timeout in seconds that stays timed out once it has run out.
        /// </summary>
        public TimeoutCounter(int timeoutSeconds) : this(timeoutSeconds * 1000L, false)
        {
        }

        /// <summary>
        /// A timeout in milliseconds; with autoReset the count starts again each time it is
        /// found timed out.
        /// </summary>
        public TimeoutCounter(int timeoutMilliseconds, bool autoReset) : this((long)timeoutMilliseconds, autoReset)
        {
        }

        private TimeoutCounter(long timeoutMilliseconds, bool autoReset)
        {
            _timeoutMilliseconds = timeoutMilliseconds;
            _autoReset = autoReset;
        }

        /// <summary>
        /// Starts counting again from now.
        /// </summary>
        public void Reset()
        {
            _watch.Restart();
        }

        /// <summary>
        /// True once the timeout has run out since the start or the last Reset.
        /// </summary>
        public bool IsTimedOut
        {
            get
            {
                if (_watch.ElapsedMilliseconds < _timeoutMilliseconds)
                    return false;

                if (_autoReset)
                    _watch.Restart();

                return true;
            }
        }
    }
}
