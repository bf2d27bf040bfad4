using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AvalonDock;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Graphics;
using Graphics.DockableWindows;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Tag;
using Suite.Dialogs;
using WPFHelpers.Dialogs;

namespace Suite
{
    /// <summary>
    /// The hooks that Main's constructor and pieces register or call and that no piece held, each written from its name
    /// and its callers: the data types (UDT) followed through the tag manager, the code checks the editors ask for, the
    /// report's selections, the layout, the help window and the project's migration backup.
    /// </summary>
    public partial class Main
    {
        #region data types

        // A data type renamed, changed or deleted: the open tags views list the types anew.
        private void TagManager_OnUDTRenamed(string oldName, string newName) { Dispatcher.Invoke(UpdateCMBTagTypes); }

        private void TagManager_OnUDTFolderRenamed(List<string> oldNames, List<string> newNames) { Dispatcher.Invoke(UpdateCMBTagTypes); }

        private void TagManager_OnUDTChanged(string oldName, string newName) { Dispatcher.Invoke(UpdateCMBTagTypes); }

        private void TagManager_OnUDTDeleted(string name) { Dispatcher.Invoke(UpdateCMBTagTypes); }

        private void TagManager_OnTagManagerReloading(string name) { Dispatcher.Invoke(UpdateCMBTagTypes); }

