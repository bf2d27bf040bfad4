/*
 * Opens a project file in the main window: it records the path in the recent-items list, loads and
 * checks the project settings, repairs stored paths to imported controls and script assemblies,
 * creates and registers each editor, and then copies the loaded settings into the ribbon's option
 * controls. An empty or missing path only finishes the splash and hides the Build tab. Loading
 * stops early if the project needs a newer version, if an engineering login is refused, or if no
 * settings could be loaded. Settings must load before the tag manager and editors, and the
 * database editor must exist before the history and alarm editors refresh their connection lists.
 * A splash thread runs during the load and is stopped before each return.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Documents;
using System.Windows.Input;


using System.Configuration;
using System.Threading;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;

using Editors;
using Editors.Controls;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using Microsoft.Win32;
using Kernel;
using Kernel.Messages;
using Kernel.Helpers;
using Kernel.ProjectInfo;
using Kernel.Security;
using ConfigSuite.Internationalization;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using LanguageEditor;
using TunnelingEditor;
using ReportEditor;
using Suite.Controls;
using Kernel.Tag;
using System.Xml.Linq;
using WPFHelpers.Compilers;
using TagsEditor;
using TagsGroupEditor;
using TagsGroupEditor.Util;

namespace Suite
{
    /// <summary>
    /// Represents the main window of the app
    /// </summary>
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Initializes the project 
        /// </summary>
        /// <param name="project">path to the project file</param>
        public void InitializeProject(string project, bool suiteInit, int recentFilesIndex = -1)
        {
            // Cleared on every open, whichever branch below runs.
            m_bCallFromCloseProject = false;
            // Held true for the whole load and reset to false at the end, so property changes made
            // while filling the controls happen with this flag set; an early return leaves it
            // true.
            HasPendingChanges = true;
            // A null or empty path opens nothing: the splash jumps to finished and the Build tab
            // is hidden.
            if (project == null || project.Length == 0)
            {
                UpdateSplash(100, StringTable.SplashDescr_LoadingFinish);

                m_oRibbonTabBuild.Visibility = Visibility.Collapsed;
            }
            else if (File.Exists(project))
            {
                // Starts a new splash thread only when none is alive, so a splash already shown is
                // reused. The thread is set to STA because it runs its own WPF UI.
                if (threadSplash == null || !threadSplash.IsAlive)
                {
                    threadSplash = new Thread(ShowSplash);
                    threadSplash.SetApartmentState(ApartmentState.STA);
                    threadSplash.Start();
                }

                // Drops the editors of any previously open project before the new ones are created
                // below.
                Editors.Clear();

                UpdateSplash(10, StringTable.SplashDescr_LoadingProject);
                // Paths.Project must be set before MyTree.Init and everything after it, since the
                // other paths used in this method are read from Paths.
                Paths.Project = project;
                MyTree.Init(this);

                Config.SetConfigurationValue("LastProject", project);

                // The recent list is changed before the settings are checked, so a project that
                // later fails to load still appears in it.
                string recentItems = Config.GetConfigurationValue("RecentItems");
                List<string> listStr = SplitRecentItems(recentItems);
                // A new path first trims the list to at most ten entries by dropping the oldest
                // one at index 0. For example, with ten entries stored, the first is removed and
                // the new path is appended, leaving ten.
                if (!listStr.Contains(project))
                {
                    if (listStr.Count >= 10)
                    {
                        listStr.RemoveAt(0);
                    }

                    // With the default index of -1 the path goes to the end; otherwise it is
                    // inserted at RowCount, which is then reset to -1.
                    if (recentFilesIndex == -1)
                    {
                        listStr.Add(project);
                    }
                    else
                    {
                        listStr.Insert(RowCount, project);
                        RowCount = -1;
                    }

                    SaveRecentItems(listStr);
                    UpdateBindingInfo("RecentFiles");
                }
                else
                {
                    // A path already in the list is moved rather than duplicated: it is removed,
                    // then added back at the end or at RowCount, so the count stays the same and
                    // nothing is trimmed.
                    listStr.Remove(project);
                    if (recentFilesIndex == -1)
                    {
                        listStr.Add(project);
                    }
                    else
                    {
                        listStr.Insert(RowCount, project);
                        RowCount = -1;
                    }

                    SaveRecentItems(listStr);
                    UpdateBindingInfo("RecentFiles");
                }

                // Security is initialised before the project settings are read from the file.
                SecurityHandler.init();
                try
                {
                    // A false result here only shows the hash-mismatch message; loading still goes
                    // on.
                    if (!ProjectSettingsHandler.initProjectSettings(Paths.Project))
                    {
                        _ = CustomMessageBox.Show(StringTable.Error_HashDoesntMatch_DlgMsg, StringTable.Error_HashDoesntMatch_DlgTitle, MessageBoxButton.OK);
                    }

                    // When the version stored in the settings is newer than this suite accepts,
                    // the splash is stopped and loading ends without clearing Paths.Project.
                    if (ConfigSuite.Configuration.Version.Checklargerversion(ProjectSettingsHandler.JalleTixVersion))
                    {
                        StopSplash();
                        _ = CustomMessageBox.Show(string.Format(StringTable.Msg_Version, ProjectSettingsHandler.JalleTixVersion), StringTable.Warning);
                        return;
                    }

                    // A project whose settings lack a Guid gets a new one, saved at once, so the
                    // id is assigned only on the first open.
                    if (ProjectSettingsHandler.CurrentProjectSetting != null && ProjectSettingsHandler.Guid == null)
                    {
                        ProjectSettingsHandler.Guid = Guid.NewGuid().ToString();
                        ProjectSettingsHandler.saveProjectSettings();
                    }

                    // Runs the migrator's version checks after the settings are loaded and before
                    // the tag manager and editors read project data.
                    new Migrator(spl).CheckVersions();

                    CsToJs.AddProjectDlls();

                    if (PropertiesSection != null)
                    {
                        PropertiesSection.UpdateTooltipButton();
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the settings, version or migration steps is only logged
                    // as a warning; the null-settings check below is what stops a failed load.
                    Logger.Log(LogLevel.MessageSeverity.warning, e.Message);
                }

                // For projects that require engineering access, a refused or cancelled login (a
                // false or null dialog result) clears the tree, logs a critical error and clears
                // Paths.Project before returning.
                if (ProjectSettingsHandler.HasEngineeringAccess)
                {
                    EngineeringLogin engloginwindow = new EngineeringLogin();
                    if (!(engloginwindow.ShowDialog().GetValueOrDefault() == true))
                    {
                        MyTree.Items.Clear();
                        UpdateSplash(100, StringTable.SplashDescr_LoadingFinish);

                        m_oRibbonTabBuild.Visibility = Visibility.Collapsed;
                        Logger.Log(LogLevel.MessageSeverity.critical, new MessageData(string.Format(StringTable.OpenProjectErrorEngineeringAccess, Paths.Project), ""));

                        OutputDockPanel.Focus();
                        Paths.Project = string.Empty;

                        StopSplash();
                        return;
                    }
                }

                // Settings that could not be loaded end the open in the same way as a refused
                // login, with a different logged message.
                if (ProjectSettingsHandler.CurrentProjectSetting == null)
                {
                    MyTree.Items.Clear();
                    UpdateSplash(100, StringTable.SplashDescr_LoadingFinish);

                    m_oRibbonTabBuild.Visibility = Visibility.Collapsed;
                    Logger.Log(LogLevel.MessageSeverity.critical, new MessageData(string.Format(StringTable.OpenProjectError, Paths.Project), ""));

                    OutputDockPanel.Focus();
                    Paths.Project = string.Empty;

                    StopSplash();
                    return;
                }

                CsToJs.AddProjectDlls();

                // Tags are loaded first and fed to the tag picker, so the editors created below
                // can already pick tags.
                TagManager.Init(false, true);
                TagPickerFeeder.Instance.AddTagsToTagsPickerFeeder(TagManager.Managers);

                logicalTreeViewDock.Tree.Init(this);

                // Prepares the list of supported editors that each server editor is added to
                // further down.
                TunEditor.InitializeSupportedEditors();

                UpdateSplash(6, StringTable.SplashDescr_LoadingTagsEditor);

                // Syncs the control folder with ImportedNetControls. This runs only when the
                // folder exists and both the folder and the list are non-empty.
                if (Directory.Exists(Paths.NetControlPath))
                {
                    string[] files = Directory.GetFiles(Paths.NetControlPath);


                    List<string> filesWithoutPath = new List<string>();
                    // Compares by file name only, so entries that differ only in directory still
                    // count as the same control.
                    if (files.ToList().Count > 0 && ProjectSettingsHandler.ImportedNetControls.Count > 0)
                    {
                        for (int i = 0; i < ProjectSettingsHandler.ImportedNetControls.Count; i++)
                        {
                            filesWithoutPath.Add(Paths.GetNameFromPath(ProjectSettingsHandler.ImportedNetControls[i]));
                        }

                        bool changedConfig = false;
                        for (int i = 0; i < files.ToList().Count; i++)
                        {
                            string name = Paths.GetNameFromPath(files[i]);
                            if (!filesWithoutPath.Contains(name))
                            {
                                // A file in the control folder whose name is not in the imported
                                // list is deleted from disk.
                                File.Delete(files[i]);
                            }
                            else
                            {
                                // An entry whose name matches but whose stored path differs is
                                // pointed at the file actually in the folder. For example, an
                                // entry for a control stored in another folder becomes the path to
                                // the copy in NetControlPath, and changedConfig becomes true.
                                for (int j = 0; j < ProjectSettingsHandler.ImportedNetControls.Count; j++)
                                {
                                    if (Paths.GetNameFromPath(ProjectSettingsHandler.ImportedNetControls[j]) == name && ProjectSettingsHandler.ImportedNetControls[j] != files[i])
                                    {
                                        ProjectSettingsHandler.ImportedNetControls[j] = files[i];
                                        changedConfig = true;
                                        break;
                                    }
                                }
                            }
                        }

                        // Entries whose directory is not NetControlPath are collected first and
                        // removed afterwards, because the list cannot be changed while the foreach
                        // reads it.
                        filesWithoutPath = new List<string>();
                        foreach (string file in ProjectSettingsHandler.ImportedNetControls)
                        {
                            if (!Path.GetDirectoryName(file).Equals(Paths.NetControlPath))
                            {
                                filesWithoutPath.Add(file);
                            }
                        }
                        foreach (string file in filesWithoutPath)
                        {
                            ProjectSettingsHandler.ImportedNetControls.Remove(file);
                        }

                        // Before saving, rooted paths are turned into paths relative to the
                        // project, so the saved settings hold relative paths.
                        if (changedConfig)
                        {
                            for (int i = 0; i < ProjectSettingsHandler.ImportedNetControls.Count; i++)
                            {
                                if (Path.IsPathRooted(ProjectSettingsHandler.ImportedNetControls[i]))
                                {
                                    ProjectSettingsHandler.ImportedNetControls[i] = Paths.GetPathRelativeFromProjectPath(ProjectSettingsHandler.ImportedNetControls[i], true);
                                }
                            }

                            ProjectSettingsHandler.saveProjectSettings();
                        }

                    }
                }

                // Each script reference whose file (the key) is missing is looked up again in the
                // Windows assembly folder. The value holds a short name, and the key's file name
                // is used when the value is null.
                if (ProjectSettingsHandler.ScriptReferences.Count > 0)
                {
                    int i = 0;
                    bool changedConfig = false;
                    for (; i < ProjectSettingsHandler.ScriptReferences.Count; i++)
                    {
                        List<string> allFiles = null;

                        KeyValuePair<string, string> reference = ProjectSettingsHandler.ScriptReferences.ElementAt(i);
                        // changedConfig is set as soon as a file is missing, so the settings are
                        // saved even if no replacement is found.
                        if (!File.Exists(reference.Key))
                        {
                            changedConfig = true;

                            if (allFiles == null)
                            {
                                // Recursive search over every DLL under the assembly folder. It is
                                // repeated for each missing reference, since allFiles is reset at
                                // the end of each pass.
                                allFiles = Directory.GetFiles(@"C:\Windows\Assembly", "*.dll", SearchOption.AllDirectories).ToList();
                            }

                            string referenceShortName = reference.Value;
                            if (referenceShortName == null)
                            {
                                referenceShortName = Path.GetFileName(reference.Key);
                            }

                            // The first path ending with the short name is taken. The reference is
                            // then re-added under that path with its original value, which is null
                            // when the value was null.
                            string file = allFiles.FirstOrDefault(s => s.EndsWith(referenceShortName));
                            if (file != null)
                            {
                                ProjectSettingsHandler.ScriptReferences.Remove(reference.Key);

                                referenceShortName = reference.Value;
                                ProjectSettingsHandler.ScriptReferences.Add(file, referenceShortName);
                            }

                            referenceShortName = null;
                        }

                        if (allFiles != null)
                        {
                            allFiles.Clear();
                            allFiles = null;
                        }
                    }

                    if (changedConfig)
                    {
                        ProjectSettingsHandler.saveProjectSettings();
                    }
                }

                // Output, log, find and build panels are cleared. Any failure here is ignored so
                // that the editors still load.
                try
                {
                    LogDockPanel.ClearLog();
                    OutputDockPanel.ClearOutput();
                    FindDockPanel.ClearFind();
                    BuildDockPanel.ClearOutput();
                }
                catch { }

                // Each editor is created and registered through AddEditor in a fixed order; the
                // splash text changes between groups.
                IEditor tagEditor = new TEditor();
                AddEditor(tagEditor, true);
                (tagEditor as TEditor).IsInitializing = false;

                // The tags-group dictionary is filled after its editor is registered.
                IEditor tGroupEditor = new TGroupEditor();
                AddEditor(tGroupEditor, true);
                TagsGroupUtil.PopulateTagsGroupDic();

                // A second tag editor is built with the constructor flag set and registered like
                // the first one.
                tagEditor = new TEditor(true);
                AddEditor(tagEditor, true);
                (tagEditor as TEditor).IsInitializing = false;

                UpdateSplash(6, StringTable.SplashDescr_LoadingGraphics);
                // The plain graphics editor is registered before the template editor, which is
                // built with the flag set.
                AddEditor(new Graphics.GEditor(), true);

                //Template generation 
                UpdateSplash(6, StringTable.SplashDescr_LoadingTemplates);
                // The variable tagEditor is reused for each kind of editor from here on.
                tagEditor = new Graphics.GEditor(true);
                if (!Directory.Exists(Paths.SystemTemplatesPath))
                {
                    _ = Directory.CreateDirectory(Paths.SystemTemplatesPath);
                }
                AddEditor(tagEditor, true);

                // Every template document is checked. A user object without an icon file gets one
                // generated; the file name swaps backslashes in the full name for dots, so a
                // document named "Group\Pump" expects "UserObjectsIcons\Group.Pump.png" under the
                // project path.
                foreach (IDocument doc in tagEditor.LoadAllDocuments())
                {
                    Graphics.GDocument document = (Graphics.GDocument)doc;

                    //generate missing icons
                    if (document.IsUserObject && !File.Exists(Paths.ProjectPath + "\\UserObjectsIcons\\" + document.FullNameDocument.Replace("\\", ".") + ".png"))
                    {
                        UpdateSplash(string.Format(StringTable.Template_CreateIcon, document.Name));
                        _ = document.SaveObjectIcon();
                    }
                }

                UpdateSplash(6, StringTable.SplashDescr_LoadingServices);
                AddEditor(new ScriptEditor.SEditor(), true);

                UpdateSplash(6, StringTable.SplashDescr_LoadingEvents);
                AddEditor(new EventsEditor.Events_Editor(), true);

                // The alarms editor is only assigned to AlarmsEditorView here and is not passed to
                // AddEditor.
                AlarmsEditorView = new AlarmsEditor.AEditor();

                UpdateSplash(5, StringTable.SplashDescr_LoadingHistory);
                tagEditor = new HistoryEditor.HistEditor();
                AddEditor(tagEditor, true);
                HistoryEditorView = tagEditor as HistoryEditor.HistEditor;
                // Existing history documents are updated right after the editor is registered.
                HistoryEditorView.UpdateOldDocuments();

                UpdateSplash(5, StringTable.SplashDescr_LoadingRecipe);
                AddEditor(new RecipeEditor.RecipeEditor(), true);

                UpdateSplash(5, StringTable.SplashDescr_LoadingReport);
                AddEditor(new ReportEditor.RepEditor(), true);

                UpdateSplash(6, StringTable.SplashDescr_LoadingDatabase);

                // The database editor gets its folder path before it is registered. Like the OPC,
                // VXL and driver editors below, it is also added to both the tunneling editor list
                // and the server list.
                tagEditor = new DatabaseEditor.DBEditor();
                tagEditor.UpdateFolderPath();

                TunEditor.SupportedEditors.Add(tagEditor);


                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                // Connections are refreshed only after the database editor is registered. The
                // history and alarm editors then rebuild their connection items, skipping any
                // whose view is null.
                RefreshDatabaseConnections();

                DatabaseEditorView = tagEditor as DatabaseEditor.DBEditor;
                DatabaseEditorView.UpdateConnectionItems();
                if (HistoryEditorView != null)
                {
                    HistoryEditorView.UpdateConnectionItems();
                }
                if (AlarmsEditorView != null)
                {
                    AlarmsEditorView.UpdateConnectionItems();
                }


                UpdateSplash(6, StringTable.SplashDescr_LoadingOPC);
                // The OPC DA, OPC UA, OPC HDA and VXL editors are registered the same way, each
                // added to both lists.
                tagEditor = new OPCDAClientEditor.OPCDAEditor();
                TunEditor.SupportedEditors.Add(tagEditor);

                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                UpdateSplash(6, StringTable.SplashDescr_LoadingOPCUA);
                tagEditor = new OPCUAClientEditor.OPCUAEditor();
                TunEditor.SupportedEditors.Add(tagEditor);

                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                tagEditor = new OPCHDAClientEditor.OPCHDAEditor();
                TunEditor.SupportedEditors.Add(tagEditor);

                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                tagEditor = new VXLEditor.VXL_Editor();
                TunEditor.SupportedEditors.Add(tagEditor);

                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                // The tunneling editor itself is registered after the server editors it will list.
                UpdateSplash(6, StringTable.SplashDescr_LoadingTunn);
                AddEditor(new TunnelingEditor.TunEditor(), true);


                UpdateSplash(6, StringTable.SplashDescr_LoadingDriver);
                tagEditor = new DriverEditor.DriverEditor();


                TunEditor.SupportedEditors.Add(tagEditor);
                AddEditor(tagEditor, true);
                AbstractEditor.SupportedServers.Add(tagEditor);

                UpdateSplash(5, StringTable.SplashDescr_LoadingImages);
                // The system images folder is created when missing, before the images editor is
                // registered.
                if (!Directory.Exists(Paths.SystemImagesPath))
                {
                    Directory.CreateDirectory(Paths.SystemImagesPath);
                }
                AddEditor(new ImagesEditor.ImagesEditor(), true);

                UpdateSplash(5, StringTable.SplashDescr_LoadingLanguage);
                AddEditor(new LanguageEditor.LanguageEditor(), true);
                AddEditor(new SymbolLibraryEditor.SymbolLibraryEditor(), false);

                LanguageDocument languageDocument = LanguageEditor.LanguageEditor.GetLanguageDocument();
                // Language support is turned off when the language editor returns no document.
                Kernel.Helpers.LanguageHelper.IsLanguageEnabled = languageDocument != null ? languageDocument.IsLanguageEnabled : false;

                UpdateSplash(5, StringTable.SplashDescr_LoadingUserFunc);
                tagEditor = new FunctionLibrary.FunctionLibraryEditor();
                AddEditor(tagEditor, true);
                FunctionLibraryView = tagEditor as FunctionLibrary.FunctionLibraryEditor;
                // Names of the user function documents and the functions for autocomplete are
                // published to ConfigHelper for other editors to use.
                ConfigHelper.UserFunctionsNames = tagEditor.GetAllDocuments();
                ConfigHelper.AutoCompleteUserFunctions = FunctionLibraryView.LoadAllFunctions();

                UpdateSplash(5, StringTable.SplashDescr_LoadingSystemFunc);
                tagEditor = new ZentaDex.PHIFunctionLibraryEditor();
                AddEditor(tagEditor, false);
                PhiFunctionLibraryView = tagEditor as ZentaDex.PHIFunctionLibraryEditor;

                UpdateSplash(5, StringTable.SplashDescr_LoadingRuleBasedSystem);
                tagEditor = new RuleBasedSystemEditor.RBSEditor();

                AddEditor(tagEditor, true);
                // When the main rule document is missing, it and Fact.rbs are both created with
                // fixed arguments. An existing main document skips both, even if Fact.rbs is
                // missing.
                string rbsDocumentPath = Path.Combine(Paths.RuleBasedSystemPath, "Rule Based System." + tagEditor.Extention);
                if (!File.Exists(rbsDocumentPath))
                {
                    ((RuleBasedSystemEditor.RBSEditor)tagEditor).CreateRbsDocument(rbsDocumentPath, 0, 0, 1, false, 0);
                    rbsDocumentPath = Path.Combine(Paths.RuleBasedSystemPath, "Fact.rbs");
                    ((RuleBasedSystemEditor.RBSEditor)tagEditor).CreateRbsDocument(rbsDocumentPath, 2, 1, 1, false, 0);
                }

                // The simulation editor is only added to the tunneling list and is not registered
                // through AddEditor.
                TunEditor.SupportedEditors.Add(new SimulationEngine.SimulationEditor());
                UpdateSplash(10, StringTable.SplashDescr_LoadingFinish);
                // Tree root events are wired to the window's handlers once all editors exist.
                MyTree.ReturnRoot().RegisterOnCloseProject(new EventHandler(OnRecentFileSelected));
                MyTree.ReturnRoot().RegisterOnInitSplash(new EventHandler(OnProjectRenaming));
                MyTree.ReturnRoot().RegisterOnInitProject(new EventHandler(OnProjectOpenRequested));
                MyTree.ReturnRoot().RegisterOnStopSplash(new EventHandler(OnLoadingFinished));

                //Bind Changes
                logicalTreeViewDock.Tree.SetItemsSource();

                // From here on the loaded settings are copied into the ribbon option controls.
                UpdateTitle();

                //Project options
                ckbIsFullScreen.IsChecked = IsFullScreen;
                ckbShowScreensInTrayIcon.IsChecked = ShowScreensInTrayIcon;
                ckbShowLanguagesInTrayIcon.IsChecked = ShowLanguagesInTrayIcon;
                ckbEventsFallThrough.IsChecked = EventFallThroughObjects;
                ckbSaveHTMLWithDocument.IsChecked = SaveHTMLWithDocument;

                // Resolution and the two text boxes are taken from the same stored width and
                // height.
                Resolution = new Size(ProjectSettingsHandler.ResolutionWidth, ProjectSettingsHandler.ResolutionHeight);
                txtResolutionWidth.Text = ProjectSettingsHandler.ResolutionWidth.ToString();
                txtResolutionHeight.Text = ProjectSettingsHandler.ResolutionHeight.ToString();
                UpdateBindingInfo("Resolution");
                SingleResolutionRadio.IsChecked = IsDefaultResolution;
                CustomResolutionRadio.IsChecked = IsCustomResolution;

                // A stored value of -1 is shown as 0; for example, a width of -1 shows "0", and a
                // width of 1.5 shows "1.5".
                double width = ProjectSettingsHandler.ScalingModifierWidth == -1 ? 0 : ProjectSettingsHandler.ScalingModifierWidth;
                double height = ProjectSettingsHandler.ScalingModifierHeight == -1 ? 0 : ProjectSettingsHandler.ScalingModifierHeight;
                this.txtModResolutionWidth.Text = width.ToString();
                this.txtModResolutionHeight.Text = height.ToString();
                UpdateBindingInfo("ScalingModifier");
                rMod1.IsChecked = IsDefaultModResolution;
                rMod2.IsChecked = IsCustomModResolution;
                // The third scaling option is checked only when neither the default nor the custom
                // option applies.
                rMod3.IsChecked = !IsDefaultModResolution && !IsCustomModResolution;
                UpdateBindingInfo("UsingScalingModifier");

                rbTagServerLocal.IsChecked = IsLocalTagServer;
                rbTagServerRemote.IsChecked = !IsLocalTagServer;

                // The box lists the project's screens; the stored startup screen is selected, the first screen only when none is stored.
                fill_startup_scr_cmb();
                List<RibbonComboBoxItem> items = cmbStartupScreen.Items.Cast<RibbonComboBoxItem>().Where(x => x.Visibility == Visibility.Visible).ToList();
                RibbonComboBoxItem stored = items.FirstOrDefault(x => string.Equals(x.Content as string, ProjectSettingsHandler.StartupScreen, StringComparison.OrdinalIgnoreCase));
                // The name match ignores case. If a stored name matches no visible item, the
                // selection is left unchanged.
                if (stored != null)
                {
                    cmbStartupScreen.SelectedItem = stored;
                }
                else if (items.Count > 0 && string.IsNullOrEmpty(ProjectSettingsHandler.StartupScreen))
                {
                    StartupScreen = items.First();
                }

                items.Clear();
                items = null;

                // An empty SecurityOff is set through its property first, so the Decrypt below
                // does not receive an empty value.
                if (string.IsNullOrEmpty(ProjectSettingsHandler.SecurityOff))
                {
                    SecurityOff = true;
                }
                UpdateBindingInfo("AuditEnabled");

                UpdateBindingInfo("AuditEnabledContent");
                // The decrypted text is parsed with Convert.ToBoolean, which throws if it is not a
                // Boolean string. The security checkbox shows the inverse of the result.
                IsUpdatingUi = Convert.ToBoolean(PermissionConfig._crypt.Decrypt(ProjectSettingsHandler.SecurityOff));
                ckbSecurityOff.IsChecked = !IsUpdatingUi;
                ckbEngineeringSecurity.IsChecked = HasEngineeringAccess;

                // Database
                chkSaveEventsToDisk.IsChecked = SaveEventsToDisk;
                txtDaysToKeepEvents.Text = DaysToKeepEvents;
                chkNeverDeleteEventsHistory.IsChecked = NeverDeleteEventsHistory;
                cbSaveType.SelectedIndex = SaveType;

                //server
                txtPort.Text = Port;
                txtWebPort.Text = WebPort.ToString();

                //log
                UpdateBindingInfo("LogLevel");
                UpdateBindingInfo("TrendPointsMultipliersSelected");

                //others
                txtRefreshRate.Text = RefreshRate.ToString();
                txtRefreshRateWeb.Text = RefreshRateWeb.ToString();
                txtTimeoutWebViewer.Text = TimeoutWebViewer.ToString();
                m_oTagFinder.tb_Entry.Text = "";

                m_oRibbonTabProjectSettings.IsSelected = true;

                // The Build tab is shown only when the engineering licence check passes.
                m_oRibbonTabBuild.Visibility = m_oRibbonTabBuild.Visibility = LicenseInfo.CheckEngineeringLicense() ? Visibility.Visible : Visibility.Collapsed;

                UpdateBindingInfo("HasProjectVisibility");

                BrushConverter conv = new BrushConverter();
                try
                {
                    // An unparsable background colour falls back to black. A colour that converts
                    // to a brush other than a SolidColorBrush gives null.
                    BackgroundColor = conv.ConvertFromString(ProjectSettingsHandler.Background) as SolidColorBrush;
                }
                catch
                {
                    BackgroundColor = Brushes.Black;
                }

                UpdateBindingInfo("UseOPCUA");
                UpdateBindingInfo("Users");
                UpdateBindingInfo("InitialUser");

                //Tunnel
                UpdateBindingInfo("IsHttps");
                UpdateBindingInfo("CertType");
                UpdateBindingInfo("PathPfx");
                UpdateBindingInfo("PathPfxPassword");
                UpdateBindingInfo("PathCrt");
                UpdateBindingInfo("PathKey");
                UpdateBindingInfo("WebPort");
                UpdateBindingInfo("KioskMode");
                UpdateBindingInfo("KioskLanguage");

                //Engineering Panel
                UpdateBindingInfo("EngineeringNumberOfTags");

                SelectInitialUserItem();

                #region Image for TabItems

                // Create the Uri
                Uri iconUri = new Uri("pack://application:,,,/Suite;component/Icons/Quamelin_small.ico");
                // The application menu icon is loaded from a pack URI, and both its small and
                // large images use the same bitmap.
                BitmapImage image = new BitmapImage();

                image.BeginInit();
                image.UriSource = iconUri;
                image.EndInit();

                ApplicationMenuCommand.SmallImageSource = image;
                ApplicationMenuCommand.LargeImageSource = image;

                try
                {
                    BackgroundColor = conv.ConvertFromString(ProjectSettingsHandler.Background) as SolidColorBrush;
                }
                catch
                {
                    BackgroundColor = Brushes.Black;
                }
                #endregion

                ProjectInfo info = new ProjectInfo();

                // The info file sits in a ProjectInfo folder next to the project file. For
                // example, C:\P\Demo.proj gives C:\P\ProjectInfo\ProjectInfo.proj.
                string projectInfoPath = Paths.Project.Substring(0, Paths.Project.LastIndexOf('\\') + 1) + "ProjectInfo\\ProjectInfo.proj";

                // When the info file is missing, InsertScriptInProject is called before the file
                // is opened.
                if (!Paths.Exists(projectInfoPath))
                {
                    InsertScriptInProject(project);
                }

                info.Open(projectInfoPath);

                // The decimals setting is written to both the text box and decimalVal.Value.
                txtNumberOfDecimals.Text = decimalVal.Value = ProjectSettingsHandler.Decimals.ToString();
                ProjectInfo.Info = info;

                //Network
                UpdateBindingInfo("Server1");
                UpdateBindingInfo("Server2");
                UpdateBindingInfo("IsAppRedundant");
            }
            else
            {
                UpdateSplash(100, StringTable.SplashDescr_LoadingFinish);

                m_oRibbonTabBuild.Visibility = Visibility.Collapsed;
            }

            // This runs whichever branch ran above. On an empty or missing path it still runs if
            // CurrentProjectSetting is non-null at this point.
            if (ProjectSettingsHandler.CurrentProjectSetting != null)
            {
                OnSaveEventsToDiskExecuted(null, null);
                // Makes sure the encrypted engineering password contains the fixed marker string.
                // An empty password becomes the marker alone, and a password without the marker
                // gets it prepended. Only when the marker is already present is the EPHC value
                // filled in, and only if it is empty.
                if (string.IsNullOrEmpty(ProjectSettingsHandler.EngineeringAccessPassword))
                {
                    ProjectSettingsHandler.EngineeringAccessPassword = PermissionConfig._crypt.Encrypt("ADISRASV");
                }
                else if (!PermissionConfig._crypt.Decrypt(ProjectSettingsHandler.EngineeringAccessPassword).Contains("ADISRASV"))
                {
                    ProjectSettingsHandler.EngineeringAccessPassword = PermissionConfig._crypt.Encrypt("ADISRASV" + PermissionConfig._crypt.Decrypt(ProjectSettingsHandler.EngineeringAccessPassword));
                }
                else if (string.IsNullOrEmpty(ProjectSettingsHandler.CurrentProjectSetting.EPHC))
                {
                    ProjectSettingsHandler.UpdateEPHC();
                }

                // A null HashCode is stored as an empty string.
                if (ProjectSettingsHandler.HashCode == null)
                {
                    ProjectSettingsHandler.HashCode = "";
                }

                // When the stored tag limit is not one of the offered options, the first numeric
                // option above the current tag count is chosen, or the last option if none is
                // larger. For example, with options 500 and 1500 and 800 tags, 1500 is chosen.
                List<string> values = new List<string>();
                foreach (ComboBoxItem item in EngineeringNumberOfTagsOptions)
                {
                    values.Add(item.Content.ToString());
                }

                if (!values.Contains(ProjectSettingsHandler.EngineeringNumberOfTags))
                {
                    int nrTags = TagManager.findNumberOfTags();
                    for (int i = 0; i < values.Count; i++)
                    {
                        if (int.TryParse(values[i], out int val))
                        {
                            if (val > nrTags || i == values.Count - 1)
                            {
                                ProjectSettingsHandler.EngineeringNumberOfTags = val.ToString();
                                break;
                            }
                        }
                    }
                }

                // The settings are always saved at this point, even if none of the checks above
                // changed anything.
                ProjectSettingsHandler.saveProjectSettings();

                if (LogDockPanel != null)
                {
                    LogDockPanel.ProjectChanged();
                }
            }

            //Ocultar o splash
            StopSplash();

            // The splash is stopped and the pending-changes flag cleared only after every setting
            // has been pushed to the controls.
            HasPendingChanges = false;
            if (ProjectInfo.Info != null)
            {
                // The info check runs on its own thread whenever ProjectInfo.Info is set, and the
                // window then takes focus.
                Thread checkInfo = new Thread(CheckInfoSendRegister);
                checkInfo.Start();
            }

            Focus();
        }
    }
}
