/*
 * Lets the user resize a diagram object by dragging one of its edge or corner handles, and keeps
 * the result correct for rotated objects, grid snapping, enclosing groups and undo. A drag start
 * takes snapshots of the object's location and size, marks their properties as being in undo/redo,
 * and starts a timer that scrolls the view near its edges. Each drag delta, or each scrolling
 * timer tick, recomputes the geometry from the snapshot and the mouse position. On drag end the
 * timer stops, the enclosing groups are refitted, and one compound undo step records the old
 * values of the object and of every group member.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Reflection;
using global::System.Text;
using global::System.Windows.Controls.Primitives;
using global::System.Threading;
using global::System.Windows;
using global::System.Windows.Input;
using global::System.Windows.Media;
using global::System.Windows.Controls;
using global::System.Windows.Shapes;
using global::System.Windows.Threading;
using global::Graphics;
using global::Graphics.Controls;
using global::Graphics.Dialogs;
using global::Graphics.Objects;
using global::Graphics.Objects.Thumbs;
using global::Graphics.Objects.Properties;
using global::System.Windows.Documents;

namespace Diagram.Thumbs
{
    /// <summary>
    /// Which edge or corner this handle controls comes from its own HorizontalAlignment and
    /// VerticalAlignment. Left/Top moves that edge, Right/Bottom moves the opposite edge, and
    /// Stretch or Center leaves that axis unchanged.
    /// </summary>
    internal class ResizeThumb : ControlThumb
    {
        /// <summary>
        /// Rotation of the dragged item, taken at drag start from its RenderTransform or from the
        /// first child of its TransformGroup; it stays null when the item is not rotated.
        /// </summary>
        private RotateTransform rotateTransform;

        /// <summary>
        /// Rotation angle in radians; zero when no rotation is found. ResizeByMouse converts it
        /// back to degrees.
        /// </summary>
        private double angle;

        private Adorner adorner;

        /// <summary>
        /// Relative rotation origin of the item, copied at drag start. For example, (0.5, 0.5) puts
        /// the rotation centre in the middle of the object.
        /// </summary>
        private Point renderTransformOrigin;

        private ContentControl designerItem;

        private AbstractGObject graphicObject;

        private Canvas canvas;

        private DynamicCanvas dynamicCanvas;

        /// <summary>
        /// Live references to the object's location and size, which ResizeByMouse writes to
        /// directly during the drag.
        /// </summary>
        private GLocation location;

        private GSize size;

        private CenterThumb centerThumb;

        private AbstractGObject netControl;

        /// <summary>
        /// Clones taken at drag start; they become the "before" values of the undo step.
        /// </summary>
        private GLocation originalLocation;

        private GSize originalSize;

        private bool isNetControlWrapper;

        private bool isShiftPressed;

        private bool isScrolling;

        /// <summary>
        /// Helper thumbs that act only as records: each one holds one group member plus snapshots
        /// of its location and size, so that member gets its own undo entry.
        /// </summary>
        private List<ResizeThumb> groupThumbs;

        public readonly int ScrollStep;

        private Timer scrollTimer;

        /// <summary>
        /// Holds a ScrollPanelAction for ScrollPanel, so the timer callback can invoke it on the
        /// dispatcher thread.
        /// </summary>
        protected object scrollDelegate;

        private ScrollViewer scrollViewer;

        private GView view;

        private Size minimumSize;

        /// <summary>
        /// Mouse position at drag start. Every delta is measured from here, not from the previous
        /// event, so rounding and snapping errors do not add up.
        /// </summary>
        private Vector dragStartPosition;

        /// <summary>
        /// Starting width and height, kept in X and Y.
        /// </summary>
        private Point startSize;

        private Point startLocation;

        public ResizeThumb()
        {
            groupThumbs = new List<ResizeThumb>();
            ScrollStep = 1;
            minimumSize = new Size(1d, 1d);

            base.Loaded += OnLoaded;
            base.DragStarted += OnDragStarted;
            base.DragDelta += OnDragDelta;
            base.DragCompleted += OnDragCompleted;
        }

        /// <summary>
        /// Objects defined by points are not resized with this handle, so the thumb hides itself
        /// and leaves its parent grid.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (base.DataContext is ContentControl && ((ContentControl)base.DataContext).Tag is AbstractGObjectWithPoints)
            {
                base.Visibility = Visibility.Hidden;
                ((Grid)base.VisualParent).Children.Remove(this);
                e.Handled = true;
                return;
            }

            ContentControl contentControl = (ContentControl)base.DataContext;
            graphicObject = contentControl.Tag as AbstractGObject;
            Grid parentGrid = (Grid)((Grid)base.VisualParent).Parent;
            // The centre marker is the first child of the "MarkersGrid" found in the grandparent
            // grid; it is repositioned after every resize step.
            centerThumb = ((Grid)parentGrid.FindName("MarkersGrid")).Children[0] as CenterThumb;
            netControl = contentControl.DataContext as GNetControl;
            isNetControlWrapper = netControl != null && netControl.ContentControlComponent is NetControlWrapper;
            minimumSize = graphicObject.getMinimumSize();
        }

        /// <summary>
        /// Walks a group tree depth first and skips the object being dragged. Members of a nested
        /// group are added before the nested group itself, and each gets a helper thumb with
        /// snapshots and with its properties flagged as in undo/redo.
        /// </summary>
        private void CollectGroupThumbs(GGrouping group)
        {
            if (group == null)
            {
                return;
            }

            foreach (IGraphicObject child in group.Children)
            {
                AbstractGObject item = (AbstractGObject)child;
                if (item == graphicObject)
                {
                    continue;
                }

                if (item is GGrouping)
                {
                    CollectGroupThumbs(item as GGrouping);
                }

                groupThumbs.Add(new ResizeThumb());
                ResizeThumb groupThumb = groupThumbs[groupThumbs.Count - 1];
                groupThumb.graphicObject = item;
                groupThumb.graphicObject.Location.Top.InUndoRedo = true;
                groupThumb.graphicObject.Location.Left.InUndoRedo = true;
                groupThumb.graphicObject.Size.Width.InUndoRedo = true;
                groupThumb.graphicObject.Size.Height.InUndoRedo = true;
                groupThumb.graphicObject.Location.DisplayTopTag.InUndoRedo = true;
                groupThumb.graphicObject.Location.DisplayLeftTag.InUndoRedo = true;
                groupThumb.graphicObject.Size.DisplayWidthTag.InUndoRedo = true;
                groupThumb.graphicObject.Size.DisplayHeightTag.InUndoRedo = true;
                groupThumb.location = item.Location;
                groupThumb.size = item.Size;
                groupThumb.originalLocation = item.Location.Clone() as GLocation;
                groupThumb.originalSize = item.Size.Clone() as GSize;
            }
        }

        /// <summary>
        /// Groups and user objects that cannot resize are refused here, and OnDragCompleted runs
        /// the same checks. Because of this, the flags and snapshots below are only set for drags
        /// that will also be cleaned up.
        /// </summary>
        private void OnDragStarted(object sender, DragStartedEventArgs e)
        {
            designerItem = base.DataContext as ContentControl;
            graphicObject = designerItem.Tag as AbstractGObject;
            Canvas parentCanvas = designerItem.Parent as Canvas;
            scrollViewer = WPFHelpers.Utils.UIHelper.FindVisualAncestorByType<ScrollViewer>(parentCanvas);
            view = WPFHelpers.Utils.UIHelper.FindVisualAncestorByType<GView>(parentCanvas);

            if (graphicObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            if (graphicObject is GUserObject && !((GUserObject)graphicObject).CanResize)
            {
                e.Handled = true;
                return;
            }

            if (graphicObject is GSymbol)
            {
                ((GSymbol)graphicObject).IsResizingByMouse = true;
            }

            // Shift is read once, so pressing or releasing it during the drag changes nothing.
            view.Sizing = true;
            view.Moving = true;
            isShiftPressed = Keyboard.Modifiers == ModifierKeys.Shift;
            location = graphicObject.Location;
            size = graphicObject.Size;
            originalLocation = location.Clone() as GLocation;
            originalSize = size.Clone() as GSize;
            DynamicCanvas.CanShrink = false;

            // Helper thumbs from the previous drag are dropped before the current group tree is
            // collected.
            groupThumbs.Clear();
            GGrouping topGroup = graphicObject.ParentGroup;
            if (topGroup != null)
            {
                // Climbs to the outermost group. Size and location changes of that group stay off
                // until OnDragCompleted turns them back on and refits it.
                while (topGroup.ParentGroup != null)
                {
                    topGroup = topGroup.ParentGroup;
                }

                topGroup.CanChangeSizeLocation = false;
                CollectGroupThumbs(topGroup);
                // The outermost group itself is added last, after all its descendants.
                groupThumbs.Add(new ResizeThumb());
                ResizeThumb groupThumb = groupThumbs[groupThumbs.Count - 1];
                groupThumb.graphicObject = topGroup;
                groupThumb.graphicObject.Location.Top.InUndoRedo = true;
                groupThumb.graphicObject.Location.Left.InUndoRedo = true;
                groupThumb.graphicObject.Size.Width.InUndoRedo = true;
                groupThumb.graphicObject.Size.Height.InUndoRedo = true;
                groupThumb.graphicObject.Location.DisplayTopTag.InUndoRedo = true;
                groupThumb.graphicObject.Location.DisplayLeftTag.InUndoRedo = true;
                groupThumb.graphicObject.Size.DisplayWidthTag.InUndoRedo = true;
                groupThumb.graphicObject.Size.DisplayHeightTag.InUndoRedo = true;
                groupThumb.location = topGroup.Location;
                groupThumb.size = topGroup.Size;
                groupThumb.originalLocation = topGroup.Location.Clone() as GLocation;
                groupThumb.originalSize = topGroup.Size.Clone() as GSize;
            }

            // Marks the dragged object's location, size and display tags as in undo/redo.
            // OnDragCompleted clears them after the undo step is recorded.
            graphicObject.Location.Top.InUndoRedo = true;
            graphicObject.Location.Left.InUndoRedo = true;
            graphicObject.Size.Width.InUndoRedo = true;
            graphicObject.Size.Height.InUndoRedo = true;
            graphicObject.Location.DisplayTopTag.InUndoRedo = true;
            graphicObject.Location.DisplayLeftTag.InUndoRedo = true;
            graphicObject.Size.DisplayWidthTag.InUndoRedo = true;
            graphicObject.Size.DisplayHeightTag.InUndoRedo = true;

            if (designerItem != null)
            {
                canvas = VisualTreeHelper.GetParent(designerItem) as Canvas;
                if (canvas != null)
                {
                    renderTransformOrigin = designerItem.RenderTransformOrigin;
                    dynamicCanvas = WPFHelpers.WPFHelper.GetVisualParent<DynamicCanvas>(canvas);
                    if (designerItem.RenderTransform is TransformGroup)
                    {
                        rotateTransform = ((TransformGroup)designerItem.RenderTransform).Children[0] as RotateTransform;
                    }
                    else
                    {
                        rotateTransform = designerItem.RenderTransform as RotateTransform;
                    }

                    if (rotateTransform == null)
                    {
                        angle = 0.0;
                    }
                    else
                    {
                        // Degrees to radians; for example, 90 degrees becomes about 1.5708.
                        angle = rotateTransform.Angle * Math.PI / 180.0;
                    }
                }
            }

            scrollDelegate = new ScrollPanelAction(ScrollPanel);
            // Starts the edge-scrolling timer at once and then repeats every 100 ms on a
            // thread-pool thread. OnDragCompleted disposes it.
            scrollTimer = new Timer(OnScrollTimer);
            scrollTimer.Change(0, 100);

            if (canvas != null)
            {
                dragStartPosition = (Vector)Mouse.GetPosition(parentCanvas);
            }

            // Snapshots for ResizeByMouse. Each step recomputes from these starting values instead
            // of from the values changed by the last step.
            if (size != null)
            {
                startSize = new Point(size._Width, size._Height);
            }

            if (location != null)
            {
                startLocation = new Point(location._Left, location._Top);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread, so ScrollPanel is marshalled synchronously onto the UI
        /// dispatcher before it touches any visuals.
        /// </summary>
        private void OnScrollTimer(object state)
        {
            base.Dispatcher.Invoke((Delegate)scrollDelegate, null);
        }

        /// <summary>
        /// While the pointer is at a view edge, keeps resizing and scrolls the view by
        /// ScrollMovementLimit × ResizeMultiplier per tick. For example, a limit of 5 and a
        /// multiplier of 2 give 10 pixels. If both horizontal edges are reported, Right wins,
        /// because it is tested after Left. For the vertical edges, Top wins over Bottom.
        /// </summary>
        private void ScrollPanel()
        {
            if (view == null)
            {
                return;
            }

            ViewEdge currentScrollViewerEdge = view.GetCurrentScrollViewerEdge(true);
            bool right = (currentScrollViewerEdge & ViewEdge.Right) != 0;
            bool left = (currentScrollViewerEdge & ViewEdge.Left) != 0;
            bool bottom = (currentScrollViewerEdge & ViewEdge.Bottom) != 0;
            bool top = (currentScrollViewerEdge & ViewEdge.Top) != 0;
            double horizontalOffset = 0.0;
            double verticalOffset = 0.0;

            if (left)
            {
                horizontalOffset = -view.ScrollMovementLimit * view.ResizeMultiplier;
            }

            if (right)
            {
                horizontalOffset = view.ScrollMovementLimit * view.ResizeMultiplier;
            }

            if (bottom)
            {
                verticalOffset = view.ScrollMovementLimit * view.ResizeMultiplier;
            }

            if (top)
            {
                verticalOffset = -view.ScrollMovementLimit * view.ResizeMultiplier;
            }

            // isScrolling also tells OnDragDelta to ignore mouse deltas, so only one path changes
            // the size while the view scrolls.
            isScrolling = horizontalOffset != 0.0 || verticalOffset != 0.0;
            if (!isScrolling)
            {
                return;
            }

            ResizeByMouse();
            view.AdjustPanel();
            // The offsets are cast to int, which truncates fractional steps toward zero.
            view.UpdateScrollViewerOffset((int)horizontalOffset, (int)verticalOffset, currentScrollViewerEdge);
            centerThumb.UpdatePosition();
        }

        /// <summary>
        /// Resizing is skipped while the timer is scrolling and when more than one object is
        /// selected. The centre marker is updated in every case.
        /// </summary>
        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            if (isScrolling)
            {
                e.Handled = true;
                return;
            }

            if (designerItem != null && !(graphicObject is GGrouping))
            {
                GView gView = WPFHelpers.Utils.UIHelper.FindVisualAncestorByType<GView>(designerItem.Parent as Canvas);
                if (gView.SelectedObjects.Count > 1)
                {
                    e.Handled = true;
                    return;
                }

                GUserObject gUserObject = graphicObject as GUserObject;
                if (gUserObject != null && !gUserObject.CanResize)
                {
                    e.Handled = true;
                    return;
                }

                ResizeByMouse();
                gView.AdjustPanel();
            }

            centerThumb.UpdatePosition();
            e.Handled = true;
        }

        /// <summary>
        /// Rotated user objects are not resized. For the rest, the total mouse delta is turned into
        /// the object's unrotated axes and applied only to the edges this handle controls. The new
        /// corners are rotated back to the canvas and snapped to the grid. Finally the unrotated
        /// location and size are recovered around the new rotation centre.
        /// </summary>
        private void ResizeByMouse()
        {
            GUserObject gUserObject = graphicObject as GUserObject;
            if (gUserObject != null && angle != 0.0)
            {
                return;
            }

            Vector vector = (Vector)Mouse.GetPosition(canvas) - dragStartPosition;
            GView gView = WPFHelpers.Utils.UIHelper.FindVisualAncestorByType<GView>(canvas);
            gView.IsResizingByMouse = true;

            double angleDegrees = angle / Math.PI * 180.0;
            Point topLeft = startLocation;
            Point extent = startSize;
            // Rotation centre at drag start in canvas coordinates; it is needed to place the
            // rotated corners.
            Point rotationCenter = new Point(topLeft.X + extent.X * renderTransformOrigin.X, topLeft.Y + extent.Y * renderTransformOrigin.Y);
            Point bottomRight = topLeft + (Vector)extent;
            Transform inverseRotation = new RotateTransform(0.0 - angleDegrees);
            Point localDelta = inverseRotation.Transform((Point)vector);
            bool keepRatio = gUserObject != null && gUserObject.Stretch.SelectedIndex == 1;
            // In keep-ratio mode, the top-left handle derives the horizontal delta from the
            // vertical one. The sign corrects for mirrored sizes: with Ratio 2 and a vertical
            // delta of 10, X becomes 20, or -20 if exactly one dimension is negative.
            if (keepRatio && base.VerticalAlignment == VerticalAlignment.Top && base.HorizontalAlignment == HorizontalAlignment.Left)
            {
                double sign = Math.Sign(gUserObject.Size._Width) * Math.Sign(gUserObject.Size._Height);
                localDelta.X = sign * gUserObject.Ratio * localDelta.Y;
            }
            // Top/Left deltas move the top-left corner. The delta is then cleared unless the
            // handle is Bottom/Right, so what stays in localDelta moves only the bottom-right
            // corner. Example: with a top-left handle, start (10,20) and a delta of (30,-10), the
            // top-left becomes (40,10) and the bottom-right stays put.
            if (base.VerticalAlignment == VerticalAlignment.Top)
            {
                topLeft.Y += localDelta.Y;
            }
            if (base.VerticalAlignment != VerticalAlignment.Bottom)
            {
                localDelta.Y = 0.0;
            }
            if (base.HorizontalAlignment == HorizontalAlignment.Left)
            {
                topLeft.X += localDelta.X;
            }
            if (base.HorizontalAlignment != HorizontalAlignment.Right)
            {
                localDelta.X = 0.0;
            }
            Transform rotation = new RotateTransform(angleDegrees);
            vector = (Vector)rotation.Transform(localDelta);
            RotateTransform rotateAroundCenter = new RotateTransform(angleDegrees, rotationCenter.X, rotationCenter.Y);
            // p is the new bottom-right corner and p2 the new top-left corner, both in rotated
            // canvas space.
            Point p = rotateAroundCenter.Transform(bottomRight);
            p += vector;
            Point p2 = rotateAroundCenter.Transform(topLeft);
            // Unrotated objects snap only the coordinates of the moved edges. Rotated objects snap
            // only at the two diagonal corners, where the whole point is snapped.
            if (angle == 0.0)
            {
                if (base.VerticalAlignment == VerticalAlignment.Top)
                {
                    p2.Y = gView.SnapValueToGrid(p2.Y);
                }
                else if (base.VerticalAlignment == VerticalAlignment.Bottom)
                {
                    p.Y = gView.SnapValueToGrid(p.Y);
                }
                if (base.HorizontalAlignment == HorizontalAlignment.Left)
                {
                    p2.X = gView.SnapValueToGrid(p2.X);
                }
                else if (base.HorizontalAlignment == HorizontalAlignment.Right)
                {
                    p.X = gView.SnapValueToGrid(p.X);
                }
            }
            else if (base.VerticalAlignment == VerticalAlignment.Top && base.HorizontalAlignment == HorizontalAlignment.Left)
            {
                p2 = gView.SnapPointToGrid(p2);
            }
            else if (base.VerticalAlignment == VerticalAlignment.Bottom && base.HorizontalAlignment == HorizontalAlignment.Right)
            {
                p = gView.SnapPointToGrid(p);
            }
            // The diagonal, turned back into the object's axes, gives the new width and height.
            // Example: angle 0, bottom-right handle, start (10,20) with size 100×50, and a delta
            // of (30,-10) give p = (140,60), a size of 130×40 and an unchanged location of
            // (10,20).
            Point diagonal = p - (Vector)p2;
            Point point = inverseRotation.Transform(diagonal);
            Point p3 = new Point(point.X * renderTransformOrigin.X, point.Y * renderTransformOrigin.Y);
            Point p4 = rotation.Transform(p3);
            // p5 is the new rotation centre. Rotating the top-left corner back around it gives the
            // unrotated location that stores the position of a rotated object.
            Point p5 = p2 + (Vector)p4;
            Point point2 = new RotateTransform(0.0 - angleDegrees, p5.X, p5.Y).Transform(p2);

            // A dimension below 1 is clamped to 1, and the location on that axis is left
            // unchanged. This keeps the opposite edge from being pushed past a collapsed object.
            if (point.X < 1.0)
            {
                point.X = 1.0;
            }
            else
            {
                location._Left = point2.X;
            }

            if (point.Y < 1.0)
            {
                point.Y = 1.0;
            }
            else
            {
                location._Top = point2.Y;
            }

            if (gUserObject != null)
            {
                // User objects apply the size through UpdateSize instead of direct writes. The
                // flag is true for left-side handles and for handles that stretch vertically.
                bool widthDriven = base.HorizontalAlignment == HorizontalAlignment.Left || base.VerticalAlignment == VerticalAlignment.Stretch;
                gUserObject.UpdateSize(point.X, point.Y, widthDriven);
                return;
            }

            size._Width = point.X;
            size._Height = point.Y;
        }

        /// <summary>
        /// Records one undo entry per group member from its snapshots, in the same
        /// size-then-location order used for the dragged object. It then clears that member's
        /// in-undo/redo flags.
        /// </summary>
        private void CreateGroupUndoRedo()
        {
            foreach (ResizeThumb item in groupThumbs)
            {
                List<object> list = new List<object>() { item.originalSize, item.originalLocation };
                ((GView)designerItem.DataContext).CreateThumbUndoRedo(item.graphicObject, list, this);
                item.graphicObject.Location.Top.InUndoRedo = false;
                item.graphicObject.Location.Left.InUndoRedo = false;
                item.graphicObject.Size.Width.InUndoRedo = false;
                item.graphicObject.Size.Height.InUndoRedo = false;
                item.graphicObject.Location.DisplayTopTag.InUndoRedo = false;
                item.graphicObject.Location.DisplayLeftTag.InUndoRedo = false;
                item.graphicObject.Size.DisplayWidthTag.InUndoRedo = false;
                item.graphicObject.Size.DisplayHeightTag.InUndoRedo = false;
            }
        }

        private void OnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // The timer is stopped first, so no scroll tick can resize the object after the drag
            // has ended.
            if (scrollTimer != null)
            {
                isScrolling = false;
                scrollTimer.Dispose();
                scrollTimer = null;
            }

            if (graphicObject is GGrouping)
            {
                e.Handled = true;
                return;
            }

            if (graphicObject is GUserObject && !((GUserObject)graphicObject).CanResize)
            {
                e.Handled = true;
                return;
            }

            // Refits the outermost group to the new member geometry and turns its own size and
            // location changes back on. This matches the lock set in OnDragStarted.
            GGrouping item = graphicObject.ParentGroup;
            if (item != null)
            {
                while (item.ParentGroup != null)
                {
                    item = item.ParentGroup;
                }

                item.UpdateSize();
                item.CanChangeSizeLocation = true;
            }

            if (designerItem.DataContext is GView)
            {
                GView gView = (GView)designerItem.DataContext;
                gView.Sizing = false;
                gView.Moving = false;
                // The dragged object's entry and all group entries share one compound step, so a
                // single undo reverts them all.
                gView.BeginCompoundDo();
                List<object> list = new List<object>();
                list.Add(originalSize);
                list.Add(originalLocation);
                gView.CreateThumbUndoRedo(graphicObject, list, this);
                CreateGroupUndoRedo();
                gView.EndCompoundDo();
            }

            if (graphicObject is GSymbol)
            {
                GSymbol symbol = (GSymbol)graphicObject;
                // A keep-ratio symbol inside a Viewbox can show smaller than its requested size.
                // The object shrinks to the shown size, and half the difference is added to its
                // position so the content stays where it is drawn. Example: requested width 120
                // and viewbox width 100 give Left + 10 and Width 100.
                if (symbol.ContentControlComponent is Viewbox && symbol.Stretch.SelectedIndex == 1)
                {
                    Viewbox viewbox = (Viewbox)symbol.ContentControlComponent;
                    double widthDifference = graphicObject.Size.Width.Value.GetValueOrDefault() - viewbox.ActualWidth;
                    double heightDifference = graphicObject.Size.Height.Value.GetValueOrDefault() - viewbox.ActualHeight;

                    if (widthDifference > 0.0)
                    {
                        GValidatedPropEditLocationDouble left = graphicObject.Location.Left;
                        double? leftValue = left.Value;
                        // A null position stays null; only a set value is shifted.
                        left.Value = leftValue.HasValue ? new double?(leftValue.GetValueOrDefault() + widthDifference / 2.0) : null;
                    }

                    if (heightDifference > 0.0)
                    {
                        GValidatedPropEditLocationDouble top = graphicObject.Location.Top;
                        double? topValue = top.Value;
                        top.Value = topValue.HasValue ? new double?(topValue.GetValueOrDefault() + heightDifference / 2.0) : null;
                    }

                    graphicObject.Size.Width.Value = viewbox.ActualWidth;
                    graphicObject.Size.Height.Value = viewbox.ActualHeight;
                }

                symbol.IsResizingByMouse = false;
            }

            graphicObject.Location.Top.InUndoRedo = false;
            graphicObject.Location.Left.InUndoRedo = false;
            graphicObject.Size.Width.InUndoRedo = false;
            graphicObject.Size.Height.InUndoRedo = false;
            graphicObject.Location.DisplayTopTag.InUndoRedo = false;
            graphicObject.Location.DisplayLeftTag.InUndoRedo = false;
            graphicObject.Size.DisplayWidthTag.InUndoRedo = false;
            graphicObject.Size.DisplayHeightTag.InUndoRedo = false;
            // Lets the canvas shrink again and queues AdjustViewPanel at Input priority, so it
            // runs after the current drag event instead of during it.
            DynamicCanvas.CanShrink = true;
            DynamicCanvas.AdjustScroll = true;
            base.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(AdjustViewPanel));

            // Without a stored adorner there is nothing to remove from the adorner layer.
            if (adorner == null)
            {
                return;
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(canvas);
            if (adornerLayer != null)
            {
                adornerLayer.Remove(adorner);
            }

            adorner = null;
        }

        private void AdjustViewPanel()
        {
            view.AdjustPanel();
        }

        /// <summary>
        /// Parameterless signature used by the dispatcher call in OnScrollTimer.
        /// </summary>
        protected delegate void ScrollPanelAction();
    }
}
