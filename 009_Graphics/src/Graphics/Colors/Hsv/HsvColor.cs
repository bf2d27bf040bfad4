/*
 * Immutable holder for the hue in degrees, saturation and value that ToHsv produces; hue and
 * saturation are read through methods, value through a property.
 */
using System.Windows.Media;

namespace Graphics.Colors.Hsv
{
    internal struct HsvColor
    {
        public double GetHue() => hue;
        private readonly double hue;

        public double GetSaturation() => saturation;
        private readonly double saturation;

        public double Value => value;
        private readonly double value;


        public HsvColor(double hue, double saturation, double value)
        {
            this.hue = hue;

            this.saturation = saturation;

            this.value = value;
        }
    }
}
