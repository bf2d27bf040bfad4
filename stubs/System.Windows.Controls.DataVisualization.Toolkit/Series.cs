// Stand-in for the WPF Toolkit's charting series (ISeries, Series, DataPointSeries,
// DataPointSingleSeriesWithAxes, LineSeries, AreaSeries, ScatterSeries, ColumnSeries, BarSeries,
// PieSeries), DataPoint and LegendItem. A series holds its data (ItemsSource read through
// IndependentValuePath and DependentValuePath) and its styles; the Chart that holds it draws it.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;

namespace System.Windows.Controls.DataVisualization.Charting
{
    public interface ISeries
    {
        ObservableCollection<object> LegendItems { get; }
    }

    public abstract class Series : Control, ISeries
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(object), typeof(Series), new PropertyMetadata(null));

        public object Title
        {
            get { return GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>The legend entries of this series: one for the series, or one a slice for a pie.</summary>
        public ObservableCollection<object> LegendItems { get; } = new ObservableCollection<object>();

        /// <summary>The chart that holds the series.</summary>
        internal Chart Owner { get; set; }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            Owner?.Refresh();
        }
    }

    public abstract class DataPointSeries : Series
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(DataPointSeries),
            new PropertyMetadata(null, (d, e) => ((DataPointSeries)d).OnItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly DependencyProperty DependentValuePathProperty = DependencyProperty.Register(
            "DependentValuePath", typeof(string), typeof(DataPointSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty IndependentValuePathProperty = DependencyProperty.Register(
            "IndependentValuePath", typeof(string), typeof(DataPointSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty DataPointStyleProperty = DependencyProperty.Register(
            "DataPointStyle", typeof(Style), typeof(DataPointSeries), new PropertyMetadata(null));

        public static readonly DependencyProperty LegendItemStyleProperty = DependencyProperty.Register(
            "LegendItemStyle", typeof(Style), typeof(DataPointSeries), new PropertyMetadata(null));

        private readonly List<INotifyPropertyChanged> watchedItems = new List<INotifyPropertyChanged>();

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public string DependentValuePath
        {
            get { return (string)GetValue(DependentValuePathProperty); }
            set { SetValue(DependentValuePathProperty, value); }
        }

        public string IndependentValuePath
        {
            get { return (string)GetValue(IndependentValuePathProperty); }
            set { SetValue(IndependentValuePathProperty, value); }
        }

        /// <summary>Style of the DataPoint elements; its Background colours the series.</summary>
        public Style DataPointStyle
        {
            get { return (Style)GetValue(DataPointStyleProperty); }
            set { SetValue(DataPointStyleProperty, value); }
        }

        public Style LegendItemStyle
        {
            get { return (Style)GetValue(LegendItemStyleProperty); }
            set { SetValue(LegendItemStyleProperty, value); }
        }

        private void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Owner?.Refresh();
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Owner?.Refresh();
        }

        /// <summary>The (independent, dependent, item) triples of the data, items whose values can't be read left out.
        /// Items that tell of their changes are followed until the next read.</summary>
        internal List<(object Independent, object Dependent, object Item)> ReadPoints()
        {
            foreach (INotifyPropertyChanged watched in watchedItems)
                watched.PropertyChanged -= OnItemPropertyChanged;
            watchedItems.Clear();

            List<(object, object, object)> points = new List<(object, object, object)>();
            IEnumerable source = ItemsSource;
            if (source == null)
                return points;
            int index = 0;
            foreach (object item in source)
            {
                if (item is INotifyPropertyChanged notifying)
                {
                    notifying.PropertyChanged += OnItemPropertyChanged;
                    watchedItems.Add(notifying);
                }
                object independent = string.IsNullOrEmpty(IndependentValuePath) ? (object)(index + 1) : ReadPath(item, IndependentValuePath);
                object dependent = string.IsNullOrEmpty(DependentValuePath) ? item : ReadPath(item, DependentValuePath);
                index++;
                if (dependent == null || !Chart.IsNumber(dependent))
                    continue;
                points.Add((independent, dependent, item));
            }
            return points;
        }

        private static object ReadPath(object item, string path)
        {
            object value = item;
            foreach (string part in path.Split('.'))
            {
                if (value == null)
                    return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(value)[part];
                if (property == null)
                    return null;
                value = property.GetValue(value);
            }
            return value;
        }
    }

    public abstract class DataPointSingleSeriesWithAxes : DataPointSeries
    {
        /// <summary>The axis of the values, set by the chart when it lays the series out.</summary>
        public IAxis ActualDependentRangeAxis { get; internal set; }

        /// <summary>The axis of the keys, set by the chart when it lays the series out.</summary>
        public IAxis ActualIndependentAxis { get; internal set; }
    }

    public class LineSeries : DataPointSingleSeriesWithAxes
    {
        public static readonly DependencyProperty PolylineStyleProperty = DependencyProperty.Register(
            "PolylineStyle", typeof(Style), typeof(LineSeries), new PropertyMetadata(null));

        /// <summary>Style of the Polyline that joins the points.</summary>
        public Style PolylineStyle
        {
            get { return (Style)GetValue(PolylineStyleProperty); }
            set { SetValue(PolylineStyleProperty, value); }
        }
    }

    public class AreaSeries : DataPointSingleSeriesWithAxes
    {
    }

    public class ScatterSeries : DataPointSingleSeriesWithAxes
    {
    }

    public class ColumnSeries : DataPointSingleSeriesWithAxes
    {
    }

    /// <summary>Horizontal columns: the values run along X, the keys along Y.</summary>
    public class BarSeries : DataPointSingleSeriesWithAxes
    {
    }

    public class PieSeries : DataPointSeries
    {
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(
            "Palette", typeof(Collection<ResourceDictionary>), typeof(PieSeries), new PropertyMetadata(null));

        /// <summary>Colours of the slices, one ResourceDictionary a slice (its "DataPointStyle").</summary>
        public Collection<ResourceDictionary> Palette
        {
            get { return (Collection<ResourceDictionary>)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }
    }

    /// <summary>One point, column or slice marker of a series; its DataContext is the data item. Without a
    /// template it draws itself filled with its Background (an ellipse for points, a rectangle for columns).</summary>
    public class DataPoint : Control
    {
        internal bool IsColumn { get; set; }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(constraint);
            if (VisualChildrenCount == 0 && !IsColumn)
                return new Size(8, 8);
            return size;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (VisualChildrenCount > 0)
                return;
            Pen pen = BorderBrush != null ? new Pen(BorderBrush, 1) : null;
            Rect bounds = new Rect(RenderSize);
            if (IsColumn)
                drawingContext.DrawRectangle(Background, pen, bounds);
            else
                drawingContext.DrawEllipse(Background, pen, new Point(bounds.Width / 2, bounds.Height / 2), bounds.Width / 2, bounds.Height / 2);
        }
    }

    /// <summary>An entry of the legend: a colour mark and its Content.</summary>
    public class LegendItem : ContentControl
    {
        static LegendItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LegendItem), new FrameworkPropertyMetadata(typeof(ContentControl)));
        }

        public LegendItem()
        {
            Margin = new Thickness(2);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = base.MeasureOverride(new Size(Math.Max(0, constraint.Width - 14), constraint.Height));
            return new Size(size.Width + 14, Math.Max(size.Height, 10));
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            if (VisualChildrenCount > 0 && GetVisualChild(0) is UIElement child)
                child.Arrange(new Rect(14, 0, Math.Max(0, arrangeBounds.Width - 14), arrangeBounds.Height));
            return arrangeBounds;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(Background, null, new Rect(0, (RenderSize.Height - 10) / 2, 10, 10));
        }

        internal static string Text(object value) => Convert.ToString(value, CultureInfo.CurrentCulture);
    }
}
