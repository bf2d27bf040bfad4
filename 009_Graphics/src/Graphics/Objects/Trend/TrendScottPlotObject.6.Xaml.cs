using System;
using System.Collections.Generic;
using ScottPlot;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Threading;
using ScottPlot.Plottables;
using ScottPlot.Interactivity.UserActionResponses;
using Color = ScottPlot.Color;
using System.Windows.Media;
using SYROZA.SymbolFactory.API;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Interaction logic for TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, System.ComponentModel.INotifyPropertyChanged, IDisposable
    {
        #region Properties

        private void UpdateTraces()
        {
            // Skips this tick if another update already holds the chart, so ticks never queue up.
            if (!Monitor.TryEnter(Trend))
                return;
            try
            {
                if (Trend != null && pens != null)
                {
                    // The same reference is used for Exit, so the lock released is the one that
                    // was taken.
                    var lockedPens = pens;
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(lockedPens, ref lockTaken);
                        var enums = pens.GetEnumerator();
                        try
                        {
                            while (enums.MoveNext())
                            {
                                Pena item = enums.Current;
                                if (item.CheckScottPlotValuesLength() && item.ScottPlotSource.SignalXY != null)
                                {
                                    //Сброс общих Xs
                                    Trend.Plot.Remove(item.ScottPlotSource.SignalXY);
                                    axisLabels?.Remove(item.ScottPlotSource.SignalXY.GetHashCode());
                                    //Добавление серии в график
                                    var signal = Trend.Plot.Add.SignalXY(item.ScottPlotSource.xValues, item.ScottPlotSource.yValues);
                                    // A newly added signal has default styling, so it must be
                                    // restyled before replacing the old one.
                                    StyleSignal(signal, item);
                                    signal.Axes = item.ScottPlotSource.SignalXY.Axes;
                                    item.ScottPlotSource.SignalXY = signal;
                                }
                                //добавление "пустой" точки
                                item.AddFakePoint();
                                ScheduleSpcRefresh(item);
                            }
                        }
                        finally
                        {
                            enums.Dispose();
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(lockedPens);
                    }
                    if (!isPaused)
                    {
                        var limits = Trend.Plot.Axes.GetLimits();
                        // With ScrollStepMs at 1000, val is about 1.157e-05, and both axis limits
                        // and the cursor move by that same amount.
                        var val = 1.1574076779652387e-05 * (ScrollStepMs * 0.001);
                        SetLimitsX(limits.Left + val, limits.Right + val);
                        MoveCursor(val);
                    }
                }
            }
            catch { }
            finally
            {
                // Runs even after an exception, so the chart repaints and the lock is always
                // released.
                Trend.Refresh();
                if (ShowTooltipInfo) FillTooltip(lastMousePosition);
                Monitor.Exit(Trend);
            }
        }

#if false // repeat of TrendScottPlotObject.5.2.xaml.cs
        private void MoveCursor(double offset)
        {
            if (cursorLine == null || interactionSuspended)
                return;
            // Shifting by the axis offset keeps the cursor at the same screen position.
            cursorLine.X += offset;
            UpdateCursorTimestamp(null);
            var lockedPens = pens;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(lockedPens, ref lockTaken);
                var enums = pens.GetEnumerator();
                try
                {
                    while (enums.MoveNext())
                    {
                        // A fresh updater per pen gives each queued callback its own pen.
                        var updater = new CursorLabelUpdater();
                        updater.Owner = this;
                        updater.Pen = enums.Current;
                        // The value is read while the pens lock is held, but the label update runs
                        // later on the UI thread.
                        updater.Pen.CursorValue = GetCursorValue(updater.Pen);
                        Dispatcher.BeginInvoke(new Action(updater.UpdateCursorLabels));
                    }
                }
                finally
                {
                    enums.Dispose();
                }
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(lockedPens);
            }
        }

        public SignalXY CreateSignalXY(double[] xs, double[] ys, Pena p, bool first)
        {
            if (p == null)
                return null;
            var sx = Trend.Plot.Add.SignalXY(xs, ys);
            // SPC pens get no axis assignment and leave the scale button unchanged.
            if (!p.IsSpc)
            {
                if (isMultiScale)
                    AssignAxis(sx, p, first);
                UpdateBtnScale(isMultiScale);
            }
            StyleSignal(sx, p);
            Trend.Plot.ShowLegend().Alignment = alignment;
            return sx;
        }
#endif
        
        private void StyleSignal(SignalXY a, Pena b)
        {
            if (a == null || b == null)
                return;
            if(b.ScottPlotSource!=null)
            {
                // The colour is copied once, so later changes to the brush are not picked up here.
                if(b.ScottPlotSource.PenColor==null)
                    b.ScottPlotSource.PenColor = new Color(b.PenColor.Color.R, b.PenColor.Color.G, b.PenColor.Color.B, b.PenColor.Color.A);
                a.Color = b.IsHide ? ScottPlot.Colors.Transparent : b.ScottPlotSource.PenColor.Value;
            }
            a.LinePattern = ToLinePattern(b.IndexLineStyle);
            try
            {
                // Thickness that cannot be converted falls back to a width of 1.
                a.LineWidth = Convert.ToSingle(b.Thickness);
            }
            catch
            {
                a.LineWidth = 1f;
            }
            // With a width of 2, the marker size is 6.
            a.MarkerSize = a.LineWidth + 4;
            a.MarkerShape = b.IndexMarkerType == 1 ? MarkerShape.FilledCircle : b.IndexMarkerType == 2 ? MarkerShape.FilledDiamond : MarkerShape.None;
            if (b.ShowInLegend)
                a.LegendText = string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description;
            // Without interpolation, each value is held until the next sample.
            a.ConnectStyle = b.IsInterpol ? ConnectStyle.Straight : ConnectStyle.StepHorizontal;
            if (axisLabels == null) axisLabels = new Dictionary<int, string>();
            // Captions are keyed by the hash of the plottable instance, so each re-created signal
            // gets its own entry and an existing key only has its caption replaced.
            var h = a.GetHashCode();
            if (axisLabels.ContainsKey(h))
            {
                axisLabels[h] = string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description;
                return;
            }
            axisLabels.Add(h, string.IsNullOrEmpty(b.Description) ? b.Tag : b.Description);
        }

#if false // repeat of TrendScottPlotObject.5.2.xaml.cs
        private LinePattern ToLinePattern(int t)
        {
            switch (t)
            {
                case 0:
                    return LinePattern.Solid;
                case 1:
                    return LinePattern.Dashed;
                case 2:
                    return LinePattern.DenselyDashed;
                case 3:
                    return LinePattern.Dotted;
            }
            // Unknown indexes are drawn solid.
            return LinePattern.Solid;
        }
#endif
        #endregion
    }
}
