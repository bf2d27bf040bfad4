using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WPFHelpers.Converters;
using Color = ScottPlot.Color;

namespace Graphics.Objects.Trend;

public partial class TrendScottPlotObject:UserControl, INotifyPropertyChanged, IDisposable
{
  private static TrendScottPlotObject Instance;
  public bool ShowToolbar { get; set; }
  public bool ShowTimestampArea { get; set; }
  public bool ShowPenArea { get; set; }
  public bool IsYAxisUnlocked { get; set; }
  public bool ShowTooltipInfo { get; set; }




  #region Constructors
  /// <summary>
  /// Passes an empty list, so a chart made this way has no additional pens.
  /// </summary>
  public TrendScottPlotObject():this(new ()){}
  #endregion

  #region Private Fields

  WPFHelpers.Converters.ExponentialToDoubleConverter exponentialConverter = new ();
  ObservableCollection<Pena> pens;
  Dictionary<int, string> axisLabels = new ();
  int timerPeriod = 1000;
  Timer fakePointTimer;
  bool isPaused;
  public int SpcLineIndex;
  public Dictionary<Pena, List<Pena>> DicPenasSpc = new ();
  public double SpcThickness= 1;
  Kernel.Engine.IEngine engine;
  bool isMultiScale;
  List<string> additionalPens;
  double lastCursorX = double.NaN;
  System.Windows.Point lastMousePosition = new(-1, -1);
  DateTime pendingStartDate;
  DateTime endTime;
  string preparedPensTag = "";
  int bucketsNumber = 2;
  bool isFirstRender = true;
  int cursorColorIndex = -1;
  Color SelectedColor = Colors.Black;
  DispatcherTimer refreshTimer;
  Color axisColor;
  AxisLine axisLine;
  VerticalLine cursorLine;
  Alignment alignment;
  bool cursorValueInLegend;
  bool isUpdating;
  int lastPenCount;
  int numberOfDecimals;
  TextBox startDateTextBox;
  TextBox endDateTextBox;
  double limitBottom;
  double limitTop;
  bool interactionSuspended;
  bool isPanning;
  IAxis yAxis;
  bool isCursorPlaced;
  Text cursorLabel;
  Marker cursorMarker;
  string lastCursorInfo;
  bool isLegendVisible;
  IComparer<PropertyInfo> propertyComparer;
  List<PropertyInfo> colorProperties;
  Dictionary<string, string> colorAliases;
  TimeSpan duration;
  DateTime cursorTimestamp;
  string exportPath;
  string screenshotPath;
  string durationText;
  TextBox tbThickness;
  PropertyChangedEventHandler propertyChangedHandler;

  #endregion
  #region Public Fields

  public bool disposed;

  #endregion
  #region Private Fields

  bool isFitToNow = true;
  DateTime startDate = DateTime.Now;
  DateTime currentEndDate = DateTime.Now;
  Visibility cursorVisibility = Visibility.Collapsed;
  Visibility forbiddenIconVisibility;
  bool isPenAreaVisible;
  bool isTooltipEnabled = true;
  bool isTimestampAreaVisible;
  List<CheckBox> checkBoxes = new ();
  List<TextBox> textBoxes = new ();
  bool isToolbarEnabled = true;
  Visibility panelVisibility = Visibility.Collapsed;
  double lastMouseX;
  double lastMouseY;
  List<(double X, double Y, IAxis axis)> axisRanges = new ();

  #endregion

  public TrendScottPlotObject(List<string> additionalPens)
  {
    pens = new ObservableCollection<Pena>();
    this.InitializeComponent();

    this.additionalPens = additionalPens;
    #region Graph initialization

    this.Trend.Plot.Axes.DateTimeTicksBottom();

    // Tick labels are reformatted at the start of every render, so they follow the current axis
    // range.
    this.Trend.Plot.RenderManager.RenderStarting += this.FormatTickLabels;
    #endregion
    #region Events
    // Mouse handlers, the refresh timer and the context menu are wired only in runtime mode.
    // Outside it the chart is disabled and refreshTimer stays null.
    if (RuntimeConfiguration.Program.IsRuntime)
    {
      this.Trend.MouseDown += this.OnPlotMouseDown;

      this.Trend.MouseUp += this.OnPlotMouseUp;

      this.Trend.MouseMove += this.OnPlotMouseMove;

      this.Trend.PreviewMouseWheel += this.OnChartMouseWheel;

      this.refreshTimer = new DispatcherTimer();
      this.refreshTimer.Tick += this.OnRefreshTick;
      // The timer is only created and configured here; it does not run until Start is called.
      this.refreshTimer.Interval = TimeSpan.FromMilliseconds(500);

      this.BuildContextMenu();
    }
    else
    {
      this.Trend.IsEnabled = false;
    }

    #endregion
  }

  private void BuildContextMenu()
  {
    // Clears the default ScottPlot menu items so that only the entries below are offered.
    this.Trend.Menu.Clear();
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_FitToNow, this.OnPlotControlAttached);
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_FitScaleToView, this.OnPlotControlDetached);
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_SaveScreenshot, this.ShowSaveImageDialog);
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_CopyScreenshot, this.RefreshAfterPlotLoad);
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_SetCursorHere, this.ConfigureWpfPlot);
    this.Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_RemoveCursor, this.OnCursorRemoveRequested);
    this.Trend.Menu.AddSeparator();
    this.Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter30s, this.UpdateEndForThirtySeconds);
    this.Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter30m, this.UpdateEndForThirtyMinutes);
    this.Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1h, this.UpdateEndForOneHour);
    this.Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1d, this.UpdateEndForOneDay);
    this.Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1w, this.UpdateEndForOneWeek);
  }

  /// <summary>
  /// lock(this) lets only one copy attempt run at a time on this instance.
  /// </summary>
  private void CopyScreenshotToClipboard(IPlotControl plot)
  {
    lock (this) {
      // A COMException, such as when the clipboard is held by another process, is retried up to
      // three times, 50 ms apart. Any other exception ends the loop without rethrowing, so a
      // failed copy is silent.
      for (var i = 0; i < 3; i++) {
        try {
          WpfPlotMenu.CopyImageToClipboard(plot);

          break;
        } catch (COMException) {
          Thread.Sleep(50);
        } catch {
          break;
        }
      }
    }
  }
  /// <summary>
  /// Deactivating clears the engine and removes every pen. The min/max pen is set up only when
  /// activating.
  /// </summary>
  public void Subscribe(IEngine e, bool activate)
  {
    this.engine = activate ? e : null;

    if(activate == false)
      this.RemoveAllPens();

    if (activate == false)
      return;

    this.InitMinMaxPen();
  }

  /// <summary>
  /// lockYAxis is stored inverted, so true gives IsYAxisUnlocked = false.
  /// </summary>
  public void LoadInfos(bool isMultiScale, bool showToolbar, bool showTimestampArea, bool showPenArea, bool lockYAxis, bool showTooltip, int legendPosition)
  {
    this.isMultiScale = isMultiScale;
    ShowToolbar = showToolbar;
    ShowTimestampArea = showTimestampArea;
    ShowPenArea = showPenArea;
    IsYAxisUnlocked = !lockYAxis;
    ShowTooltipInfo = showTooltip;
    this.ApplyLegendPosition(legendPosition);
  }

  public int NumberOfDecimals
  {
    get => this.numberOfDecimals;
    set
    {
      // Setting the same value again does nothing.
      if (value == numberOfDecimals) return;
      this.numberOfDecimals = value;
    }
  }
}
