/*
 * When a drag starts, the thumb stores the target's location, size and dragged point, and keeps
 * clones of them as the values from before the drag. It flags those coordinates for undo/redo. If
 * the target sits in a group, it adds a helper thumb for the outermost group with its own saved
 * values. It then starts a timer that runs UpdateScrollOffset on the UI thread every 100 ms. That
 * method scrolls the view while the view reports an edge, scaling the step by zoom and rotating it
 * into the object's angle before constraining the point to the canvas.
 */
using Editors;
using Graphics;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers.Utils;

namespace App.Canvas
{
    /// <summary>
    /// Класс, отвечающий за изменение размеров выбранного элемента.
    /// </summary>
    internal partial class DragResizeThumb : ControlThumb, IDisposable
    {
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            // The host is taken from DataContext, and the scroll viewer and GView are found by
            // walking up from the canvas that holds it.
            HostControl = DataContext as ContentControl;
            System.Windows.Controls.Canvas parentCanvas = ((FrameworkElement)HostControl).Parent as System.Windows.Controls.Canvas;
            Overlay = UIHelper.FindVisualAncestorByType<ScrollViewer>(parentCanvas);
            view = UIHelper.FindVisualAncestorByType<GView>(parentCanvas);

            // Groups are not resized by this thumb: the event is marked handled before any view
            // flag or saved value is set.
            if (TargetObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            // Lines turn on Sizing as well as Moving; every other kind turns on only Moving.
            if (TargetObject is GLine)
            {
                view.Sizing = true;
            }
            view.Moving = true;

            // Constrained dragging needs Shift alone, since Shift together with Ctrl does not
            // compare equal.
            IsConstrainedDrag = Keyboard.Modifiers == ModifierKeys.Shift;

            Location = ((AbstractGObject)TargetObject).Location;
            SavedSize = ((AbstractGObject)TargetObject).Size;
            // The cast needs a target with points, and PointIndex picks the point being dragged.
            draggedPoint = ((AbstractGObjectWithPoints)TargetObject).Points[PointIndex];

            // Any clone left from an earlier drag is disposed before it is replaced.
            if (FooterPropertyContainer != null)
            {
                FooterPropertyContainer.Dispose();
                FooterPropertyContainer = null;
            }
            FooterPropertyContainer = ((GLocation)Location).Clone() as GLocation;

            if (OriginalSize != null)
            {
                OriginalSize.Dispose();
                OriginalSize = null;
            }
            OriginalSize = ((GSize)SavedSize).Clone() as GSize;

            if (BodyPropertyContainer != null)
            {
                BodyPropertyContainer.Dispose();
                BodyPropertyContainer = null;
            }
            BodyPropertyContainer = ((GPosition)draggedPoint).Clone() as GPosition;

            ((AbstractGObjectWithPoints)TargetObject).StartPreview();

            // The dynamic canvas is kept from shrinking while the drag runs.
            DynamicCanvas.CanShrink = false;

            CacheBounds();
            SnapshotPositions();

            // The list is cleared on each drag, so it holds at most the one group thumb added
            // below.
            ChildThumbs.Clear();
            GGrouping group = ((AbstractGObject)TargetObject).ParentGroup;
            if (group != null)
            {
                // The loop climbs to the outermost group: for an object in group A inside group B,
                // it stops at B.
                while (group.ParentGroup != null)
                {
                    group = group.ParentGroup;
                }

                RecordGroup(group);

                ChildThumbs.Add(new DragResizeThumb());
                ChildThumbs[ChildThumbs.Count - 1].TargetObject = group;

                ((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Location.Top.InUndoRedo = true;
                ((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Location.Left.InUndoRedo = true;
                ((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Size.Width.InUndoRedo = true;
                ((AbstractGObject)ChildThumbs[ChildThumbs.Count - 1].TargetObject).Size.Height.InUndoRedo = true;

                // The tags are flagged and Location is replaced only when the new thumb already
                // has a value; the cloned start values on the next lines are set either way.
                if (ChildThumbs[ChildThumbs.Count - 1].Location != null)
                {
                    ((GLocation)ChildThumbs[ChildThumbs.Count - 1].Location).DisplayTopTag.InUndoRedo = true;
                    ((GLocation)ChildThumbs[ChildThumbs.Count - 1].Location).DisplayLeftTag.InUndoRedo = true;
                    ChildThumbs[ChildThumbs.Count - 1].Location = group.Location;
                }

                if (ChildThumbs[ChildThumbs.Count - 1].SavedSize != null)
                {
                    ((GSize)ChildThumbs[ChildThumbs.Count - 1].SavedSize).DisplayWidthTag.InUndoRedo = true;
                    ((GSize)ChildThumbs[ChildThumbs.Count - 1].SavedSize).DisplayHeightTag.InUndoRedo = true;
                    ChildThumbs[ChildThumbs.Count - 1].SavedSize = group.Size;
                }

                ChildThumbs[ChildThumbs.Count - 1].FooterPropertyContainer = group.Location.Clone() as GLocation;
                ChildThumbs[ChildThumbs.Count - 1].OriginalSize = group.Size.Clone() as GSize;
            }

            ((AbstractGObject)TargetObject).Location.Top.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Location.Left.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Size.Width.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Size.Height.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Location.DisplayTopTag.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Location.DisplayLeftTag.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Size.DisplayWidthTag.InUndoRedo = true;
            ((AbstractGObject)TargetObject).Size.DisplayHeightTag.InUndoRedo = true;

            // Transform state and DynamicHost are captured only when the host's visual parent is a
            // Canvas.
            if (HostControl != null)
            {
                canvas = VisualTreeHelper.GetParent((DependencyObject)HostControl) as System.Windows.Controls.Canvas;
                if (canvas != null)
                {
                    CaptureTransformState();
                    DynamicHost = VisualTreeHelper.GetParent((DependencyObject)canvas) as DynamicCanvas;
                }
            }

            // The timer is due at 0, so it fires at once and then every 100 ms on a pool thread.
            Content = new ResetHandler(UpdateScrollOffset);
            RefreshTimer = new Timer(OnScrollTimerTick);
            RefreshTimer.Change(0, 100);
        }

        private void OnScrollTimerTick(object state)
        {
            // Invoke runs the stored UpdateScrollOffset delegate on the UI thread and blocks the
            // timer thread until it finishes.
            Dispatcher.Invoke((Delegate)Content, null);
        }

        private void UpdateScrollOffset()
        {
            // Before a drag has found its view there is nothing to scroll.
            if (view == null)
            {
                return;
            }

            GView gView = view;
            ViewEdge edge = gView.GetCurrentScrollViewerEdge(true);
            bool right = (edge & ViewEdge.Right) != 0;
            bool left = (edge & ViewEdge.Left) != 0;
            bool bottom = (edge & ViewEdge.Bottom) != 0;
            bool top = (edge & ViewEdge.Top) != 0;

            double deltaX = 0d;
            double deltaY = 0d;
            if (left)
            {
                deltaX = -gView.ScrollMovementLimit * gView.ResizeMultiplier;
            }
            // When both left and right are reported, right wins because it is assigned later;
            // likewise top overrides bottom.
            if (right)
            {
                deltaX = gView.ScrollMovementLimit * gView.ResizeMultiplier;
            }
            if (bottom)
            {
                deltaY = gView.ScrollMovementLimit * gView.ResizeMultiplier;
            }
            if (top)
            {
                deltaY = -gView.ScrollMovementLimit * gView.ResizeMultiplier;
            }

            // HasScrollDelta records whether this tick moves anything; with no edge the tick ends
            // here.
            HasScrollDelta = deltaX != 0d || deltaY != 0d;
            if (!HasScrollDelta)
            {
                return;
            }

            double zoom = ((ResizeRotateChrome)((FrameworkElement)Parent).TemplatedParent).ZoomLevel;

            // With limit times multiplier 10 and zoom 2, the delta becomes 5 and the scroll 10;
            // with zoom 0.5, the delta is 5 and the scroll 2.5.
            if (zoom < 1d)
            {
                deltaX *= zoom;
                deltaY *= zoom;
            }
            else
            {
                deltaX /= zoom;
                deltaY /= zoom;
            }

            double scrollX = deltaX * zoom;
            double scrollY = deltaY * zoom;

            // The step is rotated by Angle, in radians, into the object's frame; at Angle 0 it
            // passes through unchanged.
            double cos = Math.Cos(Angle);
            double sin = Math.Sin(Angle);
            double rotatedX = cos * deltaX + sin * deltaY;
            double rotatedY = sin * -deltaX + cos * deltaY;

            ConstrainPointToCanvas(rotatedX, rotatedY);

            // The panel is adjusted before the scroll offset is moved by the zoom-scaled amounts.
            gView.AdjustPanel();
            gView.UpdateScrollViewerOffset(scrollX, scrollY, edge);

            // The center thumb is repositioned after the scroll so it follows the moved view.
            if (CenterThumbRef != null)
            {
                ((CenterThumb)CenterThumbRef).UpdatePosition();
            }
        }
    }
}
