using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using GraphicsEngine;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Tag;
using Viewer.Splash;
using WPFHelpers.Controls;
using Forms = System.Windows.Forms;

namespace Viewer
{
    /// <summary>
    /// The viewer's window: its constructor (App.Main creates it with the command line), its fields and
    /// the members its pieces call and none declares, written from those calls. The window (built in
    /// code, InitializeComponent) is the connection window: address, port, connect; it goes to the
    /// tray icon once connected, and the tray menu (BuildTrayMenu) opens it again, lists the screens,
    /// the resolutions and the languages, and closes the viewer.
    /// </summary>
    public partial class MainWindow
    {
        // The sizes the resolution menu and list offer besides the project's own.
        private static System.Windows.Size[] WindowSizeEntries => new[]
        {
            new System.Windows.Size(800, 600), new System.Windows.Size(1024, 768), new System.Windows.Size(1280, 720),
            new System.Windows.Size(1280, 1024), new System.Windows.Size(1366, 768), new System.Windows.Size(1600, 900),
            new System.Windows.Size(1920, 1080)
        };

        // The connection: the runtime's redundancy answer, the host the viewer connected to and the other one.
        private string RedundancyInfo;
        private string ConfiguredHost;
        private string ActiveHost;
        private bool IsRedundancyEnabled;

        // Set when the address and port typed in the window are to be kept (SaveConnectionData).
        private bool SaveConfiguration;

        private SplashHelper splash;
        private GEngine m_graphicsEngine;
        private List<IEngine> m_engines;
        private bool isConnected;
        private bool isViewerOpen;
        private Timer m_destroyTimer;
        private Timer cacheTimer;
        private CancellationTokenSource cancelSource = new CancellationTokenSource();
        private string buttonLabel;
        private int resolutionErrors;

        // The tray icon and its menu.
        private Forms.NotifyIcon trayIcon;
        private List<Forms.ToolStripItem> menuItems;
        private Forms.ToolStripMenuItem autoScalingItem;
        private Forms.ToolStripMenuItem checkedResolutionItem;
        private Forms.ToolStripMenuItem checkedLanguageItem;

        // The window's controls (InitializeComponent).
        private Ellipse eIsConnected;
        private PhiTextBox IpTextBox;
        private PhiTextBox PortTextBox;
        private System.Windows.Controls.CheckBox cbForceDownload;
        private System.Windows.Controls.RadioButton PresetResolutionRadio;
        private System.Windows.Controls.ComboBox cbResolutions;
        private System.Windows.Controls.RadioButton CustomResolutionRadio;
        private PhiTextBox txtResolutionWidth;
        private PhiTextBox txtResolutionHeight;
        private System.Windows.Controls.Button btConect;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The window, with the runtime's address and port; connectAtStart connects at once (the
        /// third argument of the command line, "true").
        /// </summary>
        public MainWindow(string ipAddress, int port, bool connectAtStart)
        {
            InitializeComponent();
            Title = StringTable.Viewer_Tray_Label;
            SizeToContent = SizeToContent.WidthAndHeight;
            IPAddress = ipAddress;
            Port = port;
            IpTextBox.Text = ipAddress;
            PortTextBox.Text = port.ToString();
            foreach (System.Windows.Size size in WindowSizeEntries)
                cbResolutions.Items.Add(size);
            PresetResolutionRadio.IsChecked = true;

            // The language the screens show is the viewer's (scripts: SVApplications.SetLanguage).
            LanguageHelper.RegisterGetSelectedLanguage(CurrentLanguage);
            LanguageHelper.RegisterSetSelectedLanguage(CheckLanguageMenuItem);
            LanguageHelper.RegisterGetLanguageValue(TranslateSimple);
            LanguageHelper.RegisterGetLanguageTranslation(Translate);

            trayIcon = new Forms.NotifyIcon { Icon = WPFHelpers.Properties.Resources.Quamelin, Text = StringTable.Viewer_Tray_Label, Visible = true };
            trayIcon.DoubleClick += OnOpenViewerClick;
            isViewerOpen = true;
            RebuildGraphicsMenu(false);
            RefreshCommands();

            if (connectAtStart)
                Loaded += (sender, e) => Connect(true);
        }

        /// <summary>
        /// The runtime's address: the gRPC clients connect to Program.RemoteIP.
        /// </summary>
        public string IPAddress
        {
            get { return Program.RemoteIP; }
            set { Program.RemoteIP = value; }
        }

        /// <summary>
        /// The runtime's port (Connect gives it to the gRPC clients).
        /// </summary>
        public int Port
        {
            get { return Program.RemotePort; }
            set { Program.RemotePort = value; }
        }

        /// <summary>True while the address and port may be changed (not connected).</summary>
        public bool IsConnectedEnable
        {
            get { return !isConnected; }
        }

        /// <summary>The connect button's text.</summary>
        public string ButtonContent
        {
            get { return buttonLabel ?? (isConnected ? StringTable.Viewer_Connected : StringTable.Viewer_Disconnected); }
        }

