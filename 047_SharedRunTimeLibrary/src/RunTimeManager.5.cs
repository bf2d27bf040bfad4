/*
 * Switches this runtime between the two roles of a redundant pair and answers the other server's
 * requests for history, alarm and event records over a date range. ActivateRedundancyRuntime and
 * DeactivateRedundancyRuntime mirror each other: each unregisters itself from
 * MasterListenerService and registers the other, so the next notification triggers the opposite
 * transition. On activation the discrepancy query handlers are unsubscribed and settings and
 * dynamic tag changes are forwarded to the redundant server. Deactivation reverses both. The three
 * GetDiscrepant methods copy engine records into transfer item types, grouped by tag or document
 * name.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using AlarmsEngine;
using Kernel.ProjectInfo;
using ConfigSuite.ProjectSettings;
using HistoryEngine;
using Kernel;
using Kernel.Alarm;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.History;
using Kernel.Tag;
using System;
using GrpcService.Services;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        /// <summary>
        /// Swapping its own handler for the deactivation handler means a repeated activate
        /// notification is not handled again until a deactivation has re-registered it.
        /// </summary>
        private void ActivateRedundancyRuntime()
        {
            MasterListenerService.UnregisterOnActivateRuntime(this.ActivateRedundancyRuntime);
            MasterListenerService.RegisterOnDeactivateRuntime(this.DeactivateRedundancyRuntime);

            MasterListenerService.UnregisterOnGetDiscrepantHistory(this.GetDiscrepantHistory);
            MasterListenerService.UnregisterOnGetDiscrepantAlarm(this.GetDiscrepantAlarm);
            MasterListenerService.UnregisterOnGetDiscrepantEvent(this.GetDiscrepantEvent);

            ProjectSettingsHandler.RegisterSendToRedundant(this.ProjectSetting_SendToRedundant);
            TagManager.RegisterAddDynamicTagToRedundantEvent(this.AddDynamicTagRedundant);
            TagManager.RegisterClearDynamicTagToRedundantEvent(this.ClearDynamicTagRedundant);
            TagManager.RegisterRemoveDynamicTagToRedundantEvent(this.RemoveDynamicTagRedundant);

            // The master IP and projectInfo are set before FailoverApplicationStartup is called at
            // the end of this method.
            RedundancyHelper.MasterInfo.MasterIP = this.GetLocalIP();
            projectInfo = RedundancyHelper.MasterInfo.ProjInfo;

            // Server status becomes StandBy while the redundancy status is set to Active and
            // logged.
            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.StandBy;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Active);

            //Start the runtime which will failover the runtime on the machine.
            this.FailoverApplicationStartup();
        }


        /// <summary>
        /// Only engines that IsCommunicationEngine accepts are stopped here, and the others keep
        /// running.
        /// </summary>
        private void DeactivateRedundancyRuntime()
        {
            //Stop the runtime that we previously started.
            foreach (var engine in _engines)
            {
                if (IsCommunicationEngine(engine))
                {
                    engine.Stop();
                }
            }

            MasterListenerService.RegisterOnActivateRuntime(this.ActivateRedundancyRuntime);
            MasterListenerService.UnregisterOnDeactivateRuntime(this.DeactivateRedundancyRuntime);

            MasterListenerService.RegisterOnGetDiscrepantHistory(this.GetDiscrepantHistory);
            MasterListenerService.RegisterOnGetDiscrepantAlarm(this.GetDiscrepantAlarm);
            MasterListenerService.RegisterOnGetDiscrepantEvent(this.GetDiscrepantEvent);

            ProjectSettingsHandler.UnregisterSendToRedundant(this.ProjectSetting_SendToRedundant);
            TagManager.UnregisterAddDynamicTagToRedundantEvent(this.AddDynamicTagRedundant);
            TagManager.UnregisterClearDynamicTagToRedundantEvent(this.ClearDynamicTagRedundant);
            TagManager.UnregisterRemoveDynamicTagToRedundantEvent(this.RemoveDynamicTagRedundant);

            // The master IP now points back to the other server, and this machine marks itself as
            // the redundancy server, with status Disabled and redundancy status Error.
            RedundancyHelper.MasterInfo.MasterIP = this.GetOtherServerIP();
            RedundancyHelper.IsRedundancyServer = true;
            RedundancyHelper.ServerStatus = RedundancyHelper.StatusOfServer.Disabled;
            RedundancyHelper.SetRedundancyServerStatusAndLog(RedundancyHelper.StatusOfRedundancy.Error);

            //Set tag value RedundancyActivated to true
            var redundancyActivateTag = TagManager.GetSystemTag("RedundancyActivated");
            // A missing system tag is skipped rather than treated as an error.
            if (null != redundancyActivateTag)
            {
                redundancyActivateTag.Value.Value = true;
            }

            var redundancyActivatedTime = TagManager.GetSystemTag("RedundancyActivatedTime");
            // When this tag is missing the method returns here, so
            // _alreadyCheckedRedundancyLicense keeps its current value.
            if (null == redundancyActivatedTime)
            {
                return;
            }
            redundancyActivatedTime.Value.Value = DateTime.Now;

            _alreadyCheckedRedundancyLicense = false;
        }

        /// <summary>
        /// Converts the history engine's per-tag results into HistoryItem lists, copying value and
        /// quality and using the formatted time as the timestamp. Tags the engine returns nothing
        /// for get no entry.
        /// </summary>
        public Dictionary<string, List<HistoryItem>> GetDiscrepantHistory(List<string> tagNames, DateTime startDate, DateTime endDate)
        {
            var tagHistory = new Dictionary<string, List<HistoryItem>>();
            var tags = _historyEngine.getHistoryData(tagNames, startDate, endDate);

            foreach (var tag in tags)
            {
                var newItems = new List<HistoryItem>();
                foreach (var item in tag.Value)
                {
                    var historyItem = new HistoryItem();
                    historyItem.Value = item.Value;
                    historyItem.Quality = item.Quality;
                    historyItem.Timestamp = item.TimeFormatted;
                    newItems.Add(historyItem);
                }

                tagHistory.Add(tag.Key, newItems);
            }

            return tagHistory;
        }

        /// <summary>
        /// For each document, builds a filter from upper-cased tag names to checked alarm fields
        /// and reads that document's alarms in the date range from file. Each alarm is then wrapped
        /// in an AlarmEngItem.
        /// </summary>
        public Dictionary<string, List<AlarmEngItem>> GetDiscrepantAlarm(List<string> docNames, DateTime startDate, DateTime endDate)
        {
            var result = new Dictionary<string, List<AlarmEngItem>>();

            foreach (var docName in docNames)
            {
                var aDoc = AlarmsEditor.Util.AlarmsUtil.GetAlarmDocument(docName);
                var filter = new Dictionary<string, List<AlarmFields>>();
                // If the document cannot be found, the empty filter is still passed to
                // getAlarmDataFromFile below.
                if (null != aDoc)
                {
                    // All tags in one document share this same list, so every alarm's checked
                    // fields are appended to one list. A tag repeated within a document keeps
                    // a single entry.
                    var fields = new List<AlarmFields>();

                    foreach (var alarm in aDoc.Alarms)
                    {
                        if (alarm.Tag != null)
                        {
                            // Upper-casing the key merges tags that differ only in case. For
                            // example, "Tank1" and "TANK1" both map to the key "TANK1".
                            filter[alarm.Tag.ToUpper()] = fields;
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.ConditionText)) fields.Add(AlarmFields.ConditionText);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.Message)) fields.Add(AlarmFields.Message);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.Priority)) fields.Add(AlarmFields.Priority);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.Value)) fields.Add(AlarmFields.Value);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.Limit)) fields.Add(AlarmFields.Limit);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.Operator)) fields.Add(AlarmFields.Operator);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.ResetType)) fields.Add(AlarmFields.ResetType);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.SubAreas)) fields.Add(AlarmFields.SubAreas);
                            if (AlarmUtils.IsChecked(alarm.Fields, AlarmFields.EDMValue)) fields.Add(AlarmFields.EDMValue);
                        }
                    }
                }


                var alarms = new List<AlarmHistItem>();
                _alarmEngine.getAlarmDataFromFile(docName, filter, startDate, endDate, alarms, null);
                var newAlarms = new List<AlarmEngItem>();
                foreach (var alarm in alarms)
                {
                    var alarmEngItem = new AlarmEngItem(alarm);
                    newAlarms.Add(alarmEngItem);
                }
                // A document name repeated in docNames has its alarms appended to the existing
                // list. For example, ["A","A"] yields one key "A" holding A's alarms twice.
                if (!result.ContainsKey(docName))
                {
                    result.Add(docName, newAlarms);
                }
                else
                {
                    result[docName].AddRange(newAlarms);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns every event the alarm engine reports for the range, each wrapped in an
        /// EventEngItem. No document or tag filter is applied.
        /// </summary>
        public List<EventEngItem> GetDiscrepantEvent(DateTime startDate, DateTime endDate)
        {
            var result = new List<EventEngItem>();
            var events = _alarmEngine.GetEvents(startDate, endDate, null);
            foreach (var evnt in events)
            {
                var eventEngItem = new EventEngItem(evnt);
                result.Add(eventEngItem);
            }
            return result;
        }

    }
}
