/*
 * A Thumb that drags the ContentControl held in its DataContext around a Canvas by adding each
 * drag delta to that control's Canvas.Left and Canvas.Top. When the control has a RotateTransform,
 * the delta is first rotated by it so the motion follows the control's rotated axes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DragThumbs;

internal class CanvasDragThumb : Thumb
{
	private object rotateTransform;

	private object targetItem;

	public CanvasDragThumb()
	{
		Loaded += new RoutedEventHandler(OnLoaded);
		DragStarted += new DragStartedEventHandler(OnDragStarted);
		DragDelta += new DragDeltaEventHandler(OnDragDelta);
	}

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
	}

	private void OnDragStarted(object sender, DragStartedEventArgs e)
	{
		// The target and its rotation are captured once per drag, so OnDragDelta works with
		// whatever the DataContext held when the drag began.
		targetItem = DataContext as ContentControl;
		if (targetItem != null)
		{
			rotateTransform = ((UIElement)targetItem).RenderTransform as RotateTransform;
		}
	}

	private void OnDragDelta(object sender, DragDeltaEventArgs e)
	{
		if (targetItem != null)
		{
			Point offset = default(Point);
			offset = new Point(e.HorizontalChange, e.VerticalChange);
			if (rotateTransform != null)
			{
				// For a 90 degree rotation, a raw delta of (10, 0) becomes about (0, 10) before it
				// is added to the position.
				offset = ((GeneralTransform)rotateTransform).Transform(offset);
			}
			double left = default(double);
			left = Canvas.GetLeft((UIElement)targetItem) + offset.X;
			double top = default(double);
			top = Canvas.GetTop((UIElement)targetItem) + offset.Y;
			Canvas.SetLeft((UIElement)targetItem, left);
			Canvas.SetTop((UIElement)targetItem, top);
		}
	}
}
