// Stands in for AvalonDock 1.x (AvalonDock35): a floating window holding dockable contents; closing
// it hides them.
using System;
using System.Linq;

namespace AvalonDock
{
    public class DockableFloatingWindow : FloatingWindow
    {
        public DockableFloatingWindow(DockingManager manager)
            : base(manager)
        {
            Width = 250;
            Height = 400;
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            Manager.OnFloatingWindowClosed(this);
            foreach (DockableContent content in HostedPane.Items.OfType<DockableContent>().ToList())
                Manager.Hide(content);
        }
    }
}
