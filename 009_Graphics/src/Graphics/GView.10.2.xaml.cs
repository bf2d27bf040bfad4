using ConfigSuite.ProjectSettings;
using Editors;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics
{
    /// <summary>
    /// All IDocuments are user controls that return a view. This is the view
    /// for vector graphics that implement the document interface and behaviors.
    /// </summary>
    public partial class GView : Grid, IView
    {
#if false // repeat of GView.8.xaml.cs
        /// <summary>
        /// Handles mouse down on the ScrollViewer.
        /// </summary>
        private void scroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // We need to take over the keyboard or the design becomes unresponsive to keyboard entry
                FocusManager.SetFocusedElement(this, this.scroll);

                Point q = Mouse.GetPosition(topCanvas);

                // Clicks inside the canvas itself are handled by the offset panel.
                if (q.X > 0 && q.X < topCanvas.Width && q.Y > 0 && q.Y < topCanvas.Height)
                {
                    return;
                }

                // Recorded before the scrollbar lookup so the press point is kept even if a later
                // step throws.
                startmovepoint = e.GetPosition(topCanvas);
                Point panelPos = Mouse.GetPosition(offsetPanel);
                Point panelSize = new Point(offsetPanel.ActualWidth, offsetPanel.ActualHeight);
                Point p = Mouse.GetPosition(scroll);

                // Acquire scrollbars to act as surrogates for yuck ScrollViewer not raising events
                List<ScrollBar> currentScrollbars = WPFHelper.FindAllVisualChild<ScrollBar>(scroll);

                // The click must not land on the scrollbars.
                bool flag1 = p.Y < scroll.ActualHeight - currentScrollbars[currentScrollbars.Count - 1].ActualHeight &&
                    p.X < scroll.ActualWidth - currentScrollbars[currentScrollbars.Count - 2].ActualWidth;
                // The click must lie in the area around the canvas.
                bool flag2 = q.X > -topCanvas.Width && q.X < topCanvas.Width * 2 &&
                    q.Y > -topCanvas.Height && q.Y < topCanvas.Height * 2;
                // Whether the click is inside the offset panel.
                bool flag3 = panelPos.X > 0 && panelPos.X < panelSize.X && panelPos.Y > 0 && panelPos.Y < panelSize.Y;
                // Whether the click is on a thumb.
                bool flag4 = Mouse.DirectlyOver is FrameworkElement element && element.TemplatedParent is Thumb;

                // Polygon, PolyLine and Line are built from successive clicks, so a press with
                // those tools must not start a selection rectangle.
                if (flag1 && !flag3 && !flag4 &&
                    !m_oGOCreateTool.IsCreatingAnObject() &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                {
                    drawSelectionRect(q);
                }

                // Object creation needs only the scrollbar check and the extended area, so it can
                // run in the same press that started a selection rectangle.
                if (flag1 && flag2)
                {
                    Create_object(e);
                }
            }
            catch (Exception ex)
            {
                // Any failure while handling the press ends the selection control state rather
                // than leaving it half started.
                SelectControl_Finalize();
            }
        }
#endif

        private void offsetPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // We need to take over the keyboard or the design becomes unresponsive to keyboard entry
                FocusManager.SetFocusedElement(this, this.scroll);

                Point pos = Mouse.GetPosition(topCanvas);
                startmovepoint = e.GetPosition(topCanvas);

                // Edges count as outside, since the comparisons are strict.
                bool insideCanvas = pos.X > 0 && pos.X < topCanvas.Width && pos.Y > 0 && pos.Y < topCanvas.Height;

                // Outside the canvas a selection rectangle is started, unless an object is being created.
                if (!insideCanvas &&
                    !m_oGOCreateTool.IsCreatingAnObject() &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine &&
                    m_oGOCreateTool.CurrentTool != GraphicsObjects.Line)
                {
                    drawSelectionRect(pos);
                }
            }
            catch (Exception ex)
            {
                SelectControl_Finalize();
            }
        }

        private void offsetPanel_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Nothing to do while the mouse is captured
                if (m_bMouseCapturing)
                {
                    return;
                }

                Point pos = Mouse.GetPosition(topCanvas);
                Point position = Mouse.GetPosition(scroll);
                List<ScrollBar> currentScrollbars = WPFHelper.FindAllVisualChild<ScrollBar>(scroll);

                bool flag1 = position.Y < scroll.ActualHeight - currentScrollbars[currentScrollbars.Count - 1].ActualHeight &&
                    position.X < scroll.ActualWidth - currentScrollbars[currentScrollbars.Count - 2].ActualWidth;
                // Accepts points up to one canvas size beyond each edge, for example -W to 2W
                // horizontally.
                bool flag2 = pos.X > -topCanvas.Width && pos.X < topCanvas.Width * 2 &&
                    pos.Y > -topCanvas.Height && pos.Y < topCanvas.Height * 2;

                // Show the creation cursor only while an object is being created within bounds.
                if (flag1 && flag2 && m_oGOCreateTool.IsCreatingAnObject())
                {
                    scroll.Cursor = m_oGOCreateTool.CurrentCursor();
                }
                else
                {
                    scroll.Cursor = Cursors.Arrow;
                }

                if (e.LeftButton == MouseButtonState.Pressed)
                {
                    // Drag-drawn shapes follow the pointer only while the left button is held and
                    // no automatic resize is in progress.
                    if (m_oGOCreateTool.CurrentTool != GraphicsObjects.PolyLine &&
                        m_oGOCreateTool.CurrentTool != GraphicsObjects.Polygon &&
                        m_oGOCreateTool.CurrentTool != GraphicsObjects.Line &&
                        m_oGOCreateTool.IsCreatingAnObject() &&
                        !m_bAutomaticResizing)
                    {
                        pos = SnapPointToGrid(pos);
                        // Shift held alone passes true; Shift together with another modifier does
                        // not.
                        m_oGOCreateTool.UpdateCanvas(pos, Keyboard.Modifiers == ModifierKeys.Shift);
                        AdjustPanel();
                    }
                    // The move is marked handled with the button down even when no shape was
                    // updated.
                    e.Handled = true;
                }

                // Click-built shapes follow the pointer without a pressed button, once the first
                // point has been placed.
                if (m_oGOCreateTool.CurrentTool == GraphicsObjects.PolyLine ||
                    m_oGOCreateTool.CurrentTool == GraphicsObjects.Polygon ||
                    m_oGOCreateTool.CurrentTool == GraphicsObjects.Line)
                {
                    // Update the creation of a vector object
                    if (m_oGOCreateTool.IsCreatingAnObject() &&
                        m_oGOCreateTool.CreationPoints.Count > 0 &&
                        !m_bAutomaticResizing)
                    {
                        pos = SnapPointToGrid(pos);
                        m_oGOCreateTool.UpdateCanvas(pos, Keyboard.Modifiers == ModifierKeys.Shift);
                        AdjustPanel();
                    }
                    // With a multi-click tool the move is always marked handled, whether or not
                    // the shape changed.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                SelectControl_Finalize();
            }
        }

        /// <summary>
        /// Snaps the incoming value to the grid's size if enabled.
        /// </summary>
        public double SnapValueToGrid(double value)
        {
            // Snapping applies only when the grid is shown and larger than 1; a grid size of 0 or
            // 1 leaves the value unchanged.
            if (ProjectSettingsHandler.ShowGrid && Document.GridSize > 1)
            {
                // Clamp between 1px and 1000px. Anything else is insanity.
                var s = Math.Clamp(Document.GridSize, 1, 1000);
                // Rounds half up to the nearest multiple of s: with s = 10, 14 gives
                // floor(19/10)*10 = 10 and 15 gives floor(20/10)*10 = 20; -5 gives 0.
                return Math.Floor((value + s / 2.0) / s) * s;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Snaps the incoming point to the grid if enabled.
        /// </summary>
        public Point SnapPointToGrid(Point point)
        {
            if (ProjectSettingsHandler.ShowGrid && Document.GridSize > 1)
            {
                var s = Math.Clamp(Document.GridSize, 1, 1000);
                // Same half-up rounding as SnapValueToGrid, applied to X and Y separately, so the
                // point lands on the nearest grid intersection.
                return new Point(Math.Floor((point.X + s / 2.0) / s) * s,
                    Math.Floor((point.Y + s / 2.0) / s) * s);
            }
            else
            {
                return point;
            }
        }
    }
}
