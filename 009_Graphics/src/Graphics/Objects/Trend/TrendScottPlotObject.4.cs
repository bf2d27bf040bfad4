/*
 * Shows a tooltip and a marker at the signal point nearest the mouse on the ScottPlot trend chart.
 * While holding a lock on Trend, it scans every SignalXY plottable and keeps the closest point.
 * The label text comes from LegendLabels, keyed by the signal's hash code, or else from the legend
 * text. The decimals come from the matching pen. The fields lastMouseX and lastCursorInfo persist
 * between calls to skip redundant refreshes, and cursorLabel and cursorMarker are created lazily
 * and then reused.
 */
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
		private void UpdateHoverLabel(Point mousePoint)
        {
            {
                string labelText = string.Empty;
                DataPoint nearestPoint = new(double.NaN, double.NaN, 0);
                double distanceFromMouseCursor = double.MaxValue;
                Color markerColor = ScottPlot.Colors.Transparent;
                int nod = NumberOfDecimals;
                Coordinates coords = Coordinates.NaN;
                Pixel pxNearest = Pixel.NaN;

                if (cursorLabel is null)
                {
                    cursorLabel = Trend.Plot.Add.Text(string.Empty, 0, 0);
                    cursorLabel.LabelBorderColor = ScottPlot.Colors.Black;
                    cursorLabel.LabelBorderWidth = 1;
                    cursorLabel.LabelBackgroundColor = ScottPlot.Colors.White;
                    cursorLabel.LabelShadowOffset = new(3, 3);
                    cursorLabel.LabelShadowColor = new(0, 0, 0, 60);
                    cursorLabel.LabelPadding = 7;
                }
                if (cursorMarker is null)
				{
					cursorMarker = Trend.Plot.Add.Marker(0, 0, MarkerShape.FilledCircle);
				}
				Pixel pxMouseLocation = new(mousePoint.X, mousePoint.Y);

                // Enumeration happens under the Trend lock. Any exception ends the scan silently
                // and keeps the best point found so far.
                Monitor.Enter((object)Trend);
				try
				{
					foreach (IPlottable plot in Trend.Plot.PlottableList)
					{
						if (plot is not SignalXY signal)
						{
							continue;
						}

						if (signal.Axes is null)
						{
							continue;
						}

						Coordinates pointCoords = signal.Axes.GetCoordinates(pxMouseLocation);
						// Searches within 15 pixels using the previous render's layout. Points
						// with negative X are rejected.
						DataPoint nearest = signal.GetNearest(pointCoords, Trend.Plot.LastRender, 15);
						if (!nearest.IsReal || nearest.X < 0)
						{
							continue;
						}

						double distance = pointCoords.Distance(new Coordinates(nearest.X, nearest.Y));
						// Only a strictly closer point replaces the current one, so on a tie the
						// earlier signal in list order wins.
						if (distance >= distanceFromMouseCursor)
						{
							continue;
						}

						distanceFromMouseCursor = distance;
						nearestPoint = nearest;

						if (LegendLabels is not null && LegendLabels.ContainsKey(signal.GetHashCode()))
						{
							labelText = LegendLabels[signal.GetHashCode()];
						}
						else
						{
							labelText = signal.LegendText;
						}

						markerColor = signal.LineColor;
						pxNearest = signal.Axes.GetPixel(new Coordinates(nearest.X, nearest.Y));
						coords = Trend.Plot.GetCoordinates(pxNearest);

                        // Uses the pen whose Description equals the label; if none matches,
                        // NumberOfDecimals from the control is kept.
                        Pena? pena = Pens.FirstOrDefault(x => x.Description == labelText);
                        if (pena is not null)
                        {
                            nod = pena.NumberOfDecimals;
                        }
					}
				}
				catch
				{
				}
                finally
                {
					Monitor.Exit((object)Trend);
                }

                Text tt = cursorLabel;
				Marker marker1 = cursorMarker;
				// Hides the label and marker only once per miss. Setting lastMouseX to NaN makes
				// later misses return without refreshing.
				if (!nearestPoint.IsReal)
				{
					if (!double.IsNaN(lastMouseX))
					{
						lastMouseX = double.NaN;
						tt.IsVisible = false;
						marker1.IsVisible = false;
						Trend.Refresh();
					}
					return;
				}

				// The same X and label as the last hover means nothing visible changed, so no
				// refresh is needed.
				if (lastMouseX == nearestPoint.X && lastCursorInfo == labelText)
				{
					return;
				}

				lastCursorInfo = labelText;
				lastMouseX = nearestPoint.X;
				string dateText = string.Empty;
				try
				{
					// X is read as an OLE Automation date. If conversion fails, the date line is
					// omitted.
					DateTime dt = DateTime.FromOADate(nearestPoint.X);
					dateText = dt.ToString();
				}
				catch
				{
				}
				// For example, nod 2 and Y 1234.5 give "1,234.50" in an en-US culture.
				tt.LabelText = labelText + "\n" + nearestPoint.Y.ToString("N" + nod);
				if (!string.IsNullOrEmpty(dateText))
				{
					tt.LabelText += "\n" + dateText;
				}

				// Sizes come from the label's last render. Near the left or right edge of the data
				// area, the label shifts by half its width to stay inside.
				tt.LabelOffsetX = -(tt.LabelLastRenderPixelRect.Width / 2) + 7;
				if (pxNearest.X < Trend.Plot.LastRender.DataRect.Left + (tt.LabelLastRenderPixelRect.Width / 2))
				{
					tt.LabelOffsetX += tt.LabelLastRenderPixelRect.Width / 2;
				}
				else
				{
					if (pxNearest.X > Trend.Plot.LastRender.DataRect.Right - (tt.LabelLastRenderPixelRect.Width / 2))
					{
						tt.LabelOffsetX -= tt.LabelLastRenderPixelRect.Width / 2;
					}
				}
				// Near the top edge the label sits 15 px below the point; otherwise it sits its
				// own height above.
				tt.LabelOffsetY = pxNearest.Y < Trend.Plot.LastRender.DataRect.Top + tt.LabelLastRenderPixelRect.Height ? 15 : -tt.LabelLastRenderPixelRect.Height;
				tt.Location = coords;
				tt.IsVisible = true;

				marker1.Color = markerColor;
				marker1.Location = coords;
				marker1.IsVisible = true;

				Monitor.Enter((object)Trend);
				try
				{
					// Re-adding the marker and then the label puts them last, so they draw over
					// the signals, with the label on top.
					Trend.Plot.PlottableList.Remove(tt);
					Trend.Plot.PlottableList.Remove(marker1);
					Trend.Plot.PlottableList.Add(marker1);
					Trend.Plot.PlottableList.Add(tt);
				}
				catch
				{
				}
				finally
				{
                    Monitor.Exit((object)Trend);
                }
				Trend.Refresh();
            }
        }
    }
}
