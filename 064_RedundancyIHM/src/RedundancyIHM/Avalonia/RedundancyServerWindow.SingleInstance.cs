/*
 * Part of the server window that coordinates a separately started server process. A named system
 * mutex and timed polling decide whether that process is killed at once or given time to exit. Its
 * status is queried on a background thread, and the run button picks one of two start paths. A
 * folder picker sets the server path and rebuilds the list offered in the combo box.
 */
using Avalonia.Controls;
using System;
using System.IO;
using System.Threading;
using Avalonia.Platform.Storage;
using System.Linq;
using System.ComponentModel;
using System.Threading.Tasks;

namespace RedundancyIHM.Avalonia;

public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
{
    /// <summary>
    /// StartsWith(string) compares using the current culture, and the prefix match is
    /// case-sensitive.
    /// </summary>
    private static bool IsUidLine(string line)
    {
        return line.StartsWith("Uid:");
    }

    private static void EnsureSingleInstance()
    {
        // Every exception in this sequence is caught and discarded, so callers get no sign of
        // failure.
        try
        {
            if (serverProcess == null || serverProcess.HasExited)
                return;

            int attempts = 0;
            // When createdNew is false, another holder of this named mutex already exists; the
            // process is then killed at once and both waits are skipped.
            using var mutex = new Mutex(false, "2B8997F1-23D0-4852-A968-340E2A9304DE", out bool createdNew);

            if (!createdNew)
            {
                serverProcess.Kill();
                return;
            }

            bool acquired = false;
            // Each round is a 100 ms WaitOne plus a 100 ms sleep, so 20 rounds cap the wait at
            // about 4 seconds.
            while (!acquired && attempts < 20)
            {
                acquired = mutex.WaitOne(100);
                attempts++;
                Thread.Sleep(100);
            }

            attempts = 0;
            // Then polls once per second, up to 20 seconds, for the process to exit by itself.
            while (!serverProcess.HasExited && attempts < 20)
            {
                attempts++;
                Thread.Sleep(1000);
            }

            if (!TryCloseServerProcess())
                serverProcess.Kill();

            // ReleaseMutex runs only after a successful WaitOne, because releasing an unowned
            // mutex throws.
            if (acquired)
                mutex.ReleaseMutex();
        }
        catch
        {
        }
    }

    private static async void GetServerStatus()
    {
        // async void means callers cannot await this, so serverStatus is set later on a
        // thread-pool thread.
        await Task.Run(() => serverStatus = QueryServerStatus());
    }

    private async void OnRunClick(object? sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        if (IsRunning)
            await StartServerAsync();
        else
            await StartRuntimeAsync();
    }

    private async void OnServerPath(object sender, global::Avalonia.Interactivity.RoutedEventArgs e)
    {
        // Falls back to this window when the sender is not a Window.
        Window? window = sender as Window ?? this;

        if (window == null)
            return;

        // Cancelling the picker yields no folders, so location becomes null and nothing below
        // changes.
        IStorageFolder? location = await window.StorageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
        {
            Title = "Sélectionner le dossier du serveur",
            AllowMultiple = false,
            SuggestedStartLocation = await StorageProvider.TryGetWellKnownFolderAsync(WellKnownFolder.Documents),
        }).ContinueWith(folders => folders.Result?.FirstOrDefault());

        if (location?.Path?.LocalPath is string path)
        {
            ServerPath = path;

            // Append followed by Distinct keeps the chosen path in the list exactly once.
            ComboDriveList = (await StorageProvider.GetFoldersFromPathAsync(new Uri(path).GetLeftPart(UriPartial.Authority)))
                .Select(folder => folder.Path.LocalPath)
                .Append(path)
                .Distinct()
                .ToList();
        }
    }
}
