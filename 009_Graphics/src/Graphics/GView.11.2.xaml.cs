/*
 * Handles mouse movement over the drawing canvas and starts and ends panning. Each move is sent to
 * the first active mode in a fixed order, and that mode's handler runs. The modes are
 * mouse-capture panning, panning, duplicating, moving, sizing, rotating, selecting and object
 * creation. If no mode is active, the handler only updates the hover cursor. The modes are chosen
 * through shared flags such as m_bPanning and m_bMouseCapturing. PanInitialSettings sets those
 * flags, captures the mouse and adds the pan marker, and EndPan undoes these steps.
 */
using Editors;
using Graphics.Controls;
using Graphics.Editor;
using Graphics.GraphicElements;
using Graphics.Global;
using Graphics.Handles;
using Graphics.Objects;
using Graphics.Objects.Animated;
using Graphics.Primary;
using Graphics.Symbols;
using Graphics.Undo;
using Microsoft.Research.DynamicDataDisplay;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Graphics
	{
	public partial class GView : Grid, IView
		{

		#region MouseMove

		/// <summary>
		/// Almost every branch calls AdjustPanel and returns, so at most one mode acts per move.
		/// Any exception ends the interaction through SelectControl_Finalize.
		/// </summary>
		private void topCanvas_MouseMove(object sender, MouseEventArgs e)
			{
			try
				{
				if(m_bMouseCapturing)
					{
					//We simply pan and we don´t do nothing else
					panModeMouse = true;
					topCanvas.Cursor = Cursors.Hand;

					// The handler is declared as null first so that its own lambda can refer to it
					// when it unsubscribes.
					EventHandler eventHandler = null;
					MouseButtonEventHandler mouseButtonEventHandler = (s, se) =>
					{
						topCanvas.Cursor = Cursors.Arrow;
					};

					// On the first rendered frame after subscribing, both handlers are removed.
					// The arrow-cursor reset therefore fires only for a main-window mouse-up that
					// comes before that frame.
					eventHandler = (s, se) =>
					{
						Application.Current.MainWindow.MouseUp -= mouseButtonEventHandler;
						CompositionTarget.Rendering -= eventHandler;
					};

					Application.Current.MainWindow.MouseUp += mouseButtonEventHandler;
					CompositionTarget.Rendering += eventHandler;

					Pan();
					AdjustPanel();
					return;
					}

				Point nextMovePoint = Mouse.GetPosition(scroll);

				// A pointer within 10 units of the scroll viewer's left or top edge resets the
				// cursor and skips all mode handling.
				if((nextMovePoint.X < 10) || (nextMovePoint.Y < 10))
					{
					scroll.Cursor = Cursors.Arrow;
					return;
					}

				#region Panning and Duplicating
				Point movePoint = Mouse.GetPosition(topCanvas);

				if(m_bPanning)
					{
					Pan();
					AdjustPanel();
					return;
					}

				if((m_bDuplicating) && (SelectedObjects.Count == 1))
					{
					DuplicateObjects();
					AdjustPanel();
					return;
					}
				#endregion Panning and Duplicating

				if(m_bMoving)
					{
					// The offset is measured from mouseOffset in offsetPanel coordinates.
					// MoveObjects moves mouseOffset forward by the snapped amount.
					Vector offsetVector = Mouse.GetPosition(offsetPanel) - mouseOffset;
					MoveObjects(offsetVector);
					AdjustPanel();
					return;
					}

				if(m_bSizing)
					{
					Resizing(movePoint);
					AdjustPanel();
					return;
					}

				if(m_bRotating)
					{
					Rotating(movePoint);
					AdjustPanel();
					return;
					}

				if(m_bSelecting)
					{
					SelectingObjects(movePoint);
					AdjustPanel();
					return;
					}

				// The point is snapped before the creation update and the hit test, so both use
				// grid positions.
				var positionQueried = SnapPointToGrid(movePoint);

				if(m_oGOCreateTool.IsCreatingAnObject())
					{
					m_oGOCreateTool.UpdateCanvas(positionQueried, Keyboard.Modifiers == ModifierKeys.Control);
					AdjustPanel();
					return;
					}

				FrameworkElement frameworkElement = this.HitTest(positionQueried);

				if(frameworkElement == null)
					{
					scroll.Cursor = Cursors.Arrow;
					return;
					}

				IGraphicObject graphicObject = GraphicObjectFromFrameworkElement(frameworkElement);

				// Over a line, polyline, polygon or other object, the cross cursor appears only
				// when exactly one object is selected. A GNetControl instead gets the hand cursor
				// on topCanvas.
				if(graphicObject is GPolygon)
					{
					if(SelectedObjects.Count == 1)
						{
						scroll.Cursor = Cursors.Cross;
						}

					AdjustPanel();
					return;
					}

				if(graphicObject is GPolyLine)
					{
					if(SelectedObjects.Count == 1)
						{
						scroll.Cursor = Cursors.Cross;
						}

					AdjustPanel();
					return;
					}

				if(graphicObject is GLine)
					{
					if(SelectedObjects.Count == 1)
						{
						scroll.Cursor = Cursors.Cross;
						}

					AdjustPanel();
					return;
					}

				if(graphicObject is GNetControl)
					{
					topCanvas.Cursor = Cursors.Hand;
					AdjustPanel();
					return;
					}

				if(graphicObject != null)
					{
					if(SelectedObjects.Count == 1)
						{
						scroll.Cursor = Cursors.Cross;
						}
					AdjustPanel();
					return;
					}

				// No object is under the pointer, but creation points are pending, so the shape
				// being created follows the pointer.
				if(m_oGOCreateTool.CreationPoints.Count > 0)
					{
					if(m_bAutomaticResizing)
						{
						Resizing(movePoint);
						AdjustPanel();
						return;
						}

					endmovepoint = movePoint;
					var snapToGridPoint = SnapPointToGrid(endmovepoint);
					m_oGOCreateTool.UpdateCanvas(snapToGridPoint, Keyboard.Modifiers == ModifierKeys.Control);

					AdjustPanel();
					return;
					}
				AdjustPanel();
				return;
				}
			catch(Exception)
				{
				SelectControl_Finalize();
				}


			}
		#endregion MouseMove

		#region LauncherMoveObjects

		private void MoveObjects(Vector offsetVector)
			{
			// If a snapped component is zero, mouseOffset on that axis stays unchanged. A sub-step
			// drag therefore keeps adding up from the same origin until it reaches a snapped step.
			Point vectorWithSnapping = SnapPointToGrid(offsetVector.ToPoint());

			if(vectorWithSnapping.X != 0)
				{
				m_dLastOffsetX = vectorWithSnapping.X;
				}

			if(vectorWithSnapping.Y != 0)
				{
				m_dLastOffsetY = vectorWithSnapping.Y;
				}

			if(vectorWithSnapping.X != 0)
				{
				mouseOffset.X += vectorWithSnapping.X;
				}

			if(vectorWithSnapping.Y != 0)
				{
				mouseOffset.Y += vectorWithSnapping.Y;
				}

			MovingObjects(vectorWithSnapping.X, vectorWithSnapping.Y);

			
			}

		#endregion LauncherMoveObjects

		#region Initial & Final enclose area scrolling

		/// <summary>
		/// m_bMouseCapturing makes later moves take the first branch of topCanvas_MouseMove.
		/// </summary>
		private void PanInitialSettings(Point canvasPosition, Point scrollPosition)
			{
			m_bPanning = true;
			startmovepoint = scrollPosition;
			endmovepoint = canvasPosition;
			panMarkerPosition = endmovepoint;

			if(!panModeMouse)
				{
				topCanvas.Cursor = Cursors.ScrollAll;
				}
			else
				{
				topCanvas.Cursor = Cursors.Hand;
				}

			topCanvas.CaptureMouse();
			m_bMouseCapturing = true;

			UpdatePanMarkerPosition();
			// The marker added here is removed again in EndPan.
			topCanvas.Children.Add(panMarker);;

			return;
			}

		private void EndPan()
			{
			m_bPanning = false;

			// In mouse-pan mode the capture is not released here; only the panModeMouse flag is
			// cleared.
			if(!panModeMouse)
				{
				topCanvas.ReleaseMouseCapture();
				}
			else
				{
				panModeMouse = false;
				}

			topCanvas.Cursor = null;

			topCanvas.Children.Remove(panMarker);

			// The final scroll offsets are saved to VOffset and HOffset.
			VOffset = scroll.VerticalOffset;
			HOffset = scroll.HorizontalOffset;

			return;
			}

		#endregion Initial & Final enclose area scrolling
		}
	}
