/*
 * Rotates a graphic object as the user drags this thumb, and for the point-object variant also
 * places the thumb and a "RotatePointMarker" canvas. Drag start records the pivot in the parent
 * canvas and the vector from pivot to mouse. Each delta sets the object's angle from the starting
 * angle plus the angle swept by the mouse. Completion hands the starting angle to the view for
 * undo. The static AdjustPanelEvent is raised after every delta and at drag end.
 */
using Editors;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using Graphics.Objects.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects.Thumbs
{
	public partial class RotateThumb : ControlThumb
	{
		public delegate void AdjustPanelHandler();

		private Point DragCenterPoint;

		private Vector FromCenterToMousePosition;

		private double oldAngle;

		private Canvas dragCanvas;

		private ContentControl mainControl;

		private RotateTransform rControl;

		private AbstractGObjectWithActionRotatable pObject;

		private GCenterMarker centerMarker;

		private TranslateTransform translatCenter;

		private Canvas dragCenter;

		private double X;

		private double Y;

		public static Cursor rotationCursorIcon;

		public static event AdjustPanelHandler AdjustPanelEvent;

		static RotateThumb()
		{
			rotationCursorIcon = new Cursor(Application.GetResourceStream(Res.GetBmpPackedImageUri("/Cursors/RotationCursor.ani", "Graphics")).Stream);
		}

		public RotateThumb()
		{
			base.DragStarted += OnDragStarted;
			translatCenter = new TranslateTransform();
			base.Loaded += OnLoaded;
			base.Cursor = rotationCursorIcon;
			base.DragDelta += OnDragDelta;
			base.DragCompleted += OnDragCompleted;
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (base.DataContext is ContentControl)
			{
				object tag = ((ContentControl)base.DataContext).Tag;
				bool isPointThumb = base.Name == "rotatePointObject";
				// The thumb removes itself when the tag is not rotatable, or when having points
				// does not match this thumb's role; for example, a points object paired with a
				// thumb not named "rotatePointObject" drops that thumb.
				if (!(tag is AbstractGObjectWithActionRotatable) || (tag is AbstractGObjectWithPoints) != isPointThumb)
				{
					base.Visibility = Visibility.Hidden;
					((Grid)base.VisualParent).Children.Remove(this);
					e.Handled = true;
					return;
				}
			}
			pObject = ((ContentControl)base.DataContext).Tag as AbstractGObjectWithActionRotatable;
			if (base.Name == "rotatePointObject" && ((ContentControl)base.DataContext).Tag is AbstractGObjectWithPoints)
			{
				centerMarker = pObject.CenterMarker;
				centerMarker.RegisterOnPropertyChanged(ProcessPropertyChanged);
				pObject.Size.RegisterOnPropertyChanged(ProcessPropertyChanged);
				((ResizeRotateChrome)base.TemplatedParent).RegisterOnPropertyChanged(ProcessPropertyChanged);
				if (((Grid)base.VisualParent).FindName("RotatePointMarker") != null)
				{
					dragCenter = (Canvas)((Grid)base.VisualParent).FindName("RotatePointMarker");
				}
				// Positioning and visibility are set once here and are later refreshed through
				// ProcessPropertyChanged.
				UpdatePosition();
				UpdateCenterVisibility();
			}
		}

		private void OnDragStarted(object sender, DragStartedEventArgs e)
		{
			mainControl = base.DataContext as ContentControl;
			if (mainControl != null)
			{
				pObject = mainControl.Tag as AbstractGObjectWithActionRotatable;
				pObject.GAngle.Angle.InUndoRedo = true;
				// Canvas shrinking stays off for the whole drag and is turned back on in
				// OnDragCompleted.
				DynamicCanvas.CanShrink = false;
				dragCanvas = VisualTreeHelper.GetParent(mainControl) as Canvas;
				if (dragCanvas != null)
				{
					// Width and height are clamped to at least 1 before the pivot is taken from
					// RenderTransformOrigin; a width of 0 with origin 0.5 gives a pivot x of 0.5.
					double num = ((mainControl.Width >= 1.0) ? mainControl.Width : 1.0);
					double num2 = ((mainControl.Height >= 1.0) ? mainControl.Height : 1.0);
					DragCenterPoint = mainControl.TranslatePoint(new Point(num * mainControl.RenderTransformOrigin.X, num2 * mainControl.RenderTransformOrigin.Y), dragCanvas);
					Point point = Mouse.GetPosition(dragCanvas);
					FromCenterToMousePosition = Point.Subtract(point, DragCenterPoint);
					// The rotation is expected as the first child of the TransformGroup; if none
					// is there, a zero rotation is inserted at index 0 so OnDragDelta can set
					// Children[0].
					rControl = ((TransformGroup)mainControl.RenderTransform).Children[0] as RotateTransform;
					if (rControl != null)
					{
						oldAngle = rControl.Angle;
					}
					else
					{
						((TransformGroup)mainControl.RenderTransform).Children.Insert(0, new RotateTransform(0.0));
						oldAngle = 0.0;
					}
				}
			}
		}

		private void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			if (mainControl != null && dragCanvas != null)
			{
				Vector deltaPoint = Point.Subtract(Mouse.GetPosition(dragCanvas), DragCenterPoint);
				// AngleBetween gives signed degrees from the start vector to the current one:
				// start (10,0) and now (0,10) gives 90, so a starting angle of 30 becomes 120
				// after rounding. DisplayAngle's InUndoRedo flag is raised only while the angle is
				// assigned and copied to the transform.
				double num = Vector.AngleBetween(FromCenterToMousePosition, deltaPoint);
				((AbstractGObjectWithActionRotatable)mainControl.Tag).GAngle.DisplayAngle.InUndoRedo = true;
				((AbstractGObjectWithActionRotatable)mainControl.Tag).GAngle.DoubleAngle = oldAngle + Math.Round(num);
				(((TransformGroup)mainControl.RenderTransform).Children[0] as RotateTransform).Angle = ((AbstractGObjectWithActionRotatable)mainControl.Tag).GAngle.DoubleAngle;
				((AbstractGObjectWithActionRotatable)mainControl.Tag).GAngle.DisplayAngle.InUndoRedo = false;
				((AbstractGObjectWithActionRotatable)mainControl.Tag).SetChanged("DoubleAngle");
				mainControl.InvalidateMeasure();
				if (AdjustPanelEvent != null)
				{
					AdjustPanelEvent();
				}
			}
		}

		private void OnDragCompleted(object sender, DragCompletedEventArgs e)
		{
			// An undo entry holding the pre-drag angle is created only when the control's
			// DataContext is a GView.
			if (mainControl.DataContext is GView)
			{
				List<object> list = new List<object>();
				list.Add(oldAngle);
				((GView)mainControl.DataContext).CreateThumbUndoRedo(pObject, list, this);
			}
			// Clears the flag raised in OnDragStarted.
			pObject.GAngle.Angle.InUndoRedo = false;
			DynamicCanvas.CanShrink = true;
			if (AdjustPanelEvent != null)
			{
				AdjustPanelEvent();
			}
		}

		public void UpdatePosition()
		{
			if (pObject == null)
			{
				return;
			}
			double num = ((ResizeRotateChrome)base.TemplatedParent).ZoomLevel;
			double num2 = ((pObject.Size._Width >= 1.0) ? pObject.Size._Width : 1.0);
			double num3 = ((pObject.Size._Height >= 1.0) ? pObject.Size._Height : 1.0);
			// The marker gets an extra offset only when zoomed out: zoom 0.5 gives 0.5 here,
			// adding 2.5 to its Y before division.
			double result = ((num < 1.0) ? (1.0 - num) : 0.0);
			X = pObject.CenterMarker.CenterX * num2;
			// Width 100, height 80, centers 0.5 and zoom 2 give X 50 and Y 0, so the translation
			// is (24.5, -0.5); the 20 * zoom lifts the thumb above the center point.
			Y = pObject.CenterMarker.CenterY * num3 - 20.0 * num;
			translatCenter.X = (X - 1.0) / num;
			translatCenter.Y = (Y - 1.0) / num;
			((TransformGroup)RenderTransform).Children[0] = translatCenter;
			((TransformGroup)dragCenter.RenderTransform).Children[0] = new TranslateTransform(translatCenter.X, (Y + 5.0 * result - 1.0) / num);
		}

		private void UpdateCenterVisibility()
		{
			if (pObject != null)
			{
				// A hidden marker hides the thumb and makes the marker canvas fully transparent.
				base.Visibility = (centerMarker.Visible ? Visibility.Visible : Visibility.Hidden);
				dragCenter.Opacity = (centerMarker.Visible ? 1.0 : 0.0);
			}
            dragCenter.Background = Brushes.Azure;
		}

		protected void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
		{
			// Center-marker changes reposition or toggle visibility, size changes reposition, and
			// a ZoomLevel change from any other sender, such as the chrome, repositions.
			if (obj == centerMarker)
			{
				if (e.PropertyName == "CenterX" || e.PropertyName == "CenterY" || e.PropertyName == "LocationValue")
				{
					UpdatePosition();
				}
				else if (e.PropertyName == "Visible")
				{
					UpdateCenterVisibility();
				}
			}
			else if (obj == pObject.Size)
			{
				UpdatePosition();
			}
			else if (e.PropertyName == "ZoomLevel")
			{
				UpdatePosition();
			}
		}
	}
}
