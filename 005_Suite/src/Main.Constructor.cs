/*
 * Builds the main ribbon window. The constructor creates the dock panels and collections, hooks
 * this window's handlers into many static events and registration callbacks across the editors,
 * tag manager and kernel, and binds the XAML ribbon tabs to named properties. It also starts
 * thread-pool timers. Anything that touches XAML-named controls must stay after
 * InitializeComponent. Depending on IsRunning and redundancy it colours the Flags indicator and
 * reopens the last project. License status decides which timer callback runs: WaitLicenseCallback
 * re-arms itself while expiry lies beyond a timer's int range, then hands over to
 * CheckLicenseCallback, which tolerates a few failed checks before shutting down on the UI thread.
 */
using AvalonDock;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using ConfigSuite.StartupScreen;
using Editors;
using Editors.Controls;
using Editors.Dialogs;
using Editors.PropertyObjects.DecimalValidation;
using FunctionLibrary;
using FunctionLibrary.Dialogs;
using Graphics;
using Kernel.AppClient;
using Kernel.Clients;
using Kernel.Helpers;
using Kernel.License;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.ProjectInfo;
using LanguageEditor.DockableWindows;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using OutputTabs;
using RuleBasedSystemEditor.Controls;
using Suite.Controls;
using Suite.DockableWindows;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TagsEditor;
using TagsEditor.DockableWindow;
using WPFHelpers;
using WPFHelpers.Dialogs;
using WPFHelpers.Json;
using Timer = System.Threading.Timer;

namespace Suite
{
	/// <summary>
	/// Interaction logic for Main.xaml
	/// </summary>
	/// 
	public partial class Main : RibbonWindow, IViewContainer, System.ComponentModel.INotifyPropertyChanged
	{
#region Main Form classes
		/// <summary>
		/// Visible when either PageVisibility or LogVisibility is anything other than Collapsed, so
		/// Hidden counts as shown; both start Collapsed in the constructor, so the button starts
		/// hidden.
		/// </summary>
		public System.Windows.Visibility CancelSaveHTMLValidateVisibility
		{
			get
			{
				if (PageVisibility != System.Windows.Visibility.Collapsed || LogVisibility != System.Windows.Visibility.Collapsed)
				{
					return System.Windows.Visibility.Visible;
				}
				return System.Windows.Visibility.Collapsed;
			}
		}

