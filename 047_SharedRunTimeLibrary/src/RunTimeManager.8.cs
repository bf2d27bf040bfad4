/*
 * Runtime-side handlers for the partial RunTimeManager class, mostly timer and event callbacks.
 * GetTagValues copies property values received from the client into matching local tags, and
 * SwitchOver calls it while taking over as master before publishing redundancy system tags. A
 * background loop polls memory every second and arms or cancels the Clock timer, whose callback
 * marshals DisposeClock onto the UI dispatcher. Other callbacks dispose timers on dispatcher
 * shutdown, check the running mutex, log connected viewers and refresh system tags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.ComponentModel;
using ConfigSuite.Internationalization;
using FunctionLibrary;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using System.Threading;
using Kernel.ProjectInfo;
using WPFHelpers;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Security;
using ConfigSuite;
using Kernel.AppClient;
using Kernel.Tag;
using System.Windows.Threading;
using System.IO.Compression;
using ScriptEngine;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        private void GetTagValues()
        {
            var dic2 = Client.SendTagValues();
            if (dic2 == null) return;

            foreach (var item in dic2)
            {
                if (item.Key == null)
                    continue;

                // Only the text after the last '/' is kept and prefixed with "@", so "a/b/Pump1"
                // looks up "@Pump1"; a key without '/' gives LastIndexOf -1, so the whole key is
                // used.
                Kernel.Tag.ITag tag = Kernel.Tag.TagManager.GetITag("@" + item.Key.Substring(item.Key.LastIndexOf('/') + 1));
                if (tag == null || item.Value == null)
                    continue;

                foreach (var item2 in item.Value)
                {
                    // The property is looked up by name through its index; when no property comes
                    // back the value is skipped.
                    Kernel.Tag.ITagProperty tagP = tag.GetProperty(tag.GetPropertyIndex(item2.Key));
                    if (tagP != null)
                        tagP.Value = item2.Value;
                }
            }
        }

        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The loop runs only while threadState is true and threadStateMessage is false, so
            // clearing either flag ends the worker within about one second.
            while (ConfigSuite.Configuration.ConfigHelper.threadState && !ConfigSuite.Configuration.ConfigHelper.threadStateMessage)
            {
                PerformanceInfo.GetCpuUsage();

                // Above 95 percent memory a one-shot timer is armed once; the null check stops it
                // being re-armed on every pass.
                if (PerformanceInfo.GetMemoryOccupiedPercent() > 95)
                {
                    if (Clock == null)
                    {
                        Clock = new Timer(new TimerCallback(ShutdownApp));
                        // A period of -1 makes the timer fire a single time after timeToCloseApp.
                        Clock.Change(timeToCloseApp, -1);
                    }
                }
                else if (Clock != null)
                {
                    // When memory falls back to 95 percent or below before the timer fires,
                    // disposing it cancels the pending shutdown.
                    Clock.Dispose();
                    Clock = null;
                }

                Thread.Sleep(1000);
            }
        }

        private void ShutdownApp(object state)
        {
            // The timer callback runs off the UI thread, so DisposeClock is queued on the
            // application dispatcher instead of being called directly.
            Application.Current.Dispatcher.BeginInvoke(new Action(DisposeClock));
        }

        private void SwitchOver(ProjectInfo proj, bool sameProject)
        {
            string localIP = string.Empty;
            ITag utag2;

            dtActivateRedundancyTime = Client.StopRedundancyServer(!sameProject);

            GetTagValues();
            localIP = NetworkHelper.GetRedundancyLocalIp();

            string strMaster;
            // With no Server1 configured, this machine's redundancy IP becomes the master address.
            if (string.IsNullOrEmpty(ProjectSettingsHandler.CurrentProjectSetting.Server1))
            {
                strMaster = localIP;
            }
            else
            {
                strMaster = ProjectSettingsHandler.CurrentProjectSetting.Server1;
            }

            // int.Parse throws if RedundancyPort is not a numeric string.
            Client.SetMasterServer(proj, strMaster, int.Parse(RedundancyHelper.RedundancyPort));

            // One timestamp is taken so every tag set below records the same activation time.
            DateTime dtNow = DateTime.Now;

            utag2 = TagManager.GetSystemTag("RedundancyActivated");
            if (utag2 != null)
                utag2.Value.Value = true;

            utag2 = TagManager.GetSystemTag("RedundancyActivatedTime");
            if (utag2 != null)
                utag2.Value.Value = dtNow;

            utag2 = TagManager.GetSystemTag("ActiveMachine");
            if (utag2 != null)
                utag2.Value.Value = string.Format("{0}/{1}", localIP, System.Environment.MachineName);

            utag2 = TagManager.GetSystemTag("MachineName");
            if (utag2 != null)
                utag2.Value.Value = string.Format("{0}", System.Environment.MachineName);

            utag2 = TagManager.GetSystemTag("MachineIP");
            if (utag2 != null)
                utag2.Value.Value = string.Format("{0}", localIP);

            // The redundancy-server flag is cleared only after all system tags have been
            // published.
            RedundancyHelper.IsRedundancyServer = false;
        }

        private bool TagPicker_CanCreateNewTag()
        {
            return false;
        }

        private string LogicalHelper_UserFunctionCallEvent(string code)
        {
            return FunctionLibraryManager.ParseUserFunctionCall(code);
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (m_timerStop != null)
            {
                m_timerStop.Dispose();
                m_timerStop = null;
            }

            if (m_timerSystemTags != null)
            {
                m_timerSystemTags.Dispose();
                m_timerSystemTags = null;
            }

            // The overload discards both arguments and calls the parameterless Application_Exit.
            Application_Exit(sender, e as ExitEventArgs);
        }

        private void checkOnMutex(Object param)
        {
            // Getting the mutex within 100 ms means no other holder; it is released at once and
            // nothing else happens.
            if (_runningSignal.WaitOne(100))
            {
                _runningSignal.ReleaseMutex();
                return;
            }

            // Without project settings the permission check is skipped and the dispatcher is
            // always shut down.
            bool hasSettings = ProjectSettingsHandler.CurrentProjectSetting != null;
            if (hasSettings)
            {
                if (!PermissionHandler.CanShutdownApp())
                    return;
            }

            Application.Current.Dispatcher.InvokeShutdown();
        }

        private void VerifyClientsAlive(Object param)
        {
            LicenseInfo.tryRemoveViewerConnected();
        }

        private void CheckClientsConnected(Object param)
        {
            List<string> lstUsers = LicenseInfo.GetConnectedViewers(false);
            string strTemp = StringTable.CheckClientsConnected_Debug0;
            // Debug0 is kept for an empty list; otherwise the count is formatted in and each
            // viewer is appended on its own line.
            if (lstUsers.Count != 0)
                strTemp = string.Format(StringTable.CheckClientsConnected_Debug2, lstUsers.Count);

            foreach (string s in lstUsers)
                strTemp += "\n" + s;

            RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Debug, RuntimeSource.OPCUAServer, strTemp);
        }

        void timerTagsTime(Object param)
        {
            // Only the first of the four flags is set, so this timer refreshes just that group of
            // system tags.
            SetSystemTags(true, false, false, false);
        }

        public void Application_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            Application_Exit();
        }
    }
}
