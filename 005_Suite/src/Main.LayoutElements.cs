/*
 * Declares the named WPF elements of the main ribbon window as internal fields, and wires them to
 * their event handlers in one method. The fields cover the ribbon tabs and groups, the project,
 * runtime and security settings controls, the report text-formatting commands, the graphics insert
 * toggles, the application menu, the status bar and the docking manager. ConnectLayoutEvents
 * dereferences many of these fields, so every one it touches must be assigned before it runs. It
 * only adds handlers with +=, so running it a second time would attach every handler again and
 * each event would then invoke its handler twice.
 */
using AvalonDock;
using Editors;
using Graphics.Objects.Properties.BrushControl;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using RibbonComboBox = Microsoft.Windows.Controls.Ribbon.RibbonComboBox;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Suite.Controls.RibbonControls;
using WPFHelpers.Controls;

namespace Suite
{
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        #region Layout Elements
        /// <summary>
        /// Typed as Main rather than Window. ConnectLayoutEvents sets it to this instance, so it
        /// stays null until that method has run.
        /// </summary>
        internal Main ribbonWindow;

        internal DockPanel oDockPanel;

        internal NoWheelRibbon m_oRibbonDock;

        internal RibbonTab m_oRibbonTabRuntime;

        internal RibbonTab m_oRibbonTabBuild;

        internal RibbonButton rbValidate;

        internal RibbonCheckBox rbChkDetailedValidtion;

        internal RibbonTab m_oRibbonTabView;

        internal RibbonToggleButton NavTree;

        internal RibbonToggleButton LogTree;

        internal RibbonToggleButton OutWindow;

        internal RibbonToggleButton LogWindow;

        internal RibbonToggleButton BuildWindow;

        internal RibbonToggleButton SerWindow;

        internal RibbonToggleButton ProWindow;

        internal RibbonButton Reset;

        internal RibbonTab m_oRibbonTabProjectSettings;

        internal RibbonComboBox cmbStartupScreen;

        internal RibbonCheckBox ckbShowScreensInTrayIcon;

        internal RibbonCheckBox ckbShowLanguagesInTrayIcon;

        internal RibbonCheckBox ckbSaveHTMLWithDocument;

        internal RibbonCheckBox ckbEventsFallThrough;

        internal RibbonComboBox cbTrendPointsMultipliers;

        internal RibbonCheckBox ckbIsFullScreen;

        /// <summary>
        /// SingleResolutionRadio and CustomResolutionRadio are paired with the cmbDefaultResolution
        /// combo and the stkCustomResolution width and height boxes that follow. Each radio has its
        /// own Checked handler in ConnectLayoutEvents.
        /// </summary>
        internal RadioButton SingleResolutionRadio;

        internal ComboBox cmbDefaultResolution;

        internal RadioButton CustomResolutionRadio;

        internal Grid stkCustomResolution;

        internal PhiTextBox txtResolutionWidth;

        internal PhiTextBox txtResolutionHeight;

        internal CheckBox cbUsingScalingModifier;

        /// <summary>
        /// The rMod radios are not wired in declaration order. rMod3 goes to
        /// OnScalingModifierDefaultChecked, rMod1 to OnDefaultModResolutionChecked and rMod2 to
        /// OnCustomModResolutionChecked. The numeric suffix does not tell which mode a radio
        /// selects.
        /// </summary>
        internal RadioButton rMod3;

        internal CheckBox keepAspectRatio;

        internal RadioButton rMod1;

        internal ComboBox cmbDefaultModResolution;

        internal RadioButton rMod2;

        internal Grid stkCustomModResolution;

        internal PhiTextBox txtModResolutionWidth;

        internal PhiTextBox txtModResolutionHeight;

        internal RibbonGroup DateTimeSettings;

        internal RibbonGroup Events;

        internal RibbonCheckBox chkSaveEventsToDisk;

        internal RibbonCheckBox chkNeverDeleteEventsHistory;

        internal RibbonTextBox txtDaysToKeepEvents;

        internal ComboBox cbSaveType;

        internal Label lConn;

        internal ComboBox cbConnItem;

        internal RibbonGroup Settings;

        internal BasicColorPicker oBasicColors;

        internal PhiTextBox txtExportSeparator;

        internal RibbonGroup opcServer;

        internal RibbonGroup Numbers;

        internal PhiTextBox txtNumberOfDecimals;

