/*
 * Shows a hover tooltip on the trend chart. For a mouse position it searches every SignalXY
 * plottable for the data point nearest the cursor within 15 pixels, then moves a text label and a
 * marker onto that point and redraws. The label and marker are created once and then reused.
 * lastCursorX and lastCursorInfo remember what is shown, so a hover that changes nothing skips the
 * redraw. Reads and changes of the plottable list lock on Trend, so other code that edits the list
 * should lock the same object.
 */
namespace Graphics.Objects.Trend
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using ScottPlot;
    using ScottPlot.Plottables;
    using Color = ScottPlot.Color;

    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Add the tooltip over the chart.
        /// </summary>
        private void ShowDataInfo(Point a)
        {
            string name = string.Empty;
            DataPoint d;
            double dist;
            int numberofdecimals;
            Coordinates cs;
            Marker vline;
            Text pointer;
            Pixel point;
            Color lineColor;

            // Created only on the first call and kept in cursorLabel; later calls just change its
            // text, offsets and location.
            if (cursorLabel == null)
            {
                cursorLabel = Trend.Plot.Add.Text(string.Empty, 0, 0);
                // Pointer properties
                cursorLabel.LabelBorderColor = Colors.Black;
                cursorLabel.LabelBorderWidth = 1;
                cursorLabel.LabelBackgroundColor = Colors.White;
                cursorLabel.LabelShadowOffset = new PixelOffset(3, 3);
                cursorLabel.LabelShadowColor = new Color(0, 0, 0, 60);
                cursorLabel.LabelPadding = 7;
            }
            if (cursorMarker == null)
            {
                cursorMarker = Trend.Plot.Add.Marker(0, 0);
            }

            Pixel mouse = new Pixel(a.X, a.Y);
            // A NaN DataPoint means nothing has been found yet, and dist starts at MaxValue so the
            // first real candidate always wins.
            d = new DataPoint(double.NaN, double.NaN, 0);
            dist = double.MaxValue;
            lineColor = Colors.Transparent;
            numberofdecimals = NumberOfDecimals;
            cs = Coordinates.NaN;
            point = Pixel.NaN;

            Monitor.Enter(Trend);
            try
            {
                foreach (var plot in Trend.Plot.PlottableList)
                {
                    // The pointer is being or not shown depending if there's any datapoint
                    if (plot is SignalXY realsignal && realsignal.Axes != null)
                    {
                        // The mouse pixel goes through each signal's own axes, so distances are
                        // measured in that signal's coordinate units.
                        Coordinates xy = realsignal.Axes.GetCoordinates(mouse);
                        DataPoint near_point = realsignal.GetNearest(xy, Trend.Plot.LastRender, 15);
                        // Points with a negative X are skipped, just like points that are not
                        // real.
                        if (!near_point.IsReal || near_point.X < 0)
                            continue;
                        double distance = xy.Distance(new Coordinates(near_point.X, near_point.Y));
                        // The strict comparison keeps the earlier signal when two distances are
                        // equal.
                        if (distance >= dist)
                            continue;
                        dist = distance;
                        d = near_point;
                        // A label stored in axisLabels under the signal's hash code takes
                        // precedence over its LegendText.
                        int key = realsignal.GetHashCode();
                        if (axisLabels != null && axisLabels.ContainsKey(key))
                            name = axisLabels[key];
                        else
                            name = realsignal.LegendText;
                        lineColor = realsignal.LineColor;
                        // The point goes to pixels through the signal's axes and back through the
                        // plot's default axes, because the label and marker are placed in
                        // default-axis coordinates.
                        point = realsignal.Axes.GetPixel(new Coordinates(near_point.X, near_point.Y));
                        cs = Trend.Plot.GetCoordinates(point);
                        // The first pen whose descriptor name matches the shown name sets the
                        // decimals; with no match, NumberOfDecimals stays.
                        Pena pen = Pens.FirstOrDefault(x => x.Descriptor.BasicData.Name == name);
                        if (pen != null)
                            numberofdecimals = pen.NumberOfDecimals;
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // The lock is released even if enumeration throws; any exception is swallowed and
                // the best point found before it is kept.
                Monitor.Exit(Trend);
            }

            vline = cursorMarker;
            pointer = cursorLabel;

            if (!d.IsReal)
            {
                // If nothing is near and the cursor is already hidden, it returns without a
                // redraw, so idle mouse moves cost no refresh.
                if (double.IsNaN(lastCursorX))
                    return;
                lastCursorX = double.NaN;
                // Hide the pointer.
                pointer.IsVisible = false;
                vline.IsVisible = false;
                Trend.Refresh();
                return;
            }

            // Point being shown is the same as the already shown one
            if (lastCursorX == d.X && lastCursorInfo == name)
                return;

            // Both X and name are compared, so two series at the same X still update the label.
            lastCursorInfo = name;
            lastCursorX = d.X;

            string optionaldate = string.Empty;
            try
            {
                // X is read as an OLE Automation date; an out-of-range value throws, and the date
                // line is then left out.
                DateTime dateTime = DateTime.FromOADate(d.X);
                optionaldate = dateTime.ToString();
            }
            catch { }

            // A format such as "N2" adds group separators, so 1234.5 shows as 1,234.50 in a
            // culture that uses commas.
            pointer.LabelText = name + "\n" + d.Y.ToString("N" + numberofdecimals);
            if (!string.IsNullOrEmpty(optionaldate))
            {
                pointer.LabelText += "\n" + optionaldate;
            }

            // Sizes come from the last render and so reflect the previous text. With a width of
            // 100, the offset is -43, which becomes 7 near the left edge of the data area and -93
            // near the right edge.
            pointer.LabelOffsetX = -pointer.LabelLastRenderPixelRect.Width / 2 + 7;
            if (point.X < Trend.Plot.LastRender.DataRect.Left + pointer.LabelLastRenderPixelRect.Width / 2)
                pointer.LabelOffsetX += pointer.LabelLastRenderPixelRect.Width / 2;
            else if (point.X > Trend.Plot.LastRender.DataRect.Right - pointer.LabelLastRenderPixelRect.Width / 2)
                pointer.LabelOffsetX -= pointer.LabelLastRenderPixelRect.Width / 2;

            // If the point is less than one label height below the top of the data area, the label
            // goes 15 pixels below it; otherwise it goes above it.
            pointer.LabelOffsetY =
                point.Y < Trend.Plot.LastRender.DataRect.Top + pointer.LabelLastRenderPixelRect.Height
                ? 15
                : -pointer.LabelLastRenderPixelRect.Height;

            pointer.Location = cs;
            pointer.IsVisible = true;
            vline.Color = lineColor;
            vline.Location = cs;
            vline.IsVisible = true;

            // Removing and re-adding moves the marker and then the label to the end of the list,
            // so they are drawn after the signals and the label sits above the marker.
            Monitor.Enter(Trend);
            try
            {
                // This behaviour forces the pointer line to go front.
                Trend.Plot.PlottableList.Remove(pointer);
                Trend.Plot.PlottableList.Remove(vline);
                Trend.Plot.PlottableList.Add(vline);
                Trend.Plot.PlottableList.Add(pointer);
            }
            catch
            {
            }
            finally
            {
                Monitor.Exit(Trend);
            }

            Trend.Refresh();
        }
    }
}
