using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics.Resources
{
    /// <summary>
    /// The frame the dashboard shows over the user object chosen: declared nowhere in the first commit,
    /// written from its callers. Its content is a canvas holding a dashed border and one square handle
    /// at each corner, named after its corner (TopLeft, TopRight, BottomLeft, BottomRight: the names the
    /// dashboard looks its resize handle up by). Pressing the frame moves the object; pressing a handle
    /// resizes it.
    /// </summary>
    public class ResizeAdornerContent : ContentControl
    {
        public const double HandleSize = 8;

        private readonly Canvas canvas = new Canvas();
        private readonly Rectangle border = new Rectangle();
        private readonly List<Rectangle> handles = new List<Rectangle>();

        public ResizeAdornerContent()
        {
            border.Stroke = Brushes.DodgerBlue;
            border.StrokeDashArray = new DoubleCollection { 3, 2 };
            border.Fill = Brushes.Transparent;
            canvas.Children.Add(border);

            foreach (string name in new[] { "TopLeft", "TopRight", "BottomLeft", "BottomRight" })
            {
                Rectangle handle = new Rectangle
                {
                    Name = name,
                    Width = HandleSize,
                    Height = HandleSize,
                    Fill = Brushes.White,
                    Stroke = Brushes.DodgerBlue,
                    Cursor = name == "TopLeft" || name == "BottomRight" ? Cursors.SizeNWSE : Cursors.SizeNESW
                };
                handles.Add(handle);
                canvas.Children.Add(handle);
            }

            Content = canvas;
            SizeChanged += (s, e) => PlaceHandles();
        }

        /// <summary>
        /// The corner handles.
        /// </summary>
        public IList<Rectangle> Handles
        {
            get { return handles; }
        }

        private void PlaceHandles()
        {
            double w = ActualWidth, h = ActualHeight;
            border.Width = w;
            border.Height = h;
            foreach (Rectangle handle in handles)
            {
                Canvas.SetLeft(handle, handle.Name.EndsWith("Left") ? -HandleSize / 2 : w - HandleSize / 2);
                Canvas.SetTop(handle, handle.Name.StartsWith("Top") ? -HandleSize / 2 : h - HandleSize / 2);
            }
        }
    }
}
