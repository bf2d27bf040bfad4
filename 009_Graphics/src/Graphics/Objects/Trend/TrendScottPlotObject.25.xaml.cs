#region Using
using ConfigSuite;
using ConfigSuite.Internationalization;
using DynamicExpresso;
using Graphics.Objects.Trend;
using Kernel.Engine;
using ScottPlot;
using ScottPlot.Plottables;
using ScottPlot.WPF;
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xaml;
using WPFHelpers.Controls;
using WPFHelpers.Converters;
using Color = ScottPlot.Color;
#endregion
namespace Graphics.Objects.Trend
{
    public partial class TrendScottPlotObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        #region Fields and Properties

        ObservableCollection<Pena> pens = new ObservableCollection<Pena>();

        ExponentialToDoubleConverter exponentConverter = new ExponentialToDoubleConverter();

        Dictionary<int, string> LegendLabels = new Dictionary<int, string>();
        /// <summary>
        /// The step, in milliseconds, by which the view is scrolled; 1000 ms moves it one second.
        /// </summary>
        private int ScrollStepMs = 1000;

        Timer fakePointTimer;
        bool isPaused;

        bool IsScaleEnabled;
        IEngine engine;

        public Dictionary<Pena, List<Pena>> DicPenasSpc = new Dictionary<Pena, List<Pena>>();
        public double SpcThickness = 1.0;
        public int SpcLineIndex;

        List<string> additionalPenNames;
        DateTime ViewStart;
        DateTime ViewEnd;
        DispatcherTimer WheelTimer;

        Color lineColor;
        int decimalPlaces;
        TextBox startDateTextBox;
        TextBox endDateTextBox;
        double axisMin;
        double axisMax;

        Color cursorColor = ScottPlot.Colors.Black;
        /// <summary>
        /// NaN means no mouse position has been recorded yet.
        /// </summary>
        double lastMouseX = Double.NaN;
        /// <summary>
        /// (-1, -1) marks that no position has been recorded yet.
        /// </summary>
        System.Windows.Point LastMousePosition = new System.Windows.Point(-1, -1);
        string PreparedPensTag = "";
        /// <summary>
        /// Sampling interval index used by the filter menu entries; it starts at 2.
        /// </summary>
        int Interval = 2;
        ScottPlot.Plottables.AxisLine axisLine;
        /// <summary>
        /// -1 means no cursor colour has been selected.
        /// </summary>
        int selectedCursorColorIndex = -1;

        private bool showToolbar = true;
        private bool isDateTimeAxis = true;
        private DateTime startDate = DateTime.Now;
        private DateTime endDate = DateTime.Now;
        private Visibility cursorVisibility = Visibility.Collapsed;
        private ScottPlot.Plottables.VerticalLine cursorLine;
        private bool IsCursorVisible;
        private bool isDragActive;
        private IAxis yAxis;
        private bool isNearCursor = false;
        private Text cursorLabel;
        private Marker cursorMarker;
        string selectedPenTag;

        bool isUpdating;
        IComparer<PropertyInfo> propertyComparer;
        List<PropertyInfo> cursorColors;
        Dictionary<string, string> colorNamesByArgb;

        TimeSpan Duration2;
        DateTime cursorTimestamp;
        string lastFilePath;
        string cursorTimeText;
        string dateFormat;
        private PropertyChangedEventHandler propertyChangedHandler;
        public bool disposed;
        private Visibility toolbarVisibility;
        private bool isMenuLoaded;
        TextBox tbThickness;

        private bool showPensOnView = true;
        private List<CheckBox> checkBoxes = new List<CheckBox>();
        private List<TextBox> textBoxes = new List<TextBox>();
        private bool isPenAreaVisible = true;
        private Visibility yAxisLockIconVisibility = Visibility.Collapsed;
        /// <summary>
        /// Axis ranges saved as (start, end, axis) so each axis's view can be restored later.
        /// </summary>
        private List<(double startValue, double endValue, IAxis axis)> axisRanges = new List<(double startValue, double endValue, IAxis axis)>();
        private bool isLockHeld;

#if false // the elements of the view, which the code generated from TrendScottPlotObject.xaml declares
        internal ToolBarTray toolBar;
        internal ToolBar toolbarMain;
        internal Button btnPlay;
        internal System.Windows.Controls.Image imgPlay;
        internal Button btnPause;
        internal System.Windows.Controls.Image imgPause;
        internal Button btnAddPen;
        internal ToggleButton btnScale;
        internal System.Windows.Controls.Image imgScales;
        internal Button btnAutoScale;
        internal Button btnFitToNow;
        internal ToolBar toolbarMostraDatagrid;
        internal Button btMostraDataGrid;
        internal ToggleButton btTooltip;
        internal Button btLockYAxis;
        internal ToolBar toolarZoom;
        internal Button btZoomIn;
        internal Button btZoomOut;
        internal ToolBar toolbarHandleFile;
        internal Button btnExportToCsv;
        internal ToolBar toolbarCursorColor;
        internal ComboBox CBCursorColor;
        internal WpfPlot Trend;
        internal ScrollViewer timeStamps;
        internal System.Windows.Controls.Grid gTimestamps;
        internal TextBlock labelStartDate;
        internal Xceed.Wpf.Toolkit.DateTimePicker oStartDataTimePicker;
        internal TextBlock labelDuration;
        internal TextBox txtDuration;
        internal TextBlock labelEndDate;
        internal Xceed.Wpf.Toolkit.DateTimePicker oEndDataTimePicker;
        internal TextBlock labelCursor;
        internal TextBox txtCursorTimestamp;
        internal System.Windows.Controls.Grid gDataGrid;
        internal DataGridFix gridPens;
        internal DataGridTemplateColumn penColumn;
#endif

