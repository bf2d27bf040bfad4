using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using Editors;
using Editors.Controls;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using DynamicExpresso;

namespace Graphics.Objects
{
    /// <summary>
    /// Defines a trend object for Graphics
    /// </summary>
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        #region Global member declarations
#if false // repeat of GTrendScottPlot.cs
        [DataMember(Name = "TrendDefinitions")]
        private GTrendDefinitions trendDefinitions;
#endif

        /// <summary>
        /// Definitions on the trend object shown settings
        /// </summary>
#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        [DataMember(Name = "TrendShownSettings")]
        private GTrendShownSettings TrendShownSettings2;
#endif

        /// <summary>
        /// The number of decimals to show
        /// </summary>
#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals DecimalPlaces;
#endif

        #region Brushes

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// The background brush
        /// </summary>
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;

        /// <summary>
        /// The plot area brush
        /// </summary>
        [DataMember(Name = "PlotAreaBrush", IsRequired = false)]
        private GPropBrush plotAreaBrush;

        /// <summary>
        /// The brush for the font
        /// </summary>
        [DataMember(Name = "FontColor", IsRequired = false)]
        private GPropBrush fontColorBrush;

        /// <summary>
        /// The brush for the grid
        /// </summary>
        [DataMember(Name = "GridColor", IsRequired = false)]
        private GPropBrush gridColorBrush;
#endif

        #endregion

        #region Configuration

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// The refresh time of draw function
        /// </summary>
        [DataMember(Name = "RefreshTime")]
        private ValidatedPropEditInt refreshTime;
#endif

        #endregion

        /// <summary>
        /// Created once in CreateComponent and returned on every later call.
        /// </summary>
#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        private TrendScottPlotObject plotObject;
#endif
#if false // repeat of GTrendScottPlot.cs
        private ITagProperty endDateTag = null;
#endif
#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        private ITagProperty endDateTag2 = null;
        IEvent initialDateEvent = null;
#endif
#if false // repeat of GTrendScottPlot.cs
        IEvent endDateEvent = null;
#endif
        /// <summary>
        /// Both timestamps start at construction time.
        /// </summary>
        DateTime lastEndDateChange = DateTime.Now;
#if false // repeat of GTrendScottPlot.cs
        DateTime lastRefreshTime = DateTime.Now;
#endif
#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        private DateTime initialDateValue;
        private DateTime endDateValue;
#endif

#if false // the fields of GTrendScottPlot.cs under this version's names (GTrendScottPlot.Members.cs binds the names to them)
        private GBrushes brushCache;
#endif
        #endregion

        #region Constructors

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// Initializes a new instance of the <see cref="GTrendScottPlot"/> class.
        /// </summary>
        public GTrendScottPlot()
            : base()
        {
            // Every member is created here so that a newly placed trend has a full default setup.
            // DataContract deserialization does not run this constructor, so those fields take
            // only what was stored.
            trendDefinitions = new GTrendDefinitions();
            TrendShownSettings2 = new GTrendShownSettings();
            DecimalPlaces = new GNumberOfDecimals();
            // The decimal places follow the default until the user picks a count.
            DecimalPlaces.UseDefault = true;

            backgroundBrush = new GPropBrush();
            // The background and plot area start transparent, so whatever lies underneath shows
            // through.
            backgroundBrush.SelectedBrush = Brushes.Transparent;
            backgroundBrush.ShowGradient = Visibility.Collapsed;

            plotAreaBrush = new GPropBrush();
            plotAreaBrush.SelectedBrush = Brushes.Transparent;
            plotAreaBrush.ShowGradient = Visibility.Collapsed;
            // Only the background brush may use an image; the plot area, font and grid brushes
            // hide both the gradient and image options.
            plotAreaBrush.ShowImage = Visibility.Collapsed;

            fontColorBrush = new GPropBrush();
            fontColorBrush.SelectedBrush = Brushes.Black;
            fontColorBrush.ShowGradient = Visibility.Collapsed;
            fontColorBrush.ShowImage = Visibility.Collapsed;

            gridColorBrush = new GPropBrush();
            // The grid defaults to a near-black colour with alpha 25 of 255, which is about 10 %
            // opacity, so the grid lines stay faint over any plot area colour.
            gridColorBrush.SelectedBrush = new SolidColorBrush(Color.FromArgb(25, 1, 1, 1));
            gridColorBrush.ShowGradient = Visibility.Collapsed;
            gridColorBrush.ShowImage = Visibility.Collapsed;

            // This goes through the property, so it acts on the definitions created above.
            TrendDefinitions.SetDefaultValues();
            refreshTime = new ValidatedPropEditInt();
            // The default refresh interval is 1000, the refresh time of the draw function.
            refreshTime.Value = 1000;
        }
#endif

