/*
 * Resets the trend object to its configured initial state. After the base reset, it stops early if
 * the plot or the trend definitions are missing. For every initial pen, it reloads the initial SPC
 * statistics and re-applies each display setting through the matching SetPen call, but only where
 * the current value differs from the stored initial value. It then resets the pen's plot source.
 * Once all pens are handled, it removes them from the plot and restores the axis lock, tooltip,
 * pause state, multiple scales, duration and cursor color.
 */
using DynamicExpresso;
using Graphics.Helpers;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel;
using Kernel.Tag;
using ScottPlot;
using ScottPlot.Plottables;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Graphics.Objects
{
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Properties.INumberOfDecimals, IEventHandler
    {
		#region Methods.
		public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            if (trendPlot == null) return;

            if (TrendDefinitions == null) return;

            trendPlot.FinalizeTimerAddFakePoints();

            foreach (Pena pen in TrendDefinitions.InitialPens)
            {
                pen.IsCached = true;

                //contstrution of the initial value for the statictics
                pen.SPC_Min = pen.InitialSpcMin;
                pen.SPC_Max = pen.InitialSpcMax;
                pen.SPC_Average = pen.InitialSpcAvg;
                pen.SPC_StandardDeviation = pen.InitialSpcDev;
                pen.Spc_StandardDeviationSigmaIndex = pen.InitialSpcDevSigma;

                if (pen.Description != pen.InitialDescription)
                    SetPenDescription(pen.OriginalTag, pen.InitialDescription);

                if (pen.IndexLineStyle != pen.InitialLineStyle)
                    SetPenLineStyle(pen.OriginalTag, pen.InitialLineStyle);

                if (pen.Thickness != pen.InitialThickness)
                    SetPenThickness(pen.OriginalTag, pen.InitialThickness);

                if (pen.GPenColor.SelectedBrushDesc != pen.InitialColor)
                {
                    // IndexOf returns -1 when the initial color is not in the pen's palette. For
                    // example, with five predefined colors, a missing color is appended and gets
                    // index 5, so colorindex is valid afterwards.
                    int colorindex = pen.PenColors.IndexOf(pen.InitialColor);
                    if (colorindex < 0)
                    {
                        //prevents the error if a user put a color inexistent on predefined schema
                        pen.PenColors.Add(pen.InitialColor);
                        colorindex = pen.PenColors.IndexOf(pen.InitialColor);
                    }
                    SetPenColor(pen.OriginalTag, pen.InitialColor);

                    //set the color index for the pen elements
                    if (pen.PenColorValue != colorindex && colorindex >= 0)
                        pen.PenColorValue = colorindex;
                }

                if (pen.IsInterpol != pen.InitialInterpolate)
                    SetPenInterpolated(pen.OriginalTag, pen.InitialInterpolate);

                if (pen.IndexMarkerType != pen.InitialMarker)
                    SetPenMarker(pen.OriginalTag, pen.InitialMarker);

                if (pen.ShowInLegend != pen.InitialShowLegend)
                    SetPenShowLegend(pen.OriginalTag, pen.InitialShowLegend);

                pen.ResetScottPlotSource();

                // Hidden pens get HidePen with false before the pen is marked uninitialized below.
                if (pen.IsHide)
                {
                    trendPlot.HidePen(pen, false);
                }

                // Clearing Initialized lets code that checks this flag treat the pen as not yet
                // set up.
                pen.Initialized = false;
            }

            // Pens are removed only after the loop, so the per-pen setters above still run while
            // the pens are on the plot.
            trendPlot.RemoveAllPens();

            if (!trendPlot.IsYAxisUnlocked)
            {
                trendPlot.IsYAxisUnlocked = true;
            }

            if (trendPlot.ShowTooltipInfo)
            {
                trendPlot.ShowTooltipInfo = false;
            }

            Pause();

            // In both branches IsMultipleScales is assigned only when it differs from the initial
            // setting.
            if (TrendDefinitions.InitialShowMultipleScales)
            {
                if (!trendPlot.IsMultipleScales)
                    trendPlot.IsMultipleScales = true;
            }
            else if (trendPlot.IsMultipleScales)
            {
                trendPlot.IsMultipleScales = false;
            }

            if (TrendDefinitions.InitialDuration != trendPlot.Duration)
            {
                trendPlot.Duration = TrendDefinitions.InitialDuration;
            }

            if (trendPlot.CursorColor != ScottPlot.Colors.Black)
            {
                // CursorColors holds static properties, so GetValue is called with a null target.
                // The search picks the one whose value is black.
                PropertyInfo cursorColor = trendPlot.CursorColors.FirstOrDefault(p => p.GetValue(null, null) is ScottPlot.Color color && color == ScottPlot.Colors.Black);

                // If no black entry exists, CursorColorIndex keeps its current value.
                if (cursorColor != null)
                {
                    int indexCursorColor = trendPlot.CursorColors.IndexOf(cursorColor);
                    trendPlot.CursorColorIndex = indexCursorColor;
                }
            }
        }
		#endregion
	}
}
