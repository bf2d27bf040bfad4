/*
 * Keeps a ScottPlot trend chart in step with property changes on its pens. Style-related changes
 * reapply the trace style, IsHide toggles the pen's axis and SPC signal plots, and Min or Max
 * changes reset the Y limits. When per-pen scales are disabled, a new Min/Max is copied to every
 * pen, with the isUpdating flag stopping the notifications this raises from being handled again.
 * While paused, the chart is redrawn explicitly.
 */
using DateTime = System.DateTime;
using Environment = System.Environment;
using Exception = System.Exception;
using SystemConvert = System.Convert;

using Graphics.Attributes;
using Graphics.Enums.Reporting;
using Graphics.Symbols;
using ObjectClass;
using ScottPlot;
using ScottPlot.Control;
using ScottPlot.Plottables;
using ScottPlotSource;
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;

namespace Graphics.Objects.Trend
{
    /// <summary>
    /// Lógica de interacción para TrendScottPlotObject.xaml
    /// </summary>
    public partial class TrendScottPlotObject : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        /// <summary>
        /// Works as an exclusion list: any name not listed, including IsHide and unknown names,
        /// counts as a style setting, while null or empty counts as none.
        /// </summary>
        private bool IsPenSettingKey(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            switch (propertyName)
            {
                case "Max":
                case "Min":
                case "Nro":
                case "PenColor":
                case "SpcCount":
                case "TagValue":
                case "GPenColor":
                case "PenColors":
                case "CursorValue":
                case "SpcCountString":
                case "SpcMaxValueString":
                case "SpcDevValueString":
                case "SpcMinValueString":
                case "SpcAvgValueString":
                    return false;
            }

            return true;
        }

        private void OnPenPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (sender is not Pena pen)
            {
                return;
            }

            // This check runs before the IsHide branch, so hiding a pen also reapplies its trace
            // style.
            if (IsPenSettingKey(e.PropertyName))
            {
                ApplyTraceStyle(pen);
            }

            // Si es el propertyName IsHide, actualizar la visibilidad de la plottable
            if (e.PropertyName == "IsHide")
            {
                HidePen(pen, pen.IsHide);
                return;
            }

            if (e.PropertyName != "Min" &&
                e.PropertyName != "Max")
            {
                return;
            }

            // Set while the loop below copies limits to the pens, so the Min/Max events those
            // assignments raise return here instead of recursing.
            if (isUpdating)
            {
                return;
            }

            if (e.PropertyName == "Min")
            {
                // The other bound comes from the pen's own Y axis, or the left axis, when scales
                // are enabled, and otherwise from the plot's overall limits. For example, if Min
                // becomes 10 and the axis Max is 100, the call is SetLimitsY(10, 100, pen).
                if (pen.Min.HasValue)
                {
                    double? max = null;

                    if (IsScaleEnabled)
                    {
                        // Si el pen tiene su escala/eje
                        IYAxis axis = pen.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;

                        if (axis is not null)
                        {
                            max = axis.Max;
                        }
                    }

                    if (!max.HasValue)
                    {
                        max = Trend.Plot.Axes.GetLimits().Top;
                    }

                    SetLimitsY(pen.Min.Value, max.Value, pen);
                }
            }
            else if (pen.Max.HasValue)
            {
                double? min = null;

                if (IsScaleEnabled)
                {
                    // Si el pen tiene su escala/eje
                    IYAxis axis = pen.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;

                    if (axis is not null)
                    {
                        min = axis.Min;
                    }
                }

                if (!min.HasValue)
                {
                    min = Trend.Plot.Axes.GetLimits().Bottom;
                }

                SetLimitsY(min.Value, pen.Max.Value, pen);
            }

            // With a shared scale, every pen, including the sender, takes the sender's Min and
            // Max, and nulls are copied as well.
            if (!IsScaleEnabled)
            {
                isUpdating = true;
                try
                {
                    foreach (Pena pena in pens)
                    {
                        pena.Min = pen.Min;
                        pena.Max = pen.Max;
                    }
                }
                finally
                {
                    isUpdating = false;
                }
            }

            if (isPaused)
            {
                Trend.Refresh();
            }
        }

        /// <summary>
        /// Hides or shows the pen's axis and every SPC signal line linked to the pen; any SPC entry
        /// without a source or signal is skipped.
        /// </summary>
        public void HidePen(Pena pen, bool hide)
        {
            // Modificar la visibilidad de la linea
            pen.IsHide = hide;

            SetPenAxisHidden(pen, hide);

            // Si el pen tiene plottables SPC
            if (pen.HasSpc)
            {
                foreach (var signalPen in GetSpcsFromPen(pen))
                {
                    if (signalPen.ScottPlotSource is not null)
                    {
                        var sgl = signalPen.ScottPlotSource.SignalXY;

                        if (sgl is not null)
                        {
                            sgl.IsVisible = !hide;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without per-pen scales. A pen with no axis of its own falls back to the
        /// left axis, so hiding that pen hides the left axis.
        /// </summary>
        private void SetPenAxisHidden(Pena pen, bool hide)
        {
            if (!IsScaleEnabled)
            {
                return;
            }

            if (pen?.ScottPlotSource is null)
            {
                return;
            }

            // Si el pen tiene su escala/eje
            IYAxis axis = pen.ScottPlotSource.YAxis ?? Trend.Plot.Axes.Left;

            if (axis is not null)
            {
                axis.IsVisible = !hide;
            }
        }
    }
}
