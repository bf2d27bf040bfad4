/*
 * Builds a preview of a trend chart and fixes up the object's state around serialization.
 * UpdatePreview does nothing while IsSubscribed is true. Otherwise it applies the shown-settings
 * toggles to the inner trend control and rebuilds its pens from the initial pen list, each with
 * two random sample points. It then paints the background and plot-area brushes, hides the
 * vertical axis and fits the view. Before serialization, pens with an empty tag are dropped from
 * the initial list. After deserialization, missing brush, decimal and shown-settings fields get
 * defaults, and penSettings is cleared and set to null.
 */
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.Runtime;
using System.Runtime.Serialization;
using Kernel.Graphics;
using Kernel.Tag;
using Graphics.Objects.DynamicProperties;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Graphics.Objects.Trend;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.Navigation;
using Microsoft.Research.DynamicDataDisplay.ViewportRestrictions;
using System.Windows.Controls;
using Servers;
using System.Windows;
using System.Windows.Threading;
using Drawing;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.PointMarkers;
using ScheduledTasks;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Repeated calls rebuild the preview from scratch, because the pens are reset before the
        /// initial pens are added again.
        /// </summary>
        public void UpdatePreview()
        {
            // The early return leaves the control and its current pens untouched whenever
            // IsSubscribed is set.
            if (IsSubscribed)
            {
                return;
            }

            if (TrendShownSettings != null)
            {
                // The arguments are positional, so their order must match CustomizeTrend's
                // parameters; swapping two would show or hide the wrong control.
                suiteTrendObject.trendObject.CustomizeTrend(TrendDefinitions.ShowPenArea,
                                                         TrendShownSettings.ShowPlay.Value,
                                                         TrendShownSettings.ShowPause.Value,
                                                         TrendShownSettings.ShowAddPen.Value,
                                                         TrendShownSettings.ShowSingleMultiScale.Value,
                                                         TrendShownSettings.ShowAdjustScale.Value,
                                                         TrendShownSettings.ShowPensDatagrid.Value,
                                                         TrendShownSettings.ShowZoomPositive.Value,
                                                         TrendShownSettings.ShowZoomNegative.Value,
                                                         TrendShownSettings.ShowCursorColor.Value,
                                                         TrendShownSettings.ShowTag.Value,
                                                         TrendShownSettings.ShowDescription.Value,
                                                         TrendShownSettings.ShowSample.Value,
                                                         TrendShownSettings.ShowLineStyle.Value,
                                                         TrendShownSettings.ShowThickness.Value,
                                                         TrendShownSettings.ShowPenColor.Value,
                                                         TrendShownSettings.ShowInterpolated.Value,
                                                         TrendShownSettings.ShowMin.Value,
                                                         TrendShownSettings.ShowCursorValue.Value,
                                                         TrendShownSettings.ShowMax.Value,
                                                         TrendShownSettings.ShowReset.Value,
                                                         TrendShownSettings.ShowMarker.Value,
                                                         TrendShownSettings.ShowShowLegend.Value,
                                                         TrendShownSettings.ShowHide.Value,
                                                         TrendShownSettings.ShowSPC.Value,
                                                         TrendShownSettings.ShowRemove.Value,
                                                         TrendShownSettings.ShowTagValue.Value);

            }

            suiteTrendObject.trendObject.ResetPens();
            // AddingInicialPens stays true only while the loop below adds pens, and is set back to
            // false right after it.
            suiteTrendObject.trendObject.AddingInicialPens = true;

            if (TrendDefinitions.InitialPens != null)
            {
                foreach (Pena pen in TrendDefinitions.InitialPens)
                {
                    // Pens with no tag are skipped here, which matches BeforeSerialize removing
                    // them before the object is saved.
                    if (string.IsNullOrEmpty(pen.Tag))
                    {
                        continue;
                    }

                    // The source must be initialized before AddPena and before the cast below,
                    // which throws InvalidCastException if pen.Source is not an
                    // ObservableDataSource<ITimedDataPoint>.
                    pen.InitializeSource(suiteTrendObject.trendObject.Plotter, TrendDefinitions.InitialDuration, DateTime.Now);

                    suiteTrendObject.trendObject.AddPena(pen, false);

                    ObservableDataSource<ITimedDataPoint> theDataSource = (ObservableDataSource<ITimedDataPoint>)pen.Source;

                    DateTime dt = DateTime.Now;

                    TimeSpan ts = dt.TimeOfDay;

                    // The seed is the millisecond part of the current time, 0 to 999, so two pens
                    // handled within the same millisecond get the same two values.
                    Random r = new Random(ts.Milliseconds);

                    // Two points five seconds apart give each line a visible span; Next's upper
                    // bound is exclusive, so values fall in -2000..1999, for example -1520 then
                    // 873.
                    theDataSource.Collection.Add(new DatePoint { Value = r.Next(-2000, 2000), Timestamp = DateTime.Now });
                    theDataSource.Collection.Add(new DatePoint { Value = r.Next(-2000, 2000), Timestamp = DateTime.Now + new TimeSpan(0, 0, 5) });
                }
            }
            suiteTrendObject.trendObject.AddingInicialPens = false;

            // SelectedBrush is always applied, and only a non-dynamic brush additionally gets
            // CreateGifBackground on the same target.
            if (backgroundBrush != null)
            {
                suiteTrendObject.Background = backgroundBrush.SelectedBrush;

                if (!backgroundBrush.IsDynamic)
                {
                    backgroundBrush.CreateGifBackground(suiteTrendObject);
                }
            }

            if (plotAreaBrush != null)
            {
                suiteTrendObject.trendObject.Plotter.CentralGrid.Background = plotAreaBrush.SelectedBrush;

                if (!plotAreaBrush.IsDynamic)
                {
                    plotAreaBrush.CreateGifBackground(suiteTrendObject.trendObject.Plotter.CentralGrid);
                }
            }

            // The axis is hidden before UpdateMultipleScales and FitToView, so the preview's
            // scaling comes from those two calls rather than a visible axis.
            suiteTrendObject.trendObject.Plotter.VerticalAxis.Visibility = System.Windows.Visibility.Collapsed;

            suiteTrendObject.trendObject.Viewport.UpdateMultipleScales();
            suiteTrendObject.trendObject.Plotter.FitToView();
        }

        /// <summary>
        /// Hidden from property browsing; reads and writes isPreviewPending directly, with no other
        /// side effect.
        /// </summary>
        [Browsable(false)]
        public bool PreviewAlreadyStarted
        {
            get
            {
                return isPreviewPending;
            }
            set
            {
                isPreviewPending = value;
            }
        }

        /// <summary>
        /// Needs ParentDocument to be set, or the property access throws NullReferenceException.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags()
        {
            return this.ParentDocument.ScreenTags;
        }

        /// <summary>
        /// Runs before the object is written, so tagless pens never reach the stream.
        /// </summary>
        [OnSerializing]
        void BeforeSerialize(StreamingContext context)
        {
            List<Pena> d = new List<Pena>();

            // Pens are collected first and removed in a second loop, because removing from the
            // collection while enumerating it with foreach would throw.
            foreach(Pena p in TrendDefinitions.InitialPens)
            {
                if (!string.IsNullOrEmpty(p.Tag))
                {
                    continue;
                }

                d.Add(p);
            }

            foreach(Pena k in d)
            {
                TrendDefinitions.InitialPens.Remove(k);
            }
        }

        /// <summary>
        /// Runs after the stream is read and gives a default to each field the stream left null, so
        /// later code can use these fields without null checks.
        /// </summary>
        [OnDeserialized]
        void AfterDeserialize(StreamingContext context)
        {
            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                // When the trend control exists, its current background is kept; otherwise the
                // brush falls back to Transparent.
                if (suiteTrendObject != null)
                {
                    backgroundBrush.SelectedBrush = suiteTrendObject.Background;
                }
                else
                {
                    backgroundBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;                   
                }
            }

            if (plotAreaBrush == null)
            {
                plotAreaBrush = new GPropBrush();

                if (suiteTrendObject != null)
                {
                    plotAreaBrush.SelectedBrush = suiteTrendObject.trendObject.Plotter.CentralGrid.Background;
                }
                else
                {
                    plotAreaBrush.SelectedBrush = System.Windows.Media.Brushes.Transparent;
                }
            }

            if (toolbarBrush == null)
            {
                toolbarBrush = new GPropBrush();

                if (suiteTrendObject != null)
                {
                    toolbarBrush.SelectedBrush = suiteTrendObject.trendObject.ToolbarBrush;
                }
                else
                {
                    // With no trend control, the toolbar brush falls back to a fixed solid color,
                    // RGB 238, 245, 253.
                    toolbarBrush.SelectedBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(238, 245, 253));
                }
            }

            if (numberOfDecimals == null)
            {
                numberOfDecimals = new GNumberOfDecimals();
                // UseDefault is set so that a freshly created decimals setting follows the default
                // rather than a specific count.
                numberOfDecimals.UseDefault = true;
            }

            if (trendShownSettings == null)
            {
                trendShownSettings = new GTrendShownSettings();
            }

            // penSettings never survives deserialization: any loaded instance is emptied and then
            // set to null.
            if (penSettings != null)
            {
                penSettings.Clear();
                penSettings = null;
            }
        }


    }


}
