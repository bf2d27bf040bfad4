using AvalonDock;
using Suite.Controls;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of the project tree (StudioTreeView), written from Main's calls (Main.Constructor.cs creates it and reads Tree).
    /// </summary>
    public class TreeViewDock : DockableContent
    {
        public TreeViewDock()
        {
            Tree = new StudioTreeView();
            Content = Tree;
        }

        public StudioTreeView Tree { get; private set; }
    }
}
