using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using Kernel;
using Kernel.Engine;
using System.Runtime.Serialization;
using System.Windows.Threading;
using System.Threading;
using ConfigSuite;
using XamlAnimatedGif;

namespace Graphics.Objects.ChartObjects
{ 
  public partial class GAbstractGraph : AbstractGObjectWithoutAction, IEventHandler, INumberOfDecimals
  {
#if false // repeat of GAbstractGraph.16.cs
    protected const string RELOAD_CHART_MUTEX = @"ReloadChartMutex_";

    [DataMember(Name = "Title", IsRequired = false)]
    private Graphics.Objects.Properties.GPropEdit titleEdit = new Objects.Properties.GPropEdit();
    [DataMember(Name = "TitleExpression")]
    private Graphics.Objects.GExpr titleExpression = new GExpr();
    [DataMember(Name = "TitleFormat")]
    private Graphics.Objects.Properties.GFont titleFont = new GFont();
    [DataMember(Name = "TitleHorizontalAlignment")]
    private Graphics.Objects.Properties.GPropCombo titleAlignment = new GPropCombo();
    [DataMember(Name = "LegendFormat")]
    private Graphics.Objects.Properties.GFont legendFont = new GFont();
    [DataMember(Name = "LegendSize")]
    private Graphics.Objects.Properties.GSizeLegend legendSize = new GSizeLegend();
    [DataMember(Name = "Config")]
    private Graphics.Objects.Properties.GPropChartConfig chartConfig = new GPropChartConfig();
    [DataMember(Name = "NumberOfDecimals")]
    private Graphics.Objects.Properties.GNumberOfDecimals numberOfDecimals = new GNumberOfDecimals() { UseDefault = true } ;

    protected Chart _chart;
#endif

    private bool initialized;
    private bool isRendering;
    private bool isUpdating;
#if false // repeat of GAbstractGraph.16.cs
    private BrushAnimator brushAnimator;
    protected Kernel.Engine.IEngine engine = null;
#endif

    #region Constructors
#if false // repeat of GAbstractGraph.16.cs
    public GAbstractGraph()
    {
      SetDefaults();
      // SetDefaults runs while initialized is still false.
      initialized = true;
      titleExpression.HasLanguage = true;
    }
#endif
    #endregion

    #region Functions    
#if false // repeat of GAbstractGraph.16.cs
    protected void UpdateTitle()
    {
      // With the language flag set, the expression is a key resolved through LanguageHelper;
      // otherwise the expression text is shown as written.
      _chart.Title = titleExpression.IsLanguage ? LanguageHelper.GetLanguageValue(titleExpression.Expr) : Title.Expression;
    }

    protected override System.Windows.FrameworkElement CreateComponent()
    {
      if (disposed)
        return null;

      chartConfig.ShowChartType = System.Windows.Visibility.Collapsed;

      // The chart is created once and reused by later calls.
      if (_chart == null)
      {
        _chart = new Chart();
      }

      return _chart;
    }

    protected override void LoadComponentData()
    {
      if (!CheckViability())
        return;
      updateBrushes(true);
      base.LoadComponentData();

      Config.BackgroundColor.UpdateImageSource();
      Config.PlotAreaColor.UpdateImageSource();
      Title.IsCommonPropertyEqual = true;
      _chart.Background = Config.BackgroundColor.SelectedBrush;
      // Queued asynchronously, so the GIF background is applied after this load pass; nothing is
      // queued when DispatcherObject is null.
      DispatcherObject?.InvokeAsync(new Action(ApplyGifBackground));
      createPlotAreaStyle(Config.PlotAreaColor.SelectedBrush);
      updateGridBorder((bool)Config.ShowGridBorder);
      updateLegend(null);
      updateTitleStyle();
      updateRoundValues();
      updateGridLinesVisibility();
      SetNotificationChange();
      _chart.Loaded += OnChartLoaded;
    }
#endif

    private void OnChartLoaded(object sender, RoutedEventArgs e)
    {
      UpdateLanguageChanged();
      // Pie graphs only get the language update; they skip rounding, grid lines and the preview
      // refresh.
      if (this is GPieGraph)
        return;

      if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
      {
        // At runtime the rounding and grid work is queued on the dispatcher through
        // WaitForChartReady instead of running inside the Loaded handler.
        DispatcherObject.BeginInvoke(new Action(WaitForChartReady));
      }
      else
      {
        updateRoundValues();
        updateGridLinesVisibility();
      }

      // This blocks the thread raising Loaded for 100 ms before the preview refresh.
      Thread.Sleep(100);
      if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
        UpdatePreview();
    }

#if false // repeat of GAbstractGraph.16.cs
    public override void LoadContainer()
    {
      // On the thread named SaveHTMLThread the container is not loaded, so the title expression
      // gets no container.
      if (Thread.CurrentThread.Name == "SaveHTMLThread")
        return;
      base.LoadContainer();
      titleExpression.Container = this;
    }

    public override void CleanContainer()
    {
      base.CleanContainer();
      titleExpression.Container = null;
    }
#endif

    #region Title Style

#if false // repeat of GAbstractGraph.16.cs
    public virtual void updateSeriesStyle()
    {

    }

    public void updateTitleStyle()
    {
      Style style = new Style();

      //Title Color
      style.Setters.Add(new Setter(Control.ForegroundProperty, chartConfig.TitleColor.SelectedBrush));

      //Title Horizontal Alignment
      var horizAl = System.Windows.HorizontalAlignment.Center;
      // Index 0 maps to Center, 1 to Left and 2 to Right; any other index keeps Center.
      int si = titleAlignment.SelectedIndex;
      switch (si)
      {
        case 0: horizAl = System.Windows.HorizontalAlignment.Center; break;
        case 1: horizAl = System.Windows.HorizontalAlignment.Left; break;
        case 2: horizAl = System.Windows.HorizontalAlignment.Right; break;
      }
      style.Setters.Add(new Setter(FrameworkElement.HorizontalAlignmentProperty, horizAl));

      //Title Font Family
      style.Setters.Add(new Setter(Control.FontFamilyProperty, new System.Windows.Media.FontFamily(titleFont.Family)));

      //Title Font Style
      bool? IsItalic = titleFont.Italic;
      // A null Italic or Bold value adds no setter, so the chart's default applies.
      if (IsItalic.HasValue && IsItalic.Value)
        style.Setters.Add(new Setter(Control.FontStyleProperty, System.Windows.FontStyles.Italic));

      //Title Font Size
      if (titleFont.Size > 0)
        style.Setters.Add(new Setter(Control.FontSizeProperty, titleFont.Size));
      else
      {
        // A title font size of zero or less hides the title by giving it zero width and height
        // instead of setting a font size.
        style.Setters.Add(new Setter(FrameworkElement.WidthProperty, 0d));
        style.Setters.Add(new Setter(FrameworkElement.HeightProperty, 0d));
      }

      //Title Font Weight
      bool? IsBold = titleFont.Bold;
      if (IsBold.HasValue && IsBold.Value)
        style.Setters.Add(new Setter(Control.FontWeightProperty, System.Windows.FontWeights.Bold));

      _chart.TitleStyle = style;
    }
#endif
    #endregion
    #endregion
  }
}
