/*
 * Starts a point drag on an object with editable points and keeps the view scrolling while the
 * drag sits at an edge of the scroll viewer. Drag start stores the object's location, size and
 * dragged point plus clones of them, marks those properties InUndoRedo and, for a grouped object,
 * prepares a helper PointThumb for the outermost group. It then starts a timer whose ticks run
 * UpdateScrollDuringDrag on the UI thread, which turns the edges touched into a step, scales it by
 * zoom, rotates it by Angle and drags the point by that amount.
 */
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
using static Graphics.Objects.Thumbs.ControlThumb;

namespace PointEditing
{
	internal partial class PointThumb : ControlThumb, IDisposable
	{
		/// <summary>
		/// Hosts are looked up from the visual tree on every drag start; ContentHost and its parent
		/// must be set, since the canvas is read from them without a null check.
		/// </summary>
		private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
		{
			ContentHost = base.DataContext as ContentControl;
			Canvas canvas = ContentHost.Parent as Canvas;
			ScrollViewerHost = UIHelper.FindVisualAncestorByType<ScrollViewer>(canvas);
			ViewHost = UIHelper.FindVisualAncestorByType<GView>(canvas);
			// Groups are not edited point by point: the event is marked handled and none of the
			// setup below runs.
			if (graphicObject is GGrouping)
			{
                e.Handled = true;
				return;
			}
			if (graphicObject is GLine)
			{
				((GView)ViewHost).Sizing = true;
				((GView)ViewHost).Moving = true;
			}
			AltPressed = Keyboard.Modifiers == ModifierKeys.Shift;
			LocationSnapshot = graphicObject.Location;
			SizeSnapshot = graphicObject.Size;
			StartPoint = ((AbstractGObjectWithPoints)graphicObject).Points[PointIndex];
			// Earlier clones are disposed before fresh ones replace them, so each drag starts from
			// the current values.
			if (LocationClone != null)
			{
                LocationClone.Dispose();
				LocationClone = null;
			}
			LocationClone = ((GLocation)LocationSnapshot).Clone() as GLocation;
			if (SizeClone != null)
			{
                SizeClone.Dispose();
				SizeClone = null;
			}
			SizeClone = ((GSize)SizeSnapshot).Clone() as GSize;
			if (PositionClone != null)
			{
				((Editors.AbstractPropertyContainer)PositionClone).Dispose();
				PositionClone = null;
			}
			PositionClone = ((GPosition)StartPoint).Clone() as GPosition;
			((AbstractGObjectWithPoints)graphicObject).StartPreview();
			DynamicCanvas.CanShrink = false;
			CaptureBounds();
			SnapshotPoints();
			siblingThumbs.Clear();
			GGrouping parentGroup = graphicObject.ParentGroup;
			// Nested groups are walked up to the outermost one, so the helper thumb tracks the
			// group whose bounds contain every level.
			if (parentGroup != null)
			{
				while (parentGroup.ParentGroup != null)
				{
					parentGroup = parentGroup.ParentGroup;
				}
				CaptureGroupState(parentGroup);
				siblingThumbs.Add(new PointThumb());
				siblingThumbs[siblingThumbs.Count - 1].graphicObject = parentGroup;
                siblingThumbs[siblingThumbs.Count - 1].graphicObject.Location.Top.InUndoRedo = true;
                siblingThumbs[siblingThumbs.Count - 1].graphicObject.Location.Left.InUndoRedo = true;
                siblingThumbs[siblingThumbs.Count - 1].graphicObject.Size.Width.InUndoRedo = true;
                siblingThumbs[siblingThumbs.Count - 1].graphicObject.Size.Height.InUndoRedo = true;
				if (siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot != null)
				{
					((GLocation)siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot).DisplayTopTag.InUndoRedo = true;
					((GLocation)siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot).DisplayLeftTag.InUndoRedo = true;
					siblingThumbs[siblingThumbs.Count - 1].LocationSnapshot = parentGroup.Location;
				}
				if (siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot != null)
				{
					((GSize)siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot).DisplayWidthTag.InUndoRedo = true;
					((GSize)siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot).DisplayHeightTag.InUndoRedo = true;
					siblingThumbs[siblingThumbs.Count - 1].SizeSnapshot = parentGroup.Size;
				}
				// The helper thumb gets its own clones of the group's location and size, separate
				// from the clones of the dragged object.
				siblingThumbs[siblingThumbs.Count - 1].LocationClone = parentGroup.Location.Clone() as GLocation;
				siblingThumbs[siblingThumbs.Count - 1].SizeClone = parentGroup.Size.Clone() as GSize;
			}
            graphicObject.Location.Top.InUndoRedo = true;
            graphicObject.Location.Left.InUndoRedo = true;
            graphicObject.Size.Width.InUndoRedo = true;
            graphicObject.Size.Height.InUndoRedo = true;
            graphicObject.Location.DisplayTopTag.InUndoRedo = true;
            graphicObject.Location.DisplayLeftTag.InUndoRedo = true;
            graphicObject.Size.DisplayWidthTag.InUndoRedo = true;
            graphicObject.Size.DisplayHeightTag.InUndoRedo = true;
			if (ContentHost != null)
			{
				this.canvas = VisualTreeHelper.GetParent(ContentHost) as Canvas;
				if (this.canvas != null)
				{
					LoadTransforms();
					ParentCanvas = VisualTreeHelper.GetParent((DependencyObject)this.canvas) as DynamicCanvas;
				}
			}
			// The timer fires at once and then every 100 ms.
			UpdateCallback = new RefreshDelegate(UpdateScrollDuringDrag);
			UpdateTimer = new Timer(OnUpdateTimerTick);
			((Timer)UpdateTimer).Change(0, 100);
		}

