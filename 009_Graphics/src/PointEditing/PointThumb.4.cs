/*
 * Moves one point of a line, polyline or polygon while its thumb is dragged, scaling the drag by
 * the chrome's zoom before passing it to DragPoint. With Alt held, a line's free end snaps to a
 * horizontal, vertical or 45-degree line through the line's start. Under Alt, the last point of a
 * polyline or polygon goes to a projected position instead.
 */
using System;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics;
using Graphics.Objects.Properties;
using Graphics.Objects;
using WPFHelpers.Collections;

namespace PointEditing
{
    internal partial class PointThumb : Graphics.Objects.Thumbs.ControlThumb, IDisposable
    {
        /// <summary>
        /// Every path marks the event handled, including the early exits for scrolling, a missing
        /// content host and groupings, which are not point-edited here.
        /// </summary>
        private void HandleDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (IsScrolling)
            {
                e.Handled = true;
                return;
            }
            if (ContentHost == null)
            {
                e.Handled = true;
                return;
            }
            if (graphicObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            // The casts throw unless the thumb's parent is templated by a ResizeRotateChrome.
            // Despite its name, deltaY holds the horizontal change.
            double zoom = ((Graphics.Objects.Adorners.ResizeRotateChrome)((FrameworkElement)base.Parent).TemplatedParent).ZoomLevel;
            verticalChange = e.VerticalChange;
            deltaY = e.HorizontalChange;
            if (zoom < 1.0)
            {
                deltaY *= zoom;
                verticalChange *= zoom;
            }
            else
            {
                deltaY /= zoom;
                verticalChange /= zoom;
            }

            // With Alt held, objects other than lines, polylines and polygons get no DragPoint
            // call, though the panel is still adjusted.
            if (!AltPressed)
            {
                DragPoint(deltaY, verticalChange);
            }
            else if (graphicObject is GLine)
            {
                var line = graphicObject as GLine;
                if (line != null)
                {
                    var nodePos = (GPosition)(sender as PointThumb).PositionClone;
                    // Exact equality with the first point tells the start thumb from the end
                    // thumb; only the end is snapped.
                    bool atStart = nodePos.X.Value == line.Points[0]._X && nodePos.Y.Value == line.Points[0]._Y;

                    if (atStart)
                    {
                        DragPoint(deltaY, verticalChange);
                    }
                    else
                    {
                        var P = GetSnappedPoint((Canvas)canvas);
                        // The snapped position is turned into an offset from the current end
                        // point, so DragPoint receives a change, not a position.
                        var xval = P.X - line.Points[1]._X;
                        var yval = P.Y - line.Points[1]._Y;
                        DragPoint(xval, yval);
                    }
                }
            }
            else if (graphicObject is GPolygon || graphicObject is GPolyLine)
            {
                var polyLine = graphicObject as GPolyLine;
                var points = polyLine != null ? polyLine.Points : (graphicObject as GPolygon).Points;
                if (points.Count > 0)
                {
                    var nodePos = (GPosition)(sender as PointThumb).PositionClone;
                    var connPos = points[points.Count - 1];

                    // Only the thumb sitting on the last point is projected; ComputeProjectedPoint
                    // is told whether the object is a polyline.
                    if (nodePos.X.Value == connPos._X && nodePos.Y.Value == connPos._Y)
                    {
                        var P = ComputeProjectedPoint(polyLine != null, (Canvas)canvas);
                        var xval = P.X - connPos.X.Value.Value;
                        var yval = P.Y - connPos.Y.Value.Value;
                        DragPoint(xval, yval);
                    }
                    else
                    {
                        DragPoint(deltaY, verticalChange);
                    }
                }
            }

            ((Graphics.GView)ViewHost).AdjustPanel();
            e.Handled = true;
        }

        /// <summary>
        /// Snaps the mouse position on canvas a to a line through the preview line's start (X1,
        /// Y1).
        /// </summary>
        private Point GetSnappedPoint(Canvas a)
        {
            var P = Mouse.GetPosition(a);
            var conPos = (graphicObject as GLine).GetPreviewObject();
            var XDiff = (int)Math.Abs(P.X - conPos.X1);
            var YDiff = (int)Math.Abs(P.Y - conPos.Y1);
            // Angle in degrees (the constant is 180 over pi), folded into 0..90 by Math.Abs. With
            // the mouse exactly on the start, 0/0 gives NaN, every angle test fails and (X1, P.Y)
            // is returned.
            var angle = Math.Abs(Math.Atan((P.Y - conPos.Y1) / (P.X - conPos.X1)) * 57.29577951308232);

            if (angle >= 30 && angle <= 60)
            {
                double m = 0;
                // The slope is 1 when the X and Y differences share a sign and -1 otherwise, as
                // tan of odd multiples of pi/4 alternates.
                if (conPos.X1 < P.X && conPos.Y1 < P.Y)
                    m = Math.Tan(Math.PI / 4);
                else if (conPos.X1 > P.X && conPos.Y1 < P.Y)
                    m = Math.Tan(3 * Math.PI / 4);
                else if (conPos.X1 > P.X && conPos.Y1 > P.Y)
                    m = Math.Tan(5 * Math.PI / 4);
                else if (conPos.X1 < P.X && conPos.Y1 > P.Y)
                    m = Math.Tan(7 * Math.PI / 4);

                // Keeps the mouse Y and puts X on the diagonal: start (0,0), mouse (10,14) gives
                // about 54.5 degrees, m = 1, result (14,14).
                Point P1 = new Point(conPos.X1 + (P.Y - conPos.Y1) / m, P.Y);
                // Accepted only within one canvas size beyond each edge; otherwise default(Point),
                // which is (0,0), is returned.
                if (P1.Y >= -a.ActualHeight && P1.Y <= a.ActualHeight * 2 && P1.X >= -a.ActualWidth && P1.X <= a.ActualWidth * 2)
                    return new Point(P1.X, P1.Y);
                return default(Point);
            }

            var newX = 0.0;
            var newY = 0.0;
            // Differences are truncated to whole pixels and a tie snaps vertically. Start (0,0),
            // mouse (50,10) gives about 11.3 degrees and result (50,0), with X clamped to
            // -ActualWidth..2*ActualWidth.
            if (XDiff > YDiff)
            {
                if (P.X > 0 && P.X > a.ActualWidth * 2)
                    newX = a.ActualWidth * 2;
                else if (P.X < 0 && P.X < a.ActualWidth * -1)
                    newX = a.ActualWidth * -1;
                else
                    newX = P.X;
                return new Point(newX, conPos.Y1);
            }

            if (P.Y > 0 && P.Y > a.ActualHeight * 2)
                newY = a.ActualHeight * 2;
            else if (P.Y < 0 && P.Y < a.ActualHeight * -1)
                newY = a.ActualHeight * -1;
            else
                newY = P.Y;
            return new Point(conPos.X1, newY);
        }
    }
}
