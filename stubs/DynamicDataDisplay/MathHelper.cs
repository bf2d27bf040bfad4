// Stand-in for DynamicDataDisplay (the vendor's fork of the WPF charting library): its numeric helpers.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class MathHelper
    {
        /// <summary>
        /// True for a value that is not a number (the library's own test, used by the graphic sizes before
        /// writing a value back as text).
        /// </summary>
        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }

        /// <summary>
        /// The point the vector leads to from the origin.
        /// </summary>
        public static Point ToPoint(Vector vector)
        {
            return new Point(vector.X, vector.Y);
        }
    }
}
