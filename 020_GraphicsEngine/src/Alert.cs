using System.Diagnostics;
using System.Windows;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;

namespace GraphicsEngine
{
    /// <summary>
    /// The message GraphicsManager's document handlers show when one fails (020 GraphicsManager.DocumentHandlers).
    /// </summary>
    internal static class Alert
    {
        internal static void InformationFailed(string message)
        {
            CustomMessageBox.Show(message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}

namespace GraphicsHelpers
{
    /// <summary>
    /// The activity a user started by hand on the screens (020 GraphicsManager: selecting a screen
    /// ends it); set to another, the one before is stopped.
    /// </summary>
    internal sealed class InstrumentationManager
    {
        private Activity manualActivity;

        public static InstrumentationManager Current { get; } = new InstrumentationManager();

        public Activity ManualActivity
        {
            get { return manualActivity; }
            set
            {
                if (manualActivity != null && manualActivity != value)
                    manualActivity.Stop();
                manualActivity = value;
            }
        }
    }
}
