/*
 * Converts between WPF colors and hue or HSV values, and formats colors as ARGB hex text.
 * HueToColor maps a scaled hue onto six fully saturated segments. HsvToColor builds a color from a
 * hue in degrees plus saturation and value in 0..1. ColorToHsv reverses that, returning degrees
 * and fractions. The methods share no state.
 */
using System;
using System.Windows.Media;

namespace ColorConversion
{
    internal class ColorSpaceConverter
    {
        public System.Windows.Media.Color HueToColor(byte alpha, double hue)
        {
            int segments = 6;
            hue *= segments;
            // The hue is scaled by six, then split into a segment (quotient by 255) and a ramp
            // (remainder). For example, hue 100 gives 600, which is segment 2 with ramp 90,
            // producing (0,255,90).
            byte rising = (byte)(hue % 255);
            byte falling = (byte)(255 - rising);

            switch ((int)(hue / 255))
            {
                case 0:
                    return System.Windows.Media.Color.FromArgb(alpha, 255, rising, 0);
                case 1:
                    return System.Windows.Media.Color.FromArgb(alpha, falling, 255, 0);
                case 2:
                    return System.Windows.Media.Color.FromArgb(alpha, 0, 255, rising);
                case 3:
                    return System.Windows.Media.Color.FromArgb(alpha, 0, falling, 255);
                case 4:
                    return System.Windows.Media.Color.FromArgb(alpha, rising, 0, 255);
                case 5:
                    return System.Windows.Media.Color.FromArgb(alpha, 255, 0, falling);
                // Reached for hue 255 up to just under 297.5. At 255 the ramp is 0, giving pure
                // red like segment 0. Larger hues fall to black.
                case 6:
                    return System.Windows.Media.Color.FromArgb(alpha, 255, rising, 0);
                default:
                    return System.Windows.Media.Colors.Black;
            }
        }

        public string ToHexString(System.Windows.Media.Color a)
        {
            // Each channel becomes two uppercase hex digits with alpha first, so opaque red gives
            // #FFFF0000.
            return string.Format("#{0}{1}{2}{3}", a.A.ToString("X2"),
a.R.ToString("X2"), a.G.ToString("X2"), a.B.ToString("X2"));
        }

        public System.Windows.Media.Color HsvToColor(byte alpha, double hue,
double saturation, double value)
        {
            // Degrees become a fraction of a turn. Any hue of 360 or more is reset to 0 below
            // rather than wrapped.
            hue /= 360;

            // Written as a negation so that a NaN saturation also takes the gray path.
            if (!(saturation > 0))
            {
                byte gray = (byte)(value * 255);
                return System.Windows.Media.Color.FromArgb(alpha, gray, gray, gray);
            }

            if (hue >= 1)
            {
                hue = 0;
            }

            hue = 6 * hue;
            int sector = (int)System.Math.Floor(hue);

            byte p = (byte)System.Math.Round(255 * value * (1 - saturation));
            // q falls and t rises across the sector. For hue 90, s 1, v 1: 1.5 gives sector 1 and
            // fraction 0.5, so q and t are 128 and the result is (128,255,0).
            byte q = (byte)System.Math.Round(255 * value * (1 - saturation * (hue - sector)));
            byte t = (byte)System.Math.Round(255 * value * (1 - saturation * (1 - (hue - sector))));
            byte v = (byte)System.Math.Round(255 * value);

            switch (sector)
            {
                case 0:
                    return System.Windows.Media.Color.FromArgb(alpha, v, t, p);
                case 1:
                    return System.Windows.Media.Color.FromArgb(alpha, q, v, p);
                case 2:
                    return System.Windows.Media.Color.FromArgb(alpha, p, v, t);
                case 3:
                    return System.Windows.Media.Color.FromArgb(alpha, p, q, v);
                case 4:
                    return System.Windows.Media.Color.FromArgb(alpha, t, p, v);
                case 5:
                    return System.Windows.Media.Color.FromArgb(alpha, v, p, q);
                // Only a negative hue gives a negative sector, which returns transparent black.
                default:
                    return System.Windows.Media.Color.FromArgb(0, 0, 0, 0);
            }
        }

        public ColorModels.HsvColor ColorToHsv(System.Windows.Media.Color a)
        {
            double red = a.R / 255d;
            double green = a.G / 255d;
            double blue = a.B / 255d;

            double max = System.Math.Max(red, System.Math.Max(green, blue));
            double min = System.Math.Min(red, System.Math.Min(green, blue));

            double hue = 0;
            if (max == min)
            {
                hue = 0;
            }
            else if (max == red && green >= blue)
            {
                hue = 60 * (green - blue) / (max - min);
            }
            else if (max == red && green < blue)
            {
                // Adding 360 keeps hue non-negative. For example, (255,0,128) gives about 329.9.
                hue = 60 * (green - blue) / (max - min) + 360;
            }
            else if (max == green)
            {
                hue = 60 * (blue - red) / (max - min) + 120;
            }
            else if (max == blue)
            {
                hue = 60 * (red - green) / (max - min) + 240;
            }

            // Black has max 0, so saturation is set to 0 instead of dividing by zero.
            double saturation = max != 0 ? 1 - min / max : 0;

            return new ColorModels.HsvColor(hue, saturation, max);
        }
    }
}
