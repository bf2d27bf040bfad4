// Stands in for AvalonDock 1.x (AvalonDock35): where a dockable content is shown.
namespace AvalonDock
{
    public enum DockableContentState
    {
        None,
        Docked,
        FloatingWindow,
        DockableWindow,
        AutoHide,
        Hidden,
        Document,

        /// <summary>
        /// The spelling some callers use for <see cref="AutoHide"/>.
        /// </summary>
        AutoHidden = AutoHide
    }
}
