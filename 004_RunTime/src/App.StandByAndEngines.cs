/*
 * Runs this server's side of a two-server redundancy pair. When a project arrives, ProjectSaved
 * builds a client to the peer, starts the peer check, loads tags and hooks the tag picker and
 * redundancy callbacks. On standby, the peer's version is compared with the local one. If they
 * match, every non-communication engine is run and a background loop polls until each engine
 * reports started. When the peer is offline, StartRedundancyAlone lets a redundancy server promote
 * itself, fill the machine system tags and mark itself running, with the shared state kept in
 * RedundancyHelper statics and the _engines list.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DatabaseEngine;
using DriverEngine;
using EventsEngine;
using GrpcService.Services;
using HistoryEngine;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using Kernel.Tag;
using OPCDAClientEngine;
using OPCUAClientEngine;
using ReportEngine;
using RuleBasedSystemEngine;
using ScriptEngine;
using SimulationEngine;
using System.Windows;
using TagsGroupEditor.Util;
using VXLEngine;
using AlarmsEngine;
using WPFHelpers;
using Editors.Controls;
using AlarmsEditor;
using WebAppServerApi;
using Kernel.Alarm;
using System.Timers;
using System.Windows.Threading;


namespace RunTime
{
    public partial class App : System.Windows.Application
    {
        #region Private methods
        /// <summary>
        /// Matches the OPC DA and OPC UA clients and the database, driver, simulation and VXL
        /// engines; OnStandBy skips exactly these, so a standby server runs only the other engines.
        /// </summary>
        private Boolean IsCommunicationEngine(IEngine engine)
        {
            if (engine is OPCDAEngine || engine is OPCUAClientEngine.OPCUAClientEngine || engine is DBEngine || engine is DriverEngine.DriverEngine || engine is SimEngine || engine is VXLEngine.VXLEngine)
                return true;
            else
                return false;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Needs the project to be loaded first, because the peer address and the redundancy
        /// setting used below come from it.
        /// </summary>
        public void ProjectSaved()
        {
            // The peer of the project just received: the static constructor's client was made before any project.
            Client = new MasterListenerClientHelper(GetOtherServerIP());
            // Starts the 5-second peer check only for a redundant project; a later call reuses the
            // timer made on the first call.
            EnableVerifyRedundancyTime();

            // PermissionHandler sees IsInitializingTagManager as true only for the span of the
            // Init call.
            PermissionHandler.IsInitializingTagManager = true;
            TagManager.Init(false, true);
            PermissionHandler.IsInitializingTagManager = false;

            try
            {
                // Any failure, such as an unset PROCESSOR_ARCHITECTURE variable that makes the
                // ToString call throw, is treated as not installed.
                ConfigHelper.HasPIInstalled = WPFHelper.IsProgramInstalled("PI-SDK", Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE").ToString().Equals("x86"));
            }
            catch (Exception)
            {
                ConfigHelper.HasPIInstalled = false;
            }

            // Comes after TagManager.Init, so the picker is filled with the tags of the project
            // just loaded.
            Editors.Controls.TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers);
            Editors.Controls.TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;
            GrpcService.Services.MasterListenerService.RegisterOnActivateRedundancy(LoadRedundancyHistory);
            GrpcService.Services.MasterListenerService.UnregisterOnActivateRedundancy(UnloadRedundancyHistory);

            // Queued at ApplicationIdle priority, so the monitor worker starts only once the
            // dispatcher has no higher-priority work pending.
            Dispatcher.BeginInvoke(new Action(StartMonitorWorker), DispatcherPriority.ApplicationIdle);

            WebApiServer.FinalizeWebApiServer();

            SetSystemTags(false, true, false, false);
        }

        /// <summary>
        /// A null or empty version means the peer gave no answer; the method then returns and
        /// leaves the server status unchanged.
        /// </summary>
        public void OnStandBy()
        {
            var sVersion = Client.GetServerVersion();

            if (string.IsNullOrEmpty(sVersion))
            {
                return;
            }
            else
            {
                // Any difference between the two version strings sets VersionConflit, and no
                // engine is started.
                if (sVersion != ConfigSuite.Configuration.Version.JalleTixVersion)
                {
                    RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.VersionConflit;
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, RuntimeSource.Redundancy, StringTable.Runtime_RedundancyVersionConflit);
                }
                else
                {
                    RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.StandBy;
                    RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Standby);

                    // Communication engines stay stopped here; every other engine is run in
                    // Runtime mode.
                    foreach (IEngine engine in _engines)
                    {
                        if (!IsCommunicationEngine(engine))
                        {
                            engine.Run(EngType.Runtime);
                        }
                    }

                    TagsGroupUtil.PopulateTagsGroupDic();

                    // Not awaited, so the call returns at its first delay and OnStandBy ends while
                    // the polling goes on.
                    CheckAllEnginesStartedAsync();
                }
            }
        }

        /// <summary>
        /// Only the running server of a redundant pair forwards the event; a standby or
        /// non-redundant server does nothing. A new client is made for each event and closed
        /// straight after the call.
        /// </summary>
        private void OnSetEvent(EventItem eventItem)
        {
            if (!ProjectSettingsHandler.IsAppRedundant)
                return;

            if (RedundancyHelper.ServerStatus == RedundancyHelper.StatusOfServer.Running)
            {
                AlarmServiceClients oClient = new AlarmServiceClients(GetOtherServerIP());
                oClient.setEvent(eventItem);
                oClient.Close();
            }
        }


        /// <summary>
        /// Scans _engines every 10 ms and stops a scan at the first engine that has not started.
        /// The loop ends once all engines have started and AllEnginesStarted is set; if the flag is
        /// already true on entry, nothing runs.
        /// </summary>
        private async void CheckAllEnginesStartedAsync()
        {
            while (!AbstractEngine.AllEnginesStarted)
            {
                bool retVal = true;

                foreach (IEngine engine in _engines)
                {
                    if (!engine.Started)
                    {
                        retVal = false;
                        break;
                    }
                }

                if (retVal)
                    AbstractEngine.AllEnginesStarted = true;
                else
                    // Sleep is needed to start engines on concurrent thread
                    await Task.Delay(10);
            }
        }

        /// <summary>
        /// Blocks the calling thread until every engine has started. It sleeps 10 ms after each
        /// scan, the last, successful one included.
        /// </summary>
        private void CheckAllEnginesStarted()
        {
            bool retVal = false;

            while (!retVal)
            {
                retVal = true;

                foreach (IEngine engine in _engines)
                {
                    if (!engine.Started)
                    {
                        retVal = false;
                        break;
                    }
                }

                AbstractEngine.AllEnginesStarted = retVal;

                // Sleep is needed to start engines on concurrent thread
                Thread.Sleep(10);
            }
        } 

        /// <summary>
        /// Handles the notice that the peer is offline. It first clears the redundancy-activated
        /// tags, skipping any system tag that is missing, and then promotes this machine if it is
        /// the redundancy server.
        /// </summary>
        public void StartRedundancyAlone()
        {
            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.WARNING, RuntimeSource.Runtime, StringTable.Redundancy_ServerOffline);

            ITag oTag = TagManager.GetSystemTag("RedundancyActivated");
            if (oTag != null)
                oTag.Value.Value = false;

            oTag = TagManager.GetSystemTag("RedundancyActivatedTime");
            if (oTag != null)
                oTag.Value.Value = new DateTime(00);

            // The flag is cleared before activation, so a later call finds it false and does not
            // repeat the promotion.
            if (RedundancyHelper.IsRedundancyServer)
            {
                RedundancyHelper.IsRedundancyServer = false;

                ActivateRedundancyRuntime();

                string sLocalIp = NetworkHelper.GetRedundancyLocalIp();

                // The ActiveMachine tag holds the local redundancy IP and the machine name joined
                // by a slash.
                oTag = TagManager.GetSystemTag("ActiveMachine");
                if (oTag != null)
                    oTag.Value.Value = string.Format("{0}/{1}", sLocalIp, Environment.MachineName);

                oTag = TagManager.GetSystemTag("MachineName");
                if (oTag != null)
                    oTag.Value.Value = string.Format("{0}", Environment.MachineName);

                oTag = TagManager.GetSystemTag("MachineIP");
                if (oTag != null)
                    oTag.Value.Value = string.Format("{0}", sLocalIp);

                oTag = TagManager.GetSystemTag("ActivatedTime");
                if (oTag != null)
                    oTag.Value.Value = DateTime.Now;

                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Running;
                RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);

                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, RuntimeSource.Runtime, "Runtime activated with success.");
            }

            // Unregistering makes this handler run once for each registration.
            GrpcService.Services.MasterListenerService.UnRegisterStartSecondaryAloneHandler(StartRedundancyAlone);

            // These lines set the status to Running and Active whether or not the promotion branch
            // ran.
            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Running;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);
        }

        /// <summary>
        /// Does nothing without a current project or when the project is not redundant. The timer
        /// is made once with a 5000 ms interval and calls VerifyRedundancyIsOnline on a thread-pool
        /// thread; later calls only start it again.
        /// </summary>
        private void EnableVerifyRedundancyTime()
        {
            if(ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if(ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                {
                    if (m_oVerifyRedundancyTimer == null)
                    {
                        m_oVerifyRedundancyTimer = new System.Timers.Timer(5000);
                        m_oVerifyRedundancyTimer.Elapsed += VerifyRedundancyIsOnline;
                        m_oVerifyRedundancyTimer.Enabled = true;
                    }

                    m_oVerifyRedundancyTimer.Start();
                }
            }
        }
        #endregion
    }
}
