/*
 * Handles drag steps of a resize thumb on a canvas object. It scales the raw drag offsets by the
 * chrome's zoom level, passes them or a snapped offset to ConstrainPointToCanvas, and then
 * refreshes the view's panel. In constrained mode, a line's non-first endpoint snaps to a
 * horizontal, vertical or 45-degree direction from the line's start. A polygon or polyline's last
 * vertex is instead moved towards ComputeAnchorPoint. The snap reads the live mouse position, so
 * it follows the pointer at the moment of each event.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using WPFHelpers.Collections;

namespace App.Canvas
{
    internal partial class DragResizeThumb : ControlThumb, IDisposable
    {
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            // Drag steps are swallowed while a scroll delta is pending, so nothing moves or is
            // redrawn.
            if (HasScrollDelta)
            {
                e.Handled = true;
                return;
            }

            // Groupings are never reshaped by this thumb, and nothing can move without a host
            // control.
            if (HostControl == null || TargetObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            // The zoom comes from the ResizeRotateChrome that templates this thumb's parent, so
            // the thumb must sit inside that chrome.
            var zoomRatio = ((ResizeRotateChrome)((FrameworkElement)base.Parent).TemplatedParent).ZoomLevel;
            HeightDelta = e.VerticalChange;
            WidthDelta = e.HorizontalChange;
            // Both branches shrink the offset. At zoom 0.5, a 10-pixel change becomes 5. At zoom
            // 2, it also becomes 5.
            if (zoomRatio < 1)
            {
                WidthDelta *= zoomRatio;
                HeightDelta *= zoomRatio;
            }
            else
            {
                WidthDelta /= zoomRatio;
                HeightDelta /= zoomRatio;
            }

            if (!IsConstrainedDrag)
            {
                // Unconstrained drags apply the scaled offsets as they are, for any object type.
                ConstrainPointToCanvas(WidthDelta, HeightDelta);
            }
            else if (TargetObject is GLine)
            {
                var gLine = TargetObject as GLine;
                if (gLine != null)
                {
                    var thumb = sender as DragResizeThumb;
                    var position = thumb.BodyPropertyContainer;
                    // The thumb is taken as the first endpoint when its position exactly matches
                    // Points[0].
                    bool isFirstPoint = position.X.Value == gLine.Points[0]._X && position.Y.Value == gLine.Points[0]._Y;

                    if (isFirstPoint)
                    {
                        // The first endpoint moves freely even in constrained mode.
                        ConstrainPointToCanvas(WidthDelta, HeightDelta);
                    }
                    else
                    {
                        // This branch runs only when isFirstPoint is false, so the ternaries below
                        // always measure from Points[1]. The offset is then the absolute snapped
                        // position minus the current endpoint.
                        var point_ = ComputeSnapPoint((System.Windows.Controls.Canvas)canvas);
                        double xDiff = point_.X - (isFirstPoint ? gLine.Points[0]._X : gLine.Points[1]._X);
                        double yDiff = point_.Y - (isFirstPoint ? gLine.Points[0]._Y : gLine.Points[1]._Y);
                        ConstrainPointToCanvas(xDiff, yDiff);
                    }
                }
            }
            else if (TargetObject is GPolygon || TargetObject is GPolyLine)
            {
                var polyLine = TargetObject as GPolyLine;
                PHIObservableCollectionWpf<GPosition> points;
                if (polyLine != null)
                    points = polyLine.Points;
                else
                    points = (TargetObject as GPolygon).Points;

                // With an empty point list, nothing is moved, but the panel is still adjusted.
                if (points.Count > 0)
                {
                    var thumb = sender as DragResizeThumb;
                    var position = thumb.BodyPropertyContainer;

                    // Only the thumb sitting exactly on the last vertex is redirected. The flag
                    // tells ComputeAnchorPoint whether the target is a polyline rather than a
                    // polygon.
                    if (position.X.Value == points[^1]._X && position.Y.Value == points[^1]._Y)
                    {
                        var point = ComputeAnchorPoint(polyLine != null, (System.Windows.Controls.Canvas)canvas);
                        double xDiff = point.X - points[^1].X.Value.Value;
                        double yDiff = point.Y - points[^1].Y.Value.Value;
                        ConstrainPointToCanvas(xDiff, yDiff);
                    }
                    else
                    {
                        ConstrainPointToCanvas(WidthDelta, HeightDelta);
                    }
                }
            }

            // This is reached on every path that passes the early returns, including constrained
            // drags of other object types that moved nothing.
            view.AdjustPanel();
            e.Handled = true;
        }

        /// <summary>
        /// Returns an absolute canvas point for the dragged end of the line, derived from the
        /// preview line's start (X1, Y1) and the mouse.
        /// </summary>
        private System.Windows.Point ComputeSnapPoint(System.Windows.Controls.Canvas canvaesGView)
        {
            var mousePostion = Mouse.GetPosition(canvaesGView); //वास्तविक बिंदू
            var obviousLine_ = (TargetObject as GLine).GetPreviewObject();
            var offsetX = (int)Math.Abs(mousePostion.X - obviousLine_.X1);
            var offsetY = (int)Math.Abs(mousePostion.Y - obviousLine_.Y1);
            // Because of the Abs around Atan, the angle ranges from 0 to 90 degrees whatever the
            // quadrant. When the mouse lies on the start point, the angle is NaN, so it falls
            // through to the vertical case.
            var angle = Math.Abs(Math.Atan((mousePostion.Y - obviousLine_.Y1) / (mousePostion.X - obviousLine_.X1)) * (180 / Math.PI));

            // Inside the 30–60 degree band, the point snaps to a diagonal whose slope is +1 or -1,
            // depending on the quadrant.
            if (angle >= 30 && angle <= 60)
            {
                double sh = 0;
                if (obviousLine_.X1 < mousePostion.X && obviousLine_.Y1 < mousePostion.Y)
                    sh = Math.Tan(Math.PI / 4);
                else if (obviousLine_.X1 > mousePostion.X && obviousLine_.Y1 < mousePostion.Y)
                    sh = Math.Tan(3 * Math.PI / 4);
                else if (obviousLine_.X1 > mousePostion.X && obviousLine_.Y1 > mousePostion.Y)
                    sh = Math.Tan(5 * Math.PI / 4);
                else if (obviousLine_.X1 < mousePostion.X && obviousLine_.Y1 > mousePostion.Y)
                    sh = Math.Tan(7 * Math.PI / 4);

                // Mouse Y is kept and X is solved on the diagonal. With a start of (0,0) and the
                // mouse at (40,50), the angle is about 51°, sh is 1, and the result is (50,50).
                var point = new System.Windows.Point(obviousLine_.X1 + (mousePostion.Y - obviousLine_.Y1) / sh, mousePostion.Y);

                if (point.Y >= -canvaesGView.ActualHeight && point.Y <= canvaesGView.ActualHeight * 2
                    && point.X >= -canvaesGView.ActualWidth && point.X <= canvaesGView.ActualWidth * 2)
                    return new System.Windows.Point(point.X, point.Y);

                // A diagonal point outside the band from -size to twice the canvas size gives
                // (0,0).
                return default(System.Windows.Point);
            }

            // Offsets are truncated to whole pixels. A wider move snaps horizontally; ties snap
            // vertically.
            if (offsetX > offsetY)
            {
                double restPonitX;
                // X is clamped to the range from -ActualWidth to 2×ActualWidth, and the line's
                // start Y is kept.
                if (mousePostion.X > 0 && mousePostion.X > canvaesGView.ActualWidth * 2)
                    restPonitX = canvaesGView.ActualWidth * 2;
                else if (mousePostion.X < 0 && mousePostion.X < -canvaesGView.ActualWidth)
                    restPonitX = -canvaesGView.ActualWidth;
                else
                    restPonitX = mousePostion.X;
                return new System.Windows.Point(restPonitX, obviousLine_.Y1);
            }
            else
            {
                double restPonitY;
                // Y is clamped to the range from -ActualHeight to 2×ActualHeight, and the line's
                // start X is kept.
                if (mousePostion.Y > 0 && mousePostion.Y > canvaesGView.ActualHeight * 2)
                    restPonitY = canvaesGView.ActualHeight * 2;
                else if (mousePostion.Y < 0 && mousePostion.Y < -canvaesGView.ActualHeight)
                    restPonitY = -canvaesGView.ActualHeight;
                else
                    restPonitY = mousePostion.Y;
                return new System.Windows.Point(obviousLine_.X1, restPonitY);
            }
        }
    }
}
