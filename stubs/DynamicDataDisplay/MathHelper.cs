// Stand-in for DynamicDataDisplay (the vendor's fork of the WPF charting library): its numeric helpers.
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
    }
}
