// Stands in for AvalonDock 1.x (AvalonDock35): the pane inside a floating window; it is anchored to
// no side.
namespace AvalonDock
{
    public class FloatingDockablePane : DockablePane
    {
    }
}
