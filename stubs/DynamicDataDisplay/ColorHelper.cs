// Stands in for DynamicDataDisplay (the vendor's fork): colour helpers.
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay
{
    public static class ColorHelper
    {
        /// <summary>
        /// The colour as one 32-bit ARGB value (alpha in the high byte), e.g. opaque red is -65536.
        /// </summary>
        public static int ToArgb(Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }
    }
}
