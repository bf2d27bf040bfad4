// Stands in for AvalonDock 1.x (AvalonDock35): the side a dockable pane is anchored to.
namespace AvalonDock
{
    public enum AnchorStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom
    }
}
