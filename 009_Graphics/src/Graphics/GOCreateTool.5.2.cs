/*
 * Reshapes the element being drawn as the pointer moves while a graphics object is created on a
 * WPF canvas. UpdateCanvas rounds the origin fields and the pointer to whole pixels and makes sure
 * every element in m_oFrameworkElements is a child of m_oCanvas. It then edits only the last
 * element, according to m_oGraphicsObject: a line moves its end point, a polyline or polygon moves
 * its last vertex, and box-shaped kinds resize between the fixed origin (originalLeft,
 * originalTop) and the pointer. With bShifted, lines and segments snap to horizontal, vertical or
 * 45°, and boxes become square. Most coordinates are kept between minus one canvas size and twice
 * the canvas size. Box updates read the element's current Canvas position, so each call builds on
 * what the previous one left.
 */
using GraphicsIfc;
using GView;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Graphics
{
    public partial class GOCreateTool
    {
        /// <summary>
        /// pt is treated as a position in canvas coordinates. Every result is written onto the last
        /// element: into its own geometry (X2/Y2 or Points) or into Width, Height and
        /// Canvas.Left/Top.
        /// </summary>
        public void UpdateCanvas(Point pt, bool bShifted)
        {
            // Snap the creation origin and the mouse position to whole pixels
            originalLeft = Math.Round(originalLeft);
            // These are fields, so the rounding persists between calls and happens even when the
            // list below is empty. Later tests such as ptPosition.X == originalLeft depend on both
            // sides being whole numbers.
            originalTop = Math.Round(originalTop);
            pt.X = Math.Round(pt.X);
            pt.Y = Math.Round(pt.Y);

            // With no elements there is nothing to reshape, and Last() below would throw on an
            // empty list.
            if (m_oFrameworkElements.Count == 0)
            {
                return;
            }

            // Make sure every element being created is on the canvas
            foreach (FrameworkElement oElement in m_oFrameworkElements)
            {
                // The Contains check keeps an element from being added to the canvas twice, which
                // WPF would reject with an exception.
                if (!m_oCanvas.Children.Contains(oElement))
                {
                    m_oCanvas.Children.Add(oElement);
                }
            }

            // Retrieve the framework element at the top of the list
            FrameworkElement oFrameworkElement = m_oFrameworkElements.Last();

            // Current position of the element on the canvas
            Point ptPosition = new Point(Math.Round(Canvas.GetLeft(oFrameworkElement)), Math.Round(Canvas.GetTop(oFrameworkElement)));

            // ptPosition was rounded like the origin, so equality tests against it are exact.
            // Kinds not named in any case fall through the switch and leave the element as it is.
            switch (m_oGraphicsObject)
            {
                // X1/Y1 stay fixed as the start; only X2/Y2 follow the pointer.
                case GView.GraphicsObjects.Line:
                {
                    // This object is a line, get it
                    Line oLine = (Line)oFrameworkElement;

                    if (bShifted)
                    {
                        // The deltas are truncated to int. When they are equal, including both
                        // zero, the vertical branch is taken.
                        int iDeltaX = (int)Math.Abs(pt.X - oLine.X1);
                        int iDeltaY = (int)Math.Abs(pt.Y - oLine.Y1);

                        // Angle of the line from its start point
                        double dLineAngle = Math.Abs(Math.Atan((pt.Y - oLine.Y1) / (pt.X - oLine.X1)) * (180.0 / Math.PI));

                        // A vertical drag divides by zero, which gives infinity and so 90°. A
                        // pointer on the start point gives 0/0 = NaN, which fails this test.
                        // Between 30° and 60° the line snaps to 45°. Below 30° the larger X delta
                        // picks horizontal; above 60° it is vertical.
                        if (dLineAngle >= 30 && dLineAngle <= 60)
                        {
                            // Snap the line to the nearest diagonal
                            double dTan = 0;

                            // These branches pick the pointer's quadrant relative to the start.
                            // The tangent is about +1 for down-right and up-left and about -1 for
                            // down-left and up-right, since y grows downward. Inside 30°–60°
                            // neither delta is zero, so one branch always matches.
                            if (oLine.X1 < pt.X && oLine.Y1 < pt.Y)
                            {
                                dTan = Math.Tan(Math.PI / 4.0);
                            }
                            else if (oLine.X1 > pt.X && oLine.Y1 < pt.Y)
                            {
                                dTan = Math.Tan(3.0 * Math.PI / 4.0);
                            }
                            else if (oLine.X1 > pt.X && oLine.Y1 > pt.Y)
                            {
                                dTan = Math.Tan(5.0 * Math.PI / 4.0);
                            }
                            else if (oLine.X1 < pt.X && oLine.Y1 > pt.Y)
                            {
                                dTan = Math.Tan(7.0 * Math.PI / 4.0);
                            }

                            // The end keeps the pointer's Y, and X is set so that |dx| equals
                            // |dy|. Example: start (10,10) and pointer (40,30) give atan(20/30) ≈
                            // 33.7° and dTan ≈ 1, so the end becomes (30,30).
                            Point ptEnd = new Point(oLine.X1 + (pt.Y - oLine.Y1) / dTan, pt.Y);

                            // Only apply the point when it stays within the allowed area
                            if (ptEnd.Y >= -m_oCanvas.ActualHeight && ptEnd.Y <= m_oCanvas.ActualHeight * 2.0 &&
                                ptEnd.X >= -m_oCanvas.ActualWidth && ptEnd.X <= m_oCanvas.ActualWidth * 2.0)
                            {
                                // A snapped end outside -size..2×size on either axis is not
                                // applied, so the end stays where the previous call put it.
                                oLine.Y2 = ptEnd.Y;
                                oLine.X2 = ptEnd.X;
                            }
                        }
                        else if (iDeltaX > iDeltaY)
                        {
                            // Horizontal line
                            if (pt.X > 0 && pt.X > m_oCanvas.ActualWidth * 2.0)
                            {
                                // A pointer beyond twice the canvas width stops the end at that
                                // limit; the next branch does the same at minus one canvas width.
                                oLine.X2 = m_oCanvas.ActualWidth * 2.0;
                            }
                            else if (pt.X < 0 && pt.X < m_oCanvas.ActualWidth * -1.0)
                            {
                                oLine.X2 = m_oCanvas.ActualWidth * -1.0;
                            }
                            else
                            {
                                oLine.X2 = pt.X;
                            }

                            // Copying Y1 keeps the line level whatever the pointer's vertical
                            // offset.
                            oLine.Y2 = oLine.Y1;
                        }
                        else
                        {
                            // Vertical line
                            oLine.X2 = oLine.X1;

                            // X2 is already pinned to X1. Y2 follows the pointer, clamped to
                            // -ActualHeight..2×ActualHeight.
                            if (pt.Y > 0 && pt.Y > m_oCanvas.ActualHeight * 2.0)
                            {
                                oLine.Y2 = m_oCanvas.ActualHeight * 2.0;
                            }
                            else if (pt.Y < 0 && pt.Y < m_oCanvas.ActualHeight * -1.0)
                            {
                                oLine.Y2 = m_oCanvas.ActualHeight * -1.0;
                            }
                            else
                            {
                                oLine.Y2 = pt.Y;
                            }
                        }
                    }
                    else
                    {
                        // Keep the end point within the allowed area
                        if (pt.X > 0 && pt.X > m_oCanvas.ActualWidth * 2.0)
                        {
                            // Without shift, each axis is clamped on its own. A pointer far
                            // outside still moves the end to the boundary, unlike the snapped
                            // diagonal, which skips the update.
                            oLine.X2 = m_oCanvas.ActualWidth * 2.0;
                        }
                        else if (pt.X < 0 && pt.X < m_oCanvas.ActualWidth * -1.0)
                        {
                            oLine.X2 = m_oCanvas.ActualWidth * -1.0;
                        }
                        else
                        {
                            oLine.X2 = pt.X;
                        }

                        if (pt.Y > 0 && pt.Y > m_oCanvas.ActualHeight * 2.0)
                        {
                            oLine.Y2 = m_oCanvas.ActualHeight * 2.0;
                        }
                        else if (pt.Y < 0 && pt.Y < m_oCanvas.ActualHeight * -1.0)
                        {
                            oLine.Y2 = m_oCanvas.ActualHeight * -1.0;
                        }
                        else
                        {
                            oLine.Y2 = pt.Y;
                        }
                    }
                    break;
                }

                // Both kinds expose a PointCollection whose last entry is the vertex being placed.
                // Only that entry is ever written here.
                case GView.GraphicsObjects.PolyLine:
                case GView.GraphicsObjects.Polygon:
                {
                    PointCollection oPointCollection;

                    // Anything that is not a Polyline is cast to Polygon, so the element has to be
                    // one of the two.
                    if (oFrameworkElement is Polyline)
                    {
                        Polyline oPolyline = (Polyline)oFrameworkElement;

                        // Retrieve the collection of points
                        oPointCollection = oPolyline.Points;
                    }
                    else
                    {
                        Polygon oPolygon = (Polygon)oFrameworkElement;

                        // Retrieve the collection of points
                        oPointCollection = oPolygon.Points;
                    }

                    if (!bShifted)
                    {
                        // Without shift, the moving vertex takes getValidPointPosition(pt)
                        // directly.
                        oPointCollection[oPointCollection.Count - 1] = getValidPointPosition(pt);
                    }
                    else if (oPointCollection.Count > 1)
                    {
                        // Shift needs a previous vertex to measure from, so with a single point a
                        // shifted move changes nothing.
                        Point ptValid = getValidPointPosition(pt);

                        // The point before the one being placed
                        Point ptPrevious = oPointCollection[oPointCollection.Count - 2];

                        int iDeltaX = (int)Math.Abs(pt.X - ptPrevious.X);
                        int iDeltaY = (int)Math.Abs(pt.Y - ptPrevious.Y);

                        // This is the same angle test as for lines, measured from the previous
                        // vertex to the raw pointer rather than to ptValid.
                        double dLineAngle = Math.Abs(Math.Atan((pt.Y - ptPrevious.Y) / (pt.X - ptPrevious.X)) * (180.0 / Math.PI));

                        Point ptEdit = new Point();

                        if (dLineAngle >= 30 && dLineAngle <= 60)
                        {
                            // Snap the segment to the nearest diagonal
                            double dTan = 0;

                            if (ptPrevious.X < pt.X && ptPrevious.Y < pt.Y)
                            {
                                dTan = Math.Tan(Math.PI / 4.0);
                            }
                            else if (ptPrevious.X > pt.X && ptPrevious.Y < pt.Y)
                            {
                                dTan = Math.Tan(3.0 * Math.PI / 4.0);
                            }
                            else if (ptPrevious.X > pt.X && ptPrevious.Y > pt.Y)
                            {
                                dTan = Math.Tan(5.0 * Math.PI / 4.0);
                            }
                            else if (ptPrevious.X < pt.X && ptPrevious.Y > pt.Y)
                            {
                                dTan = Math.Tan(7.0 * Math.PI / 4.0);
                            }

                            // As with lines, the vertex keeps the pointer's Y, and its X puts the
                            // segment at 45°. Example: previous (50,50) and pointer (20,90) give ≈
                            // 53°, dTan ≈ -1 and a target of (10,90).
                            Point ptTarget = new Point(ptPrevious.X + (pt.Y - ptPrevious.Y) / dTan, pt.Y);

                            if (ptTarget.Y >= -m_oCanvas.ActualHeight && ptTarget.Y <= m_oCanvas.ActualHeight * 2.0 &&
                                ptTarget.X >= -m_oCanvas.ActualWidth && ptTarget.X <= m_oCanvas.ActualWidth * 2.0)
                            {
                                ptEdit.Y = ptTarget.Y;
                                ptEdit.X = ptTarget.X;
                            }
                        }
                        else if (iDeltaX > iDeltaY)
                        {
                            // Horizontal segment
                            ptEdit.X = ptValid.X;
                            // The segment is level because Y is copied from the previous vertex. X
                            // comes from ptValid, not from the raw pointer.
                            ptEdit.Y = ptPrevious.Y;
                        }
                        else
                        {
                            // Vertical segment
                            ptEdit.X = ptPrevious.X;
                            // X was copied from the previous vertex, so only Y follows the
                            // pointer.
                            ptEdit.Y = ptValid.Y;
                        }

                        // Assigning by index keeps the count unchanged, so every move edits the
                        // same pending vertex.
                        oPointCollection[oPointCollection.Count - 1] = ptEdit;
                    }
                    break;
                }

                // Each of these kinds is a box with one corner at the origin and the opposite
                // corner following the pointer. Left or Top moves whenever the pointer passes left
                // of or above the origin, so Width and Height stay non-negative spans.
                case GView.GraphicsObjects.Button:
                case GView.GraphicsObjects.TextBox:
                case GView.GraphicsObjects.CheckBox:
                case GView.GraphicsObjects.ComboBox:
                case GView.GraphicsObjects.Bitmap:
                case GView.GraphicsObjects.MultitagViewer:
                case GView.GraphicsObjects.MatrixGrid:
                case GView.GraphicsObjects.RadioButton:
                case GView.GraphicsObjects.Alarm:
                case GView.GraphicsObjects.Rectangle:
                case GView.GraphicsObjects.Ellipse:
                case GView.GraphicsObjects.Label:
                case GView.GraphicsObjects.Grouping:
                case GView.GraphicsObjects.NetControl:
                case GView.GraphicsObjects.GroupBox:
                case GView.GraphicsObjects.Tab:
                case GView.GraphicsObjects.Menu:
                case GView.GraphicsObjects.GroupScreen:
                case GView.GraphicsObjects.Trend:
                case GView.GraphicsObjects.TrendScottPlot:
                case GView.GraphicsObjects.BarGraph:
                case GView.GraphicsObjects.ScatterGraph:
                case GView.GraphicsObjects.PieGraph:
                case GView.GraphicsObjects.Symbol:
                case GView.GraphicsObjects.UserObject:
                case GView.GraphicsObjects.DataGrid:
                case GView.GraphicsObjects.Dashboard:
                case GView.GraphicsObjects.Slider:
                case GView.GraphicsObjects.VideoPlayer:
                case GView.GraphicsObjects.Browser:
                case GView.GraphicsObjects.ListBox:
                case GView.GraphicsObjects.DateTimePicker:
                case GView.GraphicsObjects.SmartMessage:
                {
                    // When shifted below the allowed area the width follows the height
                    bool bSkipWidth = bShifted && pt.Y > m_oCanvas.ActualHeight * 2.0;

                    // Horizontal size and position
                    if (pt.X - ptPosition.X > 0)
                    {
                        // Here the pointer is right of the current left edge. If that edge still
                        // sits at the origin, the box grows rightward, capped at 2 × ActualWidth.
                        // Example: origin (100,100) and pointer (250,180) give Width 150.
                        if (ptPosition.X == originalLeft)
                        {
                            if (pt.X > m_oCanvas.ActualWidth * 2.0)
                            {
                                oFrameworkElement.Width = m_oCanvas.ActualWidth * 2.0 - ptPosition.X;
                            }
                            else if (!bSkipWidth)
                            {
                                oFrameworkElement.Width = pt.X - ptPosition.X;
                            }
                        }
                        else if (originalLeft - pt.X >= 0)
                        {
                            // An earlier call moved the left edge left of the origin, and the
                            // pointer is still left of it. The edge follows the pointer, and Width
                            // spans back to originalLeft.
                            if (pt.X > m_oCanvas.ActualWidth * 2.0)
                            {
                                Canvas.SetLeft(oFrameworkElement, m_oCanvas.ActualWidth * 2.0);
                                oFrameworkElement.Width = originalLeft - m_oCanvas.ActualWidth * 2.0;
                            }
                            else if (!bSkipWidth)
                            {
                                Canvas.SetLeft(oFrameworkElement, pt.X);
                                oFrameworkElement.Width = originalLeft - pt.X;
                            }
                        }
                        else
                        {
                            // The pointer has crossed back right of the origin, so the box
                            // collapses to zero width there. On the next call ptPosition.X equals
                            // originalLeft and the width grows rightward. Example: origin 100,
                            // edge 60, pointer 120 gives Width 0, then 20 on the next move.
                            Canvas.SetLeft(oFrameworkElement, originalLeft);
                            oFrameworkElement.Width = 0;
                        }
                    }
                    else if (pt.X < m_oCanvas.ActualWidth * -1.0)
                    {
                        // Re-position the element at the left limit
                        Canvas.SetLeft(oFrameworkElement, m_oCanvas.ActualWidth * -1.0);
                        // The left edge stops at -ActualWidth, and Width becomes originalLeft +
                        // ActualWidth.
                        oFrameworkElement.Width = originalLeft - m_oCanvas.ActualWidth * -1.0;
                    }
                    else if (!bSkipWidth)
                    {
                        // The pointer is at or left of the left edge within the limit. The box
                        // grows leftward and keeps its right edge at originalLeft.
                        Canvas.SetLeft(oFrameworkElement, pt.X);
                        oFrameworkElement.Width = originalLeft - pt.X;
                    }

                    // Vertical size and position
                    if (bShifted)
                    {
                        // Make the object square
                        if (pt.Y > originalTop)
                        {
                            // Shifted boxes take Height from the Width just computed, so the
                            // horizontal drag sets the square's size. The pointer's vertical side
                            // only chooses whether the square extends below or above the origin.
                            // Past the bottom limit, the side becomes the distance from
                            // originalTop to 2 × ActualHeight.
                            if (pt.Y > m_oCanvas.ActualHeight * 2.0)
                            {
                                Canvas.SetTop(oFrameworkElement, originalTop);
                                oFrameworkElement.Height = m_oCanvas.ActualHeight * 2.0 - originalTop;
                                oFrameworkElement.Width = oFrameworkElement.Height;

                                if (pt.X < originalLeft)
                                {
                                    // Width has just changed, so for a pointer left of the origin
                                    // Left is moved to keep the right edge at originalLeft.
                                    Canvas.SetLeft(oFrameworkElement, originalLeft - oFrameworkElement.Width);
                                }
                            }
                            else
                            {
                                Canvas.SetTop(oFrameworkElement, originalTop);
                                // Example: origin (100,100), pointer (250,180) with shift. Width
                                // is 150, so Height is 150 and the square reaches down to y 250.
                                oFrameworkElement.Height = oFrameworkElement.Width;
                            }
                        }
                        else if (originalTop - oFrameworkElement.Width >= -m_oCanvas.ActualHeight)
                        {
                            // The square grows upward with its bottom edge at the origin, as long
                            // as its top stays at or below -ActualHeight.
                            Canvas.SetTop(oFrameworkElement, originalTop - oFrameworkElement.Width);
                            oFrameworkElement.Height = oFrameworkElement.Width;
                        }
                        else
                        {
                            // Top is pinned at -ActualHeight, and the side shrinks to originalTop
                            // + ActualHeight. Width and Left follow as in the bottom-limit case.
                            Canvas.SetTop(oFrameworkElement, -m_oCanvas.ActualHeight);
                            oFrameworkElement.Height = originalTop + m_oCanvas.ActualHeight;
                            oFrameworkElement.Width = oFrameworkElement.Height;

                            if (pt.X < originalLeft)
                            {
                                Canvas.SetLeft(oFrameworkElement, originalLeft - oFrameworkElement.Width);
                            }
                        }
                    }
                    else if (pt.Y - ptPosition.Y > 0)
                    {
                        // Without shift, this mirrors the horizontal logic. The pointer is below
                        // the current top edge, and that edge was moved above the origin earlier.
                        if (ptPosition.Y != originalTop)
                        {
                            // The pointer is still above the origin, so Top follows it and Height
                            // spans down to originalTop.
                            if (originalTop - pt.Y >= 0)
                            {
                                Canvas.SetTop(oFrameworkElement, pt.Y);
                                oFrameworkElement.Height = originalTop - pt.Y;
                            }
                            else
                            {
                                // The pointer crossed below the origin. The box collapses to zero
                                // height there, and the next call grows it downward from
                                // originalTop.
                                Canvas.SetTop(oFrameworkElement, originalTop);
                                oFrameworkElement.Height = 0;
                            }
                        }
                        else if (pt.Y > m_oCanvas.ActualHeight * 2.0)
                        {
                            // The top edge is at the origin and the pointer is past 2 ×
                            // ActualHeight, so the bottom edge stops at that limit.
                            oFrameworkElement.Height = m_oCanvas.ActualHeight * 2.0 - ptPosition.Y;
                        }
                        else
                        {
                            oFrameworkElement.Height = pt.Y - ptPosition.Y;
                        }
                    }
                    else if (pt.Y < m_oCanvas.ActualHeight * -1.0)
                    {
                        // Re-position the element at the top limit
                        Canvas.SetTop(oFrameworkElement, m_oCanvas.ActualHeight * -1.0);
                        // The pointer is above -ActualHeight. Top stops at that limit, and Height
                        // becomes originalTop + ActualHeight.
                        oFrameworkElement.Height = originalTop - m_oCanvas.ActualHeight * -1.0;
                    }
                    else
                    {
                        // The box grows upward with its bottom edge at originalTop. When pt.Y
                        // equals originalTop, Height is 0.
                        Canvas.SetTop(oFrameworkElement, pt.Y);
                        oFrameworkElement.Height = originalTop - pt.Y;
                    }
                    break;
                }
            }
        }
    }
}