		public Main()
		{
			TagsClient = new TagsClientEngine(Kernel.Tag.TagEventType.AnyOpcQualityValue);
			PropertyDock = new PropertyViewDock();
			OutputDockPanel = new OutputDock();
			BuildDockPanel = new BuildDock();
			LogDockPanel = new LogDock();
			FindDockPanel = new FindDock();
			Editors = new Dictionary<string, Editors.IEditor>();
			FileWatchers = new List<System.IO.FileSystemWatcher>();
			PendingTagFiles = new List<string>();


			customToolBarBrush = -1;
			PageVisibility = System.Windows.Visibility.Collapsed;
			TotalTags = -1;
			ToolbarVisibility = System.Windows.Visibility.Collapsed;
			LogVisibility = System.Windows.Visibility.Collapsed;
			ColumnCount = -1;
			RowCount = -1;
			WindowSizeHistory = new List<System.Windows.Size>();
			HasValidationErrors = true;
			StartupStopwatch = new Stopwatch();
			DecimalValidator = new DecimalValidation();
			// Captures the dispatcher of the thread running the constructor; the timer callbacks
			// created below run on thread-pool threads, not this one.
			UiDispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
			// Runs before InitializeComponent and may clear the LastProject setting, which is read
			// again into project further down this constructor.
			ShowDemoWindowIfNeeded();
			LanguageHelper.RegisterUpdateLanguageDictionary(UpdateLanguageDictionary);
			LanguageHelper.RegisterGetLanguageValue(GetLanguageValue);
			LanguageHelper.RegisterGetLanguagesDictionaries(GetLanguagesDictionaries);
			LanguageHelper.RegisterGetLanguageTranslation(GetLanguageTranslation);
			Communication.RegisterOnGetCurrentWindow(GetCurrentWindow);
			ProjectSettingsHandler.RegisterProjectSettingsStarted(ClearDumpAndLogFiles);
			GView.RegisterUpdateImagesFolder(OnUpdateImagesFolder);
			// The skin dictionary is merged before InitializeComponent so resources referenced
			// while the XAML loads can resolve against it.
			Resources.MergedDictionaries.Add(PopularApplicationSkins.Office2007Silver);
			// Creates the XAML-named controls; every later use of btCancelSaveHTMLValidate,
			// cmbFontFamily, the m_oRibbonTab fields, Flags and the language and skin toggles
			// depends on this call having run.
			InitializeComponent();
			ConfigSuite.StartupScreen.StartupScreen.refresh += new ConfigSuite.StartupScreen.StartupScreen.Refresh(SelectStartupScreenByText);
			TDocument.SaveMTVTagEvent += TDocument_SaveMTVTagEvent;
			TView.CanSaveDataTypeEvent += TView_CanSaveDataTypeEvent;
			TView.AlarmViewGridVisibilityChanged += OnAlarmViewGridVisibilityChanged;
			GView.ClearReferenceEvent += Main_ClearReferenceControl;
			StudioTreeView.OpenProjectEvent += MyTree_FileSelected;
			AbstractDocument.RegisterRenameDocument(OnDocumentRenamed);
			treeViewDock = new TreeViewDock();
			DockableContent.DockStateChangedEvent += TDock_DockStateChanged;
			MessageData.OutputShowEvent += MessageData_FormShownEvent;
			MessageData.RuntimeLoggerShowEvent += LoggerData_FormShownEvent;
			btCancelSaveHTMLValidate.Click += CancelSaveHTMLValidate_Click;
			// MyTree is taken from the tree dock created above; the tree and GView both report
			// HTML-document saving to the same start and update handlers.
			MyTree = treeViewDock.Tree;
			MyTree.RegisterOnStartSaveHTMLDocs(StartSaveHtmlDocs);
			MyTree.RegisterOnUpdateSaveHTMLDocs(UpdateSaveHtmlDocs);
			GView.RegisterOnStartSaveHTMLDocs(StartSaveHtmlDocs);
			GView.RegisterOnUpdateSaveHTMLDocs(UpdateSaveHtmlDocs);

			logicalTreeViewDock = new LogicalTreeViewDock();
			// Without an engineering license the whole ribbon is disabled, but the rest of the
			// window is still set up.
			if(!LicenseInfo.CheckEngineeringLicense())
			{
				SetRibbonEnabled(false);
			}

			// Each alias property holds whichever XAML tab is assigned to it, not the tab its name
			// suggests; for example StartRibbonTab holds m_oRibbonTabGraphics, so check the
			// right-hand field before changing one.
			PropertiesSection = PropertyDock.Properties;
			ApplicationRibbonTab = m_oRibbonTabDataTypes;
			StartRibbonTab = m_oRibbonTabGraphics;
			ConfigRibbonTab = m_oRibbonTabOPC;
			RibbonTabRuntimeSection = m_oRibbonTabRuntime;
			DisplayRibbonTab = m_oRibbonTabBuild;
			ExtraRibbonTab = m_oRibbonTabScripts;
			MonitorRibbonTab = m_oRibbonTabUserFunction;
			DiagnosticsRibbonTab = m_oRibbonTabTags;
			NetworkRibbonTab = m_oRibbonTabTagsGroup;
			AssetsRibbonTab = m_oRibbonTabEvents;
			ScriptingRibbonTab = m_oRibbonTabPI;
			MaintenanceRibbonTab = m_oRibbonTabRecipe;
			IntegrationRibbonTab = m_oRibbonTabLanguage;
			LayoutRibbonTab = m_oRibbonTabDriver;
			m_oRibbonTabOpcUaSection = m_oRibbonTabOpcUa;
			ControlRibbonTab = m_oRibbonTabReports;
			StorageRibbonTab = m_oRibbonTabAlarms;
			SupportRibbonTab = m_oRibbonTabTunneling;
			UtilityRibbonTab = m_oRibbonTabHistory;
			HelpRibbonTab = m_oRibbonTabImages;
			m_oRibbonTabRbsSection = m_oRibbonTabRbs;

			// Registers this window as the application's main window. Closing of both document and
			// dockable content goes to OnDocumentClosing, and both tab selection and dock-manager
			// selection go to OnActiveViewChanged.
			System.Windows.Application.Current.MainWindow = this;
			DocumentContent.OnCloseDocument += OnDocumentClosing;
			DockableContent.OnCloseDocument += OnDocumentClosing;
			DocumentPane.OnTabSelectionChanged += OnActiveViewChanged;
			dockManager.RegisterOnDocumentSelected(OnActiveViewChanged);
			dockManager.ActiveContentChanged += OnDockActivated;
			this.Loaded += OnWindowLoaded;
			StudioTreeNode.CheckOpenGraphicsBeforeRenameEvent += ConfirmSaveGraphicDocuments;
			StudioTreeNode.RenameTitleViewEvent += OnNodeRenamed;
			StudioTreeNode.TurnNameEvent += NotifyNodeChanged;
			StudioTreeNode.UpdateGraphicsControlsEvent += StudioTreeNode_UpdateGraphicsControlsEvent;
			cmbFontFamily.GotFocus += OnFontFamilyGotFocus;
			cmbFontFamily.LostFocus += OnFontFamilyLostFocus;
			InitDictionaries();
			ViewDocChangedHandler = new ViewDocChangedDelegate(HandleNoOpMessage);
			ViewDocDeletedHandler = new ViewDocDeletedDelegate(HandleSelectedCategory);
			StudioTreeNode.updateSplashDelegate += new StudioTreeNode.UpdateSplash(UpdateSplash);
			Title = "QUAMELIN SmartView " + ConfigSuite.Configuration.Version.JalleTixVersion;
			if (LicenseInfo.Educational)
			{
				Title += " " + ConfigSuite.Internationalization.StringTable.EducationalLicense;
			}
			// UriSource must be set between BeginInit and EndInit for the image to load from it;
			// the same image serves as both the small and the large menu icon.
			var image = new BitmapImage();
			image.BeginInit();
			image.UriSource = new Uri("pack://application:,,,/Suite;component/Icons/Quamelin_small.ico");
			image.EndInit();
			ApplicationMenuCommand.SmallImageSource = image;
			ApplicationMenuCommand.LargeImageSource = image;

			// Three System.Threading timers, given as due time then period in milliseconds:
			// 100/100, 1000/2500 and 10000/5000. Their callbacks run on pool threads, not on
			// UiDispatcher.
			vrtLabelWarning = new System.Threading.Timer(OnPollingTick, null, 100, 100);
			SplashCloseTimer = new System.Threading.Timer(UpdateVRTNavigationBar, null, 1000, 2500);
			TagRefreshTimer = new System.Threading.Timer(UpdateVrtTreeViewSearchForDeletedNodes, null, 10000, 5000);
			StartAsyncInitialization();
			Kernel.Tag.TagManager.RegisterOnUDTRenamed(TagManager_OnUDTRenamed);
			Kernel.Tag.TagManager.RegisterOnUDTFolderRenamed(TagManager_OnUDTFolderRenamed);
			Kernel.Tag.TagManager.RegisterOnUDTChanged(TagManager_OnUDTChanged);
			Kernel.Tag.TagManager.RegisterOnUDTDeleted(TagManager_OnUDTDeleted);
			// UDT deletion and UDT folder deletion share the same handler,
			// TagManager_OnUDTDeleted.
			Kernel.Tag.TagManager.RegisterOnUDTFolderDeleted(TagManager_OnUDTDeleted);
			Kernel.Tag.TagManager.RegisterOnUDTDeleteDlg(TagManager_OnUDTDeleteDlg);
			Kernel.Tag.TagManager.RegisterOnUDTFolderDeleteDlg(TagManager_OnUDTFolderDeleteDlg);
			Kernel.Tag.TagManager.RegisterOnTagManagerReloading(TagManager_OnTagManagerReloading);
			WPFHelpers.Controls.ImagesBrowser.AddNewImage += new WPFHelpers.Controls.AddNewImageDelegate(NotifyFileChanged);
			StudioTreeView.UpdateDocNameHandler += StudioTreeView_UpdateDocNameHandler;
			ImportFunctionLib.UpdateViewsEvent += InvokeOnUiThread;
			FunctionLibrary.FunctionLibraryManager.UpdateValidatingProgressBarEvent += UpdateValidating_Event;
			FunctionLibrary.FunctionLibraryView.UpdateValidatingProgressBarEvent += UpdateValidating_Event;
			GView.UnCheckRibbonEvent += new GView.UnCheckRibbon(OnUnCheckRibbonEvent);
			TagsGrid.UpdateLogicalTreeEvent += new TagsGrid.UpdateLogicalTree(OnUpdateLogicalTreeEvent);
			ExpressionBox.RegisterOnValidateTagExpression(ValidateExpression);
			GLogic.ValidateCodeEvent += new ValidateCodeHandler(ValidateCode);
			EventsEditor.Controls.EventExpressionWrapper.ValidateCodeEvent += ValidateEventCode;
			RulesView.RegisterRbsRuleViewSwitchMode(RulesView_RbsRuleViewSwitchMode);
			LogicDlg.ValidateCodeEvent += ValidateCode;
			Graphics.Objects.Properties.BrushControl.DynImageConfig.ExpressionBox_ValidateExpressionEvent += ExpressionBox_ValidateExpressionEvent;
			Graphics.Objects.Properties.BrushControl.DynConfig.ExpressionBox_ValidateExpressionEvent += ExpressionBox_ValidateExpressionEvent;
			this.PreviewKeyDown += this.OnWindowKeyDown;
			// Four language entries in this fixed order: Deutsch, English, Français, Português.
			ComboBoxItems = new List<ComboBoxItem>();
			ComboBoxItem item = new ComboBoxItem { Content = "Deutsch" };
			ComboBoxItems.Add(item);
			item = new ComboBoxItem { Content = "English" };
			ComboBoxItems.Add(item);
			item = new ComboBoxItem { Content = "Français" };
			ComboBoxItems.Add(item);
			item = new ComboBoxItem { Content = "Português" };
			ComboBoxItems.Add(item);
			// Flags turns Red when IsRunning is not true. When running, it is Blue only if the app
			// is redundant and the master listener reports Running; otherwise it is LawnGreen. The
			// listener helper is created once, on first need.
			if (IsRunning == true)
			{
				if (ProjectSettingsHandler.IsAppRedundant)
				{
					if (MasterListenerHelper == null)
					{
						MasterListenerHelper = new MasterListenerClientHelper(NetworkHelper.LocalIPAddress);
					}
					if (MasterListenerHelper.ServerStatus(10000) == RedundancyHelper.StatusOfServer.Running)
					{
						Flags.Fill = System.Windows.Media.Brushes.Blue;
					}
					else
					{
						Flags.Fill = System.Windows.Media.Brushes.LawnGreen;
					}
				}
				else
				{
					Flags.Fill = System.Windows.Media.Brushes.LawnGreen;
				}

				// Only a NullReferenceException from reopening the last project is caught and
				// shown to the user; any other exception leaves the constructor.
				try
				{
					LoadLastProjectOpened();
				}
				catch (NullReferenceException ex)
				{
					CustomMessageBox.Show(ex.Message, ConfigSuite.Internationalization.StringTable.Main_FailedToFindLastProject_Caption);
				}
			}
			else
			{
				Flags.Fill = System.Windows.Media.Brushes.Red;
			}

			// TagPicker, the logical library compiler and Logger all get the active view through
			// the same GetActiveViewReference callback.
			TagPicker.RegisterOnGetActiveViewReference(GetActiveViewReference);
			LogicalLibraryCompiler.RegisterOnGetActiveViewReference(GetActiveViewReference);
			Logger.RegisterOnGetActiveViewReference(GetActiveViewReference);

			DecimalValidator.RegisterOnPropertyChaged(OnDecimalValidationPropertyChanged);
			// Matches exact culture names only, so "pt-PT" or "fr-CA" fall through to English.
			if (CultureInfo.CurrentCulture.Name == "pt-BR")
			{
				Portugues.IsChecked = true;
			}
			else if (CultureInfo.CurrentCulture.Name == "fr-FR")
			{
				Francais.IsChecked = true;
			}
			else if (CultureInfo.CurrentCulture.Name == "de-DE")
			{
				Deutsch.IsChecked = true;
			}
			else
			{
				English.IsChecked = true;
			}
			// A null, empty or "0" SkinValue selects Default; any other value, such as "1",
			// selects Alternative.
			string skinValue = Config.GetConfigurationValue("SkinValue");
			if (string.IsNullOrEmpty(skinValue) || skinValue == "0")
			{
				Default.IsChecked = true;
			}
			else
			{
				Alternative.IsChecked = true;
			}
			WPFHelper.OpenNewView += OpenViewHandler;
			WPFHelpers.Utils.Events.RegisterGetSelectedPGInstance(GetSelectedPropertyGridInstance);
			Communication.openDocumentFromCommunicationEvent += OnOpenDocumentRequested;
			project = ConfigSuite.Configuration.Config.GetConfigurationValue("LastProject");
			// Blocked: CheckLicenseCallback with state false, first after 300000 ms (5 minutes),
			// then every 5 minutes. Evaluation or DemoExpired with an expiry date: a timer aimed
			// at the expiry. With no expiry date, no timer is created.
			if (LicenseApi.LicenseStatus == LicenseApi.Status.Blocked)
			{
				AutoSaveTimer = new Timer(CheckLicenseCallback, false, 300000, 300000);
			}
			else if (LicenseApi.LicenseStatus == LicenseApi.Status.Evaluation || LicenseApi.LicenseStatus == LicenseApi.Status.DemoExpired)
			{
				if (LicenseApi.ExpirationDate != null)
				{
					DateTime date = LicenseApi.ExpirationDate.Value;
					TimeSpan remainingTime = date.Subtract(DateTime.Now);
					// A timer due time cannot exceed int.MaxValue milliseconds, about 24.8 days,
					// so a later expiry first waits that long in WaitLicenseCallback.
					if (remainingTime.TotalMilliseconds > int.MaxValue)
					{
						AutoSaveTimer = new Timer(WaitLicenseCallback, true, int.MaxValue, 300000);
					}
					else
					{
						// Example: 2 hours left gives a due time of 7,200,000 ms, then a check
						// every second. An expiry already past gives a negative value, clamped to
						// 0, so the check fires at once.
						AutoSaveTimer = new Timer(CheckLicenseCallback, true, (int)Math.Max(0, remainingTime.TotalMilliseconds), 1000);
					}
				}
			}
			OutputTabs.LogWindow.RegisterUpdateRuntimeLoggerEvent(UpdateRuntimeLogger);

			// Watches the "Language" property of appsettings.json in the install folder and calls
			// OnLanguageValueChanged when it changes.
			string path = Paths.InstallPath + "\\appsettings.json";
			JsonMonitor = new JsonPropertyMonitor(path, "Language");
			JsonMonitor.JsonPropertyChanged += OnLanguageValueChanged;

		}

