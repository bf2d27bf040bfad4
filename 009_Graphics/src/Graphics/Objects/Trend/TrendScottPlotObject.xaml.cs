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
#if false // repeat of TrendScottPlotObject.10.2.xaml.cs, .12.2.xaml.cs and .17.xaml.cs (these raise their changes)
  public bool ShowToolbar { get; set; }
  public bool ShowTimestampArea { get; set; }
  public bool ShowPenArea { get; set; }
#endif
  public bool IsYAxisUnlocked { get; set; }
#if false // repeat of TrendScottPlotObject.16.2.xaml.cs (ShowTooltipInfo raises its change)
  public bool ShowTooltipInfo { get; set; }
#endif




  #region Constructors
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  /// <summary>
  /// Passes an empty list, so a chart made this way has no additional pens.
  /// </summary>
  public TrendScottPlotObject():this(new ()){}
#endif
  #endregion

  #region Private Fields

#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  WPFHelpers.Converters.ExponentialToDoubleConverter exponentialConverter = new ();
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  ObservableCollection<Pena> pens;
#endif
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  Dictionary<int, string> axisLabels = new ();
#endif
  int timerPeriod = 1000;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  Timer fakePointTimer;
  bool isPaused;
  public int SpcLineIndex;
  public Dictionary<Pena, List<Pena>> DicPenasSpc = new ();
  public double SpcThickness= 1;
  Kernel.Engine.IEngine engine;
#endif
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  bool isMultiScale;
#endif
  List<string> additionalPens;
  double lastCursorX = double.NaN;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  System.Windows.Point lastMousePosition = new(-1, -1);
  DateTime pendingStartDate;
  DateTime endTime;
  string preparedPensTag = "";
#endif
  int bucketsNumber = 2;
  bool isFirstRender = true;
  int cursorColorIndex = -1;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  Color SelectedColor = Colors.Black;
  DispatcherTimer refreshTimer;
#endif
  Color axisColor;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  AxisLine axisLine;
  VerticalLine cursorLine;
#endif
  Alignment alignment;
  bool cursorValueInLegend;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  bool isUpdating;
#endif
  bool tagValueInLegend;
  int lastPenCount;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  int numberOfDecimals;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  TextBox startDateTextBox;
  TextBox endDateTextBox;
#endif
  double limitBottom;
  double limitTop;
  bool interactionSuspended;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  bool isPanning;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  IAxis yAxis;
#endif
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  bool isCursorPlaced;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  Text cursorLabel;
  Marker cursorMarker;
#endif
  string lastCursorInfo;
  bool isLegendVisible;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  IComparer<PropertyInfo> propertyComparer;
#endif
  List<PropertyInfo> colorProperties;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  Dictionary<string, string> colorAliases;
  TimeSpan duration;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  DateTime cursorTimestamp;
#endif
  string exportPath;
  string screenshotPath;
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  string durationText;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  TextBox tbThickness;
  PropertyChangedEventHandler propertyChangedHandler;
#endif

  #endregion
  #region Public Fields

#if false // repeat of TrendScottPlotObject.25.xaml.cs
  public bool disposed;
#endif

  #endregion
  #region Private Fields

  bool isFitToNow = true;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  DateTime startDate = DateTime.Now;
#endif
#if false // the fields of TrendScottPlotObject.25.xaml.cs under this version's names (TrendScottPlotObject.Members.cs binds the names to them)
  DateTime currentEndDate = DateTime.Now;
#endif
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  Visibility cursorVisibility = Visibility.Collapsed;
#endif
  Visibility forbiddenIconVisibility;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  bool isPenAreaVisible;
#endif
  bool showPenArea = true;
  bool isTimestampAreaVisible;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  List<CheckBox> checkBoxes = new ();
  List<TextBox> textBoxes = new ();
#endif
  bool isToolbarEnabled = true;
  Visibility panelVisibility = Visibility.Collapsed;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  double lastMouseX;
#endif
  double lastMouseY;
#if false // repeat of TrendScottPlotObject.25.xaml.cs
  List<(double X, double Y, IAxis axis)> axisRanges = new ();
#endif

  #endregion

#if false // repeat of TrendScottPlotObject.25.xaml.cs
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
#endif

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
#if false // repeat of TrendScottPlotObject.25.xaml.cs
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
#endif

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

#if false // repeat of TrendScottPlotObject.25.xaml.cs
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
#endif
}
