/*
 * Starts a drag on a point handle of a graphic object, and keeps the view auto-scrolling while the
 * view reports a scroll viewer edge. HandleDragStarted finds the hosting canvas, the scroll viewer
 * and the GView. It stores cloned backups of the object's location, size and dragged point, and
 * flags their values as in undo/redo. For a grouped object, it also adds a child thumb that tracks
 * the outermost group. It then starts a thread-pool timer, and OnScrollTimer runs AutoScrollStep
 * on the UI thread on each tick, turning the reported edges into a point drag and a matching
 * scroll offset.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Editors;
using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using Kernel;
using WPFHelpers.Utils;

namespace App.Graphics.Thumbs
{
    internal partial class DraggableThumb : ControlThumb, IDisposable
    {
        private void HandleDragStarted(object sender, DragStartedEventArgs e)
        {
            // The scroll viewer ancestor is kept in PendingUndo, and the GView ancestor in view;
            // both are searched upward from the canvas that holds the ContentControl.
            this.DataContextControl = base.DataContext as ContentControl;
            System.Windows.Controls.Canvas parentCanvas = DataContextControl.Parent as System.Windows.Controls.Canvas;
            this.PendingUndo = UIHelper.FindVisualAncestorByType<ScrollViewer>(parentCanvas);
            this.view = UIHelper.FindVisualAncestorByType<GView>(parentCanvas);
            // Groups are not dragged by this thumb: the event is marked handled, and no backups,
            // undo flags or timer are set up.
            bool flag = this.GraphicObject is GGrouping;
            if (flag)
            {
                e.Handled = true;
                return;
            }
            bool flag2 = this.GraphicObject is GLine;
            if (flag2)
            {
                ((GView)this.view).Sizing = true;
                ((GView)this.view).Moving = true;
            }
            // True only when Shift is the sole modifier held; Shift combined with Ctrl leaves it
            // false.
            this.IsAltPressed = Keyboard.Modifiers == ModifierKeys.Shift;
            this.targetLocation = GraphicObject.Location;
            this.ScratchState = GraphicObject.Size;
            // The cast throws for an object that is not an AbstractGObjectWithPoints; PointIndex
            // selects which point this handle drags.
            this.AnchorState = ((AbstractGObjectWithPoints)this.GraphicObject).Points[this.PointIndex];
            // Each backup left from an earlier drag is disposed and then replaced by a new Clone
            // taken at drag start.
            bool flag3 = this.LocationBackup != null;
            if (flag3)
            {
                ((AbstractPropertyContainer)this.LocationBackup).Dispose();
                this.LocationBackup = null;
            }
            this.LocationBackup = ((GLocation)this.targetLocation).Clone() as GLocation;
            bool flag4 = this.OldSize != null;
            if (flag4)
            {
                ((AbstractPropertyContainer)this.OldSize).Dispose();
                this.OldSize = null;
            }
            this.OldSize = ((GSize)this.ScratchState).Clone() as GSize;
            bool flag5 = this.ActiveSession != null;
            if (flag5)
            {
                ((AbstractPropertyContainer)this.ActiveSession).Dispose();
                this.ActiveSession = null;
            }
            this.ActiveSession = ((GPosition)this.AnchorState).Clone() as GPosition;
            ((AbstractGObjectWithPoints)this.GraphicObject).StartPreview();
            DynamicCanvas.CanShrink = false;
            this.CaptureBaseBounds();
            this.CapturePoints();
            // Child thumbs from an earlier drag are dropped; at most one is added below.
            ChildThumbs.Clear();
            GGrouping parentGroup = GraphicObject.ParentGroup;
            bool flag6 = parentGroup != null;
            if (flag6)
            {
                // Nested groups collapse to the top one; for example, an object in group A inside
                // group B gets a child thumb for B.
                while (parentGroup.ParentGroup != null)
                {
                    parentGroup = parentGroup.ParentGroup;
                }
                this.CaptureGroupState(parentGroup);
                ChildThumbs.Add(new DraggableThumb());
                ChildThumbs[ChildThumbs.Count - 1].GraphicObject = parentGroup;
                ChildThumbs[ChildThumbs.Count - 1].GraphicObject.Location.Top.InUndoRedo = true;
                ChildThumbs[ChildThumbs.Count - 1].GraphicObject.Location.Left.InUndoRedo = true;
                ChildThumbs[ChildThumbs.Count - 1].GraphicObject.Size.Width.InUndoRedo = true;
                ChildThumbs[ChildThumbs.Count - 1].GraphicObject.Size.Height.InUndoRedo = true;
                // The new thumb's targetLocation and ScratchState are only tagged and reassigned
                // when they are already non-null.
                bool flag7 = ChildThumbs[ChildThumbs.Count - 1].targetLocation != null;
                if (flag7)
                {
                    ((GLocation)ChildThumbs[ChildThumbs.Count - 1].targetLocation).DisplayTopTag.InUndoRedo = true;
                    ((GLocation)ChildThumbs[ChildThumbs.Count - 1].targetLocation).DisplayLeftTag.InUndoRedo = true;
                    ChildThumbs[ChildThumbs.Count - 1].targetLocation = parentGroup.Location;
                }
                bool flag8 = ChildThumbs[ChildThumbs.Count - 1].ScratchState != null;
                if (flag8)
                {
                    ((GSize)ChildThumbs[ChildThumbs.Count - 1].ScratchState).DisplayWidthTag.InUndoRedo = true;
                    ((GSize)ChildThumbs[ChildThumbs.Count - 1].ScratchState).DisplayHeightTag.InUndoRedo = true;
                    ChildThumbs[ChildThumbs.Count - 1].ScratchState = parentGroup.Size;
                }
                // The child thumb's own backups come from the group as it stands at drag start.
                ChildThumbs[ChildThumbs.Count - 1].LocationBackup = parentGroup.Location.Clone() as GLocation;
                ChildThumbs[ChildThumbs.Count - 1].OldSize = parentGroup.Size.Clone() as GSize;
            }
            GraphicObject.Location.Top.InUndoRedo = true;
            GraphicObject.Location.Left.InUndoRedo = true;
            GraphicObject.Size.Width.InUndoRedo = true;
            GraphicObject.Size.Height.InUndoRedo = true;
            GraphicObject.Location.DisplayTopTag.InUndoRedo = true;
            GraphicObject.Location.DisplayLeftTag.InUndoRedo = true;
            GraphicObject.Size.DisplayWidthTag.InUndoRedo = true;
            GraphicObject.Size.DisplayHeightTag.InUndoRedo = true;
            // The transforms and HostDynamicCanvas need the Canvas that directly contains the
            // ContentControl; without one, they keep their previous values.
            if (this.DataContextControl != null)
            {
                this.canvas = VisualTreeHelper.GetParent(DataContextControl) as System.Windows.Controls.Canvas;
                if (this.canvas != null)
                {
                    this.InitializeTransforms();
                    this.HostDynamicCanvas = (VisualTreeHelper.GetParent(canvas) as DynamicCanvas);
                }
            }
            // Built once here, so each timer tick can hand the same delegate to Dispatcher.Invoke.
            this.ParentSession = new VoidHandler(AutoScrollStep);
            this.OwnerState = new Timer(new TimerCallback(OnScrollTimer));
            // A due time of 0 fires the first tick at once; ticks then repeat every 100 ms.
            OwnerState.Change(0, 100);
        }

        private void AutoScrollStep()
        {
            bool hasView = this.view != null;
            if (!hasView)
            {
                return;
            }
            ViewEdge currentScrollViewerEdge = ((GView)this.view).GetCurrentScrollViewerEdge(true);
            bool flag = (currentScrollViewerEdge & ViewEdge.Right) > ViewEdge.None;
            bool flag2 = (currentScrollViewerEdge & ViewEdge.Left) > ViewEdge.None;
            bool flag3 = (currentScrollViewerEdge & ViewEdge.Bottom) > ViewEdge.None;
            bool flag4 = (currentScrollViewerEdge & ViewEdge.Top) > ViewEdge.None;
            double num = 0.0;
            double num2 = 0.0;
            // Right overrides Left, and Top overrides Bottom, when both flags are set. Example: a
            // limit of 10 and a multiplier of 2, with Right and Top set, give num = 20 and num2 =
            // -20.
            bool flag5 = flag2;
            if (flag5)
            {
                num = -((GView)this.view).ScrollMovementLimit * ((GView)this.view).ResizeMultiplier;
            }
            bool flag6 = flag;
            if (flag6)
            {
                num = ((GView)this.view).ScrollMovementLimit * ((GView)this.view).ResizeMultiplier;
            }
            bool flag8 = flag3;
            if (flag8)
            {
                num2 = ((GView)this.view).ScrollMovementLimit * ((GView)this.view).ResizeMultiplier;
            }
            bool flag7 = flag4;
            if (flag7)
            {
                num2 = -((GView)this.view).ScrollMovementLimit * ((GView)this.view).ResizeMultiplier;
            }
            // Stays false when no edge flag is set, and the step then ends without dragging or
            // scrolling.
            this.HasMovement = (num != 0.0 || num2 != 0.0);
            if (!this.HasMovement)
            {
                return;
            }
            // Example: a step of 20 at zoom 2 becomes 10 here, and at zoom 0.5 it also becomes 10.
            double num3 = ((ResizeRotateChrome)((FrameworkElement)base.Parent).TemplatedParent).ZoomLevel;
            if (num3 < 1.0)
            {
                num *= num3;
                num2 *= num3;
            }
            else
            {
                num /= num3;
                num2 /= num3;
            }
            // The scroll offset multiplies by the zoom again. Example: at zoom 2, 10 becomes 20;
            // at zoom 0.5, 10 becomes 5.
            double offsetX = num * num3;
            double offsetY = num2 * num3;
            // Math.Cos and Math.Sin take radians. The step is rotated by minus RotationAngle into
            // the object's frame: at π/2, a step of (10, 0) becomes (0, -10).
            double num4 = Math.Cos(this.RotationAngle);
            double num5 = Math.Sin(this.RotationAngle);
            this.DragAndSnapPoint(num * num4 + num2 * num5, num * -num5 + num2 * num4);
            ((GView)this.view).AdjustPanel();
            ((GView)this.view).UpdateScrollViewerOffset(offsetX, offsetY, currentScrollViewerEdge);
            // The center marker is repositioned after the point moves, so it matches the new
            // shape.
            if (this.CenterMarker != null)
            {
                ((CenterThumb)this.CenterMarker).UpdatePosition();
            }
        }

        private void OnScrollTimer(object state)
        {
            // The timer callback runs on a thread-pool thread. Invoke runs AutoScrollStep on the
            // dispatcher's thread and blocks this thread until it returns.
            this.Dispatcher.Invoke((Delegate)this.ParentSession, null);
        }
    }
}
