/*
 * Builds a design-time preview of a trend chart and keeps its stored state consistent across
 * serialization. UpdatePreview runs only while the trend is not subscribed. It resets the pens,
 * applies the toolbar and grid visibility flags, and gives each initial pen that has a tag two
 * random points five seconds apart. It then applies the background brushes and fits the plot to
 * the data. Before saving, pens without a tag are dropped; after loading, missing settings and
 * brushes are recreated, taking colors from the live trend control when it exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;
using System.ComponentModel;

using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;

using Graphics.Objects.Trend;

using Graphics.Objects.Properties;
using ConfigSuite;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Public Methods

        public void UpdatePreview()
        {
            // When IsSubscribed is true the method returns at once and leaves the chart, pens and
            // brushes untouched.
            if (IsSubscribed)
                return;

            suiteTrend.trendObject.Plotter.VerticalAxis.Visibility = System.Windows.Visibility.Collapsed;

            // adding initial pens
            suiteTrend.trendObject.ResetPens();
            // This flag is set for the pen-adding loop below and cleared right after it, so
            // AddPena calls inside the loop see it as true.
            suiteTrend.trendObject.AddingInicialPens = true;

            // The arguments are positional: ShowPenArea first, then the Value of each
            // shown-setting in a fixed order, which must match the parameter order of
            // CustomizeTrend.
            suiteTrend.trendObject.CustomizeTrend(TrendDefinitions.ShowPenArea, TrendShownSettings.ShowPlay.Value,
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

            foreach (var pena in TrendDefinitions.InitialPens)
            {
                DateTime now = DateTime.Now;
                TimeSpan nowTime = now.TimeOfDay;           // Timespan will hold the current DateTime's time.               
                // The seed is only the millisecond part of the time, 0 to 999, so pens handled
                // within the same millisecond get the same seed and identical sample values.
                Random generator = new Random(nowTime.Milliseconds);       // Initialize a random number generator for each pen.

                // Pens with a null or empty tag are neither initialized nor added to the plotter,
                // the same rule RemovePensWithoutTag applies when saving.
                if (String.IsNullOrEmpty(pena.Tag))
                    continue;

                // The source must be initialized before AddPena and before points are written to
                // pena.Source below.
                pena.InitializeSource(suiteTrend.trendObject.Plotter, TrendDefinitions.InitialDuration, DateTime.Now);
                suiteTrend.trendObject.AddPena(pena, false);

                // Initialize source with INITIAL data.
                ObservableDataSource<ITimedDataPoint> source = pena.Source;
                // Random.Next excludes its upper bound, so each sample value lies in -2000 to
                // 1999.
                source.Collection.Add(
                    new DatePoint
                    {
                        Value = generator.Next(-2000, 2000),
                        Timestamp = DateTime.Now
                    });

                // The second point is stamped five seconds after the first, so each pen gets two
                // points and can draw a line segment rather than a single point.
                source.Collection.Add(
        new DatePoint
        {
            Value = generator.Next(-2000, 2000),
            Timestamp = DateTime.Now + new TimeSpan(0, 0, 5)
        });
            }
            suiteTrend.trendObject.AddingInicialPens = false;

            // colocar cor do fundo do grafico e da background
            if (backgroundBrush != null)
            {
                // The GIF background is created whether or not the brush is dynamic; the selected
                // brush is assigned directly only when it is not dynamic.
                backgroundBrush.CreateGifBackground(suiteTrend);
                if (!backgroundBrush.IsDynamic)
                    suiteTrend.Background = backgroundBrush.SelectedBrush;
            }

            if (plotAreaBrush != null)
            {
                plotAreaBrush.CreateGifBackground(suiteTrend.trendObject.Plotter.CentralGrid);
                if (!plotAreaBrush.IsDynamic)
                    suiteTrend.trendObject.Plotter.CentralGrid.Background = plotAreaBrush.SelectedBrush;
            }

            // Scales are recomputed after all sample points exist, and FitToView then brings every
            // pen's range into view.
            suiteTrend.trendObject.Plotter.Viewport.UpdateMultipleScales();
            suiteTrend.trendObject.Plotter.FitToView();
        }

        #endregion Public Methods

        #region Public Properties

        [Browsable(false)]
        public bool PreviewAlreadyStarted
        {
            // Reads and writes the isReady field directly, with no other side effect.
            get { return isReady; }
            set { isReady = value; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Goes through ParentDocument, so it needs a parent document to be set.
        /// </summary>
        private DictionaryOfScreenTags GetScreenTags() { return ParentDocument.ScreenTags; }

        /// <summary>
        /// Runs just before serialization, so pens without a tag are never written to the stored
        /// data.
        /// </summary>
        [OnSerializing]
        private void RemovePensWithoutTag(StreamingContext context)
        {
            // Matches are collected first and removed in a second loop, because changing a
            // standard .NET collection while it is enumerated with foreach throws an exception.
            List<Pena> toRemove = new List<Pena>();

            foreach (Pena pena in TrendDefinitions.InitialPens)
            {
                if (string.IsNullOrEmpty(pena.Tag))
                    toRemove.Add(pena);
            }

            foreach (Pena pena in toRemove)
            {
                TrendDefinitions.InitialPens.Remove(pena);
            }
        }

        /// <summary>
        /// Runs after deserialization; fields absent from the stored data come back null and get
        /// defaults here.
        /// </summary>
        [OnDeserialized]
        private void RestoreBrushesAfterLoad(StreamingContext context)
        {
            // A missing decimals setting falls back to using the default number of decimals.
            if (numberOfDecimals == null)
                numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };

            if (trendShownSettings == null)
                trendShownSettings = new GTrendShownSettings();

            if (backgroundBrush == null)
            {
                backgroundBrush = new GPropBrush();
                // With a live trend control the brush keeps that control's current background;
                // without one it becomes transparent.
                if (suiteTrend != null)
                    backgroundBrush.SelectedBrush = suiteTrend.Background;
                else
                    backgroundBrush.SelectedBrush = Brushes.Transparent;
            }

            if (plotAreaBrush == null)
            {
                plotAreaBrush = new GPropBrush();
                // The plot-area brush follows the same rule, reading the plotter's central grid
                // background.
                if (suiteTrend != null)
                    plotAreaBrush.SelectedBrush = suiteTrend.trendObject.Plotter.CentralGrid.Background;
                else
                    plotAreaBrush.SelectedBrush = Brushes.Transparent;
            }

            if (toolbarBrush == null)
            {
                toolbarBrush = new GPropBrush();
                if (suiteTrend != null)
                    toolbarBrush.SelectedBrush = suiteTrend.trendObject.ToolbarBrush;
                else
                    toolbarBrush.SelectedBrush = new SolidColorBrush(Color.FromRgb(238, 245, 253));
            }

            // The pen property collection is emptied and then set to null after every load, so no
            // pen properties carry over from the stored data.
            if (penProperties != null)
                penProperties.Clear();
            penProperties = null;
        }

        #endregion Private Methods
    }
}
