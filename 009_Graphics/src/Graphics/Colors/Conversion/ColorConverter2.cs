/*
 * Converts between WPF Color values, hex text and HSV. ColorFromHue walks a single hue value
 * around six colour-wheel sectors at full brightness. ColorFromHsv builds a colour from a hue in
 * degrees plus saturation and value. ToHsv goes the other way, returning an HsvColor whose hue is
 * in degrees and whose saturation and value lie in 0..1. All methods are static and share no
 * state.
 */
using System;
using System.Windows.Media;

namespace Graphics.Colors.Conversion
{
    internal class ColorConverter2
    {
        /// <summary>
        /// Hue here is on a 0..255 scale, not degrees; inputs whose scaled value exceeds 255 fall
        /// through to black.
        /// </summary>
        public static Color ColorFromHue(byte alpha, double hue)
        {
            double sectors = 6;
            // Scaling by six spreads the range over six bands of 255 each: the remainder is the
            // ramp within a band and the quotient picks the band. For hue 50: 300, sector 1,
            // rising 45, falling 210, giving (210,255,0).
            hue *= sectors;

            byte rising = (byte)(hue % 255);
            byte falling = (byte)(255 - rising);

            int sector = (int)(hue / 255);

            switch (sector)
            {
                default:
                    return System.Windows.Media.Colors.Black;

                case 0:
                    return Color.FromArgb(alpha, 255, rising, 0);

                case 1:
                    return Color.FromArgb(alpha, falling, 255, 0);

                case 2:
                    return Color.FromArgb(alpha, 0, 255, rising);

                case 3:
                    return Color.FromArgb(alpha, 0, falling, 255);

                case 4:
                    return Color.FromArgb(alpha, rising, 0, 255);

                case 5:
                    return Color.FromArgb(alpha, 255, 0, falling);

                // Hue exactly 255 gives 1530, sector 6 with rising 0, so the wheel closes on pure
                // red.
                case 6:
                    return Color.FromArgb(alpha, 255, rising, 0);
            }
        }

        /// <summary>
        /// Produces #AARRGGBB, two uppercase hex digits per channel with alpha first.
        /// </summary>
        public static string ToHexString(Color color)
        {
            return string.Format("#{0}{1}{2}{3}", new object[]
            {
        color.A.ToString("X2"),
        color.R.ToString("X2"),
        color.G.ToString("X2"),
        color.B.ToString("X2")
            });
        }

        public static Color ColorFromHsv(byte alpha, double hue, double saturation, double value)
        {
            // Hue arrives in degrees; 360 or more resets to 0 (red) rather than wrapping by
            // modulo, so 400 also yields red.
            hue /= 360.0;

            if (hue >= 1.0)
                hue = 0.0;

            if (saturation > 0.0)
            {
                hue *= 6.0;

                int sector = (int)Math.Floor(hue);

                byte full = (byte)Math.Round(255.0 * value);
                byte low = (byte)Math.Round(255.0 * value * (1.0 - saturation));
                // The fraction hue - sector drives both ramps: rising grows and falling shrinks
                // across a sector. For hue 90, s=1, v=1: 1.5, sector 1, fraction 0.5, falling
                // rounds 127.5 to 128, giving (128,255,0).
                byte rising = (byte)Math.Round(255.0 * value * (1.0 - saturation * (1.0 - (hue - sector))));
                byte falling = (byte)Math.Round(255.0 * value * (1.0 - saturation * (hue - sector)));

                switch (sector)
                {
                    // A negative hue gives a negative sector and lands here, returning fully
                    // transparent black.
                    default:
                        return Color.FromArgb(0, 0, 0, 0);

                    case 0:
                        return Color.FromArgb(alpha, full, rising, low);

                    case 1:
                        return Color.FromArgb(alpha, falling, full, low);

                    case 2:
                        return Color.FromArgb(alpha, low, full, rising);

                    case 3:
                        return Color.FromArgb(alpha, low, falling, full);

                    case 4:
                        return Color.FromArgb(alpha, rising, low, full);

                    case 5:
                        return Color.FromArgb(alpha, full, low, falling);
                }
            }
            else
            {
                // This grey path truncates instead of rounding, unlike the chromatic channels
                // above.
                byte gray = (byte)(value * 255.0);

                return Color.FromArgb(alpha, gray, gray, gray);
            }
        }

        public static Graphics.Colors.Hsv.HsvColor ToHsv(Color color)
        {
            // Alpha is ignored; channels are normalised to 0..1 and the largest later becomes the
            // value.
            double red = color.R / 255.0;

            double green = color.G / 255.0;

            double blue = color.B / 255.0;

            double max = Math.Max(red, Math.Max(green, blue));

            double min = Math.Min(red, Math.Min(green, blue));

            double hue = 0.0;

            double saturationValue;

            // Guards black, where min / max would divide by zero.
            if (max != 0.0)
                saturationValue = 1.0 - min / max;
            else
                saturationValue = 0.0;

            double saturation = saturationValue;

            // Greys keep hue 0. Each branch measures the offset from the dominant channel's
            // primary at 0, 120 or 240 degrees; adding 360 keeps red-dominant colours with more
            // blue than green positive, e.g. (255,0,128) gives about 330.
            if (max != min)
            {
                if (max == red && green >= blue)
                    hue = 60.0 * (green - blue) / (max - min);
                else if (max == red && green < blue)
                    hue = 60.0 * (green - blue) / (max - min) + 360.0;
                else if (max == green)
                    hue = 60.0 * (blue - red) / (max - min) + 120.0;
                else if (max == blue)
                    hue = 60.0 * (red - green) / (max - min) + 240.0;
            }

            return new Graphics.Colors.Hsv.HsvColor(hue, saturation, max);
        }
    }
}
