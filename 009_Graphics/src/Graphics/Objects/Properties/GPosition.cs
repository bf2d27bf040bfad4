using System;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// One point of a point object (GPolygon, GLine, GPolyLine: AbstractGObjectWithPoints.Points), in the
    /// object's own coordinates; saved with the screen.
    /// </summary>
    [DataContract(Name = "GPosition", Namespace = "Graphics.Objects.Properties")]
    public class GPosition : ICloneable
    {
        [DataMember(Name = "X")]
        private double _x;

        [DataMember(Name = "Y")]
        private double _y;

        public GPosition()
        {
        }

        public GPosition(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public double _X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double _Y
        {
            get { return _y; }
            set { _y = value; }
        }

        // The point's coordinates as some callers name them.
        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public object Clone()
        {
            return new GPosition(_x, _y);
        }

        public override string ToString()
        {
            return string.Format("({0:F0}, {1:F0})", _x, _y);
        }
    }
}
