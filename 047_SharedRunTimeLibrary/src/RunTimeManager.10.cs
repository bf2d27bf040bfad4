/*
 * Handles runtime shutdown when the license is no longer valid or when a user asks for it, starts
 * a background performance worker and routes viewer menu events. The nested classes each hold the
 * state one callback needs: an engine name, a kill message, prompt text, splash thread objects, a
 * login outcome or a progress step, each exposed through one parameterless method. The splash
 * thread stores its dispatcher and sets an event before it runs its message loop, and the login
 * flow uses that dispatcher and the manager's spl window to show its error.
 */
using System;
using System.Net;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ConfigSuite.Internationalization;
using Kernel.Engine;
using Kernel.Security;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers.Dialogs;
using ConfigSuite.Security;
using AlarmsEngine;
using RecipeEngine;
using SimulationEngine;
using HistoryEngine;
using ReportEngine;
using EventsEngine;
using OPCDAClientEngine;
using OPCUAClientEngine;
using DriverEngine;
using WebAppServerApi;
using ConfigSuite.ProjectSettings;
using System.Security.Principal;
using System.Net.Sockets;
using TunnelingEngine;
using Kernel.Tag;
using VXLEngine;
using RuleBasedSystemEngine;
using ScriptEngine;
using WPFHelpers;
using RuleBasedSystemAdvancedEngine;
using System.Windows.Controls.Primitives;