        public int NumberOfDecimals
        {
            get { return decimalPlaces; }
            set { decimalPlaces = value; }
        }

        #region Initialize Trend
        /// <summary>
        /// The parameterless constructor passes an empty list, so additionalPenNames is never null
        /// when this constructor is used.
        /// </summary>
        public TrendScottPlotObject() : this(new List<string>()) { }

        public TrendScottPlotObject(List<string> additionalPens)
        {
            InitializeComponent();

            this.additionalPenNames = additionalPens;

            Trend.Plot.Axes.DateTimeTicksBottom();

            // Date tick labels are reformatted on every render start, so the format follows the
            // visible range and zoom level.
            Trend.Plot.RenderManager.RenderStarting += FormatDateTicks;

            // Mouse handling, the wheel timer and the custom context menu are only wired in
            // runtime mode. Otherwise the plot is disabled, so WheelTimer stays null outside
            // runtime.
            if (RuntimeConfiguration.Program.IsRuntime)
            {
                Trend.MouseDown += OnPlotMouseDown;
                Trend.MouseUp += OnPlotMouseUp;
                Trend.MouseMove += OnPlotMouseMove;
                Trend.PreviewMouseWheel += OnChartMouseWheel;

                WheelTimer = new DispatcherTimer();
                WheelTimer.Tick += new EventHandler(OnRefreshTick);
                // The refresh tick runs 500 ms after the timer starts, which lets a burst of wheel
                // steps settle before one refresh.
                WheelTimer.Interval = TimeSpan.FromMilliseconds(500);

                BuildContextMenu();
            }
            else
            {
                Trend.IsEnabled = false;
            }
        }

        /// <summary>
        /// Replaces the plot's default menu entries with the trend actions, then adds the
        /// sampling-interval choices after a separator.
        /// </summary>
        private void BuildContextMenu()
        {
            // Create a new context menu of your own to replace the default one:
            Trend.Menu.Clear();
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_FitToNow, OnPlotChanged);
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_FitScaleToView, OnPlotRefreshed);
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_SaveScreenshot, OnSaveImageRequested);
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_CopyScreenshot, OnPlotInteraction);
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_SetCursorHere, OnPlotReady);
            Trend.Menu.Add(StringTable.TrendScottPlot_ContextMenu_RemoveCursor, OnRemoveCursorRequested);

            Trend.Menu.AddSeparator();

            Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter30s, ScheduleThirtySecondUpdate);
            Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter30m, ScheduleThirtyMinuteUpdate);
            Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1h, ScheduleHourlyUpdate);
            Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1d, ScheduleDailyUpdate);
            Trend.Menu.Add(StringTable.Trend_ContextMenu_Filter1w, ScheduleWeeklyUpdate);
        }
        #endregion

        /// <summary>
        /// Copies the plot image to the clipboard, retrying up to three times when a COMException
        /// is thrown, because another process can hold the clipboard open for a moment. Any other
        /// exception ends the attempt silently, and after three failures the method returns without
        /// copying.
        /// </summary>
        private void CopyImageToClipboardSafe(IPlotControl plotControl)
        {
            // The lock on this instance keeps two copy requests on this control from retrying
            // against each other at the same time.
            lock (this)
            {
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    try
                    {
                        WpfPlotMenu.CopyImageToClipboard(plotControl);
                        return;
                    }
                    catch (COMException)
                    {
                        // Waits 50 ms so the other clipboard holder can release it before the next
                        // attempt; in the worst case the caller blocks for about 150 ms.
                        Thread.Sleep(50);
                    }
                    catch
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Attaches the control to an engine or detaches it. With activate false, the engine
        /// reference is cleared and all pens are removed; with true, the engine is stored and
        /// min/max pen setup runs.
        /// </summary>
        public void Subscribe(Kernel.Engine.IEngine e, bool activate)
        {
            // Storing null on deactivate leaves no stale engine reference behind after
            // RemoveAllPens.
            this.engine = activate ? e : null;
            if (!activate)
            {
                this.RemoveAllPens();
                return;
            }
            this.InitMinMaxPen();
        }

        /// <summary>
        /// Applies the display options in one call: the multi-scale flag, then the visibility of
        /// the toolbar, the timestamp area and the pen area.
        /// </summary>
        public void LoadInfos(bool isMultiScale, bool showToolbar, bool showTimestampArea, bool showPenArea)
        {
            this.IsScaleEnabled    = isMultiScale;
            this.ShowToolbar       = showToolbar;
            this.ShowTimestampArea = showTimestampArea;
            this.ShowPenArea       = showPenArea;
        }
        #endregion
    }
}
