/*
 * Handles runtime stop requests and refreshes the built-in system tags of the WPF App.
 * StopEngineHandler stops one running engine by its type name, and StopAppHandler shows a warning
 * on the UI thread and then ends the process. SetSystemTags writes clock, project, machine and
 * redundancy values into the tags it finds through TagManager. Some of those values are also
 * pushed through Client.SynchronizeTagValue. Its flags pick which activation stamps and counters
 * change on each call. GetOtherServerIP and the ActiveMachine tag both decide which of the two
 * configured servers is local by looking for Server1 among the local IP addresses.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.AppClient;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.ProjectInfo;
using Kernel.Tag;

namespace RunTime
{
    public partial class App : Application
    {
        private void StopEngineHandler(string engine)
        {
            // Names must match exactly (ordinal, case-sensitive): the engine's type name, as StartEngineHandler
            // matches it. Only the first engine with a matching name is stopped.
            var handler = _engines.FirstOrDefault(x => x.GetType().Name.Equals(engine));
            // An unknown name is not an error: it is logged as a warning and nothing else happens.
            if (handler == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Warn, RuntimeSource.Runtime, String.Format(StringTable.RuntimeApp_StopUnknownEngine, engine));
                return;
            }

            handler.Stop();
        }

        private void StopAppHandler(string message)
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so it can be called
            // from any thread, and the calling thread waits until the box is closed.
            Dispatcher.Invoke(new ThreadStart(() =>
            {
                MessageBox.Show(System.Windows.Application.Current.MainWindow,
                      message, StringTable.Runtime_Title, MessageBoxButton.OK, MessageBoxImage.Warning);
                // Shutdown runs only after the user dismisses the modal box, and it sets the
                // process exit code to -1.
                System.Windows.Application.Current.Shutdown(-1);
            }));
        }


        public static string GetOtherServerIP()
        {
            try
            {
                // The peer is the configured server that is not local: if Server1 is among the
                // local addresses, Server2 is returned, and otherwise Server1 is. For example, a
                // host holding Server1 gets Server2, and a host holding neither also gets Server1.
                if(ProjectSettingsHandler.CurrentProjectSetting != null)
                    return Kernel.Helpers.NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1) ? ProjectSettingsHandler.CurrentProjectSetting.Server2 : ProjectSettingsHandler.CurrentProjectSetting.Server1;
                return "";
            }
            catch
            {
                // Any failure, for example while reading network addresses, gives the same empty
                // string as having no project setting, so callers cannot tell the two cases apart.
                return "";
            }
        }

        private void SetSystemTags(bool timerTagsTime, bool projectSaved, bool appStartup, bool msAppStartup)
        {
            ITag tag;
            // One timestamp is taken and reused for every tag, so all the fields written in a
            // single call agree with each other. The Date tag is the exception, because it reads
            // DateTime.Today separately.
            var dt = DateTime.Now;

            tag = TagManager.GetSystemTag("DateTime");
            // Every tag is looked up by name and skipped when it is absent, so a project can leave
            // out any system tag.
            if (tag != null)
                tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);

            tag = TagManager.GetSystemTag("Date");
            if (tag != null)
                tag.Value.Value = DateTime.Today.ToString(ProjectSettingsHandler.DateFormatWithSeparator);

            tag = TagManager.GetSystemTag("Year");
            if (tag != null) 
                tag.Value.Value = dt.ToString(ProjectSettingsHandler.YearFormat);

            tag = TagManager.GetSystemTag("Month");
            if (tag != null)
                tag.Value.Value = dt.ToString("MM");

            tag = TagManager.GetSystemTag("Day");
            if (tag != null)
                tag.Value.Value = dt.ToString("dd");

            tag = TagManager.GetSystemTag("Hour");
            if (tag != null)
            {
                // If 0 convert to 12:00 AM
                // If <= 12 then show "Time" otherwise convert to "time - 12"
                tag.Value.Value = (dt.Hour <= 12 ? (dt.Hour == 0 ? 12 : dt.Hour) : dt.Hour - 12).ToString().PadLeft(2, '0');
            }
            
            tag = TagManager.GetSystemTag("Hour24");
            if (tag != null)
                tag.Value.Value = dt.Hour.ToString().PadLeft(2, '0');

            tag = TagManager.GetSystemTag("Minute");
            if (tag != null)
                tag.Value.Value = dt.ToString("mm");

            tag = TagManager.GetSystemTag("Second");
            if (tag != null)
                tag.Value.Value = dt.ToString("ss");

            tag = TagManager.GetSystemTag("Time");
            if (tag != null)
                tag.Value.Value = dt.ToString(ProjectSettingsHandler.TimeFormat);

            tag = TagManager.GetSystemTag("DayOfWeek");
            if (tag != null)
                tag.Value.Value = dt.DayOfWeek;
            
            tag = TagManager.GetSystemTag("RuntimeActiveTime");
            if (tag != null)
                tag.Value.Value = (timerTagsTime ? ++ActiveRuntimeTime : 0);
            
            tag = TagManager.GetSystemTag("QUAMELINSmartViewVersion");
            if (tag != null)
            {
                // An empty version setting leaves the tag at whatever value it held before.
                if (!string.IsNullOrEmpty(ProjectSettingsHandler.JalleTixVersion))
                   tag.Value.Value = ProjectSettingsHandler.JalleTixVersion; 
            }
            
            tag = TagManager.GetSystemTag("ExecutingProject");
            if(tag != null)
                tag.Value.Value = ProjectInfo.Info.ProjectName;

            ConfigSuite.Internationalization.InternationalizationHelper.getCulture();

            tag = TagManager.GetSystemTag("MachineName");
            if (tag != null)
                tag.Value.Value = string.Format("{0}", Environment.MachineName);

            tag = TagManager.GetSystemTag("MachineIP");
            if (tag != null)
            {
                // The value combines the redundancy-local IP and the machine name, separated by
                // "/". It is written locally and also synchronized with the current time.
                tag.Value.Value = string.Format("{0}/{1}", NetworkHelper.GetRedundancyLocalIp(), Environment.MachineName);
                Client.SynchronizeTagValue((string)tag.Name.Value, 0, tag.Value.Value.ToString(), DateTime.Now);
            }

            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                {
                    tag = TagManager.GetSystemTag("ActiveMachine");
                    if (tag != null)
                    {
                        // This picks the opposite of GetOtherServerIP, namely the server that is
                        // this machine. Server1 is chosen if it is a local address, and Server2
                        // otherwise.
                        tag.Value.Value = string.Format("{0}/{1}", NetworkHelper.GetLocalIpAddresses().Contains(ProjectSettingsHandler.CurrentProjectSetting.Server1) ? ProjectSettingsHandler.CurrentProjectSetting.Server1 : ProjectSettingsHandler.CurrentProjectSetting.Server2, System.Environment.MachineName);
                        Client.SynchronizeTagValue((string)tag.Name.Value, 0, tag.Value.Value.ToString(), DateTime.Now);
                    }

                    tag = TagManager.GetSystemTag("RedundancyActivated");
                    if (tag != null)
                    {
                        // The tag variable is reused here. RedundancyActivatedTime is stamped on
                        // every call while the RedundancyActivated flag is true.
                        if (tag.Value.ValueBool)
                        {
                            tag = TagManager.GetSystemTag("RedundancyActivatedTime");
                            if (tag != null)
                                tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                        }
                    }
                }
                else
                {
                    tag = TagManager.GetSystemTag("ActivatedTime");
                    if (tag != null)
                    {
                        // Without redundancy, ActivatedTime is refreshed and synchronized on every
                        // call.
                        tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator); 
                        Client.SynchronizeTagValue((string)tag.Name.Value, 0, tag.Value.Value.ToString(), DateTime.Now);
                    }
                }
            }
            else
            {
                // With no project setting, the stamp is written locally only and is never
                // synchronized.
                tag = TagManager.GetSystemTag("ActivatedTime");
                if (tag != null)
                    tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
            }

            // This flag is only ever set to true in this method and is never cleared here.
            if (projectSaved || appStartup)
            {
                tag = TagManager.GetSystemTag("RunTimeActivated");
                if(tag != null)
                    tag.Value.Value = true;
            }

            if (projectSaved)
            {
                tag = TagManager.GetSystemTag("RuntimeActivatedTime");
                if (tag != null)
                    tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
            } 

            // This writes the counter value reached at the increment above again, so there is no
            // second increment.
            if(timerTagsTime)
            {
                tag = TagManager.GetSystemTag("RuntimeActiveTime");
                if (tag != null)
                    tag.Value.Value = ActiveRuntimeTime;
            }
            else if (appStartup)
            {
                tag = TagManager.GetSystemTag("RuntimeActiveTime");
                if (tag != null)
                    tag.Value.Value = 0;
            }

            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.CurrentProjectSetting.IsAppRedundant)
                {
                    // Under redundancy, this tag is freshly stamped on a save or at startup. It is
                    // then synchronized either way, carrying whatever value it holds at that
                    // point, which may be the stamp written while RedundancyActivated was true.
                    tag = TagManager.GetSystemTag("RedundancyActivatedTime");
                    if (tag != null)
                    {
                        if (projectSaved)
                        {
                            tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                        }
                        else if (appStartup)
                        { 
                            tag.Value.Value = dt.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator);
                        }

                        Client.SynchronizeTagValue((string)tag.Name.Value, 0, tag.Value.Value.ToString(), DateTime.Now);
                    }
                }
                else
                {
                    // The non-redundant ActivatedTime is synchronized a second time within the
                    // same call.
                    tag = TagManager.GetSystemTag("ActivatedTime");
                    if (tag != null)
                    {
                        Client.SynchronizeTagValue((string)tag.Name.Value, 0, tag.Value.Value.ToString(), DateTime.Now);
                    }
                }
            }

            // This reset comes after the synchronization blocks above. As a result, any
            // synchronize call in this pass has already sent the earlier value, and the 0 changes
            // only the local tag.
            if(msAppStartup)
            {
                tag = TagManager.GetSystemTag("RedundancyActivatedTime");
                if (tag != null)
                    tag.Value.Value = 0;
            }
        }

        private void Application_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The exception is only logged. e.Handled is not set, so WPF's default
            // unhandled-exception behaviour still follows.
            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Runtime, e.Exception);
        }
    }
}
