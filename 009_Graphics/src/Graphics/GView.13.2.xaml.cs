/*
 * Moves the current selection by a mouse drag offset and scrolls the view when the drag reaches a
 * viewport edge. First the scroll step is capped: it is 1, or 0.8 when the selection's bounding
 * box is wider or taller than the viewport. One selected object is checked against the panel's
 * placement limits and snapped to the grid. Several objects are clamped as a group to a band from
 * minus one to plus two canvas sizes. The shared edges, isMouseOutOfLimit and _mouseInitialPoint
 * state carries across calls, so an object stuck at a limit only follows the mouse again once the
 * cursor returns past its grab point.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics.Controls;
using Graphics.Objects;
using Graphics.Objects.Properties;
namespace Graphics;

public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
{
	private void MovingObjects(double offsetX, double offsetY)
	{
		MouseMoving = true;
		bool moved = false;
		double scrollX = offsetX;
		double scrollY = offsetY;
		// A nonzero edge means the pointer is in a scrolling zone; edge doubles as the scrolling
		// flag and as the condition for scrolling the viewer at the end.
		ViewEdge edge = GetCurrentScrollViewerEdge(false);
		DynamicCanvas.IsScrolling = edge != 0;

		// Capping only applies when the pointer is at an edge and the view can still scroll on an
		// axis that has movement; otherwise scrollX and scrollY keep the raw offsets.
		if (edge != 0 && ((offsetX != 0 && scroll.ScrollableWidth > 0) || (offsetY != 0 && scroll.ScrollableHeight > 0)))
		{
			bool atRight = (edge & ViewEdge.Right) != 0 || (edge & ViewEdge.InnerRight) != 0;
			bool atLeft = (edge & ViewEdge.Left) != 0 || (edge & ViewEdge.InnerLeft) != 0;
			bool atBottom = (edge & ViewEdge.Bottom) != 0 || (edge & ViewEdge.InnerBottom) != 0;
			bool atTop = (edge & ViewEdge.Top) != 0 || (edge & ViewEdge.InnerTop) != 0;
			double step = 1;

			if (m_oSelectedObjects != null)
			{
				// Nullable bounds let the first item seed each minimum and maximum without a
				// sentinel value.
				double? minLeft = null;
				double? maxRight = null;
				double? minTop = null;
				double? maxBottom = null;

				foreach (var item in m_oSelectedObjects)
				{
					minLeft = !minLeft.HasValue || item.Location._Left < minLeft ? item.Location._Left : minLeft;
					minTop = !minTop.HasValue || item.Location._Top < minTop ? item.Location._Top : minTop;
					maxRight = !maxRight.HasValue || item.Location._Left + item.Size._Width > maxRight ? item.Location._Left + item.Size._Width : maxRight;
					maxBottom = !maxBottom.HasValue || item.Location._Top + item.Size._Height > maxBottom ? item.Location._Top + item.Size._Height : maxBottom;
				}

				// The height test runs only when the width fits; either oversize dimension is
				// enough to slow scrolling to 0.8.
				double? width = maxRight - minLeft;
				if (width > scroll.ViewportWidth)
				{
					step = 0.8;
				}
				else
				{
					double? height = maxBottom - minTop;
					if (height > scroll.ViewportHeight)
					{
						step = 0.8;
					}
				}
			}

			// Only a drag that goes beyond the step toward the touched edge is capped. For
			// example, offsetX 5 at the right edge becomes scrollX 1, while offsetX 0.5 is left as
			// is.
			if (atRight && offsetX > step)
			{
				scrollX = step;
			}
			if (atLeft && offsetX < -step)
			{
				scrollX = -step;
			}
			if (atBottom && offsetY > step)
			{
				scrollY = step;
			}
			if (atTop && offsetY < -step)
			{
				scrollY = -step;
			}
		}

		if (m_oSelectedObjects.Count == 1)
		{
			if (!(m_oSelectedObjects[0] is GViewElement))
			{
				var gObject = m_oSelectedObjects[0] as AbstractGObject;
				if (gObject != null)
				{
					if (!gObject.Draggable.Value)
					{
						isMovingUndraggable = true;
					}
					else if (!(gObject is GGrouping grouping && grouping.IsLocked.Value))
					{
						// ValidateObjectLocation may rewrite scrollX, scrollY and the edges flags
						// by reference; a false result switches into out-of-limit mode, which
						// persists across calls.
						if (!offsetPanel.ValidateObjectLocation(gObject, ref scrollX, ref scrollY, ref edges))
						{
							isMouseOutOfLimit = true;
						}

						// In out-of-limit mode an axis moves freely only if neither of its edges
						// is flagged. A flagged edge is released once the cursor, measured on the
						// component, is back on the inner side of the original grab point.
						if (isMouseOutOfLimit)
						{
							if (!edges[ViewEdge.Right] && !edges[ViewEdge.Left])
							{
								gObject.Location._Left += offsetX;
							}
							else if (edges[ViewEdge.Right] && Mouse.GetPosition(gObject.Component).X <= _mouseInitialPoint[gObject].X)
							{
								edges[ViewEdge.Right] = false;
								gObject.Location._Left += offsetX;
							}
							else if (edges[ViewEdge.Left] && Mouse.GetPosition(gObject.Component).X >= _mouseInitialPoint[gObject].X)
							{
								edges[ViewEdge.Left] = false;
								gObject.Location._Left += offsetX;
							}

							if (!edges[ViewEdge.Top] && !edges[ViewEdge.Bottom])
							{
								gObject.Location._Top += offsetY;
							}
							else if (edges[ViewEdge.Bottom] && Mouse.GetPosition(gObject.Component).Y <= _mouseInitialPoint[gObject].Y)
							{
								edges[ViewEdge.Bottom] = false;
								gObject.Location._Top += offsetY;
							}
							else if (edges[ViewEdge.Top] && Mouse.GetPosition(gObject.Component).Y >= _mouseInitialPoint[gObject].Y)
							{
								edges[ViewEdge.Top] = false;
								gObject.Location._Top += offsetY;
							}

							// After every flag is cleared, the object is re-anchored to the
							// absolute cursor position minus the grab offset, so it does not lag
							// behind the cursor.
							if (!edges.Values.Contains(true))
							{
								isMouseOutOfLimit = false;
								gObject.Location._Left = Mouse.GetPosition(topCanvas).X - _mouseInitialPoint[gObject].X;
								gObject.Location._Top = Mouse.GetPosition(topCanvas).Y - _mouseInitialPoint[gObject].Y;
							}
						}
						else
						{
							// Normal movement: the offsets are adjusted for the scroll amounts and
							// edge, then the new top-left is snapped to the grid instead of being
							// added directly.
							updateOffsetMovingObjects(ref offsetX, ref offsetY, scrollX, scrollY, edge);
							var snapped = SnapPointToGrid(new System.Windows.Point(gObject.Location._Left + offsetX, gObject.Location._Top + offsetY));
							gObject.Location._Left = snapped.X;
							gObject.Location._Top = snapped.Y;
						}

						// Point-based objects are not positioned through Canvas attached
						// properties, so only other objects get SetLeft/SetTop and the wrapper
						// update.
						if (!(gObject is AbstractGObjectWithPoints))
						{
							System.Windows.Controls.Canvas.SetLeft(gObject.Component, gObject.Location._Left);
							System.Windows.Controls.Canvas.SetTop(gObject.Component, gObject.Location._Top);
							NetControlWrapperHelper(gObject as GNetControl);
						}
						moved = true;
					}
				}
			}
		}
		else if (m_oSelectedObjects.Count > 1)
		{
			double groupLeft = 0;
			double groupTop = 0;
			double groupRight = 0;
			double groupBottom = 0;
			int count = 0;
			// Starts true and becomes false as soon as any draggable item is found, including a
			// locked grouping, because the reset comes before the lock check.
			isMovingUndraggable = true;

			foreach (var item in m_oSelectedObjects)
			{
				var gObject = item as AbstractGObject;
				if (gObject != null && !gObject.Draggable.Value)
				{
					continue;
				}
				isMovingUndraggable = false;
				if (item is GGrouping grouping && grouping.IsLocked.Value)
				{
					continue;
				}

				// The union box covers only draggable, unlocked items; with none of them, count
				// stays 0 and all four bounds remain 0.
				var bounds = offsetPanel.GetElementBoundingBox(item as AbstractGObject, topCanvas);
				if (count == 0)
				{
					groupRight = bounds.Right;
					groupLeft = bounds.Left;
					groupTop = bounds.Top;
					groupBottom = bounds.Bottom;
				}
				else
				{
					if (bounds.Right > groupRight)
					{
						groupRight = bounds.Right;
					}
					if (bounds.Left < groupLeft)
					{
						groupLeft = bounds.Left;
					}
					if (bounds.Top < groupTop)
					{
						groupTop = bounds.Top;
					}
					if (bounds.Bottom > groupBottom)
					{
						groupBottom = bounds.Bottom;
					}
				}
				count++;
			}

			// The group may extend to twice the canvas size at the bottom and right and to minus
			// one canvas size at the top and left. For example, with height 500, groupBottom 980
			// and offsetY 30, 1010 ≥ 1000, so offsetY becomes 20 and the bottom edge is flagged.
			if (groupBottom + offsetY >= topCanvas.ActualHeight * 2)
			{
				isMouseOutOfLimit = true;
				edges[ViewEdge.Bottom] = true;
				offsetY = topCanvas.ActualHeight * 2 - groupBottom;
			}
			if (groupRight + offsetX >= topCanvas.ActualWidth * 2)
			{
				isMouseOutOfLimit = true;
				edges[ViewEdge.Right] = true;
				offsetX = topCanvas.ActualWidth * 2 - groupRight;
			}
			if (groupTop + offsetY <= -topCanvas.ActualHeight)
			{
				isMouseOutOfLimit = true;
				edges[ViewEdge.Top] = true;
				offsetY = -topCanvas.ActualHeight - groupTop;
			}
			if (groupLeft + offsetX <= -topCanvas.ActualWidth)
			{
				isMouseOutOfLimit = true;
				edges[ViewEdge.Left] = true;
				offsetX = -topCanvas.ActualWidth - groupLeft;
			}

			foreach (var item in m_oSelectedObjects)
			{
				var gObject = item as AbstractGObject;
				if (gObject != null && !gObject.Draggable.Value)
				{
					continue;
				}
				if (item is GGrouping grouping && grouping.IsLocked.Value)
				{
					continue;
				}

				// Uses the same edge release rules as a single selection, applied to each item in
				// turn, so an edge flag cleared by one item affects how later items in this loop
				// are handled.
				if (isMouseOutOfLimit)
				{
					if (!edges[ViewEdge.Right] && !edges[ViewEdge.Left])
					{
						item.Location._Left += offsetX;
					}
					else if (edges[ViewEdge.Right] && Mouse.GetPosition(item.Component).X <= _mouseInitialPoint[item].X)
					{
						edges[ViewEdge.Right] = false;
						item.Location._Left += offsetX;
					}
					else if (edges[ViewEdge.Left] && Mouse.GetPosition(item.Component).X >= _mouseInitialPoint[item].X)
					{
						edges[ViewEdge.Left] = false;
						item.Location._Left += offsetX;
					}

					if (!edges[ViewEdge.Top] && !edges[ViewEdge.Bottom])
					{
						item.Location._Top += offsetY;
					}
					else if (edges[ViewEdge.Bottom] && Mouse.GetPosition(item.Component).Y <= _mouseInitialPoint[item].Y)
					{
						edges[ViewEdge.Bottom] = false;
						item.Location._Top += offsetY;
					}
					else if (edges[ViewEdge.Top] && Mouse.GetPosition(item.Component).Y >= _mouseInitialPoint[item].Y)
					{
						edges[ViewEdge.Top] = false;
						item.Location._Top += offsetY;
					}

					if (!edges.Values.Contains(true))
					{
						isMouseOutOfLimit = false;
						item.Location._Left = Mouse.GetPosition(topCanvas).X - _mouseInitialPoint[item].X;
						item.Location._Top = Mouse.GetPosition(topCanvas).Y - _mouseInitialPoint[item].Y;
					}
				}
				else
				{
					// The offsets are passed by ref inside the loop, so any change
					// updateOffsetMovingObjects makes carries over to the following items; group
					// moves are not snapped to the grid.
					updateOffsetMovingObjects(ref offsetX, ref offsetY, scrollX, scrollY, edge);
					item.Location._Left += offsetX;
					item.Location._Top += offsetY;
				}

				if (!(item is AbstractGObjectWithPoints))
				{
					System.Windows.Controls.Canvas.SetLeft(item.Component, item.Location._Left);
					System.Windows.Controls.Canvas.SetTop(item.Component, item.Location._Top);
				}
				moved = true;
			}
		}

		if (edge != 0)
		{
			// The scroll amount is scaled to grid cells when the grid is shown. For example, a
			// step of 1 with grid size 10 scrolls by 10.
			int gridStep = ProjectSettingsHandler.ShowGrid ? Document.GridSize : 1;
			UpdateScrollViewerOffset(scrollX * gridStep, scrollY * gridStep, edge);
		}

		if (moved)
		{
			_document.IsDirty = true;
		}
		// The document is also marked dirty whenever the selection was not judged entirely
		// undraggable, even if nothing moved.
		if (!isMovingUndraggable)
		{
			_document.IsDirty = true;
		}
		MouseMoving = false;
	}
}
