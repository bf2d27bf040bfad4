using ConfigSuite;
using DynamicExpresso;
using ICSharpCode.AvalonEdit.Document;
using Kernel;
using Microsoft.Win32;
using Newtonsoft.Json;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using ServiceCommonTypes;
using SYROZA.SymbolFactory;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Input;
using System.Windows.Threading;
using Graphics.Instruments;
using Graphics.Object;
using Memento;
using TagsGroupEditor;
using System.Reflection.Metadata;
using Graphics.TagSelectors;
using SignalStatisticsSettingsEditor;
using System.Text.Json.Serialization;
using Newtonsoft.Json.Linq;
using SettingsManagement;
using LimitIntervalsEditor;
using Editors;
using Graphics.Main;
using ConfigSynchronization;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Логика взаимодействия для TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {

#if false // repeat of TrendScottPlotObject.5.cs
        private void OnRefreshTick(object sender, EventArgs e)
        {
            System.Windows.Threading.DispatcherTimer timer = sender as System.Windows.Threading.DispatcherTimer;

            // The timer stops itself, so each burst of zooming gives one reload until the wheel
            // restarts it.
            if (timer != null)
                timer.Stop();
            try
            {
                // Axis values are OLE Automation dates. The reload asks for the span that ends at
                // the right edge.
                DateTime from = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Min);
                DateTime to = DateTime.FromOADate(Trend.Plot.Axes.Bottom.Max);
                LoadHistoryPlots(to, to - from);
            }
            catch { }

        }
#endif


        private void OnChartMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            System.Windows.Point point;

            // With one pen, zoom is anchored at the cursor line, or near the right edge if there
            // is no cursor. With two pens it is anchored near the right edge. Otherwise it is
            // anchored at the pointer.
            switch (lastPenCount)
            {
                case 1:
                    if (cursorLine != null)
                    {
                        double x = cursorLine.X;
                        AxisLimits axisLimits = Trend.Plot.Axes.GetLimits();
                        double vc = (axisLimits.Top + axisLimits.Bottom) / 2;
                        var t = Trend.Plot.GetPixel(new Coordinates(x, vc));
                        point = new System.Windows.Point((int)t.X, (int)t.Y);
                    }
                    else
                    {
                        point = GetLabelAnchorPoint();
                    }
                    break;

                case 2:
                    point = GetLabelAnchorPoint();
                    break;

                default:
                    point = e.GetPosition(Trend);
                    break;
            }

            ScottPlot.Pixel pixel = new ScottPlot.Pixel(point.X, point.Y);

            MouseWheel(pixel, e.Delta);

            // Restarting the timer on every wheel step means history reloads only once the wheel
            // has been still for the whole interval.
            if (refreshTimer != null)
            {
                refreshTimer.Stop();
                refreshTimer.Start();
            }

            // Marking the event handled keeps the wheel from scrolling a parent.
            e.Handled = true;
        }

        private System.Windows.Point GetLabelAnchorPoint()
        {
            AxisLimits axisLimits = Trend.Plot.Axes.GetLimits();
            double vc;
            vc = (axisLimits.Top + axisLimits.Bottom) / 2;
            double w = axisLimits.Right - axisLimits.Left;
            // Two percent in from the right edge: with limits 100 to 200, x is 198.
            double x = axisLimits.Right - w * 0.02;
            var t = Trend.Plot.GetPixel(new Coordinates(x, vc));
            return new System.Windows.Point((int)t.X, (int)t.Y);
        }

#if false // repeat of TrendScottPlotObject.5.cs
        public void MouseWheel(ScottPlot.Pixel pixel, float delta)
        {
            // Only the time axis zooms; the value range stays fixed.
            bool lockX = false, lockY = true;
            try
            {
                if (delta > 0)
                    ScottPlot.Control.StandardActions.ZoomIn(Trend.Plot.PlotControl, pixel, new ScottPlot.Control.LockedAxes(lockX, lockY));
                else
                    ScottPlot.Control.StandardActions.ZoomOut(Trend.Plot.PlotControl, pixel, new ScottPlot.Control.LockedAxes(lockX, lockY));

                // The new limits are pushed to the pens after every zoom.
                ApplyAxisLimitsToPens();
            }
            catch { }
        }
#endif

        private AxisLine FindAxisLineAt(float x, float y)
        {
            var coords = Trend.Plot.GetCoordinateRect(x, y, 25);

            var lines = Trend.Plot.GetPlottables<AxisLine>();

            // Reversed so the line drawn last, which sits on top, is picked first. The hit area
            // reaches 25 pixels around the point.
            foreach (var axis in lines.Reverse())
            {
                if (axis.IsUnderMouse(coords))
                {
                    return axis;
                }
            }

            return null;
        }
#if false // repeat of TrendScottPlotObject.5.cs
        public DateTime GetCursorDateTime()
        {
            // With no cursor line, the result is the default DateTime.
            DateTime dt = new DateTime();
            try
            {
                if (cursorLine != null)
                {
                    dt = DateTime.FromOADate(cursorLine.X);
                }
            }
            catch { }
            return dt;
        }
        public double GetCursorValue(string tagName)
        {
            double retval;
            Pena pena;
            try
            {
                if (pens == null) return double.NaN;
                // The first pen whose input matches is used; with none, the result is NaN.
                pena = pens.FirstOrDefault(p => p.Input == tagName);
                retval = GetCursorValue(pena);
            }
            catch
            {
                retval = double.NaN;
            }

            return retval;
        }
        public double GetCursorValue(Pena p)
        {
            double retval;

            if (cursorLine == null) return double.NaN;
            if (pens == null) return double.NaN;

            try
            {
                if (!disposed)
                {
                    if (p != null)
                    {
                        if (p.ScottPlotSource != null && p.ScottPlotSource.SignalXY != null)
                        {
                            double x = cursorLine.X;
                            double[] xs = p.ScottPlotSource.xValues;
                            if (xs.Length == 0) return double.NaN;
                            if (x < xs[0]) return double.NaN;
                            double[] ys = p.ScottPlotSource.yValues;

                            // Step lookup: the value is the last sample at or before the cursor.
                            // With xs 10, 20, 30 and the cursor at 25, this returns ys[1]. At or
                            // past the last sample, the result is NaN.
                            for (int i = 0; i < xs.Length; i++)
                            {
                                // An X of 0 marks the end of the filled samples, so the search
                                // stops there with NaN.
                                if (xs[i] == 0d) return double.NaN;
                                if (xs[i] > x)
                                {
                                    if (i > 0)
                                    {
                                        retval = ys[i - 1];
                                    }
                                    else
                                    {
                                        retval = ys[0];
                                    }
                                    return retval;
                                }
                            }
                        }
                    }
                }
            }
            catch { }

            return double.NaN;
        }
#endif


    }
}
