using AvalonDock;
using Suite.Controls;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of the logical tree of the active document (LogicalTreeView), written from Main's calls (Main.Constructor.cs creates it and reads Tree).
    /// </summary>
    public class LogicalTreeViewDock : DockableContent
    {
        public LogicalTreeViewDock()
        {
            Tree = new LogicalTreeView();
            Content = Tree;
        }

        public LogicalTreeView Tree { get; private set; }
    }
}
