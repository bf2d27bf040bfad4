/*
 * Resizes the shape being drawn as the pointer moves while a graphics object is created.
 * UpdateCanvas rounds the anchor (originalLeft, originalTop) and the pointer, puts every element
 * of m_oFrameworkElements on m_oCanvas, then reshapes only the last one according to
 * m_oGraphicsObject. Box-like objects get a left, top, width and height spanning anchor and
 * pointer, lines get a new end point, and polylines or polygons get their last vertex moved. With
 * bShifted the box becomes a square and segments snap to horizontal, vertical or diagonal. Most
 * positions are held within minus one to two times the canvas's actual width and height.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Line = System.Windows.Shapes.Line;

namespace Graphics;

public partial class GOCreateTool
{
    public void UpdateCanvas(Point pt, bool bShifted)
    {
        // Rounding both the anchor and the pointer keeps edges on whole units, so the equality
        // tests below between the element's rounded left or top and the anchor compare exact
        // values.
        originalLeft = Math.Round(originalLeft);
        originalTop = Math.Round(originalTop);
        pt.X = Math.Round(pt.X);
        pt.Y = Math.Round(pt.Y);
        // With nothing being drawn there is no element to reshape.
        if (m_oFrameworkElements.Count == 0)
        {
            return;
        }

        foreach (var element in m_oFrameworkElements)
        {
            // The Contains check means repeated pointer moves add each element only once.
            if (!m_oCanvas.Children.Contains(element))
            {
                m_oCanvas.Children.Add(element);
            }
        }

        // Only the most recently created element follows the pointer; earlier ones stay as placed.
        var last = m_oFrameworkElements.Last();
        var rectangleBoundPoint = new Point(Math.Round(Canvas.GetLeft(last)), Math.Round(Canvas.GetTop(last)));
        // The canvas's actual size sets the limits: x may range from -width to 2*width and y from
        // -height to 2*height.
        var width = m_oCanvas.ActualWidth;
        var height = m_oCanvas.ActualHeight;

        switch (m_oGraphicsObject)
        {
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
                    // With Shift held and the pointer below the lower limit, the horizontal update
                    // is skipped so the square clamp further down alone decides the size.
                    var beyondBottom = bShifted && pt.Y > height * 2.0;
                    // Pointer right of the box's left edge. With anchor 100 and the box at left
                    // 100, a pointer at 150 gives width 50.
                    if (pt.X - rectangleBoundPoint.X > 0.0)
                    {
                        // The left edge differs from the anchor only when the box was earlier
                        // stretched to the left of it.
                        if (rectangleBoundPoint.X != originalLeft)
                        {
                            if (originalLeft - pt.X >= 0.0)
                            {
                                if (pt.X > width * 2.0)
                                {
                                    Canvas.SetLeft(last, width * 2.0);
                                    last.Width = originalLeft - width * 2.0;
                                }
                                else if (!beyondBottom)
                                {
                                    Canvas.SetLeft(last, pt.X);
                                    last.Width = originalLeft - pt.X;
                                }
                            }
                            else
                            {
                                // The pointer has crossed right of the anchor, so the box
                                // collapses to zero width at the anchor; on the next move left
                                // equals originalLeft and it grows rightwards. For example, anchor
                                // 100, box at left 80, pointer 130 gives left 100 and width 0, and
                                // a further move to 130 gives width 30.
                                Canvas.SetLeft(last, originalLeft);
                                last.Width = 0.0;
                            }
                        }
                        else if (pt.X > width * 2.0)
                        {
                            // Growing right from the anchor, the right edge is capped at twice the
                            // canvas width.
                            last.Width = width * 2.0 - rectangleBoundPoint.X;
                        }
                        else if (!beyondBottom)
                        {
                            last.Width = pt.X - rectangleBoundPoint.X;
                        }
                    }
                    else if (pt.X < width * -1.0)
                    {
                        Canvas.SetLeft(last, width * -1.0);
                        last.Width = originalLeft + width;
                    }
                    else if (!beyondBottom)
                    {
                        Canvas.SetLeft(last, pt.X);
                        last.Width = originalLeft - pt.X;
                    }

                    // Shift makes a square whose side is the width just computed, placed below or
                    // above the anchor depending on the pointer. Anchor (100,100) and pointer
                    // (160,140) give top 100 and side 60; pointer (160,40) gives top 40 and side
                    // 60.
                    if (bShifted)
                    {
                        if (pt.Y > originalTop)
                        {
                            Canvas.SetTop(last, originalTop);
                            if (pt.Y > height * 2.0)
                            {
                                // Past the lower limit the height sets the side instead, and when
                                // drawing leftwards the left edge moves so the right side stays on
                                // the anchor.
                                last.Height = height * 2.0 - originalTop;
                                last.Width = last.Height;
                                if (pt.X < originalLeft)
                                {
                                    Canvas.SetLeft(last, originalLeft - last.Width);
                                }
                            }
                            else
                            {
                                last.Height = last.Width;
                            }

                            return;
                        }

                        // A square above the anchor fits while its top stays at or below minus the
                        // canvas height.
                        if (originalTop - last.Width >= -height)
                        {
                            Canvas.SetTop(last, originalTop - last.Width);
                            last.Height = last.Width;
                            return;
                        }

                        // Otherwise the top is pinned at -height and the side shrinks to fit,
                        // again keeping the right edge on the anchor when drawing leftwards.
                        Canvas.SetTop(last, -height);
                        last.Height = originalTop + height;
                        last.Width = last.Height;
                        if (pt.X < originalLeft)
                        {
                            Canvas.SetLeft(last, originalLeft - last.Width);
                        }

                        return;
                    }

                    // Without Shift the vertical edge follows the horizontal rules: grow down from
                    // the anchor, span pointer to anchor when above it, and collapse to zero
                    // height at the anchor when crossing back below.
                    if (pt.Y - rectangleBoundPoint.Y > 0.0)
                    {
                        if (rectangleBoundPoint.Y == originalTop)
                        {
                            last.Height = pt.Y > height * 2.0 ? height * 2.0 - rectangleBoundPoint.Y : pt.Y - rectangleBoundPoint.Y;
                        }
                        else if (originalTop - pt.Y >= 0.0)
                        {
                            Canvas.SetTop(last, pt.Y);
                            last.Height = originalTop - pt.Y;
                        }
                        else
                        {
                            Canvas.SetTop(last, originalTop);
                            last.Height = 0.0;
                        }
                    }
                    else if (pt.Y < height * -1.0)
                    {
                        Canvas.SetTop(last, height * -1.0);
                        last.Height = originalTop + height;
                    }
                    else
                    {
                        Canvas.SetTop(last, pt.Y);
                        last.Height = originalTop - pt.Y;
                    }

                    return;
                }
            case GView.GraphicsObjects.Line:
                {
                    // X1 and Y1 stay as the start; only the end point moves.
                    var line = (Line)last;
                    // Free drawing: the end point follows the pointer, each coordinate clamped
                    // into the allowed band.
                    if (!bShifted)
                    {
                        if (pt.X > width * 2.0)
                        {
                            line.X2 = width * 2.0;
                        }
                        else if (pt.X < width * -1.0)
                        {
                            line.X2 = width * -1.0;
                        }
                        else
                        {
                            line.X2 = pt.X;
                        }

                        if (pt.Y > height * 2.0)
                        {
                            line.Y2 = height * 2.0;
                        }
                        else if (pt.Y < height * -1.0)
                        {
                            line.Y2 = height * -1.0;
                        }
                        else
                        {
                            line.Y2 = pt.Y;
                        }

                        return;
                    }

                    // The horizontal and vertical distances, truncated to whole units, choose
                    // between the vertical and horizontal snap below.
                    var num = (int)Math.Abs(pt.X - line.X1);
                    var num2 = (int)Math.Abs(pt.Y - line.Y1);
                    // This is the arctangent of |dy/dx| in degrees, so the 30..60 window matches
                    // lines from 30 to 60 degrees. With dx 0 the result is 90 or NaN, both outside
                    // the window, so the line goes vertical.
                    var angle = Math.Abs(Math.Atan((pt.Y - line.Y1) / (pt.X - line.X1)) * 57.29577951308232);
                    if (angle >= 30.0 && angle <= 60.0)
                    {
                        // The pointer's quadrant relative to the start picks one of four slope
                        // constants; x is then solved from the pointer's y so the end lies on that
                        // diagonal at the pointer's height.
                        var slope = 0.0;
                        if (line.X1 < pt.X && line.Y1 < pt.Y)
                        {
                            slope = Math.Tan(0.7853981633974483);
                        }
                        else if (line.X1 > pt.X && line.Y1 < pt.Y)
                        {
                            slope = Math.Tan(2.356194490192345);
                        }
                        else if (line.X1 > pt.X && line.Y1 > pt.Y)
                        {
                            slope = Math.Tan(3.9269908169872414);
                        }
                        else if (line.X1 < pt.X && line.Y1 > pt.Y)
                        {
                            slope = Math.Tan(5.497787143782138);
                        }

                        var snapped = new Point(line.X1 + (pt.Y - line.Y1) / slope, pt.Y);
                        // A snapped end outside the allowed band is dropped, leaving the earlier
                        // end point in place.
                        if (snapped.Y >= -height && snapped.Y <= height * 2.0 && snapped.X >= -width && snapped.X <= width * 2.0)
                        {
                            line.Y2 = snapped.Y;
                            line.X2 = snapped.X;
                        }

                        return;
                    }

                    // Closer to vertical, or equal distances, keeps the start's X; otherwise the
                    // start's Y is kept and the line is horizontal.
                    if (num <= num2)
                    {
                        line.X2 = line.X1;
                        if (pt.Y > height * 2.0)
                        {
                            line.Y2 = height * 2.0;
                        }
                        else if (pt.Y < height * -1.0)
                        {
                            line.Y2 = height * -1.0;
                        }
                        else
                        {
                            line.Y2 = pt.Y;
                        }

                        return;
                    }

                    // Horizontal snap: only X follows the clamped pointer.
                    if (pt.X > width * 2.0)
                    {
                        line.X2 = width * 2.0;
                    }
                    else if (pt.X < width * -1.0)
                    {
                        line.X2 = width * -1.0;
                    }
                    else
                    {
                        line.X2 = pt.X;
                    }

                    line.Y2 = line.Y1;
                    return;
                }
            case GView.GraphicsObjects.PolyLine:
            case GView.GraphicsObjects.Polygon:
                {
                    // Polyline and Polygon both expose a Points collection whose last entry is the
                    // vertex being placed.
                    var points = last is Polyline polyline ? polyline.Points : ((Polygon)last).Points;
                    if (!bShifted)
                    {
                        // Without Shift that vertex is set to getValidPointPosition of the
                        // pointer.
                        points[points.Count - 1] = getValidPointPosition(pt);
                        return;
                    }

                    // Snapping needs a previous vertex to measure from, so a single point is left
                    // alone.
                    if (points.Count <= 1)
                    {
                        return;
                    }

                    var validPoint = getValidPointPosition(pt);
                    // The segment being drawn runs from the second-to-last vertex, and its angle
                    // is measured from the raw pointer with the same 30 to 60 degree window as the
                    // Line case.
                    var previous = points[points.Count - 2];
                    var num = (int)Math.Abs(pt.X - previous.X);
                    var num2 = (int)Math.Abs(pt.Y - previous.Y);
                    var angle = Math.Abs(Math.Atan((pt.Y - previous.Y) / (pt.X - previous.X)) * 57.29577951308232);
                    var point = default(Point);
                    if (angle >= 30.0 && angle <= 60.0)
                    {
                        var slope = 0.0;
                        if (previous.X < pt.X && previous.Y < pt.Y)
                        {
                            slope = Math.Tan(0.7853981633974483);
                        }
                        else if (previous.X > pt.X && previous.Y < pt.Y)
                        {
                            slope = Math.Tan(2.356194490192345);
                        }
                        else if (previous.X > pt.X && previous.Y > pt.Y)
                        {
                            slope = Math.Tan(3.9269908169872414);
                        }
                        else if (previous.X < pt.X && previous.Y > pt.Y)
                        {
                            slope = Math.Tan(5.497787143782138);
                        }

                        var snapped = new Point(previous.X + (pt.Y - previous.Y) / slope, pt.Y);
                        if (snapped.Y >= -height && snapped.Y <= height * 2.0 && snapped.X >= -width && snapped.X <= width * 2.0)
                        {
                            point.Y = snapped.Y;
                            point.X = snapped.X;
                        }
                    }
                    else if (num <= num2)
                    {
                        // Vertical snap takes X from the previous vertex and Y from the validated
                        // pointer; the horizontal branch swaps these roles.
                        point.X = previous.X;
                        point.Y = validPoint.Y;
                    }
                    else
                    {
                        point.X = validPoint.X;
                        point.Y = previous.Y;
                    }

                    points[points.Count - 1] = point;
                    return;
                }
            // Other object kinds are not reshaped here.
            default:
                return;
        }
    }
}
