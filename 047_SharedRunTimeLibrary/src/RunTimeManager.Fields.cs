using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using Kernel.AppClient;
using Kernel.Helpers;
using WPFHelpers.Splash;

namespace SharedRunTimeLibrary
{
    /// <summary>
    /// The fields the RunTimeManager pieces use and no piece declares, and the members they call that
    /// no piece writes, each from its callers (004's App holds the same work under the same names).
    /// </summary>
    public partial class RunTimeManager
    {
        private NotifyIcon m_oNotifyIcon;
        private SplashScreen spl;
        private HistoryEngine.HistoryEngine _historyEngine;
        private AlarmsEngine.AEngine _alarmEngine;
        private System.Timers.Timer m_oVerifyRedundancyTimer;
        private bool _alreadyCheckedRedundancyLicense;
        private int ActiveRuntimeTime;
        private DateTime dtActivateRedundancyTime = new DateTime(0L);
        private System.Threading.Timer Clock;
        /// <summary>Milliseconds: one hour.</summary>
        private int timeToCloseApp = 3600000;
        private List<string> localIps = NetworkHelper.GetLocalIpAddresses();
        private string m_sSuitePath;
        /// <summary>Serializes the redundancy checks, whose timer can fire while one still runs.</summary>
        private object lockVerifyRedundant = new object();
        private System.Threading.Timer m_timerLicense;
        private int licenseCheckTries;

        /// <summary>Runs on the splash thread (SplashThread.RunSplash).</summary>
        private void InitSplash()
        {
            spl = new SplashScreen();
            spl.Show();
        }

        private void UpdateSplash(double increment, string description)
        {
            if (spl != null)
                spl.Dispatcher.BeginInvoke(new Action(new ProgressUpdater { Manager = this, increment = increment, description = description }.UpdateProgress));
        }

        private void CloseSplash()
        {
            if (spl != null)
                spl.Dispatcher.BeginInvoke(new Action(CloseSplashScreen));
        }

        private string GetOtherServerIP()
        {
            return MasterListenerClientHelper.GetOtherServerIP();
        }

        private string GetLocalIP()
        {
            return NetworkHelper.GetRedundancyLocalIp();
        }

        /// <summary>Redundancy needs a redundant ("RED") licence.</summary>
        private bool CheckRedundancyLicense()
        {
            return Kernel.ProjectInfo.LicenseInfo.LicenseType == "RED";
        }

        /// <summary>The viewer, connected to this runtime on loopback at the project port.</summary>
        private void OpenViewer()
        {
            string viewer = Paths.AppendInstallPath("Viewer.exe");
            if (System.IO.File.Exists(viewer))
                Process.Start(viewer, "127.0.0.1 " + ProjectSettingsHandler.Port + " true");
        }

        /// <summary>Exit: retentive tags saved, the servers stopped, then the engines in reverse order.</summary>
        private void Application_Exit()
        {
            Kernel.Tag.TagManager.SaveRetentive(true, true);
            GrpcService.Program.StopServer();
            WebAppServerApi.Program.StopServer();
            for (int i = _engines.Count - 1; i >= 0; i--)
                _engines[i].Stop();
        }
    }

    /// <summary>The splash calls of ProgressUpdater and CloseSplashScreen, on WPFHelpers' SplashScreen.</summary>
    internal static class SplashScreenProgress
    {
        public static double GetPBIncrementValue(this SplashScreen splash) { return splash.LoadProgress.Value; }

        public static void SetPBIncrementValue(this SplashScreen splash, double value) { splash.LoadProgress.Value = value; }

        public static void SetTbTextValue(this SplashScreen splash, string text) { splash.description = text; }
    }
}