		private void OnUpdateTimerTick(object state)
		{
			// Timer callbacks run on a pool thread; Invoke blocks it until the update finishes on
			// the dispatcher thread, where UI elements can be touched.
			base.Dispatcher.Invoke((Delegate)UpdateCallback, null);
		}

		private void UpdateScrollDuringDrag()
		{
			if (ViewHost == null)
			{
				return;
			}
			ViewEdge viewEdge = ((GView)ViewHost).GetCurrentScrollViewerEdge(true);
			// When both opposite edges are hit, the later check wins: right over left, top over
			// bottom.
			bool flag = (viewEdge & ViewEdge.Right) != 0;
			bool flag2 = (viewEdge & ViewEdge.Left) != 0;
			bool flag3 = (viewEdge & ViewEdge.Bottom) != 0;
			bool flag4 = (viewEdge & ViewEdge.Top) != 0;
			double num = 0.0;
			double num2 = 0.0;
			if (flag2)
			{
				// The step is ScrollMovementLimit times ResizeMultiplier, negative for left or
				// top; e.g. limit 10 and multiplier 1 give -10 at the left edge.
				num = (0.0 - ((GView)ViewHost).ScrollMovementLimit) * ((GView)ViewHost).ResizeMultiplier;
			}
			if (flag)
			{
				num = ((GView)ViewHost).ScrollMovementLimit * ((GView)ViewHost).ResizeMultiplier;
			}
			if (flag3)
			{
				num2 = ((GView)ViewHost).ScrollMovementLimit * ((GView)ViewHost).ResizeMultiplier;
			}
			if (flag4)
			{
				num2 = (0.0 - ((GView)ViewHost).ScrollMovementLimit) * ((GView)ViewHost).ResizeMultiplier;
			}
			IsScrolling = num != 0.0 || num2 != 0.0;
			if (!IsScrolling)
			{
				return;
			}
			double num3 = ((ResizeRotateChrome)((FrameworkElement)base.Parent).TemplatedParent).ZoomLevel;
			double num4 = 0.0;
			double num5 = 0.0;
			// Below 1 the zoom multiplies the step, otherwise it divides it. With zoom 2, 10
			// becomes 5 and the scroll offset is 5 × 2 = 10; with zoom 0.5, 10 becomes 5 and the
			// offset is 2.5.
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
			num4 = num * num3;
			num5 = num2 * num3;
			// The step is rotated by Angle (radians, as Math.Cos expects) into the object's frame;
			// at Angle 0 it passes unchanged, at π/2 a step (10, 0) becomes (0, -10).
			double num6 = Math.Cos(Angle);
			double num7 = Math.Sin(Angle);
			double num8 = num6 * num + num7 * num2;
			double num9 = num7 * (0.0 - num) + num6 * num2;
			DragPoint(num8, num9);
			((GView)ViewHost).AdjustPanel();
			((GView)ViewHost).UpdateScrollViewerOffset(num4, num5, viewEdge);
			if (CenterThumbPart != null)
			{
                CenterThumbPart.UpdatePosition();
			}
		}
	}
}
