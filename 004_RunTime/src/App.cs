/*
 * Starts helper processes and the tray icon for the runtime application. Each helper executable
 * from the install folder is restarted in two steps: every running process with the same name is
 * killed, then a hidden instance is launched, and both steps run under Program._processLock. The
 * OPC server launch blocks for up to two minutes on a named semaphore. Failover startup registers
 * the discrepancy callbacks, runs the communication engines, marks the program as runtime and
 * starts the OPC UA helper only when the project setting enables it.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using GrpcService.Services;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Windows;
using WPFHelpers.Dialogs;
using System.Windows.Forms;
using System.Linq;
using System.Collections.Concurrent;
using HistoryEngine;
using EventsEngine;
using DatabaseEngine;
using ScriptEngine.Helper;

namespace RunTime
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Blocks its caller: nothing here starts a thread, so the caller waits through the
        /// semaphore wait below.
        /// </summary>
        private static void StartPhiOPCServerThread()
        {
            ProcessStartInfo oStartInfo = null;
            Semaphore oWaitProcessStarted = null;

            lock (Program._processLock)
            {
                try
                {
                    // Kill exceptions are caught outside the loop, so one process that cannot be
                    // killed ends the loop and leaves any later matches running.
                    foreach (var oRunningProcess in Process.GetProcessesByName("SVOPCServer"))
                        oRunningProcess.Kill();
                }
                catch
                {
                    //Do nothing
                }
            }

            var appPath = Paths.FormPath(Paths.InstallPath, "SVOPCServer.exe");
            //Controllo se il dll unmanaged che mi serve alla TLBIMP è presente in system32, in caso
            //contrario lo copio
            {
                // The DLL is copied only when it is missing. An existing copy in the system
                // directory is never overwritten. A failed copy is ignored so startup still goes on.
                var system32Path = Paths.FormPath(System.Environment.SystemDirectory, "msvcr100.dll");
                try
                {
                    if (!File.Exists(system32Path))
                        File.Copy(Paths.FormPath(Paths.InstallPath, "msvcr100.dll"), system32Path);
                }
                catch
                {
                }
            }

            // When SVOPCServer.exe is missing, nothing is launched and the method returns without
            // waiting.
            if (File.Exists(appPath))
            {
                oStartInfo = new ProcessStartInfo(appPath);
                oStartInfo.UseShellExecute = true;
                oStartInfo.CreateNoWindow = true;
                oStartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                // This is a named system semaphore with count 0 and maximum 1, visible to other
                // processes. The wait below ends early only if some process releases it under this
                // name.
                oWaitProcessStarted = new Semaphore(0, 1, "WaitPhiOpcServerStarted");

                lock (Program._processLock)
                {
                    Process oProcess = new Process();
                    oProcess.StartInfo = oStartInfo;
                    oProcess.Start();
                }

                //Attendo che il server sia partito per evitare che la TLBIMP accedendo al server crei problemi in system32
                oWaitProcessStarted.WaitOne(new TimeSpan(0, 2, 0));
                // The result of WaitOne is ignored, so after the two-minute timeout the code goes
                // on exactly as if the server had signalled.
                oWaitProcessStarted.Close();
                oWaitProcessStarted = null;
                // Forces a full collection over generations 0 to 2 after the semaphore has been
                // closed and released.
                GC.Collect(2);
            }
        }

        private void CreateIcon()
        {
            m_oNotifyIcon = new NotifyIcon();
            m_oNotifyIcon.Text = StringTable.Runtime_Tray_Label;
            m_oNotifyIcon.Icon = global::WPFHelpers.Properties.Resources.Quamelin;
            m_oNotifyIcon.Visible = true;

            var menuItems = new List<ToolStripItem>();

            var oToolStripMenuItemOpenViewer = new ToolStripMenuItem(StringTable.Runtime_ContextMenu_OpenViewer);
            oToolStripMenuItemOpenViewer.Click += OnOpenViewerClicked;
            // The menu item is enabled only when Viewer.exe exists in the install path.
            oToolStripMenuItemOpenViewer.Enabled = File.Exists(Paths.AppendInstallPath("Viewer.exe"));
            menuItems.Add(oToolStripMenuItemOpenViewer);
            // The double-click handler is attached whatever the Viewer.exe check above found.
            m_oNotifyIcon.DoubleClick += OnOpenViewerRequested;
            menuItems.Add(new ToolStripSeparator());

            /* Chiusura applicazione */
            var oToolStripMenuItemClose = new ToolStripMenuItem(StringTable.Runtime_Close);
            oToolStripMenuItemClose.Click += OnTrayExitRequested;
            menuItems.Add(oToolStripMenuItemClose);

            var oContextMenuStrip = new ContextMenuStrip();
            oContextMenuStrip.Items.AddRange(menuItems.ToArray());
            m_oNotifyIcon.ContextMenuStrip = oContextMenuStrip;
        }

        /// <summary>
        /// Failover application startup
        /// </summary>
        private void FailoverApplicationStartup()
        {
            // These registrations let the master listener service call back into this class for
            // history, alarm and event discrepancies.
            GrpcService.Services.MasterListenerService.RegisterOnGetDiscrepantHistory(GetDiscrepantHistory);
            GrpcService.Services.MasterListenerService.RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
            GrpcService.Services.MasterListenerService.RegisterOnGetDiscrepantEvent(GetDiscrepantEvent);

            try
            {
                // Resolves a type from a metadata token and prelinks all its platform-invoke
                // methods. Any exception is swallowed so startup goes on.
                Marshal.PrelinkAll(Type.GetTypeFromHandle(MetadataAccess.MetadataTokenResolver.ResolveTypeHandle(16777421)));
            }
            catch (Exception)
            {
            }

            // Only engines that IsCommunicationEngine accepts are run here, each with
            // EngType.Internal_1. All other engines are left untouched.
            foreach (var oEngine in _engines)
            {
                if (IsCommunicationEngine(oEngine))
                    oEngine.Run(EngType.Internal_1);
            }

            // Set only after the communication engines have been started.
            Program.IsRuntime = true;

            lock (Program._processLock)
            {
                try
                {
                    foreach (var oRunningProcess in Process.GetProcessesByName("uaPLUS"))
                        oRunningProcess.Kill();
                }
                catch
                {
                }
            }

            if (ProjectSettingsHandler.UseOPCUA)
            {
                string uaPlusPath = Paths.FormPath(Paths.InstallPath, "uaPLUS.Net4.exe");

                // A missing uaPLUS.Net4.exe shows an error and returns early, so the started
                // message at the end is never logged.
                if (!File.Exists(uaPlusPath))
                {
                    CustomMessageBox.Show(string.Format(StringTable.uaPlusError, uaPlusPath));
                    return;
                }

                ProcessStartInfo startInfo = new ProcessStartInfo(uaPlusPath)
                {
                    UseShellExecute = true
                };
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;

                lock (Program._processLock)
                {
                    Process oProcess = new Process
                    {
                        StartInfo = startInfo
                    };
                    oProcess.Start();
                }
            }

            // Reached only when OPC UA is disabled or uaPLUS was launched.
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.Runtime, StringTable.Runtime_Started);
        }
    }
}