        internal RibbonGroup rbRuntime;

        internal PhiTextBox txtTimeoutWebViewer;

        internal RibbonGroup Viewer;

        internal PhiTextBox txtPort;

        internal PhiTextBox txtRefreshRate;

        internal RibbonCheckBox ckbKioskMode;

        internal ComboBox cbKioskLanguage;

        internal RibbonGroup Web;

        internal PhiTextBox txtWebPort;

        internal PhiTextBox txtRefreshRateWeb;

        internal RadioButton rbTagServerLocal;

        internal RadioButton rbTagServerRemote;

        internal CheckBox httpsCheckbox;

        internal StackPanel httpsOptions;

        /// <summary>
        /// PasswordBox.Password is not a dependency property, so it cannot be data-bound. Changes
        /// here reach the rest of the window only through the PasswordChanged subscription in
        /// ConnectLayoutEvents.
        /// </summary>
        internal PasswordBox pfxPassword;

        internal RibbonGroup AddScriptReference;

        internal RibbonGroup DataBaseConnections;

        internal RibbonGroup Notifications;

        internal RibbonGroup Tags;

        internal ComboBox cbEngineeringNumberOfTags;

        internal RibbonGroup RemoteTools;

        internal RibbonGroup Redundancy;

        internal PhiTextBox txtServer1;

        internal PhiTextBox txtServer2;

        internal RibbonGroup BackupProject;

        internal RibbonGroup AlarmsConfig;

        internal RibbonGroup Drivers;

        internal RibbonTab m_oRibbonTabSecurity;

        internal RibbonGroup m_oRibbonGroupProjectSettings;

        internal RibbonComboBox cbIntialUser;

        internal RibbonCheckBox ckbSecurityOff;

        internal RibbonCheckBox ckbEngineeringSecurity;

        internal TextBlock tbEngineeringSecurity;

        internal RibbonTab m_oRibbonTabEdit;

        internal TagFinder m_oTagFinder;

        internal RibbonTab m_oRibbonTabLicense;

        internal RibbonTab m_oRibbonTabTags;

        internal RibbonGroup m_oRibbonGroupTags;

        internal RibbonTab m_oRibbonTabTagsGroup;

        internal RibbonGroup m_oRibbonGroupTagsGroup;

        internal RibbonButton rbImportTagsGroup;

        internal RibbonButton rbExportTagsGroup;

        internal RibbonTab m_oRibbonTabAlarms;

        internal RibbonGroup m_oRibbonGroupAlarms;

        internal RibbonTab m_oRibbonTabEvents;

        internal RibbonGroup m_oRibbonGroupEvents;

        internal RibbonButton rbImportTriggers;

        internal RibbonButton rbExportTriggers;

        internal RibbonTab m_oRibbonTabPI;

        internal RibbonGroup m_oRibbonGroupPI;

        internal RibbonButton rbInsertPIITem;

        internal RibbonButton rbRemovePIITem;

        internal RibbonTab m_oRibbonTabDriver;

        internal RibbonGroup m_oRibbonGroupDriver;

        internal RibbonButton rbRemoveDriverITem;

        internal RibbonGroup m_oRibbonGroupTagIntegration;

        internal RibbonButton rbDriverTagIntegration;

        internal RibbonTab m_oRibbonTabOpcUa;

        internal RibbonGroup m_oRibbonGroupOpcUaTagIntegration;

        internal RibbonButton rbOpcUaTagIntegration;

        internal RibbonTab m_oRibbonTabRecipe;

        internal RibbonGroup m_oRibbonGroupRecipe;

        internal RibbonButton rbImport;

        internal RibbonButton rbExport;

        internal RibbonTab m_oRibbonTabLanguage;

        internal RibbonGroup m_oRibbonGroupLanguage;

        internal RibbonButton rbInsertLanguage;

        internal RibbonButton rbRemoveLanguage;

        internal RibbonButton rbImportLanguage;

        internal RibbonButton rbExportLanguage;

        internal RibbonTab m_oRibbonTabReports;

        internal RibbonGroup m_oRibbonGroupReportsChartCommands;

        internal RibbonGroup m_oRibbonGroupReportsTableCommands;

        internal RibbonGroup m_oRibbonGroupReportsDataGridCommands;

        internal RibbonGroup m_oRibbonGroupReportsImageCommands;

