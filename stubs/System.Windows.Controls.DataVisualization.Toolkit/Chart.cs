// Stand-in for the WPF Toolkit's System.Windows.Controls.DataVisualization.Charting.Chart: a title, a
// plot area and a legend. It lays its series out on their axes (the Axes given, else linear axes it makes,
// or a category axis for text keys and for columns and bars), and draws lines, areas, points, columns, bars
// and pie slices from the series' data, again whenever the data, a series, an axis or the size changes.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.DataVisualization;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace System.Windows.Controls.DataVisualization.Charting
{
    /// <summary>
    /// The toolkit's Chart takes its look from a ControlTemplate in its theme, with template parts
    /// for the chart area and the legend. This stub instead builds a fixed DockPanel tree in code
    /// and reports that tree as its only visual child, so a Template set on it changes nothing.
    /// </summary>
    public class Chart : Control
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Chart), new PropertyMetadata(null, (d, e) => ((Chart)d).UpdateTitle()));

        public static readonly DependencyProperty TitleStyleProperty = DependencyProperty.Register(
            "TitleStyle", typeof(Style), typeof(Chart), new PropertyMetadata(null, (d, e) => ((Chart)d).titleHost.Style = (Style)e.NewValue));

        public static readonly DependencyProperty LegendStyleProperty = DependencyProperty.Register(
            "LegendStyle", typeof(Style), typeof(Chart), new PropertyMetadata(null, (d, e) => ((Chart)d).legend.Style = (Style)e.NewValue));

        public static readonly DependencyProperty PlotAreaStyleProperty = DependencyProperty.Register(
            "PlotAreaStyle", typeof(Style), typeof(Chart), new PropertyMetadata(null, (d, e) => ((Chart)d).plotArea.Style = (Style)e.NewValue));

        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(
            "Palette", typeof(Collection<ResourceDictionary>), typeof(Chart), new PropertyMetadata(null, (d, e) => ((Chart)d).Refresh()));

        /// <summary>
        /// The toolkit's default Chart style supplies a Palette of styled ResourceDictionaries.
        /// Here Palette stays null unless it is set, and these ten brushes are cycled by series or
        /// slice index instead.
        /// </summary>
        private static readonly Brush[] DefaultColors =
        {
            Brushes.SteelBlue, Brushes.OrangeRed, Brushes.ForestGreen, Brushes.Goldenrod, Brushes.MediumPurple,
            Brushes.Teal, Brushes.Crimson, Brushes.SaddleBrown, Brushes.DeepPink, Brushes.Olive
        };

        private readonly DockPanel root = new DockPanel();
        private readonly ContentControl titleHost = new ContentControl { HorizontalAlignment = HorizontalAlignment.Center, FontSize = 16 };
        private readonly Legend legend = new Legend();
        private readonly Grid plotArea = new Grid { Background = Brushes.Transparent };
        private readonly Canvas canvas = new Canvas { ClipToBounds = true };
        private readonly ObservableCollection<ISeries> series = new ObservableCollection<ISeries>();
        private readonly ObservableCollection<IAxis> axes = new ObservableCollection<IAxis>();
        private readonly ObservableCollection<IAxis> actualAxes = new ObservableCollection<IAxis>();
        private readonly Dictionary<string, Axis> madeAxes = new Dictionary<string, Axis>();
        private readonly Dictionary<Series, object> shownTitles = new Dictionary<Series, object>();
        private bool refreshPending;

        public Chart()
        {
            ActualAxes = new ReadOnlyObservableCollection<IAxis>(actualAxes);
            DockPanel.SetDock(titleHost, Dock.Top);
            DockPanel.SetDock(legend, Dock.Right);
            legend.ItemsSource = LegendItems;
            plotArea.Children.Add(canvas);
            root.Children.Add(titleHost);
            root.Children.Add(legend);
            root.Children.Add(plotArea);
            AddVisualChild(root);
            AddLogicalChild(root);
            UpdateTitle();

            series.CollectionChanged += OnSeriesChanged;
            axes.CollectionChanged += OnAxesChanged;
            plotArea.SizeChanged += (s, e) => Refresh();
        }

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public Style TitleStyle
        {
            get { return (Style)GetValue(TitleStyleProperty); }
            set { SetValue(TitleStyleProperty, value); }
        }

        /// <summary>Style of the Legend.</summary>
        public Style LegendStyle
        {
            get { return (Style)GetValue(LegendStyleProperty); }
            set { SetValue(LegendStyleProperty, value); }
        }

        /// <summary>Style of the plot area, a Grid.</summary>
        public Style PlotAreaStyle
        {
            get { return (Style)GetValue(PlotAreaStyleProperty); }
            set { SetValue(PlotAreaStyleProperty, value); }
        }

        /// <summary>Colours of the series, one ResourceDictionary a series (its "DataPointStyle").</summary>
        public Collection<ResourceDictionary> Palette
        {
            get { return (Collection<ResourceDictionary>)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        public Collection<ISeries> Series => series;

        /// <summary>The axes set by the program; the chart adds its own to ActualAxes where these don't serve.</summary>
        public Collection<IAxis> Axes => axes;

        /// <summary>Every axis the series are drawn on.</summary>
        public ReadOnlyObservableCollection<IAxis> ActualAxes { get; }

        /// <summary>The legend entries of all series, in series order.</summary>
        public ObservableCollection<object> LegendItems { get; } = new ObservableCollection<object>();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => root;

        protected override Size MeasureOverride(Size constraint)
        {
            root.Measure(constraint);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        /// <summary>Draws the chart again once the current work of the dispatcher is done.</summary>
        internal void Refresh()
        {
            if (refreshPending)
                return;
            refreshPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(Draw));
        }

        private void UpdateTitle()
        {
            titleHost.Content = Title;
            titleHost.Visibility = Title == null ? Visibility.Collapsed : Visibility.Visible;
        }

        private void OnSeriesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Series s in e.OldItems.OfType<Series>())
                {
                    s.Owner = null;
                    shownTitles.Remove(s);
                }
            if (e.Action == NotifyCollectionChangedAction.Reset)
                shownTitles.Clear();
            foreach (Series s in series.OfType<Series>())
                s.Owner = this;
            Refresh();
        }

        private void OnAxesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (Axis a in e.OldItems.OfType<Axis>())
                    a.Owner = null;
            foreach (Axis a in axes.OfType<Axis>())
                a.Owner = this;
            Refresh();
        }

        internal static bool IsNumber(object value)
        {
            switch (value)
            {
                case byte _: case sbyte _: case short _: case ushort _: case int _: case uint _:
                case long _: case ulong _: case float _: case double _: case decimal _:
                    return true;
                case string text:
                    return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _);
                default:
                    return false;
            }
        }

        internal static double ToDouble(object value)
        {
            if (value is DateTime time)
                return time.ToOADate();
            if (value is string text)
                return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double parsed) ? parsed : double.NaN;
            return value == null ? double.NaN : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The Background a style sets, if any.</summary>
        private static Brush StyleBackground(Style style)
        {
            for (Style s = style; s != null; s = s.BasedOn)
                foreach (Setter setter in s.Setters.OfType<Setter>())
                    if (setter.Property == Control.BackgroundProperty && setter.Value is Brush brush)
                        return brush;
            return null;
        }

        private static bool StyleSets(Style style, DependencyProperty property)
        {
            for (Style s = style; s != null; s = s.BasedOn)
                if (s.Setters.OfType<Setter>().Any(setter => setter.Property == property))
                    return true;
            return false;
        }

        private static Brush PaletteBrush(Collection<ResourceDictionary> palette, int index)
        {
            if (palette != null && palette.Count > 0)
            {
                ResourceDictionary entry = palette[index % palette.Count];
                if (entry.Contains("DataPointStyle") && StyleBackground(entry["DataPointStyle"] as Style) is Brush brush)
                    return brush;
            }
            return DefaultColors[index % DefaultColors.Length];
        }

        private Axis FindOrMakeAxis(AxisOrientation orientation, bool numeric, string role)
        {
            if (numeric)
            {
                NumericAxis given = axes.OfType<NumericAxis>().FirstOrDefault(a => a.Orientation == orientation);
                if (given != null)
                    return given;
            }
            string key = (numeric ? "num" : "cat") + orientation + role;
            if (!madeAxes.TryGetValue(key, out Axis made))
            {
                made = numeric ? new LinearAxis { Orientation = orientation } : new CategoryAxis { Orientation = orientation };
                if (numeric)
                    ((DisplayAxis)made).ShowGridLines = orientation == AxisOrientation.Y;
                madeAxes[key] = made;
            }
            made.Owner = this;
            return made;
        }

        private void Draw()
        {
            refreshPending = false;
            canvas.Children.Clear();
            double width = plotArea.ActualWidth;
            double height = plotArea.ActualHeight;

            List<DataPointSeries> all = series.OfType<DataPointSeries>().ToList();
            var data = all.ToDictionary(s => s, s => s.ReadPoints());
            var colors = new Dictionary<DataPointSeries, Brush>();
            for (int i = 0; i < all.Count; i++)
                colors[all[i]] = StyleBackground(all[i].DataPointStyle) ?? PaletteBrush(Palette, i);

            // Axes of each series.
            List<IAxis> used = new List<IAxis>(axes);
            var withAxes = all.OfType<DataPointSingleSeriesWithAxes>().ToList();
            foreach (DataPointSingleSeriesWithAxes s in withAxes)
            {
                bool bar = s is BarSeries;
                bool columns = bar || s is ColumnSeries;
                bool numericKeys = !columns && data[s].Count > 0 && data[s].All(p => IsNumber(p.Independent) || p.Independent is DateTime);
                s.ActualDependentRangeAxis = FindOrMakeAxis(bar ? AxisOrientation.X : AxisOrientation.Y, true, "value");
                s.ActualIndependentAxis = FindOrMakeAxis(bar ? AxisOrientation.Y : AxisOrientation.X, numericKeys, "key");
                foreach (IAxis a in new[] { s.ActualDependentRangeAxis, s.ActualIndependentAxis })
                    if (!used.Contains(a))
                        used.Add(a);
            }
            if (!actualAxes.SequenceEqual(used))
            {
                actualAxes.Clear();
                foreach (IAxis a in used)
                    actualAxes.Add(a);
            }

            // Ranges and categories.
            foreach (NumericAxis axis in used.OfType<NumericAxis>())
            {
                List<double> values = new List<double>();
                bool includeZero = false;
                foreach (DataPointSingleSeriesWithAxes s in withAxes)
                {
                    if (s.ActualDependentRangeAxis == axis)
                    {
                        values.AddRange(data[s].Select(p => ToDouble(p.Dependent)));
                        includeZero |= s is ColumnSeries || s is BarSeries || s is AreaSeries;
                    }
                    if (s.ActualIndependentAxis == axis)
                        values.AddRange(data[s].Select(p => ToDouble(p.Independent)));
                }
                values.RemoveAll(double.IsNaN);
                axis.SetDataRange(values.Count > 0 ? values.Min() : double.NaN, values.Count > 0 ? values.Max() : double.NaN, includeZero);
            }
            foreach (CategoryAxis axis in used.OfType<CategoryAxis>())
            {
                axis.Categories.Clear();
                foreach (DataPointSingleSeriesWithAxes s in withAxes.Where(s => s.ActualIndependentAxis == axis))
                    foreach (var p in data[s])
                        if (!axis.Categories.Any(c => Equals(c, p.Independent)))
                            axis.Categories.Add(p.Independent);
            }

            UpdateLegend(all, data, colors);
            if (width <= 0 || height <= 0)
                return;

            List<PieSeries> pies = all.OfType<PieSeries>().ToList();
            if (withAxes.Count == 0)
            {
                for (int i = 0; i < pies.Count; i++)
                    DrawPie(pies[i], data[pies[i]], new Rect(width * i / pies.Count, 0, width / pies.Count, height));
                return;
            }

            // Labels, then the plot rectangle they leave.
            Axis xAxis = used.OfType<Axis>().FirstOrDefault(a => a.Orientation == AxisOrientation.X && IsDrawn(a, withAxes));
            Axis yAxis = used.OfType<Axis>().FirstOrDefault(a => a.Orientation == AxisOrientation.Y && IsDrawn(a, withAxes));
            List<AxisLabel> xLabels = MakeLabels(xAxis);
            List<AxisLabel> yLabels = MakeLabels(yAxis);
            double left = (yLabels.Count > 0 ? yLabels.Max(l => l.DesiredSize.Width) : 0) + 8;
            double bottom = (xLabels.Count > 0 ? xLabels.Max(l => l.DesiredSize.Height) : 0) + 6;
            Rect plot = new Rect(left, 6, Math.Max(1, width - left - 10), Math.Max(1, height - bottom - 6));

            DrawAxis(xAxis, xLabels, plot);
            DrawAxis(yAxis, yLabels, plot);

            var columnSeries = withAxes.Where(s => s is ColumnSeries || s is BarSeries).ToList();
            foreach (DataPointSingleSeriesWithAxes s in withAxes)
                DrawSeries(s, data[s], colors[s], plot, columnSeries);
        }

        private static bool IsDrawn(Axis axis, List<DataPointSingleSeriesWithAxes> withAxes)
        {
            return withAxes.Any(s => s.ActualDependentRangeAxis == axis || s.ActualIndependentAxis == axis);
        }

        private List<AxisLabel> MakeLabels(Axis axis)
        {
            List<AxisLabel> labels = new List<AxisLabel>();
            if (axis == null)
                return labels;
            Style style = (axis as DisplayAxis)?.AxisLabelStyle;
            foreach (object value in axis.TickValues())
            {
                AxisLabel label = new AxisLabel { DataContext = value, Foreground = axis.Foreground };
                if (style != null)
                    label.Style = style;
                label.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                labels.Add(label);
            }
            return labels;
        }

        private void DrawAxis(Axis axis, List<AxisLabel> labels, Rect plot)
        {
            if (axis == null)
                return;
            bool horizontal = axis.Orientation == AxisOrientation.X;
            IList<object> ticks = axis.TickValues();
            DisplayAxis display = axis as DisplayAxis;
            for (int i = 0; i < ticks.Count; i++)
            {
                double r = axis.Ratio(ticks[i]);
                if (r < -1e-9 || r > 1 + 1e-9)
                    continue;
                double pos = horizontal ? plot.Left + r * plot.Width : plot.Bottom - r * plot.Height;
                if (display != null && display.ShowGridLines)
                {
                    Line grid = horizontal
                        ? new Line { X1 = pos, X2 = pos, Y1 = plot.Top, Y2 = plot.Bottom }
                        : new Line { X1 = plot.Left, X2 = plot.Right, Y1 = pos, Y2 = pos };
                    if (display.GridLineStyle != null)
                        grid.Style = display.GridLineStyle;
                    if (!StyleSets(display.GridLineStyle, Shape.StrokeProperty))
                        grid.Stroke = Brushes.LightGray;
                    canvas.Children.Add(grid);
                }
                AxisLabel label = labels[i];
                Size size = label.DesiredSize;
                Canvas.SetLeft(label, horizontal ? pos - size.Width / 2 : plot.Left - size.Width - 4);
                Canvas.SetTop(label, horizontal ? plot.Bottom + 3 : pos - size.Height / 2);
                canvas.Children.Add(label);
            }
            Line line = horizontal
                ? new Line { X1 = plot.Left, X2 = plot.Right, Y1 = plot.Bottom, Y2 = plot.Bottom }
                : new Line { X1 = plot.Left, X2 = plot.Left, Y1 = plot.Top, Y2 = plot.Bottom };
            line.Stroke = axis.Foreground;
            canvas.Children.Add(line);
        }

        private static Point Place(DataPointSingleSeriesWithAxes s, object independent, object dependent, Rect plot)
        {
            Axis valueAxis = (Axis)s.ActualDependentRangeAxis;
            Axis keyAxis = (Axis)s.ActualIndependentAxis;
            if (s is BarSeries)
                return new Point(plot.Left + valueAxis.Ratio(dependent) * plot.Width, plot.Bottom - keyAxis.Ratio(independent) * plot.Height);
            return new Point(plot.Left + keyAxis.Ratio(independent) * plot.Width, plot.Bottom - valueAxis.Ratio(dependent) * plot.Height);
        }

        private DataPoint MakePoint(DataPointSeries s, object item, Brush color, bool column)
        {
            DataPoint point = new DataPoint { DataContext = item, IsColumn = column };
            if (s.DataPointStyle != null)
                point.Style = s.DataPointStyle;
            if (!StyleSets(s.DataPointStyle, Control.BackgroundProperty))
                point.Background = color;
            return point;
        }

        private void DrawSeries(DataPointSingleSeriesWithAxes s, List<(object Independent, object Dependent, object Item)> points,
            Brush color, Rect plot, List<DataPointSingleSeriesWithAxes> columnSeries)
        {
            if (s is ColumnSeries || s is BarSeries)
            {
                bool bar = s is BarSeries;
                CategoryAxis keys = s.ActualIndependentAxis as CategoryAxis;
                var group = columnSeries.Where(c => c.ActualIndependentAxis == s.ActualIndependentAxis).ToList();
                int count = Math.Max(1, keys?.Categories.Count ?? points.Count);
                double slot = (bar ? plot.Height : plot.Width) / count;
                double thickness = slot * 0.8 / group.Count;
                NumericAxis values = (NumericAxis)s.ActualDependentRangeAxis;
                double zero = Math.Min(Math.Max(0, values.ActualMinimum), values.ActualMaximum);
                foreach (var p in points)
                {
                    Point top = Place(s, p.Independent, p.Dependent, plot);
                    Point origin = Place(s, p.Independent, zero, plot);
                    double offset = -slot * 0.4 + thickness * group.IndexOf(s);
                    DataPoint column = MakePoint(s, p.Item, color, true);
                    if (bar)
                    {
                        column.Width = Math.Abs(top.X - origin.X);
                        column.Height = thickness;
                        Canvas.SetLeft(column, Math.Min(top.X, origin.X));
                        Canvas.SetTop(column, top.Y + offset);
                    }
                    else
                    {
                        column.Width = thickness;
                        column.Height = Math.Abs(origin.Y - top.Y);
                        Canvas.SetLeft(column, top.X + offset);
                        Canvas.SetTop(column, Math.Min(top.Y, origin.Y));
                    }
                    canvas.Children.Add(column);
                }
                return;
            }

            List<Point> placed = points.Select(p => Place(s, p.Independent, p.Dependent, plot)).ToList();
            if (s is LineSeries line && placed.Count > 1)
            {
                Polyline polyline = new Polyline { Points = new PointCollection(placed), StrokeThickness = 2 };
                if (line.PolylineStyle != null)
                    polyline.Style = line.PolylineStyle;
                if (!StyleSets(line.PolylineStyle, Shape.StrokeProperty))
                    polyline.Stroke = color;
                canvas.Children.Add(polyline);
            }
            else if (s is AreaSeries && placed.Count > 1)
            {
                NumericAxis values = (NumericAxis)s.ActualDependentRangeAxis;
                double baseY = plot.Bottom - values.Ratio(Math.Min(Math.Max(0, values.ActualMinimum), values.ActualMaximum)) * plot.Height;
                PointCollection outline = new PointCollection(placed);
                outline.Add(new Point(placed[placed.Count - 1].X, baseY));
                outline.Add(new Point(placed[0].X, baseY));
                canvas.Children.Add(new Polygon { Points = outline, Fill = color, Opacity = 0.6 });
            }
            for (int i = 0; i < points.Count; i++)
            {
                DataPoint marker = MakePoint(s, points[i].Item, color, false);
                marker.ToolTip = LegendItem.Text(points[i].Independent) + ": " + LegendItem.Text(points[i].Dependent);
                marker.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                Canvas.SetLeft(marker, placed[i].X - marker.DesiredSize.Width / 2);
                Canvas.SetTop(marker, placed[i].Y - marker.DesiredSize.Height / 2);
                canvas.Children.Add(marker);
            }
        }

        private void DrawPie(PieSeries s, List<(object Independent, object Dependent, object Item)> points, Rect area)
        {
            double total = points.Sum(p => Math.Abs(ToDouble(p.Dependent)));
            if (total <= 0)
                return;
            Point center = new Point(area.Left + area.Width / 2, area.Top + area.Height / 2);
            double radius = Math.Max(1, Math.Min(area.Width, area.Height) / 2 - 4);
            double angle = -Math.PI / 2;
            for (int i = 0; i < points.Count; i++)
            {
                double sweep = 2 * Math.PI * Math.Abs(ToDouble(points[i].Dependent)) / total;
                Geometry geometry;
                if (sweep >= 2 * Math.PI - 1e-9)
                {
                    geometry = new EllipseGeometry(center, radius, radius);
                }
                else
                {
                    Point start = new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));
                    Point end = new Point(center.X + radius * Math.Cos(angle + sweep), center.Y + radius * Math.Sin(angle + sweep));
                    PathFigure figure = new PathFigure { StartPoint = center, IsClosed = true };
                    figure.Segments.Add(new LineSegment(start, true));
                    figure.Segments.Add(new ArcSegment(end, new Size(radius, radius), 0, sweep > Math.PI, SweepDirection.Clockwise, true));
                    geometry = new PathGeometry(new[] { figure });
                }
                canvas.Children.Add(new Path
                {
                    Data = geometry,
                    Fill = PaletteBrush(s.Palette ?? Palette, i),
                    Stroke = Brushes.White,
                    ToolTip = LegendItem.Text(points[i].Independent) + ": " + LegendItem.Text(points[i].Dependent)
                });
                angle += sweep;
            }
        }

        /// <summary>Keeps one legend item a series (a slice for pies). Items are kept across redraws, so content
        /// the program sets stays until the series' title (or a slice's key) changes.</summary>
        private void UpdateLegend(List<DataPointSeries> all, Dictionary<DataPointSeries, List<(object Independent, object Dependent, object Item)>> data,
            Dictionary<DataPointSeries, Brush> colors)
        {
            for (int i = 0; i < all.Count; i++)
            {
                DataPointSeries s = all[i];
                List<object> texts = s is PieSeries
                    ? data[s].Select(p => (object)LegendItem.Text(p.Independent)).ToList()
                    : new List<object> { s.Title ?? "Series " + (i + 1) };
                while (s.LegendItems.Count > texts.Count)
                    s.LegendItems.RemoveAt(s.LegendItems.Count - 1);
                shownTitles.TryGetValue(s, out object shown);
                for (int k = 0; k < texts.Count; k++)
                {
                    LegendItem item;
                    if (k < s.LegendItems.Count && s.LegendItems[k] is LegendItem existing)
                    {
                        item = existing;
                        if (s is PieSeries ? !Equals(item.Tag, texts[k]) : !Equals(shown, texts[k]))
                            item.Content = texts[k];
                    }
                    else
                    {
                        item = new LegendItem { Content = texts[k] };
                        s.LegendItems.Add(item);
                    }
                    item.Tag = texts[k];
                    if (s.LegendItemStyle != null)
                        item.Style = s.LegendItemStyle;
                    item.Background = s is PieSeries ? PaletteBrush((s as PieSeries).Palette ?? Palette, k) : colors[s];
                }
                if (!(s is PieSeries))
                    shownTitles[s] = texts[0];
            }
            List<object> allItems = all.SelectMany(s => s.LegendItems).ToList();
            if (!LegendItems.SequenceEqual(allItems))
            {
                LegendItems.Clear();
                foreach (object item in allItems)
                    LegendItems.Add(item);
            }
        }
    }
}
