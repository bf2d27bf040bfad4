/*
 * Stores a boolean together with the time it was recorded; the constructor sets both, and only
 * read-only properties expose them.
 */
namespace Kernel.Models
{
    using System;

    internal class TimestampedFlag
    {
        private bool value;
        /// <summary>
        /// The constructor always overwrites this DateTime.Now default.
        /// </summary>
        private DateTime timestamp = DateTime.Now;
        private static object instance;

        public TimestampedFlag(bool value, DateTime timestamp)
        {
            this.value = value;
            this.timestamp = timestamp;
        }

        public bool Value
        {
            get { return this.value; }
        }

        public DateTime Timestamp
        {
            get { return this.timestamp; }
        }
    }
}
