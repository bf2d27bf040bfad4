using ConfigSuite;
using ConfigSuite.AttributeHelper;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.Properties;
using Kernel.Tag;
using Microsoft.Research.DynamicDataDisplay;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Trend;
using System;
using System.CodeDom;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Graphics.Objects
{
    [AttributeDisplayName("DisplayName_GTrend")]
    [DataContract(Name = "GTrend", Namespace = "Graphics.Objects")]
    public partial class GTrend : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Trends

#if false // repeat of GTrend.13.2.cs, GTrend.22.cs, GTrend.cs
        [DataMember(Name = "TrendDefinitions")]
        private GTrendDefinitions trendDefinitions;

        private Graphics.Objects.Trend.SuiteTrendObject suiteTrendObject;

        public GTrendDefinitions TrendDefinitions
        {
            get { return trendDefinitions; }
            set { trendDefinitions = value; }
        }

        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;

        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set { backgroundBrush = value; }
        }

        [DataMember(Name = "PlotAreaBrush", IsRequired = false)]
        private GPropBrush plotAreaBrush;

        public GPropBrush PlotAreaBrush
        {
            get { return plotAreaBrush; }
            set { plotAreaBrush = value; }
        }

        public GNumberOfDecimals NumberOfDecimals { get; set; }
#endif

        /// <summary>
        /// Sets up the hosted chart from the stored trend definitions; returns at once, changing
        /// nothing, when the viability check fails.
        /// </summary>
        protected override void LoadComponentData()
        {
            if (!this.CheckViability())
            {
                return;
            }

            this.suiteTrendObject.Multiplier = ProjectSettingsHandler.TrendPointsMultipliersDouble;

            this.suiteTrendObject.trendObject.CalculateInterval(Size._Width);

            this.suiteTrendObject.trendObject.IsHitTest = true;
            this.suiteTrendObject.trendObject.NumberOfDecimals = this.NumberOfDecimals.Value;

            this.suiteTrendObject.trendObject.Plotter.IsSubscribed = this.IsSubscribed;

            // Only a subscribed trend gets brushes, screen-tag callbacks and hit testing; an
            // unsubscribed one has hit testing switched off instead.
            if (this.IsSubscribed)
            {
                this.TrendDefinitions.SetNotificationChanges(true);

                // At runtime a brush marked as dynamically changed is drawn through a GIF
                // background on its target; otherwise the selected brush is assigned directly.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {                
                    if (this.Background.DynamicChanged)
                    {
                        this.Background.CreateGifBackground(this.suiteTrendObject);
                    }
                    else 
                    {
                        this.suiteTrendObject.Background = this.Background.SelectedBrush;
                    }

                    if (this.PlotAreaBrush.DynamicChanged)
                    {
                        // The plot-area brush targets the plotter's central grid, not the whole
                        // trend object, so the two backgrounds stay separate.
                        this.PlotAreaBrush.CreateGifBackground(this.suiteTrendObject.trendObject.Plotter.CentralGrid);
                    }
                    else
                    {
                        this.suiteTrendObject.trendObject.Plotter.CentralGrid.Background = this.PlotAreaBrush.SelectedBrush;
                    }
                }
                else
                {
                    // Outside runtime the image sources are refreshed first so that the selected
                    // brushes assigned below reflect them.
                    this.Background.UpdateImageSource();
                    this.PlotAreaBrush.UpdateImageSource();
                    this.suiteTrendObject.Background = this.Background.SelectedBrush;
                    this.suiteTrendObject.trendObject.Plotter.CentralGrid.Background = this.PlotAreaBrush.SelectedBrush;
                }
                // Both the trend object and the definitions resolve screen tags through this
                // element's GetScreenTags.
                this.suiteTrendObject.RegisterOnGetScreenTag(new Trend.SuiteTrendObject.ScreenTags(this.GetScreenTags));
                this.TrendDefinitions.RegisterOnGetScreenTag(new GTrendDefinitions.ScreenTags(this.GetScreenTags));
            }
            else
            {
                this.suiteTrendObject.trendObject.IsHitTest = false;
            }

            this.suiteTrendObject.trendObject.TagInitialDate = this.TrendDefinitions.TagInitialDate;
            this.suiteTrendObject.trendObject.TagEndDate = this.TrendDefinitions.TagEndDate;

            this.suiteTrendObject.trendObject.SpcThickness = this.trendDefinitions.SpcThickness;
            this.suiteTrendObject.trendObject.SpcLineInxexStyle = this.trendDefinitions.SpcIndexLineStyle;
            this.suiteTrendObject.CompiledObject = this.CompiledObject;

            this.suiteTrendObject.trendObject.ShowMultipleScales = TrendDefinitions.ShowMultipleScales;

            // Mouse wheel and right-button handling are attached only at runtime.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                this.suiteTrendObject.PreviewMouseWheel += this.OnPreviewMouseWheel;
                this.suiteTrendObject.PreviewMouseRightButtonDown += this.OnMouseButtonPressed;
            }

            this.suiteTrendObject.trendObject.RegisterGetHistoryEvent(this.ScheduleHistoryUpdate);

            // Pens are removed before the initial pens are initialized, so a repeated load starts
            // from an empty set.
            this.RemoveAllPens();

            foreach (var pen in this.TrendDefinitions.InitialPens)
            {
                // Each initial pen starts its source on the plotter over the initial duration
                // ending at the current time.
                pen.InitializeSource(this.suiteTrendObject.trendObject.Plotter, this.TrendDefinitions.InitialDuration, DateTime.Now);
                pen.NumberOfDecimals = this.NumberOfDecimals.Value;
            }
            // The base load runs after the pens are prepared and before the layout positions are
            // applied.
            base.LoadComponentData();

            // Grid positions and visibility of the trend, toolbar, pen area and timestamp area are
            // copied from the definitions.
            this.suiteTrendObject.trendObject.TrendGridPosition = TrendDefinitions.TrendGridIndex;
            this.suiteTrendObject.trendObject.ToolbarGridPosition = TrendDefinitions.ToolbarGridIndex;
            this.suiteTrendObject.trendObject.ShowToolbar = TrendDefinitions.ShowToolbar;
            this.suiteTrendObject.trendObject.PenAreaGridPosition = TrendDefinitions.PenAreaGridIndex;
            this.suiteTrendObject.trendObject.ShowPenArea = TrendDefinitions.ShowPenArea;
            this.suiteTrendObject.trendObject.TimestampAreaGridPosition = TrendDefinitions.TimestampAreaGridIndex;
            this.suiteTrendObject.trendObject.ShowTimestampArea = TrendDefinitions.ShowTimestampArea;

            // Size changes are handled from here on; this subscription is added on every load.
            this.suiteTrendObject.SizeChanged += this.OnPreviewSizeChanged;
        }

        public void Play()
        {
            this.suiteTrendObject.trendObject.Play();
        }

        public void Pause()
        {
            this.suiteTrendObject.trendObject.Pause();
        }

        /// <summary>
        /// Moves the end date to the current time before resuming, so playback continues from the
        /// present instead of the paused position.
        /// </summary>
        public void PlayNow()
        {
            this.suiteTrendObject.trendObject.EndDate = DateTime.Now;
            this.suiteTrendObject.trendObject.Play();
        }
        #endregion
    }
}
