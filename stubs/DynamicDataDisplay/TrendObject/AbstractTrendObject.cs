// Stands in for DynamicDataDisplay (the vendor's fork): the trend control. It holds the pens (IPena) and
// lays out a toolbar, the plotter (one line graph a pen), the pen area (a grid of the pens' settings) and
// the timestamp area (the window's dates) in the rows their positions name. While playing, the time
// window follows the present; when the window moves otherwise (dates, zoom, dragging) it asks its
// history handlers for the window's values. The statistic (SPC) pens of a pen draw the minimum, maximum,
// average or average plus/minus sigma times the standard deviation of its visible values.
// The program derives its own trend object from this class.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources.OneDimensional;
using Microsoft.Research.DynamicDataDisplay.Internationalization;

namespace Microsoft.Research.DynamicDataDisplay.TrendObject
{
    /// <summary>
    /// Every change of the viewport runs OnViewportChanged, which recomputes Interval, the
    /// statistic pens' levels and the date text, and tells the registered listeners of the new
    /// InitialDate and EndDate. A move the one-second play timer did not make also restarts a 300
    /// ms history timer, so a burst of moves asks the history handlers only once, for the last
    /// window. The handlers are asked only while Subscribe has left the trend active.
    /// </summary>
    public abstract class AbstractTrendObject : UserControl, IDisposable
    {
        /// <summary>
        /// Asks for the pens' values between two dates.
        /// </summary>
        public delegate void GetHistoryHandler(DateTime start, DateTime end);

        private static readonly Color[] Palette = { Colors.Blue, Colors.Red, Colors.Green, Colors.DarkOrange, Colors.Purple, Colors.Brown, Colors.DarkCyan, Colors.Magenta };

        // The pen whose Min (or Max) cell the pen area is editing.
        private static IPena editedPen;
        private static bool editedIsMin;

        /// <summary>
        /// The window length the user's settings give; Reset returns to it.
        /// </summary>
        public TimeSpan g_userDefDuration;

        /// <summary>
        /// Set by the program once history arrived for the pens.
        /// </summary>
        public bool needUpdatePens;

        private readonly Grid layout = new Grid();
        private readonly Border toolbar = new Border();
        private readonly StackPanel toolbarButtons = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly DataGrid penArea;
        private readonly TextBlock timestampArea = new TextBlock { Margin = new System.Windows.Thickness(4, 2, 4, 2) };
        private readonly Dictionary<string, FrameworkElement> tools = new Dictionary<string, FrameworkElement>();
        private readonly Dictionary<string, DataGridColumn> columns = new Dictionary<string, DataGridColumn>();
        private readonly DispatcherTimer playTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        private readonly DispatcherTimer historyTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        private DispatcherTimer initialFitTimer;
        private GetHistoryHandler getHistory;
        private PropertyChangedEventHandler propertyChanged;
        private bool active;
        private bool playing;
        private bool ticking;
        private bool scalesShared;
        private double width = 600;
        private double multiplier = 1;
        private Button scaleButton;

        protected AbstractTrendObject()
        {
            Penas = new ObservableCollection<IPena>();
            DicPenasSpc = new Dictionary<IPena, List<IPena>>();
            Plotter = new ChartPlotter();
            Interval = 1000;

            toolbar.Child = toolbarButtons;
            AddTool("Play", StringTable.Trend_Menu_Play, Play);
            AddTool("Pause", StringTable.Trend_Menu_Pause, Pause);
            scaleButton = AddTool("SingleMultiScale", StringTable.Trend_Menu_MultipleScales, () => ShowMultipleScales = !ShowMultipleScales);
            AddTool("AdjustScale", StringTable.Trend_Menu_AutoScale, Plotter.FitToView);
            AddTool("PensDatagrid", StringTable.Trend_Show_DataGrid_Pens, () => ShowPenArea = !ShowPenArea);
            AddTool("ZoomPositive", StringTable.Trend_ZoomIn, () => Duration = TimeSpan.FromTicks(Duration.Ticks / 2));
            AddTool("ZoomNegative", StringTable.Trend_ZoomOut, () => Duration = TimeSpan.FromTicks(Duration.Ticks * 2));
            ComboBox cursorColors = new ComboBox { ItemsSource = new[] { "Black", "Red", "Blue", "Green", "Gray" }, SelectedIndex = 0, Margin = new System.Windows.Thickness(2) };
            cursorColors.SelectionChanged += (s, e) => CursorColor = (Brush)new BrushConverter().ConvertFromString((string)cursorColors.SelectedItem);
            tools["CursorColor"] = cursorColors;
            toolbarButtons.Children.Add(cursorColors);

            penArea = CreatePenArea();

            for (int i = 0; i < 4; i++)
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            layout.Children.Add(toolbar);
            layout.Children.Add(Plotter);
            layout.Children.Add(penArea);
            layout.Children.Add(timestampArea);
            ToolbarGridPosition = 0;
            TrendGridPosition = 1;
            PenAreaGridPosition = 2;
            TimestampAreaGridPosition = 3;
            Content = layout;

            Plotter.Viewport.Changed += OnViewportChanged;
            Plotter.MouseNavigation.WindowMoved += (s, e) => RequestHistory();
            playTimer.Tick += OnPlayTick;
            historyTimer.Tick += (s, e) =>
            {
                historyTimer.Stop();
                if (active)
                    getHistory?.Invoke(InitialDate, EndDate);
            };
            UpdateTimestampArea();
        }

