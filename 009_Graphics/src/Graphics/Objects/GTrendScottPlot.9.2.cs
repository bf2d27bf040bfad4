/*
 * Per-pen get and set accessors for a trend object, keyed by tag name. Getters find the pen
 * through FindPen and return a fallback (empty string, false or 0) when it is missing. Setters
 * return silently when there is no plot object, the tag name is null or empty, or no pen in
 * plotObject.Pens has exactly that tag name. SetPenColor parses colour text into a brush, finds or
 * appends a matching entry in the pen's colour list, stores that entry's index and copies the
 * colour to the ScottPlot source. Its errors are logged, not thrown.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Kernel.Helpers;
using Kernel.Tag;
using Graphics.Objects.Trend;
using Color = System.Windows.Media.Color;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
	{
		public string GetPenColor(string tagName)
		{
			Trend.Pena pena = FindPen(tagName);
			if (pena == null) return string.Empty;

			Color penColor = pena.PenColor.Color;
			// Gives six uppercase hex digits with alpha dropped, e.g. R=255, G=128, B=0 gives
			// "FF8000".
			return $"{penColor.R:X2}{penColor.G:X2}{penColor.B:X2}";
		}
		public void SetPenColor(string tagName, string penColor)
		{
			if (this.plotObject == null) return;
			if (string.IsNullOrEmpty(tagName)) return;

			Trend.Pena pena = plotObject.Pens.FirstOrDefault(p => p.TagName == tagName);
			if (pena == null)
			{
				return;
			}

			try
			{
				string color = string.Empty;

				// Text counts as hex if it starts with "#" or is 6 or 8 characters that parse as
				// hex; anything else is taken as a colour name.
				bool isHex = false;
				if (penColor.StartsWith("#"))
				{
					isHex = true;
				}
				else if (penColor.Length == 6)
				{
					isHex = int.TryParse(penColor, System.Globalization.NumberStyles.HexNumber, null, out _);
				}
				else if (penColor.Length == 8)
				{
					isHex = int.TryParse(penColor, System.Globalization.NumberStyles.HexNumber, null, out _);
				}

				BrushConverter converter = new BrushConverter();
				// Adds the "#" that BrushConverter needs, so "FF8000" becomes "#FF8000"; text it
				// cannot convert throws into the catch below.
				string corLimpa = (isHex && !penColor.StartsWith("#")) ? $"#{penColor}" : penColor;
				pena.PenColor = converter.ConvertFromString(corLimpa) as SolidColorBrush;

				// ARGB integer of the new colour, compared against each named entry in PenColors.
				int passo1 = Microsoft.Research.DynamicDataDisplay.ColorHelper.ToArgb(pena.PenColor.Color);
				int index = -1;

				if (isHex)
				{
					int count = 0;
					while (count < pena.PenColors.Count)
					{
						// Matching is by ARGB value, so hex input equal to an existing named
						// colour reuses that entry instead of adding a duplicate.
						int passo2 = System.Drawing.Color.FromName(pena.PenColors[count]).ToArgb();
						if (passo1 == passo2)
						{
							index = count;
							break;
						}

						++count;
					}

					// An unmatched hex colour is stored as the brush's "#AARRGGBB" text.
					color = pena.PenColor.ToString();
				}
				else
				{
					// Names match case-insensitively; a found entry keeps the list's spelling.
					index = pena.PenColors.FindIndex(item => { return (item.ToLower() == penColor.ToLower()); });
					color = index != -1 ? pena.PenColors[index] : penColor;
				}

				// Appending an unmatched colour makes PenColorValue always index an existing
				// entry.
				if (index == -1)
				{
					pena.PenColors.Add(color);
					index = pena.PenColors.Count - 1;
				}

				pena.PenColorValue = index;

				var scottPlotSource = pena.ScottPlotSource;
				if (scottPlotSource != null)
				{
					scottPlotSource.PenColor = new ScottPlot.Color(
										pena.PenColor.Color.R,
										pena.PenColor.Color.G,
										pena.PenColor.Color.B,
										pena.PenColor.Color.A);
				}
			}
			catch (Exception)
			{
				RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, Kernel.Messages.RuntimeSource.Graphic, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_PenColorParameter, tagName));
			}
		}



		public bool GetPenInterpolated(string tagName)
		{
			Pena pena = FindPen(tagName);
			if (pena == null) return false;

			return pena.IsInterpol;
		}
		public void SetPenInterpolated(string tagName, bool interpol)
		{
			if (plotObject == null) return;
			if (string.IsNullOrEmpty(tagName)) return;

			Pena pena = plotObject.Pens.FirstOrDefault(item => { return item.TagName == tagName; });
			if (pena != null)
			{
				pena.IsInterpol = interpol;
			}
		}



		public double GetPenMin(string tagName)
		{
			Pena pena = FindPen(tagName);
			// A missing pen yields 0 through GetValueOrDefault.
			double? value = pena == null ? null : pena.Min;
			return value.GetValueOrDefault();
		}
		public void SetPenMin(string tagName, double min)
		{
			if (plotObject == null) return;
			if (string.IsNullOrEmpty(tagName)) return;

			Pena pena = plotObject.Pens.FirstOrDefault(item => { return item.TagName == tagName; });
			if (pena != null)
			{
				pena.Min = min;
			}
		}



		public double GetPenMax(string tagName)
		{
			Pena pena = FindPen(tagName);
			// A missing pen yields 0, the same as in GetPenMin.
			double? value = pena == null ? null : pena.Max;
			return value.GetValueOrDefault();
		}
		public void SetPenMax(string tagName, double max)
		{
			if (plotObject == null) return;
			if (string.IsNullOrEmpty(tagName)) return;

			Pena pena = plotObject.Pens.FirstOrDefault(item => { return item.TagName == tagName; });
			if (pena != null)
			{
				pena.Max = max;
			}
		}
		public int GetPenMarker(string tagName)
		{
			Pena pena = FindPen(tagName);
			if (pena == null) return 0;

			return pena.IndexMarkerType;
		}
		public void SetPenMarker(string tagName, int marker)
		{
			// Only markers 0 to 2 are accepted. This check runs before the plot and tag checks, so
			// an out-of-range marker is logged even when no pen matches.
			if ((marker < 0) || (marker > 2))
			{
				RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Info, Kernel.Messages.RuntimeSource.Graphic, string.Format(ConfigSuite.Internationalization.StringTable.Trend_InvalidParameter, ConfigSuite.Internationalization.StringTable.Trend_MarkerParameter, tagName));
				return;
			}

			if (plotObject == null) return;
			if (string.IsNullOrEmpty(tagName)) return;

			Pena pena = plotObject.Pens.FirstOrDefault(item => { return item.TagName == tagName; });
			if (pena != null)
			{
				pena.IndexMarkerType = marker;
			}
		}
	}
}
