// Stands in for AvalonDock 1.x (AvalonDock35): the host of docked panes, implemented by
// DockingManager. No caller uses a member of it.
namespace AvalonDock
{
    public interface IDockHost
    {
    }
}
