/*
 * Snaps the next vertex of a polyline or polygon preview to a straight direction from the
 * preview's second-to-last point. When the mouse direction is 30 to 60 degrees from horizontal,
 * the vertex goes on a 45-degree diagonal. Otherwise it is locked horizontal or vertical.
 * Coordinates stay between minus one and two times the canvas size.
 */
namespace App.Canvas;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using global::Graphics.Objects;
using global::Graphics.Objects.Thumbs;

internal partial class DragResizeThumb : ControlThumb, IDisposable
{
    private Point ComputeAnchorPoint(bool isPolyLine, Canvas canvas)
    {
        var mouse = Mouse.GetPosition(canvas);
        PointCollection points = null;
        if (isPolyLine)
            points = (TargetObject as GPolyLine).GetPreviewObject().Points;
        else
            points = (TargetObject as GPolygon).GetPreviewObject().Points;

        // With fewer than two points there is no earlier vertex to snap from, so (0,0) is
        // returned.
        if (points.Count <= 1)
        {
            return default;
        }

        var clamped = ClampToCanvas(canvas, mouse);
        // The last point is the one being placed, so the second-to-last one is the fixed vertex.
        var previous = points[points.Count - 2];
        double previousX = previous.X;
        double previousY = previous.Y;
        int deltaX = (int)Math.Abs(mouse.X - previousX);
        int deltaY = (int)Math.Abs(mouse.Y - previousY);
        // Abs folds the angle into 0 to 90 degrees.
        double angle = Math.Abs(Math.Atan((mouse.Y - previousY) / (mouse.X - previousX)) * (180 / Math.PI));

        Point result = default;
        if (angle >= 30 && angle <= 60)
        {
            double slope = 0;
            if (previousX < mouse.X && previousY < mouse.Y)
                slope = Math.Tan(Math.PI / 4);
            else if (previousX > mouse.X && previousY < mouse.Y)
                slope = Math.Tan((3 * Math.PI) / 4);
            else if (previousX > mouse.X && previousY > mouse.Y)
                slope = Math.Tan((5 * Math.PI) / 4);
            else if (previousX < mouse.X && previousY > mouse.Y)
                slope = Math.Tan((7 * Math.PI) / 4);

            // The diagonal point keeps the mouse Y. For example, previous (0,0) and mouse (10,8)
            // give about 38.7 degrees, a slope of 1 and a target of (8,8).
            var target = new Point(previousX + ((mouse.Y - previousY) / slope), mouse.Y);
            if (target.Y >= -canvas.ActualHeight && target.Y <= canvas.ActualHeight * 2
                && target.X >= -canvas.ActualWidth && target.X <= canvas.ActualWidth * 2)
            {
                result.Y = target.Y;
                result.X = target.X;
            }

            // A target outside the band leaves the result at (0,0).
            return result;
        }

        // The line follows the larger offset. For example, dx 3 and dy 9 keep the previous X and
        // give a vertical segment.
        if (deltaX <= deltaY)
        {
            result.X = previous.X;
            result.Y = clamped.Y;
        }
        else
        {
            result.X = clamped.X;
            result.Y = previous.Y;
        }

        return result;
    }

    /// <summary>
    /// Each axis is clamped to the range from minus the canvas size to twice it.
    /// </summary>
    private Point ClampToCanvas(Canvas canvas, Point point)
    {
        Point result = point;

        if (result.X > canvas.ActualWidth * 2)
        {
            result.X = canvas.ActualWidth * 2;
        }
        else if (result.X < canvas.ActualWidth * -1)
        {
            result.X = canvas.ActualWidth * -1;
        }

        if (result.Y > canvas.ActualHeight * 2)
        {
            result.Y = canvas.ActualHeight * 2;
        }
        else if (result.Y < canvas.ActualHeight * -1)
        {
            result.Y = canvas.ActualHeight * -1;
        }

        return result;
    }
}
