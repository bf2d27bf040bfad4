/*
 * Holds the stored settings and runtime state of a trend chart object. The constructor gives every
 * persisted field a default, including six brushes that it configures one by one, so a new object
 * is complete before any property is set. The brush properties raise SetChanging before and
 * SetChanged after each assignment. The configuration properties (definitions, shown settings,
 * decimals, refresh time) assign directly and raise no notification. _Brushes creates a GBrushes
 * wrapper on first access, reuses it after that, and returns null once the object is disposed.
 */
using ConfigSuite.AttributeHelper;
using Editors.PropertyObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.Trend;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;

namespace Graphics.Objects
{
    /// <summary>
    /// Trend
    /// </summary>
    public partial class GTrendScottPlot : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
    {
        #region Fields
        /// <summary>
        /// The Name values are the keys used when the object is serialized. Changing a Name would
        /// stop existing stored data from mapping onto this field, while renaming the C# field
        /// itself has no such effect.
        /// </summary>
        [DataMember(Name = "TrendDefinitions")]
        private GTrendDefinitions trendDefinitions;
        [DataMember(Name = "TrendShownSettings")]
        private GTrendShownSettings trendShownSettings;
        [DataMember(Name = "NumberOfDecimals")]
        private GNumberOfDecimals numberOfDecimals;
        /// <summary>
        /// IsRequired = false lets stored data that lacks this brush entry still deserialize, which
        /// is not the case for the members above that leave IsRequired at its default.
        /// </summary>
        [DataMember(Name = "Background", IsRequired = false)]
        private GPropBrush backgroundBrush;
        [DataMember(Name = "PlotAreaBrush", IsRequired = false)]
        private GPropBrush plotAreaBrush;
        [DataMember(Name = "FontColor", IsRequired = false)]
        private GPropBrush fontColorBrush;
        [DataMember(Name = "GridColor", IsRequired = false)]
        private GPropBrush gridColorBrush;
        [DataMember(Name = "LegendBackground", IsRequired = false)]
        private GPropBrush legendBackgroundBrush;
        [DataMember(Name = "LegendBorderColor", IsRequired = false)]
        private GPropBrush legendBorderColor;
        [DataMember(Name = "RefreshTime")]
        private ValidatedPropEditInt refreshTime;

        /// <summary>
        /// These fields carry no DataMember attribute, so they are runtime state that is not
        /// written out with the object.
        /// </summary>
        private TrendScottPlotObject trendPlot;
        private ITagProperty initialDateTag;
        private ITagProperty endDateTag;
        private IEvent firstTagEvent;
        private IEvent endDateEvent;
        /// <summary>
        /// creationTime and lastRefreshTime both start at the same local DateTime.Now reading taken
        /// in the constructor.
        /// </summary>
        private DateTime creationTime;
        private DateTime lastRefreshTime;
        private DateTime initialValueCache;
        private DateTime endValueCache;
        private GBrushes brushes;
        #endregion

        #region Constructors
        public GTrendScottPlot() : base()
        {
            trendDefinitions = new GTrendDefinitions();
            trendShownSettings = new GTrendShownSettings();
            // UseDefault starts as true, so a new object begins with the default decimal setting
            // rather than a custom one.
            numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };
            backgroundBrush = new GPropBrush();
            plotAreaBrush = new GPropBrush();
            fontColorBrush = new GPropBrush();
            gridColorBrush = new GPropBrush();
            legendBackgroundBrush = new GPropBrush();
            legendBorderColor = new GPropBrush();
            // The refresh value starts at 1000 and is held in a validating int editor rather than
            // a plain int.
            refreshTime = new ValidatedPropEditInt() { Value = 1000 };
            creationTime = DateTime.Now;
            lastRefreshTime = DateTime.Now;

            // This call goes through the TrendDefinitions property and so needs trendDefinitions
            // to be assigned first; moving it above that assignment would dereference null.
            TrendDefinitions.SetDefaultValues();

            // The background hides only the gradient option and leaves the image option available,
            // while every other brush below hides both.
            backgroundBrush.SelectedBrush = Brushes.Transparent;
            backgroundBrush.ShowGradient = Visibility.Collapsed;

            fontColorBrush.SelectedBrush = Brushes.Black;
            fontColorBrush.ShowImage = Visibility.Collapsed;
            fontColorBrush.ShowGradient = Visibility.Collapsed;

            // An alpha of 25 out of 255 makes the grid lines about 10% opaque (25 / 255 ≈ 0.098)
            // over a near-black color.
            gridColorBrush.SelectedBrush = new SolidColorBrush(Color.FromArgb(25, 1, 1, 1));
            gridColorBrush.ShowImage = Visibility.Collapsed;
            gridColorBrush.ShowGradient = Visibility.Collapsed;

            plotAreaBrush.SelectedBrush = Brushes.Transparent;
            plotAreaBrush.ShowImage = Visibility.Collapsed;
            plotAreaBrush.ShowGradient = Visibility.Collapsed;

            legendBackgroundBrush.SelectedBrush = Brushes.White;
            legendBackgroundBrush.ShowImage = Visibility.Collapsed;
            legendBackgroundBrush.ShowGradient = Visibility.Collapsed;

            legendBorderColor.SelectedBrush = Brushes.Black;
            legendBorderColor.ShowImage = Visibility.Collapsed;
            legendBorderColor.ShowGradient = Visibility.Collapsed;
        }