        #endregion

        #region Properties

        #region Configuration definitions

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// Gets or sets the list of trend items
        /// </summary>
        [OrderCategory(1)]
        [AttributeDisplayName("DisplayName_TrendDefinitions")]
        [AttributeDescription("Description_TrendDefinitions")]
        [AttributeTooltip("PropertyGrid_Config_TrendConfiguration")]
        [AttributeCategory("Category_Configuration")]
        public GTrendDefinitions TrendDefinitions
        {
            get { return trendDefinitions; }
            set { trendDefinitions = value; }
        }


        /// <summary>
        /// Gets or sets the show elements used on the trend controls
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(2)]
        [AttributeDisplayName("DisplayName_TrendShownSettings")]
        [AttributeDescription("Description_TrendShownSettings")]
        [AttributeTooltip("PropertyGrid_Config_TrendCustomizeArea")]
        public GTrendShownSettings TrendShownSettings
        {
            get { return TrendShownSettings2; }
            set
            {
                TrendShownSettings2 = value;
            }
        }
#endif

        #endregion

        #region Brushes configuration

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// Gets or sets the background color
        /// </summary>
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        [Browsable(false)]
        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set
            {
                // The changing notification uses the "TR"-prefixed name, while the changed
                // notification uses the plain property name. The other brush setters follow the
                // same pattern.
                SetChanging("TRBackground");
                backgroundBrush = value;
                SetChanged("Background");
            }
        }

        /// <summary>
        /// Gets or sets the color of the plot area
        /// </summary>
        [AttributeDisplayName("DisplayName_PlotAreaBrush")]
        [AttributeDescription("Description_PlotAreaBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_PlotArea")]
        [Browsable(false)]
        public GPropBrush PlotAreaBrush
        {
            get { return plotAreaBrush; }
            set
            {
                SetChanging("TRPlotAreaBrush");
                plotAreaBrush = value;
                SetChanged("PlotAreaBrush");
            }
        }

        /// <summary>
        /// Gets or sets the color of the font
        /// </summary>
        [AttributeDisplayName("DisplayName_FontColor")]
        [AttributeDescription("Description_FontColor")]
        [AttributeTooltip("PropertyGrid_Brushes_FontColor")]
        [Browsable(false)]
        public GPropBrush FontColor
        {
            get { return fontColorBrush; }
            set
            {
                SetChanging("TRFontColor");
                fontColorBrush = value;
                SetChanged("FontColor");
            }
        }

        /// <summary>
        /// Gets or sets the color of the grid
        /// </summary>
        [AttributeDisplayName("DisplayName_GridColor")]
        [AttributeDescription("Description_GridColor")]
        [AttributeTooltip("PropertyGrid_Brushes_GridColor")]
        [Browsable(false)]
        public GPropBrush GridColor
        {
            get { return gridColorBrush; }
            set
            {
                SetChanging("TRGridColor");
                gridColorBrush = value;
                SetChanged("GridColor");
            }
        }

        /// <summary>
        /// Gets the brushes.
        /// </summary>
        /// <value>The brushes.</value>
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        [AttributeCategory("Category_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal null is returned instead of a new brush set. The set is created
                // lazily once and then cached, so every caller shares the same instance.
                if (disposed) return null;
                if (brushCache == null)
                    brushCache = new GBrushes(this);
                return brushCache;
            }
        }
#endif

        #endregion

        #region Configuration

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// Gets or sets the number of decimals to show
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get { return DecimalPlaces; }
            set
            {
                DecimalPlaces = value;
            }
        }

        /// <summary>
        /// Gets or sets the refresh time of draw function
        /// </summary>
        [AttributeDescription("Description_RefreshTime")]
        [AttributeTooltip("PropertyGrid_Config_RefreshTime")]
        [AttributeDisplayName("DisplayName_RefreshTime")]
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        public ValidatedPropEditInt RefreshTime
        {
            get { return refreshTime; }
            set { refreshTime = value; }
        }
#endif

        #endregion

        #region Object Name

#if false // repeat of GTrendScottPlot.cs
        /// <summary>
        /// Gets the name prefix.
        /// </summary>
        /// <value>The name prefix.</value>
        [Browsable(false)]
        public override string NamePrefix
        {
            get { return StringTable.GTrend_NamePrefix; }
        }