        private void SetChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The window closes to the tray; the tray menu's Close ends the viewer.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel = true;
            Hide();
            isViewerOpen = false;
            RebuildGraphicsMenu(isConnected);
        }

        #region Connection

        /// <summary>
        /// The engines the viewer runs besides the graphics engine (none): a new list each connection.
        /// </summary>
        private void PrepareEngines()
        {
            m_engines = new List<IEngine>();
        }

        /// <summary>
        /// Keeps the address and port connected to, for the next start without arguments (App.Main).
        /// </summary>
        private void SaveConnectionData()
        {
            Config.SetConfigurationValue(App.RemoteIPSetting, IPAddress);
            Config.SetConfigurationValue(App.RemotePortSetting, Port.ToString());
        }

        private void UpdateCursor(bool busy)
        {
            Dispatcher.Invoke(() => Mouse.OverrideCursor = busy ? System.Windows.Input.Cursors.Wait : null);
        }

        /// <summary>
        /// Connected, the window goes to the tray and the screens take over; disconnected, it comes back.
        /// </summary>
        private void SetViewerState(bool connected)
        {
            if (connected)
                Hide();
            else
                Show();
            isViewerOpen = !connected;
            RebuildGraphicsMenu(connected);
        }

        /// <summary>
        /// Opens the project's startup screen.
        /// </summary>
        private void RefreshViews()
        {
            m_graphicsEngine?.OpenInitialScreen();
        }

        /// <summary>
        /// The window's controls follow the connection: the light, the connect button, the address and port.
        /// </summary>
        private void RefreshCommands()
        {
            SetChanged(nameof(IsConnectedEnable));
            SetChanged(nameof(ButtonContent));
            eIsConnected.Fill = isConnected ? Brushes.Green : Brushes.Red;
            btConect.Content = ButtonContent;
            IpTextBox.IsEnabled = IsConnectedEnable;
            PortTextBox.IsEnabled = IsConnectedEnable;
        }

        /// <summary>
        /// Pre-caches the screens the project lists (InitializeEngines; it stops if the runtime process
        /// ends), then watches the runtime process: when it exits, the viewer disconnects.
        /// </summary>
        private void WatchRuntimeProcess(Process rtProcess)
        {
            InitializeEngines(rtProcess);
            if (rtProcess == null)
                return;

            cancelSource = new CancellationTokenSource();
            CancellationToken token = cancelSource.Token;
            Task.Run(async () =>
            {
                await rtProcess.WaitForExitAsync(token);
                await Dispatcher.InvokeAsync(() => Disconnect(false));
            }, token);
        }

        /// <summary>
        /// The runtime still runs: it is told the viewer leaves (it counts the viewers against the
        /// licence), and the watch of its process ends.
        /// </summary>
        private void LeaveRuntime()
        {
            ViewerTagManager.RemoveViewer(Program.ProcessGuid);
            cancelSource.Cancel();
        }

        // Stops the timer that would end the viewer after the runtime went (none is set by the viewer).
        private void StopDestroyTimer()
        {
            m_destroyTimer?.Dispose();
            m_destroyTimer = null;
        }

        /// <summary>
        /// On the window's thread: the graphics engine lets go of its screens (GEngine.Dispose: the
        /// screen cache no longer keeps their windows open) and their windows close.
        /// </summary>
        private void CloseScreens()
        {
            m_graphicsEngine?.Dispose();
            foreach (Window window in Application.Current.Windows.OfType<Graphics.GRuntimeView>().ToList())
                window.Close();
        }

        /// <summary>
        /// Each second while connected: the viewer tells the runtime it is still there (the runtime
        /// counts the viewers), and ends when a script asked it to (Program.StopViewer).
        /// </summary>
        private void OnCacheTimerTick(object state)
        {
            if (!isConnected)
                return;
            ViewerTagManager.PingView(Program.ProcessGuid, NetworkHelper.LocalIPAddress);
            if (Program.StopViewer)
            {
                Program.StopViewer = false;
                Dispatcher.BeginInvoke(new Action(async () => await ShutdownAsync()));
            }
        }

