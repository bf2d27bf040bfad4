/*
 * Lets the user drag a ContentControl around a WPF Canvas. When a drag starts, it takes the
 * control from the thumb's DataContext and caches that control's RotateTransform. On each drag
 * delta, it rotates the change by that transform and adds it to the control's Canvas.Left and
 * Canvas.Top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DragThumbControls {
    internal class DraggableThumb : Thumb {

        private RotateTransform m_rotateTransform;
        private ContentControl m_designerItem;

        public DraggableThumb() {

            base.DragStarted += this.OnDragStarted;
            base.DragDelta += this.OnDragDelta;
            base.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e) {

        }

        private void OnDragStarted(object sender, DragStartedEventArgs e) {
            m_designerItem = base.DataContext as ContentControl;

            if (m_designerItem == null) {
                return;
            }
            m_rotateTransform = m_designerItem.RenderTransform as RotateTransform;
        }

        private void OnDragDelta(object sender, DragDeltaEventArgs e) {
            double left;
            double top;

            // This is null when the DataContext was not a ContentControl at drag start, so the
            // drag does nothing.
            if (m_designerItem == null) {
                return;
            }

            Point point = new Point(e.HorizontalChange, e.VerticalChange);
            // The thumb reports movement along its own rotated axes. Applying the item's rotation
            // maps it to canvas axes; at 90 degrees, a change of (10, 0) becomes (0, 10).
            if (m_rotateTransform != null) point = m_rotateTransform.Transform(point);
            // Canvas.GetLeft returns NaN when Left was never set, and the sum would then stay NaN.
            left = Canvas.GetLeft(m_designerItem);
            left += point.X;
            top = 0.0;
            top = Canvas.GetTop(m_designerItem);
            top += point.Y;
            Canvas.SetLeft(m_designerItem, left);
            Canvas.SetTop(m_designerItem, top);
        }
    }
}
