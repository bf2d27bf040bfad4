/*
 * Converts WPF Color values to and from a hue-only scale, HSV components and an ARGB hex string.
 * The methods share no state and can be called in any order. FromHsv takes and ToHsv returns hue
 * in degrees, with saturation and value as fractions from 0 to 1.
 */
using System;
using System.Windows.Media;
using ColorModels;

namespace ColorConversion
{
	internal class ColorConverter
	{
		public Color FromHue(byte alpha, double hue)
		{
			// Scaling by 6 spreads hue over six sectors, each 255 wide, so hue runs from 0 to 255;
			// e.g. hue 50 gives 300, so rising is 45, sector is 1 and the color is (210,255,0).
			hue *= 6;
			byte rising = (byte)(hue % 255.0);
			byte falling = (byte)(255 - rising);
			int sector = (int)(hue / 255.0);
			switch (sector)
			{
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
				case 6:
					// Reached when hue is 255 or a little more, which brings the wheel back to the
					// red-to-yellow ramp.
					return Color.FromArgb(alpha, 255, rising, 0);
				default:
					return Colors.Black;
			}
		}

		public string ToHexString(Color color)
		{
			return string.Format("#{0}{1}{2}{3}", new object[4]
			{
				color.A.ToString("X2"),
				color.R.ToString("X2"),
				color.G.ToString("X2"),
				color.B.ToString("X2"),
			});
		}

		public Color FromHsv(byte alpha, double hue, double saturation, double value)
		{
			hue /= 360.0;
			if (saturation > 0.0)
			{
				// Any hue of 360 degrees or more becomes 0 rather than wrapping around.
				if (hue >= 1.0)
				{
					hue = 0.0;
				}
				hue = (6.0 * hue);
				int sector = (int)Math.Floor(hue);
				byte min = (byte)Math.Round(255.0 * value * (1.0 - saturation));
				// falling and rising interpolate by the fraction within the sector; e.g. hue 90,
				// saturation 1 and value 1 give 1.5, so falling is 128 and the color is
				// (128,255,0).
				byte falling = (byte)Math.Round(255.0 * value * (1.0 - saturation * (hue - sector)));
				byte rising = (byte)Math.Round(255.0 * value * (1.0 - saturation * (1.0 - (hue - sector))));
				byte max = (byte)Math.Round(255.0 * value);
				switch (sector)
				{
					case 0:
						return Color.FromArgb(alpha, max, rising, min);
					case 1:
						return Color.FromArgb(alpha, falling, max, min);
					case 2:
						return Color.FromArgb(alpha, min, max, rising);
					case 3:
						return Color.FromArgb(alpha, min, falling, max);
					case 4:
						return Color.FromArgb(alpha, rising, min, max);
					case 5:
						return Color.FromArgb(alpha, max, min, falling);
					default:
						return Color.FromArgb(0, 0, 0, 0);
				}
			}
			// Zero or negative saturation gives gray, truncated rather than rounded.
			byte gray = (byte)(value * 255.0);
			return Color.FromArgb(alpha, gray, gray, gray);
		}

		public HsvColor ToHsv(Color color)
		{
			double red = color.R / 255.0;
			double green = color.G / 255.0;
			double blue = color.B / 255.0;
			double max = Math.Max(red, Math.Max(green, blue));
			double min = Math.Min(red, Math.Min(green, blue));
			double hue = 0.0;
			if (max == min)
			{
				hue = 0.0;
			}
			else if (max == red)
			{
				if (green >= blue)
				{
					hue = 60.0 * (green - blue) / (max - min);
				}
				else
				{
					hue = 60.0 * (green - blue) / (max - min) + 360.0;
				}
			}
			else if (max == green)
			{
				hue = 60.0 * (blue - red) / (max - min) + 120.0;
			}
			else if (max == blue)
			{
				hue = 60.0 * (red - green) / (max - min) + 240.0;
			}
			// Value is the largest channel, and black gets saturation 0 so that min/max never
			// divides by zero.
			double saturation = max != 0.0 ? 1.0 - min / max : 0.0;
			return new HsvColor(hue, saturation, max);
		}
	}
}
