// Stands in for DynamicDataDisplay (the vendor's fork): the mouse over the plot area. Dragging with the
// left button moves the time window (and pauses the trend); without a button the cursor line follows the
// mouse and every pen takes its value at that time as its cursor value. The program hands the moves on
// (HandleMouseMove) from a handler on this element's parent.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.Navigation
{
    public class MouseNavigation : FrameworkElement
    {
        private readonly ChartPlotter plotter;
        private Point dragStart;
        private DateTime dragEndDate;
        private double cursorX = double.NaN;

        internal MouseNavigation(ChartPlotter plotter)
        {
            this.plotter = plotter;
            Focusable = false;
        }

        /// <summary>
        /// The colour of the cursor line.
        /// </summary>
        internal Brush CursorBrush { get; set; } = Brushes.Black;

        /// <summary>
        /// Raised when a drag has moved the window.
        /// </summary>
        internal event EventHandler WindowMoved;

        public void HandleMouseMove(MouseEventArgs e)
        {
            Point position = e.GetPosition(this);
            if (IsMouseCaptured && e.LeftButton == MouseButtonState.Pressed)
            {
                double secondsPerPixel = plotter.Viewport.Duration.TotalSeconds / Math.Max(1, ActualWidth);
                plotter.Viewport.EndDate = dragEndDate - TimeSpan.FromSeconds((position.X - dragStart.X) * secondsPerPixel);
                return;
            }
            cursorX = position.X;
            UpdateCursorValues();
            InvalidateVisual();
        }

        /// <summary>
        /// Each pen's value where the cursor line stands (NaN outside its data).
        /// </summary>
        internal void UpdateCursorValues()
        {
            if (double.IsNaN(cursorX) || ActualWidth <= 0)
                return;
            double x = plotter.Viewport.Left + cursorX / ActualWidth * (plotter.Viewport.Right - plotter.Viewport.Left);
            foreach (LineGraph graph in plotter.Graphs)
            {
                Point[] points = graph.VisiblePoints().Where(p => p.X <= x).ToArray();
                graph.Pen.CursorValue = points.Length == 0 ? double.NaN : points[points.Length - 1].Y;
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            dragStart = e.GetPosition(this);
            dragEndDate = plotter.Viewport.EndDate;
            plotter.Viewport.IsPaused = true;
            CaptureMouse();
            e.Handled = true;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (!IsMouseCaptured)
                return;
            ReleaseMouseCapture();
            plotter.Viewport.IsChangingScale = false;
            WindowMoved?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            cursorX = double.NaN;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext dc)
        {
            // Transparent, so the whole plot area takes the mouse.
            dc.DrawRectangle(Brushes.Transparent, null, new Rect(0, 0, ActualWidth, ActualHeight));
            if (!double.IsNaN(cursorX))
                dc.DrawLine(new Pen(CursorBrush, 1), new Point(cursorX, 0), new Point(cursorX, ActualHeight));
        }
    }
}