        public ObservableCollection<IPena> Penas { get; }

        /// <summary>
        /// The statistic pens of each pen.
        /// </summary>
        public Dictionary<IPena, List<IPena>> DicPenasSpc { get; }

        public ChartPlotter Plotter { get; }

        public Viewport2D Viewport
        {
            get { return Plotter.Viewport; }
        }

        public DateTime EndDate
        {
            get { return Plotter.Viewport.EndDate; }
            set { Plotter.Viewport.EndDate = value; }
        }

        /// <summary>
        /// The window's start; setting it moves the window, its length stays.
        /// </summary>
        public DateTime InitialDate
        {
            get { return Plotter.Viewport.InitialDate; }
            set { Plotter.Viewport.EndDate = value + Duration; }
        }

        public TimeSpan Duration
        {
            get { return Plotter.Viewport.Duration; }
            set
            {
                Plotter.Viewport.Duration = value;
                CalculateInterval(width);
            }
        }

        /// <summary>
        /// The milliseconds between two values the trend can show apart (from the window's length, the
        /// plot's width and the multiplier).
        /// </summary>
        public long Interval { get; private set; }

        /// <summary>
        /// Values a pixel of the plot can show.
        /// </summary>
        public double Multiplier
        {
            get { return multiplier; }
            set { multiplier = value > 0 ? value : 1; }
        }

        public DateTime LastHistoryEndDate { get; set; }

        public bool WaitingTagChanges { get; set; }

        /// <summary>
        /// True while the program adds its first pens (no history is asked for each).
        /// </summary>
        public bool AddingInicialPens { get; set; }

        /// <summary>
        /// True once the first values have fitted the view.
        /// </summary>
        public bool HasInitScales { get; set; }

        /// <summary>
        /// False while the pens take in history or the user drags the window.
        /// </summary>
        public bool CanHandleMouseAction
        {
            get { return !Plotter.MouseNavigation.IsMouseCaptured && Penas.ToList().All(p => p.Source == null || p.Source.CanHandleMouseAction); }
        }

        /// <summary>
        /// True while the trend runs (subscribed).
        /// </summary>
        public bool CanUpdateHistory
        {
            get { return active; }
        }

        public bool IsHitTest
        {
            get { return IsHitTestVisible; }
            set { IsHitTestVisible = value; }
        }

        public int NumberOfDecimals { get; set; }

        public string TagInitialDate { get; set; }

        public string TagEndDate { get; set; }

        public double SpcThickness { get; set; } = 1;

        public int SpcLineInxexStyle { get; set; }

        public bool ShowMultipleScales
        {
            get { return Plotter.Viewport.ShowMultipleScales; }
            set
            {
                Plotter.Viewport.ShowMultipleScales = value;
                scaleButton.Content = value ? StringTable.Trend_Menu_SingleScale : StringTable.Trend_Menu_MultipleScales;
            }
        }

        public int ToolbarGridPosition
        {
            get { return Grid.GetRow(toolbar); }
            set { Grid.SetRow(toolbar, Row(value)); }
        }

        public int TrendGridPosition
        {
            get { return Grid.GetRow(Plotter); }
            set
            {
                Grid.SetRow(Plotter, Row(value));
                for (int i = 0; i < 4; i++)
                    layout.RowDefinitions[i].Height = i == Row(value) ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
            }
        }

