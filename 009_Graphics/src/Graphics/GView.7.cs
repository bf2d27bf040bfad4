/*
 * Handles pointer motion over the graphics view, choosing one path from flags that other handlers
 * set: auto-panning, hover cursor feedback, dragging or Control-duplicating the selection,
 * rubber-band selection, rotation tracking, and live previews of an object being created.
 * PanInitialSettings starts a pan by capturing the mouse and adding a marker.
 * UpdatePanMarkerPosition places that marker in canvas coordinates. EndPan releases the capture,
 * removes the marker and stores the final scroll offsets. Dragging moves objects in grid-snapped
 * steps through MoveObjects, which advances mouseOffset only by what was actually applied.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Editors;
using Graphics.Objects;
using Microsoft.Research.DynamicDataDisplay;

namespace Graphics
{
    public partial class GView : Grid, IView, INotifyPropertyChanged
    {
        #region CONTROLS LOGIC

        // Controls the left-click state machine
        private void topCanvas_MouseMove(object sender, MouseEventArgs e)
        {
            Vector deltaPoint;
            Point terminalPoint;
            Point mousePosition;
            FrameworkElement sourceElement;
            IGraphicObject sourceObject;

            try
            {
                // m_bMouseCapturing is true only around the CaptureMouse call in
                // PanInitialSettings, so any move event raised during that call is ignored here.
                if (m_bMouseCapturing)
                    return;

                // mousePosition is relative to the sending canvas, while terminalPoint is relative
                // to the scroll viewer, the same space as the startmovepoint anchor used for
                // panning.
                mousePosition = Mouse.GetPosition((IInputElement)sender);
                terminalPoint = Mouse.GetPosition(scroll);

                // While panning, only the pan endpoint is refreshed and Pan does the scrolling; no
                // hover, drag or creation logic runs.
                if (m_bPanning)
                {
                    endmovepoint = terminalPoint;
                    Pan();
                    return;
                }

                if (m_bPrePan)
                    return;

                // Hover cursors are only changed when no sizing, creation or rotation is in
                // progress, so those operations keep their own cursor.
                if (!m_bSizing && !m_oGOCreateTool.IsCreatingAnObject() && !m_bRotating)
                {
                    sourceElement = HitTest(mousePosition);
                    if (sourceElement == null)
                    {
                        topCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                        offsetPanel.Cursor = System.Windows.Input.Cursors.Arrow;
                        scroll.Cursor = System.Windows.Input.Cursors.Arrow;
                    }
                    else
                    {
                        sourceObject = GraphicObjectFromFrameworkElement(sourceElement);
                        // Line-type shapes show a cross only when exactly one object is selected;
                        // otherwise the cursor is left unchanged.
                        if (sourceObject is GPolygon || sourceObject is GPolyLine || sourceObject is GLine)
                        {
                            if (SelectedObjects.Count == 1)
                                topCanvas.Cursor = System.Windows.Input.Cursors.Cross;
                        }
                        else if (sourceObject is GNetControl)
                        {
                            topCanvas.Cursor = System.Windows.Input.Cursors.Hand;
                        }
                        else if (sourceObject != null)
                        {
                            topCanvas.Cursor = System.Windows.Input.Cursors.Arrow;
                            offsetPanel.Cursor = System.Windows.Input.Cursors.Arrow;
                            scroll.Cursor = System.Windows.Input.Cursors.Arrow;
                        }
                    }
                }

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    if (m_bMoving)
                    {
                        // deltaPoint is the drag distance from mouseOffset in offsetPanel
                        // coordinates; because MoveObjects advances mouseOffset, the delta falls
                        // back after each applied step.
                        deltaPoint = Point.Subtract(Mouse.GetPosition(offsetPanel), mouseOffset);
                        // The equality test means Control must be the only modifier. Duplication
                        // starts once the drag exceeds 10 units: delta (6,8) has length 10 and
                        // does nothing, while (6,9) has length ≈10.8 and duplicates then moves.
                        if (Keyboard.Modifiers == ModifierKeys.Control)
                        {
                            var g = 10;
                            if (deltaPoint.Length > g)
                            {
                                DuplicateObjects();
                                MoveObjects(deltaPoint);
                            }
                        }
                        else if (m_bNotFirstClick)
                        {
                            MoveObjects(deltaPoint);
                        }
                        else
                        {
                            m_bNotFirstClick = true;
                        }

                        AdjustPanel();
                        e.Handled = true;
                    }
                    else if (m_bSelecting)
                    {
                        SelectingObjects(mousePosition);
                    }
                    else if (m_bRotating)
                    {
                        endmovepoint = mousePosition;
                    }

                    // Resetting startmovepoint makes the next event measure from the current
                    // pointer position.
                    if (m_bDuplicating || m_bSizing || m_bMoving || m_bRotating)
                        startmovepoint = mousePosition;

                    // Shapes other than polyline, polygon and line preview only while the left
                    // button is held; Shift is passed to UpdateCanvas as a constraint flag.
                    if (m_oGOCreateTool.CurrentTool != GView.GraphicsObjects.PolyLine
                        && m_oGOCreateTool.CurrentTool != GView.GraphicsObjects.Polygon
                        && m_oGOCreateTool.CurrentTool != GView.GraphicsObjects.Line
                        && m_oGOCreateTool.IsCreatingAnObject()
                        && !m_bAutomaticResizing)
                    {
                        mousePosition = SnapPointToGrid(mousePosition);
                        m_oGOCreateTool.UpdateCanvas(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
                        AdjustPanel();
                    }
                }

                // Line-type shapes are built click by click, so their preview follows the pointer
                // even with no button pressed, once at least one creation point exists.
                if ((m_oGOCreateTool.CurrentTool == GView.GraphicsObjects.PolyLine
                     || m_oGOCreateTool.CurrentTool == GView.GraphicsObjects.Polygon
                     || m_oGOCreateTool.CurrentTool == GView.GraphicsObjects.Line)
                    && m_oGOCreateTool.IsCreatingAnObject()
                    && m_oGOCreateTool.CreationPoints.Count > 0
                    && !m_bAutomaticResizing)
                {
                    mousePosition = SnapPointToGrid(mousePosition);
                    m_oGOCreateTool.UpdateCanvas(mousePosition, Keyboard.Modifiers == ModifierKeys.Shift);
                    AdjustPanel();
                }

                if (changeViewHandler != null)
                    changeViewHandler.Invoke(this, null);
            }
            catch (Exception)
            {
                SelectControl_Finalize();
            }
        }

        private void MoveObjects(Vector offsetVector)
        {
            // If snapping gives zero on both axes, nothing moves and mouseOffset is unchanged, so
            // small motions build up in deltaPoint until they reach a snapped step.
            Point offset = SnapPointToGrid(MathHelper.ToPoint(offsetVector));
            if (offset.X == 0 && offset.Y == 0)
                return;

            // Each axis keeps its last non-zero offset; a zero component leaves the stored value
            // as it was.
            if (offset.X != 0)
                m_dLastOffsetX = offset.X;
            if (offset.Y != 0)
                m_dLastOffsetY = offset.Y;

            mouseOffset.X += offset.X;
            mouseOffset.Y += offset.Y;
            MovingObjects(offset.X, offset.Y);
        }

        // Inits automatic panning
        private void PanInitialSettings(Point canvasPosition, Point scrollPosition)
        {
            m_bPanning = true;
            topCanvas.Cursor = System.Windows.Input.Cursors.ScrollAll;
            // startmovepoint anchors the pan in scroll-viewer coordinates; later move events
            // overwrite endmovepoint with scroll coordinates too.
            startmovepoint = scrollPosition;
            endmovepoint = canvasPosition;
            panMarkerPosition = endmovepoint;
            topCanvas.Children.Add(panMarker);
            m_bMouseCapturing = true;
            topCanvas.CaptureMouse();
            m_bMouseCapturing = false;
            UpdatePanMarkerPosition();
        }

        // Ends auto-pan
        private void EndPan()
        {
            topCanvas.ReleaseMouseCapture();
            m_bPanning = false;
            topCanvas.Children.Remove(panMarker);
            if (panModeMouse)
            {
                panModeMouse = false;
                // A null Cursor drops the local ScrollAll setting so the element falls back to its
                // default cursor.
                topCanvas.Cursor = null;
            }

            VOffset = scroll.VerticalOffset;
            HOffset = scroll.HorizontalOffset;
        }

        // Controls the automatic panning
        private void UpdatePanMarkerPosition()
        {
            Double offsetWidth = 0;
            Double offsetHeight = 0;

            // With no horizontal scroll bar, offsetWidth is half the spare viewport width in
            // unzoomed units, e.g. viewport 1000, canvas 400, zoom 2 gives (1000−800)/4 = 50.
            if (scroll.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed)
            {
                offsetWidth = (scroll.ViewportWidth - topCanvas.Width * ZoomControler.ZoomLevel) / (2 * ZoomControler.ZoomLevel);
            }

            if (scroll.ComputedVerticalScrollBarVisibility == Visibility.Collapsed)
            {
                offsetHeight = (scroll.ViewportHeight - topCanvas.Height * ZoomControler.ZoomLevel) / (2 * ZoomControler.ZoomLevel);
            }

            // The anchor is converted to canvas units by adding the scroll offset, dividing by
            // zoom, then centring the marker, e.g. offset 100, anchor 300, zoom 2, width 20,
            // offsetWidth 0 gives 200 − 10 = 190.
            panMarkerPosition.X = (scroll.HorizontalOffset + startmovepoint.X) / ZoomControler.ZoomLevel - panMarker.Width / 2 - offsetWidth;
            panMarkerPosition.Y = (scroll.VerticalOffset + startmovepoint.Y) / ZoomControler.ZoomLevel - panMarker.Height / 2 - offsetHeight;
            System.Windows.Controls.Canvas.SetLeft(panMarker, panMarkerPosition.X);
            Canvas.SetTop(panMarker, panMarkerPosition.Y);
            VOffset = scroll.VerticalOffset;
            HOffset = scroll.HorizontalOffset;
        }

        #endregion Controls logic
    }
}
