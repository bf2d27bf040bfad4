// Stands in for AvalonDock 1.x (AvalonDock35): joins the program's own pieces of DockingManager
// (026_AvalonDock) to the stand-in. Compiled only where 026_AvalonDock is compiled too
// (build/AvalonDock35, through parts/026_AvalonDock.props); parts/stubs.props leaves it out.
using System.ComponentModel;
using System.Windows;

namespace AvalonDock
{
    public partial class DockingManager
    {
        partial void ActiveContentChangedHook(DependencyPropertyChangedEventArgs e)
        {
            ActiveContentChangedCallback(this, e);
        }

        partial void ActiveDocumentClosingHook(CancelEventArgs e)
        {
            RaiseDocumentClosing(e);
        }

        partial void ActiveDocumentClosedHook()
        {
            RaiseDocumentClosed();
        }

        partial void TabSelectedHook(ManagedContent content, ref bool handled)
        {
            SelectDocument(content, true);
            handled = true;
        }

        partial void FloatingWindowCreatedHook(FloatingWindow window)
        {
            SetFloatingWindowFlowDirection(window);
        }
    }
}
