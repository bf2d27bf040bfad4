/*
 * Runs the graphics engine: its constructor registers GetScreenWindow with the screen helper, and
 * Starting creates the shared GraphicsManager, binds the static handler delegates to this
 * instance's queue, cache and screen methods, builds the per-view window settings table, and
 * schedules a taskbar refresh. Most state is static, so it is shared by every GEngine, while
 * isStarted is per instance. ApplyWindowStyle and RemoveGraphicsConfig keep the settings table in
 * step with open views, and Reloading wraps the base reload in log entries.
 */
using ConfigSuite.ProjectSettings;
using Graphics;
using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Sessions;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using WPFHelpers;
using WPFHelpers.Controls;
using c = ConfigSuite.Internationalization.StringTable;
using Configuration = ConfigSuite.RuntimeConfiguration.Program;
using Window = System.Windows.Window;

namespace GraphicsEngine
{
    public partial class GEngine : AbstractEngine, IGraphicsEngine
    {
        // Private members
        private static GraphicOpenHandler openGraphicHandler;

        /// <summary>
        /// Like the other handler fields, this stays null until Starting runs and then points at a
        /// method of the instance that started.
        /// </summary>
        private static ConfigUpdateHandler configUpdateHandler;

        private static GraphicCacheHandler cacheGraphicHandler;

        private static GraphicCacheCheck cacheCheckHandler;

        private static ScreenValueHandler eventCallback;

        private static GraphicScreenTagOpenHandler docState;

        private static GraphicScreenTagsHandler openInScreenWithTagsHandler;

        private static GroupScreenCloseHandler groupScreenCloseHandler;

        private static GraphicsManager graphicsManager;

        /// <summary>
        /// Maps each runtime view to its window settings under the keys "WindowStyle",
        /// "WindowState" and "SizeToContent"; it is null until Starting creates it.
        /// </summary>
        private static Dictionary<GRuntimeView, Dictionary<string, object>> viewProperties;

        public static bool m_bUpdateMTVDynamic;

        public static string m_sTagToUpdate;

        private List<SessionState> loadedItems;

        // Public members
        public GRuntimeView actualView;

        /// <summary>
        /// Guards the one-time setup in Starting for this instance only; a second instance has its
        /// own flag and would rebuild the shared static fields.
        /// </summary>
        private bool isStarted;

        private static bool initializedFlag;

        private static bool idleLogoffRequested;

        private Thread dataThread;

        private bool hasLoaded;

        private static GEngine instance;

        // Constructors
        public GEngine()
        {
            WPFHelpers.Controls.GraphicsHelper.RegisterGetScreen(GetScreenWindow);
        }

        /// <summary>
        /// Registered with the helper in the constructor, so screens can be fetched before
        /// Starting; the manager is only created there, so a call made earlier returns no window.
        /// </summary>
        private Window GetScreenWindow(string file, Dictionary<string, string> extra)
        {
            if (graphicsManager == null)
            {
                return null;
            }
            return graphicsManager.GetGraphic(file, extra, false);
        }

        // Reimplemented base class methods
        protected override void Starting()
        {
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Information,
                RuntimeSource.Runtime,
                string.Format(c.StartingGraphicsEngine, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Configuration.RemotePort)
            );