		/// <summary>
		/// The tags ribbon group is shown exactly when the alarm view grid is not Visible.
		/// </summary>
		private void OnAlarmViewGridVisibilityChanged(System.Windows.Visibility visibility)
		{
			m_oRibbonGroupTags.Visibility = visibility == System.Windows.Visibility.Visible
				? System.Windows.Visibility.Collapsed
				: System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// GView's hook is registered before treeViewDock is created, so the null check skips
		/// folder updates that arrive earlier. Otherwise the tree's DocCreatedHandler is queued on
		/// its dispatcher rather than called directly.
		/// </summary>
		private void OnUpdateImagesFolder(string folder)
		{
			if (treeViewDock != null)
			{
				treeViewDock.Tree.Dispatcher.BeginInvoke(treeViewDock.Tree.DocCreatedHandler, new object[] { folder });
			}
		}

		/// <summary>
		/// Scheduled only from the constructor's branch that has already checked ExpirationDate for
		/// null. It disposes the firing timer, recomputes the remaining time and either re-arms
		/// itself or schedules CheckLicenseCallback with state true every 300000 ms. Example: 60
		/// days out waits about 24.8 days twice, then schedules the check for the remaining 10.4
		/// days.
		/// </summary>
		public void WaitLicenseCallback(object sender)
		{
			AutoSaveTimer.Dispose();
			DateTime date = LicenseApi.ExpirationDate.Value;
			TimeSpan remainingTime = date.Subtract(DateTime.Now);
			if (remainingTime.TotalMilliseconds > int.MaxValue)
			{
				AutoSaveTimer = new Timer(WaitLicenseCallback, true, int.MaxValue, 300000);
				return;
			}
			AutoSaveTimer = new Timer(CheckLicenseCallback, true, (int)Math.Max(0, remainingTime.TotalMilliseconds), 300000);
		}

		void OnFontFamilyLostFocus(object sender, RoutedEventArgs e)
		{
			// Pairs with OnFontFamilyGotFocus: the ribbon dock ignores the mouse wheel only while
			// the font family box has focus.
			m_oRibbonDock.DisableMouseWheel = false;
		}

		void OnFontFamilyGotFocus(object sender, RoutedEventArgs e)
		{
			m_oRibbonDock.DisableMouseWheel = true;
		}

		///<summary>
		///	Forces compiling logical scripts before any project opening, to eliminate performance delays.
		///</summary>
		private void CompileLogicalScripts()
		{
			// The compiler is disposed before the factory that created it.
			LogicalFactory logical = new LogicalFactory();
			ILogicalCompiler sourceCode = logical.CreateCompilerScript(false);
			sourceCode.Compile(true);
            sourceCode.Dispose();
			logical.Dispose();
		}

		/// <summary>
		/// Returns an empty dictionary, never null, when there is no language document or languages
		/// are disabled.
		/// </summary>
		private Dictionary<string, Dictionary<string, string>> GetLanguagesDictionaries()
		{
			LanguageEditor.LanguageDocument doc = LanguageEditor.LanguageEditor.GetLanguageDocument();
			if (doc == null || doc.IsLanguageEnabled == false)
				return new Dictionary<string, Dictionary<string, string>>();

			return doc.GetLanguagesDictionaries();
		}

		/// <summary>
		/// onlyApplicationLanguage true (GetLanguageValue) never logs and returns keyWord when the
		/// document is missing or disabled. When false (GetLanguageTranslation) it logs those
		/// cases. An explicit language is passed on even when languages are disabled.
		/// </summary>
		private string TranslateText(string keyWord, string language, string method, bool onlyApplicationLanguage)
		{
			bool writeLogger = !onlyApplicationLanguage;

			LanguageEditor.LanguageDocument doc = LanguageEditor.LanguageEditor.GetLanguageDocument();
			if (doc == null)
			{
				if (writeLogger)
					RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.WorkSpace, ConfigSuite.Internationalization.StringTable.SVApplications_GetTranslation_LanguageDocumentNotFound);
				return keyWord;
			}

			if (onlyApplicationLanguage == true && doc.IsLanguageEnabled == false)
			{
				return keyWord;
			}

			// An empty language resolves to the document's ApplicationLanguage. The disabled
			// branch is reached only with logging on, because the silent caller already returned
			// above.
			if (string.IsNullOrEmpty(language))
			{
				if (doc.IsLanguageEnabled == false)
				{
					RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.WorkSpace, ConfigSuite.Internationalization.StringTable.SVApplications_GetTranslation_TargetLanguageEmpty);
					return keyWord;
				}
				else
				{
					language = doc.ApplicationLanguage;
				}
			}
			return doc.GetTranslation(keyWord, language, method, writeLogger);
		}

