/*
 * Turns a cached server status into the redundancy window's controls and log messages, and starts
 * or stops the local runtime process. GetServerStatus polls the status on a thread-pool thread
 * into the shared serverStatus field, and RefreshRedundancyState reads that field to update the
 * status, the Run/Stop button and which path and port controls can be edited. GetServerStatus and
 * QueryServerStatus lock on the same interned string literal, so only one status query runs at a
 * time. OnRunClicked moves start and stop work off the UI thread and posts cursor changes back
 * through the dispatcher.
 */
using Avalonia.Controls;
using Avalonia.Controls.Utils;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using ConfigSuite.Internationalization;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Win32;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Avalonia.Markup.Xaml;
using ConfigSuite.ProjectSettings;
using Kernel;

namespace RedundancyIHM.Avalonia;

public partial class RedundancyServerWindow : Window, INotifyPropertyChanged
{
    #region Status evaluation threads

    /// <summary>
    /// Maps serverStatus to the redundancy status, the logs and the controls. In every branch
    /// except Running, an early return skips all work when StatusFlag already has that state's
    /// colour, so repeated calls with an unchanged status log nothing and change nothing.
    /// </summary>
    private void RefreshRedundancyState()
    {
        // Any exception is swallowed, so a failed refresh leaves the window as it was.
        try
        {
            if (serverStatus == RedundancyHelper.StatusOfServer.Failed || serverStatus == RedundancyHelper.StatusOfServer.VersionConflit)
            {
                // An exited process is dropped so that later code does not hold a dead process
                // handle.
                if (serverProcess != null && serverProcess.HasExited)
                {
                    serverProcess = null;
                }

                if (StatusFlag.Fill == Brushes.Red)
                {
                    return;
                }

                // Nothing is logged while the status is still NotSet, such as when the first
                // refresh already sees a failure.
                if (LocalRedundancyStatus != RedundancyHelper.StatusOfRedundancy.NotSet)
                {
                    if (serverStatus == RedundancyHelper.StatusOfServer.VersionConflit)
                    {
                        SendLog(StringTable.RedundancyServer_VersionConflit);
                    }
                    SendLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(LocalRedundancyStatus.ToString()), RedundancyHelper.Localize(RedundancyHelper.StatusOfRedundancy.NotSet.ToString())));
                    SendLog(StringTable.RedundancyServer_Stopped);
                }

                // Failure resets to NotSet and unlocks the path, logger and port fields so the
                // user can change them before trying to run again.
                LocalRedundancyStatus = RedundancyHelper.StatusOfRedundancy.NotSet;
                SetLocalMode(false);
                ProjectPathBox.IsEnabled = true;
                ChangeProjectFolderButton.IsEnabled = true;
                LoggerPathBox.IsEnabled = true;
                ChangeLoggerFolderButton.IsEnabled = true;
                RedundancyPortBox.IsEnabled = true;
                RunStopButton.Content = StringTable.RedundancyServer_btnRun;
                return;
            }

            // The return value is discarded; the call is kept only for its effect.
            _ = ClientLocal.HasMasterConfigured();

