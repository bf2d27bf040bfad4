/*
 * Part of the runtime application class that handles redundancy and viewer work: it copies recipe
 * files between master and redundant hosts, pulls tag values from the peer, and promotes this host
 * to master on switch-over. SwitchOver first stops the redundancy server, then copies peer tag
 * values through GetTagValues, then registers this host as master and updates the redundancy
 * system tags. A background worker polls memory use and arms or cancels a one-shot shutdown timer.
 * The class also starts the external viewer process and records its process id in pIds.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.IO;
using FunctionLibrary;
using WPFHelpers;
using System.Threading;

namespace RunTime
{
    public partial class App : Application
    {
        private void SyncronizeRecipeFiles(ProjectInfo _proj, List<string> paths, bool sendToRedundant)
        {
            if (paths == null || paths.Count == 0)
                return;


            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.History, StringTable.Redundancy_HistorySynchro_M_R);
            // The named mutex makes all callers that use the same name run recipe syncs one at a
            // time. It is requested as initially owned, and when ownership is not granted, WaitOne
            // blocks until the current holder releases it. The finally block releases it even if
            // the sync throws.
            Mutex m = new Mutex(true, "MUTEX_RECIPE", out bool lockheld);
            if (!lockheld)
                m.WaitOne();
            try
            {

            if (sendToRedundant)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.App, StringTable.Redundancy_RecipeSynchro_M_R);
                // Paths whose file does not exist locally are skipped without any log entry.
                foreach (string path in paths)
                {
                    if (File.Exists(path))
                    {
                        using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                // Each file is sent in 16384-byte chunks followed by one tail
                                // chunk. For example, a 40000-byte file gives 2 full chunks and a
                                // 7232-byte tail, so there are three uploads. An empty file gives
                                // a single zero-length upload.
                                long blocks = fs.Length / 16384;
                                long remaining = fs.Length % 16384;
                                int i = 0;
                                for (i = 0; i < blocks; i++)
                                {
                                    byte[] buffer = new byte[16384];
                                    fs.Read(buffer, 0, 16384);
                                    Client.UploadRecipeFile(_proj.ProjectName, path, buffer);
                                }
                                byte[] buffer2 = new byte[remaining];
                                fs.Read(buffer2, 0, (int)remaining);
                                Client.UploadRecipeFile(_proj.ProjectName, path, buffer2);
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            else
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.App, StringTable.Redundancy_RecipeSynchro_R_M);
                // In the other direction the peer is asked for the files. This call is not
                // awaited, so the mutex may be released before the transfer ends.
                Client.BringRecipeFilesAsync(paths);
            }

            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.History, StringTable.Redundancy_HistorySynchronized);
            }
            finally
            {
            if (m != null)
            {
                m.ReleaseMutex();
                m.Dispose();
                m = null;
            }
            }
            RuntimeLogger.Log(LogLevel.MessageSeverity.Info, RuntimeSource.App, StringTable.Redundancy_RecipeSynchronized);
        }

        private void GetTagValues()
        {

            // The outer dictionary maps a tag path to a map from property name to value text.
            Dictionary<string, Dictionary<string, string>> dValue = Client.SendTagValues();
            if (dValue == null)
                return;
            foreach (var item in dValue)
            {
                try
                {
                    if (item.Key == null)
                        continue;
                    // Only the part after the last '/' is used, with '@' in front. For example,
                    // "Line1/Speed" becomes "@Speed". A key with no '/' gives LastIndexOf -1, so
                    // the whole key is used.
                    ITag t = TagManager.GetRuntimeTagFromTagName($"@{item.Key.Substring(item.Key.LastIndexOf('/') + 1)}") as ITag;
                    if (t == null)
                        continue;
                    if (TagManager.IsDummyTag(t))
                        continue;
                    if (item.Value == null)
                        continue;
                    foreach (var prop in item.Value)
                    {
                        // Properties are matched by name through their index, and names this tag
                        // lacks give a null property and are skipped. An exception on one tag
                        // moves the loop on to the next entry.
                        ITagProperty p = t.GetProperty(t.GetPropertyIndex(prop.Key));
                        if (p != null)
                        {
                            p.Value = prop.Value;
                        }
                    }
                }
                catch { }
            }
        }

        private void SwitchOver(ProjectInfo proj, bool sameProject)
        {
            // The returned value becomes the activation time kept in dtActivateRedundancyTime. The
            // flag is true only when the switch-over is to a different project.
            dtActivateRedundancyTime = Client.StopRedundancyServer(!sameProject);
            GetTagValues();

            // Settings are fetched here, before CurrentProjectSetting.Server1 is read below.
            Client.GetProjectSettings();


            string IP = NetworkHelper.GetRedundancyLocalIp();
            // When no Server1 is configured, the local redundancy IP is used instead. int.Parse
            // throws if RedundancyPort is not a number.
            Client.SetMasterServer(proj, string.IsNullOrEmpty(ProjectSettingsHandler.CurrentProjectSetting.Server1) ? IP : ProjectSettingsHandler.CurrentProjectSetting.Server1, int.Parse(RedundancyHelper.RedundancyPort));

            DateTime date = DateTime.Now;

            ITag tr;
            tr = TagManager.GetSystemTag("RedundancyActivated");
            if (tr != null)
                tr.Value.Value = true;

            ITag tt;
            tt = TagManager.GetSystemTag("RedundancyActivatedTime");
            if (tt != null)
                tt.Value.Value = date;

            ITag tAT;
            tAT = TagManager.GetSystemTag("ActiveMachine");
            if (tAT != null)
                tAT.Value.Value = string.Format("{0}/{1}", IP, Environment.MachineName);

            ITag t;
            t = TagManager.GetSystemTag("MachineName");
            if (t != null)
                t.Value.Value = string.Format("{0}", Environment.MachineName);

            ITag t1;
            t1 = TagManager.GetSystemTag("MachineIP");
            if (t1 != null)
                t1.Value.Value = string.Format("{0}", IP);

            // This is cleared last, after the master registration and all system tags are set.
            RedundancyHelper.IsRedundancyServer = false;
        }

        private void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // The loop checks once per second and ends when threadState is false or
            // threadStateMessage is set.
            while (true)
            {
                if (!ConfigHelper.threadState)
                    break;

                if (ConfigHelper.threadStateMessage)
                    break;

                PerformanceInfo.GetCpuUsage();

                // Above 95 percent memory use, one shutdown timer is armed, and only if none
                // exists yet. It fires once after timeToCloseApp because a period of -1 disables
                // repeats. If usage drops back before it fires, the timer is disposed and the
                // shutdown is cancelled.
                if (PerformanceInfo.GetMemoryOccupiedPercent() > 95)
                {
                    if (Clock == null)
                    {
                        Clock = new System.Threading.Timer(new TimerCallback(ShutdownApp));
                        Clock.Change(timeToCloseApp, -1);
                    }
                }
                else if (Clock != null)
                {
                    Clock.Dispose();
                    Clock = null;
                }

                Thread.Sleep(1000);
            }
        }

        private void ShutdownApp(object state)
        {
            // The timer callback runs off the UI thread, so DisposeClock is queued to the
            // application dispatcher without waiting for it.
            Dispatcher.BeginInvoke(new Action(DisposeClock));
        }

        private void OpenViewer()
        {
            try
            {
                const string viewerPath = "Viewer.exe";
                string viewerAbsolutePath = Paths.AppendInstallPath(viewerPath);

                if (System.IO.File.Exists(viewerAbsolutePath))
                {
                    if (ProjectSettingsHandler.CurrentProjectSetting != null)
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Viewer, StringTable.Viewer_OpenWithProject);
                        // With a loaded project setting the viewer connects to this host on
                        // loopback at the port it serves (the project's, else the gRPC default). Its process id is kept in pIds.
                        pIds.Add(System.Diagnostics.Process.Start(viewerAbsolutePath, "127.0.0.1 " + (ProjectSettingsHandler.Port ?? ConfigSuite.Configuration.SmartViewPorts.GrpcServerPort) + " true").Id);
                    }
                    else
                    {
                        // Without project settings, the only argument the viewer gets is the
                        // address returned by getLocalIP.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Viewer, StringTable.Viewer_OpenWithoutProject);
                        pIds.Add(Process.Start(viewerAbsolutePath, getLocalIP()).Id);
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Viewer, StringTable.Viewer_NotExist);
                }
            }
            catch (Exception ex)
            {
                String msg = string.Format(StringTable.OpenViewer_Crash, ex.Message);
                // The splash screen is closed before the modal error box so the box stays visible.
                // The runtime is then terminated with the same message.
                CloseSplash();
                WPFHelpers.Dialogs.CustomMessageBox.Show(msg, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                KillRuntime(msg, false, LogLevel.MessageSeverity.Error);
            }
        }

        private string getLocalIP()
        {
            // The last address in the host's DNS entry list is returned, and loopback is used when
            // the list is empty.
            System.Net.IPAddress[] localIPs = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList;
            if (localIPs.Length != 0)
                return localIPs[localIPs.Length - 1].ToString();
            else
                return "127.0.0.1";
        }

        private bool TagPicker_CanCreateNewTag()
        {
            // This always returns false, so the tag picker never offers creating a tag.
            return false;
        }

        private string LogicalHelper_UserFunctionCallEvent(string code)
        {
            // User function calls in logic expressions are resolved entirely by the function
            // library's parser.
            return FunctionLibraryManager.ParseUserFunctionCall(code);
        }
    }
}
