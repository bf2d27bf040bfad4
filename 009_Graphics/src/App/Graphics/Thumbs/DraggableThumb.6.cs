/*
 * Part of a thumb that drags one point or shape of a graphic object on the view pane. It reports
 * how many points the target holds and adjusts the stored translation and the shared
 * translateTransform when the thumb is rotated, using DragOrigin and RotationAngle. When it is not
 * being dragged, it moves to follow changes made elsewhere to its own target point. Dispose first
 * detaches the drag and load handlers on the dispatcher thread, then disposes or drops every held
 * reference, and IsRemovable marks the thumb as finished.
 */
using Editors;
using Graphics;
using Graphics.Objects;
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows;
using Graphics.Objects.Properties;
using System.ComponentModel;
using System.Windows.Media.TextFormatting;

namespace App.Graphics.Thumbs
{
    /// <summary>
    /// Draggable thumb on view pane.
    /// </summary>
    partial class DraggableThumb : global::Graphics.Objects.Thumbs.ControlThumb, IDisposable
    {
        protected delegate void VoidHandler();     // MethodInvoker

        /// <summary>
        /// A null or unsupported GraphicObject fails every pattern test and yields 0.
        /// </summary>
        public int GetPointCount()  // This gets number of points in the GPolyLine, Line, or Polygon
        {
            if (GraphicObject is GPolyLine polyLine)
            {
                return polyLine.Points.Count;
            }
            else if (GraphicObject is GPolygon polygon)
            {
                return polygon.Points.Count;
            }
            else if (GraphicObject is GLine line)
            {
                return line.Points.Count;
            }
            return 0;
        }

        /// <summary>
        /// At RotationAngle 0 the cosine is 1 and the sine is 0, so TranslateY drops by change and
        /// the transform is not moved. At other angles, the step is split along the rotated axis
        /// and the transform is shifted by the offset of DragOrigin.Y.
        /// </summary>
        void ApplyRotationStep(double factor, double change)
        {
            TranslateY -= change * Math.Cos(-RotationAngle);
            TranslateX -= change * Math.Sin(-RotationAngle);
            if (translateTransform is TranslateTransform transform)
            {
                transform.X += factor * DragOrigin.Y * Math.Sin(-RotationAngle);
                transform.Y += -(DragOrigin.Y * factor * (1 - Math.Cos(-RotationAngle)));
            }
        }

        /// <summary>
        /// Adds the exact negation of the transform shift in ApplyRotationStep and leaves
        /// TranslateX/Y unchanged. With the same factor, DragOrigin and angle, the two shifts
        /// cancel.
        /// </summary>
        void ApplyHorizontalRotation(double factor)
        {
            if (translateTransform is TranslateTransform transform)
            {
                transform.X += -(factor * DragOrigin.Y * Math.Sin(-RotationAngle));
                transform.Y += DragOrigin.Y * factor * (1 - Math.Cos(-RotationAngle));
            }
        }

        /// <summary>
        /// Works on the other axis, using DragOrigin.X and the positive angle. Example: at π/2,
        /// TranslateY drops by change, transform.X falls by factor·DragOrigin.X and transform.Y
        /// rises by the same amount.
        /// </summary>
        void ApplyVerticalRotation(double factor, double change)
        {
            TranslateX -= change * Math.Cos(RotationAngle);
            TranslateY -= change * Math.Sin(RotationAngle);
            if (translateTransform is TranslateTransform transform)
            {
                transform.X += -(factor * DragOrigin.X * (1 - Math.Cos(RotationAngle)));
                transform.Y += DragOrigin.X * factor * Math.Sin(RotationAngle);
            }
        }

        /// <summary>
        /// Negates the transform shift of ApplyVerticalRotation. Like the other helpers, it does
        /// nothing once translateTransform is no longer a TranslateTransform, for example after
        /// Dispose.
        /// </summary>
        void ApplyRotationOffset(double factor)
        {
            if (translateTransform is TranslateTransform transform)
            {
                transform.X += factor * DragOrigin.X * (1 - Math.Cos(RotationAngle));
                transform.Y += -(DragOrigin.X * factor * Math.Sin(RotationAngle));
            }
        }

