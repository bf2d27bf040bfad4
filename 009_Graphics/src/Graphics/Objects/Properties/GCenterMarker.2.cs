/*
 * Holds a marker point as fractions of an outer width and height, with Left and Top coming from
 * GLocation, and serializes four of its fields by data contract. Setting CenterX or CenterY to any
 * value but 0.5 clears PositionCenter. GetAbsolutePositionX and GetAbsolutePositionY scale and
 * offset those fractions back into coordinates. Each setter passes its property name to
 * SetChanged.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Graphics.Objects.Properties
{
    /// <summary>
    /// floating point numbers replaced by double
    /// Visible property is introduced
    /// </summary>
    [DataContract(Name = "GCenterMarker", Namespace = "Graphics.Objects.Properties")]
    public class GCenterMarker : GLocation
    {
        [DataMember(Name = "PositionCenter")]
        bool m_bPositionCenter;
        [DataMember(Name = "CenterX")]
        double m_dblCenterX;
        [DataMember(Name = "CenterY")]
        double m_dblCenterY;
        [DataMember(Name = "RotatedCenterCalculated")]
        bool m_bRotatedCenterCalculated;
        /// <summary>
        /// Neither this field nor m_bDisposed has DataMember, so the data contract serializer
        /// leaves both out.
        /// </summary>
        bool m_bVisible;
        bool m_bDisposed;

        public GCenterMarker()
            : base()
        {
            m_bPositionCenter = true;
            m_bVisible = false;

            CenterX = 0.5;
            CenterY = 0.5;
        }

        public GCenterMarker(double left, double top, double width, double height)
            : this()
        {
            _Left = left;
            _Top = top;
            // Example: left 96 and width 200 give (96+4)/200 = 0.5, which equals the value the
            // default constructor set, so the setter returns early and PositionCenter stays true.
            CenterX = (left + 4) / width;
            CenterY = (top + 4) / height;
        }


        public override bool InUndoRedo
        {
            get { return m_bInUndoRedo; }
            set
            {
                // Stores the flag in this object's own field and forwards it to Left and Top.
                m_bInUndoRedo = value;
                Left.InUndoRedo = value;
                Top.InUndoRedo = value;
            }
        }


        public bool Visible
        {
            get { return m_bVisible; }
            set
            {
                // Unlike the other setters, this one calls SetChanged even when the value is
                // unchanged.
                m_bVisible = value;
                SetChanged("Visible");
            }
        }


        [Browsable(false)]
        public bool PositionCenter
        {
            get { return m_bPositionCenter; }
            set
            {
                if (m_bPositionCenter == value)
                    return;
                m_bPositionCenter = value;
                SetChanged("PositionCenter");
            }
        }


        [Browsable(false)]
        public double CenterX
        {
            get { return m_dblCenterX; }
            set
            {
                if (m_dblCenterX == value)
                    return;
                // PositionCenter only goes from true to false here; setting 0.5 again does not
                // restore it.
                if (value != 0.5)
                    PositionCenter = false;
                m_dblCenterX = value;
                SetChanged("CenterX");
            }
        }


        [Browsable(false)]
        public double CenterY
        {
            get { return m_dblCenterY; }
            set
            {
                if (m_dblCenterY == value)
                    return;
                if (value != 0.5)
                    PositionCenter = false;
                m_dblCenterY = value;
                SetChanged("CenterY");
            }
        }


        public double GetAbsolutePositionX(double left, double width)
        {
            // Example: left 10, width 200 and CenterX 0.5 give 10 + 0.5 * 200 = 110.
            return left + m_dblCenterX * width;
        }

        public double GetAbsolutePositionY(double top, double height)
        {
            return top + m_dblCenterY * height;
        }

        /// <summary>
        /// for example: the center, position local coordinate system is not the same 
        /// 
        /// In the ProcessObjectControl instance only, it is a private member variable
        /// 
        /// when rotated angle has been applied to the final Matrix, it needs to be set false, 
        /// and in the GetTransform function is set true again, it is messy
        /// 
        /// </summary>
        [Browsable(false)]
        public bool RotatedCenterCalculated
        {
            get { return m_bRotatedCenterCalculated; }
            set
            {
                m_bRotatedCenterCalculated = value;
                SetChanged("RotatedCenterCalculated");
            }
        }


        [Browsable(false)]
        public int Width { get { return 8; } }

        [Browsable(false)]
        public int Height { get { return 8; } }


        public object Clone()
        {
            // Order matters: copying a CenterX such as 0.3 clears PositionCenter, so
            // PositionCenter is assigned last to match the source. Visible is not copied and keeps
            // the constructor's false.
            return new GCenterMarker() 
            { 
                _Left = _Left,
                _Top = _Top,
                CenterX = CenterX,
                CenterY = CenterY,
                RotatedCenterCalculated = RotatedCenterCalculated,
                PositionCenter = PositionCenter
            };
        }


        protected override void Dispose(bool disposing)
        {
            // The flag makes base.Dispose run at most once, however many times Dispose is called.
            if (m_bDisposed)
                return;
            base.Dispose(disposing);
            m_bDisposed = true;
        }
    }
}
