/*
 * A WPF thumb that lets the user drag the rotation center marker of a rotatable graphic object,
 * which it finds through the Tag of its ContentControl DataContext. On load it subscribes to
 * property changes of the marker, the object's size and the chrome, then positions itself and a
 * sibling ellipse from the marker's normalized center. During a drag, pointer deltas and a 100 ms
 * auto-scroll timer both accumulate into X and Y, which are written back to the marker as
 * fractions of the object's size. On completion the object is reset to its drag-start clone, an
 * undo entry is recorded, and the whole drag is replayed as one delta inside the compound undo.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WPFHelpers.Utils;
using Graphics.Controls;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;


namespace Graphics.Objects.Thumbs
{
    public class CenterThumb : Thumb
    {
        /// <summary>
        /// Rotation of the content at drag start, in radians, used to turn scroll steps into the
        /// object's local frame.
        /// </summary>
        private double _startAngle;
        private Adorner _adorner;
        private ContentControl _content;
        private Canvas _canvas;
        private GView _gView;
        private AbstractGObjectWithActionRotatable _component;
        /// <summary>
        /// Snapshot taken at drag start; DragCompleted restores the marker and translate offsets
        /// from it before replaying the drag.
        /// </summary>
        private AbstractGObjectWithActionRotatable _componentClone;
        private TranslateTransform _centerMarkerTr;
        /// <summary>
        /// Marker position in unzoomed object coordinates, accumulated by both UpdatePosition
        /// overloads.
        /// </summary>
        private double X;
        private double Y;
        /// <summary>
        /// Together with _oldAngle and cmOld, these are the pre-drag values handed to
        /// CreateThumbUndoRedo.
        /// </summary>
        private double _oldTransAngle;
        private double _oldAngle;
        private GCenterMarker cmOld;
        private GCenterMarker centerMarker;
        private Shape _centerMark;
        /// <summary>
        /// Drag start in canvas coordinates; DragCompleted converts it to window coordinates to
        /// compute the total delta.
        /// </summary>
        private Point _start;
        private Point _end;
        private Timer _timer;
        protected OnMouseWhile MouseWhile;
        /// <summary>
        /// True when the last timer tick scrolled the view; DragDelta ignores pointer deltas while
        /// it is set so the two paths do not both move the marker.
        /// </summary>
        private bool _isScroll;

        protected delegate void OnMouseWhile();

        public CenterThumb()
        {
            _centerMarkerTr = new TranslateTransform();
            this.DragStarted += CenterThumb_DragStarted;
            this.DragDelta += CenterThumb_DragDelta;
            this.DragCompleted += CenterThumb_DragCompleted;
            this.Loaded += CenterThumb_Loaded;
        }

        private void CenterThumb_Loaded(object sender, RoutedEventArgs e)
        {
            // Objects whose Tag is not rotatable get a hidden thumb, and no subscriptions are
            // made.
            if (this.DataContext is ContentControl content)
            {
                if (content.Tag is not AbstractGObjectWithActionRotatable gObject)
                {
                    Visibility = Visibility.Hidden;
                    e.Handled = true;
                    return;
                }

                _component = gObject;
                centerMarker = _component.CenterMarker;
                if (centerMarker != null)
                    centerMarker.RegisterOnPropertyChanged(ProcessPropertyChanged);

                _component.Size.RegisterOnPropertyChanged(ProcessPropertyChanged);

                // The ellipse sibling named CenterMarker is the visible mark; the thumb itself is
                // moved alongside it.
                if (VisualParent is Grid grid && grid.FindName("CenterMarker") != null)
                    _centerMark = (Ellipse)grid.FindName("CenterMarker");

                UpdatePosition();
                UpdateMarkVisibility();

                if (TemplatedParent is ResizeRotateChrome parent)
                    parent.RegisterOnPropertyChanged(ProcessPropertyChanged);
            }
        }

        private void CenterThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            _content = DataContext as ContentControl;
            _component = _content.Tag as AbstractGObjectWithActionRotatable;
            _canvas = _content.Parent as Canvas;
            // Kept in canvas coordinates so that scrolling during the drag is included.
            _start = Mouse.GetPosition(_canvas);

            _gView = UIHelper.FindVisualAncestorByType<GView>(_canvas);

            // Cloned before any change so undo can restore the marker as it was.
            cmOld = _component.CenterMarker.Clone() as GCenterMarker;

            _oldTransAngle = _component.GAngle.TranslateOffsetX;
            _oldAngle = _component.GAngle.TranslateOffsetY;

            MouseWhile = DesignerMouseWhile;
            _timer = new Timer(MouseTimerCallback);
            // Due time 0 and period 100 ms: the edge check runs immediately and then ten times a
            // second until DragCompleted disposes the timer.
            _timer.Change(0, 100);
            // Stops the canvas from shrinking while the marker is moved; DragCompleted sets it
            // back to true.
            Graphics.Controls.DynamicCanvas.CanShrink = false;

            if (_content == null)
                return;

            if (_content.DataContext is GView view)
            {
                // A compound is opened only if none is already active, so an outer compound is not
                // nested.
                if (!view.IsCompoundindDo)
                    view.BeginCompoundDo();
            }

            _componentClone = _component.Clone() as AbstractGObjectWithActionRotatable;

            _canvas = VisualTreeHelper.GetParent(_content) as Canvas;

            if (_canvas is null)
                return;

            RotateTransform rt = null;
            // The rotation is expected as the first child of a TransformGroup or as the whole
            // RenderTransform; any other shape leaves _startAngle at 0.
            if (_content.RenderTransform is TransformGroup group)
                rt = group.Children[0] as RotateTransform;
            else
                rt = _content.RenderTransform as RotateTransform;

            if (rt is null)
            {
                _startAngle = 0;
                return;
            }

            // Degrees to radians, e.g. 90 becomes π/2 for the Math.Cos and Math.Sin calls in
            // DesignerMouseWhile.
            _startAngle = rt.Angle * Math.PI / 180;
        }

        private void MouseTimerCallback(object a)
        {
            // The timer fires on a thread-pool thread, so the work is marshalled synchronously to
            // the UI thread that owns the visuals.
            Dispatcher.Invoke(MouseWhile);
        }

        private void DesignerMouseWhile()
        {
            double wDif = 0;
            double hDif = 0;

            if (_gView == null)
                return;

            ViewEdge edge = _gView.GetCurrentScrollViewerEdge(true);

            // When opposite edges are both reported, the later checks win: right over left and top
            // over bottom.
            bool right = ((edge & ViewEdge.Right) == ViewEdge.Right);
            bool left = ((edge & ViewEdge.Left) == ViewEdge.Left);
            bool bottom = ((edge & ViewEdge.Bottom) == ViewEdge.Bottom);
            bool top = ((edge & ViewEdge.Top) == ViewEdge.Top);

            if (left)
                wDif = -_gView.ScrollMovementLimit * _gView.ResizeMultiplier;
            if (right)
                wDif = _gView.ScrollMovementLimit * _gView.ResizeMultiplier;

            if (bottom)
                hDif = _gView.ScrollMovementLimit * _gView.ResizeMultiplier;

            if (top)
                hDif = -_gView.ScrollMovementLimit * _gView.ResizeMultiplier;

            _isScroll = wDif != 0 || hDif != 0;

            if (!_isScroll)
                return;

            double zoomMultiplier = (TemplatedParent as ResizeRotateChrome).ZoomLevel;

            // Both branches shrink the step for zoom away from 1, e.g. a 20 step becomes 10 at
            // zoom 0.5 and also at zoom 2.
            if (zoomMultiplier < 1)
            {
                wDif *= zoomMultiplier;
                hDif *= zoomMultiplier;
            }
            else
            {
                wDif /= zoomMultiplier;
                hDif /= zoomMultiplier;
            }

            //calculate new position of center mark
            double cos = Math.Cos(_startAngle);
            double sin = Math.Sin(_startAngle);
            // Rotates the screen step by minus the start angle into object space; at 90 degrees,
            // wDif 10 and hDif 0 give width 0 and height -10.
            double width = cos * wDif + sin * hDif;
            double height = sin * -wDif + cos * hDif;

            UpdatePosition(width, height);
            _component.CenterMarker._Left = X;
            _component.CenterMarker._Top = Y;

            // The divisor is at least 1, so a zero or sub-unit size cannot divide by zero; X 50
            // over width 200 gives CenterX 0.25.
            double theta = _component.Size._Width >= 1 ? _component.Size._Width : 1;
            double theta1 = _component.Size._Height >= 1 ? _component.Size._Height : 1;

            _component.CenterMarker.CenterX = X / theta;
            _component.CenterMarker.CenterY = Y / theta1;
            // Clearing PositionCenter marks the center as user placed rather than computed.
            _component.CenterMarker.PositionCenter = false;

            InvalidateMeasure();
            InvalidateArrange();

            _component.UpdateRotatedCenter(_content.RenderTransformOrigin.X, _content.RenderTransformOrigin.Y);
            _component.UpdateObjectCenter();

            _gView.AdjustPanel();
            // Scrolls the viewer by the same step, truncated to whole pixels, so the marker tracks
            // the moving view.
            _gView.UpdateScrollViewerOffset((int)wDif, (int)hDif, ViewEdge.None);
        }

        private void CenterThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (_component == null)
                return;
            if (_gView == null)
                return;

            if (_isScroll)
            {
                e.Handled = true;
                return;
            }

            if (_content == null)
                return;

            double zoomPercent = (TemplatedParent as ResizeRotateChrome).ZoomLevel;

            // Pointer deltas are scaled up by zoom, e.g. a change of 5 at zoom 2 moves X by 10.
            double wDif = e.HorizontalChange * zoomPercent;
            double hDif = e.VerticalChange * zoomPercent;

            UpdatePosition(wDif, hDif);

            _component.CenterMarker._Left = X;
            _component.CenterMarker._Top = Y;

            double theta = _component.Size._Width >= 1 ? _component.Size._Width : 1;
            double theta1 = _component.Size._Height >= 1 ? _component.Size._Height : 1;

            // Stores the position as fractions of the size, with the same divisor floor of 1 as
            // the timer path, so the marker keeps its relative place when the object is resized.
            _component.CenterMarker.CenterX = _component.CenterMarker._Left / theta;
            _component.CenterMarker.CenterY = _component.CenterMarker._Top / theta1;
            _component.CenterMarker.PositionCenter = false;

            InvalidateMeasure();
            InvalidateArrange();
            _component.UpdateRotatedCenter(_content.RenderTransformOrigin.X, _content.RenderTransformOrigin.Y);
            _component.UpdateObjectCenter();

            _gView.AdjustPanel();

            // Marks the event handled so the delta is not also processed by parent handlers.
            e.Handled = true;
        }

        private void CenterThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            if (_component == null)
                return;

            if (_timer != null)
            {
                // Cleared first so the replayed DragDelta below is not skipped by the auto-scroll
                // check.
                _isScroll = false;
                _timer.Dispose();
                _timer = null;
                Window window = Window.GetWindow(this);
                _end = Mouse.GetPosition(window);
                // Both points must be in window coordinates before subtracting; _start is still in
                // canvas coordinates until here.
                if (_canvas != null && window != null)
                    _start = _canvas.TranslatePoint(_start, window);
                centerMarker.PositionCenter = false;

                if (_content != null)
                {
                    if (_content.DataContext is GView view)
                    {
                        List<object> vals = new();
                        vals.Add(cmOld);
                        vals.Add(_oldTransAngle);
                        vals.Add(_oldAngle);
                        // Records the pre-drag marker and offsets before the object is rewound and
                        // the drag replayed.
                        view.CreateThumbUndoRedo(_component, vals, this);

                        DragDeltaEventArgs delta = new DragDeltaEventArgs(_end.X - _start.X, _end.Y - _start.Y);
                        double angle = _component.GAngle.DoubleAngle;

                        _component.GAngle.TranslateOffsetX = _componentClone.GAngle.TranslateOffsetX;
                        _component.GAngle.TranslateOffsetY = _componentClone.GAngle.TranslateOffsetY;
                        _component.CenterMarker._Left = _componentClone.CenterMarker._Left;
                        _component.CenterMarker._Top = _componentClone.CenterMarker._Top;
                        _component.CenterMarker.CenterX = _componentClone.CenterMarker.CenterX;
                        _component.CenterMarker.CenterY = _componentClone.CenterMarker.CenterY;
                        _component.CenterMarker.PositionCenter = _componentClone.CenterMarker.PositionCenter;

                        _component.UpdateObjectCenter();
                        _component.UpdateObjectTranslateTransform();
                        // The angle is zeroed during the replay and restored afterwards, so the
                        // updates run as for an unrotated object.
                        _component.GAngle.DoubleAngle = 0;

                        UpdatePosition();
                        // Replays the entire drag as one delta from the restored clone state,
                        // applying the final marker position in a single step.
                        CenterThumb_DragDelta(sender, delta);
                        _component.GAngle.DoubleAngle = angle;

                        if (view.IsCompoundindDo)
                            view.EndCompoundDo();

                        // Queued at Input priority so the panel is adjusted again after pending
                        // layout work.
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input,
                            new Action(() => _gView.AdjustPanel()));
                    }

                    if (_adorner != null)
                    {
                        AdornerLayer layer = AdornerLayer.GetAdornerLayer(_canvas);

                        if (layer is not null)
                            layer.Remove(_adorner);

                        // Clear the adorner variable.
                        _adorner = null;
                    }
                }
            }

            // AdjustScroll is set as well as CanShrink, even when the drag had no timer to stop.
            Graphics.Controls.DynamicCanvas.CanShrink = true;
            Graphics.Controls.DynamicCanvas.AdjustScroll = true;
        }

        public void UpdatePosition()
        {
            try
            {
                if (_component == null)
                    return;

                if (_component.Component.DataContext == null)
                    return;

                if (_component.CenterMarker == null)
                    return;

                double zoomMultiplier = 1;

                if (TemplatedParent is ResizeRotateChrome)
                    zoomMultiplier = (TemplatedParent as ResizeRotateChrome).ZoomLevel;

                // Rebuilds X and Y from the normalized center, e.g. CenterX 0.5 on width 100 gives
                // X 50.
                X = _component.CenterMarker.CenterX * _component.Size._Width;
                Y = _component.CenterMarker.CenterY * _component.Size._Height;

                // The thumb is offset by -1 and the ellipse by +1 before dividing by zoom, so they
                // are placed 2 units apart at zoom 1.
                _centerMarkerTr.X = (X - 1) / zoomMultiplier;
                _centerMarkerTr.Y = (Y - 1) / zoomMultiplier;

                // Overwrites the first child of each TransformGroup, which is treated as the
                // translation slot.
                if (RenderTransform is TransformGroup tran1)
                    tran1.Children[0] = _centerMarkerTr;

                if (_centerMark is Ellipse @ellipse)
                    ((TransformGroup)@ellipse.RenderTransform).Children[0] = new TranslateTransform((X + 1) / zoomMultiplier, (Y + 1) / zoomMultiplier);
            }
            catch (InvalidOperationException)
            {

            }
        }

        private void UpdateMarkVisibility()
        {
            if (_component == null)
                return;

            // The thumb is hidden and the ellipse made fully transparent when there is no marker
            // or it is not Visible.
            Visibility = centerMarker != null && centerMarker.Visible ? Visibility.Visible : Visibility.Hidden;
            _centerMark.Opacity = centerMarker == null ? 0 : centerMarker.Visible ? 1 : 0;
        }

        /// <summary>
        /// The parameters shadow the fields, so the increments are applied to this.X and this.Y.
        /// </summary>
        public void UpdatePosition(double X, double Y)
        {
            if (_component == null)
                return;
            double zoomMultiplier = (TemplatedParent as ResizeRotateChrome).ZoomLevel;

            Canvas topCanvas = (_component.Component.DataContext as GView).topCanvas;
            Point mouse = Mouse.GetPosition(topCanvas);

            // Increments are accepted only while the pointer lies within one canvas size beyond
            // each side, e.g. X from -800 to 1600 for an 800-wide canvas; otherwise only the
            // transforms are refreshed.
            if (mouse.X >= -topCanvas.ActualWidth && mouse.X <= topCanvas.ActualWidth * 2
                && mouse.Y >= -topCanvas.ActualHeight && mouse.Y <= topCanvas.ActualHeight * 2)
            {
                this.X += X;
                this.Y += Y;
            }

            _centerMarkerTr.X = (this.X - 1) / zoomMultiplier;
            _centerMarkerTr.Y = (this.Y - 1) / zoomMultiplier;

            if (RenderTransform is TransformGroup tran1)
                tran1.Children[0] = _centerMarkerTr;

            ((TransformGroup)_centerMark.RenderTransform).Children[0] = new TranslateTransform((this.X + 1) / zoomMultiplier, (this.Y + 1) / zoomMultiplier);
        }

        protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Outside a drag, changes from anything but the marker reposition only for size
            // changes or a ZoomLevel change.
            if (!IsDragging && obj != centerMarker)
            {
                if (obj == _component.Size || e.PropertyName == "ZoomLevel")
                    UpdatePosition();
                return;
            }

            // During a drag, or for marker changes, only these names trigger repositioning;
            // Visible updates visibility, and other names are ignored.
            if (e.PropertyName == "CenterX" || e.PropertyName == "CenterY" || e.PropertyName == "LocationValue")
            {
                UpdatePosition();
                return;
            }

            if (e.PropertyName == "Visible")
                UpdateMarkVisibility();
        }
    }
}