        internal RibbonGroup m_oRibbonGroupReportsRTBCommands;

        internal RibbonToggleButton SetBold;

        internal RibbonToggleButton SetItalic;

        internal RibbonToggleButton SetUnderline;

        internal RibbonButton AlignLeft;

        internal RibbonButton AlignCenter;

        internal RibbonButton AlignRight;

        internal RibbonToggleButton SetBullets;

        internal RibbonToggleButton SetNumbering;

        internal RibbonComboBox cmbFontFamily;

        internal RibbonComboBox cmbFontSize;

        internal RibbonButton rb_FontColor;

        internal RibbonTab m_oRibbonTabDataTypes;

        internal RibbonGroup m_oRibbonGroupDataTypes;

        internal RibbonTab m_oRibbonTabGraphics;

        internal RibbonGroup m_oRibbonGroupGraphicsObjBasicos;

        internal RibbonToggleButton InsBitmap;

        internal RibbonToggleButton InsButton;

        internal RibbonToggleButton InsChBox;

        internal RibbonToggleButton InsCbBox;

        internal RibbonToggleButton InsLabel;

        internal RibbonToggleButton InsRdButton;

        internal RibbonToggleButton InsEdBox;

        internal RibbonToggleButton insSymbol;

        internal RibbonToggleButton InsSlider;

        internal RibbonToggleButton InsListBox;

        internal RibbonGroup m_oRibbonGroupGraphicsObjGeometricos;

        internal RibbonToggleButton insRect;

        internal RibbonToggleButton insPolygon;

        internal RibbonToggleButton insLine;

        internal RibbonToggleButton insEllipse;

        internal RibbonToggleButton insPolLine;

        internal RibbonGroup m_oRibbonGroupGraphicsObjInterface;

        internal RibbonToggleButton insGrpBox;

        internal RibbonToggleButton insGrpScr;

        internal RibbonToggleButton insMenu;

        internal RibbonToggleButton insTab;

        internal RibbonGroup m_oRibbonGroupGraphicsObjAvancados;

        internal RibbonToggleButton insNetControl;

        internal RibbonToggleButton insAlarm;

        internal RibbonToggleButton insMTV;

        internal RibbonToggleButton insTrendScottPlot;

        internal RibbonToggleButton insMatrixGrid;

        internal RibbonToggleButton insUserObject;

        internal RibbonToggleButton insDataGrid;

        internal RibbonToggleButton insDashboard;

        internal RibbonToggleButton insVideoPlayer;

        internal RibbonToggleButton InsBrowser;

        internal RibbonToggleButton InsDateTimePicker;

        internal RibbonToggleButton InsSmartMessage;

        internal RibbonGroup m_oRibbonGroupGraphicsObjGraficos;

        internal RibbonToggleButton InsBarGraph;

        internal RibbonToggleButton InsScatterGraph;

        internal RibbonToggleButton InsPieGraph;

        internal RibbonGroup m_oRibbonGroupGraphicsAgrupamento;

        internal RibbonGroup m_oRibbonGroupResizeTools;

        internal RibbonGroup m_oRibbonGroupGraphicsZIndexTools;

        internal RibbonGroup m_oRibbonGroupGraphicsAlignTools;

        internal RibbonGroup m_oRibbonGroupGraphicsSpacingTools;

        internal RibbonTab m_oRibbonTabOPC;

        internal RibbonGroup m_oRibbonGroupOPC;

        internal RibbonTab m_oRibbonTabUserFunction;

        internal RibbonGroup m_oRibbonGroupUserFunction;

        internal RibbonButton rbImportUserFunction;

        internal RibbonButton rbExportUserFunction;

        internal RibbonTab m_oRibbonTabScripts;

        internal RibbonGroup m_oRibbonGroupScripts;

        internal RibbonTab m_oRibbonTabTunneling;

        internal RibbonGroup m_oRibbonGroupTunneling;

        internal RibbonTab m_oRibbonTabHistory;

        internal RibbonGroup m_oRibbonGroupHistory;

        internal RibbonTab m_oRibbonTabImages;

        internal RibbonGroup m_oRibbonGroupImages;

        internal RibbonTab m_oRibbonTabResources;

        internal Ellipse eCpuUsage;

        internal ProgressBar pbCpuUsage;

        internal Ellipse eMemoryUsage;

        internal ProgressBar pbMemoryUsage;

        internal RibbonTab m_oRibbonTabRbs;

