using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ScottPlot;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Graphics.Objects
{
	public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
	{
#if false // repeat of GTrendScottPlot.8.2.cs
		/// <summary>
		/// Empty tag, no plot or unknown tag is ignored silently. Only the first pen with that tag
		/// changes.
		/// </summary>
		public void SetPenThickness(string tagName, double thickness)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return;
			}
			if (trendPlot == null)
			{
				return;
			}
			Pena pena = trendPlot.Pens.FirstOrDefault((Pena x) => x.TagName == tagName);
			if (pena != null)
			{
				pena.Thickness = thickness;
			}
		}
#endif

		public string GetPenColor(string tagName)
		{
			// gesuchten Stift ermitteln
			Pena pen = FindPen2(tagName);
			// Stiftfarbe zurückgeben, wenn der Stift gefunden wurde,
			// ansonsten leeren String zurückgeben.
			if (pen != null)
			{
				System.Windows.Media.Color color = pen.PenColor.Color;
				// Returns RRGGBB with no "#" and no alpha, e.g. pure red gives "FF0000". This
				// six-character form is read back as hex by SetPenColor.
				DefaultInterpolatedStringHandler defaultInterpolatedStringHandler = new DefaultInterpolatedStringHandler(0, 3);
				defaultInterpolatedStringHandler.AppendFormatted(color.R, "X2");
				defaultInterpolatedStringHandler.AppendFormatted(color.G, "X2");
				defaultInterpolatedStringHandler.AppendFormatted(color.B, "X2");
				return defaultInterpolatedStringHandler.ToStringAndClear();
			}
			return string.Empty;
		}

		public void SetPenColor(string tagName, string penColor)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return;
			}
			if (trendPlot == null)
			{
				return;
			}
			// gesuchten Stift ermitteln
			Pena pena = trendPlot.Pens.FirstOrDefault((Pena x) => x.TagName == tagName);
			// Menüindex der Stiftfarbe
			int index_pencolor = -1;
			string tpencolor = string.Empty;
			int valueOfColorFromParameter = 0;

			// gesuchten Stift gefunden?
			if (pena != null)
			{
				try
				{
					bool isHexColor;
					// A leading "#" always counts as hex. Otherwise only 6 or 8 characters that
					// parse as a hex number do; any other string is taken as a colour name.
					if (penColor.StartsWith("#"))
					{
						isHexColor = true;
					}
					else if (penColor.Length == 6 || penColor.Length == 8)
					{
						isHexColor = int.TryParse(penColor, System.Globalization.NumberStyles.HexNumber, null, out _);
					}
					else
					{
						isHexColor = false;
					}

					// A bare hex value gets "#" added, e.g. "FF0000" becomes "#FF0000". A string
					// the converter cannot read throws, and the catch below logs it.
					BrushConverter converter = new BrushConverter();

					// Stiftfarbe aus Scriptingparameter ermitteln
					pena.PenColor = converter.ConvertFromString(isHexColor ? penColor.StartsWith("#") ? penColor : "#" + penColor : penColor) as SolidColorBrush;

					tpencolor = string.Empty;

					// umwandeln der ermittelten Stiftfarbe z.B. in den Wert -7480111
					valueOfColorFromParameter = Microsoft.Research.DynamicDataDisplay.ColorHelper.ToArgb(pena.PenColor.Color);
					index_pencolor = -1;

					// Hex input is matched to a named list entry by ARGB value, e.g. "#FF0000"
					// selects "Red" if the list has it. Otherwise the brush text, "#AARRGGBB", is
					// stored.
					if (isHexColor)
					{
						// Index der Farbe mit gleichem Wert in der Liste aller Farben suchen
						for (int i = 0; i < pena.PenColors.Count; i++)
						{
							string colorName = pena.PenColors[i];
							if (System.Drawing.Color.FromName(colorName).ToArgb() == valueOfColorFromParameter)
							{
								index_pencolor = i;
								break;
							}
						}
						tpencolor = pena.PenColor.ToString();
					}
					else
					{
						// Names must match a list entry exactly, including case. An unmatched name
						// is kept as the caller wrote it.
						index_pencolor = pena.PenColors.FindIndex((string x) => x == penColor);
						tpencolor = index_pencolor != -1 ? pena.PenColors[index_pencolor] : penColor;
					}

					// An unmatched colour is appended, so PenColorValue always points at a valid
					// list entry.
					if (index_pencolor == -1)
					{
						// hänge die Stiftfarbe an die Liste der verfügbaren Farben an.
						pena.PenColors.Add(tpencolor);
						index_pencolor = pena.PenColors.Count - 1;
					}
					// weise den gefundenen Wert der Stiftfarbe zu
					pena.PenColorValue = index_pencolor;

					// The live plot gets the new colour, including alpha.
					ScottPlotValue scottPlotSource = pena.ScottPlotSource;
					if (scottPlotSource != null)
					{
						System.Windows.Media.Color color = pena.PenColor.Color;
						byte r = color.R;
						color = pena.PenColor.Color;
						byte g = color.G;
						color = pena.PenColor.Color;
						byte b = color.B;
						color = pena.PenColor.Color;
						scottPlotSource.PenColor = new global::ScottPlot.Color(r, g, b, color.A);
					}
				}
				catch (Exception)
				{
					// Only the tag name is logged; the exception is discarded.
					RuntimeLogger.Log(ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.TRENDDIAGRAM, string.Format(StringTable.Trend_InvalidParameter, StringTable.Trend_PenColorParameter, tagName));
				}
			}
		}

		public bool GetPenInterpolated(string tagName)
		{
			Pena pena = FindPen2(tagName);
			if (pena != null)
			{
				return pena.IsInterpol;
			}
			return false;
		}

		public void SetPenInterpolated(string tagName, bool interpol)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return;
			}
			if (trendPlot == null)
			{
				return;
			}
			Pena pena = trendPlot.Pens.FirstOrDefault((Pena x) => x.TagName == tagName);
			if (pena != null)
			{
				pena.IsInterpol = interpol;
			}
		}

		public double GetPenMin(string tagName)
		{
			Pena pena = FindPen2(tagName);
			double? num = null;
			if (pena != null)
			{
				num = pena.Min;
			}
			// An unknown tag gives 0, which looks the same as a real minimum of 0.
			return num.GetValueOrDefault();
		}

		public void SetPenMin(string tagName, double min)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return;
			}
			if (trendPlot == null)
			{
				return;
			}
			Pena pena = trendPlot.Pens.FirstOrDefault((Pena x) => x.TagName == tagName);
			if (pena != null)
			{
				pena.Min = min;
			}
		}

		public double GetPenMax(string tagName)
		{
			Pena pena = FindPen2(tagName);
			double? num = null;
			if (pena != null)
			{
				num = pena.Max;
			}
			return num.GetValueOrDefault();
		}

		public void SetPenMax(string tagName, double max)
		{
			if (string.IsNullOrEmpty(tagName))
			{
				return;
			}
			if (trendPlot == null)
			{
				return;
			}
			Pena pena = trendPlot.Pens.FirstOrDefault((Pena x) => x.TagName == tagName);
			if (pena != null)
			{
				pena.Max = max;
			}
		}

		public int GetPenMarker(string tagName)
		{
			Pena pena = FindPen2(tagName);
			if (pena != null)
			{
				return pena.IndexMarkerType;
			}
			return 0; // wenn der Stift nicht gefunden wird, gebe 0 zurueck
		}
	}
}