        public int PenAreaGridPosition
        {
            get { return Grid.GetRow(penArea); }
            set { Grid.SetRow(penArea, Row(value)); }
        }

        public int TimestampAreaGridPosition
        {
            get { return Grid.GetRow(timestampArea); }
            set { Grid.SetRow(timestampArea, Row(value)); }
        }

        public bool ShowToolbar
        {
            get { return toolbar.Visibility == Visibility.Visible; }
            set { toolbar.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowPenArea
        {
            get { return penArea.Visibility == Visibility.Visible; }
            set { penArea.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool ShowTimestampArea
        {
            get { return timestampArea.Visibility == Visibility.Visible; }
            set { timestampArea.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Brush ToolbarBrush
        {
            get { return toolbar.Background; }
            set { toolbar.Background = value; }
        }

        public Brush CursorColor
        {
            get { return Plotter.MouseNavigation.CursorBrush; }
            set
            {
                Plotter.MouseNavigation.CursorBrush = value;
                Plotter.MouseNavigation.InvalidateVisual();
            }
        }

        /// <summary>
        /// True while the pen area edits the Min (isMin) or Max of the pen.
        /// </summary>
        public static bool IsMinMaxFocused(bool isMin, IPena pen)
        {
            return pen != null && editedPen == pen && editedIsMin == isMin;
        }

        public void CalculateInterval(double? plotWidth)
        {
            if (plotWidth.HasValue && plotWidth.Value > 0 && !double.IsNaN(plotWidth.Value))
                width = plotWidth.Value;
            Interval = Math.Max(1, (long)(Duration.TotalMilliseconds / (width * multiplier)));
        }

        public void AddPena(IPena pen, bool activate)
        {
            if (pen == null || Penas.Contains(pen))
                return;
            Penas.Add(pen);
            Plotter.AddGraph(new LineGraph(Plotter, pen));
            if (scalesShared)
                pen.updateAllScalesEvent += OnUpdateAllScales;
            if (activate && !AddingInicialPens)
                RequestHistory();
        }

        public void AddPen(IPena pen)
        {
            AddPena(pen, true);
        }

        /// <summary>
        /// Takes the pen and its statistic pens off the trend.
        /// </summary>
        public void RemovePen(IPena pen)
        {
            if (DicPenasSpc.TryGetValue(pen, out List<IPena> spcPens))
            {
                DicPenasSpc.Remove(pen);
                foreach (IPena spcPen in spcPens)
                    RemovePen(spcPen);
            }
            LineGraph graph = GraphOf(pen);
            if (graph != null)
            {
                graph.Detach();
                Plotter.RemoveGraph(graph);
            }
            pen.updateAllScalesEvent -= OnUpdateAllScales;
            Penas.Remove(pen);
        }

        public bool ContainsPen(IPena pen)
        {
            return Penas.Contains(pen);
        }

        public void HidePen(IPena pen, bool hide)
        {
            pen.IsHide = hide;
        }

        /// <summary>
        /// Gives the pen at the index (all pens when null) that has no colour one of the palette.
        /// </summary>
        public void UpdatePenColors(int? index)
        {
            for (int i = 0; i < Penas.Count; i++)
            {
                if (index.HasValue && index.Value != i)
                    continue;
                IPena pen = Penas[i];
                if (!pen.IsHide && pen.PenColor == null)
                    pen.PenColor = new SolidColorBrush(Palette[i % Palette.Length]);
            }
            Plotter.RequestRedraw();
        }

        /// <summary>
        /// Shows or takes away the pen's statistic pen of the type (Min, Max, Average,
        /// StandardDeviationPositive, StandardDeviationNegative).
        /// </summary>
        public void SetUnsetSpcPen(IPena pen, bool show, string type)
        {
            string tag = pen.Tag + "_" + type;
            DicPenasSpc.TryGetValue(pen, out List<IPena> spcPens);
            IPena existing = spcPens?.FirstOrDefault(p => p.Tag == tag);
            if (show && existing == null)
            {
                IPena spcPen = pen.CreateSpcPen(type, SpcThickness, SpcLineInxexStyle, Plotter, Duration, EndDate);
                if (spcPens == null)
                    DicPenasSpc[pen] = spcPens = new List<IPena>();
                spcPens.Add(spcPen);
                AddPena(spcPen, false);
                UpdateSpc();
            }
            else if (!show && existing != null)
            {
                spcPens.Remove(existing);
                RemovePen(existing);
            }
        }

        public void Min(IPena pen, double value)
        {
            pen.Min = value;
        }

        public void Max(IPena pen, double value)
        {
            pen.Max = value;
        }

        public void Description(IPena pen, string value)
        {
            pen.Description = value;
        }

        public void LineStyle(IPena pen, int index)
        {
            pen.IndexLineStyle = index;
        }

        public void Thickness(IPena pen, double value)
        {
            pen.Thickness = value;
        }

        /// <summary>
        /// Sets the colour given by name or #hex; false (and no change) when the text names no colour.
        /// </summary>
        public bool PenColor(IPena pen, string color)
        {
            SolidColorBrush brush;
            try
            {
                brush = new BrushConverter().ConvertFromString(color) as SolidColorBrush;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            if (brush == null)
                return false;
            pen.PenColor = brush;
            return true;
        }

        public void Interpolated(IPena pen, bool value)
        {
            pen.IsInterpol = value;
        }

        public void Marker(IPena pen, int index)
        {
            pen.IndexMarkerType = index;
        }

        public void ShowLegend(IPena pen, bool value)
        {
            pen.ShowInLegend = value;
        }

        /// <summary>
        /// Starts (activate) or stops the trend. Started, a window the settings placed (the viewport's
        /// AxisChanged) starts at initialDateTime and stays; otherwise it ends at the present and follows
        /// it. readPast asks for the window's history at once.
        /// </summary>
        public void Subscribe(bool activate, bool useAccess, DateTime initialDateTime, bool readPast, bool forceActualization, bool hideMessage)
        {
            active = activate;
            if (!activate)
            {
                playTimer.Stop();
                historyTimer.Stop();
                return;
            }
            if (Plotter.Viewport.AxisChanged)
            {
                InitializeDates(initialDateTime);
                Pause();
            }
            else
            {
                Play();
            }
            if (readPast)
                getHistory?.Invoke(InitialDate, EndDate);
            if (forceActualization)
                Plotter.Redraw();
        }

        /// <summary>
        /// Which tools of the toolbar and which columns of the pen area show.
        /// </summary>
        public void CustomizeTrend(bool showPenArea, bool showPlay, bool showPause, bool showAddPen, bool showSingleMultiScale, bool showAdjustScale,
            bool showPensDatagrid, bool showZoomPositive, bool showZoomNegative, bool showCursorColor, bool showTag, bool showDescription,
            bool showSample, bool showLineStyle, bool showThickness, bool showPenColor, bool showInterpolated, bool showMin, bool showCursorValue,
            bool showMax, bool showReset, bool showMarker, bool showShowLegend, bool showHide, bool showSPC, bool showRemove, bool showTagValue)
        {
            ShowPenArea = showPenArea;
            Show(tools["Play"], showPlay);
            Show(tools["Pause"], showPause);
            Show(tools["SingleMultiScale"], showSingleMultiScale);
            Show(tools["AdjustScale"], showAdjustScale);
            Show(tools["PensDatagrid"], showPensDatagrid);
            Show(tools["ZoomPositive"], showZoomPositive);
            Show(tools["ZoomNegative"], showZoomNegative);
            Show(tools["CursorColor"], showCursorColor);
            bool[] shown = { showTag, showDescription, showSample, showLineStyle, showThickness, showPenColor, showInterpolated, showMin,
                showCursorValue, showMax, showReset, showMarker, showShowLegend, showHide, showSPC, showRemove, showTagValue };
            string[] names = { "Tag", "Description", "Sample", "LineStyle", "Thickness", "PenColor", "Interpolated", "Min",
                "CursorValue", "Max", "Reset", "Marker", "ShowLegend", "Hide", "SPC", "Remove", "TagValue" };
            for (int i = 0; i < names.Length; i++)
                columns[names[i]].Visibility = shown[i] ? Visibility.Visible : Visibility.Collapsed;
        }

        public void Play()
        {
            Plotter.Viewport.IsPaused = false;
            playing = true;
            EndDate = DateTime.Now;
            playTimer.Start();
        }

        public void Pause()
        {
            Plotter.Viewport.IsPaused = true;
            playing = false;
            playTimer.Stop();
        }

        /// <summary>
        /// Back to the user's window length, every scale following its values, and playing.
        /// </summary>
        public void Reset()
        {
            TimeSpan duration = g_userDefDuration > TimeSpan.Zero ? g_userDefDuration : Plotter.Viewport.InitialDuration;
            if (duration > TimeSpan.Zero)
                Duration = duration;
            foreach (IPena pen in Penas.ToList())
                pen.ResetMinMaxScale();
            Play();
            RequestHistory();
        }

        /// <summary>
        /// Takes every pen off the trend.
        /// </summary>
        public void ResetPens()
        {
            foreach (IPena pen in Penas.ToList())
                RemovePen(pen);
            DicPenasSpc.Clear();
        }

        /// <summary>
        /// The window starts at the date (its length stays).
        /// </summary>
        public void InitializeDates(DateTime start)
        {
            InitialDate = start;
        }

        public void RegisterGetHistoryEvent(GetHistoryHandler handler)
        {
            getHistory += handler;
        }

        public void UnregisterGetHistoryEvent(GetHistoryHandler handler)
        {
            getHistory -= handler;
        }

        /// <summary>
        /// With register, a pen's new range applies to every pen while they share one scale.
        /// </summary>
        public void RegisterUpdateAllScalesEvent(bool register)
        {
            scalesShared = register;
            foreach (IPena pen in Penas.ToList())
            {
                pen.updateAllScalesEvent -= OnUpdateAllScales;
                if (register)
                    pen.updateAllScalesEvent += OnUpdateAllScales;
            }
        }

        /// <summary>
        /// Told when the window's dates (InitialDate, EndDate) change.
        /// </summary>
        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            propertyChanged += handler;
        }

        /// <summary>
        /// A moment after the start, the window is brought to the present (unless placed by the
        /// settings or paused) and the scales drawn for the values that arrived.
        /// </summary>
        public void InitInitialFitTimer()
        {
            DisposeInitialFitTimer();
            initialFitTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(2) };
            initialFitTimer.Tick += (s, e) =>
            {
                DisposeInitialFitTimer();
                if (HasInitScales)
                    return;
                HasInitScales = true;
                if (!Plotter.Viewport.AxisChanged && playing)
                    Plotter.FitTimeToView();
                Plotter.Viewport.UpdateMultipleScales();
            };
            initialFitTimer.Start();
        }

        public void DisposeInitialFitTimer()
        {
            initialFitTimer?.Stop();
            initialFitTimer = null;
        }

        public void Dispose()
        {
            active = false;
            playTimer.Stop();
            historyTimer.Stop();
            DisposeInitialFitTimer();
            foreach (LineGraph graph in Plotter.Graphs.ToList())
                graph.Detach();
            getHistory = null;
            propertyChanged = null;
        }

        /// <summary>
        /// Stops the pen's graph drawing its source (while the source is replaced) and returns it.
        /// </summary>
        public LineGraph RemoveSourceFromLineGraph(IPena pen)
        {
            LineGraph graph = GraphOf(pen);
            if (graph != null)
                graph.DataSource = null;
            return graph;
        }

        /// <summary>
        /// The graph draws the pen's (new) source.
        /// </summary>
        public void AddSourceToLineGraph(LineGraph graph, IPena pen)
        {
            if (graph != null)
                graph.DataSource = pen.Source;
        }

        private LineGraph GraphOf(IPena pen)
        {
            return Plotter.Graphs.FirstOrDefault(g => g.Pen == pen);
        }

        private static int Row(int position)
        {
            return Math.Max(0, Math.Min(3, position));
        }

        private static void Show(FrameworkElement element, bool show)
        {
            element.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private Button AddTool(string name, string text, Action action)
        {
            Button button = new Button { Content = text, ToolTip = text, Margin = new System.Windows.Thickness(2), Padding = new System.Windows.Thickness(4, 1, 4, 1) };
            button.Click += (s, e) => action();
            tools[name] = button;
            toolbarButtons.Children.Add(button);
            return button;
        }

        private void RequestHistory()
        {
            historyTimer.Stop();
            historyTimer.Start();
        }

        private void OnPlayTick(object sender, EventArgs e)
        {
            if (Plotter.Viewport.IsPaused || Plotter.Viewport.IsChangingScale || Plotter.MouseNavigation.IsMouseCaptured)
                return;
            playing = true;
            ticking = true;
            try
            {
                Plotter.Viewport.EndDate = DateTime.Now;
            }
            finally
            {
                ticking = false;
            }
            Plotter.MouseNavigation.UpdateCursorValues();
        }

        private void OnViewportChanged(object sender, EventArgs e)
        {
            // A move the play timer did not make (dates, zoom, drag) wants the history of the new window.
            if (!ticking)
                RequestHistory();
            CalculateInterval(width);
            UpdateSpc();
            UpdateTimestampArea();
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InitialDate)));
            propertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(EndDate)));
        }

        private void OnUpdateAllScales(IPena penChanged, double minScale, double maxScale)
        {
            if (ShowMultipleScales)
                return;
            foreach (IPena pen in Penas.ToList())
                if (pen != penChanged && !pen.IsSpc)
                    pen.Scale?.SetMinAndMaxScale(minScale, maxScale);
        }

        private void UpdateTimestampArea()
        {
            timestampArea.Text = InitialDate.ToString("G") + "  -  " + EndDate.ToString("G");
        }

        /// <summary>
        /// The statistics of each pen that has statistic pens, over its values in the window, on the
        /// pen and as the level of each statistic pen.
        /// </summary>
        private void UpdateSpc()
        {
            foreach (KeyValuePair<IPena, List<IPena>> entry in DicPenasSpc.ToList())
            {
                IPena owner = entry.Key;
                LineGraph graph = GraphOf(owner);
                if (graph == null)
                    continue;
                double left = Plotter.Viewport.Left, right = Plotter.Viewport.Right;
                double[] values = graph.VisiblePoints().Where(p => p.X >= left && p.X <= right).Select(p => p.Y).ToArray();
                if (values.Length == 0)
                    continue;
                double average = values.Average();
                double deviation = Math.Sqrt(values.Sum(v => (v - average) * (v - average)) / values.Length);
                int sigma = owner.Spc_StandardDeviationSigmaIndex + 1;
                owner.SpcMinValue = values.Min();
                owner.SpcMaxValue = values.Max();
                owner.SpcAvgValue = average;
                owner.SpcDevValue = deviation;
                owner.SpcDevPosValue = average + sigma * deviation;
                owner.SpcDevNegValue = average - sigma * deviation;
                owner.SpcCount = values.Length;
                foreach (IPena spcPen in entry.Value.ToList())
                {
                    double? level = spcPen.Tag == owner.Tag + "_Min" ? owner.SpcMinValue
                        : spcPen.Tag == owner.Tag + "_Max" ? owner.SpcMaxValue
                        : spcPen.Tag == owner.Tag + "_Average" ? owner.SpcAvgValue
                        : spcPen.Tag == owner.Tag + "_StandardDeviationPositive" ? owner.SpcDevPosValue
                        : spcPen.Tag == owner.Tag + "_StandardDeviationNegative" ? owner.SpcDevNegValue
                        : (double?)null;
                    if (level == null || spcPen.Source == null)
                        continue;
                    spcPen.Source.Collection.Clear();
                    spcPen.Source.Collection.Add(new DatePoint { Timestamp = InitialDate, Value = level.Value });
                    spcPen.Source.Collection.Add(new DatePoint { Timestamp = EndDate, Value = level.Value });
                }
            }
        }

        private DataGrid CreatePenArea()
        {
            DataGrid grid = new DataGrid
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                MaxHeight = 150,
            };
            ListCollectionView view = new ListCollectionView(Penas) { Filter = p => !((IPena)p).IsSpc };
            grid.ItemsSource = view;

            AddColumn(grid, "Tag", new DataGridTextColumn { Header = "Tag", Binding = new Binding("Tag"), IsReadOnly = true });
            AddColumn(grid, "Description", new DataGridTextColumn { Header = "Description", Binding = new Binding("Description") });
            FrameworkElementFactory sample = new FrameworkElementFactory(typeof(Rectangle));
            sample.SetValue(Shape.HeightProperty, 3.0);
            sample.SetValue(Shape.WidthProperty, 30.0);
            sample.SetBinding(Shape.FillProperty, new Binding("PenColor"));
            AddColumn(grid, "Sample", new DataGridTemplateColumn { Header = "Sample", CellTemplate = new DataTemplate { VisualTree = sample } });
            AddColumn(grid, "LineStyle", ComboColumn("Line style", "LineStyleSource", "IndexLineStyle"));
            AddColumn(grid, "Thickness", new DataGridTextColumn { Header = "Thickness", Binding = new Binding("Thickness") });
            AddColumn(grid, "PenColor", ComboColumn("Color", "PenColors", "PenColorValue"));
            AddColumn(grid, "Interpolated", new DataGridCheckBoxColumn { Header = "Interpolated", Binding = new Binding("IsInterpol") });
            AddColumn(grid, "Min", new DataGridTextColumn { Header = "Min", Binding = new Binding("Min") { TargetNullValue = string.Empty } });
            AddColumn(grid, "CursorValue", new DataGridTextColumn { Header = "Cursor value", Binding = new Binding("CursorValue") { Mode = BindingMode.OneWay }, IsReadOnly = true });
            AddColumn(grid, "Max", new DataGridTextColumn { Header = "Max", Binding = new Binding("Max") { TargetNullValue = string.Empty } });
            AddColumn(grid, "Reset", ButtonColumn("Reset", pen => pen.ResetMinMaxScale()));
            AddColumn(grid, "Marker", ComboColumn("Marker", "MarkerSource", "IndexMarkerType"));
            AddColumn(grid, "ShowLegend", new DataGridCheckBoxColumn { Header = "Legend", Binding = new Binding("ShowInLegend") });
            AddColumn(grid, "Hide", new DataGridCheckBoxColumn { Header = "Hide", Binding = new Binding("IsHide") });
            AddColumn(grid, "SPC", SpcColumn());
            AddColumn(grid, "Remove", ButtonColumn("Remove", RemovePen));
            AddColumn(grid, "TagValue", new DataGridTextColumn { Header = "Value", Binding = new Binding("TagValue") { Mode = BindingMode.OneWay }, IsReadOnly = true });

            grid.PreparingCellForEdit += (s, e) =>
            {
                if (e.Column == columns["Min"] || e.Column == columns["Max"])
                {
                    editedPen = e.Row.Item as IPena;
                    editedIsMin = e.Column == columns["Min"];
                }
            };
            // Cleared once the edit has been written to the pen.
            grid.CellEditEnding += (s, e) => Dispatcher.BeginInvoke(new Action(() => editedPen = null));
            return grid;
        }

