using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using Point = System.Windows.Point;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// Placing of the help viewer and of dialogs over the main window.
    /// </summary>
    public static class HelpWindowUtils
    {
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        /// <summary>
        /// Moves and sizes the native window (the help viewer) to the rectangle.
        /// </summary>
        public static void MoveWindowEx(Rectangle bounds, IntPtr windowHandle)
        {
            if (windowHandle == IntPtr.Zero || !OperatingSystem.IsWindows())
                return;
            MoveWindow(windowHandle, bounds.X, bounds.Y, bounds.Width, bounds.Height, true);
        }

        /// <summary>
        /// Opens the dialog centred over its owner.
        /// </summary>
        public static void CentralizeDialog(Window dialog, Window owner)
        {
            if (owner != null && owner != dialog && owner.IsLoaded)
                dialog.Owner = owner;
            dialog.WindowStartupLocation = dialog.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
        }

        /// <summary>
        /// The screen position of the window's top-left corner (of its normal bounds when it is
        /// maximized or minimized).
        /// </summary>
        public static void GetWindowCoords(Window window, ref Point position)
        {
            if (window.WindowState == WindowState.Normal)
                position = new Point(window.Left, window.Top);
            else
                position = window.RestoreBounds.TopLeft;
        }
    }
}
