using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Graphics.Objects.Adorners
{
    /// <summary>
    /// An adorner that shows one element over the element it adorns, sized as it: declared nowhere in the
    /// first commit, written from its callers (AdornedControl puts its AdornerContent in one; the
    /// dashboard finds the adorned control of a resize frame through the frame's Parent, this adorner,
    /// and its AdornedElement).
    /// </summary>
    public class FrameworkElementAdorner : Adorner
    {
        private FrameworkElement child;

        public FrameworkElementAdorner(FrameworkElement child, FrameworkElement adornedElement)
            : base(adornedElement)
        {
            this.child = child;
            AddLogicalChild(child);
            AddVisualChild(child);
        }

        /// <summary>
        /// Releases the element so that another adorner can show it.
        /// </summary>
        public void DisconnectChild()
        {
            if (child == null)
                return;
            RemoveLogicalChild(child);
            RemoveVisualChild(child);
            child = null;
        }

        protected override int VisualChildrenCount
        {
            get { return child == null ? 0 : 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return child;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            child?.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            child?.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
