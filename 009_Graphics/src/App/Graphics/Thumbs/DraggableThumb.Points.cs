/*
 * Moves a single point of a points-based graphic object while its thumb is dragged, and keeps the
 * thumb in step with zoom changes. ExternalState holds the point's absolute position as a
 * TranslateTransform. The thumb's and MarkerRect's render transforms hold that position relative
 * to the object and divided by zoom: Children[0] is a translation and Children[1] a scale. A drag
 * clamps the delta, moves both visuals, snaps the absolute position to the grid and writes it into
 * the object's point list. CaptureBaseBounds and InitializeTransforms set the snapshot fields and
 * RotationAngle that ComputeRotatedTopLeft and ApplyBoundsChange later compare against.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using Graphics.Controls;

namespace App.Graphics.Thumbs
{
	internal partial class DraggableThumb : ControlThumb, IDisposable
    {
        /// <summary>
        /// Applies a drag delta (a, b), adds it to the thumb's zoom-scaled offset, and then
        /// rebuilds the absolute point from that offset.
        /// </summary>
        private void DragAndSnapPoint(double a, double b)
        {
            // The zoom factor comes from the ResizeRotateChrome that templates the thumb's parent,
            // so the cast throws if the thumb is hosted anywhere else.
            double height = ((ResizeRotateChrome)((FrameworkElement)this.Parent).TemplatedParent).ZoomLevel;

            // The host canvas may rewrite the delta through the ref parameters before any clamping
            // runs.
            if ( HostDynamicCanvas != null )
            {
                  ((DynamicCanvas)HostDynamicCanvas).ValidatePointPosition(GraphicObject as AbstractGObjectWithPoints, PointIndex, ref a, ref b);
            }

            // Keeps the absolute position within minus one canvas size and twice the canvas size
            // on each axis. For example, with width 800, X -700 and a -200, the sum -900 is below
            // -800, so a becomes -800 - (-700) = -100.
            if ( ((TranslateTransform)this.ExternalState).X + a < -canvas.ActualWidth)
            {
                a = -canvas.ActualWidth - ((TranslateTransform)this.ExternalState).X;
            }
            if ( ((TranslateTransform)this.ExternalState).Y + b < -canvas.ActualHeight)
            {
                b = -canvas.ActualHeight - ((TranslateTransform)this.ExternalState).Y;
            }
            if ( ((TranslateTransform)this.ExternalState).Y + b > canvas.ActualHeight * 2)
            {
                b = canvas.ActualHeight * 2 - ((TranslateTransform)this.ExternalState).Y;
            }
            if ( ((TranslateTransform)this.ExternalState).X + a > canvas.ActualWidth * 2)
            {
                a = canvas.ActualWidth * 2 - ((TranslateTransform)this.ExternalState).X;
            }

            // Mutates the existing translation in place rather than replacing it, so the
            // TransformGroup keeps its child order.
            TranslateTransform offset = (TranslateTransform)((TransformGroup)this.RenderTransform).Children[0];
            Point point1 = new Point( offset.X + a , offset.Y + b );
            offset.X = (point1.X);
            offset.Y = (point1.Y);

            ((TranslateTransform)((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[0]).X = (point1.X + 2.0 / height);
            ((TranslateTransform)((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[0]).Y = (point1.Y + 2.0 / height);

            // Converts back to canvas coordinates: offset times zoom, plus 2.0, plus the object's
            // left or top. For example, offset 10, zoom 2 and left 100 give 122 before snapping.
            Point point2 = ((GView)this.view).SnapPointToGrid(new Point(point1.X * height + 2.0 + GraphicObject.Location._Left, point1.Y * height + 2.0 + GraphicObject.Location._Top));
            ((TranslateTransform)this.ExternalState).X = (point2.X);
            ((TranslateTransform)this.ExternalState).Y = (point2.Y);

            ((AbstractGObjectWithPoints)this.GraphicObject).Points[PointIndex]._X = (((TranslateTransform)this.ExternalState).X);
            ((AbstractGObjectWithPoints)this.GraphicObject).Points[PointIndex]._Y = (((TranslateTransform)this.ExternalState).Y);

            ((AbstractGObjectWithPoints)this.GraphicObject).RecalculatePoints();

            // Runs after RecalculatePoints so the preview uses the updated point set.
            PreviewGeometry();
        }

        /// <summary>
        /// Applies the rotated top-left from ComputeRotatedTopLeft as a preview only; the stored
        /// location is not written here.
        /// </summary>
        public void PreviewGeometry()
        {
            double left = 0.0;
            double top = 0.0;
            this.ComputeRotatedTopLeft(out  left, out  top);

            ((AbstractGObjectWithPoints)this.GraphicObject).PreviewLocationAndSize(left, top);
        }

        /// <summary>
        /// Starts from LocationBackup and shifts it along the rotated axes by how far getLeft and
        /// getTop have moved from the captured base. At angle 0, BaseTop 50 and getLeft 40, a
        /// becomes Left - 10.
        /// </summary>
        private void ComputeRotatedTopLeft(out double a, out double b)
        {
            // The field pairs are compared crosswise, BaseLeft with getTop and BaseTop with
            // getLeft, matching how CaptureBaseBounds stored them.
            bool flag1 = this.BaseLeft != ((AbstractGObjectWithPoints)this.GraphicObject).getTop();
            bool flag2 = this.BaseTop != ((AbstractGObjectWithPoints)this.GraphicObject).getLeft();

            a = ((GLocation)this.LocationBackup)._Left;

            b = ((GLocation)this.LocationBackup)._Top;
            if (flag2)
            {
                a = a - (this.BaseTop - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft()) * Math.Cos(this.RotationAngle);

                b = b - (this.BaseTop - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft()) * Math.Sin(this.RotationAngle);
            }
            if (flag1)
            {
                b = b - (this.BaseLeft - ((AbstractGObjectWithPoints)this.GraphicObject).getTop()) * Math.Cos(-this.RotationAngle);

                a = a - (this.BaseLeft - ((AbstractGObjectWithPoints)this.GraphicObject).getTop()) * Math.Sin(-this.RotationAngle);
            }
        }

        /// <summary>
        /// Must run before a drag or resize so that ComputeRotatedTopLeft and ApplyBoundsChange
        /// have a baseline; each field is filled from the getter named here, not from the getter
        /// matching its name.
        /// </summary>
        private void CaptureBaseBounds()
        {
            this.BaseLeft = ((AbstractGObjectWithPoints)this.GraphicObject).getTop();
            this.BaseTop = ((AbstractGObjectWithPoints)this.GraphicObject).getLeft();
            this.BaseWidth = ((AbstractGObjectWithPoints)this.GraphicObject).getHeightPoint();
            this.BaseHeight = ((AbstractGObjectWithPoints)this.GraphicObject).getWidthPoint();
        }

        /// <summary>
        /// Expects either a TransformGroup holding a rotation at index 0 and a translation at index
        /// 1, or a bare RotateTransform.
        /// </summary>
        private void InitializeTransforms()
        {
            this.DragOrigin = DataContextControl.RenderTransformOrigin;
            if (DataContextControl.RenderTransform is TransformGroup)
            {
                TransformGroup transformGroup = (TransformGroup)DataContextControl.RenderTransform;
                this.PendingState = (transformGroup.Children[0] as RotateTransform);
                this.translateTransform = (transformGroup.Children[1] as TranslateTransform);
                // Keeps a clone, so later changes to the live translation leave the starting value
                // intact.
                this.startTranslateTransform = ((TranslateTransform)this.translateTransform).Clone();
            }
            else
            {
                this.PendingState = (DataContextControl.RenderTransform as RotateTransform);
            }
            bool flag2 = this.PendingState != null;
            if (flag2)
            {
                // Converts degrees to radians for Math.Cos and Math.Sin, so 90 becomes about
                // 1.5708.
                this.RotationAngle = ((RotateTransform)this.PendingState).Angle * 3.141592653589793 / 180.0;
                return;
            }
            // Without a rotation the angle is zero, which makes the cosine terms 1 and the sine
            // terms 0 in ComputeRotatedTopLeft.
            this.RotationAngle = 0.0;
        }

        /// <summary>
        /// Chooses a correction per axis. A moved edge passes the size delta and the edge shift; a
        /// size change alone passes the negated size delta; with no change, nothing is called.
        /// </summary>
        private void ApplyBoundsChange()
        {
            this.TranslateY = ((GLocation)this.LocationBackup)._Top;
            this.TranslateX = ((GLocation)this.LocationBackup)._Left;
            bool flag2 = this.BaseLeft != ((AbstractGObjectWithPoints)this.GraphicObject).getTop();
            bool flag3 = this.BaseTop != ((AbstractGObjectWithPoints)this.GraphicObject).getLeft();
            bool flag4 = this.BaseWidth != ((AbstractGObjectWithPoints)this.GraphicObject).getHeightPoint();
            bool flag5 = this.BaseHeight != ((AbstractGObjectWithPoints)this.GraphicObject).getWidthPoint();
            // DeltaX comes from the height change and DeltaY from the width change, compared
            // against OldSize.
            this.DeltaX = ((AbstractGObjectWithPoints)this.GraphicObject).getHeight() - ((GSize)this.OldSize)._Height;
            this.DeltaY = ((AbstractGObjectWithPoints)this.GraphicObject).getWidth() - ((GSize)this.OldSize)._Width;
            if (flag2)
            {
                ApplyRotationStep(this.DeltaX, this.BaseLeft - ((AbstractGObjectWithPoints)this.GraphicObject).getTop());
            }
            else if (flag4)
            {
                this.ApplyHorizontalRotation(-this.DeltaX);
            }
            if (flag3)
            {
                ApplyVerticalRotation(this.DeltaY, this.BaseTop - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft());
            }
            else if (flag5)
            {
                ApplyRotationOffset(-this.DeltaY);
            }
        }

        /// <summary>
        /// Sets the point from an absolute position, the inverse of the conversion at the end of
        /// DragAndSnapPoint. With X 120, left 100 and zoom 2, the thumb offset is 9 and the marker
        /// offset 10, and 9 * 2 + 2 + 100 gives back 120.
        /// </summary>
        public void SetPointPosition(GPosition a)
        {
            double height = ((ResizeRotateChrome)((FrameworkElement)this.Parent).TemplatedParent).ZoomLevel;
            this.ExternalState = new TranslateTransform(a._X, a._Y);
            // Without a graphic object only ExternalState is updated, and the visuals keep their
            // old offsets.
            if (this.GraphicObject != null)
            {
                ((TransformGroup)this.RenderTransform).Children[0] = new TranslateTransform((a._X - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft() - 2.0) / height, (a._Y - ((AbstractGObjectWithPoints)this.GraphicObject).getTop() - 2.0) / height);
                ((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[0] = new TranslateTransform((a._X - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft()) / height, (a._Y - ((AbstractGObjectWithPoints)this.GraphicObject).getTop()) / height);
            }
        }

        /// <summary>
        /// Does the same placement as SetPointPosition using an explicit scale b instead of the
        /// chrome's zoom, with no null check on GraphicObject.
        /// </summary>
        public void ApplyTranslateScaled(TranslateTransform a, double b)
        {
            ((TransformGroup)this.RenderTransform).Children[0] = new TranslateTransform((a.X - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft() - 2.0) / b, (a.Y - ((AbstractGObjectWithPoints)this.GraphicObject).getTop() - 2.0) / b);
             ((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[0] = new TranslateTransform((a.X - ((AbstractGObjectWithPoints)this.GraphicObject).getLeft()) / b, (a.Y - ((AbstractGObjectWithPoints)this.GraphicObject).getTop()) / b);
        }

        /// <summary>
        /// Sets both scale children, then recomputes the offsets with the new factor so the point
        /// stays at its absolute position.
        /// </summary>
        public void SetScale(double a)
        {
            ((ScaleTransform)((TransformGroup)this.RenderTransform).Children[1]).ScaleX = (a);
            ((ScaleTransform)((TransformGroup)this.RenderTransform).Children[1]).ScaleY = (a);
            ((ScaleTransform)((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[1]).ScaleX = (a);
            ((ScaleTransform)((TransformGroup)((UIElement)this.MarkerRect).RenderTransform).Children[1]).ScaleY = (a);
            ApplyTranslateScaled((TranslateTransform)this.ExternalState,a);
        }


    }
}
