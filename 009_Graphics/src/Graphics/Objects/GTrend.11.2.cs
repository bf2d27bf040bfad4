/*
 * Resets a trend object to its initial configuration. It first stops background work, then resets
 * the trend. It makes the shown pens match the initial pen set, then puts back each pen's initial
 * appearance and SPC values and clears its data. It ends by restoring the viewport's scale mode,
 * duration and cursor color and refitting the time axis. The work runs as one ordered sequence
 * inside SetObjectInitValues.
 */
using ConfigSuite.AttributeHelper;
using ConfigSuite.ConfigurationSuite;
using ConfigSuite.UI_Controls.UserControlIndexSelectorItem;
using ConfigSuite.UI_Controls.UserControlIndexSelectorList;
using ConfigSuite.ValidationSuite;
using Graphics.Helpers;
using Graphics.Helpers.HighResoultionTimer;
using Graphics.Model;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Graphics.Sessions.Definitions;
using Graphics.Settings.ColorSelector;
using Kernel.Attributes;
using Kernel.Enums;
using Kernel.Function.JsonWindow;
using Kernel.Tag;
using Kernel.Tag.TagManager.InternalTag;
using Kernel.Tag.TagManager.InternalTag.Property;
using Kernel.Tag.TagManager.InternalTag.Property.Types;
using Kernel.Tag.TagManager.InternalTag.Selectors;
using Kernel.Tag.TagManager.InternalTag.Selectors.Data;
using Kernel.Tag.TagManager.InternalTag.Selectors.Settings;
using Kernel.Tag.TagManager.InternalTag.Suite;
using Kernel.Tag.TagManager.n_Delegates;
using Kernel.UC;
using Kernel.UC.ColorPickers.PenColorPicker;
using Kernel.UC.FPConsole;
using Kernel.UC.FPConsole.Trend;
using Kernel.Windows.BaseWindowGenericTagManager;
using Memento;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;
using Colori = Kernel.UC.ColorPickers.ColorPicker;

