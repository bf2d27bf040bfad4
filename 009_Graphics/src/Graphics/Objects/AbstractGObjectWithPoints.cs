using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object drawn through points (GPolygon, GLine, GPolyLine), written from its callers (the
    /// objects, the point thumbs, the point mementos, GView, GOCreateTool): its Points, in the object's own
    /// coordinates (the component is a canvas at Location holding the shape), their bounding box, and the
    /// adding, removing and moving of points in the designer.
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithPoints", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithPoints : AbstractGObjectWithActionRotatable
    {
        [DataMember(Name = "Points")]
        private ObservableCollection<GPosition> points;

        protected AbstractGObjectWithPoints()
        {
            points = new ObservableCollection<GPosition>();
        }

        [OnDeserialized]
        private void OnPointsDeserialized(StreamingContext context)
        {
            if (points == null) points = new ObservableCollection<GPosition>();
        }

        [System.ComponentModel.Browsable(false)]
        public ObservableCollection<GPosition> Points
        {
            get { return points; }
            set { points = value; SetChanged("Points"); }
        }

        // The bounding box of the points, in the object's coordinates.
        public double getLeft()
        {
            return points.Count == 0 ? 0 : points.Min(p => p._X);
        }

        public double getTop()
        {
            return points.Count == 0 ? 0 : points.Min(p => p._Y);
        }

        public double getWidth()
        {
            return points.Count == 0 ? 0 : points.Max(p => p._X) - getLeft();
        }

        public double getHeight()
        {
            return points.Count == 0 ? 0 : points.Max(p => p._Y) - getTop();
        }

        /// <summary>
        /// The size the points span, at least 1 on each side (a horizontal or vertical line).
        /// </summary>
        public double getWidthPoint()
        {
            return Math.Max(1, getWidth());
        }

        public double getHeightPoint()
        {
            return Math.Max(1, getHeight());
        }

        /// <summary>
        /// Redraws the shape from the points; each object draws its own.
        /// </summary>
        public virtual void RecalculatePoints()
        {
        }

        /// <summary>
        /// After points moved by (offsetX, offsetY) in the object's coordinates: the points are shifted so
        /// their box starts at the object's origin, the object moves by the same amount (when moveLocation)
        /// and takes the box's size.
        /// </summary>
        public virtual void UpdateLocationAndSize(double offsetX, double offsetY, bool moveLocation)
        {
            double left = getLeft();
            double top = getTop();
            foreach (GPosition p in points)
            {
                p._X -= left;
                p._Y -= top;
            }
            if (moveLocation)
            {
                Location._Left += left + offsetX;
                Location._Top += top + offsetY;
            }
            Size._Width = getWidthPoint();
            Size._Height = getHeightPoint();
            RecalculatePoints();
        }

        /// <summary>
        /// While a point is dragged the size and location are previewed, not applied.
        /// </summary>
        public void StartPreview()
        {
            Size.Preview = true;
            Location.Preview = true;
        }

        public void StopPreview()
        {
            Size.Preview = false;
            Location.Preview = false;
        }

        public void PreviewLocationAndSize(double left, double top)
        {
            Location._Left += left;
            Location._Top += top;
            Size._Width = getWidthPoint();
            Size._Height = getHeightPoint();
        }

        public void SetPointPosition(int index, Point point)
        {
            if (index < 0 || index >= points.Count)
                return;
            points[index]._X = point.X;
            points[index]._Y = point.Y;
            RecalculatePoints();
        }

        /// <summary>
        /// The points become the object's shape as it now stands (after a user object is placed, its
        /// point objects keep their own coordinates).
        /// </summary>
        public void UpdateInitialPoints()
        {
            UpdateLocationAndSize(0, 0, true);
        }

        /// <summary>
        /// A pasted object goes to the paste location, its points unchanged.
        /// </summary>
        public void setPoints(GLocation location)
        {
            Location._Left = location._Left;
            Location._Top = location._Top;
        }

        /// <summary>
        /// The index a point clicked at <paramref name="clicked"/> gets: after the point that starts the
        /// nearest segment.
        /// </summary>
        public int GetNextPoint(Point clicked, AbstractGObjectWithPoints target)
        {
            var pts = target.Points;
            if (pts.Count < 2)
                return pts.Count;
            int best = 0;
            double bestDistance = double.MaxValue;
            int segments = target is GPolygon ? pts.Count : pts.Count - 1;
            for (int i = 0; i < segments; i++)
            {
                GPosition a = pts[i];
                GPosition b = pts[(i + 1) % pts.Count];
                double d = DistanceToSegment(clicked, new Point(a._X, a._Y), new Point(b._X, b._Y));
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = i;
                }
            }
            return best + 1;
        }

        private static double DistanceToSegment(Point p, Point a, Point b)
        {
            Vector ab = b - a;
            double length = ab.LengthSquared;
            double t = length == 0 ? 0 : Math.Max(0, Math.Min(1, Vector.Multiply(p - a, ab) / length));
            return (p - (a + t * ab)).Length;
        }

        /// <summary>
        /// Inserts a point at the index; returns this object (null when nothing changed).
        /// </summary>
        public virtual object AddPoint(int _clickedMarker, FrameworkElement _lastReferencedObject, Point clickedPoint)
        {
            int index = Math.Max(0, Math.Min(_clickedMarker, points.Count));
            points.Insert(index, new GPosition(clickedPoint.X, clickedPoint.Y));
            RecalculatePoints();
            return this;
        }

        public virtual object RemovePoint(int _clickedMarker, FrameworkElement _lastReferencedObject)
        {
            if (_clickedMarker < 0 || _clickedMarker >= points.Count)
                return null;
            points.RemoveAt(_clickedMarker);
            RecalculatePoints();
            return this;
        }
    }
}
