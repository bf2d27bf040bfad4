/*
 * A WPF control that links to a runtime engine and shows its tags in a tree list, watching the
 * link from a timer thread. The constructor wires the tag tree model, the column-header and key
 * handlers, and sets the global Program flags for datawatcher, runtime and remote mode.
 * UpdateConnection switches the controls for the connected or disconnected state and, when
 * connected, starts two timers. PollConnection runs on the poll timer's thread. It refreshes the
 * active and standby addresses and the project paths, then reports the status. On a change of
 * state it cleans or reinitializes the view on the UI thread through the Dispatcher.
 */
#region using

using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using DataTreeViewer.Engines;
using DataViewer.Tree;
using Editors.Controls;
using Kernel.Clients;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Aga.Controls.Tree;
using WPFHelpers.Controls;
using CheckBox = System.Windows.Controls.CheckBox;
using WPFHelpers.Dialogs;
#endregion

// ReSharper disable once CheckNamespace
namespace DataTreeViewer
{
	/// <summary>
	/// Interaction logic for DataWatcher.xaml
	/// </summary>
	[System.Serializable]
	public partial class DataWatcher : UserControl, IEventHandler
	{
		public TreeListItem selNode = new TreeListItem();
		public string tagFullName = "";

		private EventFactory eventFactory;

		private string instanceSuffix = "";
		/// <summary>
		/// Set when UpdateConnection gets a live link and cleared when a poll sees it lost;
		/// PollConnection compares it with the latest poll result to spot those changes.
		/// </summary>
		private bool isConnecting2;
		private Timer connectionTimer;
		private Timer pollTimer;
		private string mutexName = "dataWatcherMutex_" + new Guid();

		private EngineInfo engineInfo;

		private string remoteIp = string.Empty;
		private string standByIp = string.Empty;

		/// <summary>
		/// Last known link state, written by UpdateConnection and by every poll.
		/// </summary>
		private bool hasRuntimeConnection;
		private bool isLoading;
		private bool isBusy;
		private bool isConnecting;
		/// <summary>
		/// Re-entry guard: the poll timer fires every 750 ms on a pool thread, so a tick that
		/// arrives while a poll is still running returns at once.
		/// </summary>
		private bool isPolling;
		/// <summary>
		/// Keeps the hash-mismatch dialog to one showing per run of failed settings loads; a
		/// successful load clears it.
		/// </summary>
		private bool settingsErrorShown;

		private EngineeringLogin engineeringLogin;

		private static readonly byte[] modeCodes;
		private static object syncLock;
		private static Process runtimeProcess;

		private bool isReady;
		private string statusText = "";
		private string lastError = "";
		private SortState sortState;
		private bool? connectionStatus;
		private List<string> allTagNames;

		public static readonly DependencyProperty IsFilteringProperty;

		internal DataWatcher ucDataWatcher;
		internal Grid gridStatus;
		internal Ellipse elpStatus;
		internal TextBlock tblStatus;
		internal StackPanel spConnection;
		internal PhiTextBox ipTextBox;
		internal PhiTextBox ptbPort;
		internal Button btnConnect;
		internal Button bLoadAllTags;
		internal Button bCleanDataWatcher;
		internal CheckBox cbShowHideSystemTags;
		internal CheckBox AlwaysOnTop;
		internal Grid gFilter;
		internal PhiTextBox ptbFilter;
		internal TreeList tree;
		internal GridViewColumn col1;
		internal GridViewColumn col2;
		internal GridViewColumn col3;
		internal GridViewColumn col4;

		internal static DataWatcher Current;

		public DataWatcher()
		{

			// The parts named in XAML must exist before the tree model and handlers below are
			// attached to them.
			InitializeComponent();

			this.eventFactory = new EventFactory(this);
			eventFactory.Run(default(EngType));
			
			tree.Model = new TagTreeModel();

			//// Without this catch, the column size drag works.
			tree.AddHandler(System.Windows.Controls.Primitives.Thumb.DragDeltaEvent, new System.Windows.Controls.Primitives.DragDeltaEventHandler(this.OnColumnHeaderDragDelta), true);
			tree.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new RoutedEventHandler(this.OnColumnHeaderClick));
			tree.AddHandler(PreviewKeyDownEvent, new KeyEventHandler(this.HandleTreeKeyDown));

			// These are process-wide flags, so they apply to all other code that reads Program.
			Program.IsDatawatcher = true;
			Program.IsRuntime = true;
			Program.IsRemote = true;

			instanceSuffix += "@";

			// Only under the fr-FR culture is the clean button's font reduced to 9.
			if (Thread.CurrentThread.CurrentCulture.Name == "fr-FR")
				bCleanDataWatcher.FontSize = 9.0;

			connectionStatus = false;
		}

