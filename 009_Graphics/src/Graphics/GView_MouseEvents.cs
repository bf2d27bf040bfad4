/*
 * Handles mouse input on the panel around the drawing canvas of the partial GView. A press outside
 * the canvas starts a selection rectangle. A move sets the cursor and, while an object is being
 * created, passes grid-snapped positions to the creation tool and then calls AdjustPanel. The
 * snapping helpers round coordinates to the nearest grid multiple, but only while the grid is
 * shown. Both handlers swallow any exception and call SelectControl_Finalize.
 */
using ConfigSuite;
using Editors;
using Editors.GraphicComponents.GraphicPropertyItems;
using Kernel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using WPFHelpers;
using static Graphics.GView;

namespace Graphics
{
    public partial class GView
    {
        private void offsetPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                FocusManager.SetFocusedElement(this, scroll);

                Point p = Mouse.GetPosition(topCanvas);

                startmovepoint = e.GetPosition(topCanvas);

                // Presses strictly inside the canvas return here, so only presses on the
                // surrounding area, or exactly on its edge, go on.
                if (p.X > 0 && p.X < topCanvas.Width && p.Y > 0 && p.Y < topCanvas.Height)
                {
                    return;
                }

                if (m_oGOCreateTool.IsCreatingAnObject())
                {
                    return;
                }

                // The Polygon, PolyLine and Line tools never start a selection rectangle from this
                // handler.
                if (m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon && m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine && m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                {
                    drawSelectionRect(p);
                }
            }
            catch (Exception)
            {
                SelectControl_Finalize();
            }
        }

        private void offsetPanel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // All move handling is skipped while m_bMouseCapturing is set.
                if (!m_bMouseCapturing)
                {
                    Point p = Mouse.GetPosition(topCanvas);

                    Point offset = Mouse.GetPosition(scroll);

                    List<System.Windows.Controls.Primitives.ScrollBar> Scrollbars = WPFHelper.FindAllVisualChild<System.Windows.Controls.Primitives.ScrollBar>(scroll);

                    // The last ScrollBar found bounds Y and the second-to-last bounds X, so at
                    // least two ScrollBars must exist. The pointer must also lie within one canvas
                    // size beyond each edge (width 500 allows X from -500 to 1000, exclusive), and
                    // an object must be in creation.
                    if (offset.Y < scroll.ActualHeight - Scrollbars[Scrollbars.Count - 1].ActualHeight && offset.X < scroll.ActualWidth - Scrollbars[Scrollbars.Count - 2].ActualWidth && p.X > -topCanvas.Width && p.X < topCanvas.Width * 2 && p.Y > -topCanvas.Height && p.Y < topCanvas.Height * 2 && m_oGOCreateTool.IsCreatingAnObject())
                    {
                        scroll.Cursor = m_oGOCreateTool.CurrentCursor();
                    }
                    else
                    {
                        scroll.Cursor = Cursors.Arrow;
                    }

                    // Whenever the left button is held, the event is marked handled, whatever the
                    // tool.
                    if (e.LeftButton == MouseButtonState.Pressed)
                    {
                        if (m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine && m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon && m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                        {
                            if (m_oGOCreateTool.IsCreatingAnObject() && !m_bAutomaticResizing)
                            {
                                // The Shift flag is true only when Shift is the sole modifier
                                // held.
                                p = SnapPointToGrid(p);

                                m_oGOCreateTool.UpdateCanvas(p, Keyboard.Modifiers == ModifierKeys.Shift);

                                AdjustPanel();
                            }
                        }
                        e.Handled = true;
                    }

                    // Multi-point tools update on every move, with or without a button, once at
                    // least one creation point exists.
                    if (m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine || m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon || m_oGOCreateTool.CurrentTool == GraphicsObjects.Line)
                    {
                        if (m_oGOCreateTool.IsCreatingAnObject())
                        {
                            if (m_oGOCreateTool.CreationPoints.Count > 0)
                            {
                                if (!m_bAutomaticResizing)
                                {
                                    p = SnapPointToGrid(p);

                                    m_oGOCreateTool.UpdateCanvas(p, Keyboard.Modifiers == ModifierKeys.Shift);

                                    AdjustPanel();
                                }
                            }
                        }
                        e.Handled = true;
                    }
                }
            }
            catch (Exception)
            {
                SelectControl_Finalize();
            }
        }

        public double SnapValueToGrid(double value)
        {
            if (ProjectSettings.ProjectSettingsHandler.ShowGrid && Document.GridSize > 1)
            {
                // GridSize above 1000 is capped at 1000.
                double g = Math.Clamp(Document.GridSize, 1, 1000);

                // Adding half a step then flooring rounds to the nearest multiple, with halves
                // going up. With g=10, 14 gives 10, 15 gives 20, and -15 gives -10.
                return Math.Floor((value + g / 2) / g) * g;
            }

            return value;
        }

        public Point SnapPointToGrid(Point point)
        {
            if (ProjectSettings.ProjectSettingsHandler.ShowGrid && Document.GridSize > 1)
            {
                double g = Math.Clamp(Document.GridSize, 1, 1000);

                // The same rounding is applied to each axis on its own.
                return new Point(Math.Floor((point.X + g / 2) / g) * g, Math.Floor((point.Y + g / 2) / g) * g);
            }

            return point;
        }

    }
}
