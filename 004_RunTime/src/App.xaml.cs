/*
 * Holds the WPF application object for the runtime. At construction it takes one culture from the
 * internationalization helper and applies it to the string table and to the constructing thread's
 * UI and formatting cultures. It also declares the state the rest of the class works with:
 * engines, mutexes, background threads with cancellation, timers, a tray icon and project data.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using Kernel.Engine;
using ConfigSuite.Internationalization;
using MasterListenerClientHelper = Kernel.AppClient.MasterListenerClientHelper;
using StringTable = ConfigSuite.Internationalization.StringTable;
using SplashScreen = WPFHelpers.Splash.SplashScreen;

namespace RunTime
{
   
    public partial class App : System.Windows.Application
    {
        public const int ERROR_INSUFFICIENT_PRIVILEGES = 5;

        #region [ Constructors ]

        public App()
        {
            // The same culture object goes to the string table and to the thread, so localized
            // text and number or date formatting agree. Only the thread running this constructor
            // is changed, because .NET cultures are per thread.
            var culture = InternationalizationHelper.getCulture();
            StringTable.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
        }
        #endregion

        #region [ Private Members ]

        private IList<IEngine> _engines = new List<IEngine>();
        private Mutex _singleInstance, _runningSignal;
        private SplashScreen splashScreen;
        private Thread threadSplash;
        private Thread updateSystemTagsThread;
        private CancellationToken updateSystemTagsCancellationToken;
        private CancellationTokenSource updateSystemTagsCancellationTokenSource;
        private System.Threading.Timer m_timerStop;
        private System.Threading.Timer m_timerClientsAlive;
        private System.Threading.Timer m_tGarbageCollector;
        private System.Threading.Timer m_timerLicense;
        private System.Windows.Forms.NotifyIcon m_oNotifyIcon;
        private Kernel.ProjectInfo.ProjectInfo projectInfo;
        private HistoryEngine.HistoryEngine _historyEngine;
        private AlarmsEngine.AEngine _alarmEngine;
        private System.Timers.Timer m_oVerifyRedundancyTimer;
        private string m_sSuitePath;
        private byte[] _buffer = new byte[4095];
        private int ActiveRuntimeTime;
        private bool IsRedundancyLicense = true;

        /// <summary>
        /// Static, so one value is shared by every App instance.
        /// </summary>
        private static MasterListenerClientHelper Client;
        private int licenseCheckTries = 0;        
        private object lockVerifyRedundant = new object();
        /// <summary>
        /// Tick 0 is DateTime.MinValue, so this starts at the earliest possible time.
        /// </summary>
        private DateTime dtActivateRedundancyTime = new DateTime(0L);
        private System.Threading.Timer Clock;
        private int timeToCloseApp = 3600000;
        private List<int> pIds = new List<int>();
        private bool alreadyExit;
        private static App Instance;
        #endregion
    }
}
