/*
 * Implements a resize handle for designer objects. On drag start it snapshots the object's
 * location and size, and those of every other object in its outermost group. Each drag step
 * recomputes location and size from the total mouse offset, taking rotation, grid snapping and the
 * handle's alignment into account. On drag completion all snapshots are recorded as one compound
 * undo step. While dragging, a 100 ms timer runs AutoScroll on the UI thread; at a scroll-viewer
 * edge it scrolls and resizes, and DragDelta stands aside. DragStarted fills the state that
 * DragDelta, AutoScroll and DragCompleted read, so it must run first.
 */
using Graphics;
using Graphics.Controls;
using Graphics.Dialogs;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using WPFHelpers;
using WPFHelpers.Utils;

namespace Designer.Resizing
{
	/// <summary>
	/// Class representing thumb used to resize an object
	/// </summary>
	class ResizeUndoThumb : ControlThumb
	{
		object group;
		/// <summary>
		/// Rotation of the designer item in radians, captured at drag start; zero when no
		/// RotateTransform is found.
		/// </summary>
		double angle;
		RotateTransform rotateTransform;
		Adorner thumbAdorner;
		/// <summary>
		/// RenderTransformOrigin of the item as fractions of its size; it places the rotation
		/// center inside the object's bounds.
		/// </summary>
		Point transformOrigin;
		ContentControl designerItem;
		object content;
		object canvas;
		DynamicCanvas dynamicCanvas;
		object location;
		object size;
		object thumbObject;
		bool bIsNetControlWrapper;
		bool bShiftPressed;
		bool bAutoScrolling;
		/// <summary>
		/// Helper instances that carry only an object and its start snapshots, one per other object
		/// in the outermost group; cleared at each drag start.
		/// </summary>
		List<ResizeUndoThumb> tUndoRedoThumbsArray;

		public readonly int sortOrder = 1;

		System.Threading.Timer timer;
		protected UpdateCallback updateDelegate;
		ScrollViewer scrollViewer;
		GView view;
		Size minSize;
		/// <summary>
		/// Mouse position at drag start relative to the parent canvas; resizeViewer subtracts it so
		/// every step works from the total offset since the start, not from the previous step.
		/// </summary>
		Vector startMousePosition;
		Point startSizePoint;
		Point startLocationPoint;

		public ResizeUndoThumb()
		{
			tUndoRedoThumbsArray = new List<ResizeUndoThumb>();

			minSize = new Size(1, 1);

			Loaded += GridThumb_Loaded;

			DragStarted += GThumb_DragStarted;
			DragDelta += GThumb_DragDelta;
			DragCompleted += GThumb_DragCompleted;
		}

		/// <summary>
		/// Point-based objects are not resized by this handle, so it removes itself from its grid.
		/// Otherwise it caches the object and the CenterThumb found as the first child of the
		/// sibling MarkersGrid, which is repositioned after each resize.
		/// </summary>
		private void GridThumb_Loaded(object sender, RoutedEventArgs e)
		{
			if (DataContext is ContentControl contentControl && contentControl.Tag is AbstractGObjectWithPoints) // Thumb Point
			{
				Visibility = Visibility.Collapsed;
				((Grid)VisualParent).Children.Remove(this);
				e.Handled = true;
				return;
			}

			content = ((ContentControl)DataContext).Tag as AbstractGObject;

			thumbObject = ((((Grid)((Grid)VisualParent).Parent).FindName("MarkersGrid") as Grid).Children[0]) as CenterThumb;

			group = ((ContentControl)DataContext).DataContext as GNetControl;

			bIsNetControlWrapper = group != null && (group as AbstractGObject).ContentControlComponent is NetControlWrapper;

			minSize = (content as AbstractGObject).getMinimumSize();
		}

		/// <summary>
		/// Walks the group tree depth-first and adds a helper for every object except the dragged
		/// one; a nested group gets its members added before the group itself.
		/// </summary>
		private void CollectGroupThumbs(GGrouping grouping)
		{
			if (grouping == null)
				return;

			foreach (IGraphicObject child in grouping.Children)
			{
				AbstractGObject gObject = (AbstractGObject)child;

				if (gObject == content)
					continue;

				if (gObject is GGrouping childGrouping)
				{
					CollectGroupThumbs(childGrouping);
				}

				AddUndoThumb(gObject);
			}
		}

