/*
 * Checks whether the mouse pointer or the combined bounding box of the selection is near or past
 * the visible edges of the scroll viewer, and scrolls toward that edge. GetCurrentScrollViewerEdge
 * turns the viewport into unzoomed content coordinates, puts two thresholds on each side and
 * returns the matching ViewEdge flags combined with a bitwise OR. UpdateScrollViewerOffset calls
 * it with the mouse position and shifts the scroll offsets by a step scaled by the zoom level.
 * Both read the shared scroll, offsetPanel and ZoomControler state.
 */
using Editors;

using Graphics.Controls;
using Graphics.Graph;
using Graphics.Objects;

using Newtonsoft.Json;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics
{
    public partial class GView : Grid, IView, IDisposable, INotifyPropertyChanged, ISelectable
    {
        #region Public methods
        public ViewEdge GetCurrentScrollViewerEdge(bool useMousePosition)
        {
            var outer = ViewEdge.None;
            // Dividing viewer offsets by ZoomLevel gives content units; for example, a
            // HorizontalOffset of 300 at zoom 2 puts the visible left edge at 150.
            var localMoovePoint = new Point(scroll.HorizontalOffset / ZoomControler.ZoomLevel,
                                                scroll.VerticalOffset / ZoomControler.ZoomLevel);
            var localBottomRightPoint = new Point((scroll.ViewportWidth + scroll.HorizontalOffset) / ZoomControler.ZoomLevel,
                                                    (scroll.ViewportHeight + scroll.VerticalOffset) / ZoomControler.ZoomLevel);

            // Each side has a 1-unit threshold and a 15-unit threshold: with the left edge at 150,
            // innerLeft is 151 and left is 165, so minX 160 yields InnerLeft and minX 140 yields
            // Left.
            var innerLeft = localMoovePoint.X + 1;
            var left = localMoovePoint.X + 15;

            var innerRight = localBottomRightPoint.X - 1;
            var right = localBottomRightPoint.X - 15;

            var innerTop = localMoovePoint.Y + 1;
            var top = localMoovePoint.Y + 15;

            var innerBottom = localBottomRightPoint.Y - 1;
            var bottom = localBottomRightPoint.Y - 15;

            // The first qualifying selected object replaces these -1 starting values.
            var minY = -1d;
            var minX = -1d;

            var maxY = -1d;
            var maxX = -1d;

            if (useMousePosition)
            {
                // The mouse is a single point, so the min and max extremes are the same.
                var mp = Mouse.GetPosition(offsetPanel);

                minX = maxX = mp.X;
                minY = maxY = mp.Y;
            }
            else
            {
                Point min;
                Point max;

                var firstIteration = true;
                foreach (var obj in SelectedObjects)
                {
                    if (!(obj is AbstractGObject))
                        continue;

                    // The box is measured against topCanvas, and its corners are then translated
                    // into offsetPanel, the space the mouse branch also uses.
                    var bBox = offsetPanel.GetElementBoundingBox(obj as AbstractGObject, topCanvas);
                    min = new Point(bBox.Left, bBox.Top);
                    max = new Point(bBox.X + bBox.Width, bBox.Y + bBox.Height);

                    min = topCanvas.TranslatePoint(min, offsetPanel);
                    max = topCanvas.TranslatePoint(max, offsetPanel);

                    // The first AbstractGObject seeds the extremes, and later objects only widen
                    // them, so the result is the union of all boxes.
                    if (firstIteration)
                    {
                        minY = min.Y;
                        minX = min.X;

                        maxY = max.Y;
                        maxX = max.X;

                        firstIteration = false;
                        continue;
                    }

                    if (minX > min.X)
                        minX = min.X;

                    if (minY > min.Y)
                        minY = min.Y;

                    if (maxX < max.X)
                        maxX = max.X;

                    if (maxY < max.Y)
                        maxY = max.Y;
                }
            }

            // Each side tests only its facing extreme, for example minY for the top. The band test
            // needs the value to be past the 1-unit line, so a side sets either its inner flag or
            // its edge flag, never both.
            if (minY <= top && minY > innerTop)
                outer = outer | ViewEdge.InnerTop;

            if (minY <= innerTop)
                outer = outer | ViewEdge.Top;

            if (maxX >= right && maxX < innerRight)
                outer = outer | ViewEdge.InnerRight;

            if (maxX >= innerRight)
                outer = outer | ViewEdge.Right;

            if (minX <= left && minX > innerLeft)
                outer = outer | ViewEdge.InnerLeft;

            if (minX <= innerLeft)
                outer = outer | ViewEdge.Left;

            if (maxY >= bottom && maxY < innerBottom)
                outer = outer | ViewEdge.InnerBottom;

            if (maxY >= innerBottom)
                outer = outer | ViewEdge.Bottom;

            return outer;
        }

        public void UpdateScrollViewerOffset()
        {
            // The mouse position is used here, not the selection bounds.
            var oe = GetCurrentScrollViewerEdge(true);
            // The inner band scrolls 0.4 × ZoomLevel per call and the edge zone scrolls a full
            // ZoomLevel; at zoom 2.5 that is 1 and 2.5 pixels. Each call reads the offset it has
            // just updated.
            if ((oe & ViewEdge.InnerRight) != ViewEdge.None)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 1 * ZoomControler.ZoomLevel * 0.4);
            if ((oe & ViewEdge.Right) != ViewEdge.None)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 1 * ZoomControler.ZoomLevel);

            if ((oe & ViewEdge.InnerLeft) != ViewEdge.None)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - 1 * ZoomControler.ZoomLevel * 0.4);
            if ((oe & ViewEdge.Left) != ViewEdge.None)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - 1 * ZoomControler.ZoomLevel);

            if ((oe & ViewEdge.InnerBottom) != ViewEdge.None)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 1 * ZoomControler.ZoomLevel * 0.4);
            if ((oe & ViewEdge.Bottom) != ViewEdge.None)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 1 * ZoomControler.ZoomLevel);


            // Opposite sides can both fire when the viewport is narrower than the two bands, and
            // their steps then partly cancel.
            if ((oe & ViewEdge.InnerTop) != ViewEdge.None)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - 1 * ZoomControler.ZoomLevel * 0.4);
            if ((oe & ViewEdge.Top) != ViewEdge.None)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - 1 * ZoomControler.ZoomLevel);
        }
        #endregion
    }
}
