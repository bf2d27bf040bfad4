// Stands in for DynamicDataDisplay (the vendor's fork): the line of one pen in the plot area. It draws the
// pen's source over the viewport's time window in the pen's colour, thickness and dash style, straight
// from point to point when the pen interpolates and in steps (each value held until the next) when not,
// with the pen's marker at each point.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class LineGraph : FrameworkElement
    {
        private readonly ChartPlotter plotter;
        private ObservableTimeWindowedDatePointDataSource dataSource;

        internal LineGraph(ChartPlotter plotter, IPena pen)
        {
            this.plotter = plotter;
            Pen = pen;
            IsHitTestVisible = false;
            pen.PropertyChanged += OnPenChanged;
            if (pen.Scale != null)
                pen.Scale.Changed += OnChanged;
            DataSource = pen.Source;
        }

        internal IPena Pen { get; }

        /// <summary>
        /// The points drawn; null draws nothing.
        /// </summary>
        internal ObservableTimeWindowedDatePointDataSource DataSource
        {
            get { return dataSource; }
            set
            {
                if (dataSource != null)
                    dataSource.Collection.CollectionChanged -= OnCollectionChanged;
                dataSource = value;
                if (dataSource != null)
                    dataSource.Collection.CollectionChanged += OnCollectionChanged;
                OnChanged(this, EventArgs.Empty);
            }
        }

        internal bool IsShown
        {
            get { return !Pen.IsHide; }
        }

        internal void Detach()
        {
            DataSource = null;
            Pen.PropertyChanged -= OnPenChanged;
            if (Pen.Scale != null)
                Pen.Scale.Changed -= OnChanged;
        }

        /// <summary>
        /// The values of the source that lie in the window, with the nearest one each side of it.
        /// </summary>
        internal List<Point> VisiblePoints()
        {
            if (dataSource == null)
                return new List<Point>();
            List<Point> all = dataSource.GetPoints().Where(p => !double.IsNaN(p.Y) && !double.IsInfinity(p.Y)).ToList();
            double left = plotter.Viewport.Left, right = plotter.Viewport.Right;
            int first = all.FindLastIndex(p => p.X < left);
            int last = all.FindIndex(p => p.X > right);
            int from = Math.Max(0, first);
            int to = last < 0 ? all.Count - 1 : last;
            return to >= from ? all.GetRange(from, to - from + 1) : new List<Point>();
        }

        /// <summary>
        /// The pen's own range: its set scale, else its visible values (widened when flat).
        /// </summary>
        internal (double Min, double Max) OwnRange()
        {
            ScaleRestriction scale = Pen.Scale;
            if (scale != null && scale.IsSet && scale.Max > scale.Min)
                return (scale.Min, scale.Max);
            List<Point> points = VisiblePoints();
            if (points.Count == 0)
                return (0, 1);
            double min = points.Min(p => p.Y), max = points.Max(p => p.Y);
            return max > min ? (min, max) : (min - 1, max + 1);
        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!IsShown || Pen.PenColor == null)
                return;
            List<Point> points = VisiblePoints();
            if (points.Count == 0)
                return;

            var range = plotter.RangeOf(this);
            double left = plotter.Viewport.Left, right = plotter.Viewport.Right;
            double width = ActualWidth, height = ActualHeight;
            Point ToScreen(Point p) => new Point((p.X - left) / (right - left) * width, height - (p.Y - range.Min) / (range.Max - range.Min) * height);

            Pen line = new Pen(Pen.PenColor, Pen.Thickness) { DashStyle = Pen.LineStyle ?? DashStyles.Solid };
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                Point previous = ToScreen(points[0]);
                context.BeginFigure(previous, false, false);
                for (int i = 1; i < points.Count; i++)
                {
                    Point next = ToScreen(points[i]);
                    if (!Pen.IsInterpol)
                        context.LineTo(new Point(next.X, previous.Y), true, false);
                    context.LineTo(next, true, false);
                    previous = next;
                }
            }
            geometry.Freeze();
            dc.DrawGeometry(null, line, geometry);

            var marker = Pen.MarkerType;
            if (marker != null)
                foreach (Point point in points)
                    marker.Render(dc, ToScreen(point));
        }

        private void OnPenChanged(object sender, PropertyChangedEventArgs e)
        {
            OnChanged(sender, e);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnChanged(sender, e);
        }

        private void OnChanged(object sender, EventArgs e)
        {
            plotter.RequestRedraw();
        }
    }
}
