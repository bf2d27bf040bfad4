using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ComponentModel;
using Graphics.Controls;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;

namespace Graphics.Objects.Thumbs
{
    public partial class RotateThumb : ControlThumb
    {
        private Point startPoint;
        private Vector startVector;
        private double initialAngle;
        private Canvas parentCanvas;
        private ContentControl designer;
        private RotateTransform rotateTransform;
        private AbstractGObjectWithActionRotatable rotateObject;
#if false // repeat of RotateThumb.2.cs
        public delegate void AdjustPanelHandler();
        public static event AdjustPanelHandler AdjustPanelEvent;
        private GCenterMarker centerMarker;
#endif
        private TranslateTransform ttCenter;
        Canvas canvas;
#if false // repeat of RotateThumb.2.cs
        private double X, Y;
#endif

#if false // repeat of RotateThumb.2.cs
        public static Cursor rotationCursorIcon = new Cursor(System.Windows.Application.GetResourceStream(WPFHelpers.Res.GetBmpPackedImageUri("/Cursors/RotationCursor.ani", "Graphics")).Stream);

        /// <summary>
        /// Constructor of the rotate thumb.
        /// </summary>
        public RotateThumb()
        {
            DragStarted += new DragStartedEventHandler(this.RotateThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(this.RotateThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(this.RotateThumb_DragCompleted);
            this.Cursor = rotationCursorIcon;
            Loaded += new RoutedEventHandler(this.OnLoad);
            ttCenter = new TranslateTransform();
        }
#endif

        /// <summary>
        /// Initializes the rotate thumb when it is loaded
        /// </summary>
        /// <param name="sender">object that sends the event</param>
        /// <param name="e">Event arguments</param>
        private void OnLoad(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ContentControl)
            {
                object tag = (this.DataContext as ContentControl).Tag;
                // A thumb named "rotatePointObject" fits only point-based shapes, and any other
                // rotate thumb fits only rotatable shapes that are not point-based.
                bool wrongThumb = !(tag is AbstractGObjectWithActionRotatable) || (tag is AbstractGObjectWithPoints && this.Name != "rotatePointObject");
                // A point thumb on a shape without points is dropped as well.
                bool missingPoints = this.Name == "rotatePointObject" && !(tag is AbstractGObjectWithPoints);
                if (wrongThumb || missingPoints)
                {
                    // A thumb that does not fit is hidden and removed from its parent Grid, so it
                    // never takes part in dragging.
                    this.Visibility = Visibility.Hidden;
                    ((Grid)this.VisualParent).Children.Remove(this);
                    e.Handled = true;
                    return;
                }
            }

            rotateObject = (this.DataContext as ContentControl).Tag as AbstractGObjectWithActionRotatable;

            // Only the point thumb on a point-based shape goes on to wire up the center marker.
            if (this.Name != "rotatePointObject" || ((this.DataContext as ContentControl).Tag is AbstractGObjectWithPoints) == false)
            {
                return;
            }

            centerMarker = rotateObject.CenterMarker;

            // The marker, the size and the chrome all report to one handler, which tells the
            // sources apart by reference.
            centerMarker.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            rotateObject.Size.RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));
            ((ResizeRotateChrome)this.TemplatedParent).RegisterOnPropertyChanged(new PropertyChangedEventHandler(this.ProcessPropertyChanged));

            if (((Grid)this.VisualParent).FindName("RotatePointMarker") != null)
            {
                canvas = (Canvas)((Grid)this.VisualParent).FindName("RotatePointMarker");
            }

            UpdatePosition();
            UpdateObject();
        }

        private void RotateThumb_DragStarted(object sender, DragStartedEventArgs e)
        {

            designer = this.DataContext as ContentControl;
            rotateObject = designer.Tag as AbstractGObjectWithActionRotatable;
            rotateObject.GAngle.Angle.InUndoRedo = true;
            if (designer == null) return;

            // Canvas shrinking stays off for the whole drag and is turned back on in
            // DragCompleted.
            DynamicCanvas.CanShrink = false;

            parentCanvas = VisualTreeHelper.GetParent(designer) as Canvas;
            if (parentCanvas == null) return;

            // Widths and heights below 1 are taken as 1.
            double width = designer.Width < 1.0 ? 1.0 : designer.Width;
            double height = designer.Height < 1.0 ? 1.0 : designer.Height;

            Point startPointRelativeToCanvas = Mouse.GetPosition(parentCanvas);
            // The pivot in canvas coordinates, e.g. width 200 and origin X 0.5 give 100 along the
            // width.
            startPoint = designer.TranslatePoint(
                new Point(width * designer.RenderTransformOrigin.X, height * designer.RenderTransformOrigin.Y),
                parentCanvas);

            // The vector from the pivot to the mouse at drag start, which every later angle is
            // measured against.
            startVector = Point.Subtract(startPointRelativeToCanvas, startPoint);

            rotateTransform = (((TransformGroup)designer.RenderTransform).Children[0] as RotateTransform);
            if (rotateTransform == null)
            {
                ((TransformGroup)designer.RenderTransform).Children.Insert(0, new RotateTransform(0));
                initialAngle = 0;
                return;
            }
            initialAngle = rotateTransform.Angle;
        }

