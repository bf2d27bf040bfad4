// Stands in for AvalonDock 1.x (AvalonDock35): the borderless window that shows an auto-hidden
// content while it is active; it closes when it loses activation.
using System;
using System.Windows;

namespace AvalonDock
{
    public class FlyoutPaneWindow : Window
    {
        public FlyoutPaneWindow(DockingManager manager, DockableContent content)
        {
            Owner = Window.GetWindow(manager);
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            Width = 300;
            Height = 300;
            Title = content.Title;
            Content = content;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            // The content goes back to the manager, which keeps it auto-hidden.
            Content = null;
            base.OnClosed(e);
        }
    }
}
