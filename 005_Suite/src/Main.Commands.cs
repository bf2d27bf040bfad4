/*
 * Wires the main window's ribbon commands to their handlers and implements the project, save,
 * runtime and project-setting handlers among them. BindCommands adds one CommandBinding per
 * command: each command's CanExecute check decides whether its ribbon item is enabled, and its
 * Executed handler runs when the command is raised inside this window. Opening or creating a
 * project closes the current one first. Saves go through each view's Save menu command. The
 * runtime commands start or stop a separate process tracked in RuntimeProcess, and the
 * project-setting commands copy the ribbon's chosen items into ProjectSettingsHandler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using AvalonDock;
using ConfigSuite.Configuration;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using Microsoft.Win32;
using Suite.Controls;
using Graphics.DockableWindows;
using Suite.Dialogs;
using MessageSeverity = ConfigSuite.ProjectSettings.LogLevel.MessageSeverity;

namespace Suite
{
    /// <summary>
    /// The ribbon's commands (AppCommands, app.xaml's resources) bound to their Executed and CanExecute handlers, and the
    /// Executed handlers no piece held (new, open, save, save as, save all, run, stop, restart, remote tools, startup
    /// screen, log level, initial user, alarm configuration), each joining the closures and dialogs the pieces have.
    /// The commands of the ribbon items with no handler in any piece are listed in README.
    /// </summary>
    public partial class Main
    {
        /// <summary>The language items of the application menu: the command's LabelTitle is the language's name.</summary>
        private static readonly string[] LanguageCommandKeys = { "DeutschCommand", "EnglishCommand", "FrancaisCommand", "PortuguesCommand" };

        /// <summary>
        /// The binding is added to this window, so a command raised from any element inside it
        /// routes up to these handlers.
        /// </summary>
        private void Bind(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandBindings.Add(new CommandBinding(command, executed, canExecute));
        }

        /// <summary>Called once the view is loaded (InitializeComponent).</summary>
        private void BindCommands()
        {
            // Several commands share handlers. Find and SearchTags both call FocusTagFinder,
            // PropertyWindow and PropertyW both toggle the property pane, and ImportShortcut and
            // ExportShortcut serve both tag groups and alarm notifications.
            Bind(AppCommands.Undo, UndoCommand, CanExecuteUndo);
            Bind(AppCommands.Redo, RedoCommand, CanExecuteRedo);
            Bind(AppCommands.Help, OpenHelpGuide, OnCanExecuteAlways);
            Bind(AppCommands.Run, OnRunExecuted, CanExecuteWithProject);
            Bind(AppCommands.RunSmall, OnRunSmallExecuted, CanExecuteWithProject);
            Bind(AppCommands.Stop, StopProject, CanExecuteStop);
            Bind(AppCommands.Restart, OnRestartExecuted, CanExecuteWhenRunning);
            Bind(AppCommands.DataWatcher, LaunchDataWatcher, CanExecuteWhenRunning);
            Bind(AppCommands.ValidateApp, OnValidateProjectClick, CanExecuteBuild);
            // SaveAs, SaveAll and both web saves share CanExecuteSaveAs, so they are enabled and
            // disabled together, while plain Save has its own check.
            Bind(AppCommands.Save, OnSaveExecuted, CanExecuteSave);
            Bind(AppCommands.SaveAs, OnSaveAsExecuted, CanExecuteSaveAs);
            Bind(AppCommands.SaveAll, OnSaveAllExecuted, CanExecuteSaveAs);
            Bind(AppCommands.SaveAllWeb, OnSaveAllWebExecuted, CanExecuteSaveAs);
            Bind(AppCommands.SaveAllForWeb, OnSaveAllForWebExecuted, CanExecuteSaveAs);
            Bind(AppCommands.Open, OnOpenProjectExecuted, OnCanExecuteAlways);
            Bind(AppCommands.PropertyWindow, TogglePropertyVisibility, OnCanExecuteDockableState);
            Bind(AppCommands.ResetLayout, ResetDockLayout, OnCanExecuteAlways);
            Bind(AppCommands.New, OnNewProjectExecuted, OnCanExecuteAlways);
            Bind(AppCommands.CreateShortcut, CreateProjectShortcut, CanExecuteWithProject);
            // Every screen-insert command uses OnCanExecuteInsert as its check, so all of them are
            // enabled exactly when a screen is the active view.
            Bind(AppCommands.Graphics_InsertSlider, OnInsertSliderExecuted, OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertBrowser, OnInsertBrowserExecuted, OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertDateTimePicker, OnInsertDateTimePickerExecuted, OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertVideoPlayer, OnInsertVideoPlayerExecuted, OnCanExecuteInsert);
            // Each lambda passes a field of this window and a key string to InsertGraphicsObject.
            // The trend insert further down is the only one that passes null in place of the
            // field.
            Bind(AppCommands.Graphics_InsertBitmap, (s, e) => InsertGraphicsObject(InsBitmap, "GraphicsInsertBitmap"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertButton, (s, e) => InsertGraphicsObject(InsButton, "GraphicsInsertButton"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertCheckBox, (s, e) => InsertGraphicsObject(InsChBox, "GraphicsInsertCheckBox"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertComboBox, (s, e) => InsertGraphicsObject(InsCbBox, "GraphicsInsertComboBox"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertLabel, (s, e) => InsertGraphicsObject(InsLabel, "GraphicsInsertLabel"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertRadioButton, (s, e) => InsertGraphicsObject(InsRdButton, "GraphicsInsertRadioButton"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertEditBox, (s, e) => InsertGraphicsObject(InsEdBox, "GraphicsInsertEditBox"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertSymbol, (s, e) => InsertGraphicsObject(insSymbol, "GraphicsInsertSymbol"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertListBox, (s, e) => InsertGraphicsObject(InsListBox, "GraphicsInsertListBox"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertRectangle, (s, e) => InsertGraphicsObject(insRect, "GraphicsInsertRectangle"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertPolygon, (s, e) => InsertGraphicsObject(insPolygon, "GraphicsInsertPolygon"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertLine, (s, e) => InsertGraphicsObject(insLine, "GraphicsInsertLine"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertEllipse, (s, e) => InsertGraphicsObject(insEllipse, "GraphicsInsertEllipse"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertPolyLine, (s, e) => InsertGraphicsObject(insPolLine, "GraphicsInsertPolyLine"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertGroupScreen, (s, e) => InsertGraphicsObject(insGrpScr, "GraphicsInsertGroupScreen"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertMenu, (s, e) => InsertGraphicsObject(insMenu, "GraphicsInsertMenu"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertTab, (s, e) => InsertGraphicsObject(insTab, "GraphicsInsertTab"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertAlarm, (s, e) => InsertGraphicsObject(insAlarm, "GraphicsInsertAlarm"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertMultiTagViewer, (s, e) => InsertGraphicsObject(insMTV, "GraphicsInsertMultiTagViewer"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertTrendScottPlot, (s, e) => InsertGraphicsObject(insTrendScottPlot, "GraphicsInsertTrendScottPlot"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertMatrixGrid, (s, e) => InsertGraphicsObject(insMatrixGrid, "GraphicsInsertMatrixGrid"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertUserObject, (s, e) => InsertGraphicsObject(insUserObject, "GraphicsInsertUserObject"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertDataGrid, (s, e) => InsertGraphicsObject(insDataGrid, "GraphicsInsertDataGrid"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertDashboard, (s, e) => InsertGraphicsObject(insDashboard, "GraphicsInsertDashboard"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertSmartMessage, (s, e) => InsertGraphicsObject(InsSmartMessage, "GraphicsInsertSmartMessage"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertBarGraph, (s, e) => InsertGraphicsObject(InsBarGraph, "GraphicsInsertBarGraph"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertScatterGraph, (s, e) => InsertGraphicsObject(InsScatterGraph, "GraphicsInsertScatterGraph"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertPieGraph, (s, e) => InsertGraphicsObject(InsPieGraph, "GraphicsInsertPieGraph"), OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertTrend, (s, e) => InsertGraphicsObject(null, "GraphicsInsertTrend"), OnCanExecuteInsert);
            // Z-order changes and delete are sent to the active view as named menu commands and
            // share OnCanExecuteZIndex, so they are enabled together.
            Bind(AppCommands.Graphics_MoveToFront, (s, e) => currentView.MenuCommand("MoveToFront"), OnCanExecuteZIndex);
            Bind(AppCommands.Graphics_MoveToBack, (s, e) => currentView.MenuCommand("MoveToBack"), OnCanExecuteZIndex);
            Bind(AppCommands.Graphics_MoveTopmost, (s, e) => currentView.MenuCommand("MoveTopmost"), OnCanExecuteZIndex);
            Bind(AppCommands.Graphics_MoveBackmost, (s, e) => currentView.MenuCommand("MoveBackmost"), OnCanExecuteZIndex);
            Bind(AppCommands.Del, (s, e) => currentView.MenuCommand("GraphicsDelete"), OnCanExecuteZIndex);
            Bind(AppCommands.ImportTagsGroup, ImportShortcut, CanExecuteDocumentEdit);
            Bind(AppCommands.ExportTagsGroup, ExportShortcut, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveTags_TagsGroup, DeleteGroupsCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.ImportAlarmNotification, ImportShortcut, CanExecuteDocumentEdit);
            Bind(AppCommands.ExportAlarmNotification, ExportShortcut, CanExecuteDocumentEdit);
            Bind(AppCommands.OpcUaTagIntegration, TagIntegrationShortcut, CanExecuteDocumentEdit);
            // The rule-based commands follow the same pattern: a named menu command sent to the
            // active view, gated by CanExecuteDocumentEdit.
            Bind(AppCommands.RbsNewFact, (s, e) => currentView.MenuCommand("NewFact"), CanExecuteDocumentEdit);
            Bind(AppCommands.RbsNewAssertion, (s, e) => currentView.MenuCommand("NewAssertion"), CanExecuteDocumentEdit);
            Bind(AppCommands.RbsNewAction, (s, e) => currentView.MenuCommand("NewAction"), CanExecuteDocumentEdit);
            // RbsImport and RbsExport reuse ImportCommand and ExportCommand, the same handlers as
            // the general Import and Export commands further down.
            Bind(AppCommands.RbsImport, ImportCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RbsExport, ExportCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.SearchTags, FocusTagFinder, OnCanExecuteAlways);
            Bind(AppCommands.AccessEngineering, ConfigureEngineeringAccess, CanExecuteWithProject);
            Bind(AppCommands.Graphics_Resize_Width, OnResizeWidthExecuted, OnCanResizeExecute);
            Bind(AppCommands.Graphics_Resize_Height, OnResizeHeightExecuted, OnCanResizeExecute);
            Bind(AppCommands.Graphics_Resize_Width_Height, OnResizeWidthHeightExecuted, OnCanResizeExecute);
            Bind(AppCommands.Graphics_InsertAlignLefts, ExecuteAlignLefts, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertAlignCenters, ExecuteAlignCenters, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertAlignRights, ExecuteAlignRights, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertAlignTops, ExecuteAlignTops, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertAlignMiddles, ExecuteAlignMiddles, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertAlignBottoms, ExecuteAlignBottoms, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertMakeHorizontalSpacingEqual, ExecuteMakeHorizontalSpacingEqual, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertIncreaseHorizontalSpacing, ExecuteIncreaseHorizontalSpacing, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertDecreaseHorizontalSpacing, ExecuteDecreaseHorizontalSpacing, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertRemoveHorizontalSpacing, ExecuteRemoveHorizontalSpacing, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertMakeVerticalSpacingEqual, ExecuteMakeVerticalSpacingEqual, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertIncreaseVerticalSpacing, ExecuteIncreaseVerticalSpacing, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertDecreaseVerticalSpacing, ExecuteDecreaseVerticalSpacing, OnCanExecuteRibbons);
            Bind(AppCommands.Graphics_InsertRemoveVerticalSpacing, ExecuteRemoveVerticalSpacing, OnCanExecuteRibbons);
            // Group box and .NET control inserts use the general insert check, while grouping and
            // ungrouping each have their own checks.
            Bind(AppCommands.Graphics_InsertGroupbox, ExecuteInsertGroupbox, OnCanExecuteInsert);
            Bind(AppCommands.Graphics_InsertObjGrouping, ExecuteInsertObjGrouping, OnCanGroupExecute);
            Bind(AppCommands.Graphics_InsertObjUngrouping, ExecuteInsertObjUngrouping, OnCanUngroupExecute);
            Bind(AppCommands.Graphics_InsertNetControl, ExecuteInsertNetControl, OnCanExecuteInsert);
            Bind(AppCommands.Find, FocusTagFinder, OnCanExecuteAlways);
            Bind(AppCommands.PropertyW, TogglePropertyVisibility, OnCanExecuteDockableState);
            Bind(AppCommands.SearchWindow, ToggleFindVisibility, OnCanExecuteAlways);
            Bind(AppCommands.InsertTag, InsertTagCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveTag, RemoveTagCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.Export, ExportCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.Import, ImportCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.Verify, VerifyCommand, CanExecuteBuild);
            Bind(AppCommands.InsertAlarm, ExecuteInsertAlarm, CanExecuteAlarmsDock);
            Bind(AppCommands.RemoveAlarm, ExecuteRemoveAlarm, CanExecuteAlarmsDock);
            Bind(AppCommands.ExportAlarm, ExecuteExportAlarm, CanExecuteAlarmsDock);
            Bind(AppCommands.ImportAlarm, ExecuteImportAlarm, CanExecuteAlarmsDock);
            Bind(AppCommands.InsertHistory, OnInsertHistoryExecuted, CanExecuteHistoryDock);
            Bind(AppCommands.RemoveHistory, OnRemoveHistoryExecuted, CanExecuteHistoryDock);
            Bind(AppCommands.ExportHistory, OnExportHistoryExecuted, CanExecuteHistoryDock);
            Bind(AppCommands.ImportHistory, OnImportHistoryExecuted, CanExecuteHistoryDock);
            Bind(AppCommands.ExportTunneling, OnExportTunnelingExecuted, CanExecuteDocumentEdit);
            Bind(AppCommands.ImportTunneling, OnImportTunnelingExecuted, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertImage, OnInsertImageExecuted, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveImage, OnDeleteImageExecuted, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertEvent, InsertEventCommand, CanExecuteEventsDock);
            Bind(AppCommands.RemoveEvent, RemoveEventCommand, CanExecuteEventsDock);
            Bind(AppCommands.ExportTrigger, ExportTriggerCommand, CanExecuteEventsDock);
            Bind(AppCommands.ImportTrigger, ImportTriggerCommand, CanExecuteEventsDock);
            Bind(AppCommands.InsertOPCItem, InsertOpcItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveOPCItem, RemoveOpcItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertPIItem, InsertPiItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemovePIItem, RemovePiItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.ExportRecipe, ExportRecipeCommand, CanExecuteRecipeDock);
            Bind(AppCommands.ImportRecipe, ImportRecipeCommand, CanExecuteRecipeDock);
            Bind(AppCommands.ExportLanguage, ExportLanguageCommand, CanExecuteLanguageDock);
            Bind(AppCommands.ImportLanguage, ImportLanguageCommand, CanExecuteLanguageDock);
            Bind(AppCommands.InsertLanguages, InsertLanguageCommand, CanExecuteLanguageEdit);
            Bind(AppCommands.RemoveLanguage, RemoveLanguageCommand, CanExecuteLanguageEdit);
            Bind(AppCommands.InsertDriverItem, InsertDriverItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveDriverItem, RemoveDriverItemCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.DriverTagIntegration, TagIntegrationCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertChart, InsertChartCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveChart, RemoveChartCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertTable, InsertTableCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveTable, RemoveTableCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertDataGrid, InsertDataGridCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveDataGrid, RemoveDataGridCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.InsertReportImage, InsertReportImageCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.RemoveReportImage, RemoveReportImageCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.SetBold, SetBoldCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.SetItalic, SetItalicCommand, CanExecuteDocumentEdit);
            Bind(AppCommands.SetUnderline, ExecuteSetUnderline, CanExecuteDocumentEdit);
            Bind(AppCommands.AlignLeft, ExecuteAlignLeft, CanExecuteDocumentEdit);
            Bind(AppCommands.AlignCenter, ExecuteAlignCenter, CanExecuteDocumentEdit);
            Bind(AppCommands.AlignRight, ExecuteAlignRight, CanExecuteDocumentEdit);
            Bind(AppCommands.SetBullets, ExecuteSetBullets, CanExecuteDocumentEdit);
            Bind(AppCommands.SetNumbering, ExecuteSetNumbering, CanExecuteDocumentEdit);
            Bind(AppCommands.SetColor, ExecuteSetColor, CanExecuteDocumentEdit);
            Bind(AppCommands.ExportUserFunction, ExportUserFunctionCommand, OnCanExecuteAlways);
            Bind(AppCommands.ImportUserFunction, ImportUserFunctionCommand, OnCanExecuteAlways);
            Bind(AppCommands.NavigationTree, ToggleNavigationTreeVisibility, OnCanExecuteAlways);
            Bind(AppCommands.LogicalTree, ToggleLogicalTreeVisibility, OnCanExecuteAlways);
            Bind(AppCommands.OutputWindow, ToggleOutputVisibility, OnCanExecuteAlways);
            Bind(AppCommands.LogWindow, ToggleLogVisibility, OnCanExecuteAlways);
            Bind(AppCommands.BuildWindow, ToggleBuildWindowVisibility, OnCanExecuteAlways);
            // The security, server, connection, notification and backup dialogs all need an open
            // project (CanExecuteWithProject).
            Bind(AppCommands.Users, ShowUsersDialog, CanExecuteWithProject);
            Bind(AppCommands.TemplateSecurity, ShowTemplatesSecurityDialog, CanExecuteWithProject);
            Bind(AppCommands.SecuritySettings, ShowSecuritySettingsDialog, CanExecuteWithProject);
            Bind(AppCommands.Profiles, ShowUserProfileDialog, CanExecuteWithProject);
            Bind(AppCommands.Register, HandleRegisterCommand, OnCanExecuteAlways);
            Bind(AppCommands.OpcServer, ShowOpcServerDialog, CanExecuteWithProject);
            Bind(AppCommands.DateTimeSettings, ShowDateTimeSettingsDialog, CanExecuteWithProject);
            Bind(AppCommands.AddScriptReference, ShowAddScriptReferenceDialog, CanExecuteWithProject);
            Bind(AppCommands.ManageDBConn, ShowDatabaseConnectionsDialog, CanExecuteWithProject);
            Bind(AppCommands.ManageEmails, cmdMailNotifications_Executed, CanExecuteWithProject);
            Bind(AppCommands.ManageWhatsapp, cmdSsmNotifications_Executed, CanExecuteWithProject);
            Bind(AppCommands.BackupProject, BackupProject2, CanExecuteWithProject);
            Bind(AppCommands.AlarmsConfig, OnAlarmsConfigExecuted, CanExecuteWithProject);
            Bind(AppCommands.InitialUser, OnInitialUserExecuted, CanExecuteWithProject);
            Bind(AppCommands.StartupGraphic, OnStartupGraphicExecuted, CanExecuteWithProject);
            Bind(AppCommands.LogLevel, OnLogLevelExecuted, CanExecuteWithProject);
            // RemoteTools, like New, Open and Help, is always enabled, so it works before any
            // project is open.
            Bind(AppCommands.RemoteTools, OnRemoteToolsExecuted, OnCanExecuteAlways);
            // The language commands are looked up by key in resources, so FindResource throws if a
            // key is absent; all four share one handler.
            foreach (string key in LanguageCommandKeys)
                Bind((ICommand)FindResource(key), OnLanguageChangeRequested, OnCanExecuteAlways);
        }

        /// <summary>An object can be inserted whenever a screen is the active view (OnCanExecuteRibbons is the align
        /// commands' check: two objects selected).</summary>
        private void OnCanExecuteInsert(object sender, CanExecuteRoutedEventArgs e)
        {
            // A type test rather than a null check: a null view, or any view that is not a
            // GraphicsDock, disables inserting.
            e.CanExecute = currentView is GraphicsDock;
        }

        /// <summary>The runtime the studio started runs until it exits.</summary>
        internal static bool IsRunning
        {
            // HasExited is read only when a process is held. After StopProject clears the field,
            // the check is false without touching any process.
            get { return RuntimeProcess != null && !RuntimeProcess.HasExited; }
        }

        #region project

        /// <summary>NewProject gives the folder and the name; the project's settings file is written there and opened.</summary>
        private void OnNewProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            NewProject dialog = new NewProject { Owner = this };
            // CloseProject runs only after the dialog is confirmed. When it returns false, the
            // current project stays open and nothing is created.
            if (dialog.ShowDialog() != true || !CloseProject())
                return;
            string folder = dialog.Path;
            // CreateDirectory does nothing when the folder already exists, so a new project can be
            // placed in an existing folder.
            Directory.CreateDirectory(folder);
            // The settings file is named after the project, for example folder C:\Work and name
            // Line1 give C:\Work\Line1.prj. The file is written before InitializeProject opens it.
            string project = Path.Combine(folder, dialog.ProjName + ".prj");
            ProjectSettingsHandler.newProjectSettings(project);
            InitializeProject(project, false);
        }

        private void OnOpenProjectExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = "Project (*.prj)|*.prj", CheckFileExists = true };
            // The last folder is used only while it still exists; a deleted or moved folder leaves
            // the dialog's own default.
            string lastFolder = Config.GetConfigurationValue("LastProjectDirOpened");
            if (!string.IsNullOrEmpty(lastFolder) && Directory.Exists(lastFolder))
                dialog.InitialDirectory = lastFolder;
            // The current project is closed only after a file is chosen, so cancelling the file
            // dialog keeps it open.
            if (dialog.ShowDialog(this) != true || !CloseProject())
                return;
            // The folder is remembered before the project loads, so it is stored even if
            // InitializeProject then throws.
            Config.SetConfigurationValue("LastProjectDirOpened", Path.GetDirectoryName(dialog.FileName));
            InitializeProject(dialog.FileName, false);
        }

        #endregion

        #region save

        private sealed partial class DockSaveContext
        {
            /// <summary>
            /// The window and the pane a single save works on; OnSaveExecuted fills both before
            /// calling SaveContent.
            /// </summary>
            public Main Owner;
            public ManagedContent Content;
        }

        /// <summary>Saves the document of a pane that shows one, through its view (which hands its rows to the document).</summary>
        private void dockManager_String3(ManagedContent content)
        {
            // Panes that are not views, and views whose document is not an AbstractDocument, are
            // skipped without notice.
            IView view = content as IView;
            if (view != null && view.Document is AbstractDocument)
                view.MenuCommand("Save");
        }

        private void SaveDockableContents(List<DockableContent> contents)
        {
            // Panes are saved in list order. Nothing here catches exceptions, so one failing save
            // stops the rest.
            foreach (DockableContent content in contents)
                dockManager_String3(content);
        }

        private void OnSaveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // ActiveView as ManagedContent is null when there is no active view or it is not a
            // ManagedContent; the context then carries null.
            new DockSaveContext { Owner = this, Content = ActiveView as ManagedContent }.SaveContent();
        }

        private void OnSaveAsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Save As calls the document directly instead of the view's Save menu command. It does
            // nothing unless the active view holds an AbstractDocument.
            if (ActiveView != null && ActiveView.Document is AbstractDocument document)
                document.SaveAs();
        }

        private void OnSaveAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only dockable panes that are views are gathered. ToList copies them, so the save
            // works on a fixed list even if panes change meanwhile.
            new DockSaveAllContext { Owner = this, Contents = dockManager.DockableContents.Where(c => c is IView).ToList() }.SaveContents();
        }

        /// <summary>Save all, then the project's documents as HTML for the web (the tree's command).</summary>
        private void OnSaveAllWebExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The save runs first, then the tree's command is executed with MyTree as its target,
            // so the bindings on the tree handle it.
            OnSaveAllExecuted(sender, e);
            TreeViewCommands.SaveHTMLAllDocs.Execute(null, MyTree);
        }

        /// <summary>Save all, then the open documents as HTML for the web (the tree's command).</summary>
        private void OnSaveAllForWebExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OnSaveAllExecuted(sender, e);
            // Differs from OnSaveAllWebExecuted only in the tree command it runs afterwards.
            TreeViewCommands.SaveHTMLAllOpenDocs.Execute(null, MyTree);
        }

        #endregion

        #region runtime

        /// <summary>The runtime program beside the studio, started with the project file (as the project's shortcut).</summary>
        private void StartRuntime()
        {
            // A second Run while the runtime is alive does nothing, so only one process is started
            // from here at a time.
            if (IsRunning)
                return;
            // Everything is saved before starting. Null sender and args are passed because the
            // save handler reads neither.
            OnSaveAllExecuted(null, null);
            // The project path is quoted so a path with spaces reaches the runtime as a single
            // argument; the working directory is the install folder.
            RuntimeProcess = Process.Start(new ProcessStartInfo(Paths.AppendInstallPath("RunTime.exe"), "\"" + Paths.Project + "\"")
            {
                WorkingDirectory = Paths.InstallPath
            });
        }

        private void OnRunExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            StartRuntime();
        }

        private void OnRunSmallExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            StartRuntime();
        }

        private void StopProject(object sender, RoutedEventArgs e)
        {
            // RuntimeProcess is cleared right after the helper stops the runtime, so IsRunning
            // reads false at once without waiting for HasExited.
            ProcessHelper.StopRuntime();
            RuntimeProcess = null;
        }

        private void OnRestartExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Because StopProject clears RuntimeProcess, StartRuntime's IsRunning check passes,
            // everything is saved again, and a fresh process starts.
            StopProject(sender, e);
            StartRuntime();
        }

        #endregion

        #region project settings

        private void OnRemoteToolsExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Shown modally; its result is not read, so closing it in any way simply returns.
            new RemoteToolsDialog { Owner = this }.ShowDialog();
        }

        /// <summary>The ribbon's startup screen box: its chosen screen is the project's startup screen.</summary>
        private void OnStartupGraphicExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The chosen item's Content must be a string; any other content sets the startup
            // screen to null. With no selection, the setting is left unchanged.
            Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem item = cmbStartupScreen.SelectedItem as Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem;
            if (item != null)
                ProjectSettingsHandler.StartupScreen = item.Content as string;
        }

        /// <summary>The ribbon's initial user box: its chosen user logs in when the runtime starts.</summary>
        private void OnInitialUserExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Same rule as the startup screen: non-string content sets null, and no selection
            // changes nothing.
            Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem item = cbIntialUser.SelectedItem as Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem;
            if (item != null)
                ProjectSettingsHandler.InitialUser = item.Content as string;
        }

        /// <summary>The project's alarm enumerations: the dialog keeps them in the project's settings and renames them in the tags.</summary>
        private void OnAlarmsConfigExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The using block disposes the dialog after it closes, which requires
            // AlarmsConfigDialog to implement IDisposable.
            using (WPFHelpers.Dialogs.AlarmsConfigDialog dialog = new WPFHelpers.Dialogs.AlarmsConfigDialog { Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner })
                dialog.ShowDialog();
        }

        /// <summary>The log level box's chosen severity (its item's text) is the project's log level.</summary>
        private void OnLogLevelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The item comes from the command parameter, not from a box's selection as in the two
            // handlers above.
            Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem item = e.Parameter as Microsoft.Windows.Controls.Ribbon.RibbonComboBoxItem;
            MessageSeverity level;
            // Enum.TryParse matches the text against member names case-sensitively and also
            // accepts numeric text. Null, unmatched text, or a parameter that is not an item
            // leaves the log level unchanged.
            if (item != null && Enum.TryParse(item.Content as string, out level))
                ProjectSettingsHandler.LogLevel = level;
        }

        #endregion
    }
}