        private void RotateThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            double angle;
            Vector deltaVector;
            if (designer == null) return;

            if (parentCanvas == null) return;

            Point currentPoint = Mouse.GetPosition(parentCanvas);
            deltaVector = Point.Subtract(currentPoint, startPoint);

            // A signed angle in degrees between the start and current vectors, measured from the
            // drag start and not summed over deltas.
            angle = Vector.AngleBetween(startVector, deltaVector);

            RotateTransform rotate = (((TransformGroup)designer.RenderTransform).Children[0] as RotateTransform);
            (designer.Tag as AbstractGObjectWithActionRotatable).GAngle.DisplayAngle.InUndoRedo = true;
            ((AbstractGObjectWithActionRotatable)designer.Tag).GAngle.DoubleAngle = initialAngle + Math.Round(angle, 0);
            rotate.Angle = ((AbstractGObjectWithActionRotatable)designer.Tag).GAngle.DoubleAngle;
            (designer.Tag as AbstractGObjectWithActionRotatable).GAngle.DisplayAngle.InUndoRedo = false;
            (designer.Tag as AbstractGObjectWithActionRotatable).SetChanged("DoubleAngle");
            designer.InvalidateMeasure();

            // A static event, so subscribers for every thumb hear each delta and the drag end.
            if (AdjustPanelEvent != null)
            {
                AdjustPanelEvent();
            }
        }

        private void RotateThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            System.Collections.Generic.List<object> values;

            if (designer.DataContext is GView)
            {
                GView gView = (GView)designer.DataContext;
                values = new System.Collections.Generic.List<object>();
                // The undo entry holds only the angle from before the drag.
                values.Add(initialAngle);
                gView.CreateThumbUndoRedo(rotateObject, values, this);
            }

            rotateObject.GAngle.Angle.InUndoRedo = false;
            DynamicCanvas.CanShrink = true;

            if (AdjustPanelEvent != null)
            {
                AdjustPanelEvent();
            }
        }

#if false // repeat of RotateThumb.2.cs
        /// <summary>
        /// Updates the position of the center marker
        /// </summary>
        public void UpdatePosition()
        {
            if (rotateObject == null)
                return;

            double zoom = ((ResizeRotateChrome)this.TemplatedParent).ZoomLevel;


            double width = rotateObject.Size._Width < 1.0 ? 1.0 : rotateObject.Size._Width;
            double height = rotateObject.Size._Height < 1.0 ? 1.0 : rotateObject.Size._Height;
            // Below zoom 1 the marker canvas gets extra downward offset, e.g. zoom 0.5 gives 0.5
            // and 2.5 units more.
            double thumbSize = zoom < 1.0 ? 1.0 - zoom : 0.0;

            // CenterX and CenterY are scaled by the size, e.g. 0.5 times 200 gives 100.
            X = rotateObject.CenterMarker.CenterX * width;
            Y = rotateObject.CenterMarker.CenterY * height - 20.0 * zoom;

            // With zoom 2, CenterY 0.5 and height 100, Y is 50 - 40 = 10 and the offset is 4.5.
            ttCenter.X = (X - 1.0) / zoom;
            ttCenter.Y = (Y - 1.0) / zoom;

            ((TransformGroup)this.RenderTransform).Children[0] = ttCenter;
            TranslateTransform translateTansf = new TranslateTransform(ttCenter.X, (Y + 5 * thumbSize - 1.0) / zoom);

            ((TransformGroup)canvas.RenderTransform).Children[0] = translateTansf;
        }
#endif
        /// <summary>
        /// Determines whether to show the center marker
        /// </summary>
        private void UpdateObject()
        {
            if (rotateObject == null)
                return;

            if (centerMarker.Visible)
            {
                this.Visibility = Visibility.Visible;
                canvas.Opacity = 1;
            }
            else
            {
                this.Visibility = Visibility.Hidden;
                // The marker canvas is faded out rather than hidden, so it stays in the visual
                // tree.
                canvas.Opacity = 0;
            }
            canvas.Background = System.Windows.Media.Brushes.Azure;
        }

#if false // repeat of RotateThumb.2.cs
        /// <summary>
        /// Processes property changed events.
        /// </summary>
        /// <param name="obj">Object that triggers the event.</param>
        /// <param name="e">Event arguments.</param>
        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            if (obj == (object)centerMarker)
            {
                // Other marker properties are ignored.
                if (e.PropertyName == "CenterX" || e.PropertyName == "CenterY" || e.PropertyName == "LocationValue")
                {
                    UpdatePosition();
                }
                else if (e.PropertyName == "Visible")
                {
                    UpdateObject();
                }
                return;
            }

            if (obj == (object)rotateObject.Size)
            {
                UpdatePosition();
                return;
            }

            // The chrome matters here only for its zoom level.
            if (e.PropertyName == "ZoomLevel")
            {
                UpdatePosition();
            }
        }
#endif
    }
}
