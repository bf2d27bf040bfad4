/*
 * Handles two buttons of the redundancy server window: one picks the project or logger folder, the
 * other launches the external viewer. Browsing opens the platform folder picker and writes the
 * chosen folder back into RedundancyProjectsPath or RedundancyLoggerPath, depending on the
 * button's Tag. The viewer launch uses the server indicators and texts shown in the window to
 * choose a project path, which it passes with the listen port.
 */
using System;
using Avalonia.Controls;
using System.ComponentModel;
using Avalonia.Controls.Shapes;
using System.Diagnostics;
using Avalonia.Platform.Storage;
using System.IO;
using Avalonia.Media;
using Kernel.Helpers;
using static Kernel.Helpers.RedundancyHelper;
using RedundancyIHM.Avalonia.Dialogs;
using System.Runtime.InteropServices;
using Avalonia.Interactivity;
using ConfigSuite.Internationalization;

namespace RedundancyIHM.Avalonia;

public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
{
    private async void BrowseButton_Click(object? sender, RoutedEventArgs e)
    {
        Button? button = sender as Button;
        if (button == null)
            return;
        Window? topLevel = this.VisualRoot as Window;

        string SelectPath = string.Empty;
        string? tag = button?.Tag?.ToString();

        // Tag "0" means the project folder. Any other tag reads the logger path and uses the
        // logger title, but only "1" is written back below.
        string oldPath = tag == "0" ? RedundancyProjectsPath : RedundancyLoggerPath;

        var storageProvider = topLevel!.StorageProvider;

        var options = new FolderPickerOpenOptions
        {
            Title = tag == "0" ? StringTable.Redundancy_ProjectFolder : StringTable.Redundancy_LoggerFolder,
            AllowMultiple = false,
            SuggestedStartLocation = await storageProvider.TryGetFolderFromPathAsync(oldPath)
        };

        var folders = await storageProvider.OpenFolderPickerAsync(options);

        if (folders.Count > 0)
            SelectPath = folders[0].Path.LocalPath;
        else
            //Si on n'a pas choisi un nouveau dossier, on ne met pas à jour
            return;



        if (tag == "0")
            RedundancyProjectsPath = SelectPath;
        else if (tag == "1")
            RedundancyLoggerPath = SelectPath;
    }

    private async void OpenViewer_Click(object? sender, RoutedEventArgs e)
    {
        string path = string.Empty;
        // Only non-Linux platforms launch Viewer.exe from the install folder. On Linux a
        // not-implemented message is shown and the method stops.
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            path = Paths.AppendInstallPath("Viewer.exe");
        }
        else
        {
            CustomMessageBoxResult r = await CustomMessageBox.Show(this, $"{string.Format(StringTable.NotImplemented_Linux, StringTable.Viewer_Tray_Label)}.");
            return;
        }
        if (File.Exists(path))
        {
            string? projectPath;
            // The server whose indicator is light green supplies the project path. If neither is
            // green, a DISCONNECTED local status picks server 2 and any other status picks server
            // 1.
            if (Server1Indicator.Fill == Brushes.LightGreen)
                projectPath = Server1Text.Text;
            else if (Server2Indicator.Fill == Brushes.LightGreen)
                projectPath = Server2Text.Text;
            else
                projectPath = LocalRedundancyStatus == StatusOfRedundancy.DISCONNECTED ? Server2Text.Text : Server1Text.Text;
            // The viewer gets three positional arguments in this order: the project path (empty if
            // null), the listen port, then the literal "redundancy".
            ProcessStartInfo startInfo = new(path);
            startInfo.ArgumentList.Add(projectPath ?? string.Empty);
            startInfo.ArgumentList.Add(this.listenPort.ToString());
            startInfo.ArgumentList.Add("redundancy");
            _ = Process.Start(startInfo);
        }
    }
}
