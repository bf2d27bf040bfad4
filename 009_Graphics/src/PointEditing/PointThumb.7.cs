/*
 * Helpers for a point-editing thumb: three methods shift the shared pointSnapshot translation to
 * offset rotation about dragOrigin, one keeps the thumb on its point when the point changes
 * outside a drag, and the rest handle disposal. Disposal unhooks the drag handlers on the
 * dispatcher thread, then disposes and clears the owned clones, copies, sibling thumbs and timer.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Editors;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Graphics.Objects.Thumbs;

namespace PointEditing;

internal partial class PointThumb : ControlThumb, IDisposable
{
	/// <summary>
	/// Net effect is X += scale*Y*sin(Angle) and Y += scale*Y*(1-cos(Angle)); for Angle = pi/2,
	/// scale 1 and dragOrigin.Y 10 both grow by 10.
	/// </summary>
	private void ApplyRotationY(double scale)
	{
		if (pointSnapshot != null)
		{
			((TranslateTransform)pointSnapshot).X += 0.0 - scale * dragOrigin.Y * Math.Sin(0.0 - Angle);
			((TranslateTransform)pointSnapshot).Y += dragOrigin.Y * scale * (1.0 - Math.Cos(0.0 - Angle));
		}
	}

	/// <summary>
	/// Angle is used in radians; with Angle 0 and offset 5, newWidth shrinks by 5, newHeight stays,
	/// and the snapshot is unchanged.
	/// </summary>
	private void MoveByDelta(double scale, double offset)
	{
		newWidth -= offset * Math.Cos(Angle);
		newHeight -= offset * Math.Sin(Angle);
		if (pointSnapshot != null)
		{
			((TranslateTransform)pointSnapshot).X += 0.0 - scale * dragOrigin.X * (1.0 - Math.Cos(Angle));
			((TranslateTransform)pointSnapshot).Y += dragOrigin.X * scale * Math.Sin(Angle);
		}
	}

	/// <summary>
	/// Applies the opposite of the snapshot shift made in MoveByDelta, without touching newWidth or
	/// newHeight.
	/// </summary>
	private void ApplyRotationX(double scale)
	{
		if (pointSnapshot != null)
		{
			((TranslateTransform)pointSnapshot).X += scale * dragOrigin.X * (1.0 - Math.Cos(Angle));
			((TranslateTransform)pointSnapshot).Y += 0.0 - dragOrigin.X * scale * Math.Sin(Angle);
		}
	}

	protected void HandlePointChanged(object sender, PropertyChangedEventArgs e)
	{
		// During a drag the thumb sets its own position, so echoed point changes are ignored.
		if (base.IsDragging)
		{
			return;
		}
		try
		{
			// Any exception here, such as a failed cast or an out-of-range PointIndex, is caught
			// and ignored.
			if (sender == ((AbstractGObjectWithPoints)graphicObject).Points[PointIndex])
			{
				SetPosition(sender as GPosition);
			}
		}
		catch
		{
		}
	}

	public void Dispose()
	{
		GC.SuppressFinalize(this);
		Dispose(disposing: true);
	}

	/// <summary>
	/// isDisposed makes repeat calls do nothing; with disposing false only the flag is set.
	/// </summary>
	public void Dispose(bool disposing)
	{
		if (isDisposed)
		{
			return;
		}
		if (disposing)
		{
			try
			{
				// Invoke runs the unhooking on this thumb's dispatcher thread; any failure is
				// ignored so the remaining cleanup still runs.
				Dispatcher.Invoke(new Action(UnsubscribeEvents));
			}
			catch (Exception)
			{
			}
			pointerCache = null;
			activeAdorner = null;
			ContentHost = null;
			graphicObject = null;
			canvas = null;
			ParentCanvas = null;
			CenterThumbPart = null;
			if (locationSnapshot != null)
			{
                locationSnapshot.Dispose();
				locationSnapshot = null;
			}
			if (LocationClone != null)
			{
                LocationClone.Dispose();
				LocationClone = null;
			}
			if (SizeClone != null)
			{
                SizeClone.Dispose();
				SizeClone = null;
			}
			if (PositionClone != null)
			{
				((AbstractPropertyContainer)PositionClone).Dispose();
				PositionClone = null;
			}
			if (PointCopies != null)
			{
				// Each list is drained from the front, disposing every element before it is
				// removed.
				while (PointCopies.Count > 0)
				{
					PointCopies[0].Dispose();
					PointCopies[0] = null;
					PointCopies.RemoveAt(0);
				}
				PointCopies.Clear();
				PointCopies = null;
			}
			adornerElement = null;
			ParentView = null;
			ExtraState = null;
			pointSnapshot = null;
			if (siblingThumbs != null)
			{
				while (siblingThumbs.Count > 0)
				{
					siblingThumbs[0].Dispose();
					siblingThumbs[0] = null;
					siblingThumbs.RemoveAt(0);
				}
				siblingThumbs.Clear();
				siblingThumbs = null;
			}
			if (UpdateTimer != null)
			{
				((Timer)UpdateTimer).Dispose();
				UpdateTimer = null;
			}
			UpdateCallback = null;
			ScrollViewerHost = null;
			ViewHost = null;
		}
		isDisposed = true;
	}

	private void RefreshView()
	{
		((GView)ViewHost).AdjustPanel();
	}

	/// <summary>
	/// Removes the four drag and load handlers through matching delegates.
	/// </summary>
	private void UnsubscribeEvents()
	{
		Loaded -= new RoutedEventHandler(OnLoaded);
		DragStarted -= new DragStartedEventHandler(OnThumbDragStarted);
		DragDelta -= new DragDeltaEventHandler(HandleDragDelta);
		DragCompleted -= new DragCompletedEventHandler(OnDragCompleted);
	}

	protected delegate void RefreshDelegate();
}
