/*
 * Handles drag updates for a thumb on a graphic object's resize/rotate chrome and turns mouse
 * deltas into point moves through DragAndSnapPoint. Deltas are first scaled by the chrome's zoom
 * level. With Alt held, dragging a line's end point is held to a horizontal, vertical or diagonal
 * direction from its start through ClipPointToCanvas. Dragging the last point of a polygon or
 * polyline with Alt places it at the result of ComputeSnapPoint, and other points move by the
 * plain delta. After a move the view's panel is adjusted.
 */
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using WPFHelpers.Collections;


namespace App.Graphics.Thumbs;
    internal partial class DraggableThumb : ControlThumb, IDisposable
    {
        /// <summary>
        /// Runs repeatedly during a drag, and every path sets Handled.
        /// </summary>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // An ongoing movement, an unset data context or a group cancels this delta without
            // moving anything.
            if (HasMovement || DataContextControl == null || GraphicObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            // The casts assume the thumb sits inside the chrome's template, reached through its
            // parent's templated parent.
            var        shape        = (ResizeRotateChrome)((FrameworkElement)this.Parent).TemplatedParent;
            var        thumb        = sender as DraggableThumb;
            double     zoomFactor   = 0;

            zoomFactor   = shape.ZoomLevel;

            // DeltaX takes the vertical change and DeltaY the horizontal one, so the
            // DragAndSnapPoint(DeltaY, DeltaX) calls below pass the horizontal change first.
            DeltaX = e.VerticalChange;
            DeltaY = e.HorizontalChange;

            // Both branches shrink the delta when zoom is not 1: at zoom 0.5 or at zoom 2, a 10
            // pixel move becomes 5.
            if (zoomFactor < 1)
            {
                DeltaY *= zoomFactor;
                DeltaX *= zoomFactor;
            }
            else
            {
                DeltaY /= zoomFactor;
                DeltaX /= zoomFactor;
            }

            // Without Alt every object type gets the plain delta. With Alt only lines, polygons
            // and polylines are handled, so other types don't move.
            if (!IsAltPressed)
            {
                DragAndSnapPoint(DeltaY, DeltaX);
            }
            else if (GraphicObject is GLine)
            {
                var line     = GraphicObject as GLine;
                if (line != null)
                {
                    // ActiveSession holds the dragged point, and comparing it with the first point
                    // tells whether the start or the end is being dragged.
                    var  position = (GPosition)thumb.ActiveSession;
                    bool isStart  = position.X.Value == line.Points[0]._X && position.Y.Value == line.Points[0]._Y;
                    if (isStart)
                    {
                        DragAndSnapPoint(DeltaY, DeltaX);
                    }
                    else
                    {
                        // The end point is constrained relative to the start, and the offset is
                        // measured from the current end point, so DragAndSnapPoint moves it onto
                        // the constrained position.
                        var p        = ClipPointToCanvas(canvas);
                        double ofX   = p.X - (isStart ? line.Points[0]._X : line.Points[1]._X);
                        double ofY   = p.Y - (isStart ? line.Points[0]._Y : line.Points[1]._Y);
                        DragAndSnapPoint(ofX, ofY);
                    }
                }
            }
            else if (GraphicObject is GPolygon || GraphicObject is GPolyLine)
            {
                var polyLine = GraphicObject as GPolyLine;
                PHIObservableCollectionWpf<GPosition> l;
                if (polyLine != null)
                {
                    l = polyLine.Points;
                }
                else
                {
                    l = (GraphicObject as GPolygon).Points;
                }

                // An empty point list moves nothing.
                if (l.Count > 0)
                {
                    var position = (GPosition)thumb.ActiveSession;
                    var last     = l[l.Count - 1];
                    // Only the last point gets the snapped position, and ComputeSnapPoint is told
                    // whether the object is a polyline.
                    if (position.X.Value == last._X && position.Y.Value == last._Y)
                    {
                        var po     = ComputeSnapPoint(polyLine != null, canvas);
                        double ofX = po.X - last.X.Value.Value;
                        double ofY = po.Y - last.Y.Value.Value;
                        DragAndSnapPoint(ofX, ofY);
                    }
                    else
                    {
                        DragAndSnapPoint(DeltaY, DeltaX);
                    }
                }
            }

            ((GView)view).AdjustPanel();
            e.Handled = true;
        }

        /// <summary>
        /// Returns the Alt-drag target for a line's end point: the mouse position in canvas
        /// coordinates, pulled onto a diagonal, horizontal or vertical through the start of the
        /// preview line.
        /// </summary>
        private Point ClipPointToCanvas(System.Windows.Controls.Canvas canvas)
        {
            Point _point = Mouse.GetPosition(canvas);

            Line line = (GraphicObject as GLine).GetPreviewObject();
            // dx and dy are truncated to whole pixels and only choose between horizontal and
            // vertical below, with a tie going to vertical.
            int dx = (int)Math.Abs(_point.X - line.X1);
            int dy = (int)Math.Abs(_point.Y - line.Y1);

            // Arctangent of the slope ratio times 180/π gives the angle in degrees, folded into
            // 0–90 by Math.Abs. A vertical move divides by zero and yields 90 degrees, which falls
            // to the axis snap below.
            double angle = Math.Abs(Math.Atan((_point.Y - line.Y1) / (_point.X - line.X1)) * 57.29577951308232);

            // Angles from 30 to 60 degrees snap to the diagonal in the mouse's quadrant around the
            // start. The tangents give slope 1 when X and Y both grow or both shrink, and -1
            // otherwise.
            if (angle >= 30 && angle <= 60)
            {
                double _p = 0;
                if (line.X1 < _point.X && line.Y1 < _point.Y)
                {
                    _p = Math.Tan(0.7853981633974483);
                }
                else if (line.X1 > _point.X && line.Y1 < _point.Y)
                {
                    _p = Math.Tan(2.356194490192345);
                }
                else if (line.X1 > _point.X && line.Y1 > _point.Y)
                {
                    _p = Math.Tan(3.9269908169872414);
                }
                else if (line.X1 < _point.X && line.Y1 > _point.Y)
                {
                    _p = Math.Tan(5.497787143782138);
                }

                // The diagonal point keeps the mouse Y and solves for X. For example, start (0,0)
                // and mouse (10,8) give an angle of about 38.7, slope 1 and point (8,8).
                var point = new Point(line.X1 + (_point.Y - line.Y1) / _p, _point.Y);
                // A diagonal point outside the band from minus one to two canvas sizes is not
                // clamped but replaced by default(Point), which is (0,0).
                if (point.Y >= -canvas.ActualHeight && point.Y <= canvas.ActualHeight * 2 &&
                    point.X >= -canvas.ActualWidth && point.X <= canvas.ActualWidth * 2)
                {
                    return new Point(point.X, point.Y);
                }
                return default(Point);
            }

            // Otherwise the larger offset picks the axis. A mostly horizontal move keeps the
            // start's Y and clamps X to between -ActualWidth and twice ActualWidth.
            if (dx > dy)
            {
                double _x = _point.X;
                if (_point.X > canvas.ActualWidth * 2)
                {
                    _x = canvas.ActualWidth * 2;
                }
                else if (_point.X < -canvas.ActualWidth)
                {
                    _x = -canvas.ActualWidth;
                }
                return new Point(_x, line.Y1);
            }

            // A mostly vertical move keeps the start's X and clamps Y the same way, using
            // ActualHeight.
            double _y = _point.Y;
            if (_point.Y > canvas.ActualHeight * 2)
            {
                _y = canvas.ActualHeight * 2;
            }
            else if (_point.Y < -canvas.ActualHeight)
            {
                _y = -canvas.ActualHeight;
            }
            return new Point(line.X1, _y);
        }
    }
