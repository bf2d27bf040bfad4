using System.ComponentModel;
using System.Globalization;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    /// <summary>
    /// A graphic object with actions that can also be turned, written from its callers (its subclasses, the
    /// rotate and centre thumbs, the mementos, GView, the web export): its GAngle (the angle and the
    /// rotate/translate transforms applied to the component) and its CenterMarker (the centre of rotation
    /// as a fraction of the object's size, shown as a marker in the designer).
    /// </summary>
    [DataContract(Name = "AbstractGObjectWithActionRotatable", Namespace = "Graphics.Objects")]
    public abstract partial class AbstractGObjectWithActionRotatable : AbstractGObjectWithAction
    {
        [DataMember(Name = "Angle")]
        private GAngle angle;

        [DataMember(Name = "CenterMarker")]
        private GCenterMarker centerMarker;

        protected AbstractGObjectWithActionRotatable()
        {
            angle = new GAngle();
            centerMarker = new GCenterMarker();
        }

        [OnDeserialized]
        private void OnRotatableDeserialized(StreamingContext context)
        {
            if (angle == null) angle = new GAngle();
            if (centerMarker == null) centerMarker = new GCenterMarker();
        }

        [AttributeHelper.AttributeDisplayName("DisplayName_Angle")]
        [AttributeHelper.AttributeDescription("Description_Angle")]
        [AttributeHelper.AttributeCategory("Misc")]
        public GAngle GAngle
        {
            get { return angle; }
            set { angle = value; SetChanged("GAngle"); }
        }

        [Browsable(false)]
        public GCenterMarker CenterMarker
        {
            get { return centerMarker; }
            set { centerMarker = value; SetChanged("CenterMarker"); }
        }

        /// <summary>
        /// Puts the centre of rotation where the marker says: in the middle, or at the marker's fraction of
        /// the object's size; the marker's own position follows.
        /// </summary>
        public virtual void UpdateObjectCenter()
        {
            if (centerMarker.PositionCenter)
            {
                centerMarker.CenterX = 0.5;
                centerMarker.CenterY = 0.5;
            }
            angle.AngleRotateTransform.CenterX = centerMarker.CenterX * Size._Width;
            angle.AngleRotateTransform.CenterY = centerMarker.CenterY * Size._Height;
            centerMarker._Left = angle.AngleRotateTransform.CenterX - 4;
            centerMarker._Top = angle.AngleRotateTransform.CenterY - 4;
        }

        /// <summary>
        /// The translate part of the angle's transform takes the offsets the angle keeps.
        /// </summary>
        public virtual void UpdateTranslateOffset()
        {
            angle.AngleTranslateTransform.X = angle.TranslateOffsetX;
            angle.AngleTranslateTransform.Y = angle.TranslateOffsetY;
        }

        /// <summary>
        /// Applies the angle (rotation about the centre, then the offsets) to the component.
        /// </summary>
        public virtual void UpdateObjectTranslateTransform()
        {
            UpdateObjectCenter();
            UpdateTranslateOffset();
            angle.AngleRotateTransform.Angle = angle.DoubleAngle;
            FrameworkElement target = ContentControlComponent;
            if (target == null)
                return;
            if (!(target.RenderTransform is TransformGroup group) || !group.Children.Contains(angle.AngleRotateTransform))
            {
                TransformGroup transform = new TransformGroup();
                transform.Children.Add(angle.AngleRotateTransform);
                transform.Children.Add(angle.AngleTranslateTransform);
                target.RenderTransform = transform;
            }
        }

        /// <summary>
        /// At run time an object turning relative to the window keeps its centre of rotation in place when
        /// it moves from (oldLeft, oldTop) to (newLeft, newTop): the centre moves back by the same amount.
        /// </summary>
        public void ReajustLeftTopRuntimeCenterMarker(double oldLeft, double oldTop, double newLeft, double newTop)
        {
            double width = Size._Width < 1 ? 1 : Size._Width;
            double height = Size._Height < 1 ? 1 : Size._Height;
            centerMarker.CenterX += (oldLeft - newLeft) / width;
            centerMarker.CenterY += (oldTop - newTop) / height;
            UpdateObjectTranslateTransform();
        }

        /// <summary>
        /// An angle is a number of degrees; it is taken modulo 360.
        /// </summary>
        public bool ValidateAngleValue(double value)
        {
            return !double.IsNaN(value) && !double.IsInfinity(value);
        }

        /// <summary>
        /// The centre marker shows while the object is turned or its centre is off the middle.
        /// </summary>
        public void ChangeCenterMarkerVisibility()
        {
            centerMarker.Visible = angle.DoubleAngle % 360 != 0 || !centerMarker.PositionCenter;
        }

        public void ResetCenterMarkerPosition()
        {
            centerMarker.PositionCenter = true;
            UpdateObjectCenter();
        }

        // The angle's parts in the web export: "x,y" offsets, "x,y" centre in pixels, degrees.
        public string GetTranslateHTML()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", angle.TranslateOffsetX, angle.TranslateOffsetY);
        }

        public string GetRotationCenterHTML()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", centerMarker.CenterX * Size._Width, centerMarker.CenterY * Size._Height);
        }

        public string GetAngleHTML()
        {
            return angle.DoubleAngle.ToString(CultureInfo.InvariantCulture);
        }
    }
}