		private string GetLanguageTranslation(string keyWord, string language = null, string method = null)
		{
			return TranslateText(keyWord, language, method, false);
		}

		private string GetLanguageValue(string keyWord)
		{
			return TranslateText(keyWord, null, null, true);
		}

		/// <summary>
		/// Null or empty languages are ignored. The document's dictionaries are updated first, then
		/// the Languages.lang view if it is open.
		/// </summary>
		private void UpdateLanguageDictionary(string language)
		{
			if (!(string.IsNullOrEmpty(language)))
			{
				LanguageEditor.LanguageDocument languageDoc = LanguageEditor.LanguageEditor.GetLanguageDocument();
				if (languageDoc != null)
				{
					languageDoc.UpdateDictionaries(language);
					LanguageDock window = IsViewOpened(Path.Combine(Paths.LanaguagePath, "Languages.lang")) as LanguageDock;
					if (window != null)
					{
						window.UpdateLanguageDictionary(language);
					}
				}
			}
		}

		private void ShowDemoWindowIfNeeded()
		{
			DemoDownloader downloader = new DemoDownloader();
			downloader.Owner = this;
			string lastDownloadedDemo = Config.GetConfigurationValue("LastDownloadedDemo");
			downloader.DemoDirectory = Paths.FormPath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "QUAMELIN SmartView");
			downloader.ProjectDirectory = Paths.FormPath(downloader.DemoDirectory, "QUAMELIN_SmartViewDemo4.1.5.0");
			// Acts whenever the recorded last download differs from the expected demo name. A
			// LastProject pointing at either spelling of the older demo project file is cleared,
			// and the progress display and the download both start as separate pool tasks.
			if (lastDownloadedDemo != "QUAMELIN_SmartViewDemo4.1.5.0")
			{
				string lastProject = Config.GetConfigurationValue("LastProject");
				if (!string.IsNullOrEmpty(lastProject))
				{
					string fileName = Path.GetFileName(lastProject);
					if (fileName == "QUAMELIN-SmartViewDemo.prj" || fileName == "QUAMELIN_SmartViewDemo.prj")
					{
						Config.SetConfigurationValue("LastProject", string.Empty);
					}
				}
				demoDownloadWindow = new Window
				{
					WindowStartupLocation = WindowStartupLocation.CenterScreen,
					Title = "QUAMELIN_SmartViewDemo4.1.5.0"
				};
				demoDownloadWindow.Closed += OnDemoWindowClosed;
				Task.Run(new Action(downloader.ShowDownloadProgress));
				Task.Run(new Action(downloader.DownloadAndExtractDemo));
			}
		}

		/// <summary>
		/// Dropping the reference lets other code tell by null that the demo window has been
		/// closed.
		/// </summary>
		private void OnDemoWindowClosed(object sender, EventArgs e)
		{
			demoDownloadWindow = null;
		}

		private void OnOpenDocumentRequested(string path)
		{
			this.OpenView(path);
		}

		/// <summary>
		/// A dialog hosted in a flyout or floating dock window is given this main window instead of
		/// that dock window.
		/// </summary>
		private System.Windows.Window GetCurrentWindow(object window)
		{
			System.Windows.Window p = WPFHelpers.WPFHelper.GetVisualParent<System.Windows.Window>(window as System.Windows.Media.Visual);
			// if current message box in docking system 
			if ((p is FlyoutPaneWindow) || (p is DockableFloatingWindow))
			{
				return this;
			}
			return p;
		}

		/// <summary>
		/// Returns null until PropertiesSection has been set in the constructor.
		/// </summary>
		private object GetSelectedPropertyGridInstance()
		{
			if (PropertiesSection != null)
			{
				return PropertiesSection.Properties;
			}
			return null;
		}

		/// <summary>
		/// Call this method to update the tag types shown on tags views
		/// </summary>
		public void UpdateCMBTagTypes()
		{
			// Refreshes tag types in every tags view currently open.
			foreach (TDock view in this.GetOpenedTDocks())
			{
				view.UpdateTagTypes();
			}
		}

		private void OnDecimalValidationPropertyChanged(object sender,
			System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateDecimalValidationText("NumberOfDecimals_TooltipDescription");
		}

		/// <summary>
		/// The timer state arrives as a boxed bool and is parsed from its text. When true, shutdown
		/// is requested and the timer disposed, yet execution still continues into the check below.
		/// </summary>
		public void CheckLicenseCallback(object sender)
		{
			bool control = false;
			if (sender != null)
			{
				bool.TryParse(sender.ToString(), out control);
			}
			if (control)
			{
				ShutdownOnLicenseFailure();
				if (AutoSaveTimer != null)
				{
					AutoSaveTimer.Dispose();
					AutoSaveTimer = null;
				}
			}

			// Status is forced to Unauthorized before the re-check; a tolerated failure restores
			// the previous status.
			LicenseApi.Status oldStatus = LicenseApi.LicenseStatus;
			LicenseApi.LicenseStatus = LicenseApi.Status.Unauthorized;
			LicenseApi.CheckLicenseWaiting();

			if (LicenseApi.CanExecuteQuamelinSmartView() == false)
			{
				// SavedWindowWidth counts consecutive failures: values 0 to 3 are tolerated and
				// the fifth failure shuts down. On the 5-minute Blocked timer that is about 25
				// minutes, and any success resets the count to 0.
				if (SavedWindowWidth < 4)
				{
					LicenseApi.LicenseStatus = oldStatus;
					SavedWindowWidth++;
					return;
				}

				ShutdownOnLicenseFailure();
				return;
			}

			SavedWindowWidth = 0;
		}

		/// <summary>
		/// Timer callbacks run on pool threads, so termination is run synchronously on the window's
		/// dispatcher.
		/// </summary>
		private void ShutdownOnLicenseFailure()
		{
			Dispatcher.Invoke(new Action(TerminateApplication));
		}

		/// <summary>
		/// Ignores its argument and ends the process at once with exit code 0.
		/// </summary>
		public void KillSuiteCallback(object sender)
		{
			Environment.Exit(0);
		}


#endregion Main Form classes
	}
}
