using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Логика взаимодействия для TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : UserControl
    {
        private void OnPenPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var pen = sender as Pena;

            if (pen == null)
                return;

            if (IsPenPropertyName(e.PropertyName))
                ApplyPenStyle(pen);

            // Hiding returns before the Min/Max handling, so a hide never shares limits across
            // pens or refreshes a paused chart.
            if (e.PropertyName == "IsHide")
            {
                HidePen(pen, pen.IsHide);
                return;
            }

            if (e.PropertyName != "Min" && e.PropertyName != "Max")
                return;

            // With the legend visible, Min/Max edits change no axis limits.
            if (isLegendVisible)
                return;

            switch (e.PropertyName)
            {
                case "Min":
                    var newMin = pen.Min;

                    if (!newMin.HasValue)
                        break;

                    double? newMax = null;

                    if (isMultiScale)
                    {
                        ScottPlot.IYAxis Yaxis = null;

                        // A pen without its own Y axis is plotted on the left axis.
                        if (pen.ScottPlotSource.YAxis == null)
                            Yaxis = Trend.Plot.Axes.Left;
                        else
                            Yaxis = pen.ScottPlotSource.YAxis;

                        if (Yaxis != null)
                            newMax = Yaxis.Max;
                    }

                    // On a single scale, or when no axis gave a value, the opposite bound comes
                    // from the whole plot's current limits.
                    if (!newMax.HasValue)
                    {
                        var lim = Trend.Plot.Axes.GetLimits();
                        newMax = lim.Top;
                    }

                    SetLimitsY((double)newMin, (double)newMax, pen);
                    break;

                case "Max":
                    var newMax1 = pen.Max;

                    if (!newMax1.HasValue)
                        break;

                    double? min = null;

                    if (isMultiScale)
                    {
                        ScottPlot.IYAxis Yaxis1 = null;

                        if (pen.ScottPlotSource.YAxis == null)
                            Yaxis1 = Trend.Plot.Axes.Left;
                        else
                            Yaxis1 = pen.ScottPlotSource.YAxis;

                        if (Yaxis1 != null)
                            min = Yaxis1.Min;
                    }

                    if (!min.HasValue)
                    {
                        var lim = Trend.Plot.Axes.GetLimits();
                        min = lim.Bottom;
                    }

                    SetLimitsY((double)min, (double)newMax1, pen);
                    break;
            }

            // On a single scale every pen takes this pen's Min and Max, so all lines share one
            // range.
            if (!isMultiScale)
            {
                isLegendVisible = true;
                foreach (var p in pens)
                {
                    p.Min = pen.Min;
                    p.Max = pen.Max;
                }
                isLegendVisible = false;
            }

            // A paused chart is redrawn here so the new limits show.
            if (isPaused)
                Trend.Refresh();
        }

        public void HidePen(Pena pen, bool hide)
        {
            pen.IsHide = hide;

            // This does nothing on a single scale, so the shared axis stays visible when one pen
            // is hidden.
            SetYAxisVisible(pen, hide);

            if(pen.HasSpc) 
                foreach (var spc in GetSpcsFromPen(pen))
                {
                    if (spc.ScottPlotSource?.SignalXY != null)
                        spc.ScottPlotSource.SignalXY.IsVisible = !hide;
                }
        }

        private void SetYAxisVisible(Pena pen, bool hide)
        {
            if (!isMultiScale)
                return;

            if (pen == null || pen.ScottPlotSource == null)
                return;

            ScottPlot.IYAxis Yaxis = null;

            if (pen.ScottPlotSource.YAxis == null)
                Yaxis = Trend.Plot.Axes.Left;
            else
                Yaxis = pen.ScottPlotSource.YAxis;            

            var hideAxis = Yaxis;

            if (hideAxis == null)
                return;

            hideAxis.IsVisible = !hide;
        }

#if false // repeat of TrendScottPlotObject.15.2.xaml.cs
        public void UpdatePens()
        {
            if (pens == null) 
                return;

            foreach (var pen in pens)
            {
                ApplyPenStyle(pen);

                var colorRaw = pen.PenColor.ToString();

                // Try the raw colour string first, then the alias table keyed without '#'; an
                // unknown colour is appended as "#" plus the raw text. For example, with 6 entries
                // the appended colour gets index 6.
                int index = pen.PenColors.IndexOf(colorRaw);

                if (index < 0)
                {
                    if (colorRaw.StartsWith("#"))
                    {
                        colorRaw = colorRaw.Substring(1);
                    }

                    if (colorAliases.TryGetValue(colorRaw, out var colorName))
                    {
                        index = pen.PenColors.IndexOf(colorName);
                    }
                    // если нет, добавим
                    else
                    {
                        pen.PenColors.Add($"#{colorRaw}");
                        index = pen.PenColors.Count - 1;
                    }
                }

                pen.PenColorValue = index;
            }
            Refresh();
        }
#endif
    }
}
