// Stands in for DynamicDataDisplay (the vendor's fork): the timed points of a trend pen. A point's place on
// the time axis is its timestamp counted in seconds from DateTime.MinValue (X, TimeSpan); its value is Y.
using System;

namespace Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional
{
    public interface ITimedDataPoint
    {
        DateTime Timestamp { get; }

        double Value { get; }

        /// <summary>
        /// The timestamp as the time since DateTime.MinValue.
        /// </summary>
        TimeSpan TimeSpan { get; }

        double X { get; }

        double Y { get; }
    }

    public class DatePoint : ITimedDataPoint
    {
        public DateTime Timestamp { get; set; }

        public double Value { get; set; }

        public TimeSpan TimeSpan
        {
            get { return TimeSpan.FromTicks(Timestamp.Ticks); }
        }

        public double X
        {
            get { return TimeSpan.TotalSeconds; }
        }

        public double Y
        {
            get { return Value; }
        }
    }

    /// <summary>
    /// A point the data source places itself at an edge of the time window, so the line reaches that edge;
    /// its value is NaN (not drawn) until a real point gives it one.
    /// </summary>
    public class VirtualDatePoint : DatePoint
    {
        public VirtualDatePoint()
        {
            Value = double.NaN;
        }
    }
}
