/*
 * Finishes a point-thumb drag on a polyline or polygon and computes the snapped position while the
 * drag runs. ComputeSnapPoint reads the mouse position, takes the second-to-last preview point as
 * an anchor, and snaps the moving point to a 45° diagonal or to a horizontal or vertical line.
 * ClampToCanvas keeps that point within one canvas size beyond each edge. OnThumbDragCompleted
 * drops the drag state, rebuilds the object's points and bounds, records one compound undo step,
 * and removes the cached adorner.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Thumbs;

namespace App.Graphics.Thumbs
{
    internal partial class DraggableThumb : ControlThumb, IDisposable
    {
        private Point ComputeSnapPoint(bool isPolyLine, System.Windows.Controls.Canvas canvas)
        {
            // The raw mouse position is used unclamped for the angle test and the diagonal; only
            // the axis-aligned result uses the clamped copy.
            Point movingThumb = Mouse.GetPosition(canvas);

            // The preview geometry is read rather than the committed points, so the snap follows
            // the shape as it is drawn during the drag.
            PointCollection pointsCollection;
            if (isPolyLine)
                pointsCollection = (GraphicObject as GPolyLine).GetPreviewObject().Points;
            else
                pointsCollection = (GraphicObject as GPolygon).GetPreviewObject().Points;

            // With fewer than two points there is no anchor, so the method returns (0,0).
            if (pointsCollection.Count > 1)
            {
                Point pointMinusNminos1ToNminosMovingThumbPoints = ClampToCanvas(canvas, movingThumb);

                Point pointMinosNminos1 = pointsCollection[pointsCollection.Count - 2];

                double xF = pointMinosNminos1.X;
                double yF = pointMinosNminos1.Y;
                // Despite their names, these hold the truncated absolute horizontal and vertical
                // distances from the anchor to the mouse.
                int canvasWidth = (int)Math.Abs(movingThumb.X - xF);
                int canvasHeight = (int)Math.Abs(movingThumb.Y - yF);

                // When the two X values are equal, the division gives infinity and the angle
                // becomes 90, which falls to the axis branch. When both points coincide, the
                // result is NaN, every comparison fails, and the vertical case is chosen.
                double angle = Math.Abs(Math.Atan((movingThumb.Y - yF) / (movingThumb.X - xF)) * (180 / Math.PI));

                Point nearestMovingThumbPoint = new Point();

                // Example: anchor (100,100) and mouse (150,140) give atan(0.8) ≈ 38.7°, so the
                // diagonal branch is taken.
                if (angle >= 30 && angle <= 60)
                {
                    // The tangent is +1 for the lower-right and upper-left quadrants and −1 for
                    // the other two. This keeps the X offset on the same side as the mouse.
                    double rotationTangent = 0;
                    if (xF < movingThumb.X && yF < movingThumb.Y)
                        rotationTangent = Math.Tan(Math.PI / 4);
                    else if (xF > movingThumb.X && yF < movingThumb.Y)
                        rotationTangent = Math.Tan(Math.PI * 3 / 4);
                    else if (xF > movingThumb.X && yF > movingThumb.Y)
                        rotationTangent = Math.Tan(Math.PI * 5 / 4);
                    else if (xF < movingThumb.X && yF > movingThumb.Y)
                        rotationTangent = Math.Tan(Math.PI * 7 / 4);

                    // Continuing the example: the tangent is 1, so X = 100 + 40/1 and the snapped
                    // point is (140,140), which keeps the mouse's Y.
                    Point diagonalPoint = new Point(xF + (movingThumb.Y - yF) / rotationTangent, movingThumb.Y);

                    // A diagonal point outside the clamp range leaves the result at its default of
                    // (0,0).
                    if (diagonalPoint.Y >= -canvas.ActualHeight && diagonalPoint.Y <= canvas.ActualHeight * 2 &&
                        diagonalPoint.X >= -canvas.ActualWidth && diagonalPoint.X <= canvas.ActualWidth * 2)
                    {
                        nearestMovingThumbPoint.Y = diagonalPoint.Y;
                        nearestMovingThumbPoint.X = diagonalPoint.X;
                    }

                    return nearestMovingThumbPoint;
                }

                // The larger distance decides the axis: the point keeps the anchor's Y for a
                // horizontal snap, or the anchor's X for a vertical one.
                if (canvasWidth > canvasHeight)
                {
                    nearestMovingThumbPoint.X = pointMinusNminos1ToNminosMovingThumbPoints.X;
                    nearestMovingThumbPoint.Y = pointMinosNminos1.Y;
                }
                else
                {
                    nearestMovingThumbPoint.X = pointMinosNminos1.X;
                    nearestMovingThumbPoint.Y = pointMinusNminos1ToNminosMovingThumbPoints.Y;
                }

                return nearestMovingThumbPoint;
            }
            else
            {
                return new Point();
            }
        }

        /// <summary>
        /// Allowed range is −ActualWidth to 2×ActualWidth on X, and the same with ActualHeight on
        /// Y. Point is a struct, so only the returned copy changes.
        /// </summary>
        private Point ClampToCanvas(System.Windows.Controls.Canvas canvas, Point movingThumb)
        {
            if (movingThumb.X > canvas.ActualWidth * 2)
                movingThumb.X = canvas.ActualWidth * 2;
            else if (movingThumb.X < canvas.ActualWidth * -1)
                movingThumb.X = canvas.ActualWidth * -1;
            if (movingThumb.Y > canvas.ActualHeight * 2)
                movingThumb.Y = canvas.ActualHeight * 2;
            else if (movingThumb.Y < canvas.ActualHeight * -1)
                movingThumb.Y = canvas.ActualHeight * -1;

            return movingThumb;
        }


        void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            GGrouping parentGroup;

            AdornerLayer aLayer;
            List<object> newValueList;


            // Disposing and clearing the drag state first means a later completion does not
            // dispose it twice.
            if (OwnerState != null)
            {
                HasMovement = false;
                OwnerState.Dispose();
                OwnerState = null;
            }

            // Groups are marked handled and skip all point recalculation and undo recording.
            if (GraphicObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            parentGroup = GraphicObject.ParentGroup;

            if (parentGroup != null)
            {
                // Walks up to the outermost group so the whole group hierarchy resizes around the
                // edited child.
                while (parentGroup.ParentGroup != null)
                    parentGroup = parentGroup.ParentGroup;

                parentGroup.UpdateSize();
                parentGroup.CanChangeSizeLocation = true;
            }

            (GraphicObject as AbstractGObjectWithPoints).StopPreview();

            // Events stay unregistered while points and bounds are rebuilt, and are re-registered
            // afterwards.
            GraphicObject.UnregisterEvents();

            (GraphicObject as AbstractGObjectWithPoints).RecalculatePoints();

            ApplyBoundsChange();

            (GraphicObject as AbstractGObjectWithActionRotatable).UpdateTranslateOffset();

            // Polygons and polylines inside a group skip the location update and point
            // repositioning.
            if (parentGroup == null || !(GraphicObject is GPolygon || GraphicObject is GPolyLine))
            {
                (GraphicObject as AbstractGObjectWithPoints).UpdateLocationAndSize(TranslateX, TranslateY, true);

                SetPointPosition((GraphicObject as AbstractGObjectWithPoints).Points[PointIndex]);
            }

            GraphicObject.RegisterEvents();

            GView currentView = DataContextControl.DataContext as GView;

            if (currentView != null)
            {
                // The thumb entry, the point undo and the applied change are grouped into a single
                // undo step.
                currentView.BeginCompoundDo();

                newValueList = new List<object>();

                // These four values are passed in this order to CreateThumbUndoRedo.
                newValueList.Add(PointIndex);
                newValueList.Add(ActiveSession);
                newValueList.Add(LocationBackup);
                newValueList.Add(startTranslateTransform);

                currentView.CreateThumbUndoRedo(GraphicObject, newValueList, this);

                RecordPointUndo();

                ApplyUndoRedo();

                currentView.EndCompoundDo();
            }

            // These flags are cleared even when there is no view and no undo was recorded.
            GraphicObject.Size.Width.InUndoRedo = GraphicObject.Size.Height.InUndoRedo = GraphicObject.Location.Left.InUndoRedo = GraphicObject.Location.Top.InUndoRedo = GraphicObject.Size.DisplayWidthTag.InUndoRedo = GraphicObject.Size.DisplayHeightTag.InUndoRedo = GraphicObject.Location.DisplayLeftTag.InUndoRedo = GraphicObject.Location.DisplayTopTag.InUndoRedo = false;

            DynamicCanvas.CanShrink = true;
            DynamicCanvas.AdjustScroll = true;

            // Queued at Input priority, so the view panel is adjusted after this handler returns.
            base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(AdjustViewPanel));

            if (CachedState != null)
            {
                // The cached adorner is removed only if an adorner layer exists for the canvas.
                aLayer = AdornerLayer.GetAdornerLayer(canvas);
                aLayer?.Remove(CachedState);
                CachedState = null;
            }

            // Only lines reset the view's Sizing and Moving flags here.
            if (GraphicObject is GLine && currentView != null)
            {
                currentView.Sizing = false;
                currentView.Moving = false;
            }
        }
    }
}
