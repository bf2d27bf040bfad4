/*
 * Drives a trend object's reset and start cycle. SetObjectInitValues stops the update task and the
 * trend thread, then puts the pen set and each initial pen's SPC values, style, color, legend
 * flag, visibility and points back to their stored initial values. It also pauses, restores
 * multiple scales, duration and cursor color, and fits time to the view. InitializeCacheFunctions
 * then clears scale ranges and pending points and seeds each initial pen with its tag's current
 * real value. It then applies StartPaused and restarts the thread, the initial fit timer and the
 * update task. Both methods share suiteTrend.trendObject and TrendDefinitions.InitialPens, and
 * IsCached is set true on reset and false on initialization.
 */
using Graphics.Objects.Trend;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using System;
using System.Linq;
using Win = System.Windows;
namespace Graphics.Objects
{
    /// <summary>
    /// Represents a trend object in the graphics system.
    /// </summary>
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, Objects.Properties.INumberOfDecimals
    {
        #region Public Members

        /// <inheritdoc />
        public override void InitializeCacheFunctions()
        {
            base.InitializeCacheFunctions();

            // Online points are finalized before update-all-scales registration is switched with
            // false; SetObjectInitValues registers it with true.
            suiteTrend.FinalizeOnlinePoints();
            suiteTrend.trendObject.RegisterUpdateAllScalesEvent(false);

            foreach (Pena pena in TrendDefinitions.InitialPens)
            {
                pena.ResetMinMaxScale();
                pena.ResetPointsToAdd();

                ITagProperty tp = pena.getPenaTagProperty();

                // A pen whose tag property is null gets no starting point but still has its
                // virtual points initialized from now.
                if ( tp != null)
                {
                    // The same tag value goes into both the plotted source and the pending list,
                    // each with its own DateTime.Now read, so the two timestamps can differ
                    // slightly.
                    pena.Source.Collection.Add(new DatePoint
                        { Value = tp.ValueReal, Timestamp = DateTime.Now });
                    pena.PointsToAdd.Add(new DatePoint
                        { Value = tp.ValueReal, Timestamp = DateTime.Now });
                }

                pena.Source.InitializeVirtualPoints(DateTime.Now);
                pena.IsCached = false;
            }

            // Pause and Play are called only when the viewport is not already in the wanted state.
            if (TrendDefinitions.StartPaused)
            {
                if (suiteTrend.trendObject.Plotter.Viewport.IsPaused == false)
                {
                    Pause();
                }
            }
            else if (suiteTrend.trendObject.Plotter.Viewport.IsPaused)
            {
                Play();
            }

            // The thread starts only after the pens are seeded and the pause state is set.
            suiteTrend.StartThread();
            suiteTrend.trendObject.HasInitScales = false;
            suiteTrend.trendObject.InitInitialFitTimer();

            StartUpdateTask();
        }

        /// <inheritdoc />
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();

            // The update task and thread are stopped first, so the reset below does not run while
            // they are active.
            StopUpdateTask();

            suiteTrend.FinalizeThread();
            suiteTrend.FinalizeOnlinePoints();

            if (suiteTrend == null || suiteTrend.trendObject == null || TrendDefinitions == null)
            {
                return;
            }

            suiteTrend.trendObject.RegisterUpdateAllScalesEvent(true);
            suiteTrend.trendObject.Reset();

            // Pens present in the trend but not in InitialPens are removed by tag. ToList takes a
            // snapshot so that removal does not alter the sequence being enumerated.
            foreach (IPena pen in suiteTrend.trendObject.Penas.Except<IPena>(TrendDefinitions.InitialPens).ToList())
            {
                RemovePen(pen.Tag);
            }

            // Initial pens that are no longer in the trend are re-added through InitializePena,
            // but only if they are Pena instances.
            foreach (IPena pen in TrendDefinitions.InitialPens.Except<IPena>(suiteTrend.trendObject.Penas).ToList())
            {
                Pena pena = pen as Pena;
                if (pena != null)
                {
                    pena.ResetMinMaxScale();
                    InitializePena(pena);
                }
            }

            foreach (Pena pen in TrendDefinitions.InitialPens)
            {
                pen.IsCached = true;

                pen.SPC_Min = pen.InitialSpcMin;
                pen.SPC_Max = pen.InitialSpcMax;
                pen.SPC_Average = pen.InitialSpcAvg;
                pen.SPC_StandardDeviation = pen.InitialSpcDev;
                pen.Spc_StandardDeviationSigmaIndex = pen.InitialSpcDevSigma;

                if (pen.Description != pen.InitialDescription)
                {
                    SetPenaDescription(pen.OriginalTag, pen.InitialDescription);
                }

                if (pen.IndexLineStyle != pen.InitialLineStyle)
                {
                    SetPenaLineStyle(pen.OriginalTag, pen.InitialLineStyle);
                }

                if (pen.Thickness != pen.InitialThickness)
                {
                    SetPenaThickness(pen.OriginalTag, pen.InitialThickness);
                }

                if (pen.GPenColor.SelectedBrushDesc != pen.InitialColor)
                {
                    // If the initial color is missing from PenColors, it is appended so the index
                    // lookup succeeds. For example, with three colors listed and the initial one
                    // absent, it lands at index 3 and PenColorValue becomes 3.
                    int colorIndex = pen.PenColors.IndexOf(pen.InitialColor);
                    if (colorIndex < 0)
                    {
                        pen.PenColors.Add(pen.InitialColor);
                        colorIndex = pen.PenColors.IndexOf(pen.InitialColor);
                    }

                    SetPenaPenColor(pen.OriginalTag, pen.InitialColor);

                    if (pen.PenColorValue != colorIndex && colorIndex >= 0)
                    {
                        pen.PenColorValue = colorIndex;
                    }
                }

                if (pen.IsInterpol != pen.InitialInterpolate)
                {
                    SetPenaInterpolated(pen.OriginalTag, pen.InitialInterpolate);
                }

                if (pen.IndexMarkerType != pen.InitialMarker)
                {
                    SetPenaMarker(pen.OriginalTag, pen.InitialMarker);
                }

                if (pen.ShowInLegend != pen.InitialShowLegend)
                {
                    SetPenaShowLegend(pen.OriginalTag, pen.InitialShowLegend);
                }

                // Points are cleared, hidden pens are shown again, and Initialized is set false.
                pen.Source.Collection.Clear();
                pen.PointsToAdd?.Clear();

                if (pen.IsHide)
                {
                    suiteTrend.trendObject.HidePen(pen, false);
                }

                pen.Initialized = false;
            }

            // The trend is always left paused after a reset; InitializeCacheFunctions later
            // decides play or pause from StartPaused.
            Pause();

            if (TrendDefinitions.InitialShowMultipleScales == false)
            {
                if (suiteTrend.trendObject.Plotter.Viewport.ShowMultipleScales)
                {
                    suiteTrend.trendObject.ShowMultipleScales = false;
                }
            }
            else if (suiteTrend.trendObject.Plotter.Viewport.ShowMultipleScales == false)
            {
                suiteTrend.trendObject.ShowMultipleScales = true;
            }

            if (TrendDefinitions.InitialDuration != suiteTrend.trendObject.Plotter.Viewport.Duration)
            {
                suiteTrend.trendObject.Plotter.Viewport.Duration = TrendDefinitions.InitialDuration;
            }

            if (suiteTrend.trendObject.CursorColor != Win.Media.Brushes.Black)
            {
                suiteTrend.trendObject.CursorColor = Win.Media.Brushes.Black;
            }

            // The fit timer is disposed here and created again by InitInitialFitTimer in
            // InitializeCacheFunctions.
            suiteTrend.trendObject.HasInitScales = false;
            suiteTrend.trendObject.DisposeInitialFitTimer();
            suiteTrend.trendObject.Plotter.FitTimeToView();
        }

        #endregion
    }
}
