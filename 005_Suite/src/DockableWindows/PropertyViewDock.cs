using AvalonDock;
using Suite.Controls.GridProperty;

namespace Suite.DockableWindows
{
    /// <summary>
    /// The dockable pane of the property grid of the selected objects (PropertyGrid), written from Main's calls (Main.Constructor.cs creates it and reads Properties).
    /// </summary>
    public class PropertyViewDock : DockableContent
    {
        public PropertyViewDock()
        {
            Properties = new PropertyGrid();
            Content = Properties;
        }

        public PropertyGrid Properties { get; private set; }
    }
}
