/*
 * Finishes a point drag on a shape's thumb, moves that point during the drag while holding it near
 * the canvas, and caches the shape's start bounds and the host's transforms. When the drag
 * completes, the code stops the refresh timer and resizes the outermost group. It then
 * recalculates the points and records undo entries inside a compound operation. Finally it clears
 * the undo flags, re-enables canvas shrinking and scroll adjustment, and removes the status
 * adorner. ConstrainPointToCanvas writes the snapped position into the point at PointIndex and
 * commits a preview.
 */
using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;

namespace App.Canvas
{
    internal partial class DragResizeThumb : global::Graphics.Objects.Thumbs.ControlThumb, IDisposable
    {
        private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The timer and its scroll flag are cleared only when a timer exists, and the field is
            // nulled so later checks see no timer.
            if (RefreshTimer != null)
            {
                HasScrollDelta = false;
                RefreshTimer.Dispose();
                RefreshTimer = null;
            }

            // Groups are marked handled and return here, so none of the point, undo or adorner
            // cleanup below runs for them.
            if (TargetObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            // Both casts assume a points object, and any other target type throws
            // InvalidCastException here.
            AbstractGObject target = (AbstractGObject)TargetObject;
            AbstractGObjectWithPoints pointsObject = (AbstractGObjectWithPoints)TargetObject;

            GGrouping group = target.ParentGroup;
            if (group != null)
            {
                // Walks up to the top-level group so the outermost bounds are recomputed and its
                // size and location may change again.
                while (group.ParentGroup != null)
                {
                    group = group.ParentGroup;
                }

                group.UpdateSize();
                group.CanChangeSizeLocation = true;
            }

            pointsObject.StopPreview();
            target.UnregisterEvents();
            pointsObject.RecalculatePoints();
            ApplyResizeAdjust();
            ((AbstractGObjectWithActionRotatable)TargetObject).UpdateTranslateOffset();

            // Polygons and polylines inside a group skip this update, while every other shape, and
            // any shape with no group, gets it.
            if (group == null || !(TargetObject is GPolygon || TargetObject is GPolyLine))
            {
                pointsObject.UpdateLocationAndSize(LeftOffset, TopOffset, true);
                UpdateDraggedPoint(((Collection<GPosition>)pointsObject.Points)[PointIndex]);
            }

            // Events come back only after the recalculation above, which ran while they were
            // unregistered.
            target.RegisterEvents();

            // Undo is recorded only when the host's DataContext is a GView, with arguments in the
            // order point index, body container, footer container, then Border.
            if (((FrameworkElement)HostControl).DataContext is GView)
            {
                GView gView = (GView)((FrameworkElement)HostControl).DataContext;
                gView.BeginCompoundDo();

                List<object> args = new List<object>();
                args.Add(PointIndex);
                args.Add(BodyPropertyContainer);
                args.Add(FooterPropertyContainer);
                args.Add(Border);

                gView.CreateThumbUndoRedo((IGraphicObject)TargetObject, args, this);
                CreateUndoEntries();
                CommitRecords();
                gView.EndCompoundDo();
            }

            // These InUndoRedo flags are reset whether or not undo entries were recorded.
            target.Location.Top.InUndoRedo = false;
            target.Location.Left.InUndoRedo = false;
            target.Size.Width.InUndoRedo = false;
            target.Size.Height.InUndoRedo = false;
            target.Location.DisplayTopTag.InUndoRedo = false;
            target.Location.DisplayLeftTag.InUndoRedo = false;
            target.Size.DisplayWidthTag.InUndoRedo = false;
            target.Size.DisplayHeightTag.InUndoRedo = false;

            DynamicCanvas.CanShrink = true;
            DynamicCanvas.AdjustScroll = true;

            // AdjustParentPanel is queued at Input priority, so it runs after this handler returns
            // rather than inside it.
            base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(AdjustParentPanel));

            if (StatusBar != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer((Visual)canvas);
                if (layer != null)
                {
                    layer.Remove((Adorner)StatusBar);
                }

                StatusBar = null;
            }

            // This cast assumes the host's DataContext is a GView, and it throws otherwise.
            if (TargetObject is GLine)
            {
                ((GView)((FrameworkElement)HostControl).DataContext).Sizing = false;
                ((GView)((FrameworkElement)HostControl).DataContext).Moving = false;
            }
        }

