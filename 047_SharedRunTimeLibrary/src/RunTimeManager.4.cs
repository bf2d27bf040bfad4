/*
 * Manages the runtime's redundancy lifecycle on top of the tag manager and engines. After a
 * project save, tags are re-initialized and non-communication engines are run as server. A
 * secondary can be put on standby, or switched to running alone as the active server. Event items
 * are forwarded to the other server while this one runs alone. A 5000 ms timer, created once and
 * reused, drives VerifyRedundancyIsOnline for redundant projects.
 */
using System;
using System.Timers;

using Kernel.Engine;
using Kernel.Alarm;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using Kernel.Security;
using Kernel;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Editors.Controls;

using GrpcService.Services;

using TagsGroupEditor.Util;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        public void ProjectSaved()
        {
            // This does nothing unless the current project setting exists and is redundant, so
            // non-redundant projects get no verification timer.
            EnableVerifyRedundancyTime();

            //Initialize Tags
            PermissionHandler.IsInitializingTagManager = true;
            // PermissionHandler sees IsInitializingTagManager set only while Init runs, and it is
            // cleared right after.
            TagManager.Init(false, true);
            PermissionHandler.IsInitializingTagManager = false;

            TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers);
            TagPicker.CanCreateNewTag += TagPicker_CanCreateNewTag;

            MasterListenerService.RegisterOnActivateRedundancy(LoadRedundancyHistory);

            MasterListenerService.UnregisterOnActivateRedundancy(UnloadRedundancyHistory);

            foreach (IEngine engine in _engines)
            {
                // Communication engines are left out here; only the remaining engines are started
                // in SERVER mode.
                if (IsCommunicationEngine(engine)) continue; 

                engine.Run(EngType.SERVER);
            }

            WebAppServerApi.WebApiServer.FinalizeWebApiServer();

            SetSystemTags(false, true, false, false);
        }


        public void OnStandBy()
        {
            // The license is checked only until a call gets past this guard. A failed check
            // returns before any status changes and leaves the flag false, so the next call checks
            // again.
            if (!_alreadyCheckedRedundancyLicense && !CheckRedundancyLicense())
            {
                return;
            }

            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Secondary;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.StandBy);

            foreach (IEngine engine in _engines)
            {
                if (IsCommunicationEngine(engine)) continue;
                engine.Run(EngType.SERVER);
            }

            TagsGroupUtil.PopulateTagsGroupDic();

            // This is called only after the engines have been told to run and the tags-group
            // dictionary has been populated.
            CheckAllEnginesStartedAsync();

            _alreadyCheckedRedundancyLicense = true;
        }

        private void OnSetEvent(EventItem eventItem)
        {
            // Events are forwarded only when the project is redundant and this server is Alone;
            // otherwise they stay local.
            if (!ProjectSettingsHandler.IsAppRedundant)
            {
                return;
            }

            if (RedundancyHelper.ServerStatus != RedundancyHelper.StatusOfServer.Alone)
            {
                return;
            }

            // A new client is opened for each event and closed right after sending.
            AlarmServiceClients client = new AlarmServiceClients(GetOtherServerIP());
            client.setEvent(eventItem);
            client.Close();
        }

        public void StartRedundancyAlone()
        {
            ITag? tag;

            RuntimeLogger.Log(LogLevel.MessageSeverity.WARNING, RuntimeSource.DRIVER_ENGINE, StringTable.Redundancy_ServerOffline);

            tag = TagManager.GetSystemTag("RedundancyActivated");
            if (tag != null)
            {
                tag.Value.Value = false;
            }

            tag = TagManager.GetSystemTag("RedundancyActivatedTime");
            if (tag != null)
            {
                // new DateTime() is DateTime.MinValue, which clears the activation time.
                tag.Value.Value = new DateTime();
            }

            if (RedundancyHelper.IsRedundancyServer)
            {
                RedundancyHelper.IsRedundancyServer = false;

                ActivateRedundancyRuntime();

                string localIp = NetworkHelper.GetRedundancyLocalIp();

                tag = TagManager.GetSystemTag("ActiveMachine");
                if (tag != null)
                {
                    tag.Value.Value = string.Format("{0}/{1}", localIp, Environment.MachineName);
                }

                tag = TagManager.GetSystemTag("MachineName");
                if (tag != null)
                {
                    tag.Value.Value = string.Format("{0}", Environment.MachineName);
                }

                tag = TagManager.GetSystemTag("MachineIP");
                if (tag != null)
                {
                    tag.Value.Value = string.Format("{0}", localIp);
                }

                tag = TagManager.GetSystemTag("ActivatedTime");
                if (tag != null)
                {
                    tag.Value.Value = DateTime.Now;
                }

                RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Alone;
                RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);

                RuntimeLogger.Log(LogLevel.MessageSeverity.INFO, RuntimeSource.DRIVER_ENGINE, "Runtime activated with success.");
            }

            // The handler is unregistered so a later start-alone signal does not rerun this
            // method.
            MasterListenerService.UnRegisterStartSecondaryAloneHandler(StartRedundancyAlone);

            // Both paths end with the status Alone and redundancy Active, whether or not the
            // branch above ran.
            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Alone;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);

            return;
        }

        private void EnableVerifyRedundancyTime()
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null) return;
            if (!ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant) return;

            // The timer and its Elapsed handler are created only once, so repeated calls do not
            // add the handler twice.
            if (m_oVerifyRedundancyTimer == null)
            {
                m_oVerifyRedundancyTimer = new System.Timers.Timer(5000);
                m_oVerifyRedundancyTimer.Elapsed += VerifyRedundancyIsOnline;
            }

            m_oVerifyRedundancyTimer.Enabled = true;
            m_oVerifyRedundancyTimer.Start();
        }
    }
}