		/// <summary>
		/// The helper keeps live references to Location and Size plus clones taken now, and the
		/// object stays flagged as in undo/redo until ObjectBoundedUndoRedoRecording clears it.
		/// </summary>
		private void AddUndoThumb(AbstractGObject gObject)
		{
			ResizeUndoThumb undoThumb = new ResizeUndoThumb();
			tUndoRedoThumbsArray.Add(undoThumb);

			undoThumb.content = gObject;
			SetInUndoRedo(gObject, true);

			undoThumb.location = gObject.Location;
			undoThumb.size = gObject.Size;
			undoThumb.startLocation = gObject.Location.Clone() as GLocation;
			undoThumb.startSize = gObject.Size.Clone() as GSize;
		}

		/// <summary>
		/// Sets the flag on the raw position and size values and on their display tags together;
		/// every call with true is matched by one with false at drag completion.
		/// </summary>
		private static void SetInUndoRedo(AbstractGObject gObject, bool inUndoRedo)
		{
			gObject.Location.Top.InUndoRedo = inUndoRedo;
			gObject.Location.Left.InUndoRedo = inUndoRedo;
			gObject.Size.Width.InUndoRedo = inUndoRedo;
			gObject.Size.Height.InUndoRedo = inUndoRedo;
			gObject.Location.DisplayTopTag.InUndoRedo = inUndoRedo;
			gObject.Location.DisplayLeftTag.InUndoRedo = inUndoRedo;
			gObject.Size.DisplayWidthTag.InUndoRedo = inUndoRedo;
			gObject.Size.DisplayHeightTag.InUndoRedo = inUndoRedo;
		}

		private void GThumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			designerItem = DataContext as ContentControl;
			content = designerItem.Tag as AbstractGObject;

			Canvas parentCanvas = designerItem.Parent as Canvas;
			scrollViewer = UIHelper.FindVisualAncestorByType<ScrollViewer>(parentCanvas);
			view = UIHelper.FindVisualAncestorByType<GView>(parentCanvas);

			// Groups and non-resizable user objects are ignored here, and DragCompleted checks the
			// same conditions, so nothing started below is left unfinished.
			if (content is GGrouping)
			{
				e.Handled = true;
				return;
			}

			if (content is GUserObject gUserObject && !gUserObject.CanResize)
			{
				// We handle objects that cannot be resized by ignoring the drag
				e.Handled = true;
				return;
			}

			if (content is GSymbol gSymbol)
			{
				gSymbol.IsResizingByMouse = true;
			}

			view.Sizing = true;
			view.Moving = true;

			bShiftPressed = Keyboard.Modifiers == ModifierKeys.Shift;
			location = (content as AbstractGObject).Location;
			size = (content as AbstractGObject).Size;

			// The clones are untouched by the live edits resizeViewer makes and become the undo
			// state.
			startLocation = ((GLocation)location).Clone() as GLocation;
			startSize = ((GSize)size).Clone() as GSize;

			// Keeps the canvas from shrinking while the bounds change; DragCompleted sets it back
			// to true.
			DynamicCanvas.CanShrink = false;

			tUndoRedoThumbsArray.Clear();

			// Climbs to the outermost group, whose bounds follow its members. It is frozen during
			// the drag, and its members and the group itself are snapshotted for undo.
			GGrouping topGroup = (content as AbstractGObject).ParentGroup;

			if (topGroup != null)
			{
				while (topGroup.ParentGroup != null)
				{
					topGroup = topGroup.ParentGroup;
				}

				topGroup.CanChangeSizeLocation = false;

				CollectGroupThumbs(topGroup);
				AddUndoThumb(topGroup);
			}

			SetInUndoRedo(content as AbstractGObject, true);

			if (designerItem != null)
			{
				canvas = VisualTreeHelper.GetParent(designerItem) as Canvas;

				if (canvas != null)
				{
					transformOrigin = designerItem.RenderTransformOrigin;
					dynamicCanvas = WPFHelper.GetVisualParent<DynamicCanvas>(canvas as Visual);

					// Rotation is read from the first child of a TransformGroup or from a bare
					// RotateTransform; any other transform counts as angle 0.
					if (designerItem.RenderTransform is TransformGroup transformGroup)
					{
						rotateTransform = transformGroup.Children[0] as RotateTransform;
					}
					else
					{
						rotateTransform = designerItem.RenderTransform as RotateTransform;
					}

					if (rotateTransform != null)
					{
						angle = rotateTransform.Angle * Math.PI / 180;
					}
					else
					{
						angle = 0;
					}
				}
			}

			updateDelegate = new UpdateCallback(AutoScroll);

			// The timer fires at once and then every 100 ms on a pool thread. WaitCallback's
			// Dispatcher.Invoke waits until this handler returns, so the fields set below are
			// ready before AutoScroll first runs.
			timer = new System.Threading.Timer(new System.Threading.TimerCallback(WaitCallback));
			timer.Change(0, 100);

