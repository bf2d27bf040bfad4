/*
 * Builds and styles a WPF chart for a graph object. The constructor creates the serialized
 * property objects and applies defaults, and CreateComponent lazily creates the Chart.
 * LoadComponentData then pushes the background, plot area, legend, title style, rounding and grid
 * lines onto the chart and hooks its Loaded event. When the chart loads, updateChartData refreshes
 * language-dependent text and, except for pie graphs, either queues a layout refresh at runtime or
 * reapplies rounding, grid lines and the preview in the editor. LoadContainer and CleanContainer
 * bind and unbind the title expression to this object.
 */
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Microsoft.Win32;
using System;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Chart = System.Windows.Controls.DataVisualization.Charting.Chart;

namespace Graphics.Objects.ChartObjects
{
    [DataContract(Namespace = "Graphics.Objects.ChartObjects", Name = "GAbstractGraph")]
    public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, Properties.INumberOfDecimals
    {
        //Chart control
        protected Chart _chart;

        #region private


        /// <summary>
        /// Not required, so serialized data without a title still deserializes.
        /// </summary>
        [DataMember(Name = "Title", IsRequired = false)]
        GPropEdit TitleEdit;

        [DataMember(Name = "TitleExpression")]
        private GExpr titleExpression;

        [DataMember(Name = "TitleFormat")]
        GFont titleFormat;

        [DataMember(Name = "TitleHorizontalAlignment")]
        GPropCombo titleAlignment;


        [DataMember(Name = "LegendFormat")]
        GFont legendFont;

        [DataMember(Name = "LegendSize")]
        GSizeLegend legendSize;

        [DataMember(Name = "Config")]
        private GPropChartConfig chartConfig;    
        [DataMember(Name = "NumberOfDecimals")]
        GNumberOfDecimals numberOfDecimals;
        #endregion

        protected const string RELOAD_CHART_MUTEX = "ReloadChartMutex_";

        bool isInitialized;
        bool isLoaded;
        bool isContainerLoaded;
        private XamlAnimatedGif.BrushAnimator brushAnimator;

        protected IEngine engine;

        public GAbstractGraph()
        {
            TitleEdit = new GPropEdit();
            titleExpression = new GExpr();
            titleFormat = new GFont();
            titleAlignment = new GPropCombo();
            legendFont = new GFont();
            legendSize = new GSizeLegend();
            chartConfig = new GPropChartConfig();
            numberOfDecimals = new GNumberOfDecimals() { UseDefault = true };

            // Defaults are applied only once every property object exists, and isInitialized is
            // set only after that.
            SetDefaults();
            isInitialized = true;
            titleExpression.HasLanguage = true;
        }

        protected void UpdateTitle()
        {
            // A language-flagged expression has its Expr passed through
            // LanguageHelper.GetLanguageValue; otherwise the Title property's expression text is
            // shown as is.
            _chart.Title = titleExpression.IsLanguage
                ? LanguageHelper.GetLanguageValue(titleExpression.Expr)
                : Title.Expression;
        }

        /// <summary>
        /// Visualize the component into the editor designer
        /// </summary>
        protected override System.Windows.FrameworkElement CreateComponent()
        {
            // A disposed object yields no control, and an existing chart is reused so repeated
            // calls return the same instance.
            if (disposed == true) return null;
            chartConfig.ShowChartType = System.Windows.Visibility.Collapsed;
            if (_chart == null) _chart = new Chart();

            return _chart;
        }

        protected override void LoadComponentData()
        {
            // When the viability check fails, the chart keeps whatever state it had.
            if (!base.CheckViability())
                return;

            updateBrushes(true);
            base.LoadComponentData();

            // Image sources are refreshed first so the SelectedBrush values read below are
            // current.
            Config.BackgroundColor.UpdateImageSource();
            Config.PlotAreaColor.UpdateImageSource();
            Title.IsCommonPropertyEqual = true;
            _chart.Background = Config.BackgroundColor.SelectedBrush;

            if (DispatcherObject != null)
            {
                // InvokeAsync queues ApplyBackground on the dispatcher, so it runs after this
                // method rather than inline; it is skipped when there is no dispatcher.
                DispatcherObject.InvokeAsync(new Action(ApplyBackground));
            }

            createPlotAreaStyle(Config.PlotAreaColor.SelectedBrush);
            updateGridBorder(Config.ShowGridBorder.Value);
            updateLegend(null);
            updateTitleStyle();
            updateRoundValues();
            updateGridLinesVisibility();

            SetNotificationChange();
            // Data-dependent updates wait until WPF raises Loaded on the chart.
            _chart.Loaded += updateChartData;
        }

        private void updateChartData(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateLanguageChanged();
            // Pie graphs stop after the language update and get no layout, rounding or grid
            // refresh here.
            if (this is GPieGraph)
                return;

            if (Program.IsRuntime)
            {
                DispatcherObject.BeginInvoke(new Action(RefreshChartLayout));
            }
            else
            {
                updateRoundValues();
                updateGridLinesVisibility();
            }
            // Pauses the thread that raised Loaded for 100 ms before the editor preview is
            // updated.
            Thread.Sleep(100);
            if (!Program.IsRuntime)
            {
                UpdatePreview();
            }
        }

        public override void LoadContainer()
        {
            // On the thread named SaveHTMLThread neither the base container nor the title
            // expression is bound.
            if (Thread.CurrentThread.Name == "SaveHTMLThread")
            {
                return;
            }
            base.LoadContainer();

            titleExpression.Container = this;
        }

        public override void CleanContainer()
        {
            base.CleanContainer();

            titleExpression.Container = null;
        }
        /// <summary>
        /// Empty hook that derived graphs can override to restyle their series.
        /// </summary>
        public virtual void updateSeriesStyle()
        {

        }
        public void updateTitleStyle()
        {
            Style style;
            HorizontalAlignment alignment;

            // Index 1 gives Left and 2 gives Right; any other value, such as 0 or -1, gives
            // Center.
            switch (titleAlignment.SelectedIndex)
            {
                case 1:
                    alignment = HorizontalAlignment.Left;
                    break;
                case 2:
                    alignment = HorizontalAlignment.Right;
                    break;
                default:
                    alignment = HorizontalAlignment.Center;
                    break;
            }
            style = new Style();

            style.Setters.Add(new Setter(TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily(titleFormat.Family)));
            style.Setters.Add(new Setter(TextBlock.ForegroundProperty, chartConfig.TitleColor.SelectedBrush));
            // A positive size sets the font size; a size of 0 or less instead forces width and
            // height to 0, hiding the title.
            if (titleFormat.Size > 0)
                style.Setters.Add(new Setter(TextBlock.FontSizeProperty, titleFormat.Size));
            else
            {
                style.Setters.Add(new Setter(TextBlock.WidthProperty, 0.0));
                style.Setters.Add(new Setter(TextBlock.HeightProperty, 0.0));
            }

            // A null or false Bold adds no setter, so the default weight applies; Italic below
            // works the same way.
            if (titleFormat.Bold != null)
            {
                if (titleFormat.Bold.Value)
                    style.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.Bold));
            }

            if (titleFormat.Italic != null)
            {
                if (titleFormat.Italic.Value)
                    style.Setters.Add(new Setter(TextBlock.FontStyleProperty, FontStyles.Italic));
            }
            style.Setters.Add(new Setter(TextBlock.HorizontalAlignmentProperty, alignment));

            // The new Style replaces the previous title style entirely, so every setting must be
            // rebuilt on each call.
            _chart.TitleStyle = style;
        }
    }
}
