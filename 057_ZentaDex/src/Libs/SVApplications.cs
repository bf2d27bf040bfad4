/*
 * Script-callable static helpers that launch external programs, start or stop engines, open the
 * data watcher and set the project's decimal count. They also expose two static events whose
 * handlers are added and removed lock-free. Run, StartEngine and StopEngine first check
 * PermissionHandler.IsReadOnly and do nothing when it is set. Engine calls take one of three
 * paths: in-process through AbstractEngine when ViewerTagManager is not running, the local
 * Viewer.exe for "graphics", or EngineClientHelper for every other engine.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using ZentaDex;

namespace ZentaDex.Libs
{
    [BriteDex]
    public abstract partial class SVApplications
    {
        /// <summary>
        /// Backing delegates for the two events below; the accessors swap them with
        /// Interlocked.CompareExchange instead of a lock.
        /// </summary>
        private static StopViewerHandler stopViewerCallback;
        private static DisconnectViewerHandler disconnectViewerCallback;
        internal static SVApplications Instance;

        public static event StopViewerHandler StopViewerEvent
        {
            add
            {
                // Snapshot of the current handler list; the loop builds a combined delegate from
                // it and retries if another thread replaced the field before the exchange.
                var handler = stopViewerCallback;
                StopViewerHandler currentHandler;
                do
                {
                    currentHandler = handler;

                    var newHandler = Delegate.Combine(currentHandler, value) as StopViewerHandler;

                    // CompareExchange returns the value it found, so equality with currentHandler
                    // means the swap succeeded and the loop ends.
                    handler = System.Threading.Interlocked.CompareExchange(ref stopViewerCallback, newHandler, currentHandler);
                } while (handler != currentHandler);
            }
            remove
            {
                var handler = stopViewerCallback;
                StopViewerHandler currentHandler;
                do
                {
                    currentHandler = handler;

                    // When the last handler is removed, Delegate.Remove yields null and the field
                    // goes back to null.
                    var newHandler = Delegate.Remove(currentHandler, value) as StopViewerHandler;

                    handler = System.Threading.Interlocked.CompareExchange(ref stopViewerCallback, newHandler, currentHandler);
                } while (handler != currentHandler);
            }
        }

        public static event DisconnectViewerHandler DisconnectViewerEvent
        {
            add
            {
                var handler = disconnectViewerCallback;
                DisconnectViewerHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    // Same retry pattern as StopViewerEvent, applied to the disconnect callback.
                    var newHandler = Delegate.Combine(currentHandler, value) as DisconnectViewerHandler;

                    handler = System.Threading.Interlocked.CompareExchange(ref disconnectViewerCallback, newHandler, currentHandler);
                } while (handler != currentHandler);
            }
            remove
            {
                var handler = disconnectViewerCallback;
                DisconnectViewerHandler currentHandler;
                do
                {
                    currentHandler = handler;
                    // Removing a handler that was never added leaves the list unchanged, and the
                    // exchange still succeeds.
                    var newHandler = Delegate.Remove(currentHandler, value) as DisconnectViewerHandler;

                    handler = System.Threading.Interlocked.CompareExchange(ref disconnectViewerCallback, newHandler, currentHandler);
                } while (handler != currentHandler);
            }
        }

        public static void DisableSave()
        {

        }

        public static void EnableSave()
        {

        }

        [DrasaLin("void Run(string path)", "PHIFunctionLibrary_PHIApplication_Run1")]
        public static void Run(string path)
        {
            // In read-only mode the call returns silently, without logging, and nothing is
            // launched.
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }

            Process p = new Process();
            // With UseShellExecute set, path can be anything the shell can open, not only an
            // executable.
            p.StartInfo = new ProcessStartInfo(path)
            {
                UseShellExecute = true,
                CreateNoWindow = true,
            };
            // The Process object is neither waited on nor kept.
            p.Start();
        }

        [DrasaLin("void Run(string path, string parameters)", "PHIFunctionLibrary_PHIApplication_Run2")]
        public static void Run(string path, string parameters)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return;
            }

            Process p = new Process();
            p.StartInfo = new ProcessStartInfo(path)
            {
                UseShellExecute = true,
                CreateNoWindow = true,
            };
            // parameters go through as one raw argument string, unsplit and unquoted.
            p.StartInfo.Arguments = parameters;
            p.Start();
        }

        [DrasaLin("bool StartEngine(string engine)", "PHIFunctionLibrary_PHIApplication_StartEngine")]
        public static bool StartEngine(string engine)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }

            // With no running ViewerTagManager the engine is started in-process; any exception is
            // logged and reported as false instead of propagating.
            if (!ViewerTagManager.IsRunning)
            {
                try
                {
                    AbstractEngine.OnStartEngine(engine);
                    return true;
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, e);
                    return false;
                }
            }

            // The "graphics" match ignores case, so "Graphics" and "GRAPHICS" both take this
            // branch, but a null engine throws here from ToUpper.
            if (engine.ToUpper() == "GRAPHICS" && File.Exists(Paths.AppendInstallPath("Viewer.exe")))
            {
                if (ProjectSettingsHandler.CurrentProjectSetting != null)
                {
                    // Viewer arguments are the remote IP, the project port or, when Port is null,
                    // the default gRPC port, and a literal "true".
                    Process.Start(Paths.AppendInstallPath("Viewer.exe"), $"{Program.RemoteIP} {ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort} true");
                }
                else
                {
                    // Without a current project setting, the viewer starts with no arguments.
                    Process.Start(Paths.AppendInstallPath("Viewer.exe"));
                }

                RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.Script, (string.Format(StringTable.StartedEngine, "Graphics")));
                return true;
            }

            // All other engines, and "graphics" when Viewer.exe is missing, go through
            // EngineClientHelper.
            return EngineClientHelper.StartEngine(engine);
        }

        [DrasaLin("bool StopEngine(string engine)", "PHIFunctionLibrary_PHIApplication_StopEngine")]
        public static bool StopEngine(string engine)
        {
            if (PermissionHandler.IsReadOnly())
            {
                return false;
            }

            if (!ViewerTagManager.IsRunning)
            {
                try
                {
                    AbstractEngine.OnStopEngine(engine);
                    return true;
                }
                catch (Exception e2)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.System, e2);
                    return false;
                }
            }

            // Matches the graphics test in StartEngine, so both calls use the same path for a
            // given engine name.
            if (engine.ToUpper() == "GRAPHICS" && File.Exists(Paths.AppendInstallPath("Viewer.exe")))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.Script, (string.Format(StringTable.StoppedEngine, "Graphics")));
                // Stopping the viewer only sets Program.StopViewer and returns true, whether or
                // not a viewer is actually running.
                Program.StopViewer = true;
                return true;
            }

            return EngineClientHelper.StopEngine(engine);
        }

        [DrasaLin("void OpenDataWatcher()", "PHIFunctionLibrary_PHIApplication_OpenDataWatcher")]
        public static void OpenDataWatcher()
        {
            if (File.Exists(Paths.AppendInstallPath("DataWatcher.exe")))
            {
                // The watcher always connects to localhost, on the project port or the default
                // gRPC port when Port is null; if Port were 5000, the argument would be "localhost
                // 5000".
                Process.Start(Paths.AppendInstallPath("DataWatcher.exe"), "localhost " + (ConfigSuite.ProjectSettings.ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort));
                return;
            }

            // A missing DataWatcher.exe is logged at Information level rather than as an error.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Information, new MessageData(string.Format(StringTable.FileNotFound, "DataWatcher.exe"), ""));
        }

        [DrasaLin("void SetDecimalNumbers(int iValue)", "PHIFunctionLibrary_PHIApplication_SetDecimalNumbers")]
        public static void SetDecimalNumbers(int iValue)
        {
            // Only 0 through 8 inclusive are accepted; for example, -1 or 9 logs
            // DecimalValidation_Error and leaves the current setting unchanged.
            if (iValue < 0)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.DecimalValidation_Error, ""));
                return;
            }
            if (iValue > 8)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, new MessageData(StringTable.DecimalValidation_Error, ""));
                return;
            }

            // Reached only for values in range; the new count is written straight to the project
            // settings.
            ProjectSettingsHandler.Decimals = iValue;
        }

    } // end of class

} // end of namespace
