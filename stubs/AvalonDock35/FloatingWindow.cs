// Stands in for AvalonDock 1.x (AvalonDock35): the base of the windows that show contents outside
// the manager's layout, owned by the manager's window.
using System.Windows;

namespace AvalonDock
{
    public abstract class FloatingWindow : Window
    {
        protected FloatingWindow(DockingManager manager)
        {
            Manager = manager;
            Owner = Window.GetWindow(manager);
            ShowInTaskbar = false;
            WindowStyle = WindowStyle.ToolWindow;
            HostedPane = new FloatingDockablePane { manager = manager };
            HostedPane.SelectionChanged += (s, e) => Title = ContentTitle as string;
            Content = HostedPane;
        }

        public DockingManager Manager { get; private set; }

        /// <summary>
        /// The pane that holds the window's contents.
        /// </summary>
        public FloatingDockablePane HostedPane { get; private set; }

        /// <summary>
        /// Title of the content shown in front in the window, or null when it holds none.
        /// </summary>
        public object ContentTitle
        {
            get
            {
                ManagedContent content = HostedPane.SelectedItem as ManagedContent;
                return content?.Title;
            }
        }
    }
}