        internal RibbonGroup m_oRibbonGroupRbsReuse;

        internal RibbonGroup m_oRibbonGroupRbsFact;

        internal RibbonGroup m_oRibbonGroupRbsAssertion;

        internal RibbonGroup m_oRibbonGroupRbsRules;

        /// <summary>
        /// Its ItemsSource is bound in code, not markup, to the RecentFiles property of this
        /// window. Picking an entry raises MostRecentFileSelected, which ConnectLayoutEvents routes
        /// to RecentOpen_MostRecentFileSelected.
        /// </summary>
        internal RibbonHighlightingList lstRecentItems;

        internal RibbonCommand ApplicationMenuCommand;

        internal RibbonApplicationMenuItem Skin;

        internal RibbonApplicationMenuItem Default;

        internal RibbonApplicationMenuItem Alternative;

        internal RibbonApplicationMenuItem Languages;

        internal RibbonApplicationMenuItem Deutsch;

        internal RibbonApplicationMenuItem English;

        internal RibbonApplicationMenuItem Francais;

        internal RibbonApplicationMenuItem Portugues;

        internal RibbonApplicationMenuItem AlwaysRunAsAdminMenuItem;

        internal RibbonQuickAccessToolBar quickAccessToolBar;

        internal Ellipse Flags;

        internal RibbonButton Undo;

        internal RibbonButton Redo;

        internal StatusBar stb_main;

        internal Label lblDescriptionSaveHTMLDocs;

        internal ProgressBar prgBarSaveHTMLDocs;

        internal Label lblDescriptionValidating;

        internal ProgressBar prgBarValidating;

        internal Button btCancelSaveHTMLValidate;

        internal Label lblDescriptionFindTags;

        internal ProgressBar prgBarFindTags;

        /// <summary>
        /// Its Loaded event, not the window's, is the one that triggers OnWindowLoaded2. That
        /// handler therefore runs once the docking manager has loaded, not during
        /// ConnectLayoutEvents.
        /// </summary>
        internal DockingManager dockManager;
        #endregion

        #region Layout Events
        /// <summary>
        /// Hooks the window and its named layout elements to their handlers
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // Stored first so that code reaching the window through ribbonWindow sees this same
            // instance. Handlers attached below can also rely on it being set.
            ribbonWindow = this;
            // Closing is raised before the window closes, and its CancelEventArgs lets
            // OnWindowClosing cancel the close. Closed is raised only after a close that was not
            // cancelled. So OnApplicationExit never runs for a close that OnWindowClosing stopped.
            SizeChanged += OnWindowSizeChanged;
            Closed += OnApplicationExit;
            Closing += OnWindowClosing;

            // Six combo boxes share the same OnRibbonMouseEnter, OnRibbonMouseLeave and
            // OnComboBoxMouseWheel trio: cmbStartupScreen, cmbDefaultResolution,
            // cmbDefaultModResolution, cbSaveType, cbConnItem and cbIntialUser. A change to those
            // handlers affects all six. MouseWheel bubbles, so the handler runs only if nothing
            // inside the combo has already marked the wheel event handled.
            cmbStartupScreen.MouseWheel += OnComboBoxMouseWheel;
            cmbStartupScreen.MouseEnter += OnRibbonMouseEnter;
            cmbStartupScreen.MouseLeave += OnRibbonMouseLeave;

            // Checked is raised only when a radio button becomes checked, never when it is
            // unchecked. Choosing the custom option therefore runs OnCustomResolutionChecked
            // alone, with no call to OnDefaultResolutionChecked for the radio that was cleared.
            SingleResolutionRadio.Checked += OnDefaultResolutionChecked;

            cmbDefaultResolution.MouseEnter += OnRibbonMouseEnter;
            cmbDefaultResolution.MouseLeave += OnRibbonMouseLeave;
            cmbDefaultResolution.MouseWheel += OnComboBoxMouseWheel;

            CustomResolutionRadio.Checked += OnCustomResolutionChecked;