        private void ConstrainPointToCanvas(double offsetX, double offsetY)
        {
            // The zoom scales both the badge offset and the coordinates passed to grid snapping
            // below.
            double zoom = ((ResizeRotateChrome)((FrameworkElement)base.Parent).TemplatedParent).ZoomLevel;

            if (DynamicHost != null)
            {
                ((DynamicCanvas)DynamicHost).ValidatePointPosition(TargetObject as AbstractGObjectWithPoints, PointIndex, ref offsetX, ref offsetY);
            }

            TranslateTransform drag = (TranslateTransform)DragTransform;
            FrameworkElement canvasElement = (FrameworkElement)canvas;

            // Keeps drag.X + offsetX within [-ActualWidth, 2·ActualWidth]. For example, with width
            // 500, drag.X 900 and offsetX 200, offsetX becomes 100 so the total is 1000.
            if (drag.X + offsetX > canvasElement.ActualWidth * 2d)
            {
                offsetX = canvasElement.ActualWidth * 2d - drag.X;
            }
            else if (drag.X + offsetX < -canvasElement.ActualWidth)
            {
                offsetX = -canvasElement.ActualWidth - drag.X;
            }

            if (drag.Y + offsetY > canvasElement.ActualHeight * 2d)
            {
                offsetY = canvasElement.ActualHeight * 2d - drag.Y;
            }
            else if (drag.Y + offsetY < -canvasElement.ActualHeight)
            {
                offsetY = -canvasElement.ActualHeight - drag.Y;
            }

            // The thumb's first transform child moves by the offset, and the badge follows at
            // 2/zoom, which is 1 unit at zoom 2.
            TranslateTransform thumbTranslate = (TranslateTransform)((TransformGroup)base.RenderTransform).Children[0];
            Point position = new Point(thumbTranslate.X + offsetX, thumbTranslate.Y + offsetY);
            thumbTranslate.X = position.X;
            thumbTranslate.Y = position.Y;

            TranslateTransform badgeTranslate = (TranslateTransform)((TransformGroup)((UIElement)Badge).RenderTransform).Children[0];
            badgeTranslate.X = position.X + 2d / zoom;
            badgeTranslate.Y = position.Y + 2d / zoom;

            AbstractGObjectWithPoints pointsObject = (AbstractGObjectWithPoints)TargetObject;
            // The position is scaled by zoom, shifted by 2 and by the shape's left and top, then
            // snapped, and the result becomes both the drag transform and the point's raw
            // coordinates.
            Point snapped = view.SnapPointToGrid(new Point(position.X * zoom + 2d + pointsObject.Location._Left, position.Y * zoom + 2d + pointsObject.Location._Top));
            drag.X = snapped.X;
            drag.Y = snapped.Y;

            GPosition point = ((Collection<GPosition>)pointsObject.Points)[PointIndex];
            point._X = drag.X;
            point._Y = drag.Y;

            // Points are recalculated from the updated raw coordinates before the preview is
            // committed.
            pointsObject.RecalculatePoints();
            CommitPreview();
        }

        private void CacheBounds()
        {
            // Start values for top, left, height point and width point are taken from the shape's
            // getters.
            AbstractGObjectWithPoints pointsObject = (AbstractGObjectWithPoints)TargetObject;
            StartTop = pointsObject.getTop();
            StartLeft = pointsObject.getLeft();
            StartHeightPoint = pointsObject.getHeightPoint();
            StartWidthPoint = pointsObject.getWidthPoint();
        }

        private void CaptureTransformState()
        {
            UIElement host = (UIElement)HostControl;
            ResizeScale = host.RenderTransformOrigin;

            // In a TransformGroup, child 0 is read as the rotation and child 1 as the translation,
            // and Border holds a clone so later moves leave it unchanged.
            if (host.RenderTransform is TransformGroup transformGroup)
            {
                Label = transformGroup.Children[0] as RotateTransform;
                MoveTransform = transformGroup.Children[1] as TranslateTransform;
                Border = ((TranslateTransform)MoveTransform).Clone();
            }
            else
            {
                Label = host.RenderTransform as RotateTransform;
            }

            if (Label != null)
            {
                // Degrees become radians, so 90 gives π/2, and Angle is 0 when there is no
                // rotation.
                Angle = ((RotateTransform)Label).Angle * Math.PI / 180d;
            }
            else
            {
                Angle = 0d;
            }
        }
    }
}
