/*
 * Rebuilds the ScottPlot series for each pen of a trend control and moves the view forward in
 * time. ScrollTrend runs only when it can take the lock on Trend. It replaces each pen's SignalXY
 * with a new series built from the pen's x and y arrays, styles it through ApplyStyle and stores
 * it back on the pen. Unless paused, it then shifts the x limits and the cursor line by the same
 * step. The pens collection is locked while it is walked, and ApplyStyle keeps LegendLabels keyed
 * by each series' hash code.
 */
using Kernel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged
    {
        #region "ScottPlot"
        /// <summary>
        /// Returns null without adding a series when the pen is null. For a non-SPC pen with
        /// scaling enabled, ConfigurePenAxis sets up the series and it is returned before
        /// ApplyStyle runs. In every other case ApplyStyle styles the series, and a non-SPC pen
        /// first refreshes the scale button state.
        /// </summary>
        public ScottPlot.Plottables.SignalXY CreateSignalXY(double[] xs, double[] ys, Pena p, bool first)
        {
            if (p == null)
                return null;

            var sxy = Trend.Plot.Add.SignalXY(xs, ys);

            bool spc = p != null ? p.IsSpc : false;

            if (spc == false)
            {
                if (IsScaleEnabled)
                {
                    ConfigurePenAxis(sxy, p, first);
                    return sxy;
                }
                UpdateBtnScale(IsScaleEnabled);
            }

            ApplyStyle(sxy, p);

            return sxy;
        }
        private void ApplyStyle(SignalXY a, Pena b)
        {
            if (a == null)
                return;
            if (b == null)
                return;

            if (b.ScottPlotSource != null)
            {
                // The pen color is copied into the ScottPlot source only when none is set yet, so
                // later changes to PenColor are not picked up here.
                if (!b.ScottPlotSource.PenColor.HasValue)
                {
                    b.ScottPlotSource.PenColor = new ScottPlot.Color(b.PenColor.Color.R, b.PenColor.Color.G, b.PenColor.Color.B, b.PenColor.Color.A);
                }
                // A hidden pen keeps its series but is drawn transparent.
                a.Color = b.IsHide ? ScottPlot.Colors.Transparent : b.ScottPlotSource.PenColor.Value;
            }

            a.LinePattern = ToLinePattern(b.IndexLineStyle);
            // A thickness that cannot be converted to float falls back to a width of 1.
            try
            {
                a.LineWidth = Convert.ToSingle(b.Thickness);
            }
            catch
            {
                a.LineWidth = 1;
            }
            // Markers are 4 larger than the line, so a width of 2 gives a marker size of 6.
            a.MarkerSize = a.LineWidth + 4;
            // Marker index 1 gives a filled circle, 2 a filled up-triangle, and any other value no
            // marker.
            a.MarkerShape = b.IndexMarkerType == 1 ? MarkerShape.FilledCircle : b.IndexMarkerType == 2 ? MarkerShape.FilledTriangleUp : MarkerShape.None;
            if (b.ShowInLegend)
                a.LegendText = string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description;

            // Pens that are not interpolated draw as horizontal steps between samples.
            a.ConnectStyle = b.IsInterpol ? ConnectStyle.Straight : ConnectStyle.StepHorizontal;

            if (LegendLabels == null)
                LegendLabels = new Dictionary<int, string>();

            // The label is recorded even when ShowInLegend is false.
            if (LegendLabels.ContainsKey(a.GetHashCode()))
            {
                LegendLabels[a.GetHashCode()] = string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description;
            }
            else
            {
                LegendLabels.Add(a.GetHashCode(), string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description);
            }
        }
        /// <summary>
        /// Any index outside 0 to 3 maps to a solid line.
        /// </summary>
        private LinePattern ToLinePattern(int a)
        {
            switch (a)
            {
                case 0:
                    return LinePattern.Solid;
                case 1:
                    return LinePattern.Dashed;
                case 2:
                    return LinePattern.DenselyDashed;
                case 3:
                    return LinePattern.Dotted;
                default:
                    return LinePattern.Solid;
            }
        }
        /// <summary>
        /// Does nothing when there is no cursor line or when IsCursorVisible is true. Each pen's
        /// cursor value is computed on the calling thread while the pens are locked. Only the
        /// string update is queued to the dispatcher.
        /// </summary>
        private void MoveCursor(double a)
        {
            if (cursorLine == null)
                return;
            if (IsCursorVisible)
                return;

            cursorLine.X += a;
            UpdateCursorTimestamp(null);

            ObservableCollection<Pena> lockedPens = pens;

            lock (lockedPens)
            {
                foreach (Pena p in pens)
                {
                    CursorUpdate update = new CursorUpdate();
                    update.Plot = this;
                    update.Pen = p;
                    update.Pen.CursorValue = GetCursorValue(update.Pen);
                    Dispatcher.BeginInvoke(new Action(update.UpdateCursorValueString));
                }
            }
        }
        #endregion

        private void ScrollTrend()
        {

            // An overlapping call skips this tick instead of waiting for the lock.
            if (!Monitor.TryEnter(Trend))
            {
                return;
            }
            try
            {
                if (Trend == null) return;
                if (pens == null) return;
                ObservableCollection<Pena> lockedPens = pens;

                lock (lockedPens)
                {
                    foreach (Pena p in pens)
                    {
                        // A pen with valid data loses its old series. Otherwise it gets a fake
                        // point and a reinitialised plot source. Either way, a fresh series is
                        // then added from its current arrays.
                        if (p.CheckScottPlotValuesLength() && p.ScottPlotSource.SignalXY != null)
                        {
                            Trend.Plot.Remove(p.ScottPlotSource.SignalXY);
                        }
                        else
                        {
                            p.AddFakePoint();
                            PlotSourceInit(p);
                        }
                        SignalXY signal = Trend.Plot.Add.SignalXY(p.ScottPlotSource.xValues, p.ScottPlotSource.yValues);
                        ApplyStyle(signal, p);
                        p.ScottPlotSource.SignalXY = signal;
                    }
                }

                if (isPaused == false)
                {
                    AxisLimits zoom = Trend.Plot.Axes.GetLimits();
                    // The step grows linearly with ScrollStepMs, which is multiplied by 0.001 and
                    // a fixed factor, so 500 ms gives half the step of 1000 ms.
                    double a = 1.1574076779652387e-05 * (ScrollStepMs * 0.001);
                    SetLimitsX(zoom.Left + a, zoom.Right + a);
                    // The cursor moves by the same amount as the view, so it keeps its place on
                    // screen.
                    MoveCursor(a);
                }
            }
            catch
            {
            }
            finally
            {
                // Exceptions are swallowed above, so the refresh, the hover label update and the
                // lock release still run when a step throws.
                Trend.Refresh();
                if (ShowTooltipInfo)
                    UpdateHoverLabel(LastMousePosition);
                Monitor.Exit(Trend);
            }

        }
    }
}