			if (canvas != null)
			{
				startMousePosition = (Vector)Mouse.GetPosition(parentCanvas);
			}

			if (size != null)
			{
				startSizePoint = new Point(((GSize)size)._Width, ((GSize)size)._Height);
			}

			if (location != null)
			{
				startLocationPoint = new Point(((GLocation)location)._Left, ((GLocation)location)._Top);
			}
		}

		GSize startSize;
		GLocation startLocation;

		/// <summary>
		/// Runs on a pool thread and marshals AutoScroll onto the UI thread, which owns the WPF
		/// elements and mouse state it reads.
		/// </summary>
		private void WaitCallback(object stateInfo)
		{
			Dispatcher.Invoke(updateDelegate, null);
		}

		protected delegate void UpdateCallback();

		private void AutoScroll()
		{
			if (view == null)
				return;

			// Each reported edge picks a step of ScrollMovementLimit times ResizeMultiplier. If
			// left and right are both reported, right is checked last and wins; top likewise wins
			// over bottom.
			ViewEdge viewEdge = view.GetCurrentScrollViewerEdge(true);

			bool bRightEdge = (viewEdge & ViewEdge.Right) != 0;
			bool bLeftEdge = (viewEdge & ViewEdge.Left) != 0;
			bool bBottomEdge = (viewEdge & ViewEdge.Bottom) != 0;
			bool bTopEdge = (viewEdge & ViewEdge.Top) != 0;

			double x = 0;
			double y = 0;

			if (bLeftEdge)
			{
				x = -(view.ScrollMovementLimit * view.ResizeMultiplier);
			}

			if (bRightEdge)
			{
				x = (view.ScrollMovementLimit * view.ResizeMultiplier);
			}

			if (bBottomEdge)
			{
				y = (view.ScrollMovementLimit * view.ResizeMultiplier);
			}

			if (bTopEdge)
			{
				y = -(view.ScrollMovementLimit * view.ResizeMultiplier);
			}

			// While this is true, DragDelta does nothing and this method resizes, so the object
			// keeps growing while the mouse rests at an edge.
			bAutoScrolling = x != 0 || y != 0;

			if (bAutoScrolling)
			{
				resizeViewer();

				view.AdjustPanel();

				view.UpdateScrollViewerOffset((int)x, (int)y, viewEdge);

				(thumbObject as CenterThumb).UpdatePosition();
			}
		}

		private void GThumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			if (bAutoScrolling)
			{
				e.Handled = true;
				return;
			}

			// Resizing is skipped when several objects are selected; otherwise the size is
			// recomputed and the panel and center handle refreshed.
			if (designerItem != null && !(content is GGrouping))
			{
				GView currentView = UIHelper.FindVisualAncestorByType<GView>(designerItem.Parent as Canvas);

				if (currentView.SelectedObjects.Count > 1)
				{
					e.Handled = true;
					return;
				}

				GUserObject userObject = content as GUserObject;

				if (userObject != null && !userObject.CanResize)
				{
					e.Handled = true;
					return;
				}

				resizeViewer();

				currentView.AdjustPanel();
			}

			(thumbObject as CenterThumb).UpdatePosition();

