using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace RuleBasedSystemEditor.DiagramDesigner
{
    /// <summary>
    /// A palette of the rule diagram (DiagramDesignerControl.CreateFlowChartStencils): its items
    /// are the stencils (a Grid each, whose Tag is the DiagramTypesEnum of the palette and whose
    /// TextBlock's Tag is the stencil's name), laid out in a row, each ItemSize large. A stencil
    /// dragged out of it is dropped on the DesignerCanvas, which creates the element.
    /// </summary>
    public class Toolbox : ItemsControl
    {
        private Point? dragStart;

        public Toolbox()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            Background = Brushes.Transparent;
        }

        /// <summary>The size of each stencil.</summary>
        public Size ItemSize { get; set; }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is FrameworkElement container)
            {
                container.Width = ItemSize.Width;
                container.Height = ItemSize.Height;
                container.Margin = new Thickness(2);
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            dragStart = e.GetPosition(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                dragStart = null;
                return;
            }
            if (dragStart == null)
                return;

            Vector moved = e.GetPosition(this) - dragStart.Value;
            if (System.Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            // The stencils are not hit-testable: the one under the press is found by its bounds.
            Grid stencil = StencilAt(dragStart.Value);
            dragStart = null;
            if (stencil != null)
                DragDrop.DoDragDrop(this, new DataObject(DesignerCanvas.StencilFormat, stencil), DragDropEffects.Copy);
            e.Handled = true;
        }

        private Grid StencilAt(Point point)
        {
            foreach (object item in Items)
            {
                if (ItemContainerGenerator.ContainerFromItem(item) is FrameworkElement container && item is Grid stencil)
                {
                    Rect bounds = container.TransformToAncestor(this).TransformBounds(new Rect(container.RenderSize));
                    if (bounds.Contains(point))
                        return stencil;
                }
            }
            return null;
        }
    }
}
