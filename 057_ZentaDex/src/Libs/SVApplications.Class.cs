/*
 * Exposes application-control operations as static methods tagged with DrasaLin signatures:
 * restarting, pausing and resuming engines, stopping the app or viewer, running external programs,
 * reading paths and writing debug output. Nearly every action first calls
 * PermissionHandler.IsReadOnly and returns false, or returns silently, in read-only mode. Engine
 * operations branch on ViewerTagManager.IsRunning: when it is true the request goes through
 * EngineClientHelper; otherwise AbstractEngine handles it in-process, and a thrown exception is
 * logged and reported as false. StopViewer and DisconnectViewer delegate to stopViewerCallback and
 * disconnectViewerCallback, which are set elsewhere in the partial class, and return false while
 * those are null.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Diagnostics;
using System.IO;
using WPFHelpers.MockHelper;

namespace ZentaDex.Libs
{
    public abstract partial class SVApplications
    {
        #region Public

        /// <summary>
        /// Restart an engine.
        /// </summary>
        [DrasaLin("bool RestartEngine(string engine)", "PHIFunctionLibrary_PHIApplication_RestartEngine")]
        public static bool RestartEngine(string engine)
        {
            // The read-only check comes before everything else, so in read-only mode no engine is
            // touched and no process is started.
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }
            else if (ViewerTagManager.IsRunning)
            {
                // The name is compared in upper case, so "graphics" and "Graphics" both take this
                // branch; a null engine throws here because ToUpper is called on it.
                if (engine.ToUpper() == "GRAPHICS")
                {
                    // If Viewer.exe is absent from the install path, a graphics restart falls
                    // through to EngineClientHelper.RestartEngine like any other engine.
                    if (File.Exists(Paths.AppendInstallPath("Viewer.exe")))
                    {
                        if (ProjectSettingsHandler.CurrentProjectSetting != null)
                        {
                            Process.Start(Paths.AppendInstallPath("Viewer.exe"), Program.RemoteIP + " " + (ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort) + " true");
                        }
                        else
                        {
                            // Without a current project setting, the viewer is launched with no
                            // arguments.
                            Process.Start(Paths.AppendInstallPath("Viewer.exe"));
                        }

                        RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.Graphics, string.Format(StringTable.RestartedEngine, "Graphics"));
                        // The flag is raised only after the new viewer process has started, and
                        // the method reports success without contacting EngineClientHelper.
                        Program.StopViewer = true;
                        return true;
                    }
                }

                // Non-graphics engines, and graphics when Viewer.exe is missing, are restarted
                // through the client helper, and its result is returned unchanged.
                return EngineClientHelper.RestartEngine(engine);
            }
            else
            {
                try
                {
                    // Without a running viewer connection the restart runs in-process; any
                    // exception is logged under the System source and turned into false.
                    AbstractEngine.OnRestartEngine(engine);
                }

                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, ex);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Stop the application.
        /// </summary>
        [DrasaLin("bool StopApp()", "PHIFunctionLibrary_PHIApplication_StopApp")]

        public static bool StopApp()
        {
            // Stopping needs two things: the session must not be read-only, and the shutdown
            // permission must be granted.
            if (PermissionHandler.IsReadOnly() || !PermissionHandler.CanShutdownApp())
            {
                return false;
            }
            else if (ViewerTagManager.IsRunning)
            {
                return EngineClientHelper.StopApp();
            }
            else
            {
                // This path returns true as soon as OnStopApp returns; there is no try block here,
                // so an exception from OnStopApp reaches the caller.
                AbstractEngine.OnStopApp(StringTable.SVApplication_StopApp_Message);
                return true;
            }
        }

        /// <summary>
        /// Stop the viewer.
        /// </summary>
        [DrasaLin("bool StopViewer()", "PHIFunctionLibrary_PHIApplication_StopViewer")]
        public static bool StopViewer()
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }
            else
            {
                // When no stop callback has been registered, the call quietly reports false.
                if (stopViewerCallback != null)
                {
                    return stopViewerCallback();
                }

                return false;
            }
        }

        /// <summary>
        /// Disconnect the viewer.
        /// </summary>
        [DrasaLin("bool DisconnectViewer()", "PHIFunctionLibrary_PHIApplication_DisconnectViewer")]
        public static bool DisconnectViewer()
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }
            else
            {
                // When no disconnect callback has been registered, the call quietly reports false.
                if (disconnectViewerCallback != null)
                {
                    return disconnectViewerCallback();
                }

                return false;
            }
        }

        /// <summary>
        /// Stop all engines without stoping the app.
        /// </summary>
        [DrasaLin("bool PauseEngines()", "PHIFunctionLibrary_PHIApplication_PauseEngines")]

        public static bool PauseEngines()
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }
            else if (ViewerTagManager.IsRunning)
            {
                // With a viewer connection, pausing is delegated and the helper's result is
                // returned.
                return EngineClientHelper.PauseEngines();
            }
            else
            {
                try
                {
                    // Pause halts engines without stopping the app; a failure is logged and
                    // reported as false.
                    AbstractEngine.Pause();
                }

                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, ex);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Resume all paused engines.
        /// </summary>
        [DrasaLin("bool UnpauseEngines()", "PHIFunctionLibrary_PHIApplication_UnpauseEngines")]

        public static bool UnpauseEngines()
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }
            else if (ViewerTagManager.IsRunning)
            {
                // With a viewer connection, resuming is delegated and the helper's result is
                // returned.
                return EngineClientHelper.UnpauseEngines();
            }
            else
            {
                try
                {
                    // Resumes engines paused by PauseEngines; a failure is logged and reported as
                    // false.
                    AbstractEngine.Unpause();
                }

                catch (Exception ex)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, ex);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Run an external program or executable and waits till the task finish
        /// </summary>
        [DrasaLin("void RunAndWait(string path)", "PHIFunctionLibrary_PHIApplication_RunAndWait1")]
        public static void RunAndWait(string path)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }
            else
            {
                // WaitForExit with no timeout blocks the calling thread until the started program
                // exits, however long that takes.
                Process process = Process.Start(path);
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Run an external program or executable and waits till the task finish
        /// </summary>
        [DrasaLin("void RunAndWait(string path, int timeOut)", "PHIFunctionLibrary_PHIApplication_RunAndWait2")]
        public static void RunAndWait(string path, int timeOut)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }
            else
            {
                Process process = Process.Start(path);
                bool waiting = true;
                // Each pass ends the loop if the process has exited; otherwise it waits up to
                // timeOut milliseconds and, if the process is still running, asks the user whether
                // to kill it. For example, with timeOut 5000 and a program that runs 12 seconds,
                // the user is asked at about 5 s and, after No, again at about 10 s; the program
                // then exits at 12 s without another prompt.
                while (waiting)
                {
                    if (process.HasExited)
                    {
                        waiting = false;
                    }
                    else if (!process.WaitForExit(timeOut))
                    {
                        // Reading MainWindow throws InvalidOperationException off the UI thread,
                        // so a new Window is used as the dialog owner in that case.
                        System.Windows.Window window;
                        try
                        {
                            window = System.Windows.Application.Current.MainWindow;
                        }

                        catch (InvalidOperationException)
                        {
                            window = new System.Windows.Window();
                        }

                        // Yes is the preselected answer; choosing it kills the process and ends
                        // the wait, while No starts another timeOut wait.
                        if (Mock.notification.Show(window, StringTable.RunAndWaitQuestion, StringTable.Warning, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes) == System.Windows.MessageBoxResult.Yes)
                        {
                            process.Kill();
                            waiting = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Run an external program or executable and waits till the task finish
        /// </summary>
        [DrasaLin("void RunAndWait(string path, string parameters)", "PHIFunctionLibrary_PHIApplication_RunAndWait3")]
        public static void RunAndWait(string path, string parameters)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }
            else
            {
                // The parameters string is passed to the program as a single argument string, and
                // the wait has no timeout.
                Process process = Process.Start(path, parameters);
                process.WaitForExit();
            }
        }

        /// <summary>
        /// Run an external program or executable and waits till the task finish
        /// </summary>
        [DrasaLin("void RunAndWait(string path, string parameters, int timeOut)", "PHIFunctionLibrary_PHIApplication_RunAndWait4")]
        public static void RunAndWait(string path, string parameters, int timeOut)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }
            else
            {
                // Same wait-and-prompt loop as the path-only overload, with the parameters passed
                // to the started program.
                Process process = Process.Start(path, parameters);
                bool waiting = true;
                while (waiting)
                {
                    if (process.HasExited)
                    {
                        waiting = false;
                    }
                    else if (!process.WaitForExit(timeOut))
                    {
                        System.Windows.Window window;
                        try
                        {
                            window = System.Windows.Application.Current.MainWindow;
                        }

                        catch (InvalidOperationException)
                        {
                            window = new System.Windows.Window();
                        }

                        if (Mock.notification.Show(window, StringTable.RunAndWaitQuestion, StringTable.Warning, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.Yes) == System.Windows.MessageBoxResult.Yes)
                        {
                            process.Kill();
                            waiting = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Return the project path.
        /// </summary>
        [DrasaLin("string ProjectPath()", "PHIFunctionLibrary_PHIApplication_ProjectPath")]
        public static string ProjectPath()
        {
            return Paths.ProjectPath;
        }

        /// <summary>
        /// Return the project path.
        /// </summary>
        [DrasaLin("string AppPath()", "PHIFunctionLibrary_PHIApplication_AppPath")]
        public static string AppPath()
        {
            // AppPath reads Paths.Project, a different property from the Paths.ProjectPath that
            // ProjectPath returns.
            return Paths.Project;
        }

        /// <summary>
        /// Output message.
        /// </summary>
        [DrasaLin("void Output(string Msg)", "PHIFunctionLibrary_PHIApplication_Output")]
        public static void Output(string Msg)
        {
            // Messages are logged at Debug severity under the PhiApplication source, and unlike
            // the other actions this one has no read-only check.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.PhiApplication, Msg);
        }

        #endregion
    }
}
