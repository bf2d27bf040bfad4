/*
 * Draws a dotted snap grid behind the drawing canvas, keeps a saved scroll position, and reacts to
 * scrolling by resizing the pan marker, updating the fit-to-window scale and revealing hidden
 * objects that are now in view. addGrid and removeGrid share one grid instance, which is always
 * inserted as the canvas's first child. VOffset and HOffset are filled from the scroll viewer when
 * mouse capture is lost and pushed back by UpdateScroll. Visibility checks turn canvas coordinates
 * and scaled scroll offsets into the same units, using the zoom level.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Graphics.Dialogs;
using Graphics.Objects;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Graphics
{
    /// <summary>
    /// GView class holds the logic for the document view.
    /// </summary>
    public partial class GView
    {
        #region Private Methods

        #region Grid Adding & Removing

        /// <summary>
        ///     Method that adds the snap grid as background of the canvas.
        /// </summary>
        private void addGrid()
        {
            // The grid object is kept and reused, so removeGrid can find the same instance that
            // was inserted.
            if (grid == null)
                grid = new System.Windows.Controls.Grid();

            // Without a Document the spacing falls back to 10.
            var size = 10;
            if (Document != null)
                size = Document.GridSize;

            // A negative size returns before anything is built, so no grid is added.
            if (size < 0)
                return;

            // A size of 1 is raised to 2.
            if (size == 1)
                size = 2;

            // This 4×4 filled square is the dot repeated in every grid cell.
            var rectangle = new System.Windows.Shapes.Rectangle();
            rectangle.Width = 4;
            rectangle.Height = 4;
            rectangle.StrokeThickness = 2;
            rectangle.Stroke = System.Windows.Media.Brushes.Black;
            rectangle.Fill = System.Windows.Media.Brushes.Black;

            var visualBrush = new VisualBrush();
            visualBrush.ViewboxUnits = BrushMappingMode.Absolute;
            visualBrush.ViewportUnits = BrushMappingMode.Absolute;
            visualBrush.TileMode = TileMode.Tile;
            // The 5*size box is shrunk into each size-wide tile, so the dot appears at one fifth
            // of its size in each tile's corner. With size 10, a 50×50 box maps onto a 10×10 tile.
            visualBrush.Viewbox = new Rect(0, 0, 5 * size, 5 * size);
            visualBrush.Viewport = new Rect(0, 0, size, size);
            visualBrush.Visual = rectangle;

            grid.Background = visualBrush;
            // The grid copies the canvas size as it is at this moment.
            grid.Height = topCanvas.Height;
            grid.Width = topCanvas.Width;
            // Index 0 places the grid under all other children.
            topCanvas.Children.Insert(0, grid);
        }

        /// <summary>
        ///     Method that removes grid.
        /// </summary>
        private void removeGrid()
        {
            // The check makes removal do nothing when the grid is not on the canvas.
            if (topCanvas.Children.Contains(grid))
            {
                topCanvas.Children.Remove(grid);
            }
        }


        #endregion

        #endregion
        #region Public Properties

        /// <summary>
        /// Setting VOffset or HOffset only stores the value; UpdateScroll moves the viewer to it.
        /// </summary>
        public double VOffset
        {
            get => vOffset;
            set
            {
                vOffset = value;
            }
        }

        public double HOffset
        {
            get => hOffset;
            set
            {
                hOffset = value;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// When mouse capture is lost, the viewer's current position is saved so it can be restored
        /// later.
        /// </summary>
        private void LostMouseCapture(object sender, MouseEventArgs e)
        {
            VOffset = scroll.VerticalOffset;
            HOffset = scroll.HorizontalOffset;
        }

        public void UpdateScroll()
        {
            scroll.ScrollToVerticalOffset(VOffset);
            scroll.ScrollToHorizontalOffset(HOffset);
        }

        private void scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Any exception in this handler is swallowed, so a failure leaves the sizes and
            // visibility unchanged.
            try
            {
                if (ZoomControler != null)
                {
                    // A zoom of 0 is reset to 1 before it is used as a divisor below.
                    if (ZoomControler.ZoomLevel == 0)
                    {
                        ZoomControler.ZoomLevel = 1;
                    }

                    if (panMarker != null)
                    {
                        // Dividing by the zoom keeps the marker's on-screen size at 16; at zoom 2
                        // it is set to 8.
                        panMarker.Width = (16) / ZoomControler.ZoomLevel;
                        panMarker.Height = (16) / ZoomControler.ZoomLevel;
                    }

                    if (scroll != null)
                    {
                        var scaleX = scroll.ViewportWidth / topCanvas.Width;
                        var scaleY = scroll.ViewportHeight / topCanvas.Height;

                        // The smaller ratio lets the whole canvas fit; a 800×600 viewport over a
                        // 1600×2000 canvas gives 0.5 and 0.3, so 0.3.
                        ZoomControler.FitToWindow = scaleY < scaleX ? scaleY : scaleX;
                    }
                }

                UpdateObjectVisibility(true);
            }
            catch
            {
                // ignored
            }
        }

        #endregion

        #region Visible Document Check

        /// <summary>
        /// In script mode a .NET control shows a placeholder with its host collapsed; otherwise it
        /// is passed to the helper and then gets the same visibility check as other items.
        /// </summary>
        private void UpdateObjectVisibility(bool showAdorner)
        {
            if (_document == null)
                return;

            foreach (var obj in _document.Items)
            {
                if (obj is GNetControl)
                {
                    if (m_SelectedButton == scriptButton)
                    {
                        var wrapper = obj.ContentControlComponent as NetControlWrapper;
                        if (wrapper != null)
                        {
                            wrapper.wfHost.Visibility = Visibility.Collapsed;
                            wrapper.oBorder.BorderThickness = new Thickness(2);
                            wrapper.oTextBlock.Visibility = Visibility.Visible;
                            wrapper.Image.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        NetControlWrapperHelper(obj as GNetControl);
                        UpdateObjectVisibility(obj, showAdorner);
                    }
                }
                else
                {
                    UpdateObjectVisibility(obj, showAdorner);
                }
            }
        }

        private void UpdateObjectVisibility(Graphics.Objects.IGraphicObject obj, bool showAdorner)
        {
            // Only collapsed objects are handled; objects that are already shown are left as they
            // are.
            if (((UIElement)obj.Component).Visibility != Visibility.Collapsed)
            {
                return;
            }

            double horOffset = scroll.ContentHorizontalOffset;
            double verOffset = scroll.ContentVerticalOffset;

            // Missing location or size values count as 0.
            var leftBorder = obj.Location.Left.Value ?? 0; 
            var rightBorder = leftBorder + (obj.Size.Width.Value ?? 0);
            var rightVisibleBorder = scroll.ContentHorizontalOffset + scroll.ViewportWidth;
            var topBorder = obj.Location.Top.Value ?? 0;
            var bottomBorder = topBorder + (obj.Size.Height.Value ?? 0);
            var bottomVisibleBorder = scroll.ContentVerticalOffset + scroll.ViewportHeight;

            // The scroll offsets are in scaled units, so at any zoom other than 1 they are
            // divided by the zoom, e.g. at zoom 0.5
            // an offset of 300 covers canvas position 600.
            if(ZoomControler.ZoomLevel != 1)
            {
                horOffset *= 1 / ZoomControler.ZoomLevel;
                verOffset *= 1 / ZoomControler.ZoomLevel;

                rightVisibleBorder *= 1 / ZoomControler.ZoomLevel;
                bottomVisibleBorder *= 1 / ZoomControler.ZoomLevel;
            }
            
            // The object stays hidden only when it lies fully above, below, left or right of the
            // visible area.
            if (bottomBorder < verOffset ||
                    topBorder > bottomVisibleBorder ||
                    rightBorder < horOffset ||
                    leftBorder > rightVisibleBorder)
            {
                return;
            }

            ((UIElement)obj.Component).Visibility = Visibility.Visible;

            if (!showAdorner)
            {
                return;
            }

            // Adorners are shown only for selected objects, and only when the caller asks for
            // them.
            if (!Selector.GetIsSelected((DependencyObject)obj.Component))
            {
                return;
            }

            var dec = obj.GetDecorator();

            dec?.ShowAdorner();
        }
        public void AdjustPanel()
        {
            // The panel is measured again first, then the scroll viewer refreshes its extents.
            offsetPanel.InvalidateMeasure();
            scroll.InvalidateScrollInfo();
        }
        #endregion
    }
}
