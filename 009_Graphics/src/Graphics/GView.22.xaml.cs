/*
 * Manages the editor view's canvas: it draws an optional dot grid behind the content, keeps a
 * scroll position that can be restored, and reveals document objects as they scroll into view.
 * Scroll changes resize the pan marker, recompute the zoom that fits the canvas, and then walk the
 * document's items. The walk reveals collapsed objects that overlap the visible area. Depending on
 * the selected button, it either refreshes network controls or shows them as a glyph and filename.
 * The grid element is created once and reused across calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Xml.Serialization;
using Editors;
using Graphics.Objects;
using Graphics.Objects.Adorners;
using System.Linq;
using System.Windows.Threading;
using Graphics.Controls;
using System.Collections.Generic;
using WPFHelpers;
using Graphics.Dialogs;
using System.Windows.Forms.Integration;
using System.Windows.Controls.DataVisualization.Charting;


namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView
    {
        /// <summary>
        /// Cheap grid background, puts a grid over the provided parent canvas. 
        /// Doesn't get cleaned up by resetting the topcanvas, but that has never been the case.
        /// </summary>
        private void addGrid()
        {
            // With no document the spacing defaults to 10. A negative size draws nothing, a size
            // of 1 is raised to 2, and zero passes through unchanged.
            int gridSize = 10;
            if (Document != null) gridSize = Document.GridSize;
            int panelSize = gridSize;

            if (panelSize < 0)
            {
                return;
            }
            if (panelSize == 1)
            {
                panelSize = 2;
            }

            VisualBrush mybrush;

            switch (panelSize)
            {
                case 2:
                    mybrush = new VisualBrush();
                    break;
                default:
                    mybrush = new VisualBrush();
                    break;
            }
            // Each tile is panelSize square and shows a 5×panelSize region of the visual. The
            // 4-unit square is therefore shrunk fivefold into one dot per tile. For example, at
            // size 10 a 50×50 viewbox maps onto a 10×10 tile.
            mybrush.TileMode = TileMode.Tile;
            mybrush.Viewport = new Rect(0, 0, panelSize, panelSize);
            mybrush.Viewbox = new Rect(0, 0, 5 * panelSize, 5 * panelSize);
            mybrush.ViewboxUnits = BrushMappingMode.Absolute;
            mybrush.ViewportUnits = BrushMappingMode.Absolute;

            Rectangle r;

            r = new Rectangle();
            r.StrokeThickness = 2;
            r.Stroke = System.Windows.Media.Brushes.Black;
            r.Fill = System.Windows.Media.Brushes.Black;
            r.Width = 4;
            r.Height = 4;

            mybrush.Visual = r;

            // The grid element is created lazily and kept, so later calls reuse the same instance.
            if (grid == null)
            {
                grid = new Grid();
            }


            grid.Background = mybrush;
            grid.Height = topCanvas.Height;
            grid.Width = topCanvas.Width;
            // Inserting at index 0 places the grid behind every other child of the canvas.
            topCanvas.Children.Insert(0, grid);

        }


        private void removeGrid()
        {

            // The grid is removed only if it is currently a child of the canvas.
            if (topCanvas.Children.Contains(grid))
            {
                topCanvas.Children.Remove(grid);
            }

        }

        public double VOffset
        {
            get { return vOffset; }
            set
            {
                vOffset = value;

            }

        }

        public double HOffset
        {
            get { return hOffset; }
            set
            {
                hOffset = value;

            }

        }
        /// <summary>
        /// Records where the user left the scroll view when mouse capture ends, so UpdateScroll can
        /// return to that position later.
        /// </summary>
        private void LostMouseCapture(object sender, MouseEventArgs e)
        {

            VOffset = scroll.VerticalOffset;

            HOffset = scroll.HorizontalOffset;
        }


        public void UpdateScroll()
        {

            // Restores the offsets last stored by LostMouseCapture or set through VOffset and
            // HOffset.
            scroll.ScrollToVerticalOffset(VOffset);
            scroll.ScrollToHorizontalOffset(HOffset);
        }

        /// <summary>
        /// Veiw thread handler to update the zoomcontrolers scroll window and viewpoint. Bound to scroll so it can affect primary application scrolling.
        /// </summary>
        /// <param name="sender">irrelevant</param>
        /// <param name="e">irrelevant</param>
        private void scroll_ScrollChanged(object sender,
             System.Windows.Controls.ScrollChangedEventArgs e)
        {
            try
            {
                if (ZoomControler != null)
                {
                    // A zoom level of 0 is reset to 1 before anything divides by it.
                    if (ZoomControler.ZoomLevel == 0)
                    {
                        ZoomControler.ZoomLevel = 1.0;
                    }

                    if (panMarker != null)
                    {
                        // Dividing by the zoom keeps the marker at 16 screen pixels, so at zoom 2
                        // it is 8 canvas units wide.
                        panMarker.Width = 16.0 / ZoomControler.ZoomLevel;
                        panMarker.Height = 16.0 / ZoomControler.ZoomLevel;
                    }

                    if (scroll != null)
                    {
                        //determines whathe proper fitting zoom is..

                        double w, h;
                        // get ration of viewport to topCanvas total
                        // the smaller one wins
                        w = scroll.ViewportWidth / topCanvas.Width;
                        h = scroll.ViewportHeight / topCanvas.Height;

                        // Taking the smaller ratio makes the whole canvas fit. For example, an
                        // 800×600 viewport over a 1600×2400 canvas gives w=0.5 and h=0.25, so the
                        // fit is 0.25.
                        ZoomControler.FitToWindow = h < w ? h : w;
                    }
                }

                UpdateObjectVisibility(true);
            }
            catch
            {
            }
        }



        private void UpdateObjectVisibility(bool showAdorner)
        {
            // With no document loaded there are no items to update.
            if (_document is null)
                return;
            using var enumerator = _document.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var obj = enumerator.Current;

                // Condition to toggle graphics controls visibility
                if (obj is GNetControl)
                {
                    // Unless the script button is selected, network controls are refreshed and
                    // then revealed like any other object.
                    if (m_SelectedButton != scriptButton)
                    {
                        NetControlWrapperHelper(obj as GNetControl);
                        UpdateObjectVisibility(obj, showAdorner);
                    }
                    else
                    {
                        // In script mode the hosted control is collapsed and replaced by its
                        // border, text and image. This branch skips the viewport check.
                        var ctrl = obj.ContentControlComponent as NetControlWrapper;
                        if (ctrl is not null)
                        {
                            // Change graphics controls to glyph + filename
                            ctrl.wfHost.Visibility = System.Windows.Visibility.Collapsed;
                            ctrl.oBorder.BorderThickness = new Thickness(2);
                            ctrl.oTextBlock.Visibility = System.Windows.Visibility.Visible;
                            ctrl.Image.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // toggle graphic object visibility
                    UpdateObjectVisibility(obj, showAdorner);
                }
            }
        }

        private void UpdateObjectVisibility(IGraphicObject obj, bool showAdorner)
        {

            double top, left, bot, right, visLeft, visTop, visRight, visBottom;

            // Only collapsed objects are examined, so this method reveals objects but never hides
            // them again.
            if (obj.Component.Visibility != Visibility.Collapsed)
                return;

            // The visible rectangle is taken from the content offsets plus the viewport size.
            visTop = scroll.ContentVerticalOffset;
            visLeft = scroll.ContentHorizontalOffset;

            visBottom = scroll.ContentVerticalOffset + scroll.ViewportHeight;
            visRight = scroll.ContentHorizontalOffset + scroll.ViewportWidth;

            //translates from zoomed view to actual pixels
            if (ZoomControler.ZoomLevel != 1)
            {
                // Dividing by the zoom turns screen offsets into canvas coordinates. For example,
                // an offset of 200 with a 400 viewport at zoom 2 covers canvas 100 to 300.
                visTop *= 1 / ZoomControler.ZoomLevel;
                visLeft *= 1 / ZoomControler.ZoomLevel;
                visBottom *= 1 / ZoomControler.ZoomLevel;
                visRight *= 1 / ZoomControler.ZoomLevel;
            }

            // Missing location or size values count as 0.
            top = obj.Location.Top.Value ?? 0;
            left = obj.Location.Left.Value ?? 0;

            bot = top + (obj.Size.Height.Value ?? 0);
            right = left + (obj.Size.Width.Value ?? 0);

            // The object stays collapsed only if it lies entirely beyond the visible area on one
            // axis. Touching edges count as overlapping.
            if ((left > visRight || visLeft > right || top > visBottom || visTop > bot))
            {
                return;
            }

            obj.Component.Visibility = Visibility.Visible;

            if (showAdorner == true)
            {
                // Objects that are still selected get their adorner back when adorners are
                // requested.
                if (System.Windows.Controls.Primitives.Selector.GetIsSelected(obj.Component))
                {
                    var deco = obj.GetDecorator();
                    if (deco != null)
                        deco.ShowAdorner();

                }

            }

        }


        public void AdjustPanel()
        {
            // Forces a new measure of the offset panel and a refresh of the scroll extents, so the
            // scrollbars reflect a changed canvas size.
            offsetPanel.InvalidateMeasure();
            scroll.InvalidateScrollInfo();
        }

    }

}
