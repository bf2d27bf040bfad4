using System.Windows;
using System.Windows.Threading;
using WpfHelpers.Dialogs;

namespace WPFHelpers.Dialogs
{
    /// <summary>
    /// The program's message box: shows a CustomMessageBoxDialog modally and returns the button
    /// the user chose, in the forms of MessageBox.Show that the program calls.
    /// </summary>
    public static class CustomMessageBox
    {
        public static MessageBoxResult Show(string message)
        {
            return ShowDialog(null, new CustomMessageBoxDialog(message), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string title)
        {
            return ShowDialog(null, new CustomMessageBoxDialog(message, title), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message)
        {
            return ShowDialog(owner, new CustomMessageBoxDialog(message), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons)
        {
            return ShowDialog(null, new CustomMessageBoxDialog(message, title, buttons), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string title)
        {
            return ShowDialog(owner, new CustomMessageBoxDialog(message, title), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialog(null, new CustomMessageBoxDialog(message, title, buttons, image), MessageBoxResult.None);
        }

        /// <summary>
        /// defaultResult is returned when the box is closed without a button.
        /// </summary>
        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowDialog(null, new CustomMessageBoxDialog(message, title, buttons, image), defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons)
        {
            return ShowDialog(owner, new CustomMessageBoxDialog(message, title, buttons), MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            return ShowDialog(owner, new CustomMessageBoxDialog(message, title, buttons, image), MessageBoxResult.None);
        }

        /// <summary>
        /// defaultResult is returned when the box is closed without a button.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return ShowDialog(owner, new CustomMessageBoxDialog(message, title, buttons, image), defaultResult);
        }

        /// <summary>
        /// Shows the box on the thread of the given dispatcher (from any thread) and waits for the
        /// answer.
        /// </summary>
        public static MessageBoxResult Show(Dispatcher dispatcher, Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image)
        {
            if (dispatcher == null || dispatcher.CheckAccess())
                return Show(owner, message, title, buttons, image);
            return dispatcher.Invoke(() => Show(owner, message, title, buttons, image));
        }

        private static MessageBoxResult ShowDialog(Window owner, CustomMessageBoxDialog dialog, MessageBoxResult defaultResult)
        {
            dialog.SetResult(defaultResult);
            // A window can own the box only once it has been shown, and only on its own thread.
            if (owner != null && owner != dialog && owner.IsLoaded && owner.Dispatcher.CheckAccess())
            {
                dialog.Owner = owner;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            dialog.ShowDialog();
            return dialog.GetResult();
        }
    }
}
