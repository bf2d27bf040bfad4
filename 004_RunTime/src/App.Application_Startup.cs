using System;
using System.IO;
using System.Threading;
using System.Windows;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using GrpcService.Services;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;

namespace RunTime
{
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// The runtime's start (hooked in InitializeComponent): RunTime.exe "folder\name.prj" (the studio's Run and
        /// the shortcut WPFHelpers.FileHelper writes). The work the uncalled pieces hold, in their order:
        /// licence check, splash, gRPC and web API servers, engines, handlers, timers, MainServer_ApplicationStartup.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Instance = this;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.AssemblyResolve += WPFHelpers.Utils.Events.currentDomain_AssemblyResolve;

            _singleInstance = new Mutex(true, "RunTime", out bool single);
            if (!single)
            {
                Shutdown();
                return;
            }

            // The project file as the studio's Run, the desktop shortcut and the remote tools pass it; the other
            // arguments (IsRedundancyServer=true, the redundancy window's flags) name no project. A standby
            // (IsRedundancyServer=true) opens the last project it received, where the peer's SetProjectName keeps it.
            string project = Array.Find(e.Args, a => a.EndsWith("." + Paths.PROJECT_EXT, StringComparison.OrdinalIgnoreCase));
            RedundancyHelper.IsRedundancyServer = Array.IndexOf(e.Args, "IsRedundancyServer=true") >= 0;
            string lastProject = RedundancyHelper.IsRedundancyServer ? RedundancyHelper.RedundancyLastProject : null;
            if (project == null && !string.IsNullOrEmpty(lastProject))
                project = Path.Combine(RedundancyHelper.RedundancyProjectsPath, lastProject, lastProject + "." + Paths.PROJECT_EXT);
            if (project != null)
                Paths.Project = project;
            _runningSignal = new Mutex(true, Paths.ProjectPath.Replace(Path.DirectorySeparatorChar, '_'), out bool owned);

            threadSplash = new Thread(() =>
            {
                splashScreen = new WPFHelpers.Splash.SplashScreen();
                splashScreen.Show();
                System.Windows.Threading.Dispatcher.Run();
            });
            threadSplash.SetApartmentState(ApartmentState.STA);
            threadSplash.IsBackground = true;
            threadSplash.Start();

            SecurityHandler.init();
            ProjectSettingsHandler.initProjectSettings(Paths.Project);
            // The redundancy peer the project's settings name (the static constructor ran before them).
            Client = new Kernel.AppClient.MasterListenerClientHelper(GetOtherServerIP());
            PermissionHandler.IsInitializingTagManager = true;
            TagManager.Init(false, true);
            // The project's info, opened as a standby opens the project it receives.
            Kernel.ProjectInfo.ProjectInfo.Info = new Kernel.ProjectInfo.ProjectInfo();
            Kernel.ProjectInfo.ProjectInfo.Info.Open(Path.Combine(Paths.ProjectPath, "ProjectInfo", "ProjectInfo.proj"));
            projectInfo = Kernel.ProjectInfo.ProjectInfo.Info;

            string error = null;
            if (!CheckLicense(ref error))
            {
                KillRuntime(error, true);
                return;
            }
            UpdateSplash(10, StringTable.Runtime_Started);

            IsPortInUse(ProjectSettingsHandler.WebPort, true);
            StartGrpcServer();
            StartWebApiServer();

            _alarmEngine = new AlarmsEngine.AEngine();
            _historyEngine = new HistoryEngine.HistoryEngine();
            _engines.Add(_alarmEngine);
            _engines.Add(_historyEngine);
            _engines.Add(new EventsEngine.EvEngine());
            StartDriversEngines();
            _engines.Add(new OPCDAClientEngine.OPCDAEngine());
            _engines.Add(new OPCUAClientEngine.OPCUAClientEngine());
            _engines.Add(new OPCHDAClientEngine.OPCHDAEngine());
            _engines.Add(new VXLEngine.VXLEngine());
            _engines.Add(new DatabaseEngine.DBEngine());
            _engines.Add(new SimulationEngine.SimEngine());
            ScriptEngine.SEngine serviceEngine = new ScriptEngine.SEngine();
            _engines.Add(serviceEngine);
            // Services run by name: an event's service action, the web API and the gRPC Services service.
            EventsEngine.AbstractEventEngine.RunService += serviceEngine.RunService;
            _engines.Add(new RecipeEngine.RecipeEngine());
            _engines.Add(new TunnelingEngine.TunnelingEngine());
            _engines.Add(new RuleBasedSystemEngine.RbsEngine());
            _engines.Add(new ReportEngine.RepEngine());

            MasterListenerService.RegisterOnStandBy(OnStandBy);
            MasterListenerService.RegisterOnProjectSaved(ProjectSaved);
            MasterListenerService.RegisterStartSecondaryAloneHandler(StartRedundancyAlone);
            MasterListenerService.RegisterOnActivateRuntime(ActivateRedundancyRuntime);
            AlarmsService.RegisterOnSetEvent(OnSetEvent);
            AbstractEngine.StartEngine = StartEngineHandler;
            AbstractEngine.StopEngine = StopEngineHandler;
            AbstractEngine.StopApp = StopAppHandler;

            m_tGarbageCollector = new System.Threading.Timer(GarbageCollectorTimer, null, 60000, 60000);
            m_timerClientsAlive = new System.Threading.Timer(VerifyClientsAlive, null, 10000, 10000);
            if (Kernel.License.LicenseApi.ExpirationDate.HasValue)
            {
                // Stored before it fires: its callback disposes it first.
                m_timerLicense = new System.Threading.Timer(WaitLicenseCallback, null, Timeout.Infinite, Timeout.Infinite);
                m_timerLicense.Change(0, Timeout.Infinite);
            }

            MainServer_ApplicationStartup(owned);
            // The redundancy peer watch of a redundant project, as ProjectSaved starts it.
            EnableVerifyRedundancyTime();
            CloseSplash();
        }
    }
}