            // Listening maps to redundancy Running, and Running maps to Local; both lock the
            // configuration fields and show the Stop label.
            if (serverStatus == RedundancyHelper.StatusOfServer.Listening)
            {
                if (StatusFlag.Fill == Brushes.Blue)
                {
                    return;
                }

                // A transition is logged only when the status actually changes, for example from
                // Local to Running.
                if (LocalRedundancyStatus != RedundancyHelper.StatusOfRedundancy.Running)
                {
                    SendLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(LocalRedundancyStatus.ToString()), RedundancyHelper.Localize(RedundancyHelper.StatusOfRedundancy.Running.ToString())));
                }
                LocalRedundancyStatus = RedundancyHelper.StatusOfRedundancy.Running;
                var tuple = ClientLocal.GetRunningProjectInfo();
                UpdateServerIndicators(LocalRedundancyStatus, tuple);
                SetLocalMode(true);
                ProjectPathBox.IsEnabled = false;
                ChangeProjectFolderButton.IsEnabled = false;
                LoggerPathBox.IsEnabled = false;
                ChangeLoggerFolderButton.IsEnabled = false;
                RedundancyPortBox.IsEnabled = false;
                RunStopButton.Content = StringTable.RedundancyServer_btnStop;
            }
            else if (serverStatus == RedundancyHelper.StatusOfServer.Running)
            {
                // Unlike the other branches, this updates the indicators with the running project
                // info before the colour check, so they refresh on every call while the server
                // runs locally.
                var tuple = ClientLocal.GetRunningProjectInfo();
                UpdateServerIndicators(RedundancyHelper.StatusOfRedundancy.Local, tuple);
                if (StatusFlag.Fill == Brushes.LightGreen)
                {
                    return;
                }

                if (LocalRedundancyStatus != RedundancyHelper.StatusOfRedundancy.Local)
                {
                    SendLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(LocalRedundancyStatus.ToString()), RedundancyHelper.Localize(RedundancyHelper.StatusOfRedundancy.Local.ToString())));
                }
                LocalRedundancyStatus = RedundancyHelper.StatusOfRedundancy.Local;
                SetLocalMode(true);
                ProjectPathBox.IsEnabled = false;
                ChangeProjectFolderButton.IsEnabled = false;
                LoggerPathBox.IsEnabled = false;
                ChangeLoggerFolderButton.IsEnabled = false;
                RedundancyPortBox.IsEnabled = false;
                RunStopButton.Content = StringTable.RedundancyServer_btnStop;
            }
            else if (serverStatus == RedundancyHelper.StatusOfServer.InitError)
            {
                if (StatusFlag.Fill == Brushes.Yellow)
                {
                    return;
                }

                // InitError maps to redundancy Stopped and unlocks the configuration fields.
                if (LocalRedundancyStatus != RedundancyHelper.StatusOfRedundancy.Stopped)
                {
                    SendLog(string.Format(StringTable.RedundancyServer_StatusChange, RedundancyHelper.Localize(LocalRedundancyStatus.ToString()), RedundancyHelper.Localize(RedundancyHelper.StatusOfRedundancy.Stopped.ToString())));
                }
                LocalRedundancyStatus = RedundancyHelper.StatusOfRedundancy.Stopped;
                SetLocalMode(false);
                ProjectPathBox.IsEnabled = true;
                ChangeProjectFolderButton.IsEnabled = true;
                LoggerPathBox.IsEnabled = true;
                ChangeLoggerFolderButton.IsEnabled = true;
                RedundancyPortBox.IsEnabled = true;
                RunStopButton.Content = StringTable.RedundancyServer_btnStop;
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Stores the result in serverStatus for RefreshRedundancyState to read. If another query holds
    /// the lock, this call skips its query and leaves the previous value in place.
    /// </summary>
    async void GetServerStatus(object param)
    {
        await Task.Run(() =>
        {
            // The string literal is interned, so QueryServerStatus locks on the same object.
            if (Monitor.TryEnter("GetServerStatus"))
            {
                try
                {
                    serverStatus = ClientLocal.ServerStatus();
                }
                finally
                {
                    Monitor.Exit("GetServerStatus");
                }
            }
        });
    }

    /// <summary>
    /// Returns a fresh status when the lock is free, and otherwise returns the last cached
    /// serverStatus instead of waiting.
    /// </summary>
    static RedundancyHelper.StatusOfServer QueryServerStatus()
    {
        if (Monitor.TryEnter("GetServerStatus"))
        {
            try
            {
                // Unlike GetServerStatus, this passes an explicit 5000d argument to ServerStatus
                // and does not update the cached field.
                return ClientLocal.ServerStatus(5000d);
            }
            finally
            {
                Monitor.Exit("GetServerStatus");
            }
        }

        return serverStatus;
    }
    #endregion

    #region Various events handlers
    /// <summary>
    /// The Runtime flag picks stop or start. The work runs on the thread pool so the UI stays
    /// responsive, and the AppStarting cursor shows it is busy.
    /// </summary>
    async private void OnRunClicked(object? o, RoutedEventArgs RoutedEventArgs)
    {
        Cursor = new Cursor(StandardCursorType.AppStarting);
        await Task.Run(() =>
        {
            try
            {
                if (Runtime)
                {
                    StopRuntime();
                }
                else
                {
                    // The returned Task is not awaited, but StartRuntimeAsync does all its work
                    // before returning, so the finally below runs after it.
                    StartRuntimeAsync();
                }
            }
            finally
            {
                // This lambda runs off the UI thread, so the cursor reset has to be posted to the
                // dispatcher.
                Dispatcher.UIThread.Post(() => { Cursor = new Cursor(StandardCursorType.Arrow); }
                );
            }
        });
    }

    /// <summary>
    /// Runs synchronously and always returns a completed task. Failures are reported through
    /// SendLog and are not rethrown.
    /// </summary>
    Task StartRuntimeAsync()
    {
        try
        {
            // If the projects folder check fails, nothing is started, but the finally still
            // restores the cursor.
            if (EnsureProjectsFolder())
            {
                Dispatcher.UIThread.Post(() => Cursor = new Cursor(StandardCursorType.Wait));
                var isLinux = RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
                // The runtime executable name depends on the platform: RunTimeLnx on Linux and
                // RunTime.exe elsewhere, resolved under the install path.
                var runtimeName = isLinux ? "RunTimeLnx" : "RunTime.exe";
                var runtimePath = Path.GetFullPath(Paths.AppendInstallPath(runtimeName));
                Console.WriteLine("runtimePath: " + runtimePath);
                if (!File.Exists(runtimePath))
                {
                    var message = string.Format(StringTable.FileNotFound, runtimeName);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, new MessageData(message, ""));
                    // The throw goes to the catch below, so a missing executable is written both
                    // to RuntimeLogger and, via SendLog, to the window log.
                    throw new DllNotFoundException(message);
                }
                if (isLinux)
                {
                    // The file needs execute permission before StartProcess can launch it on
                    // Linux.
                    LinuxHelper.SetFileExecutablePermission(runtimePath);
                }
                var arguments = BuildServerArguments(isLinux);
                serverProcess = StartProcess(isLinux, runtimePath, arguments);
                // Waiting for the started instance comes before ReloadServices, so the services
                // reload only after the new process has been waited on.
                WaitForSingleInstance();
                ReloadServices();
            }
            else
            {
                return Task.CompletedTask;
            }
        }
        catch (Exception ex)
        {
            SendLog(string.Format(StringTable.RedundancyServer_Failed, ex.Message));
        }
        finally
        {
            // Runs whether the start succeeded or failed, so the Wait cursor set above never stays
            // on.
            Dispatcher.UIThread.Post(() => Cursor = new Cursor(StandardCursorType.Arrow));
        }

        return Task.CompletedTask;
    }
    #endregion
}
