/*
 * Routes ribbon formatting and layout commands to the active view as named menu commands, answers
 * WPF CanExecute queries, builds the dock layout when the window loads, handles language
 * selection, and exposes the project's resolution and scaling-modifier settings for binding.
 * Execute handlers pass a fixed command name to currentView.MenuCommand, and the view decides what
 * that name does. CanExecute handlers clear e.CanExecute first and set it true only after every
 * guard passes; they read currentView, Paths.Project, IsRunning, HasPendingChanges and compiler
 * flags. The resolution members read and write static ProjectSettingsHandler values, toggle the
 * matching combo boxes and panels, and raise change notifications through QueryPropertyChanged.
 */
using AvalonDock;

using Editors;

using Kernel;

using System;
using System.Runtime.CompilerServices;
using System.Windows;
using WPFHelpers.Dialogs;
using GraphicsEditor = Graphics.GView;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Windows.Controls;
using Kernel.Helpers;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Configuration;
using WPFHelpers.Controls;
using System.Windows.Input;
using Kernel.Logic;
using System.ComponentModel;

namespace Suite
{
    public partial class Main : System.Windows.Controls.Ribbon.RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        

        #region "Format commands"

        /// <summary>
        /// Each handler in this region forwards one fixed command name to the current view. That
        /// string is the whole contract between the ribbon and the view, so a renamed string here
        /// must match the name the view handles.
        /// </summary>
        private void ExecuteSetUnderline(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("SetUnderline");
        }
        private void ExecuteAlignLeft(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignLeft");
        }
        private void ExecuteAlignCenter(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignCenter");
        }
        private void ExecuteAlignRight(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignRight");
        }
        private void ExecuteSetBullets(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("SetBullets");
        }
        private void ExecuteSetNumbering(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("SetNumbering");
        }        
        private void ExecuteSetColor(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("SetColor");
        }        
        private void ExecuteInsertAlarm(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("InsertAlarm");
        }
        private void ExecuteExportAlarm(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("ExportAlarm");
        }
        private void ExecuteImportAlarm(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("ImportAlarm");
        }
        private void ExecuteAlignLefts(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignLefts");
        }
        private void ExecuteAlignCenters(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignCenters"); 
        }
        private void ExecuteAlignRights(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignRights");
        }
        private void ExecuteAlignTops(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignTops");
        }
        private void ExecuteAlignMiddles(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignMiddles");
        }
        private void ExecuteAlignBottoms(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("AlignBottoms");
        }
        private void ExecuteMakeHorizontalSpacingEqual(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("MakeHorizontalSpacingEqual");
        }
        private void ExecuteMakeVerticalSpacingEqual(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("MakeVerticalSpacingEqual");
        }
        private void ExecuteIncreaseHorizontalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("IncreaseHorizontalSpacing");
        }
        private void ExecuteDecreaseHorizontalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("DecreaseHorizontalSpacing");
        }
        private void ExecuteRemoveHorizontalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("RemoveHorizontalSpacing");
        }
        private void ExecuteIncreaseVerticalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("IncreaseVerticalSpacing");
        }
        private void ExecuteDecreaseVerticalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("DecreaseVerticalSpacing");
        }
        private void ExecuteRemoveVerticalSpacing(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("RemoveVerticalSpacing");
        }

        /// <summary>
        /// Toggle handler for group box insertion. The cast chain requires ActiveView to be a
        /// ContentControl whose Content is a Grid holding a GView as its first child; any other
        /// shape throws InvalidCastException. If the editor reports it is already creating an
        /// object, an empty command name is sent first. The checked state of insGrpBox then picks
        /// the command: checked starts group box insertion, and unchecked sends the empty name
        /// again.
        /// </summary>
        private void ExecuteInsertGroupbox(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {

            if (((GraphicsEditor)((Grid)((ContentControl)ActiveView).Content)
                .Children[0]).IsCreating()) {
                currentView.MenuCommand("");
            }

            if (insGrpBox.IsChecked == true) {
                currentView.MenuCommand("GraphicsInsertGroupbox");
            }
            else {
                currentView.MenuCommand("");
            }
        }
        private void ExecuteInsertObjGrouping(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("GraphicsInsertObjGrouping");
        }
        private void ExecuteInsertObjUngrouping(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("GraphicsInsertObjUngrouping");
        }
        /// <summary>
        /// Same pattern as ExecuteInsertGroupbox, driven by the insNetControl toggle. It needs the
        /// same ContentControl, then Grid, then GView first-child shape, and sends the empty name
        /// first when the editor is already creating.
        /// </summary>
        private void ExecuteInsertNetControl(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {

            if (((GraphicsEditor)((Grid)((ContentControl)ActiveView).Content)
               .Children[0]).IsCreating()) {
                currentView.MenuCommand("");
            }

            if (insNetControl.IsChecked == true) {
                currentView.MenuCommand("GraphicsInsertNetControl");
            }
            else {
                currentView.MenuCommand("");
            }
        }
        private void ExecuteRemoveAlarm(object d, System.Windows.Input.ExecutedRoutedEventArgs e) {
            currentView.MenuCommand("RemoveAlarm");
        }

        #endregion
        /// <summary>
        /// Undo is enabled only when a view exists and it reports at least one undo step. For
        /// example, UndoCount 0 leaves the command disabled.
        /// </summary>
        private void CanExecuteUndo(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (currentView == null) {
                return;
            }
            if (currentView.UndoCount > 0) {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Save requires a view with a writable document whose editor allows saving. An RBSDocument
        /// must also report CanSaveAs. The TEditor document named "SystemTags" and the SEditor
        /// document named "Startup" are excluded by exact, case-sensitive name. A project setting
        /// must also be loaded. Each failed check returns with CanExecute false.
        /// </summary>
        private void CanExecuteSave(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (currentView == null || currentView.Document == null || currentView.Document.IsReadOnly) {
                return;
            }

            if (currentView != null && currentView.Document != null) {
                if (!currentView.Document.Editor.CanSaveAsDocument
                        || (currentView.Document is RuleBasedSystemEditor.RBSDocument doc && !doc.CanSaveAs)) {
                    e.CanExecute = false;
                    return;
                }
                if (currentView.Document.Editor is TagsEditor.TEditor && currentView.Document.Name.Equals("SystemTags")) {
                    e.CanExecute = false;
                    return;
                }
                if (currentView.Document.Editor is ScriptEditor.SEditor && currentView.Document.Name.Equals("Startup")) {
                    e.CanExecute = false;
                    return;
                }
            }
            if (ProjectSettingsHandler.CurrentProjectSetting == null) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// Save As needs only a loaded project setting, so it stays enabled with no view, for
        /// read-only documents and for the "Startup" script. Only the TEditor "SystemTags" document
        /// is excluded here.
        /// </summary>
        private void CanExecuteSaveAs(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            if (ProjectSettingsHandler.CurrentProjectSetting == null) {
                e.CanExecute = false;
                return;
            }

            if (currentView != null && currentView.Document != null && currentView.Document.Editor is TagsEditor.TEditor && currentView.Document.Name.Equals("SystemTags")) {
                e.CanExecute = false;
                return;
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// Evaluated on every read: Visible while a project setting is loaded, Collapsed otherwise.
        /// </summary>
        public Visibility HasProjectVisibility => ProjectSettingsHandler.CurrentProjectSetting != null ? Visibility.Visible : Visibility.Collapsed;
        /// <summary>
        /// Mirrors CanExecuteUndo, using RedoCount: enabled only when a view exists and has at
        /// least one redo step.
        /// </summary>
        private void CanExecuteRedo(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (currentView == null) {
                return;
            }
            if (currentView.RedoCount > 0) {
                e.CanExecute = true;
            }
        }
        /// <summary>
        /// Enabled for any view whose document exists and is not read-only. Unlike Save, it does
        /// not check the editor type or the document name.
        /// </summary>
        private void CanExecuteDocumentEdit(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (currentView == null || currentView.Document == null || currentView.Document.IsReadOnly) {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// Looks up the dockable content that hosts the OutputTabs.TabGroup; without a dock manager
        /// this lookup is skipped and the result stays null. The command is enabled only when that
        /// panel exists and the current document is present and writable.
        /// </summary>
        private void CanExecuteActivateDockable(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            AvalonDock.DockableContent outputContent = null;
            if (dockManager != null) {
                outputContent = dockManager.DockableContents.FirstOrDefault(x => x.Content is OutputTabs.TabGroup);
            }

            if (currentView == null || currentView.Document == null || currentView.Document.IsReadOnly || outputContent == null) {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Enabled only with a non-empty project path and no pending changes.
        /// </summary>
        private void CanExecuteWithProject(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (string.IsNullOrEmpty(Paths.Project) || HasPendingChanges) {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// Same conditions as CanExecuteWithProject, and closing is also blocked while IsRunning is
        /// true.
        /// </summary>
        private void CanExecuteClose(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (string.IsNullOrEmpty(Paths.Project) || IsRunning || HasPendingChanges) {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// Enabled only while IsRunning is true.
        /// </summary>
        private void CanExecuteWhenRunning(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {

            e.CanExecute = false;

            if (!IsRunning) {
                return;
            }

            e.CanExecute = true;
        }
        /// <summary>
        /// Reads LogicalCompiler's static flags, so build stays disabled while validation or
        /// compilation is in progress, and also while the window is closing.
        /// </summary>
        private void CanExecuteBuild(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = !LogicalCompiler.ValidatingApplication && !LogicalCompiler.CompilingApplication && !IsClosing;
        }
        /// <summary>
        /// Same logic as CanExecuteWhenRunning: Stop is enabled only while IsRunning is true.
        /// </summary>
        private void CanExecuteStop(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = false;
            if (!IsRunning) {
                return;
            }
            e.CanExecute = true;
        }
        /// <summary>
        /// Unconditional handler for commands that are never disabled.
        /// </summary>
        private void CanExecuteAlways(object d, System.Windows.Input.CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        /// <summary>
        /// ProductTitle is used as the path of a saved layout XML file. The layout is restored from
        /// that file when it exists and parses; otherwise the default layout is built. The outer
        /// catch swallows any exception from this block, so the HighLightErrorEvent subscriptions
        /// at the end run either way.
        /// </summary>
        private void OnWindowLoaded2(object d, System.Windows.RoutedEventArgs e)
        {
            try {
                if (File.Exists(ProductTitle)) {
                    XmlDocument doc = new XmlDocument();
                    bool isLoaded = false;
                    // A trial XmlDocument load checks that the file parses before it is handed to
                    // the dock manager. The document itself is not used afterwards.
                    try {
                        doc.Load(ProductTitle);
                    }
                    catch {
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.RestoreLayoutError, ProductTitle));
                        // isLoaded is set true when loading fails, so the !isLoaded branch below
                        // is the success path.
                        isLoaded = true;
                    }
                    if (!isLoaded) {
                        // Every panel is shown on the dock manager before RestoreLayout runs. If
                        // RestoreLayout returns false, the default layout is built on top of them.
                        OutputDockPanel.Show(dockManager);
                        LogDockPanel.Show(dockManager);
                        FindDockPanel.Show(dockManager);
                        BuildDockPanel.Show(dockManager);
                        treeViewDock.Show(dockManager);
                        logicalTreeViewDock.Show(dockManager);
                        PropertyDock.Show(dockManager);
                        if (!dockManager.RestoreLayout(ProductTitle)) {
                            ShowDefaultLayout();
                        }
                    }
                    else
                    {
                        ShowDefaultLayout();
                    }
                }
                else
                {
                    ShowDefaultLayout();
                }
            }
            catch {
            }
            // The find window's error event goes to HighlightAndFocusObject, while the output and
            // build windows use HighLightObject.
            OutputTabs.FindWindow.HighLightErrorEvent += HighlightAndFocusObject;
            OutputTabs.OutputWindow.HighLightErrorEvent += HighLightObject;
            OutputTabs.BuildWindow.HighLightErrorEvent += HighLightObject;
        }

       

        /// <summary>
        /// Docks the output, log, find and build panels at the bottom, properties on the right, and
        /// both tree views on the left. Selecting index 0 and then index 1 in the tree views'
        /// container panes, followed by hiding the logical tree, leaves only the first tree visible
        /// at startup.
        /// </summary>
        void ShowDefaultLayout() {

            OutputDockPanel.Show(dockManager, AnchorStyle.Bottom);
            LogDockPanel.Show(dockManager, AnchorStyle.Bottom);
            FindDockPanel.Show(dockManager, AnchorStyle.Bottom);
            BuildDockPanel.Show(dockManager, AnchorStyle.Bottom);

            PropertyDock.Show(dockManager, AnchorStyle.Right);
            treeViewDock.Show(dockManager, AnchorStyle.Left);
            logicalTreeViewDock.Show(dockManager, AnchorStyle.Left);

            treeViewDock.ContainerPane.SelectedIndex = 0;
            logicalTreeViewDock.ContainerPane.SelectedIndex = 1;
            logicalTreeViewDock.Hide();
        }

        /// <summary>
        /// Closes the seven dock panels that ShowDefaultLayout and OnWindowLoaded2 show.
        /// </summary>
        void CloseDockPanels() {
            BuildDockPanel.Close();
            FindDockPanel.Close();
            LogDockPanel.Close();
            OutputDockPanel.Close();
            logicalTreeViewDock.Close();
            treeViewDock.Close();
            PropertyDock.Close();
        }

        /// <summary>
        /// The language name is the LabelTitle of the ribbon command that raised the event, so e
        /// must be ExecutedRoutedEventArgs carrying a RibbonCommand or the casts throw. Only a Yes
        /// answer applies the choice. The not-found message is formatted with the name before the
        /// call.
        /// </summary>
        private void OnLanguageChangeRequested(object d, System.Windows.RoutedEventArgs e) {
            string lang = ((Microsoft.Windows.Controls.Ribbon.RibbonCommand)((System.Windows.Input.ExecutedRoutedEventArgs)e).Command).LabelTitle;
            if (CustomMessageBox.Show(ConfigSuite.Internationalization.StringTable.ChangeLanguage, "Language", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.OK) == MessageBoxResult.Yes)
                ApplyLanguageSelection(lang, ConfigSuite.Internationalization.StringTable.ChangeLanguage_NeedToRestartApplication1, string.Format(ConfigSuite.Internationalization.StringTable.ChangeLanguage_LanguageNotFound1, lang));
        }

        /// <summary>
        /// Despite its name, oldName holds e.NewValue. Work is dispatched only when that value
        /// differs from the stored "Language" setting, so re-selecting the current language does
        /// nothing.
        /// </summary>
        private void OnLanguageValueChanged(object sender, WPFHelpers.CustomEventArgs.ValueChangedEventArgs<string> e)
        {
            string oldName = e.NewValue;
            if (Config.GetConfigurationValue("Language") != oldName)
            {
                Dispatcher?.Invoke(() => {

                    string lang = oldName;
                    Config.SetConfigurationValue("Language", lang); ;
                    // The switch keeps the four language menu items mutually exclusive. A name
                    // outside the four cases shows the not-found error and leaves the check marks
                    // unchanged.
                    switch (lang) {
                        case "Português":
                            English.IsChecked = false;
                            Portugues.IsChecked = true;
                            Francais.IsChecked = false;
                            Deutsch.IsChecked = false;
                            break;
                        case "English":
                            English.IsChecked = true;
                            Portugues.IsChecked = false;
                            Francais.IsChecked = false;
                            Deutsch.IsChecked = false;
                            break;
                        case "Français":
                            English.IsChecked = false;
                            Portugues.IsChecked = false;
                            Francais.IsChecked = true;
                            Deutsch.IsChecked = false;
                            break;
                        case "Deutsch":
                            English.IsChecked = false;
                            Portugues.IsChecked = false;
                            Francais.IsChecked = false;
                            Deutsch.IsChecked = true;
                            break;
                        default:
                            CustomMessageBox.Show(this,
                                                  string.Format(ConfigSuite.Internationalization.StringTable.ChangeLanguage_LanguageNotFound1,
                                                                oldName),
                                                  ConfigSuite.Internationalization.StringTable.Error,
                                                  MessageBoxButton.OK,
                                                  MessageBoxImage.Error);
                            return;
                    }
                });
            }
        }

        /// <summary>
        /// Marks exactly one language item, then stores the name and shows the restart warning in
        /// confirm. For example, "Deutsch" checks only Deutsch, sets Language to "Deutsch" and
        /// shows the warning. An unlisted name shows error and returns before anything is stored.
        /// </summary>
        private void ApplyLanguageSelection(string lang, string confirm, string error) {
            switch (lang) {
                case "Português":
                    English.IsChecked = false;
                    Portugues.IsChecked = true;
                    Francais.IsChecked = false;
                    Deutsch.IsChecked = false;
                    break;
                case "English":
                    English.IsChecked = true;
                    Portugues.IsChecked = false;
                    Francais.IsChecked = false;
                    Deutsch.IsChecked = false;
                    break;
                case "Français":
                    English.IsChecked = false;
                    Portugues.IsChecked = false;
                    Francais.IsChecked = true;
                    Deutsch.IsChecked = false;
                    break;
                case "Deutsch":
                    English.IsChecked = false;
                    Portugues.IsChecked = false;
                    Francais.IsChecked = false;
                    Deutsch.IsChecked = true;
                    break;
                default:
                    CustomMessageBox.Show(this, error, ConfigSuite.Internationalization.StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
            }
            Config.SetConfigurationValue("Language", lang);
            CustomMessageBox.Show(this, confirm, ConfigSuite.Internationalization.StringTable.ConfigEditor_NeedRestart_Alert_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #region "Custom Resolution & Custom Modifier Resolution"

        private void OnResolutionRadioChecked(object d, System.Windows.RoutedEventArgs e)
        {
        }

        // custom resolution management
        private void OnDefaultResolutionChecked(object d, System.Windows.RoutedEventArgs e)
        {
            // Applies the combo's selected size when there is one, enables the combo in black
            // text, and disables the custom width and height panel. IsDefaultResolution and
            // IsCustomResolution are set as a complementary pair. The handler does nothing while
            // the combo is null.
            if (cmbDefaultResolution != null)
            {
                if (cmbDefaultResolution.SelectedIndex != -1)
                    Resolution = (System.Windows.Size)cmbDefaultResolution.SelectedItem;

                cmbDefaultResolution.IsEnabled = true;
                cmbDefaultResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x00, 0x00, 0x00));

                stkCustomResolution.IsEnabled = false;

                IsDefaultResolution = true;
                IsCustomResolution = false;
            }
        }

        private void OnCustomResolutionChecked(object d, System.Windows.RoutedEventArgs e)
        {
            // Needs a loaded project and the combo. It grays out and disables the combo and
            // enables the custom panel.
            if (ProjectSettingsHandler.CurrentProjectSetting == null || cmbDefaultResolution == null)
                return;

            cmbDefaultResolution.IsEnabled = false;
            cmbDefaultResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x80, 0x80, 0x80));

            stkCustomResolution.IsEnabled = true;

            IsDefaultResolution = false;
            IsCustomResolution = true;

            int width, height;
            // The resolution changes only when both text boxes parse as integers. For example,
            // "1280" and "abc" leaves Resolution as it was.
            if (int.TryParse(txtResolutionWidth.Text, out width) && int.TryParse(txtResolutionHeight.Text, out height))
            {
                Resolution = new System.Windows.Size(width, height);
            }
        }

        private void OnDefaultModResolutionChecked(object d, System.Windows.RoutedEventArgs e)
        {
            // Counterpart of OnDefaultResolutionChecked for the scaling modifier. Unlike the
            // custom handler below, it does not require a loaded project. It raises
            // IsKeepAspectRatioEnabled because the modifier mode feeds that property.
            if (cmbDefaultModResolution == null)
                return;

            if (cmbDefaultModResolution.SelectedIndex != -1)
                ScalingModifier = (System.Windows.Size)cmbDefaultModResolution.SelectedItem;

            cmbDefaultModResolution.IsEnabled = true;
            cmbDefaultModResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x00, 0x00, 0x00));

            stkCustomModResolution.IsEnabled = false;

            IsDefaultModResolution = true;
            IsCustomModResolution = false;

            QueryPropertyChanged("IsKeepAspectRatioEnabled");
        }

        private void OnCustomModResolutionChecked(object d, System.Windows.RoutedEventArgs e)
        {
            // Same steps as OnCustomResolutionChecked, applied to the modifier combo, panel and
            // text boxes. ScalingModifier is set only when both width and height parse as
            // integers.
            if (ProjectSettingsHandler.CurrentProjectSetting == null || cmbDefaultModResolution == null)
                return;

            cmbDefaultModResolution.IsEnabled = false;
            cmbDefaultModResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x80, 0x80, 0x80));

            stkCustomModResolution.IsEnabled = true;

            IsDefaultModResolution = false;
            IsCustomModResolution = true;

            int width, height;
            if (int.TryParse(txtModResolutionWidth.Text, out width) && int.TryParse(txtModResolutionHeight.Text, out height))
            {
                ScalingModifier = new System.Windows.Size(width, height);
            }

            QueryPropertyChanged("IsKeepAspectRatioEnabled");
        }

        /// <summary>
        /// True only while the scaling modifier is in use and both stored modifier dimensions are
        /// -1, the pair that OnScalingModifierDefaultChecked writes. For example, width -1 with
        /// height 600 gives false.
        /// </summary>
        public bool IsKeepAspectRatioEnabled
        {
            get
            {
                return UsingScalingModifier
                    && ProjectSettingsHandler.ScalingModifierWidth == -1
                    && ProjectSettingsHandler.ScalingModifierHeight == -1;
            }
        }

        /// <summary>
        /// The setter skips writes of an unchanged value and raises no change notification itself.
        /// </summary>
        public bool KeepAspectRatio
        {
            get { return ProjectSettingsHandler.KeepAspectRatio; }
            set
            {
                if (value == ProjectSettingsHandler.KeepAspectRatio)
                    return;
                ProjectSettingsHandler.KeepAspectRatio = value;
            }
        }

        // custom resolution management
        private void OnScalingModifierDefaultChecked(object d, System.Windows.RoutedEventArgs e)
        {
            // Requires a loaded project, the modifier combo, and a RadioButton sender. It stores
            // -1 for both modifier dimensions and disables both the combo and the custom panel. It
            // clears both the default and custom flags, a third state distinct from the other two
            // modifier handlers.
            if (ProjectSettingsHandler.CurrentProjectSetting == null || cmbDefaultModResolution == null)
                return;

            if (!(d is System.Windows.Controls.RadioButton button))
                return;
            ProjectSettingsHandler.ScalingModifierWidth = -1;
            ProjectSettingsHandler.ScalingModifierHeight = -1;

            cmbDefaultModResolution.IsEnabled = false;
            cmbDefaultModResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x80, 0x80, 0x80));

            stkCustomModResolution.IsEnabled = false;

            IsDefaultModResolution = false;
            IsCustomModResolution = false;

            QueryPropertyChanged("IsKeepAspectRatioEnabled");
        }

        #region "Screen Sizes"
        /// <summary>
        /// Each read enumerates display modes with EnumDisplaySettings, raising the mode index
        /// until the call returns false. Every width and height pair not already in
        /// WindowSizeHistory is appended if it has at least 8 bits per pixel, so the shared list
        /// only grows across reads.
        /// </summary>
        public List<Size> WindowSizeEntries {
            get {
                DEVMODE vDevMode = new DEVMODE();
                for (int i = 0; EnumDisplaySettings(null, i, ref vDevMode); i++)
                    if (WindowSizeHistory.Cast<Size>().Where(x => x.Width == vDevMode.dmPelsWidth
                                                        && x.Height == vDevMode.dmPelsHeight)
                                               .ToList().Count <= 0
                        && vDevMode.dmBitsPerPel >= 8)
                        WindowSizeHistory.Add(new Size(vDevMode.dmPelsWidth, vDevMode.dmPelsHeight));

                // With one entry or none after enumeration, the list is cleared and refilled with
                // twenty fixed sizes. For example, if only 1920x1080 is found, the count is 1 and
                // the fixed list replaces it. Once two or more entries exist, later reads only
                // append to them.
                if (WindowSizeHistory.Count <= 1) {
                    WindowSizeHistory.Clear();

                    WindowSizeHistory.Add(new Size(640, 360));
                    WindowSizeHistory.Add(new Size(720, 480));
                    WindowSizeHistory.Add(new Size(800, 600));
                    WindowSizeHistory.Add(new Size(1024, 768));
                    WindowSizeHistory.Add(new Size(1280, 720));
                    WindowSizeHistory.Add(new Size(1280, 800));
                    WindowSizeHistory.Add(new Size(1280, 1024));
                    WindowSizeHistory.Add(new Size(1360, 768));
                    WindowSizeHistory.Add(new Size(1366, 768));
                    WindowSizeHistory.Add(new Size(1440, 900));
                    WindowSizeHistory.Add(new Size(1536, 864));
                    WindowSizeHistory.Add(new Size(1600, 900));
                    WindowSizeHistory.Add(new Size(1680, 1050));
                    WindowSizeHistory.Add(new Size(1920, 1080));
                    WindowSizeHistory.Add(new Size(1920, 1200));
                    WindowSizeHistory.Add(new Size(2048, 1152));
                    WindowSizeHistory.Add(new Size(2560, 1080));
                    WindowSizeHistory.Add(new Size(2560, 1440));
                    WindowSizeHistory.Add(new Size(3440, 1440));
                    WindowSizeHistory.Add(new Size(3840, 2160));
                }

                return WindowSizeHistory;
            }
        }
        #endregion

        /// <summary>
        /// The getter returns the stored size when it appears in WindowSizeEntries. Otherwise it
        /// checks CustomResolutionRadio as a side effect and returns the combo's selected item,
        /// else the combo's first item, else the stored size. For example, a stored 1000x700 that
        /// is not listed switches to custom and returns the combo's selection.
        /// </summary>
        public Size Resolution {
            get {
                Size s = new Size(ProjectSettingsHandler.ResolutionWidth, ProjectSettingsHandler.ResolutionHeight);

                if (WindowSizeEntries.Contains(s)) {
                    return s;
                }

                CustomResolutionRadio.IsChecked = true;
                return (cmbDefaultResolution.SelectedItem != null) ? (Size)cmbDefaultResolution.SelectedItem
                                                                   : cmbDefaultResolution.Items.Count > 0 ? (Size)cmbDefaultResolution.Items.GetItemAt(0)
                                                                                                          : s;
            }
            // Writes only while a project setting is loaded. It skips a size equal to the stored
            // one, so no notification is raised then, and raises "Resolution" after storing height
            // and width.
            set {
                if (ProjectSettingsHandler.CurrentProjectSetting != null) {
                    if (ProjectSettingsHandler.ResolutionHeight == value.Height
                        && ProjectSettingsHandler.ResolutionWidth == value.Width) {
                        return;
                    }
                    ProjectSettingsHandler.ResolutionHeight = value.Height;
                    ProjectSettingsHandler.ResolutionWidth = value.Width;

                    QueryPropertyChanged("Resolution");
                }
            }
        }
        /// <summary>
        /// The setter routes through Resolution, so the equality check and the "Resolution"
        /// notification apply. No notification names ResolutionWidth or ResolutionHeight.
        /// </summary>
        public double ResolutionWidth {
            get {
                return ProjectSettingsHandler.ResolutionWidth;
            }
            set {
                Resolution = new Size(value, ResolutionHeight);
            }
        }
        public double ResolutionHeight {
            get {
                return ProjectSettingsHandler.ResolutionHeight;
            }
            set {
                Resolution = new Size(ResolutionWidth, value);
            }
        }

        /// <summary>
        /// The setter stores the flag and raises UsingScalingModifier and IsKeepAspectRatioEnabled.
        /// It then colours the modifier combo black only when the modifier is on and rMod1 is
        /// checked, and gray in every other case.
        /// </summary>
        public bool UsingScalingModifier {
            get {
                return ProjectSettingsHandler.UsingScalingModifier;
            }
            set {
                ProjectSettingsHandler.UsingScalingModifier = value;
                QueryPropertyChanged("UsingScalingModifier");
                QueryPropertyChanged("IsKeepAspectRatioEnabled");

                if (value == true && rMod1.IsChecked.Value == true) {
                    cmbDefaultModResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x00, 0x00, 0x00));
                    return;
                }

                cmbDefaultModResolution.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 0x80, 0x80, 0x80));
            }
        }

        #endregion

    }
}
