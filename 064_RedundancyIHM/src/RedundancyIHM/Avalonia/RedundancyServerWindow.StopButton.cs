/*
 * Handles the window's stop command: after a Yes/No warning dialog, it stops the server by
 * awaiting StopServerAsync on Windows or calling KillServerProcessLinux on other platforms, with a
 * wait cursor shown meanwhile; a separate helper runs EnsureSingleInstance on a thread-pool
 * thread.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using ConfigSuite.Internationalization;
using RedundancyIHM.Avalonia.Dialogs;

// ReSharper disable AssignNullToNotNullAttribute

namespace RedundancyIHM.Avalonia
{
    /// <summary>
    /// The GUI window for the redundancy server (Avalonia-based, cross-platform).
    /// </summary>
    public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
    {
        private async Task StopButton_Click(object? sender, RoutedEventArgs e)
        {
            var result = await CustomMessageBox.Show(this, StringTable.StopRedundancy, StringTable.StopConfirmation, CustomMessageBoxButton.YesNo, CustomMessageBoxImage.Warning);

            // Any answer other than Yes leaves the server untouched.
            if (result == CustomMessageBoxResult.Yes)
            {
                Cursor = new Cursor(StandardCursorType.Wait);
                try
                {
                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                    {
                        await StopServerAsync();
                    }
                    else
                    {
                        KillServerProcessLinux();
                    }
                }
                finally
                {
                    // Placed in finally so the arrow cursor returns even when stopping throws.
                    Cursor = new Cursor(StandardCursorType.Arrow);
                }
            }
        }

        private static async Task RunBackgroundWorkAsync()
        {
            // Task.Run moves EnsureSingleInstance off the calling thread; awaiting it passes any
            // exception back to the caller.
            await Task.Run(() => EnsureSingleInstance());
        }
    }
}