        /// <summary>
        /// A script asks for an engine of the viewer to start (SVApplications.StartEngine).
        /// </summary>
        private void OnEngineStarted(string engine)
        {
            IEngine found = m_engines?.FirstOrDefault(e => string.Equals(((AbstractEngine)e).EngineName, engine, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                Dispatcher.BeginInvoke(new Action(() => found.Run(EngType.graphics)));
        }

        /// <summary>
        /// A script asks for an engine of the viewer to stop (SVApplications.StopEngine).
        /// </summary>
        private void OnEngineStopped(string engine)
        {
            IEngine found = m_engines?.FirstOrDefault(e => string.Equals(((AbstractEngine)e).EngineName, engine, StringComparison.OrdinalIgnoreCase));
            if (found != null)
                Dispatcher.BeginInvoke(new Action(found.Stop));
        }

        /// <summary>
        /// The viewer creates no tags (as the runtime answers the tag pickers).
        /// </summary>
        private bool OnCanCreateNewTag()
        {
            return false;
        }

        /// <summary>
        /// The connect button: connects to the address and port typed (kept for the next start), or
        /// disconnects.
        /// </summary>
        private void OnConnectClick(object sender, RoutedEventArgs e)
        {
            if (isConnected)
            {
                Disconnect();
                return;
            }

            int port;
            if (string.IsNullOrWhiteSpace(IpTextBox.Text) || !int.TryParse(PortTextBox.Text, out port))
                return;
            IPAddress = IpTextBox.Text.Trim();
            Port = port;
            SaveConfiguration = true;
            Connect(true);
            RefreshCommands();
        }

        /// <summary>
        /// Ends the viewer: disconnects, removes the tray icon, shuts the application down.
        /// </summary>
        private async Task ShutdownAsync()
        {
            await Dispatcher.InvokeAsync(() =>
            {
                if (isConnected)
                    Disconnect();
                trayIcon.Visible = false;
                trayIcon.Dispose();
                Application.Current.Shutdown();
            });
        }

        #endregion

        #region Tray menu

        /// <summary>
        /// The tray's "open viewer": the window comes back.
        /// </summary>
        private void OnOpenViewerClick(object sender, EventArgs e)
        {
            Show();
            Activate();
            isViewerOpen = true;
            RebuildGraphicsMenu(isConnected);
        }

        private static Forms.ToolStripMenuItem FindDropDownItem(Forms.ToolStripMenuItem parent, string text)
        {
            return parent.DropDownItems.OfType<Forms.ToolStripMenuItem>().FirstOrDefault(item => item.Text == text);
        }

        /// <summary>
        /// The languages of the project's language document, the one shown checked.
        /// </summary>
        private Forms.ToolStripMenuItem BuildLanguageMenu()
        {
            return SetLanguageChildren();
        }

        /// <summary>
        /// The language the screens show: the language document's application language.
        /// </summary>
        private string CurrentLanguage()
        {
            return LanguageEditor.LanguageEditor.GetLanguageDocument()?.ApplicationLanguage;
        }

        /// <summary>
        /// The screens show their texts in language l from now on (the document read at connect is
        /// changed, not saved; Disconnect forgets it), and the tray's language menu checks it.
        /// </summary>
        private void SetLanguageChildren(string l)
        {
            LanguageEditor.LanguageDocument document = LanguageEditor.LanguageEditor.GetLanguageDocument();
            if (document == null)
                return;
            document.ApplicationLanguage = l;
            LanguageHelper.UpdateGraphicsOpened();
            Dispatcher.BeginInvoke(new Action(() => RebuildGraphicsMenu(isConnected)));
        }

        /// <summary>
        /// A screen chosen in the tray's screens menu opens (from the tray).
        /// </summary>
        private sealed class MenuItemContext
        {
            public MainWindow Owner;

            public string Path;

            internal void OnPathItemClick(object sender, EventArgs e)
            {
                GEngine.openGraphic(Path, true);
            }

            internal void OnScreenItemClick(object sender, EventArgs e)
            {
                GEngine.openGraphic(Path, true);
            }
        }

        #endregion

        #region Resolution settings

        private void OnPresetResolutionChecked(object sender, RoutedEventArgs e)
        {
            cbResolutions.IsEnabled = true;
            txtResolutionWidth.IsEnabled = false;
            txtResolutionHeight.IsEnabled = false;
        }

        private void OnCustomResolutionChecked(object sender, RoutedEventArgs e)
        {
            cbResolutions.IsEnabled = false;
            txtResolutionWidth.IsEnabled = true;
            txtResolutionHeight.IsEnabled = true;
        }

        private void OnResolutionValidationError(object sender, ValidationErrorEventArgs e)
        {
            resolutionErrors += e.Action == ValidationErrorEventAction.Added ? 1 : -1;
        }

        /// <summary>
        /// Applies the size chosen in the window (a listed one or one typed) to the screens, as the
        /// tray's resolution menu does.
        /// </summary>
        private void OnButtonClick(object sender, RoutedEventArgs e)
        {
            System.Windows.Size size;
            if (PresetResolutionRadio.IsChecked == true)
            {
                if (!(cbResolutions.SelectedItem is System.Windows.Size chosen))
                    return;
                size = chosen;
            }
            else
            {
                double width, height;
                if (resolutionErrors > 0 || !double.TryParse(txtResolutionWidth.Text, out width) || !double.TryParse(txtResolutionHeight.Text, out height) || width <= 0 || height <= 0)
                    return;
                size = new System.Windows.Size(width, height);
            }
            ProjectSettingsHandler.AuxScalingModifierWidth = size.Width;
            ProjectSettingsHandler.AuxScalingModifierHeight = size.Height;
        }

        #endregion
    }
}
