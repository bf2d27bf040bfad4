// Stands in for DynamicDataDisplay (the vendor's fork): a pen's vertical scale. Set, it holds the range
// the pen is drawn in; reset, the range follows the pen's visible values.
using System;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class ScaleRestriction : IDisposable
    {
        public bool IsSet { get; private set; }

        public double Min { get; private set; }

        public double Max { get; private set; }

        /// <summary>
        /// Raised when the range changes.
        /// </summary>
        public event EventHandler Changed;

        public void SetMinAndMaxScale(double min, double max)
        {
            Min = min;
            Max = max;
            IsSet = true;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Back to the range of the visible values.
        /// </summary>
        public void Reset()
        {
            IsSet = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            Changed = null;
        }
    }
}
