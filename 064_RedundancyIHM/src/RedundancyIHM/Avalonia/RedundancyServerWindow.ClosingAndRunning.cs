/*
 * Saves the window's server path, logger path and port into the project settings on close, and
 * reports whether a redundancy server process is alive. On Windows, IsRunning checks a named
 * mutex, then looks for a live process by name and caches it in the static serverProcess field
 * until it exits. On other platforms it accepts a process whose parent id in /proc is 0.
 * ScheduleUiUpdate queues RefreshView onto the UI thread.
 */
using ConfigSuite.ProjectSettings;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Avalonia.Threading;


namespace RedundancyIHM.Avalonia;


public partial class RedundancyServerWindow
{
    private void OnWindowClosing(object? sender, CancelEventArgs e)
    {
        // With no project loaded, nothing is saved.
        if (ProjectSettingsHandler.CurrentProjectSetting == null)
            return;

        ProjectSettingsHandler.RedundancyProjectPath = RedundancyProjectsPath;
        ProjectSettingsHandler.RedundancyLoggerPath = RedundancyLoggerPath;
        // A port text that does not parse, such as "abc" or empty, leaves the stored port
        // unchanged.
        if (int.TryParse(RedundancyPort, out int port))
            ProjectSettingsHandler.RedundancyPort       = port;
    }

    public static bool IsRunning
    {
        get
        {
            bool isWindows = RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

            if (isWindows)
            {
                // Once a server process has been found it is cached until it exits, and then a new
                // search is made.
                if (serverProcess == null || serverProcess.HasExited)
                {
                    // If this call created the mutex, no other process holds it, so the server is
                    // treated as not running and ownership is released at once.
                    var mutex = new Mutex(true, "2B8997F1-23D0-4852-A968-340E2A9304DE", out var aIsNewInstance);
                    if (aIsNewInstance)
                    {
                        mutex.ReleaseMutex();
                        return false;
                    }

                    //Try detect redundancy server process
                    string? searchString = "RunTime";
                    bool found = false;
                    // Names are tried in order, "RunTime" then "RunTime.vshost". The loop stops
                    // when a live process is found or when searchString becomes null after both
                    // names.
                    while (!found && searchString != null)
                    {
                        var processesByName = Process.GetProcessesByName(searchString);
                        if (processesByName.Length == 0)
                        {
                            if (searchString != "RunTime")
                            {
                                searchString = null;
                                continue;
                            }

                            searchString = "RunTime.vshost";
                            processesByName = Process.GetProcessesByName(searchString);
                            if (processesByName.Length == 0)
                            {
                                searchString = null;
                                continue;
                            }
                        }

                        for (int i = 0; i < processesByName.Length; i++)
                        {
                            var process = processesByName[i];
                            if (process.HasExited) continue;

                            serverProcess = process;
                            found = true;
                            break;
                        }

                        // Matches that have all exited move the search to the next name, or end it
                        // after the second.
                        if (!found)
                            searchString = searchString == "RunTime" ? "RunTime.vshost" : null;
                    }
                }

                return serverProcess != null && !serverProcess.HasExited;
            }

            bool result = false;

            // Any exception, such as a status file that cannot be read, ends the search and
            // returns the current result.
            try
            {
                var processesByName = Process.GetProcessesByName("RunTimeLnx");

                for (int i = 0; i < processesByName.Length; i++)
                {
                    var process = processesByName[i];
                    if (process.HasExited) continue;

                    // Takes the value after the tab on the "PPid:" line. If that line is missing,
                    // the result is null and the process is skipped.
                    string? ppidLine = System.IO.File
                        .ReadAllText($"/proc/{process.Id}/status").Split('\n')
                        .FirstOrDefault(data => data.StartsWith("PPid:"))?.Split('\t')[1];

                    if (ppidLine != "0")
                        continue;

                    serverProcess = process;
                    result = true;
                    break;
                }
            }
            catch (Exception) {}

            return result;
        }
    }

    private void ScheduleUiUpdate(object? state)
    {
        // The call is not awaited, so this returns at once and RefreshView runs later on the UI
        // thread.
        Dispatcher.UIThread.InvokeAsync(RefreshView);
    }
}