#endif

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Creates the component.
        /// </summary>
        protected override FrameworkElement CreateComponent()
        {
            // The plot is built only once and then reused, so later changes to the pen setup or
            // shown settings do not reach an existing plot object. After disposal no new plot is
            // created, and null is returned.
            if (plotObject == null)
            {
                if (disposed) return null;
                List<string> namelist = null;
                if (trendDefinitions == null)
                    plotObject = new TrendScottPlotObject(null);
                else
                {
                    // Only when additional pens are limited is a name list built. Otherwise null
                    // is passed and the plot object receives no name list.
                    if (trendDefinitions.LimitAdditionalPens == true)
                    {
                        // The list starts from a clone, so adding the initial pen tags below does
                        // not change the additional-pen list kept in the definitions.
                        namelist = trendDefinitions.CloneAdditionalPens();
                        foreach (Pena pn in trendDefinitions.InitialPens)
                        {
                            // Tags are compared with every "@" removed and added only if absent,
                            // so an initial pen already in the additional list, or repeated, is
                            // not listed twice. For example, "@Tank1" and "Tank1" both end up as
                            // the single entry "Tank1".
                            if (namelist.Contains(pn.Tag.Replace("@", "")) == false)
                                namelist.Add(pn.Tag.Replace("@", ""));
                        }
                    }

                    plotObject = new TrendScottPlotObject(namelist);
                }

                // The pen area is hidden when there are no trend definitions. The shown settings
                // are read without a null check, so the TrendShownSettings property must not be
                // set to null before the component is created.
                plotObject.CustomizeTrend(
                    trendDefinitions == null ? false : trendDefinitions.ShowPenArea,
                    TrendShownSettings2.ShowPlay.Value, TrendShownSettings2.ShowPause.Value,
                    TrendShownSettings2.ShowAddPen.Value, TrendShownSettings2.ShowSingleMultiScale.Value,
                    TrendShownSettings2.ShowAdjustScale.Value,
                    TrendShownSettings2.ShowPensDatagrid.Value, TrendShownSettings2.ShowZoomPositive.Value,
                    TrendShownSettings2.ShowZoomNegative.Value,
                    TrendShownSettings2.ShowCursorColor.Value, TrendShownSettings2.ShowTag.Value,
                    TrendShownSettings2.ShowDescription.Value, TrendShownSettings2.ShowSample.Value,
                    TrendShownSettings2.ShowLineStyle.Value, TrendShownSettings2.ShowThickness.Value,
                    TrendShownSettings2.ShowPenColor.Value,
                    TrendShownSettings2.ShowInterpolated.Value,
                    TrendShownSettings2.ShowMin.Value, TrendShownSettings2.ShowCursorValue.Value,
                    TrendShownSettings2.ShowMax.Value, TrendShownSettings2.ShowReset.Value,
                    TrendShownSettings2.ShowMarker.Value,
                    TrendShownSettings2.ShowShowLegend.Value,
                    TrendShownSettings2.ShowHide.Value, TrendShownSettings2.ShowSPC.Value,
                    TrendShownSettings2.ShowRemove.Value,
                    TrendShownSettings2.ShowTagValue.Value, TrendShownSettings2.ShowTooltipButton.Value,
                    TrendShownSettings2.ShowLockYAxis.Value,
                    TrendShownSettings2.ShowFitToNow.Value, TrendShownSettings2.ShowExportToCsv.Value
                );

                // Pausing happens after CustomizeTrend and only on the first build, so a plot
                // created with StartPaused set begins paused.
                if (trendDefinitions != null && trendDefinitions.StartPaused == true)
                {
                    plotObject.Pause();
                }
            }
            return plotObject;
        }



        /// <summary>
        /// Loads the container.
        /// </summary>
        public override void LoadContainer()
        {
            // Nothing is loaded when running on the thread named "SaveHTMLThread"; the base
            // container and the brush expressions are then left as they were.
            if (System.Threading.Thread.CurrentThread.Name == "SaveHTMLThread") return;
            base.LoadContainer();

            // Each brush expression is linked back to this object after the base load. The brush
            // properties can be replaced through their setters, so none of these four brushes may
            // be null at this point.
            backgroundBrush.Expression.Container = this;
            plotAreaBrush.Expression.Container = this;
            fontColorBrush.Expression.Container = this;
            gridColorBrush.Expression.Container = this;
        }

        #endregion
    }
}
