/*
 * Scrolls the view automatically when the mouse, or the selection being dragged, comes near an
 * edge of the visible area. GetCurrentScrollViewerEdge converts the scroll viewer's visible
 * rectangle to unzoomed coordinates by dividing by ZoomControler.ZoomLevel. It then tests a point
 * or box against an outer band 1 unit inside each edge and an inner band 15 units inside, and
 * returns ViewEdge flags. The two UpdateScrollViewerOffset overloads read those flags and shift
 * the scroll offsets, moving at 40% speed in the inner band and at full speed at the edge.
 */
using Editors;
using Graphics.Controls;
using Graphics.Objects;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, INotifyPropertyChanged
    {
        /// <summary>
        /// With useMousePosition true the tested box is the single mouse point relative to
        /// offsetPanel. Otherwise it is the union of the bounding boxes of the selected
        /// AbstractGObject items. Example: HorizontalOffset 200, ViewportWidth 800 and ZoomLevel 2
        /// give a visible X range of 100 to 500. maxLimitX is then 499 and innerMaxX 485. A point
        /// at X 490 yields InnerRight, and one at 499 or beyond yields Right.
        /// </summary>
        public ViewEdge GetCurrentScrollViewerEdge(bool useMousePosition)
        {
            ViewEdge edgetype = ViewEdge.None;
            Point scrollViewerStart = new Point(scroll.HorizontalOffset / ZoomControler.ZoomLevel, scroll.VerticalOffset / ZoomControler.ZoomLevel);
            Point scrollViewerEnd = new Point((scroll.ViewportWidth + scroll.HorizontalOffset) / ZoomControler.ZoomLevel, (scroll.ViewportHeight + scroll.VerticalOffset) / ZoomControler.ZoomLevel);
            double maxLimitY = scrollViewerEnd.Y - 1d;
            double innerMaxY = scrollViewerEnd.Y - 15d;
            double minLimitX = scrollViewerStart.X + 1d;
            double innerMinX = scrollViewerStart.X + 15d;
            double maxLimitX = scrollViewerEnd.X - 1d;
            double innerMaxX = scrollViewerEnd.X - 15d;
            double minLimitY = scrollViewerStart.Y + 1d;
            double innerMinY = scrollViewerStart.Y + 15d;
            // The -1 values stay if no selected item is an AbstractGObject. Scroll offsets are not
            // negative, so -1 then falls at or below minLimitX and minLimitY, which reports Top
            // and Left.
            double minX = -1d;
            double minY = -1d;
            double maxX = -1d;
            double maxY = -1d;

            if (useMousePosition)
            {
                Point mousePosition = Mouse.GetPosition(offsetPanel);
                minX = maxX = mousePosition.X;
                minY = maxY = mousePosition.Y;
            }
            else
            {
                bool firstObject = true;
                foreach (IGraphicObject obj in SelectedObjects)
                {
                    if (!(obj is AbstractGObject))
                        continue;

                    // Each box is measured in topCanvas and translated into offsetPanel so that
                    // all objects share the coordinate space of the mouse branch.
                    Rect elementBoundingBox = offsetPanel.GetElementBoundingBox(obj as AbstractGObject, topCanvas);

                    Point p1 = new Point(elementBoundingBox.X, elementBoundingBox.Y);
                    Point p2 = new Point(elementBoundingBox.X + elementBoundingBox.Width, elementBoundingBox.Y + elementBoundingBox.Height);

                    Point scrollViewerStart1 = topCanvas.TranslatePoint(p1, offsetPanel);
                    Point scrollViewerEnd1 = topCanvas.TranslatePoint(p2, offsetPanel);

                    // firstObject makes the first box set all four extremes outright, replacing
                    // the -1 defaults; later boxes only widen the union.
                    if (firstObject || minX > scrollViewerStart1.X)
                        minX = scrollViewerStart1.X;
                    if (firstObject || minY > scrollViewerStart1.Y)
                        minY = scrollViewerStart1.Y;

                    if (firstObject || maxX < scrollViewerEnd1.X)
                        maxX = scrollViewerEnd1.X;
                    if (firstObject || maxY < scrollViewerEnd1.Y)
                        maxY = scrollViewerEnd1.Y;

                    firstObject = false;
                }
            }

            // On each side the inner flag needs the value to be strictly beyond the 1-unit limit,
            // so the inner and outer flags for one side never occur together.
            if (minY <= innerMinY)
            {
                if (minY > minLimitY)
                    edgetype |= ViewEdge.InnerTop;
                if (minY <= minLimitY)
                    edgetype |= ViewEdge.Top;
            }

            if (maxX >= innerMaxX && maxX < maxLimitX)
                edgetype |= ViewEdge.InnerRight;
            if (maxX >= maxLimitX)
                edgetype |= ViewEdge.Right;

            if (minX <= innerMinX && minX > minLimitX)
                edgetype |= ViewEdge.InnerLeft;
            if (minX <= minLimitX)
                edgetype |= ViewEdge.Left;

            if (maxY >= innerMaxY && maxY < maxLimitY)
                edgetype |= ViewEdge.InnerBottom;
            if (maxY >= maxLimitY)
                edgetype |= ViewEdge.Bottom;

            return edgetype;
        }

        /// <summary>
        /// Each call moves one fixed step based on the mouse position: ZoomLevel pixels at an edge,
        /// or 0.4 × ZoomLevel in the inner band. Continuous scrolling therefore depends on the
        /// method being called repeatedly.
        /// </summary>
        public void UpdateScrollViewerOffset()
        {
            ViewEdge calculatedEdge = GetCurrentScrollViewerEdge(true);

            if ((calculatedEdge & ViewEdge.InnerRight) != 0)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 1 * ZoomControler.ZoomLevel * 0.4);
            if ((calculatedEdge & ViewEdge.Right) != 0)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + 1 * ZoomControler.ZoomLevel);

            if ((calculatedEdge & ViewEdge.InnerLeft) != 0)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - 1 * ZoomControler.ZoomLevel * 0.4);
            if ((calculatedEdge & ViewEdge.Left) != 0)
                scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - 1 * ZoomControler.ZoomLevel);

            if ((calculatedEdge & ViewEdge.InnerBottom) != 0)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 1 * ZoomControler.ZoomLevel * 0.4);
            if ((calculatedEdge & ViewEdge.Bottom) != 0)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset + 1 * ZoomControler.ZoomLevel);

            if ((calculatedEdge & ViewEdge.InnerTop) != 0)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - 1 * ZoomControler.ZoomLevel * 0.4);
            if ((calculatedEdge & ViewEdge.Top) != 0)
                scroll.ScrollToVerticalOffset(scroll.VerticalOffset - 1 * ZoomControler.ZoomLevel);

        }

        /// <summary>
        /// A calculatedEdge other than None is used as given. With None, the edge is measured from
        /// the selection while m_bMoving is set and from the mouse otherwise, and the method
        /// returns early if nothing is near an edge.
        /// </summary>
        public void UpdateScrollViewerOffset(double offsetX, double offsetY, ViewEdge calculatedEdge = ViewEdge.None)
        {
            if (calculatedEdge == ViewEdge.None)
            {
                if (m_bMoving)
                    calculatedEdge = GetCurrentScrollViewerEdge(false);
                else
                    calculatedEdge = GetCurrentScrollViewerEdge(true);

                if (calculatedEdge == ViewEdge.None)
                    return;
            }

            // Scrolling happens only toward the side the movement heads to. For example, offsetX 3
            // at ZoomLevel 2 in the inner right band moves 3 × 2 × 0.4 = 2.4 pixels right, while a
            // negative offsetX never scrolls right.
            if (offsetX > 0)
            {
                if ((calculatedEdge & ViewEdge.InnerRight) != 0)
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + offsetX * ZoomControler.ZoomLevel * 0.4);
                else if ((calculatedEdge & ViewEdge.Right) != 0)
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + offsetX * ZoomControler.ZoomLevel);
            }
            else if (offsetX < 0)
            {
                double currentHorizontal = scroll.HorizontalOffset;
                // While MouseMoving is set, a target below offsetPanel.ExpectedScrollHorizontal
                // moves the base up to that expected value before the step is subtracted.
                if (MouseMoving && currentHorizontal + offsetX * ZoomControler.ZoomLevel < offsetPanel.ExpectedScrollHorizontal)
                    currentHorizontal = offsetPanel.ExpectedScrollHorizontal;

                if ((calculatedEdge & ViewEdge.InnerLeft) != 0)
                    scroll.ScrollToHorizontalOffset(currentHorizontal + offsetX * ZoomControler.ZoomLevel * 0.4);
                else if ((calculatedEdge & ViewEdge.Left) != 0)
                    scroll.ScrollToHorizontalOffset(currentHorizontal + offsetX * ZoomControler.ZoomLevel);
            }

            if (offsetY > 0)
            {
                if ((calculatedEdge & ViewEdge.InnerBottom) != 0)
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + offsetY * ZoomControler.ZoomLevel * 0.4);
                else if ((calculatedEdge & ViewEdge.Bottom) != 0)
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + offsetY * ZoomControler.ZoomLevel);
            }
            else if (offsetY < 0)
            {
                double currentVertical = scroll.VerticalOffset;
                // Applies the same clamp as the horizontal case, using
                // offsetPanel.ExpectedScrollVertical as the floor for the base.
                if (MouseMoving && currentVertical + offsetY * ZoomControler.ZoomLevel < offsetPanel.ExpectedScrollVertical)
                    currentVertical = offsetPanel.ExpectedScrollVertical;

                if ((calculatedEdge & ViewEdge.InnerTop) != 0)
                    scroll.ScrollToVerticalOffset(currentVertical + offsetY * ZoomControler.ZoomLevel * 0.4);
                else if ((calculatedEdge & ViewEdge.Top) != 0)
                    scroll.ScrollToVerticalOffset(currentVertical + offsetY * ZoomControler.ZoomLevel);
            }
        }

        /// <summary>
        /// This is the flag that decides whether the leftward and upward scrolling in the
        /// offset-based UpdateScrollViewerOffset is based on the panel's expected scroll position.
        /// </summary>
        public bool MouseMoving
        {
            get => mouseMoving;
            set { mouseMoving = value; }
        }
    }
}
