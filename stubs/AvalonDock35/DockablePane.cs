// Stands in for AvalonDock 1.x (AvalonDock35): a pane docked on one side of the manager.
using System.Windows;
using System.Windows.Controls;

namespace AvalonDock
{
    public class DockablePane : Pane
    {
        public static readonly DependencyProperty AnchorProperty =
            DependencyProperty.Register("Anchor", typeof(AnchorStyle), typeof(DockablePane), new FrameworkPropertyMetadata(AnchorStyle.None));

        public DockablePane()
        {
            TabStripPlacement = Dock.Bottom;
            Visibility = Visibility.Collapsed;
        }

        public AnchorStyle Anchor
        {
            get { return (AnchorStyle)GetValue(AnchorProperty); }
            set { SetValue(AnchorProperty, value); }
        }
    }
}