namespace Graphics.Objects
{
	public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// The base values are reset first. The worker and the trend thread are then stopped and
        /// online points finalized, so that background work is halted before any pen or point
        /// collection is changed.
        /// </summary>
        public override void SetObjectInitValues()
        {
            base.SetObjectInitValues();
            StopWorker();
            suiteTrendObject.FinalizeThread();
            suiteTrendObject.FinalizeOnlinePoints();

            // If any of these three is missing, the method returns without touching pens or the
            // viewport. The base reset and the stopped worker have already taken effect by then.
            if (suiteTrendObject == null || suiteTrendObject.trendObject == null || TrendDefinitions == null)
            {
                return;
            }

            suiteTrendObject.trendObject.RegisterUpdateAllScalesEvent(true);
            suiteTrendObject.trendObject.Reset();

            // Except matches pens by IPena equality. For example, if the pens shown are {A,B,C}
            // and the initial pens are {A,B,D}, then C is removed here by its tag and D is added
            // below.
            List<IPena> toRemove = suiteTrendObject.trendObject.Penas
                                   .Except((IEnumerable<IPena>)TrendDefinitions.InitialPens)
                                   .ToList();
            foreach (IPena pius in toRemove)
            {
                RemovePen(pius.Tag);
            }

            // Only entries that are Pena instances are added, and each gets its min/max scale
            // reset first so old ranges do not carry over.
            List<IPena> toAdd = ((IEnumerable<IPena>)TrendDefinitions.InitialPens)
                                .Except(suiteTrendObject.trendObject.Penas)
                                .ToList();
            foreach (IPena eles in toAdd)
            {
                Pena pius = eles as Pena;
                if (pius != null)
                {
                    pius.ResetMinMaxScale();
                    AddPen(pius);
                }
            }

            // Every initial pen, whether kept or just added, is marked cached and gets its SPC
            // statistics copied back from the stored initial values.
            foreach (Pena pius in TrendDefinitions.InitialPens)
            {
                pius.IsCached = true;
                pius.SPC_Min = pius.InitialSpcMin;
                pius.SPC_Max = pius.InitialSpcMax;
                pius.SPC_Average = pius.InitialSpcAvg;
                pius.SPC_StandardDeviation = pius.InitialSpcDev;
                pius.Spc_StandardDeviationSigmaIndex = pius.InitialSpcDevSigma;

                // Each appearance setting goes through its setter only when it differs from the
                // initial value. The pen is addressed by OriginalTag rather than Tag.
                if (pius.Description != pius.InitialDescription)
                {
                    SetPenaDescription(pius.OriginalTag, pius.InitialDescription);
                }
                if (pius.IndexLineStyle != pius.InitialLineStyle)
                {
                    SetPenaLineStyle(pius.OriginalTag, pius.InitialLineStyle);
                }
                if (pius.Thickness != pius.InitialThickness)
                {
                    SetPenaThickness(pius.OriginalTag, pius.InitialThickness);
                }
                if (pius.GPenColor.SelectedBrushDesc != pius.InitialColor)
                {
                    // The initial color must have an index in PenColors. For example, with
                    // PenColors [Red, Blue] and an initial color of Green, IndexOf gives -1, so
                    // Green is appended and gets index 2. After the color is applied,
                    // PenColorValue becomes 2 if it was different.
                    int penaColorValue = pius.PenColors.IndexOf(pius.InitialColor);
                    if (penaColorValue < 0)
                    {
                        pius.PenColors.Add(pius.InitialColor);
                        penaColorValue = pius.PenColors.IndexOf(pius.InitialColor);
                    }
                    SetPenaPenColor(pius.OriginalTag, pius.InitialColor);
                    if (pius.PenColorValue != penaColorValue && penaColorValue >= 0)
                    {
                        pius.PenColorValue = penaColorValue;
                    }
                }
                if (pius.IsInterpol != pius.InitialInterpolate)
                {
                    SetPenaInterpolated(pius.OriginalTag, pius.InitialInterpolate);
                }
                if (pius.IndexMarkerType != pius.InitialMarker)
                {
                    SetPenaMarker(pius.OriginalTag, pius.InitialMarker);
                }
                if (pius.ShowInLegend != pius.InitialShowLegend)
                {
                    SetPenaShowLegend(pius.OriginalTag, pius.InitialShowLegend);
                }

				((ObservableDataSource<ITimedDataPoint>)pius.Source).Collection.Clear();
                pius.PointsToAdd?.Clear();

                if (pius.IsHide)
                {
                    suiteTrendObject.trendObject.HidePen(pius, false);
                }
				pius.Initialized = false;
            }

            // Pause runs after all pens are reset and before the viewport settings are changed.
            Pause();

            if (((Plotter2D)suiteTrendObject.trendObject.Plotter).Viewport.ShowMultipleScales != TrendDefinitions.InitialShowMultipleScales)
            {
                // ShowMultipleScales is restored to the initial setting here whenever it differs,
                // and the initial setting is applied again at the end.
                suiteTrendObject.trendObject.ShowMultipleScales = TrendDefinitions.InitialShowMultipleScales;
            }
            // The viewport duration is compared with the initial duration and set back only if the
            // two differ.
            if (TrendDefinitions.InitialDuration != ((Plotter2D)suiteTrendObject.trendObject.Plotter).Viewport.Duration)
            {
                ((Plotter2D)suiteTrendObject.trendObject.Plotter).Viewport.Duration = TrendDefinitions.InitialDuration;
            }
            // The cursor color is always restored to black, whatever was chosen at runtime.
            if (suiteTrendObject.trendObject.CursorColor != Brushes.Black)
            {
                suiteTrendObject.trendObject.CursorColor = Brushes.Black;
            }

            // HasInitScales is cleared and the initial fit timer disposed before FitTimeToView
            // refits the time axis to the view.
            suiteTrendObject.trendObject.HasInitScales = false;
            suiteTrendObject.trendObject.DisposeInitialFitTimer();

            ((Plotter2D)suiteTrendObject.trendObject.Plotter).FitTimeToView();

            // The initial scale mode is assigned again after the time axis is refitted.
            suiteTrendObject.trendObject.ShowMultipleScales = TrendDefinitions.InitialShowMultipleScales;
        }
    }
}
