/*
 * Runs on each timer tick to check the peer redundancy server and decide the local runtime's role.
 * It refreshes `RedundancyHelper.OtherServerStatus` from the client, shares project files while
 * the peer is Active or StandBy, and then picks one branch by comparing the peer's status with the
 * local `RedundancyHelper.ServerStatus`. Those branches register this project as master, take over
 * when a standby peer goes offline, step down when both servers are Active, or let the configured
 * main server reclaim activity. State is shared through static `RedundancyHelper` properties,
 * system tags and fields of the partial class. Every tick ends by publishing the status with
 * `UpdateRedundancyStatus`, even when a step throws.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using RecipeEditor.Utils;
using System;
using System.Linq;
using System.Timers;
using Timer = System.Threading.Timer;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        /// <summary>
        /// Verifies if other redundancy server is online
        /// </summary>
        private void VerifyRedundancyIsOnline(object sender, ElapsedEventArgs e)
        {
            // `TryEnter` without a timeout returns false at once when another tick still holds the
            // lock, so overlapping Elapsed events are dropped rather than queued. Returning here,
            // before the try, keeps the finally from calling `Exit` on a lock this thread never
            // took.
            if (!System.Threading.Monitor.TryEnter(lockVerifyRedundant)) return;
            try
            {
                // Captured once so both `RedundancyActivatedTime` writes in one tick carry the
                // same timestamp.
                var dtActual = DateTime.Now;
                ITag systemTag;

                // Overwritten on every tick, and every branch below decides on this fresh value
                // rather than on the previous tick's.
                RedundancyHelper.OtherServerStatus = Client.ServerStatus(10000);

                #region Share project files

                // The two flags are one-shot requests raised elsewhere and are only acted on while
                // the peer is reachable in the Active or StandBy state.
                if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Active ||
                    RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy)
                {
                    if (RedundancyHelper.RequestRedundancyProject)
                    {
                        // The flag is cleared before the call, so a call that throws is not
                        // retried on later ticks unless the flag is raised again.
                        RedundancyHelper.RequestRedundancyProject = false;
                        Client.RequestRedundancyProject();
                    }

                    if (RedundancyHelper.NeedToSendRedundancyProject)
                    {
                        RedundancyHelper.NeedToSendRedundancyProject = false;
                        ProjectHelper.SendRedundancyProject();
                    }
                }

                #endregion Share project files

                // The peer reports EnabledSync. This server first marks redundancy as activated,
                // and a server not yet flagged as the redundancy server then negotiates who the
                // master is.
                if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.EnabledSync)
                {
                    #region Local server activated

                    systemTag = TagManager.GetSystemTag("RedundancyActivated");
                    if (systemTag != null)
                    {
                        systemTag.Value.Value = true;
                    }

                    systemTag = TagManager.GetSystemTag("RedundancyActivatedTime");
                    if (systemTag != null)
                    {
                        systemTag.Value.Value = dtActual;
                    }

                    #endregion Local server activated

                    if (!RedundancyHelper.IsRedundancyServer)
                    {
                        // The returned key selects one of three cases: `Guid.Empty` means no
                        // master is registered yet, this project's ID means this project is
                        // already master, and any other ID leads to the final else.
                        var masterConfigured = Client.HasMasterConfigured();
                        var settings = ProjectSettingsHandler.CurrentProjectSetting;

                        // `mainServer` stays empty for any `DefaultMainServer` value other than
                        // "Server 1" or "Server 2", for example "None". In that case the step-down
                        // checks further on never trigger.
                        string mainServer = "";
                        if (settings.DefaultMainServer == "Server 1")
                            mainServer = settings.Server1;
                        else if (settings.DefaultMainServer == "Server 2")
                            mainServer = settings.Server2;

                        if (masterConfigured.Key == Guid.Empty)
                        {
                            // The configured main server address is used only when it belongs to
                            // this machine. Otherwise the redundancy-facing local address is
                            // registered as master.
                            var masterIp = localIps.Contains(mainServer) ? mainServer : NetworkHelper.GetRedundancyLocalIp();

                            // Order here: the project name and project files go to the peer before
                            // this server registers itself as master, and tag values and settings
                            // follow.
                            Client.SetProjectName(Paths.ProjectFile);
                            ProjectHelper.SendRedundancyProject();
                            Client.SetMasterServer(projectInfo, masterIp, int.Parse(RedundancyHelper.RedundancyPort));
                            SendTagValues();
                            Client.SendProjectSettings();

                            // The peer's file info gives the history, alarm and event lists that
                            // are passed to each synchronize call. Each call runs only if local
                            // files of that kind exist, while recipe files are synchronized
                            // unconditionally.
                            var proprietaryInfo = Client.GetProprietaryFilesInfo();
                            if (ContainsHistoryFiles(projectInfo))
                                SyncronizeHistoryFiles(projectInfo, proprietaryInfo.Histories, true);

                            if (ContainsAlarmsHistoryFiles())
                                SyncronizeAlarmHistoryFiles(projectInfo, proprietaryInfo.Alarms, true);

                            if (ContainsEventsHistoryFiles())
                                SyncronizeEventsHistoryFiles(projectInfo, proprietaryInfo.Events, true);

                            var filesToSync = RecipeUtil.GetRecipesFilesToSync();
                            SyncronizeRecipeFiles(projectInfo, filesToSync, true);

                            // When a main server is configured and it is not one of this machine's
                            // addresses, this server yields after the initial sync by marking
                            // itself the redundancy server and deactivating its runtime.
                            if (mainServer != "" && !localIps.Contains(mainServer))
                            {
                                RedundancyHelper.IsRedundancyServer = true;
                                DeactivateRedundancyRuntime();
                            }
                        }
                        else if (masterConfigured.Key == projectInfo.ProjectID)
                        {
                            // This project is already master on the peer, so the project is not
                            // resent. The master is re-registered with the redundancy local
                            // address, the activation tags are set again, and the same sync and
                            // yield steps follow.
                            Client.SetMasterServer(projectInfo, NetworkHelper.GetRedundancyLocalIp(), int.Parse(RedundancyHelper.RedundancyPort));

                            systemTag = TagManager.GetSystemTag("RedundancyActivated");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = true;
                            }

                            systemTag = TagManager.GetSystemTag("RedundancyActivatedTime");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = dtActual;
                            }

                            SendTagValues();
                            Client.SendProjectSettings();

                            var proprietaryInfo = Client.GetProprietaryFilesInfo();
                            if (ContainsHistoryFiles(projectInfo))
                                SyncronizeHistoryFiles(projectInfo, proprietaryInfo.Histories, true);

                            if (ContainsAlarmsHistoryFiles())
                                SyncronizeAlarmHistoryFiles(projectInfo, proprietaryInfo.Alarms, true);

                            if (ContainsEventsHistoryFiles())
                                SyncronizeEventsHistoryFiles(projectInfo, proprietaryInfo.Events, true);

                            var filesToSync = RecipeUtil.GetRecipesFilesToSync();
                            SyncronizeRecipeFiles(projectInfo, filesToSync, true);

                            if (mainServer != "" && !localIps.Contains(mainServer))
                            {
                                RedundancyHelper.IsRedundancyServer = true;
                                DeactivateRedundancyRuntime();
                            }
                        }
                        else
                        {
                            // Another project is registered as master, so this server stays out of
                            // the redundancy role and only `m_sSuitePath` is set.
                            RedundancyHelper.IsRedundancyServer = false;
                            m_sSuitePath = Paths.AppendInstallPath("Suite.exe");
                        }
                    }
                }
                else if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Offline &&
                         RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.StandBy)
                {
                    // Failover needs the peer to read Offline on up to three queries about 500 ms
                    // apart, so a single missed reply does not trigger a takeover. Any non-Offline
                    // answer on a recheck leaves this tick without changes.
                    System.Threading.Thread.Sleep(500);
                    RedundancyHelper.OtherServerStatus = Client.ServerStatus(10000);
                    if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Offline)
                    {
                        System.Threading.Thread.Sleep(500);
                        RedundancyHelper.OtherServerStatus = Client.ServerStatus(10000);
                    }

                    if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Offline)
                    {
                        // Offline is confirmed. The activation tags are cleared, and the time is
                        // reset to zero ticks, which equals `DateTime.MinValue`.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Runtime, StringTable.Redundancy_ServerOffline);

                        systemTag = TagManager.GetSystemTag("RedundancyActivated");
                        if (systemTag != null)
                        {
                            systemTag.Value.Value = false;
                        }

                        systemTag = TagManager.GetSystemTag("RedundancyActivatedTime");
                        if (systemTag != null)
                        {
                            systemTag.Value.Value = new DateTime(0L);
                        }

                        // Only a server currently flagged as the redundancy server takes over. A
                        // standby that is not flagged only clears the tags.
                        if (RedundancyHelper.IsRedundancyServer)
                        {
                            RedundancyHelper.IsRedundancyServer = false;
                            // The flag is cleared before activation. The identity tags are then
                            // written, with `ActiveMachine` in the form "address/machine name".
                            ActivateRedundancyRuntime();

                            systemTag = TagManager.GetSystemTag("ActiveMachine");
                            var localIp = NetworkHelper.GetRedundancyLocalIp();
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}/{1}", localIp, Environment.MachineName);
                            }

                            systemTag = TagManager.GetSystemTag("MachineName");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}", Environment.MachineName);
                            }

                            systemTag = TagManager.GetSystemTag("MachineIP");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}", localIp);
                            }

                            systemTag = TagManager.GetSystemTag("ActivatedTime");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = DateTime.Now;
                            }

                            // The old system-tag timer is disposed before it is replaced, so
                            // `timerTagsTime` is not driven by two timers at once. The new timer
                            // first fires after 500 ms and then every 1000 ms.
                            if (m_timerSystemTags != null)
                            {
                                m_timerSystemTags.Dispose();
                            }
                            m_timerSystemTags = new Timer(timerTagsTime, null, 500, 1000);

                            // Setting Active moves the next tick out of this Offline/StandBy
                            // branch.
                            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Active;
                            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.Runtime, "Runtime activated with success.");
                        }
                    }
                }
                else if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.Active &&
                         RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.Active)
                {
                    // Both servers report Active. The server whose local addresses include the
                    // backup address steps down: Server2 is the backup when the main is "Server 1"
                    // or "None", and Server1 when the main is "Server 2".
                    var settings = ProjectSettingsHandler.CurrentProjectSetting;
                    bool isBackupServer = false;

                    if (settings.DefaultMainServer == "Server 1" || settings.DefaultMainServer == "None")
                    {
                        if (NetworkHelper.GetLocalIpAddresses().Contains(settings.Server2))
                            isBackupServer = true;
                    }
                    else if (settings.DefaultMainServer == "Server 2")
                    {
                        if (NetworkHelper.GetLocalIpAddresses().Contains(settings.Server1))
                            isBackupServer = true;
                    }

                    // If neither configured address is local, both servers stay Active on this
                    // tick and the check repeats on the next one.
                    if (isBackupServer)
                        DeactivateRedundancyRuntime();
                }
                else if (RedundancyHelper.OtherServerStatus == RedundancyHelper.StatusOfServer.StandBy &&
                         RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.StandBy &&
                         RedundancyHelper.IsRedundancyServer)
                {
                    // Both servers are on standby and this one is flagged as the redundancy
                    // server. It activates only if one of its cached local addresses is the
                    // configured main server, using the same "None" rule as above.
                    var settings = ProjectSettingsHandler.CurrentProjectSetting;
                    bool isMainServer = false;

                    if (settings.DefaultMainServer == "Server 1" || settings.DefaultMainServer == "None")
                    {
                        if (localIps.Contains(settings.Server1))
                            isMainServer = true;
                    }
                    else if (settings.DefaultMainServer == "Server 2")
                    {
                        if (localIps.Contains(settings.Server2))
                            isMainServer = true;
                    }

                    if (isMainServer)
                    {
                        // The switchover reuses the takeover sequence from the Offline branch. The
                        // tags are cleared, the role flag is reset, the runtime is activated, the
                        // identity tags are written and the tag timer is restarted.
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Redundancy, StringTable.Redundancy_SwitchingOverServer2);

                        systemTag = TagManager.GetSystemTag("RedundancyActivated");
                        if (systemTag != null)
                        {
                            systemTag.Value.Value = false;
                        }

                        systemTag = TagManager.GetSystemTag("RedundancyActivatedTime");
                        if (systemTag != null)
                        {
                            systemTag.Value.Value = new DateTime(0L);
                        }

                        if (RedundancyHelper.IsRedundancyServer)
                        {
                            RedundancyHelper.IsRedundancyServer = false;
                            ActivateRedundancyRuntime();

                            systemTag = TagManager.GetSystemTag("ActiveMachine");
                            var localIp = NetworkHelper.GetRedundancyLocalIp();
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}/{1}", localIp, Environment.MachineName);
                            }

                            systemTag = TagManager.GetSystemTag("MachineName");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}", Environment.MachineName);
                            }

                            systemTag = TagManager.GetSystemTag("MachineIP");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = string.Format("{0}", localIp);
                            }

                            systemTag = TagManager.GetSystemTag("ActivatedTime");
                            if (systemTag != null)
                            {
                                systemTag.Value.Value = DateTime.Now;
                            }

                            if (m_timerSystemTags != null)
                            {
                                m_timerSystemTags.Dispose();
                            }
                            // The same timer replacement as in the Offline branch prevents two
                            // timers from running the tag callback at the same time.
                            m_timerSystemTags = new Timer(timerTagsTime, null, 500, 1000);

                            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Active;
                            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);
                            RuntimeLogger.Log(LogLevel.MessageSeverity.Information, RuntimeSource.Runtime, "Runtime activated with success.");
                        }
                    }
                }

                // Runs after whichever branch was taken, including when no branch matched, so the
                // status is republished on every completed tick.
                UpdateRedundancyStatus();
            }
            catch (Exception ex)
            {
                // The exception is logged as a warning with its full text. Steps of this tick that
                // had not yet run are skipped, and the lock is still released by the finally.
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Redundancy, ex.ToString());

                // The status is still published when a step of this tick failed.
                try
                {
                    UpdateRedundancyStatus();
                }
                catch (Exception statusEx)
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Redundancy, statusEx.ToString());
                }
            }
            finally
            {
                // This is reached only after a successful `TryEnter`, so every tick that acquired
                // the lock releases it, whether it ends normally or by an exception.
                System.Threading.Monitor.Exit(lockVerifyRedundant);
            }
        }
    }
}
