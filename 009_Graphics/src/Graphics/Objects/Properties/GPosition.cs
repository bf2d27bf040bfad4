using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using Editors;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// One point of a point object (GPolygon, GLine, GPolyLine: AbstractGObjectWithPoints.Points), in the
    /// object's own coordinates; saved with the screen. Written from its callers: the point thumbs compare
    /// and move its X and Y (values checked like GLocation's Left and Top, _X and _Y the plain numbers),
    /// listen to its changes, clone the point for their undo steps and dispose of the clones.
    /// </summary>
    [DataContract(Name = "GPosition", Namespace = "Graphics.Objects.Properties")]
    public class GPosition : AbstractPropertyContainer, ICloneable
    {
        public const string STR_X_NAME = "X";
        public const string STR_Y_NAME = "Y";

        [DataMember(Name = "X")]
        private double _x;

        [DataMember(Name = "Y")]
        private double _y;

        private GValidatedPropEditDouble _ValidatedPropX;
        private GValidatedPropEditDouble _ValidatedPropY;

        public GPosition()
        {
            CreateValidators();
        }

        public GPosition(double x, double y)
        {
            _x = x;
            _y = y;
            CreateValidators();
        }

        // The serializer runs no constructor: the checked values are rebuilt from the saved numbers.
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            CreateValidators();
        }

        private void CreateValidators()
        {
            _ValidatedPropX = new GValidatedPropEditDouble();
            _ValidatedPropY = new GValidatedPropEditDouble();
            _ValidatedPropX.Value = _x;
            _ValidatedPropY.Value = _y;
        }

        [Browsable(false)]
        public double _X
        {
            get { return _x; }
            set
            {
                _ValidatedPropX.Value = value;
                _x = value;
                SetChanged(STR_X_NAME);
            }
        }

        [Browsable(false)]
        public double _Y
        {
            get { return _y; }
            set
            {
                _ValidatedPropY.Value = value;
                _y = value;
                SetChanged(STR_Y_NAME);
            }
        }

        [Browsable(false)]
        public GValidatedPropEditDouble X { get { return _ValidatedPropX; } }

        [Browsable(false)]
        public GValidatedPropEditDouble Y { get { return _ValidatedPropY; } }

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
