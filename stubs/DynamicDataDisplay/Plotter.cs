// Stands in for DynamicDataDisplay (the vendor's fork): the trend plotter. Its central grid holds the line
// graphs (one a pen, drawn over the viewport's time window), the legend and the mouse navigation; the
// vertical axis shows the pens' scales at the left, the time axis their window below.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.Navigation;

namespace Microsoft.Research.DynamicDataDisplay
{
    public class Plotter : ContentControl
    {
        public Plotter()
        {
            CentralGrid = new Grid { ClipToBounds = true, Background = Brushes.White };
        }

        /// <summary>
        /// The plot area: its children are drawn over the data area.
        /// </summary>
        public Grid CentralGrid { get; }

        /// <summary>
        /// True when the plotter shows a running trend (not the editor's preview).
        /// </summary>
        public bool IsSubscribed { get; set; }

        /// <summary>
        /// True while the program itself loads the plotter's parts.
        /// </summary>
        public bool IsLoadedIntensionally { get; set; }
    }

    public class Plotter2D : Plotter
    {
        public Plotter2D()
        {
            Viewport = new Viewport2D();
        }

        public Viewport2D Viewport { get; }

        internal List<LineGraph> Graphs { get; } = new List<LineGraph>();

        /// <summary>
        /// Every pen's scale back to the range of its visible values.
        /// </summary>
        public void FitToView()
        {
            foreach (LineGraph graph in Graphs)
                graph.Pen?.ResetMinMaxScale();
            Viewport.UpdateMultipleScales();
        }

        /// <summary>
        /// The window moves to end at the present.
        /// </summary>
        public void FitTimeToView()
        {
            Viewport.EndDate = DateTime.Now;
        }

        /// <summary>
        /// The window moves to end at the date.
        /// </summary>
        public void SetSpecificDateToView(DateTime date)
        {
            Viewport.EndDate = date;
        }

        /// <summary>
        /// The vertical range a graph is drawn in: its pen's set scale, else its visible values; with one
        /// scale for all pens, the range that holds every shown pen's.
        /// </summary>
        internal (double Min, double Max) RangeOf(LineGraph graph)
        {
            if (Viewport.ShowMultipleScales)
                return graph.OwnRange();
            double min = double.MaxValue, max = double.MinValue;
            foreach (LineGraph other in Graphs.Where(g => g.IsShown))
            {
                var range = other.OwnRange();
                min = Math.Min(min, range.Min);
                max = Math.Max(max, range.Max);
            }
            return min < max ? (min, max) : graph.OwnRange();
        }
    }

    public class ChartPlotter : Plotter2D
    {
        private readonly StackPanel legend;
        private DefaultContextMenu defaultContextMenu;
        private bool redrawPending;

        public ChartPlotter()
        {
            VerticalAxis = new VerticalAxisElement(this);
            HorizontalAxis = new TimeAxisElement(this);
            MouseNavigation = new MouseNavigation(this);
            legend = new StackPanel { Margin = new Thickness(4), HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top, IsHitTestVisible = false };
            CentralGrid.Children.Add(MouseNavigation);
            CentralGrid.Children.Add(legend);

            Grid root = new Grid();
            root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            root.ColumnDefinitions.Add(new ColumnDefinition());
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetColumn(CentralGrid, 1);
            Grid.SetColumn(HorizontalAxis, 1);
            Grid.SetRow(HorizontalAxis, 1);
            root.Children.Add(VerticalAxis);
            root.Children.Add(CentralGrid);
            root.Children.Add(HorizontalAxis);
            Content = root;

            Viewport.Changed += (s, e) => RequestRedraw();
        }

        /// <summary>
        /// The scales at the left of the plot area.
        /// </summary>
        public FrameworkElement VerticalAxis { get; }

        internal FrameworkElement HorizontalAxis { get; }

        public MouseNavigation MouseNavigation { get; }

        /// <summary>
        /// The menu the plot area opens on a right click.
        /// </summary>
        public DefaultContextMenu DefaultContextMenu
        {
            get { return defaultContextMenu; }
            set
            {
                defaultContextMenu = value;
                CentralGrid.ContextMenu = value;
            }
        }

        internal void AddGraph(LineGraph graph)
        {
            Graphs.Add(graph);
            CentralGrid.Children.Insert(CentralGrid.Children.IndexOf(MouseNavigation), graph);
            Redraw();
        }