		public string IP
		{
			get
			{
				return Program.RemoteIP;
			}

			set
			{			
				// Setting the same address again does nothing, so the UI is only touched on a real
				// change.
				if (value == remoteIp) return;

				var isLocalhost = string.IsNullOrEmpty(remoteIp);

				Program.RemoteIP = value;
				remoteIp = value;

				// The setter is called from the poll timer thread, so the text box is updated on
				// the UI thread.
				this.Dispatcher.Invoke(() =>
				{
					ipTextBox.Valor = isLocalhost ? "127.0.0.1" : remoteIp;
				});
			}
		}

		public string StandByIP
		{
			get
			{
				return standByIp;
			}

			set
			{
				standByIp = value;
			}
		}

		public void UpdateConnection(bool showConnection, bool hasConnection)
		{
			spConnection.Visibility = showConnection ? Visibility.Visible : Visibility.Collapsed;

			hasRuntimeConnection = hasConnection;

			if (hasRuntimeConnection)
			{
				isConnecting2 = true;
				cbShowHideSystemTags.IsEnabled = true;
				gFilter.IsEnabled = true;

				// The permission flag is raised only while the tag manager initializes.
				PermissionHandler.IsInitializingTagManager = true;
				ViewerTagManager.Init(default(TagEventType));
				PermissionHandler.IsInitializingTagManager = false;

				// CollectMemory first runs after 10 s and then every 5 s. PollConnection first
				// runs after 1 s and then every 750 ms.
				connectionTimer = new Timer(this.CollectMemory, null, 10000, 5000);
				pollTimer = new Timer(this.PollConnection, null, 1000, 750);
			}
			else
			{
				isConnecting2 = false;
				bLoadAllTags.IsEnabled = false;
				cbShowHideSystemTags.IsEnabled = false;
				gFilter.IsEnabled = false;

				if (this.pollTimer != null)
				{
					// The poll timer is paused, not disposed. The connection panel is then shown
					// whatever showConnection asked for.
					this.pollTimer.Change(Timeout.Infinite, Timeout.Infinite);
				}

				spConnection.Visibility = Visibility.Visible;
			}

			if (!ShowEngineeringLogin())
			{
				// A refused engineering login leaves the whole control disabled.
				this.IsEnabled = false;
			}

			ptbPort.Valor = SmartViewPorts.GrpcServerPort.ToString();
			// An empty remote address is shown as "localhost".
			ipTextBox.Valor = string.IsNullOrEmpty(Program.RemoteIP) ? "localhost" : Program.RemoteIP;
		}

		private void PollConnection(object o)
		{
			if (isPolling)
			{
				return;
			}

			try
			{
				isPolling = true;

				if (HelpersServiceClients.HasRuntimeConnection())
				{
					// Item1 is used as the active address and Item2 as the standby one.
					var addresses = RedundancyHelper.SetRemoteIPBasedOnRedundancy();
					this.IP = addresses.Item1;
					this.StandByIP = addresses.Item2;

					Paths.ProjectPath = HelpersServiceClients.GetAppPath();
					Paths.ProjectFile = HelpersServiceClients.GetProjectFile();

					if (!ProjectSettingsHandler.initProjectSettings(Paths.Project))
					{
						if (!settingsErrorShown)
						{
							settingsErrorShown = true;
							this.Dispatcher.Invoke(() =>
							{
								CustomMessageBox.Show(StringTable.Error_HashDoesntMatch_DlgMsg, StringTable.Error_HashDoesntMatch_DlgTitle, MessageBoxButton.OK);
							});
						}
					}
					else
					{
						settingsErrorShown = false;
					}

					hasRuntimeConnection = true;
				}
				else
				{
					// With no link to the main runtime, the standby is tried instead.
					hasRuntimeConnection = TryConnectStandBy();
				}

				// While a reload is under way only the status is updated; the early return still
				// passes through finally.
				if (isLoading)
				{
					SetConnectionStatus(hasRuntimeConnection);
					isPolling = false;
					return;
				}

				SetConnectionStatus(hasRuntimeConnection);

				if (hasRuntimeConnection)
				{
					// A link exists but no session is marked, so the view is cleaned on the UI
					// thread.
					if (!isConnecting2 && !isConnecting)
					{
						this.Dispatcher.Invoke(this.CleanDataWatcher);
					}
				}
				else if (isConnecting2)
				{
					// A session existed and the link is gone: the watcher is marked as loading,
					// the session flags are cleared, the service connections are closed and the
					// controls are rebuilt.
					isLoading = true;
					isConnecting2 = false;
					isConnecting = false;

					CloseServiceConnections();
					this.Dispatcher.Invoke(this.InitializeControls);
				}

				SetConnectionStatus(hasRuntimeConnection);
			}
			finally
			{
				// Runs even if a call above throws, so one failed poll does not block every later
				// tick.
				isPolling = false;
				SetConnectionStatus(hasRuntimeConnection);
			}
		}
	}
}
