/*
 * Edge-scrolling for the GView: it moves the ScrollViewer `scroll` by a pointer offset when that
 * offset points towards an edge of the view. UpdateScrollViewerOffset either uses the edge the
 * caller passes or asks GetCurrentScrollViewerEdge for one. It then scrolls each axis separately.
 * The step is scaled by ZoomControler.ZoomLevel and damped to 40% when the edge is an inner one.
 * While MouseMoving is true, scrolling left or up first checks the step against offsetPanel's
 * expected scroll offsets.
 */
using Editors;
using Editors.EditingContext;
using Editors.EditingContext.CustomLayout;
using Graphics.Adorners;
using Graphics.Code;
using Graphics.Controls;
using Graphics.Keywords;
using Graphics.Styles;
using Newtonsoft.Json;
using Shapes;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Controls;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        public bool MouseMoving
        {
            get => mouseMoving;
            // The configuration flag is read on every assignment. When it converts to true, the
            // stored value is forced to false, so MouseMoving never reports true.
            set
            {
                mouseMoving = value;
                if (ConfigSuite.ConfigManager.GetByKey("MovingGViewWithMouseDeactivated").ConvertValue<bool>())
                    mouseMoving = false;
            }
        }

        public void UpdateScrollViewerOffset(double offsetX, double offsetY, ViewEdge calculatedEdge = ViewEdge.None)
        {
            ViewEdge viewEdge = ViewEdge.None;

            // A supplied edge other than None skips edge detection and the early return below.
            if (calculatedEdge != ViewEdge.None)
            {
                viewEdge = calculatedEdge;
            }
            else
            {
                // Detection is called with false while m_bMoving is set and with true otherwise.
                if (m_bMoving)
                {
                    viewEdge = GetCurrentScrollViewerEdge(false);
                }
                else
                {
                    viewEdge = GetCurrentScrollViewerEdge(true);
                }

                // Without an edge, neither axis scrolls.
                if (viewEdge == ViewEdge.None)
                    return;
            }

            double currentScrollHorzOffset;

            #region scroll horizontal
            if (offsetX > 0)
            {
                // Inner flags are tested before outer ones, so if both are set the damped step
                // wins. With offsetX 10 and zoom 2, the offset grows by 8 at an inner edge and by
                // 20 at the outer edge.
                if ((viewEdge & ViewEdge.InnerRight) == ViewEdge.InnerRight)
                {
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + offsetX * ZoomControler.ZoomLevel * 0.4);
                }
                else if ((viewEdge & ViewEdge.Right) == ViewEdge.Right)
                {
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + offsetX * ZoomControler.ZoomLevel);
                }
            }
            else if (offsetX < 0)
            {
                currentScrollHorzOffset = scroll.HorizontalOffset;

                // The starting point is replaced only when the step would fall below
                // ExpectedScrollHorizontal. For example, with offset 100, offsetX -30, zoom 2 and
                // expected 50: 100-60=40 is below 50, so the base becomes 50 and the requested
                // offset is 50-60=-10.
                if (MouseMoving)
                {
                    if (currentScrollHorzOffset + offsetX * ZoomControler.ZoomLevel < offsetPanel.ExpectedScrollHorizontal) //left edge reached when decreasing the scroll
                    {
                        currentScrollHorzOffset = offsetPanel.ExpectedScrollHorizontal;
                    }
                }

                if ((viewEdge & ViewEdge.InnerLeft) == ViewEdge.InnerLeft)
                {
                    scroll.ScrollToHorizontalOffset(currentScrollHorzOffset + offsetX * ZoomControler.ZoomLevel * 0.4);
                }
                else if ((viewEdge & ViewEdge.Left) == ViewEdge.Left)
                {
                    scroll.ScrollToHorizontalOffset(currentScrollHorzOffset + offsetX * ZoomControler.ZoomLevel);
                }
            }
            #endregion

            double currenScrolltVertOffset;

            #region scroll vertical
            // Positive Y scrolls down through the Bottom flags, mirroring the rightward case.
            if (offsetY > 0)
            {
                if ((viewEdge & ViewEdge.InnerBottom) == ViewEdge.InnerBottom)
                {
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + offsetY * ZoomControler.ZoomLevel * 0.4);
                }
                else if ((viewEdge & ViewEdge.Bottom) == ViewEdge.Bottom)
                {
                    scroll.ScrollToVerticalOffset(scroll.VerticalOffset + offsetY * ZoomControler.ZoomLevel);
                }
            }
            else if (offsetY < 0)
            {
                currenScrolltVertOffset = scroll.VerticalOffset;

                // This is the same replacement as the horizontal case, tested against
                // ExpectedScrollVertical.
                if (MouseMoving)
                {
                    if (currenScrolltVertOffset + offsetY * ZoomControler.ZoomLevel < offsetPanel.ExpectedScrollVertical)
                    {
                        currenScrolltVertOffset = offsetPanel.ExpectedScrollVertical;
                    }
                }

                if ((viewEdge & ViewEdge.InnerTop) == ViewEdge.InnerTop)
                {
                    scroll.ScrollToVerticalOffset(currenScrolltVertOffset + offsetY * ZoomControler.ZoomLevel * 0.4);
                }
                else if ((viewEdge & ViewEdge.Top) == ViewEdge.Top)
                {
                    scroll.ScrollToVerticalOffset(currenScrolltVertOffset + offsetY * ZoomControler.ZoomLevel);
                }
            }
            #endregion
        }
    }
}