using System.Xml.Serialization;
using ProtoBuf.Meta;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace SharedRunTimeLibrary
{
    public partial class RunTimeManager
    {
        private void CheckLicense()
        {
            // The message box below blocks until it is dismissed, so this timer calls
            // KillRuntimeCallback after 60000 ms and again every 60000 ms whether or not the user
            // answers.
            System.Threading.Timer tmpTimer = new System.Threading.Timer(KillRuntimeCallback, null, 60000, 60000);

            CustomMessageBox.Show(StringTable.License_NotValid_Anymore, "QUAMELIN SmartView", MessageBoxButton.OK, MessageBoxImage.Warning);

            // Runs only after the box is closed and logs the license-changed text at Error
            // severity.
            KillRuntime(StringTable.Runtime_License_Changed, false, MessageSeverity.Error);
        }

        private void StartPerformanceWorker()
        {
            // Initialized on the calling thread before the worker starts, so worker_DoWork runs
            // after this call has returned.
            WPFHelpers.PerformanceInfo.Initialize();

            var worker = new BackgroundWorker();

            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            // worker_DoWork runs on a thread-pool thread; no completion or progress handler is
            // attached.
            worker.RunWorkerAsync();

        }

        private void OnOpenViewerClicked(Object s, EventArgs ev)
        {
            OpenViewer();
        }

        private void OnOpenViewerRequested(Object s, EventArgs ev)
        {
            OpenViewer();
        }

        private void OnConnectedViewersClicked(Object s, EventArgs ev)
        {
            OpenConnectedViewersDlg();
        }

        private void OnShutdownRequested(Object s, EventArgs ev)
        {
            // When the permission check fails, this returns with no message and the runtime keeps
            // running.
            if (!PermissionHandler.CanShutdownApp())
                return;

            KillRuntime(null, false, MessageSeverity.Error);
        }

        private void VerifyEnginesStarted()
        {
            CheckAllEnginesStarted();
        }

        private void DisposeClock()
        {
            // Clock is set to null after disposal, so a repeated call skips Dispose; the log line
            // is still written on every call.
            if (Clock != null) Clock.Dispose();
            Clock = null;
            RuntimeLogger.Log(MessageSeverity.Info, RuntimeSource.RunTimeManager, StringTable.SystemResourceMsg);
        }

        private sealed class AddressFilter
        {
            public static readonly AddressFilter Default = new AddressFilter();
            public static Func<IPAddress, bool> AddressPredicate;

            /// <summary>
            /// True only for InterNetwork addresses, so IPv6 and any other family return false.
            /// </summary>
            internal bool IsIPv4(IPAddress ip)
            {
                return ip.AddressFamily == AddressFamily.InterNetwork;
            }
        }

        private sealed class EngineMatcher
        {
            public string engine;

            /// <summary>
            /// Matches when either the display name or the true name equals engine, using ordinal
            /// string equality; EngineFilter below applies the same test.
            /// </summary>
            internal bool MatchesEngine(IEngine oEngine)
            {
                if (oEngine.EngineName == engine)
                    return true;

                return oEngine.TrueEngineName == engine;
            }
        }

        private sealed class EngineFilter
        {
            public string engine;

            internal bool MatchesEngineOrTrue(IEngine oEngine)
            {
                if (oEngine.EngineName == engine)
                    return true;

                return oEngine.TrueEngineName == engine;
            }
        }

        private sealed class KillRuntimeRequest
        {
            public RunTimeManager Manager;
            public string message;

            internal void Execute()
            {
                // Uses Warning severity, unlike the Error severity that CheckLicense and
                // OnShutdownRequested pass.
                Manager.KillRuntime(message, false, MessageSeverity.Warning);
            }
        }

        private sealed class MessageBoxPrompt
        {
            public string message;
            public string title;

            internal MessageBoxResult Show2()
            {
                return CustomMessageBox.Show(message, title);
            }
        }

        private sealed class SplashThread
        {
            public System.Windows.Threading.Dispatcher splashDispatcher;
            public System.Threading.ManualResetEvent splashDispatcherSignal;
            public RunTimeManager Manager;

            internal void RunSplash()
            {
                // Captures the dispatcher of the thread running this method, then sets the signal
                // so a waiting thread can read splashDispatcher; the signal is set before
                // InitSplash, so the splash window may not exist yet when the waiter wakes.
                splashDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                splashDispatcherSignal.Set();
                Manager.InitSplash();                
                // Blocks and pumps messages for this thread until the dispatcher is shut down.
                System.Windows.Threading.Dispatcher.Run();
            }
        }

        private sealed class LoginFlow
        {
            public bool stopRuntime;
            public SplashThread Splash;

            internal void ShowLogin()
            {
                System.Nullable<bool> dlgRes = false;

                LoginDialog dlgPrivileges = new LoginDialog(null, false, false, null, null, null, "");
                dlgPrivileges.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                dlgPrivileges.Owner = Splash.Manager.spl;
                // ShowDialog returns a nullable bool; only a true value leads to the permission
                // check, so false or null goes to the error path.
                dlgRes = dlgPrivileges.ShowDialog();

                if (dlgRes.HasValue && dlgRes.Value)
                {
                    // A confirmed login is still rejected here if CanStartApp returns false.
                    if (PermissionHandler.CanStartApp())
                        return;
                }

                CustomMessageBox.Show(Splash.splashDispatcher, Splash.Manager.spl, StringTable.Runtime_Error_InsufficientPrivileges_Msg,
                    StringTable.Runtime_Error_InsufficientPrivileges_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.RunTimeManager, StringTable.Runtime_Error_InsufficientPrivileges_Msg);

                // The splash window gets a true DialogResult before closing; stopRuntime is the
                // flag that tells the caller to stop.
                Splash.Manager.spl.DialogResult = true;
                Splash.Manager.spl.Close();

                stopRuntime = true;
            }
        }

        private sealed class ProgressUpdater
        {
            public RunTimeManager Manager;
            public double increment;
            public string description;

            internal void UpdateProgress()
            {
                // Adds the step to the bar's current value, for example 40 plus 5 gives 45.
                double currentVal = Manager.spl.GetPBIncrementValue() + increment;

                Manager.spl.SetPBIncrementValue(currentVal);
                Manager.spl.SetTbTextValue(description);

                // Processes pending UI messages so the new bar value and text are drawn right
                // away.
                WPFHelper.DoEvents();
            }
        }
    }
}