        /// <summary>A data type still used by tags is not deleted: the user is told which.</summary>
        private void TagManager_OnUDTDeleteDlg(string name)
        {
            CustomMessageBox.Show(string.Format(StringTable.TView_CanSaveDataType, name), StringTable.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void TagManager_OnUDTFolderDeleteDlg(List<string> namesInUse)
        {
            TagManager_OnUDTDeleteDlg(string.Join(", ", namesInUse));
        }

        #endregion

        #region code checks asked by the editors

        /// <summary>
        /// Compiles a script (or, with isExpression, an expression) as its owner compiles it and gives its errors, one a
        /// line ("line: error"); empty when it compiles. A multi-tag viewer's item takes its parameters (GItemLogic's val,
        /// index, when none are given); a screen's object is compiled with the screen's compiler and context (its unit, objects and
        /// screen tags), as GLogic.Validate does.
        /// </summary>
        private string ValidateCode(string code, string name, string parameters, bool isMultiTagViewer, bool isExpression, bool isEvent, IDocument document)
        {
            if (string.IsNullOrWhiteSpace(code))
                return "";
            GDocument screen = document as GDocument;
            using (LogicalFactory factory = new LogicalFactory())
            using (ILogicalCompiler compiler = screen == null ? factory.CreateCompilerScript(false) : GDocument.CreateLogicalCompiler())
            {
                ILogicalUnit unit;
                if (isExpression)
                    unit = isMultiTagViewer ? factory.CreateGExprItem(name) : factory.CreateExpr();
                else if (!string.IsNullOrEmpty(parameters) || isMultiTagViewer)
                    unit = factory.CreateGUnitWithParameters(name, string.IsNullOrEmpty(parameters) ? Graphics.Objects.ItemObjects.GItemLogic.Parameters : parameters);
                else
                    unit = screen == null ? factory.CreateUnit() : factory.CreateGUnit(name);
                unit.SourceCode = code;
                if (screen != null)
                {
                    compiler.GenerateDll = false;
                    compiler.Units.Add(screen.getDocumentUnit());
                    compiler.Objects = screen.ObjectsName();
                    compiler.ScreenTagsDic = screen.ScreenTags.Dic;
                    compiler.Name = screen.Name;
                    compiler.Path = screen.Folder;
                }
                compiler.Units.Add(unit);
                compiler.Compile();
                return string.Join(Environment.NewLine, compiler.Errors.Select(e => e.Line + ": " + e.Error));
            }
        }

        /// <summary>An event's trigger expression (EventExpressionWrapper), checked as an expression.</summary>
        private string ValidateEventCode(string code, string documentName)
        {
            return ValidateCode(code, documentName, "", false, true, true, null);
        }

        #endregion

        #region views and panes

        private void OnUpdateLogicalTreeEvent(string hostName, ITag item)
        {
            logicalTreeViewDock.Tree.UpdateLogicalTreeViewEvent(hostName, item);
        }

        /// <summary>A node's document was renamed: the title follows the active view.</summary>
        private void StudioTreeView_UpdateDocNameHandler(Suite.Controls.StudioTreeNode node)
        {
            UpdateTitle();
        }

        // A report's chart or image selected: the property grid shows it (as OnTableOrDataGridSelected does tables).
        private void FlatChartControl_ChartSelectedEvent(object sender, MouseButtonEventArgs e) { ShowSelectedProperties(sender); }

        private void ReportView_ImageSelected(object sender, MouseButtonEventArgs e) { ShowSelectedProperties(sender); }

        private void ShowSelectedProperties(object sender)
        {
            IPropertyContainer pc = sender as IPropertyContainer;
            if (pc != null && PropertiesSection.Properties != pc)
                PropertiesSection.Properties = pc;
        }

        // Event handlers whose subscription stands in Main's constructor and that nothing says more of: empty.
        private void OnWindowSizeChanged(object sender, SizeChangedEventArgs e) { }

        private void TDock_DockStateChanged(DockableContent content, DockableContentState state) { }

        private void RulesView_RbsRuleViewSwitchMode(bool isBlockSettings) { }

        /// <summary>The layout saved when the project closed (Main.DocksAndCommands.cs SaveLayout(ProductTitle)).</summary>
        private bool RestoreLayout(DockingManager manager, Dictionary<string, IEditor> editors, Dictionary<string, string> parameters)
        {
            return File.Exists(ProductTitle) && manager.RestoreLayout(ProductTitle);
        }

        /// <summary>The style templates' licence changed: the project tree lists the templates anew.</summary>
        private void RefreshStyleTemplates()
        {
            treeViewDock.Tree.RefreshTemplates();
        }

        private void SVButton_Click(object sender, RoutedEventArgs e)
        {
            OnSaveExecuted(sender, null);
        }

        public string EngineeringSecurityMode
        {
            get { return HasEngineeringAccess ? StringTable.Yes : StringTable.No; }
        }

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        /// <summary>Puts the help program's window over the studio's, in the bounds given.</summary>
        private void ArrangeHelpWindow(Process helpProcess, System.Drawing.Rectangle bounds)
        {
            if (!helpProcess.HasExited)
                MoveWindow(helpProcess.MainWindowHandle, bounds.X, bounds.Y, bounds.Width, bounds.Height, true);
        }

        // The old ribbon's application menu as Main.WindowEvents.cs reads it: its popout holds the recent projects list.
        private ApplicationMenu RibbonApplicationMenu
        {
            get { return new ApplicationMenu { MruStackPane = lstRecentItems }; }
        }

        private sealed class ApplicationMenu
        {
            public ApplicationMenu RibbonPopout { get { return this; } }

            public ItemsControl MruStackPane;
        }

        /// <summary>The loading window Main shows while a project's documents load (none unless one is set).</summary>
        public LoadingView LoadingView { get; set; }

        #endregion

        #region licence

        // The engineering tag count the ribbon falls back to when a smaller one is refused (the default of
        // SuiteMainWindow.xaml.cs EngineeringNumberOfTags).
        private const string LIMITED_TAGS_LIC = "1500";

        /// <summary>Without an engineering licence (or in demo mode) nothing is edited: the open documents close.</summary>
        private void ifDemoModeRemoveDocuments()
        {
            foreach (ManagedContent content in dockManager.DockableContents.OfType<IView>().OfType<ManagedContent>().ToList())
            {
                if (((IView)content).Document == null || ((IView)content).Document.Close())
                    content.Close();
            }
        }

        #endregion

        #region project

        /// <summary>Before a project of an older version migrates: a backup (zip) of it beside its folder.</summary>
        private void BackupProjectForMigration()
        {
            BackupHelper.BeginProjectBackup(Path.GetDirectoryName(Paths.ProjectPath.TrimEnd('\\', '/')), false);
        }

        /// <summary>A project without its ProjectInfo file (opened next by InitializeProject) gets a new one.</summary>
        private void InsertScriptInProject(string project)
        {
            new Kernel.ProjectInfo.ProjectInfo().Save(false);
        }

        /// <summary>
        /// Stand-in: the project's registration data went to the maker's registration service, which is not here, so
        /// nothing is sent.
        /// </summary>
        private void CheckInfoSendRegister()
        {
        }

        #endregion

        #region timers and watchers

        /// <summary>
        /// The ribbon's font boxes get their lists (FontFamilyCollection and CommonlyUsedFontSizes, Main.Ribbon.cs), which
        /// nothing else hands them.
        /// </summary>
        private void InitDictionaries()
        {
            cmbFontFamily.ItemsSource = FontFamilyCollection;
            cmbFontSize.ItemsSource = CommonlyUsedFontSizes;
        }

        /// <summary>SplashCloseTimer's tick (off the UI thread): a splash still shown once no project is loading closes.</summary>
        private void UpdateVRTNavigationBar(object state)
        {
            if (IsSplashShown && !HasPendingChanges)
                StopSplash();
        }

        /// <summary>
        /// TagRefreshTimer's tick: the tags files deleted and not created again since (PendingTagFiles, Main.HighlightAndWatch.cs) lose
        /// their tag manager and their alarms, as a tags document closed after its file went (OnDocumentClosing).
        /// </summary>
        private void UpdateVrtTreeViewSearchForDeletedNodes(object state)
        {
            List<string> deleted;
            lock (PendingTagFiles)
            {
                deleted = PendingTagFiles.Where(path => !File.Exists(path)).ToList();
                PendingTagFiles.RemoveAll(deleted.Contains);
            }
            foreach (string path in deleted)
            {
                TagManager.RemoveManagersToSave(path);
                AlarmsEditor.Util.AlarmsUtil.RemoveAlarmDocument(path);
            }
        }

        /// <summary>The polling tick while the runtime runs (RunOnDispatcher): the ribbon asks its commands again (Run, Stop).</summary>
        private void ApplyDispatchedChanges()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>At the window's start: a runtime already running from the install folder is the studio's (IsRunning).</summary>
        private void RefreshRunningAppsStatus()
        {
            if (RuntimeProcess == null)
                RuntimeProcess = Process.GetProcessesByName("RunTime").FirstOrDefault(process => !process.HasExited
                    && process.MainModule.FileName.Equals(Paths.AppendInstallPath("RunTime.exe")));
        }

        // The project's graphics pages by full path, kept on the window's thread (Main.HighlightAndWatch.cs drops a deleted page).
        private readonly GraphicsPages Wallpaper = new GraphicsPages();

        private sealed class GraphicsPages : System.Windows.Threading.DispatcherObject
        {
            public readonly List<string> GraphicsList = new List<string>();
        }

        /// <summary>A page or template renamed: the open screens build their scripts' structure anew.</summary>
        private void RefreshGraphicSceneVariables()
        {
            foreach (IView view in dockManager.DockableContents.OfType<GraphicsDock>())
                (view.Document as GDocument)?.UpdateCsToJsStructure();
        }

        #endregion

        #region documents

        /// <summary>
        /// A user object among the product's system templates (StudioTreeNode.IsSystemTemplate) is not saved from a
        /// project.
        /// </summary>
        private bool SkipUserObjectSave()
        {
            return ActiveView?.Document != null && ActiveView.Document.Path.StartsWith(Paths.SystemTemplatesPath + "\\");
        }

        /// <summary>The page the dock shows, written as HTML to the project's web folder (its save with HTML on).</summary>
        public void HTMLFileSave(DockableContent dock)
        {
            GDocument document = (GDocument)((IView)dock).Document;
            document.SaveHTML();
            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.INFO, string.Format(StringTable.HTMLFileSaveSuccessfully, document.FullNameDocument));
        }

        /// <summary>A tags document asks before renamed tags are replaced in the project: one replace at a time.</summary>
        private bool Document_CanReplaceTags()
        {
            return !IsReplacingTags;
        }

        /// <summary>The renamed tags (old name, new name) go through the project's documents in the replace dialog.</summary>
        private void Document_ReplaceTags(Dictionary<string, string> tagsToReplace)
        {
            IsReplacingTags = true;
            ReplaceTagsDialog = new ReplaceTagsProgressDialog(dockManager, Editors, tagsToReplace) { Owner = this };
            ReplaceTagsDialog.Closed += (sender, e) => { ReplaceTagsDialog = null; IsReplacingTags = false; };
            ReplaceTagsDialog.Show();
        }

        #endregion
        #region written for the trees (StudioTreeNode.RenameNode.cs, StudioTreeView.MenuCommands.cs)

        /// <summary>
        /// An opened library document's reserved words changed (StudioTreeNode.RenameNode.cs registers it); nothing in the code says
        /// what the studio did with them, so it does nothing.
        /// </summary>
        internal void Document_UpdateReservedWordsEnvet(object sender, Dictionary<ReservedWordsErrors, List<string>> reservedWords)
        {
        }

        /// <summary>
        /// A document's protection changes only while the project's engineering password hash holds, the check
        /// ConfigureEngineeringAccess makes before its dialog.
        /// </summary>
        internal bool ValidateEngineeringPassword(IDocument document, bool hasPassword)
        {
            return ProjectSettingsHandler.ValidateHashCode();
        }

        /// <summary>A page saved under a name (Main.WindowEvents.cs): the tree reads its templates and library entries again.</summary>
        private void RefreshLibraryMenu(string document)
        {
            MyTree.RefreshTemplates();
        }

        #endregion
    }
}
