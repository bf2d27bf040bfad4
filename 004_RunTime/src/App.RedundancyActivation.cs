/*
 * Switches this runtime between the master and standby roles of a redundant pair, and answers the
 * data-comparison queries that the standby serves. ActivateRedundancyRuntime makes this server the
 * master. It removes the discrepancy handlers, starts the failover application, and registers
 * forwarding of tags and settings plus the deactivate hook. If the peer is reachable, it then
 * pushes files to it. DeactivateRedundancyRuntime undoes those registrations, so activation and
 * deactivation each re-arm the other. The three GetDiscrepant methods read the history and alarm
 * engines for a time window and convert the records into transport item types, keyed by tag or by
 * file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ConfigSuite.ProjectSettings;


using Kernel.Helpers;
using Kernel.ProjectInfo;
using Kernel.Tag;
using Kernel.Alarm;
using Kernel.Engine;
using GrpcService.Services;
using WPFHelpers;
using Kernel.History;
using AlarmsEditor;
using AlarmsEditor.Util;

namespace RunTime
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void ActivateRedundancyRuntime()
        {
            // This server becomes the master, so the master address is its own; deactivation
            // points it back at the other server.
            RedundancyHelper.MasterInfo.MasterIP = getLocalIP();
            // projectInfo is refreshed from the master info before startup and is what the file
            // synchronization at the end of this method uses.
            projectInfo = RedundancyHelper.MasterInfo.ProjInfo;

            // The discrepancy handlers are registered only while in standby by
            // DeactivateRedundancyRuntime, so removing them here stops the new master from
            // answering those queries.
            MasterListenerService.UnregisterOnGetDiscrepantEvent(GetDiscrepantEvent);
            MasterListenerService.UnregisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
            MasterListenerService.UnregisterOnGetDiscrepantHistory(GetDiscrepantHistory);

            // The redundancy status is set to Running before startup, while the server status
            // reaches Running only after startup and the handler registrations below.
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Running);

            FailoverApplicationStartup();

            // While master, changes to dynamic tags and project settings are handed to these
            // handlers for the peer; DeactivateRedundancyRuntime removes all four again.
            TagManager.RegisterAddDynamicTagToRedundantEvent(AddDynamicTagRedundant);
            TagManager.RegisterClearDynamicTagToRedundantEvent(ClearDynamicTagRedundant);
            TagManager.RegisterRemoveDynamicTagToRedundantEvent(RemoveDynamicTagRedundant);

            ProjectSettingsHandler.RegisterSendToRedundant(ProjectSetting_SendToRedundant);

            //REDUNDANCY : REGISTER DEACTIVATE
            MasterListenerService.RegisterOnDeactivateRuntime(DeactivateRedundancyRuntime);

            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Running;

            // Activation unregisters itself and deactivation registers it back, so each role
            // change re-arms only the opposite transition.
            MasterListenerService.UnregisterOnActivateRuntime(ActivateRedundancyRuntime);

            // The new master sends its files to a peer that answers, as 047's tick does once the master is set:
            // the peer's newest records (GetProprietaryFilesInfo) keep what it holds from being sent again.
            if (RedundancyHelper.OtherServerStatus != RedundancyHelper.StatusOfServer.NotAvailable)
            {
                // The peer's file info gives each sync the records the peer already has; every
                // sync call here passes true as its last argument.
                var proprietaryInfo = Client.GetProprietaryFilesInfo();
                // History, alarm and event files sync only when the project contains them, while
                // recipe files are synchronized whenever the peer is available.
                if (ContainsHistoryFiles(projectInfo))
                    SyncronizeHistoryFiles(projectInfo, proprietaryInfo.Histories, true);
                if (ContainsAlarmsHistoryFiles())
                    SyncronizeAlarmHistoryFiles(projectInfo, proprietaryInfo.Alarms, true);
                if (ContainsEventsHistoryFiles())
                    SyncronizeEventsHistoryFiles(projectInfo, proprietaryInfo.Events, true);
                SyncronizeRecipeFiles(projectInfo, RecipeEditor.Utils.RecipeUtil.GetRecipesFilesToSync(), true);
            }
        }

        #region DeactivateRuntime

        /// <summary>
        /// Reverses ActivateRedundancyRuntime: communication engines stop, the standby-side
        /// handlers come back, and the server reports StandBy and Idle.
        /// </summary>
        private void DeactivateRedundancyRuntime()
        {
            // Only communication engines are stopped; any other engine in _engines keeps running
            // in standby.
            foreach (var engine in _engines)
            {
                //ENGINE : STOP COMMUNICATION ENGINE
                if (IsCommunicationEngine(engine))
                    engine.Stop();
            }

            // These registrations mirror activation in reverse, putting back the activate hook and
            // the standby-side discrepancy handlers.
            MasterListenerService.RegisterOnActivateRuntime(ActivateRedundancyRuntime);
            MasterListenerService.UnregisterOnDeactivateRuntime(DeactivateRedundancyRuntime);

            MasterListenerService.RegisterOnGetDiscrepantHistory(GetDiscrepantHistory);
            MasterListenerService.RegisterOnGetDiscrepantAlarm(GetDiscrepantAlarm);
            MasterListenerService.RegisterOnGetDiscrepantEvent(GetDiscrepantEvent);

            // Forwarding to the peer stops, since this server is no longer master.
            ProjectSettingsHandler.UnregisterSendToRedundant(ProjectSetting_SendToRedundant);
            TagManager.UnregisterAddDynamicTagToRedundantEvent(AddDynamicTagRedundant);
            TagManager.UnregisterClearDynamicTagToRedundantEvent(ClearDynamicTagRedundant);
            TagManager.UnregisterRemoveDynamicTagToRedundantEvent(RemoveDynamicTagRedundant);

            // The master is now the other server, so the master address takes its IP.
            RedundancyHelper.MasterInfo.MasterIP = GetOtherServerIP();

            RedundancyHelper.IsRedundancyServer = true;

            // ServerStatus becomes StandBy and redundancy status Idle, the counterparts of the two
            // Running values set on activation.
            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.StandBy;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Idle);

            //PROJECT SETTINGS : UPDATE REDUNDANT ACTIVATED TIME VARIABLE IF CONFIGURED
            ITag t;
            // Both system tags are optional; each is written only when the project defines it, and
            // the time is local time from DateTime.Now.
            t = TagManager.GetSystemTag("RedundancyActivated");
            if (t != null)
                t.Value.Value = true;
            t = TagManager.GetSystemTag("RedundancyActivatedTime");
            if (t != null)
                t.Value.Value = DateTime.Now;
        }
        #endregion

        /// <summary>
        /// Queries the history engine for the tags and window, and repackages every record as a
        /// HistoryItem holding value, quality and formatted timestamp under the engine's own tag
        /// keys. An empty engine result gives an empty dictionary.
        /// </summary>
        public Dictionary<string, List<HistoryItem>> GetDiscrepantHistory(List<string> tagNames, DateTime startDate, DateTime endDate)
        {
            Dictionary<string, List<HistoryItem>> toReturn = new Dictionary<string, List<HistoryItem>>();



            Dictionary<string, IEnumerable<HistoryEngItem>> d = _historyEngine.getHistoryData(tagNames, startDate, endDate);

            foreach (var entry in d)
            {
                List<HistoryItem> hi = new List<HistoryItem>();

                foreach (var item in entry.Value)
                {
                    HistoryItem h1 = new HistoryItem();
                    h1.Value = item.Value;
                    h1.Quality = item.Quality;
                    h1.Timestamp = item.TimeFormatted;

                    hi.Add(h1);
                }

                // Keys come from a dictionary, so Add cannot meet a duplicate here.
                toReturn.Add(entry.Key, hi);
            }

            return toReturn;
        }

        /// <summary>
        /// For each alarm document name, collects per tag the alarm conditions enabled in that
        /// document, then asks the alarm engine for that file's records within the window, filtered
        /// by those conditions. For example, items on "tank1" with Hi and on "Tank1" with LoLo
        /// produce one key "TANK1" with the list Hi, LoLo.
        /// </summary>
        public Dictionary<string, List<AlarmEngItem>> GetDiscrepantAlarm(List<string> docNames, DateTime startDate, DateTime endDate)
        {
            Dictionary<string, List<AlarmEngItem>> toReturn = new Dictionary<string, List<AlarmEngItem>>();

            foreach (string fileName in docNames)
            {
                ADocument doc = AlarmsUtil.GetAlarmDocument(fileName);
                Dictionary<string, List<AlarmFields>> fieldsCheck = new Dictionary<string, List<AlarmFields>>();

                // When the document cannot be loaded, fieldsCheck stays empty, but the engine is
                // still queried with it.
                if (doc != null)
                {
                    foreach (AlarmItem item in doc.Alarms)
                    {
                        // Alarm items without a tag are skipped. Tags are upper-cased, and items
                        // on the same tag share one filter list.
                        if (item.Tag != null)
                        {
                            List<AlarmFields> generalCheck;
                            if (!fieldsCheck.TryGetValue(item.Tag.ToUpper(), out generalCheck))
                                fieldsCheck.Add(item.Tag.ToUpper(), generalCheck = new List<AlarmFields>());
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.HiHi)) { generalCheck.Add(AlarmFields.HiHi); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.Hi)) { generalCheck.Add(AlarmFields.Hi); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.Lo)) { generalCheck.Add(AlarmFields.Lo); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.LoLo)) { generalCheck.Add(AlarmFields.LoLo); }

                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.True)) { generalCheck.Add(AlarmFields.True); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.False)) { generalCheck.Add(AlarmFields.False); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.Deviation)) { generalCheck.Add(AlarmFields.Deviation); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.RateOfChange)) { generalCheck.Add(AlarmFields.RateOfChange); }
                            if (AlarmUtils.IsChecked(item.Fields, AlarmFields.ChangeOfState)) { generalCheck.Add(AlarmFields.ChangeOfState); }
                        }
                    }
                }

                List<AlarmHistItem> dummy = new List<AlarmHistItem>();
                // The engine fills dummy as an output list; the converted records become this
                // file's entry.
                _alarmEngine.getAlarmDataFromFile(fileName, fieldsCheck, startDate, endDate, dummy, null);

                List<AlarmEngItem> newList = new List<AlarmEngItem>();
                foreach (var dItem in dummy)
                {
                    var aie = new AlarmEngItem(dItem);
                    newList.Add(aie);
                }

                // A name listed twice in docNames appends its records to the existing entry
                // instead of throwing, so that file's records appear twice.
                if (!toReturn.ContainsKey(fileName))
                {
                    toReturn.Add(fileName, newList);
                }
                else
                {
                    toReturn[fileName].AddRange(newList);
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Returns every event the alarm engine reports between startDate and endDate, each wrapped
        /// in an EventEngItem.
        /// </summary>
        public List<EventEngItem> GetDiscrepantEvent(DateTime startDate, DateTime endDate)
        {
            List<EventEngItem> toReturn = new List<EventEngItem>();

            // The engine's result is copied into a list first, and each element is then converted
            // in order.
            List<EventItem> list = new List<EventItem>(_alarmEngine.GetEvents(startDate, endDate, null));

            foreach (var item in list)
            {
                var eei = new EventEngItem(item);
                toReturn.Add(eei);
            }

            return toReturn;
        }
    }
}