        #endregion

        #region Properties
        /// <summary>
        /// The attribute arguments are resource keys for the property grid, and OrderCategory fixes
        /// the position of this entry within its category.
        /// </summary>
        [AttributeDescription("Description_TrendDefinitions")]
        [AttributeTooltip("PropertyGrid_Config_TrendConfiguration")]
        [AttributeDisplayName("DisplayName_TrendDefinitions")]
        [OrderCategory(1)]
        [AttributeCategory("Category_Configuration")]
        public GTrendDefinitions TrendDefinitions
        {
            get { return trendDefinitions; }
            // Unlike the brush setters, this setter raises no SetChanging or SetChanged, so
            // replacing the definitions object sends no change notification.
            set
            {
                trendDefinitions = value;
            }
        }

        [AttributeDisplayName("DisplayName_TrendShownSettings")]
        [AttributeDescription("Description_TrendShownSettings")]
        [AttributeTooltip("PropertyGrid_Config_TrendCustomizeArea")]
        [OrderCategory(2)]
        [AttributeCategory("Category_Configuration")]
        public GTrendShownSettings TrendShownSettings
        {
            get { return trendShownSettings; }
            set
            {
                trendShownSettings = value;
            }
        }

        /// <summary>
        /// Browsable(false) hides this brush from the property grid, so editing it there depends on
        /// other entries such as _Brushes.
        /// </summary>
        [Browsable(false)]
        [AttributeDisplayName("DisplayName_BackgroundColor")]
        [AttributeDescription("Description_BackgroundColor")]
        [AttributeTooltip("PropertyGrid_Brushes_Background")]
        public GPropBrush Background
        {
            get { return backgroundBrush; }
            set
            {
                // The changing notification uses the "TR"-prefixed key and the changed
                // notification uses the plain property name. A new brush property should follow
                // the same pairing as its neighbours.
                SetChanging("TRBackground");
                backgroundBrush = value;
                SetChanged("Background");
            }
        }

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_PlotAreaBrush")]
        [AttributeDescription("Description_PlotAreaBrush")]
        [AttributeTooltip("PropertyGrid_Brushes_PlotArea")]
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

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_FontColor")]
        [AttributeDescription("Description_FontColor")]
        [AttributeTooltip("PropertyGrid_Brushes_FontColor")]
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

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_GridColor")]
        [AttributeDescription("Description_GridColor")]
        [AttributeTooltip("PropertyGrid_Brushes_GridColor")]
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

        [Browsable(false)]
        [AttributeTooltip("PropertyGrid_Brushes_LegendBackground")]
        [AttributeDisplayName("DisplayName_LegendBackground")]
        [AttributeDescription("Description_LegendBackground")]
        public GPropBrush LegendBackground
        {
            get { return legendBackgroundBrush; }
            set
            {
                SetChanging("TRLegendBackground");
                legendBackgroundBrush = value;
                SetChanged("LegendBackground");
            }
        }

        [Browsable(false)]
        [AttributeDisplayName("DisplayName_LegendBorderColor")]
        [AttributeDescription("Description_LegendBorderColor")]
        [AttributeTooltip("PropertyGrid_Brushes_LegendBorderColor")]
        public GPropBrush LegendBorderColor
        {
            get { return legendBorderColor; }
            set
            {
                SetChanging("TRLegendBorderColor");
                legendBorderColor = value;
                SetChanged("LegendBorderColor");
            }
        }

        [AttributeCategory("Category_Brushes")]
        [OrderCategory(CategoryIndex.Brushes)]
        [AttributeDisplayName("DisplayName_GBrushes")]
        [AttributeDescription("Description_GBrushes")]
        [AttributeTooltip("PropertyGrid_Brushes")]
        public GBrushes _Brushes
        {
            get
            {
                // After disposal this returns null instead of a wrapper, so callers must handle a
                // null result.
                if (disposed)
                    return null;

                // The wrapper is built once, with this object passed in, and the same instance is
                // returned on every later call until disposal.
                if (brushes == null)
                    brushes = new GBrushes(this);
                return brushes;
            }
        }

        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        [AttributeDisplayName("DisplayName_NumberOfDecimals")]
        [AttributeDescription("Description_NumberOfDecimals")]
        [AttributeTooltip("PropertyGrid_Config_NumberOfDecimals")]
        public GNumberOfDecimals NumberOfDecimals
        {
            get { return numberOfDecimals; }
            set
            {
                numberOfDecimals = value;
            }
        }

        /// <summary>
        /// This shares OrderCategory 5 with NumberOfDecimals, so the two sit at the same order rank
        /// within the configuration category.
        /// </summary>
        [AttributeCategory("Category_Configuration")]
        [OrderCategory(5)]
        [AttributeDisplayName("DisplayName_RefreshTime")]
        [AttributeDescription("Description_RefreshTime")]
        [AttributeTooltip("PropertyGrid_Config_RefreshTime")]
        public ValidatedPropEditInt RefreshTime
        {
            get { return refreshTime; }
            // Like the other configuration setters, this assigns the new editor object without
            // notification and without validating its Value.
            set
            {
                refreshTime = value;
            }
        }

        [Browsable(false)]
        public override string NamePrefix
        {
            // The prefix comes from the localized string table, so the text depends on the active
            // language resources.
            get { return ConfigSuite.Internationalization.StringTable.GTrend_NamePrefix; }
        }
        #endregion
    }
}