        private void AddColumn(DataGrid grid, string name, DataGridColumn column)
        {
            columns[name] = column;
            grid.Columns.Add(column);
        }

        private static DataGridTemplateColumn ComboColumn(string header, string itemsPath, string indexPath)
        {
            FrameworkElementFactory combo = new FrameworkElementFactory(typeof(ComboBox));
            combo.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(itemsPath) { Mode = BindingMode.OneWay });
            combo.SetBinding(Selector.SelectedIndexProperty, new Binding(indexPath) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return new DataGridTemplateColumn { Header = header, CellTemplate = new DataTemplate { VisualTree = combo } };
        }

        private static DataGridTemplateColumn ButtonColumn(string header, Action<IPena> action)
        {
            FrameworkElementFactory button = new FrameworkElementFactory(typeof(Button));
            button.SetValue(ContentControl.ContentProperty, header);
            button.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (((FrameworkElement)s).DataContext is IPena pen)
                    action(pen);
            }));
            return new DataGridTemplateColumn { Header = header, CellTemplate = new DataTemplate { VisualTree = button } };
        }

        /// <summary>
        /// Check boxes for the pen's statistic pens: minimum, maximum, average, standard deviation.
        /// </summary>
        private DataGridTemplateColumn SpcColumn()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            string[][] choices =
            {
                new[] { "SPC_Min", "Min" }, new[] { "SPC_Max", "Max" }, new[] { "SPC_Average", "Average" },
                new[] { "SPC_StandardDeviation", "StandardDeviationPositive", "StandardDeviationNegative" },
            };
            foreach (string[] choice in choices)
            {
                FrameworkElementFactory box = new FrameworkElementFactory(typeof(CheckBox));
                box.SetBinding(ToggleButton.IsCheckedProperty, new Binding(choice[0]));
                box.SetValue(FrameworkElement.ToolTipProperty, choice[1]);
                box.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((s, e) =>
                {
                    if (((FrameworkElement)s).DataContext is IPena pen)
                        foreach (string type in choice.Skip(1))
                            SetUnsetSpcPen(pen, ((CheckBox)s).IsChecked == true, type);
                }));
                panel.AppendChild(box);
            }
            return new DataGridTemplateColumn { Header = "SPC", CellTemplate = new DataTemplate { VisualTree = panel } };
        }
    }
}
