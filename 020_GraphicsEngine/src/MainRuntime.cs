using System.Windows;

namespace GraphicsEngine
{
    /// <summary>
    /// The runtime's main window as GraphicsManager.RegisterKioskViews creates and shows it (with the
    /// manager) when a screen opens at run time in kiosk mode. No part holds one, so it is written
    /// from that caller only: it has no view of its own (no size, no taskbar button, not activated)
    /// and holds the manager.
    /// </summary>
    public class MainRuntime : Window
    {
        protected readonly GraphicsManager Manager;

        public MainRuntime(GraphicsManager manager)
        {
            Manager = manager;
            WindowStyle = WindowStyle.None;
            ShowInTaskbar = false;
            ShowActivated = false;
            Width = 0;
            Height = 0;
        }
    }

    /// <summary>
    /// The kiosk's main window: with it the manager's on-screen keyboard opens when an editable field
    /// is pressed (StartOnScreenKeyboard, in the kiosk's language).
    /// </summary>
    public class MainKiosk : MainRuntime
    {
        public MainKiosk(GraphicsManager manager)
            : base(manager)
        {
            manager.HookKioskKeyboard();
        }
    }
}