            // Repeated calls on the same instance skip setup, so the existing manager, handlers
            // and settings table are kept, while the start and started messages are still logged.
            if (!isStarted)
            {
                graphicsManager = new GraphicsManager(this);

                loadedItems = new List<SessionState>();

                // Each delegate captures this instance, so after a second instance starts, these
                // static handlers call into that one.
                openGraphicHandler = new GraphicOpenHandler(QueueCommand);
                configUpdateHandler = new ConfigUpdateHandler(AddQueuedGraphic);
                cacheGraphicHandler = new GraphicCacheHandler(AddPendingGraphic);
                cacheCheckHandler = new GraphicCacheCheck(IsGraphicMissing);
                eventCallback = new ScreenValueHandler(DispatchScreenValue);
                docState = new GraphicScreenTagOpenHandler(DispatchScreenPair);
                openInScreenWithTagsHandler = new GraphicScreenTagsHandler(OpenScreen);
                groupScreenCloseHandler = new GroupScreenCloseHandler(ShowGraphicTabs);

                // Initialize the graphics data structure for Screen Configuration
                viewProperties = new Dictionary<GRuntimeView, Dictionary<string, object>>();

                // BeginInvoke only queues the refresh on the current thread's dispatcher, so it
                // runs after Starting returns, once that dispatcher processes its queue.
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(new System.Action(RefreshTaskbarAccess));

                isStarted = true;
            }

            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Information,
                RuntimeSource.Runtime,
                string.Format(c.StartedGraphicsEngine, NetworkHelper.LocalMachineName, NetworkHelper.LocalIPAddress, Configuration.RemotePort)
            );
        }

        public void OpenInitialScreen()
        {
            QueueCommand(ProjectSettingsHandler.StartupScreen, new Dictionary<string, string>(), true);
        }

        private void ApplyWindowStyle(GRuntimeView view)
        {
            try
            {
                // The old entry is dropped first so the Add below does not throw for a key that is
                // already present.
                if (viewProperties.ContainsKey(view))
                {
                    viewProperties.Remove(view);
                }

                // Used as is when the view's document is not a GDocument, so such views get a
                // borderless window.
                var windowStyleValue = WindowStyle.None;
                var screen = (view.Document as GDocument);
                if (screen != null)
                {
                    var windowStyle = screen.WindowStyle;

                    switch (windowStyle)
                    {
                        case Graphics.Objects.Properties.GraphicsDocProperty.GraphicWindowStyle.None:
                            windowStyleValue = WindowStyle.None;
                            break;
                        case Graphics.Objects.Properties.GraphicsDocProperty.GraphicWindowStyle.SingleBorderWindow:
                            windowStyleValue = WindowStyle.SingleBorderWindow;
                            break;
                        case Graphics.Objects.Properties.GraphicsDocProperty.GraphicWindowStyle.ThreeDBorderWindow:
                            windowStyleValue = WindowStyle.ThreeDBorderWindow;
                            break;
                        // Any other graphic style value falls back to ToolWindow.
                        default:
                            windowStyleValue = WindowStyle.ToolWindow;
                            break;
                    }
                }

                // WindowState is forced to Maximized when the view is taller than the work area,
                // e.g. a height of 1200 against a work area of 1040 gives Maximized; otherwise the
                // view's own state is kept.
                var config = new Dictionary<string, object>
                {
                    { "WindowStyle", windowStyleValue },
                    { "WindowState", (view.Height > SystemParameters.WorkArea.Height) ? WindowState.Maximized : view.WindowState },
                    { "SizeToContent", view.SizeToContent }
                };
                viewProperties.Add(view, config);
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown; since the old entry was removed first, a
                // failure leaves the view with no settings entry.
                Kernel.Helpers.RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Runtime, ex);
            }
        }

        public void RemoveGraphicsConfig(GRuntimeView view)
        {
            // The null check lets this be called before Starting has created the table, and a view
            // with no entry is ignored.
            if (viewProperties != null && viewProperties.ContainsKey(view))
            {
                viewProperties.Remove(view);
            }
        }

        protected override void Reloading()
        {
            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Information,
                RuntimeSource.Runtime,
                string.Format(c.ReloadingEngine, c.Main_Graphics_Label)
            );

            // The base reload runs between the reloading and reloaded messages, so both are logged
            // around it.
            base.Reloading();

            Kernel.Helpers.RuntimeLogger.Log(
                LogLevel.MessageSeverity.Information,
                RuntimeSource.Runtime,
                string.Format(c.ReloadedEngine, c.Main_Graphics_Label)
            );
        }
    }
}