        internal void RemoveGraph(LineGraph graph)
        {
            Graphs.Remove(graph);
            CentralGrid.Children.Remove(graph);
            Redraw();
        }

        /// <summary>
        /// Redraws once the dispatcher is free (from any thread; requests made meanwhile join it).
        /// </summary>
        internal void RequestRedraw()
        {
            lock (legend)
            {
                if (redrawPending)
                    return;
                redrawPending = true;
            }
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                lock (legend)
                    redrawPending = false;
                Redraw();
            }));
        }

        /// <summary>
        /// Draws the graphs, the scales, the time axis and the legend again.
        /// </summary>
        internal void Redraw()
        {
            foreach (LineGraph graph in Graphs)
                graph.InvalidateVisual();
            VerticalAxis.InvalidateMeasure();
            VerticalAxis.InvalidateVisual();
            HorizontalAxis.InvalidateVisual();
            legend.Children.Clear();
            foreach (LineGraph graph in Graphs.Where(g => g.IsShown && g.Pen.ShowInLegend))
            {
                string text = string.IsNullOrEmpty(graph.Pen.Description) ? graph.Pen.Tag : graph.Pen.Description;
                legend.Children.Add(new TextBlock { Text = text, Foreground = graph.Pen.PenColor ?? Brushes.Black });
            }
        }

        internal static FormattedText Text(Visual visual, string text, Brush brush)
        {
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 10, brush,
                VisualTreeHelper.GetDpi(visual).PixelsPerDip);
        }
    }

    /// <summary>
    /// The scales: one for all pens, or one column a shown pen in its colour.
    /// </summary>
    internal sealed class VerticalAxisElement : FrameworkElement
    {
        private const double ColumnWidth = 48;
        private readonly ChartPlotter plotter;

        public VerticalAxisElement(ChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        private List<LineGraph> Columns()
        {
            List<LineGraph> shown = plotter.Graphs.Where(g => g.IsShown).ToList();
            return plotter.Viewport.ShowMultipleScales ? shown : shown.Take(1).ToList();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            return new Size(Math.Max(1, Columns().Count) * ColumnWidth, 0);
        }

        protected override void OnRender(DrawingContext dc)
        {
            List<LineGraph> columns = Columns();
            double height = plotter.CentralGrid.ActualHeight;
            for (int i = 0; i < columns.Count; i++)
            {
                var range = plotter.RangeOf(columns[i]);
                Brush brush = plotter.Viewport.ShowMultipleScales ? columns[i].Pen.PenColor ?? Brushes.Black : Brushes.Black;
                double right = (i + 1) * ColumnWidth - 2;
                dc.DrawLine(new Pen(brush, 1), new Point(right, 0), new Point(right, height));
                for (int tick = 0; tick <= 4; tick++)
                {
                    double y = height - tick * height / 4;
                    double value = range.Min + tick * (range.Max - range.Min) / 4;
                    FormattedText text = ChartPlotter.Text(this, value.ToString("G4", CultureInfo.CurrentCulture), brush);
                    double top = Math.Min(Math.Max(0, y - text.Height / 2), Math.Max(0, height - text.Height));
                    dc.DrawText(text, new Point(right - 4 - text.Width, top));
                    dc.DrawLine(new Pen(brush, 1), new Point(right - 3, y), new Point(right, y));
                }
            }
        }
    }

    /// <summary>
    /// The time axis: the window's dates at five places.
    /// </summary>
    internal sealed class TimeAxisElement : FrameworkElement
    {
        private readonly ChartPlotter plotter;

        public TimeAxisElement(ChartPlotter plotter)
        {
            this.plotter = plotter;
            Height = 30;
        }

        protected override void OnRender(DrawingContext dc)
        {
            double width = ActualWidth;
            DateTime start = plotter.Viewport.InitialDate;
            TimeSpan duration = plotter.Viewport.Duration;
            string format = duration.TotalDays >= 2 ? "g" : "T";
            for (int tick = 0; tick <= 4; tick++)
            {
                double x = tick * width / 4;
                DateTime date = start + TimeSpan.FromTicks(duration.Ticks / 4 * tick);
                FormattedText text = ChartPlotter.Text(this, date.ToString(format, CultureInfo.CurrentCulture), Brushes.Black);
                dc.DrawLine(new Pen(Brushes.Black, 1), new Point(x, 0), new Point(x, 4));
                dc.DrawText(text, new Point(Math.Min(Math.Max(0, x - text.Width / 2), Math.Max(0, width - text.Width)), 6));
            }
        }
    }
}
