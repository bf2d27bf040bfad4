/*
 * Writes the runtime's system tags: clock values, machine identity, redundancy settings and the
 * redundancy status of both servers. SetSystemTags is the entry point, and its flags pick what
 * gets written. A timer tick refreshes only the clock tags and the active-time counter. Other
 * calls also write project, machine and redundancy tags, then call UpdateRedundancyStatus, which
 * writes its three status tags through UpdateRedundancySystemTag. The static Client is shared by
 * all instances and pushes some tag values to the other redundant server.
 */
using ConfigSuite.ProjectSettings;
using Editors.Dialogs;
using EventsEngine;
using FunctionLibrary;
using HistoryEngine;
using Kernel;
using Kernel.AppClient;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Kernel.Tag;
using ReportEngine;
using RuleBasedSystemEngine;
using ScriptEngine;
using SimulationEngine;
using System;
using System.Linq;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using TagsGroupEditor;
using WebAppServerApi;
using WPFHelpers;
using WPFHelpers.Splash;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        /// <summary>
        /// Runs once per type before first use, so Client exists before any instance can
        /// synchronize tag values through it.
        /// </summary>
        static RunTimeManager()
        {
            Client = new MasterListenerClientHelper(MasterListenerClientHelper.GetOtherServerIP());
        }

        /// <summary>
        /// Sets the result to true before closing, so whatever opened spl sees it as accepted
        /// rather than cancelled.
        /// </summary>
        void CloseSplashScreen()
        {
            spl.DialogResult = true;
            spl.Close();
        }

        /// <summary>
        /// timerTagsTime marks a periodic clock refresh, projectSaved and appStartup mark lifecycle
        /// events, and msAppStartup only affects the RedundancyActivatedTime stamp.
        /// </summary>
        void SetSystemTags(bool timerTagsTime, bool projectSaved, bool appStartup, bool msAppStartup)
        {
            // Reading the clock once keeps every tag written in this call consistent, e.g. Minute
            // and Hour cannot straddle a minute change.
            DateTime now = DateTime.Now;
            ITag tg;

            #region CurrentTime

            if (!timerTagsTime)
            {
                tg = TagManager.GetSystemTag("ExecutingProject");
                if (tg != null)
                    tg.Value.Value = ProjectInfo.Info.ProjectName;

                // Identity and ActivatedTime tags are written only on calls that are neither a
                // save nor a startup, so those two events leave them untouched.
                if (!projectSaved && !appStartup)
                {
                    tg = TagManager.GetSystemTag("ActiveMachine");
                    if (tg != null)
                    {
                        tg.Value.Value = string.Format("{0}/{1}", NetworkHelper.GetRedundancyLocalIp(), Environment.MachineName);
                        // In a redundant setup the new value is also sent to the other server
                        // through Client, together with the current time.
                        if (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                            Client.SynchronizeTagValue(tg.Name.Value as string, 0, tg.Value.Value.ToString(), DateTime.Now);
                    }

                    tg = TagManager.GetSystemTag("MachineName");
                    if (tg != null)
                    {
                        tg.Value.Value = string.Format("{0}", Environment.MachineName);
                        if (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                            Client.SynchronizeTagValue(tg.Name.Value as string, 0, tg.Value.Value.ToString(), DateTime.Now);
                    }

                    tg = TagManager.GetSystemTag("MachineIP");
                    if (tg != null)
                    {
                        tg.Value.Value = string.Format("{0}", NetworkHelper.GetRedundancyLocalIp());
                        if (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                            Client.SynchronizeTagValue(tg.Name.Value as string, 0, tg.Value.Value.ToString(), DateTime.Now);
                    }

                    tg = TagManager.GetSystemTag("ActivatedTime");
                    if (tg != null)
                        tg.Value.Value = now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                }

                tg = TagManager.GetSystemTag("RuntimeActivatedTime");
                if (tg != null)
                    tg.Value.Value = now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);

                // A save marks redundancy as activated, writing true only when the tag is not
                // already true.
                if (projectSaved)
                {
                    tg = TagManager.GetSystemTag("RedundancyActivated");
                    if (!tg.Value.ValueBool)
                        tg.Value.Value = true;
                }

                if (projectSaved || appStartup)
                {
                    tg = TagManager.GetSystemTag("RedundancyActivatedTime");
                    if (tg != null)
                        tg.Value.Value = now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                }

                // On this startup path the activation time is refreshed only if
                // RedundancyActivated is already true.
                if (msAppStartup)
                {
                    tg = TagManager.GetSystemTag("RedundancyActivated");
                    if (tg.Value.ValueBool)
                    {
                        tg = TagManager.GetSystemTag("RedundancyActivatedTime");
                        if (tg != null)
                            tg.Value.Value = now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                    }
                }

                // Server addresses are copied only when redundancy is enabled; otherwise these
                // tags keep their previous values.
                if (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                {
                    tg = TagManager.GetSystemTag("RedundancyServer1IP");
                    if (tg != null)
                        tg.Value.Value = ProjectSettingsHandler.CurrentProjectSetting.Server1;

                    tg = TagManager.GetSystemTag("RedundancyServer2IP");
                    if (tg != null)
                        tg.Value.Value = ProjectSettingsHandler.CurrentProjectSetting.Server2;
                }

                // Runs on every non-timer call; when redundancy is off it writes zero to all three
                // status tags.
                UpdateRedundancyStatus();

                if (!string.IsNullOrEmpty(ProjectSettingsHandler.JalleTixVersion))
                {
                    tg = TagManager.GetSystemTag("QUAMELINSmartViewVersion");
                    if (tg != null)
                        tg.Value.Value = ProjectSettingsHandler.JalleTixVersion;
                }
            }

            tg = TagManager.GetSystemTag("Hour24");
            if (tg != null)
            {
                // Pads to two digits, so hour 7 becomes "07".
                tg.Value.Value = now.Hour.ToString().PadLeft(2, '0');
            }

            tg = TagManager.GetSystemTag("Hour");
            if (tg != null)
            {
                // Converts to a 12-hour clock: 0 gives "12", 12 stays "12", 13 gives "01" and 23
                // gives "11".
                tg.Value.Value = (now.Hour > 12 ? now.Hour - 12 : (now.Hour == 0 ? 12 : now.Hour)).ToString().PadLeft(2, '0');
            }

            tg = TagManager.GetSystemTag("Minute");
            if (tg != null)
                tg.Value.Value = now.ToString("mm");

            tg = TagManager.GetSystemTag("Second");
            if (tg != null)
                tg.Value.Value = now.ToString("ss");

            tg = TagManager.GetSystemTag("Time");
            if (tg != null)
                tg.Value.Value = now.ToString(ProjectSettingsHandler.TimeFormat);

            tg = TagManager.GetSystemTag("Day");
            if (tg != null)
                tg.Value.Value = now.ToString("dd");

            tg = TagManager.GetSystemTag("DateTime");
            if (tg != null)
                tg.Value.Value = now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);

            tg = TagManager.GetSystemTag("Month");
            if (tg != null)
                tg.Value.Value = now.ToString("MM");

            tg = TagManager.GetSystemTag("Year");
            if (tg != null)
                tg.Value.Value = now.ToString(ProjectSettingsHandler.YearFormat);

            tg = TagManager.GetSystemTag("Date");
            if (tg != null)
                tg.Value.Value = DateTime.Today.ToString(ProjectSettingsHandler.DateFormatWithSeparator);

            tg = TagManager.GetSystemTag("DayOfWeek");
            // Stores the DayOfWeek enum value itself, not a formatted string.
            if (tg != null)
                tg.Value.Value = now.DayOfWeek;

            tg = TagManager.GetSystemTag("RuntimeActiveTime");
            if (tg != null)
            {
                // The counter advances only on timer ticks, so its unit is one timer interval.
                if (timerTagsTime)
                    ActiveRuntimeTime++;

                // Startup forces the tag to 0 even though ActiveRuntimeTime itself is left
                // unchanged.
                if (appStartup)
                    tg.Value.Value = 0;
                else
                    tg.Value.Value = ActiveRuntimeTime;
            }
            #endregion
        }

        /// <summary>
        /// Maps this machine's own status and the other server's status onto fixed Server1 and
        /// Server2 tags, according to which configured address is local.
        /// </summary>
        private void UpdateRedundancyStatus()
        {
            int ActServ = 0, OtherServ = 0, CurrentAct = 0;

            if (ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
            {
                // localIps is checked against Server1 first, so if both addresses were local this
                // machine is treated as Server1.
                if (localIps.Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1))
                {
                    ActServ = (int)Kernel.Helpers.RedundancyHelper.ServerStatus;
                    OtherServ = (int)Kernel.Helpers.RedundancyHelper.OtherServerStatus;
                    CurrentAct = 1;
                }
                else if (localIps.Contains(ProjectSettingsHandler.CurrentProjectSetting.Server2))
                {
                    // The values are swapped here, so RedundancyServer1Status always shows
                    // Server1's state. If this machine is Server2, that is the other server's
                    // status.
                    OtherServ = (int)Kernel.Helpers.RedundancyHelper.ServerStatus;
                    ActServ = (int)Kernel.Helpers.RedundancyHelper.OtherServerStatus;
                    CurrentAct = 2;
                }
            }

            // When neither configured address is local, or redundancy is off, all three tags
            // receive 0.
            UpdateRedundancySystemTag("RedundancyServer1Status", ActServ);
            UpdateRedundancySystemTag("RedundancyServer2Status", OtherServ);
            UpdateRedundancySystemTag("RedundancyCurrentActive", CurrentAct);
        }

        /// <summary>
        /// tagName is cast to string, so callers must pass a string. A tag that is not found is
        /// skipped silently by the type pattern.
        /// </summary>
        private static void UpdateRedundancySystemTag(object tagName, int value)
        {
            if(Kernel.Tag.TagManager.GetSystemTag((string)tagName) is ITag tg)
                tg.Value.Value = value;
        }


        /// <summary>
        /// Show rather than ShowDialog, so the dialog opens modeless and this call returns at once.
        /// </summary>
        public void OpenConnectedViewersDlg()
        {
            new ConnectedViewersDlg().Show();
        }
    }
}
