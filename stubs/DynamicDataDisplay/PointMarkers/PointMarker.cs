// Stands in for DynamicDataDisplay (the vendor's fork): the markers a line graph draws at its points.
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Research.DynamicDataDisplay.PointMarkers
{
    public abstract class PointMarker
    {
        /// <summary>
        /// The marker's width and height, in device-independent pixels.
        /// </summary>
        public double Size { get; set; }

        public Brush Fill { get; set; }

        /// <summary>
        /// Draws the marker centred on the point.
        /// </summary>
        public abstract void Render(DrawingContext dc, Point center);
    }

    public class CirclePointMarker : PointMarker
    {
        public override void Render(DrawingContext dc, Point center)
        {
            if (Size > 0 && Fill != null)
                dc.DrawEllipse(Fill, null, center, Size / 2, Size / 2);
        }
    }

    public class TrianglePointMarker : PointMarker
    {
        public override void Render(DrawingContext dc, Point center)
        {
            if (Size <= 0 || Fill == null)
                return;
            double half = Size / 2;
            StreamGeometry triangle = new StreamGeometry();
            using (StreamGeometryContext context = triangle.Open())
            {
                context.BeginFigure(new Point(center.X, center.Y - half), true, true);
                context.LineTo(new Point(center.X + half, center.Y + half), false, false);
                context.LineTo(new Point(center.X - half, center.Y + half), false, false);
            }
            triangle.Freeze();
            dc.DrawGeometry(Fill, null, triangle);
        }
    }
}