            // Validation.ErrorEvent is a routed attached event, so it is subscribed with
            // AddHandler rather than +=. WPF raises it for a binding only when that binding sets
            // NotifyOnValidationError. OnTextBoxValidationError is shared by all four resolution
            // boxes and must tell them apart by the event source.
            txtResolutionWidth.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnTextBoxValidationError));
            // PreviewTextInput tunnels before the typed text is inserted, so a handler here can
            // stop a keystroke by marking it handled. Each of the four resolution boxes has its
            // own handler method: RejectNonDigitTyping, RejectNonDigitKeystroke,
            // RejectNonDigitText and RejectNonDigitChars. A change to the accepted characters has
            // to be made in each of them.
            txtResolutionWidth.PreviewTextInput += RejectNonDigitTyping;

            txtResolutionHeight.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnTextBoxValidationError));
            txtResolutionHeight.PreviewTextInput += RejectNonDigitKeystroke;

            rMod3.Checked += OnScalingModifierDefaultChecked;
            rMod1.Checked += OnDefaultModResolutionChecked;

            cmbDefaultModResolution.MouseEnter += OnRibbonMouseEnter;
            cmbDefaultModResolution.MouseLeave += OnRibbonMouseLeave;
            cmbDefaultModResolution.MouseWheel += OnComboBoxMouseWheel;

            rMod2.Checked += OnCustomModResolutionChecked;

            txtModResolutionWidth.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnTextBoxValidationError));
            txtModResolutionWidth.PreviewTextInput += RejectNonDigitText;

            txtModResolutionHeight.AddHandler(Validation.ErrorEvent, new EventHandler<ValidationErrorEventArgs>(OnTextBoxValidationError));
            txtModResolutionHeight.PreviewTextInput += RejectNonDigitChars;

            // txtDaysToKeepEvents is a RibbonTextBox rather than a PhiTextBox. It gets a keystroke
            // filter only, with no Validation.ErrorEvent handler.
            txtDaysToKeepEvents.PreviewTextInput += RejectNonDigitEntry;

            // SelectionChanged is raised for programmatic selection changes as well as user picks.
            // OnConnectionTypeChanged can therefore also run while settings are being loaded into
            // cbSaveType.
            cbSaveType.SelectionChanged += OnConnectionTypeChanged;
            cbSaveType.MouseEnter += OnRibbonMouseEnter;
            cbSaveType.MouseLeave += OnRibbonMouseLeave;
            cbSaveType.MouseWheel += OnComboBoxMouseWheel;

            cbConnItem.MouseEnter += OnRibbonMouseEnter;
            cbConnItem.MouseLeave += OnRibbonMouseLeave;
            cbConnItem.MouseWheel += OnComboBoxMouseWheel;

            // txtNumberOfDecimals gets yet another separate digit filter, RejectNonDigitInput. It
            // is distinct from the five used by the resolution and days boxes.
            txtNumberOfDecimals.PreviewTextInput += RejectNonDigitInput;

            // The runtime viewer boxes and the web boxes use different methods. txtPort uses
            // ValidateUShortText while txtWebPort uses ValidateUShortInput. txtRefreshRate uses
            // ValidateTenThousandInput while txtRefreshRateWeb uses OnTagPreviewTextInput.
            // Changing the rule for a port or refresh rate means editing the handler bound to that
            // specific box.
            txtPort.PreviewTextInput += ValidateUShortText;
            txtRefreshRate.PreviewTextInput += ValidateTenThousandInput;

            // cbKioskLanguage does not use the shared combo trio. It takes its mouse enter and
            // leave handling from OnRibbonGroupMouseEnter and OnRibbonGroupMouseLeave, and its
            // wheel handling from OnFontComboBoxMouseWheel. Edits to the shared trio do not reach
            // it.
            cbKioskLanguage.MouseEnter += OnRibbonGroupMouseEnter;
            cbKioskLanguage.MouseLeave += OnRibbonGroupMouseLeave;
            cbKioskLanguage.MouseWheel += OnFontComboBoxMouseWheel;

            txtWebPort.PreviewTextInput += ValidateUShortInput;
            txtRefreshRateWeb.PreviewTextInput += OnTagPreviewTextInput;

            // Both tag server radios share rbButtonChange. Since Checked fires only for the radio
            // becoming checked, each switch calls the handler once, with the newly chosen radio as
            // sender.
            rbTagServerLocal.Checked += rbButtonChange;
            rbTagServerRemote.Checked += rbButtonChange;

            // The handler runs on every character added or removed. Anything it derives from
            // pfxPassword.Password is recomputed per keystroke.
            pfxPassword.PasswordChanged += OnPfxPasswordChanged;

            cbIntialUser.MouseEnter += OnRibbonMouseEnter;
            cbIntialUser.MouseLeave += OnRibbonMouseLeave;
            cbIntialUser.MouseWheel += OnComboBoxMouseWheel;

            // Click is used instead of Checked and Unchecked. ConfigureEngineeringAccess therefore
            // runs when the user toggles the box in either direction. It does not run when
            // IsChecked is set from code, for example while loading project settings.
            ckbEngineeringSecurity.Click += ConfigureEngineeringAccess;

            // Loaded can be raised more than once when an element leaves and re-enters the visual
            // tree. UpdateFontFamilyBox and UpdateFontSizeBox may therefore run repeatedly, not
            // just at startup. SelectionChanged, in turn, also fires for any selection those
            // methods set.
            cmbFontFamily.SelectionChanged += OnFontFamilyChanged;
            cmbFontFamily.Loaded += UpdateFontFamilyBox;

            cmbFontSize.SelectionChanged += OnFontSizeChanged;
            cmbFontSize.Loaded += UpdateFontSizeBox;

            // All 34 graphics insert toggles share OnRibbonToggleClicked, which must identify the
            // pressed toggle through its sender. Only Checked is subscribed. Unchecking a toggle,
            // by the user or from code, does not call the handler. Adding a new insert toggle
            // requires another line here, or it will not reach the handler.
            InsBitmap.Checked += OnRibbonToggleClicked;
            InsButton.Checked += OnRibbonToggleClicked;
            InsChBox.Checked += OnRibbonToggleClicked;
            InsCbBox.Checked += OnRibbonToggleClicked;
            InsLabel.Checked += OnRibbonToggleClicked;
            InsRdButton.Checked += OnRibbonToggleClicked;
            InsEdBox.Checked += OnRibbonToggleClicked;
            insSymbol.Checked += OnRibbonToggleClicked;
            InsSlider.Checked += OnRibbonToggleClicked;
            InsListBox.Checked += OnRibbonToggleClicked;

            insRect.Checked += OnRibbonToggleClicked;
            insPolygon.Checked += OnRibbonToggleClicked;
            insLine.Checked += OnRibbonToggleClicked;
            insEllipse.Checked += OnRibbonToggleClicked;
            insPolLine.Checked += OnRibbonToggleClicked;

            insGrpBox.Checked += OnRibbonToggleClicked;
            insGrpScr.Checked += OnRibbonToggleClicked;
            insMenu.Checked += OnRibbonToggleClicked;
            insTab.Checked += OnRibbonToggleClicked;

            insNetControl.Checked += OnRibbonToggleClicked;
            insAlarm.Checked += OnRibbonToggleClicked;
            insMTV.Checked += OnRibbonToggleClicked;
            insTrendScottPlot.Checked += OnRibbonToggleClicked;
            insMatrixGrid.Checked += OnRibbonToggleClicked;
            insUserObject.Checked += OnRibbonToggleClicked;
            insDataGrid.Checked += OnRibbonToggleClicked;
            insDashboard.Checked += OnRibbonToggleClicked;
            insVideoPlayer.Checked += OnRibbonToggleClicked;
            InsBrowser.Checked += OnRibbonToggleClicked;
            InsDateTimePicker.Checked += OnRibbonToggleClicked;
            InsSmartMessage.Checked += OnRibbonToggleClicked;

            InsBarGraph.Checked += OnRibbonToggleClicked;
            InsScatterGraph.Checked += OnRibbonToggleClicked;
            InsPieGraph.Checked += OnRibbonToggleClicked;

            lstRecentItems.MostRecentFileSelected += RecentOpen_MostRecentFileSelected;
            // The binding resolves the RecentFiles property on this window, because Source is set
            // explicitly instead of relying on DataContext. The list refreshes when the window
            // raises PropertyChanged for RecentFiles through INotifyPropertyChanged, or when the
            // collection itself raises change notifications. If the property does not exist, WPF
            // reports a binding error in trace output and leaves the list empty rather than
            // throwing.
            lstRecentItems.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("RecentFiles") { Source = this });

            ApplicationMenuCommand.Executed += NoOpExecutedHandler;

            // Subscribed last, after all other wiring. OnWindowLoaded2 runs later, when the
            // docking manager finishes loading, and by then every handler above is already
            // attached.
            dockManager.Loaded += OnWindowLoaded2;
        }
        #endregion
    }
}