        protected void HandleTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // While dragging, the thumb's own movement drives the point, so outside notifications
            // are ignored.
            if (IsDragging)
                return;
            try
            {
                // Only a notification from the point at PointIndex, matched by reference,
                // repositions the thumb. A failed cast or an out-of-range index throws, the
                // exception is swallowed, and the thumb stays where it is.
                if (ReferenceEquals(sender, ((AbstractGObjectWithPoints)GraphicObject).Points[PointIndex]))
                {
                    SetPointPosition(sender as GPosition);
                }
            }
            catch
            {
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        public void Dispose(bool disposing)
        {
            // IsRemovable works as the disposed flag, so a second call returns at once.
            if (IsRemovable)
                return;

            if (disposing == true)
            {
                try
                {
                    // The handlers belong to the thumb's dispatcher thread, so they are detached
                    // there synchronously. Any failure is ignored so cleanup continues.
                    Dispatcher.Invoke(new Action(DetachEvents));
                }
                catch (Exception)
                {
                }

                if (PendingState != null)
                { PendingState = null; }
                if (CachedState != null)
                { CachedState = null; }
                if (DataContextControl != null)
                { DataContextControl = null; }
                if (GraphicObject != null)
                { GraphicObject = null; }
                if (canvas != null)
                { canvas = null; }
                if (HostDynamicCanvas != null)
                { HostDynamicCanvas = null; }
                if (CenterMarker != null)
                { CenterMarker = null; }

                // These containers are disposed through their AbstractPropertyContainer type
                // before being dropped.
                if (savedPropertyContainer != null)
                { ((AbstractPropertyContainer)savedPropertyContainer).Dispose(); savedPropertyContainer = null; }

                if (LocationBackup != null)
                { ((AbstractPropertyContainer)LocationBackup).Dispose(); LocationBackup = null; }

                if (OldSize != null)
                { ((AbstractPropertyContainer)OldSize).Dispose(); OldSize = null; }

                if (ActiveSession != null)
                { ((AbstractPropertyContainer)ActiveSession).Dispose(); ActiveSession = null; }

                if (PointList != null)
                {
                    // Each point is disposed and removed from the front until the list is empty.
                    // The Clear call that follows then operates on an already empty list.
                    while (PointList.Count > 0)
                    {
                        PointList[0].Dispose();
                        PointList[0] = null;
                        PointList.RemoveAt(0);
                    }
                    PointList.Clear();
                    PointList = null;
                }

                if (MarkerRect != null)
                { MarkerRect = null; }
                if (ExternalState != null)
                { ExternalState = null; }
                if (startTranslateTransform != null)
                { startTranslateTransform = null; }
                if (translateTransform != null)
                { translateTransform = null; }

                if (ChildThumbs != null)
                {
                    // Child thumbs are disposed the same way, which recursively releases their own
                    // references.
                    while (ChildThumbs.Count > 0)
                    {
                        ChildThumbs[0].Dispose();
                        ChildThumbs[0] = null;
                        ChildThumbs.RemoveAt(0);
                    }
                    ChildThumbs.Clear();
                    ChildThumbs = null;
                }

                if (OwnerState != null)
                { OwnerState.Dispose(); OwnerState = null; }

                if (ParentSession != null)
                { ParentSession = null; }
                if (PendingUndo != null)
                { PendingUndo = null; }
                if (view != null)
                { view = null; }
            }
            // This is also set when disposing is false, even though nothing is released in that
            // case.
            IsRemovable = true;
        }

        void AdjustViewPanel()
        {
            // Only a GView has its panel adjusted; a null view or any other type is skipped.
            if (view is GView graphicView)
                graphicView.AdjustPanel();
        }

        void DetachEvents()
        {
            // Each removal names the same handler method on this instance that was attached, which
            // is enough for -= to find it.
            DragStarted -= new DragStartedEventHandler(HandleDragStarted);
            DragCompleted -= new DragCompletedEventHandler(OnThumbDragCompleted);
            Loaded -= OnThumbLoaded;
            DragDelta -= OnThumbDragDelta;
        }
    }
}