			e.Handled = true;
		}

		/// <summary>
		/// Computes new bounds from the start snapshot, not the previous step. Example at angle 0
		/// with no grid: start (10,20), size (100,50), bottom-right handle, mouse moved (30,10).
		/// The far corner (110,70) becomes (140,80), the size becomes (130,60), and the location
		/// stays (10,20).
		/// </summary>
		private void resizeViewer()
		{
			GUserObject userObject = content as GUserObject;

			// rotated user objects are not resized
			if (userObject != null && angle != 0)
				return;

			Vector deltaMovement = (Vector)Mouse.GetPosition(canvas as IInputElement) - startMousePosition;

			GView currentView = UIHelper.FindVisualAncestorByType<GView>(canvas as DependencyObject);
			currentView.IsResizingByMouse = true;

			double angleDegrees = angle / Math.PI * 180;

			Point p1 = startLocationPoint;
			Point p2 = startSizePoint;
			// Rotation center in unrotated coordinates: location (10,20), size (100,50) and origin
			// (0.5,0.5) give (60,45).
			Point rotationCenter = new Point(p1.X + (p2.X) * transformOrigin.X, p1.Y + (p2.Y) * transformOrigin.Y);

			Point p2Final = p1 + (Vector)p2;

			RotateTransform inverseRotation = new RotateTransform(-angleDegrees);

			// Expresses the drag in the object's unrotated frame so each edge moves along its own
			// axis.
			Point localDelta = inverseRotation.Transform((Point)deltaMovement);

			bool bKeepRatio = userObject != null && userObject.Stretch.SelectedIndex == 1;

			// A top-left handle with keep-ratio stretch (index 1) derives the width change from
			// the height change through Ratio. The sign of width times height keeps the direction
			// consistent for flipped sizes.
			if (bKeepRatio && this.VerticalAlignment == VerticalAlignment.Top && this.HorizontalAlignment == HorizontalAlignment.Left)
			{
				double sign = Math.Sign(userObject.Size._Width) * Math.Sign(userObject.Size._Height);

				localDelta.X = sign * userObject.Ratio * localDelta.Y;
			}

			// Top and Left handles move the near corner. Every handle but Bottom and Right then
			// zeroes that local component, so only those move the far corner, and Center or
			// Stretch leaves the axis unchanged.
			if (this.VerticalAlignment == VerticalAlignment.Top)
			{
				p1.Y += localDelta.Y;
			}

			if (this.VerticalAlignment != VerticalAlignment.Bottom)
			{
				localDelta.Y = 0;
			}

			if (this.HorizontalAlignment == HorizontalAlignment.Left)
			{
				p1.X += localDelta.X;
			}

			if (this.HorizontalAlignment != HorizontalAlignment.Right)
			{
				localDelta.X = 0;
			}

			RotateTransform rotation = new RotateTransform(angleDegrees);

			//apply transformed vector
			deltaMovement = (Vector)rotation.Transform(localDelta);

			// transform corners
			RotateTransform rotateTransformWithCenter = new RotateTransform(angleDegrees, rotationCenter.X, rotationCenter.Y);
			// Both corners are rotated about the old center into canvas space; only the far corner
			// then gets the world-space drag.
			Point newP2 = rotateTransformWithCenter.Transform(p2Final);
			newP2 = newP2 + deltaMovement;
			Point newp1 = rotateTransformWithCenter.Transform(p1);

			// Without rotation, only the edges that move are snapped, per axis. With rotation,
			// only a top-left or bottom-right corner handle snaps its whole point, and edge
			// handles stay unsnapped.
			if (angle == 0)
			{
				if (this.VerticalAlignment == VerticalAlignment.Top)
				{
					newp1.Y = currentView.SnapValueToGrid(newp1.Y);
				}
				else if (this.VerticalAlignment == VerticalAlignment.Bottom)
				{
					newP2.Y = currentView.SnapValueToGrid(newP2.Y);
				}

				if (this.HorizontalAlignment == HorizontalAlignment.Left)
				{
					newp1.X = currentView.SnapValueToGrid(newp1.X);
				}
				else if (this.HorizontalAlignment == HorizontalAlignment.Right)
				{
					newP2.X = currentView.SnapValueToGrid(newP2.X);
				}
			}
			else
			{
				if (this.VerticalAlignment == VerticalAlignment.Top && this.HorizontalAlignment == HorizontalAlignment.Left)
				{
					newp1 = currentView.SnapPointToGrid(newp1);
				}
				else if (this.VerticalAlignment == VerticalAlignment.Bottom && this.HorizontalAlignment == HorizontalAlignment.Right)
				{
					newP2 = currentView.SnapPointToGrid(newP2);
				}
			}

			// The diagonal in canvas space; rotated back, it gives width and height.
			Point newSize = newP2 - (Vector)newp1;

			//unrotate
			p2 = inverseRotation.Transform(newSize);

			// The new center is the near corner plus the rotated origin offset; rotating the near
			// corner back around it gives the unrotated Left and Top.
			Point p2NoRotationCenter = new Point(p2.X * transformOrigin.X, p2.Y * transformOrigin.Y);

			Point p2Transformed = rotation.Transform(p2NoRotationCenter);
			Point NewRotationCenter = newp1 + (Vector)p2Transformed;

			Point newLocation = new RotateTransform(-angleDegrees, NewRotationCenter.X, NewRotationCenter.Y).Transform(newp1);

			// A width or height below 1 is clamped to 1 and the matching Left or Top is not
			// written, so it keeps its last value. Dragging the left edge past the right one
			// therefore freezes Left.
			if (p2.X < 1)
			{
				p2.X = 1;
			}
			else
			{
				((GLocation)location)._Left = newLocation.X;
			}

			if (p2.Y < 1)
			{
				p2.Y = 1;
			}
			else
			{
				((GLocation)location)._Top = newLocation.Y;
			}

			if (userObject != null)
			{
				// User objects resize through UpdateSize; the flag is true for left-side handles
				// and for handles with vertically stretched alignment.
				bool bAdjustAR = this.HorizontalAlignment == HorizontalAlignment.Left || this.VerticalAlignment == VerticalAlignment.Stretch;

				userObject.UpdateSize(p2.X, p2.Y, bAdjustAR);
			}
			else
			{
				((GSize)size)._Width = p2.X;
				((GSize)size)._Height = p2.Y;
			}
		}

		// Undo functionality
		private void ObjectBoundedUndoRedoRecording()
		{
			// Records one undo entry per grouped object with its start snapshot, then clears its
			// flag; called inside the compound step so everything undoes together.
			foreach (ResizeUndoThumb item in tUndoRedoThumbsArray)
			{
				// Record instigating ResizeThumb for undo/redo playback
				List<object> undoObjects = new List<object>();
				undoObjects.Add(item.startSize);
				undoObjects.Add(item.startLocation);

				(designerItem.DataContext as GView).CreateThumbUndoRedo((IGraphicObject)item.content, undoObjects, this);

				SetInUndoRedo(item.content as AbstractGObject, false);
			}
		}

		private void GThumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			// Stops the timer first so AutoScroll cannot run after completion.
			if (timer != null)
			{
				bAutoScrolling = false;
				timer.Dispose();
				timer = null;
			}

			if (content is GGrouping)
			{
				e.Handled = true;
				return;
			}

			if (content is GUserObject guo && !guo.CanResize)
			{
				e.Handled = true;
				return;
			}

			AbstractGObject abstractGObject = content as AbstractGObject;

			// Recomputes the outermost group's bounds from the resized member and unfreezes it,
			// reversing the freeze from DragStarted.
			GGrouping currentGroup = abstractGObject.ParentGroup;

			if (currentGroup != null)
			{
				while (currentGroup.ParentGroup != null)
				{
					currentGroup = currentGroup.ParentGroup;
				}

				currentGroup.UpdateSize();
				currentGroup.CanChangeSizeLocation = true;
			}

			if (designerItem.DataContext is GView gView)
			{
				gView.Sizing = false;
				gView.Moving = false;

				// The dragged object's entry and each grouped object's entry share one compound
				// step, so a single undo restores them all.
				gView.BeginCompoundDo();

				List<object> undoObjects = new List<object>();
				undoObjects.Add(startSize);
				undoObjects.Add(startLocation);

				gView.CreateThumbUndoRedo((IGraphicObject)content, undoObjects, this);

				ObjectBoundedUndoRedoRecording();

				gView.EndCompoundDo();
			}

			if (abstractGObject is GSymbol abstractSymbol)
			{
				// size bounding setting
				if (abstractSymbol.ContentControlComponent is Viewbox viewbox && abstractSymbol.Stretch.SelectedIndex == 1)
				{
					// With keep-ratio stretch the Viewbox may render smaller than the stored size.
					// The size is set to the rendered size and the location shifted by half of any
					// excess; stored width 120 and rendered 100 moves Left by 10.
					double widthDiff = abstractSymbol.Size.Width.Value.GetValueOrDefault() - viewbox.ActualWidth;
					double heightDiff = abstractSymbol.Size.Height.Value.GetValueOrDefault() - viewbox.ActualHeight;

					// On ajoute la moitiée
					if (widthDiff > 0)
					{
						double localWidthDiff = widthDiff / 2;
						abstractSymbol.Location.Left.Value = abstractSymbol.Location.Left.Value + localWidthDiff;
					}

					if (heightDiff > 0)
					{
						double localHeightDiff = heightDiff / 2;
						abstractSymbol.Location.Top.Value = abstractSymbol.Location.Top.Value + localHeightDiff;
					}

					abstractSymbol.Size.Width.Value = viewbox.ActualWidth;
					abstractSymbol.Size.Height.Value = viewbox.ActualHeight;
				}

				abstractSymbol.IsResizingByMouse = false;
			}

			// Clears the flag set at drag start so later edits to this object are handled normally
			// again.
			SetInUndoRedo(abstractGObject, false);

			DynamicCanvas.CanShrink = true;
			DynamicCanvas.AdjustScroll = true;

			// Queued at Input priority, below Render and Loaded, so the panel is adjusted after
			// pending layout from the new size.
			Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(AdjustViewPanel));

			if (thumbAdorner != null)
			{
				AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(canvas as Visual);

				if (adornerLayer != null)
				{
					adornerLayer.Remove(thumbAdorner);
				}

				thumbAdorner = null;
			}
		}

		private void AdjustViewPanel()
		{
			view.AdjustPanel();
		}
	}
}
