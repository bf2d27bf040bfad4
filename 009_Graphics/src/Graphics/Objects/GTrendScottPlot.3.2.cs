/*
 * Resets a trend display to its stored initial configuration. For each initial pen it restores the
 * cached SPC statistics. It reapplies description, line style, thickness, color, interpolation,
 * marker and legend visibility through the Set methods, keyed by the pen's original tag, but only
 * for properties that differ from their initial values. It then clears every pen from the plot
 * object, unlocks the Y axis, hides tooltips, pauses, and restores multiple scales, duration and
 * cursor color.
 */
#nullable enable

using Graphics.Objects.Trend;
using Kernel;
using Kernel.Tag;
using ScottPlot;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Parameters;
using Graphics.Objects.Properties;
using ScottPlot.Plottables;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // Without a plot object or trend definitions there is nothing to restore, though the
            // base reset has already run.
            if (plotObject == null)
            {
                return;
            }

            if (TrendDefinitions == null)
            {
                return;
            }

            plotObject.FinalizeTimerAddFakePoints();

            foreach (Pena pen in TrendDefinitions.InitialPens)
            {
                // The SPC statistics are copied back unconditionally, unlike the visual properties
                // below.
                pen.IsCached = true;
                pen.SPC_Min = pen.InitialSpcMin;
                pen.SPC_Max = pen.InitialSpcMax;
                pen.SPC_Average = pen.InitialSpcAvg;
                pen.SPC_StandardDeviation = pen.InitialSpcDev;
                pen.Spc_StandardDeviationSigmaIndex = pen.InitialSpcDevSigma;

                // Each Set call is guarded by an inequality, so only properties that have changed
                // are reapplied.
                if (pen.Description != pen.InitialDescription)
                {
                    SetPenDescription(pen.OriginalTag, pen.InitialDescription);
                }

                if (pen.IndexLineStyle != pen.InitialLineStyle)
                {
                    SetPenLineStyle(pen.OriginalTag, pen.InitialLineStyle);
                }

                if (pen.Thickness != pen.InitialThickness)
                {
                    SetPenThickness(pen.OriginalTag, pen.InitialThickness);
                }

                if (pen.GPenColor.SelectedBrushDesc != pen.InitialColor)
                {
                    // If the initial color is missing from the pen's list, it is appended so it
                    // gets an index; with three colors, the appended one gets index 3.
                    var index = pen.PenColors.IndexOf(pen.InitialColor);
                    if (index < 0)
                    {
                        pen.PenColors.Add(pen.InitialColor);
                        index = pen.PenColors.IndexOf(pen.InitialColor);
                    }

                    SetPenColor(pen.OriginalTag, pen.InitialColor);

                    // PenColorValue is assigned only when it differs from the found index and that
                    // index is not negative.
                    if (pen.PenColorValue != index && index >= 0)
                    {
                        pen.PenColorValue = index;
                    }
                }

                if (pen.IsInterpol != pen.InitialInterpolate)
                {
                    SetPenInterpolated(pen.OriginalTag, pen.InitialInterpolate);
                }

                if (pen.IndexMarkerType != pen.InitialMarker)
                {
                    SetPenMarker(pen.OriginalTag, pen.InitialMarker);
                }

                if (pen.ShowInLegend != pen.InitialShowLegend)
                {
                    SetPenShowLegend(pen.OriginalTag, pen.InitialShowLegend);
                }

                pen.ResetScottPlotSource();

                if (pen.IsHide)
                {
                    plotObject.HidePen(pen, false);
                }

                pen.Initialized = false;
            }

            // Pens are cleared from the plot only after the loop has reset each pen's state.
            plotObject.RemoveAllPens();
            if (!plotObject.IsYAxisUnlocked)
            {
                plotObject.IsYAxisUnlocked = true;
            }

            if (plotObject.ShowTooltipInfo)
            {
                plotObject.ShowTooltipInfo = false;
            }

            Pause();

            // The multiple-scales flag is written only when it differs from the initial setting.
            if (TrendDefinitions.InitialShowMultipleScales)
            {
                if (!plotObject.IsMultipleScales)
                {
                    plotObject.IsMultipleScales = true;
                }
            }
            else
            {
                if (plotObject.IsMultipleScales)
                {
                    plotObject.IsMultipleScales = false;
                }
            }

            if (TrendDefinitions.InitialDuration != plotObject.Duration)
            {
                plotObject.Duration = TrendDefinitions.InitialDuration;
            }

            // A non-black cursor color is replaced by the GraphCursor entry's index; if no
            // CursorColors entry has that name, the index is left unchanged.
            if (plotObject.CursorColor != ScottPlot.Colors.Black)
            {
                PropertyInfo? cursorColorProperty = plotObject.CursorColors
                    .FirstOrDefault(x => x.Name == nameof(VistaPalette.GraphCursor));

                if (cursorColorProperty != null)
                {
                    plotObject.CursorColorIndex = plotObject.CursorColors.IndexOf(cursorColorProperty);
                }
            }
        }
    }
}
