/*
 * Manages the main window's editors and open views: registering editors, tracking which documents
 * are open, showing and activating dock views, reacting to selection, and closing documents with a
 * save prompt. AddEditor puts each editor into both project trees and into the Editors map, hooks
 * it back to GetOpenedDocumentPaths, and can start a FileSystemWatcher on its document folder. Add
 * shows a view in dockManager, subscribes to its selection and document events and makes it
 * currentView. Activate brings a view forward, and OnDocumentClosing undoes what Add set up, then
 * disposes the tab. These methods share currentView, dockManager, PropertiesSection and the ribbon
 * groups, so the order of subscribe, show and clear steps matters.
 */
using AvalonDock;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Dialogs;
using Kernel.Exceptions;
using Kernel.Helpers;
using Editors;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Control = System.Windows.Controls.Control;

namespace Suite
{
    /// <summary>
    /// MainWindows.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        #region PerformStartupCommands
        /// <summary>Select recovery mode Yes or No.</summary> 
        /// <returns>true|false</returns>
        private bool ShowProjectBackupPrompt()
        {
            // The prompt text is formatted with the project file path, and only a Yes result
            // returns true; any other result from the dialog returns false.
            if (CustomMessageBox.Show(string.Format(StringTable.Main_ProjectBackup_ProjectBackupFound, Paths.ProjectFile), StringTable.Main_ProjectBackup_ProjectBackupFoundTitle, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                return true;

            return false;
        }
        #endregion

        #region Internal Class and Properties
        /// <summary>Active view</summary>
        public IView ActiveView
        {
            get
            {
                // Add sets currentView and OnDocumentClosing clears it, so this property can
                // return null when no view is current.
                return currentView;
            }
        }
        #endregion

        #region Editors
        /// <summary>Registers an editor in the project trees and optionally watches its document directory.</summary>
        /// <param name="editor">editor to register</param>
        /// <param name="watchFiles">watch the document directory for changes</param>
        private void AddEditor(IEditor editor, bool watchFiles = true)
        {
            ((AbstractEditor)editor).GetOpenedDocumentsEvent += new AbstractEditor.GetOpenedDocumentsHandler(GetOpenedDocumentPaths);
            // The editor goes into both the physical and the logical project tree before it gets
            // its container and map entry.
            MyTree.Insert(editor);
            logicalTreeViewDock.Tree.Insert(editor);
            editor.Container = this;
            // The key is a dot plus the upper-cased extension: an editor whose Extention is "gra"
            // is stored under ".GRA".
            Editors.Add("." + editor.Extention.ToUpper(), editor);

            if (watchFiles)
            {
                // The folder is the editor's DocDirectory resolved against the project path; the
                // FileSystemWatcher constructor throws ArgumentException if that folder does not
                // exist.
                FileSystemWatcher watcher = new FileSystemWatcher(Paths.AppendProjectPath(editor.DocDirectory));
                // Size and LastWrite are included, so edits to file contents raise Changed as well
                // as creates, deletes and renames.
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite;
                // Files in nested folders under the document directory are watched too.
                watcher.IncludeSubdirectories = true;
                watcher.Changed += new FileSystemEventHandler(ProjectWatcherChanged);
                watcher.Created += new FileSystemEventHandler(ProjectWatcherCreated);
                watcher.Deleted += new FileSystemEventHandler(ProjectWatcherDeleted);
                // FileSystemWatcher raises these events on thread-pool threads, not on the
                // window's dispatcher thread.
                watcher.Renamed += new RenamedEventHandler(HandleFileRenamed);
                // Raising is switched on only after all four handlers are attached, so no early
                // event arrives without a handler.
                watcher.EnableRaisingEvents = true;
                // Keeps a reference to each watcher in the FileWatchers collection once it is
                // created.
                FileWatchers.Add(watcher);
            }
        }

        private void RunOnDispatcher()
        {
            // Dispatcher.Invoke is synchronous: the calling thread, which may be a background
            // thread, waits until ApplyDispatchedChanges has finished on the window's UI thread.
            this.Dispatcher.Invoke(new Action(ApplyDispatchedChanges));
        }

        /// <summary>Offers a backup of the project before it is migrated to a newer version.</summary>
        private void CheckProjectMigrationBackup()
        {
            // The condition short-circuits: the dialog appears only when the project version
            // comparison is positive, and the backup starts only when the user answers Yes, which
            // is also the default button.
            if (ConfigSuite.Configuration.Version.CompareProjectVersion(ConfigSuite.Configuration.Version.treatBetaVersion(ProjectSettingsHandler.JalleTixVersion)) > 0
                && CustomMessageBox.Show(this, StringTable.Project_Migration_Backup, StringTable.Project_Migration_Backup_Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes) == MessageBoxResult.Yes)
            {
                // The backup runs on its own thread and is not joined, so this method returns at
                // once while the backup continues.
                Thread backupThread = new Thread(new ThreadStart(BackupProjectForMigration));
                // The thread is set to STA because WPF objects can only be created on STA threads.
                backupThread.SetApartmentState(ApartmentState.STA);
                backupThread.Start();
            }
        }
        #endregion

        #region Document Opened
        /// <summary>
        /// Editors call this through GetOpenedDocumentsEvent. It walks
        /// dockManager.DockableContents, and for the given extension it accepts only the matching
        /// dock type, adding the document path of each such dock whose Document is not null. The
        /// extension is compared exactly, with no dot and case-sensitively: "gra" matches
        /// GraphicsDock, but ".gra" or "GRA" matches no branch and returns an empty list. "tg"/"dt"
        /// share TDock and "gra"/"tplt" share GraphicsDock.
        /// </summary>
        List<string> GetOpenedDocumentPaths(string extenstion)
        {
            List<string> list = new List<string>();

            foreach (AvalonDock.DockableContent d in dockManager.DockableContents)
            {
                // The extension does not change inside the loop, so every content is tested
                // against the same single branch.
                if (extenstion == "tg" || extenstion == "dt")
                {

                    if (d is TagsEditor.DockableWindow.TDock)
                    {
                        if ((d as TagsEditor.DockableWindow.TDock).Document != null)
                        {
                            list.Add((d as TagsEditor.DockableWindow.TDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "gra" || extenstion == "tplt")
                {
                    if (d is Graphics.DockableWindows.GraphicsDock)
                    {
                        if ((d as Graphics.DockableWindows.GraphicsDock).Document != null)
                        {
                            list.Add((d as Graphics.DockableWindows.GraphicsDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "script")
                {
                    if (d is ScriptEditor.DockableWindows.ScriptDock)
                    {
                        if ((d as ScriptEditor.DockableWindows.ScriptDock).Document != null)
                        {
                            // For scripts the list gets only the name from Paths.GetNameFromPath,
                            // not the full path as most other branches give.
                            list.Add(Paths.GetNameFromPath((d as ScriptEditor.DockableWindows.ScriptDock).Document.Path));
                        }
                    }
                }
                else if (extenstion == "rep")
                {
                    if (d is ReportEditor.DockableWindows.ReportDock)
                    {
                        if ((d as ReportEditor.DockableWindows.ReportDock).Document != null)
                        {
                            list.Add((d as ReportEditor.DockableWindows.ReportDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "rcp")
                {
                    if (d is RecipeEditor.DockableWindows.RecipeDock)
                    {
                        if ((d as RecipeEditor.DockableWindows.RecipeDock).Document != null)
                        {
                            list.Add((d as RecipeEditor.DockableWindows.RecipeDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "events")
                {
                    if (d is EventsEditor.DockableWindows.EventsDock)
                    {
                        if ((d as EventsEditor.DockableWindows.EventsDock).Document != null)
                        {
                            list.Add((d as EventsEditor.DockableWindows.EventsDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "db")
                {
                    if (d is DatabaseEditor.DockableWindows.DatabaseDock)
                    {
                        if ((d as DatabaseEditor.DockableWindows.DatabaseDock).Document != null)
                        {
                            list.Add((d as DatabaseEditor.DockableWindows.DatabaseDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "opcdacl")
                {
                    // The as-cast followed by a null test filters by type the same way the
                    // is-checks in the other branches do.
                    OPCDAClientEditor.DockableWindows.OPCDock dock = d as OPCDAClientEditor.DockableWindows.OPCDock;
                    if (dock != null)
                    {
                        if (dock.Document != null)
                        {
                            list.Add(dock.Document.Path);
                        }
                    }
                }
                else if (extenstion == "opcuacl")
                {
                    OPCUAClientEditor.DockableWindows.OPCUADock dock = d as OPCUAClientEditor.DockableWindows.OPCUADock;
                    if (dock != null)
                    {
                        if (dock.Document != null)
                        {
                            list.Add(dock.Document.Path);
                        }
                    }
                }
                else if (extenstion == "img")
                {
                    if (d is ImagesEditor.DockableWindows.ImagesDock)
                    {
                        if ((d as ImagesEditor.DockableWindows.ImagesDock).Document != null)
                        {
                            list.Add((d as ImagesEditor.DockableWindows.ImagesDock).Document.Path);
                        }
                    }


                }
                else if (extenstion == "tun")
                {
                    if (d is TunnelingEditor.DockableWindows.TunnelingDock)
                    {
                        if ((d as TunnelingEditor.DockableWindows.TunnelingDock).Document != null)
                        {
                            list.Add((d as TunnelingEditor.DockableWindows.TunnelingDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "drv")
                {
                    if (d is DriverEditor.DockableWindows.DriverDock)
                    {
                        if ((d as DriverEditor.DockableWindows.DriverDock).Document != null)
                        {
                            list.Add((d as DriverEditor.DockableWindows.DriverDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "flb")
                {
                    FunctionLibrary.DockableWindows.FunctionLibraryDock dock = d as FunctionLibrary.DockableWindows.FunctionLibraryDock;
                    if (dock != null)
                    {
                        if (dock.Document != null)
                        {
                            // Function libraries are also reported by name from
                            // Paths.GetNameFromPath rather than by full path.
                            list.Add(Paths.GetNameFromPath(dock.Document.Path));
                        }
                    }
                }
                else if (extenstion == "plb")
                {
                    if (d is ZentaDex.DockableWindows.ZentaDexDock)
                    {
                        if ((d as ZentaDex.DockableWindows.ZentaDexDock).Document != null)
                        {
                            list.Add((d as ZentaDex.DockableWindows.ZentaDexDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "hist")
                {
                    if (d is HistoryEditor.DockableContent.HistoryDock)
                    {
                        if ((d as HistoryEditor.DockableContent.HistoryDock).Document != null)
                        {
                            list.Add((d as HistoryEditor.DockableContent.HistoryDock).Document.Path);
                        }
                    }
                }
                else if (extenstion == "alm")
                {
                    if (d is AlarmsEditor.DockableWindows.AlarmsDock)
                    {
                        AlarmsEditor.DockableWindows.AlarmsDock dock = d as AlarmsEditor.DockableWindows.AlarmsDock;
                        if (dock != null)
                        {
                            if (dock.Document != null)
                            {
                                list.Add(dock.Document.Path);
                            }
                        }
                    }
                }
                else if (extenstion == "tgr")
                {
                    TagsGroupEditor.DockableWindows.TagsGroupDock dock = d as TagsGroupEditor.DockableWindows.TagsGroupDock;
                    if (dock != null)
                    {
                        if (dock.Document != null)
                        {
                            list.Add(dock.Document.Path);
                        }
                    }
                }
                else if (extenstion == "rbs")
                {
                    RuleBasedSystemEditor.DockableWindows.RBSDock dock = d as RuleBasedSystemEditor.DockableWindows.RBSDock;
                    if (dock != null)
                    {
                        if (dock.Document != null)
                        {
                            list.Add(dock.Document.Path);
                        }
                    }
                }
            }

            // The result is never null; it is empty when nothing is open for the extension or the
            // extension is not listed.
            return list;
        }

        #region IViewContainer Members

        /// <summary>
        /// Raised by a report view when a table or data grid is clicked; other senders are ignored.
        /// </summary>
        private void OnTableOrDataGridSelected(Object sender, MouseButtonEventArgs e)
        {
            if (sender is ReportEditor.Objects.RTable || sender is ReportEditor.Objects.RDataGrid)
            {
                IPropertyContainer pc = sender as IPropertyContainer;
                // The grid is reassigned only when the selection changes, so clicking the same
                // table again does not reload the properties.
                if (PropertiesSection.Properties != pc)
                {
                    PropertiesSection.Properties = pc;
                }
            }
        }

        private void OnDocumentRenamed(string newDocPath, string oldDocPath)
        {
            // Passes both paths so the view can be found under its old path.
            RenamePGDocumentName(newDocPath, oldDocPath);
        }

        /// <summary>
        /// Trace: renaming "p/A.gra" to "p/B.gra" gives newDocName "B", looks up the view by
        /// "p/A.gra", sets the GenericDocProperty Name from "A" to "B", and refreshes the grid if
        /// the active view's document path is "p/A.gra". With no oldDocPath, the view is looked up
        /// under newDocPath.
        /// </summary>
        public void RenamePGDocumentName(string newDocPath, string oldDocPath = null)
        {
            if (oldDocPath == null)
            {
                oldDocPath = newDocPath;
            }
            // After the null substitution above, oldDocPath can only fail this test by being
            // empty; an empty or null newDocPath also skips the rename.
            if (!String.IsNullOrEmpty(newDocPath) && oldDocPath != String.Empty)
            {
                string newDocName = Path.GetFileNameWithoutExtension(newDocPath);
                IView view = FindDockableView(oldDocPath);

                if (!String.IsNullOrEmpty(newDocName) && view != null)
                {
                    IPropertyContainer pc;
                    Graphics.DockableWindows.GraphicsDock gd = view as Graphics.DockableWindows.GraphicsDock;
                    // Graphics documents whose editor name equals DisplayName_UserObject get their
                    // properties from getPropertyForUserObject; all other views use
                    // getPropertyForDoc.
                    if (gd != null && gd?.Document?.Editor?.Name == StringTable.DisplayName_UserObject)
                    {
                        pc = gd.getPropertyForUserObject();
                    }
                    else
                        pc = view.getPropertyForDoc();
                    var gdPG = pc as AvalonDock.GenericDocProperty;

                    // Only a GenericDocProperty whose Name actually differs is renamed.
                    if (gdPG != null && gdPG.Name != newDocName)
                    {
                        gdPG.Name = newDocName;

                        // The grid is refreshed only when the renamed document is the active one
                        // and the grid currently shows a GenericDocProperty.
                        if ((this.ActiveView.Document.Path == oldDocPath) && this.PropertiesSection != null && this.PropertiesSection.Properties is AvalonDock.GenericDocProperty && this.PropertiesSection.pgr != null)
                        {
                            // Clearing SelectedObject first makes the next line a real change of
                            // selection, so the grid reloads and shows the new name.
                            this.PropertiesSection.pgr.SelectedObject = null;
                            this.PropertiesSection.pgr.SelectedObject = pc;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first dockable content of one of the listed exact types (GetType() ==, so
        /// subclasses do not match) whose document path equals the argument by ordinal string
        /// comparison. RBSDock matches only when its Container is an RBSView. A content also
        /// matches if its type name contains the argument. The result is null when nothing matches
        /// or dockManager or its contents is null.
        /// </summary>
        private IView FindDockableView(String newDocPath)
        {
            var ret = dockManager?.DockableContents?.FirstOrDefault(dc =>
                ((dc.GetType() == typeof(Graphics.DockableWindows.GraphicsDock) &&
                 (dc as Graphics.DockableWindows.GraphicsDock).Document.Path == newDocPath)
                          ||
                          (dc.GetType() == typeof(ZentaDex.DockableWindows.ZentaDexDock) &&
                           (dc as ZentaDex.DockableWindows.ZentaDexDock).Document.Path == newDocPath)
                          ||
                          (dc.GetType() == typeof(RecipeEditor.DockableWindows.RecipeDock) &&
                           (dc as RecipeEditor.DockableWindows.RecipeDock).Document.Path == newDocPath)
                          ||
                          (dc.GetType() == typeof(TunnelingEditor.DockableWindows.TunnelingDock) &&
                           (dc as TunnelingEditor.DockableWindows.TunnelingDock).Document.Path == newDocPath)
                          ||
                          (dc.GetType() == typeof(RuleBasedSystemEditor.DockableWindows.RBSDock) &&
                           (dc as RuleBasedSystemEditor.DockableWindows.RBSDock).Container is RuleBasedSystemEditor.RBSView && (dc as RuleBasedSystemEditor.DockableWindows.RBSDock).Document.Path == newDocPath)
                          ||
                          dc.GetType().ToString().Contains(newDocPath)
                          ||
                          (dc.GetType() == typeof(OPCUAClientEditor.DockableWindows.OPCUADock) &&
                           (dc as OPCUAClientEditor.DockableWindows.OPCUADock).Document.Path == newDocPath)));

            // Casting null gives null, so a failed search reaches the caller as null.
            return (IView)(ret);
        }

        /// <summary>
        /// Every selection event is handled here. The selected object goes into the properties
        /// grid. A selected document is highlighted in both trees. For any other selection, the
        /// active document is highlighted instead, the grid is disabled for SystemTags, and the
        /// ribbon groups are shown or hidden to match the active view.
        /// </summary>
        private void SelectionChanged(object sender, MouseButtonEventArgs e)
        {
            // Every exception in the handler is caught and discarded, so a failure part way
            // through leaves the grid, trees and ribbon in whatever state they reached.
            try
            {
                if (PropertiesSection != null)
                {
                    // A sender that is not an IPropertyContainer assigns null, clearing the grid.
                    PropertiesSection.Properties = sender as IPropertyContainer;
                    PropertiesSection.IsEnabled = true;
                }

                if (sender is IDocument)
                {
                    if (treeViewDock != null)
                    {
                        treeViewDock.Tree.selectItem(((IDocument)sender).Path);
                        // Script documents are located in the logical tree by the active view's
                        // document path, with the sender passed along; other documents are located
                        // by their own path.
                        if(sender is ScriptEditor.SDocument)
                        {
                            logicalTreeViewDock.Tree.selectItem(ActiveView.Document.Path, sender);
                        }
                        else
                        {
                            logicalTreeViewDock.Tree.selectItem(((IDocument)sender).Path);

                        }
                    }
                }
                else
                {
                    // 선택된 문서 선택
                    if (ActiveView != null && ActiveView.Document != null)
                    {
                        //System Tag는 설정창 변경 못함
                        if (PropertiesSection != null && ActiveView is TagsEditor.DockableWindow.TDock
                            && (ActiveView as TagsEditor.DockableWindow.TDock).Document != null
                            && (ActiveView as TagsEditor.DockableWindow.TDock).Document.Name != null
                            && (ActiveView as TagsEditor.DockableWindow.TDock).Document.Name.Equals("SystemTags"))
                        {
                            // The grid was enabled above; this check overrides that only for the
                            // document whose Name is exactly "SystemTags".
                            PropertiesSection.IsEnabled = false;
                        }

                        // Tree Viewer 선택 표시기
                        if (treeViewDock != null)
                        {
                            treeViewDock.Tree.selectItem(ActiveView.Document.Path);
                            // The logical tree is refreshed for the active document with the
                            // clicked object, instead of just selecting a path.
                            logicalTreeViewDock.Tree.UpdateLogicalTreeViewEvent(ActiveView.Document.Path, sender);
                        }

                        if (ActiveView.Container is DriverEditor.DriverView dv && dv.Document is DriverEditor.DriverDocument driverDoc)
                        {
                            // The tag-integration group is visible only for a driver document that
                            // is not a device and whose view has tag integration; for example,
                            // IsDriverDevice false and HasTagIntegration true gives Visible, and
                            // any other combination gives Collapsed.
                            m_oRibbonGroupTagIntegration.Visibility = !driverDoc.IsDriverDevice && dv.HasTagIntegration ? Visibility.Visible : Visibility.Collapsed;
                        }
                        else if (ActiveView is TagsEditor.DockableWindow.TDock tdoc)
                        {
                            if (tdoc.TViewGrid != null)
                            {
                                // The Tags group is the opposite of the alarm grid: when
                                // AlarmViewGridVisibility is Visible the group is Collapsed, and
                                // when it is Hidden or Collapsed the group is Visible.
                                m_oRibbonGroupTags.Visibility = tdoc.TViewGrid.AlarmViewGridVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Shows a new view and wires it up. Steps: bind its title, subscribe to selection and
        /// report events, show it in dockManager, mark a document with no file on disk as dirty,
        /// make it currentView, then subscribe to the document's replace and duplicate-name events.
        /// </summary>
        public void Add(IView view)
        {
            IDocument doc = view.Document;

            // The same one-way Title binding, read from a DocumentTitle wrapper of the document,
            // is used by both show branches below.
            Binding binding = new Binding("Title");
            binding.Source = new DocumentTitle(doc);
            binding.Mode = BindingMode.OneWay;

            ((ISelectable)view).Selected += new MouseButtonEventHandler(SelectionChanged);

            // Report views also send chart, table and image clicks to their own handlers, which
            // are added here.
            if (view is ReportEditor.DockableWindows.ReportDock)
            {
                (view.Container as ReportEditor.ReportView).ChartSelected += new MouseButtonEventHandler(FlatChartControl_ChartSelectedEvent);
                (view.Container as ReportEditor.ReportView).TableSelected += new MouseButtonEventHandler(OnTableOrDataGridSelected);
                (view.Container as ReportEditor.ReportView).ImageSelected += new MouseButtonEventHandler(ReportView_ImageSelected);
            }

            AvalonDock.DockableContent dcShellWindowAnchorable = null;
            // A DockableContent whose document is an AbstractDocument gets an icon and tooltip and
            // is shown with Show; with no document or another document type it is shown with
            // ShowAsDocument and no icon or tooltip.
            if (view is AvalonDock.DockableContent) //anchored dock
            {
                dcShellWindowAnchorable = (AvalonDock.DockableContent)view;

                dcShellWindowAnchorable.SetBinding(AvalonDock.ManagedContent.TitleProperty, binding);
                if (view.Document != null)
                {
                    AbstractDocument tdoc = view.Document as AbstractDocument;
                    if (tdoc != null)
                    {
                        RuleBasedSystemEditor.RBSDocument rdoc = tdoc as RuleBasedSystemEditor.RBSDocument;
                        if (rdoc != null)
                        {
                            RuleBasedSystemEditor.RBSEditor rbs = doc.Editor as RuleBasedSystemEditor.RBSEditor;
                            if (rbs != null)
                            {
                                // The RBS editor's icon is updated from the document's Type before
                                // EditorIconUri is read on the next line, so the tab shows the
                                // icon for that rule type.
                                rbs.UpdateEditorIcon((RbsTypes)rdoc.Type);
                            }
                        }
                        dcShellWindowAnchorable.EditorIcon = doc.Editor.EditorIconUri;
                        // Backslashes become forward slashes: "C:\p\A.gra" is shown as
                        // "C:/p/A.gra".
                        dcShellWindowAnchorable.Tooltip = doc.Path.Replace("\\", "/");
                        dcShellWindowAnchorable.Show(dockManager);
                    }
                    else
                    {
                        dcShellWindowAnchorable.ShowAsDocument(dockManager);
                    }
                }
                else
                {
                    dcShellWindowAnchorable.ShowAsDocument(dockManager);
                }
            }
            else //document dock
            {
                // Any view that is not a DockableContent is cast straight to DocumentContent; a
                // view of another type makes this cast throw InvalidCastException.
                AvalonDock.DocumentContent dcDocumentWindow = (AvalonDock.DocumentContent)view;
                dcDocumentWindow.SetBinding(AvalonDock.ManagedContent.TitleProperty, binding);
                dcDocumentWindow.EditorIcon = doc.Editor.EditorIconUri;
                dcDocumentWindow.Tooltip = doc.Path.Replace("\\", "/");
                dcDocumentWindow.Show(dockManager);
            }

            // A document with no file on disk is marked dirty, so closing it will ask to save; a
            // graphics document has IsInitializingObjects cleared first.
            if(!(System.IO.File.Exists(doc.Path)))
            {
                Graphics.GDocument gu = doc as Graphics.GDocument;
                if (gu != null) gu.IsInitializingObjects = false;
                doc.IsDirty = true;
            }
            
            // When the view changes, it becomes current and the pane-selection handler runs with a
            // null argument.
            if (currentView != view)
            {
                currentView = view;
                _xamLytAnchorablePane_IsSelectedChanged(null);
            }

            view.Document.ReplaceExistent += new ReplaceExistentHandler(CloseReplacedDocument);
            view.Document.CheckFileSameNameOpened += new CheckFileSameNameOpenedHandler(IsDocumentAlreadyOpened);
            // A tags document asks the studio before its renamed tags are replaced across the project (unregistered on close).
            if (view.Document is TagsEditor.TDocument tags)
            {
                tags.RegisterCanReplaceTags(Document_CanReplaceTags);
                tags.RegisterReplaceTagsEvent(Document_ReplaceTags);
            }
        }

        bool IsDocumentAlreadyOpened(AbstractDocument doc)
        {
            // Matches by FullNameDocument with ordinal Equals. SingleOrDefault throws
            // InvalidOperationException if more than one open content has the same full name.
            AvalonDock.DockableContent document = dockManager.DockableContents.Where(x => x is AvalonDock.DockableContent).SingleOrDefault(z => ((IView)z).Document.FullNameDocument.Equals(doc.FullNameDocument));

            return document != null;
        }

        private void CloseReplacedDocument(AbstractDocument doc)
        {
            // Same lookup as IsDocumentAlreadyOpened. The document's own Close decides: the tab is
            // closed only when Close returns true.
            AvalonDock.DockableContent document = dockManager.DockableContents.OfType<AvalonDock.DockableContent>().SingleOrDefault(z => ((IView)z).Document.FullNameDocument.Equals(doc.FullNameDocument));
            if (document != null)
            {
                if (((IView)document).Document.Close())
                {
                    document.Close();
                }
            }
        }

        /// <summary>
        /// A dockable view holding an AbstractDocument is shown, its pane focused and then
        /// activated, or just activated if it is already the active document. Other dockable views
        /// are shown and focused but not activated. A DocumentContent is shown, focused and
        /// activated only when it is not already the active content. In both the AbstractDocument
        /// and DocumentContent cases, OnDocumentLoaded is hooked to Loaded first; views of neither
        /// type are ignored.
        /// </summary>
        public void Activate(IView view)
        {
            if (view is AvalonDock.DockableContent)
            {
                AvalonDock.DockableContent dcShellWindowAnchorable = (AvalonDock.DockableContent)view;
                //다른 구조적인 수정이 가능하면 아래 코드는 제거해도 좋을 것으로 예측
                if ((view.Document != null && view.Document is AbstractDocument))
                {
                    // OnDocumentLoaded removes this handler when it runs, so each subscription
                    // runs once per Loaded event.
                    dcShellWindowAnchorable.Loaded += new RoutedEventHandler(OnDocumentLoaded);
                    if (dcShellWindowAnchorable.Equals(dockManager.ActiveDocument))
                    {
                        dcShellWindowAnchorable.Activate();
                    }
                    else
                    {
                        dcShellWindowAnchorable.Show(dockManager);
                        dcShellWindowAnchorable.ContainerPane.Focus();
                        dcShellWindowAnchorable.Activate();
                    }
                }
                else
                {
                    dcShellWindowAnchorable.Show(dockManager);
                    dcShellWindowAnchorable.ContainerPane.Focus();
                }
            }
            else if (view is AvalonDock.DocumentContent)
            {
                AvalonDock.DocumentContent dcDocumentWindow = (AvalonDock.DocumentContent)view;
                dcDocumentWindow.Loaded += new RoutedEventHandler(OnDocumentLoaded);
                if (!dcDocumentWindow.Equals(dockManager.ActiveContent))
                {
                    dcDocumentWindow.Show(dockManager);
                    dcDocumentWindow.ContainerPane.Focus();
                    dcDocumentWindow.Activate();
                }
            }
        }

        void OnDocumentLoaded(object sender, RoutedEventArgs e)
        {
            // The loaded content takes keyboard focus only when no floating windows are open.
            if (dockManager.FloatingWindows.Count() == 0)
            {
                ((AvalonDock.ManagedContent)sender).Focus();
            }
            if (sender is RecipeEditor.DockableWindows.RecipeDock)
            {
                ((sender as RecipeEditor.DockableWindows.RecipeDock).Container as RecipeEditor.RecipeView).ValidateRows();
            }
            ((AvalonDock.ManagedContent)sender).Loaded -= new RoutedEventHandler(OnDocumentLoaded);

            // Mode Clear
            if (ActiveView != null)
            {
                // The second test matches the type by its full name string as well as by the
                // is-check.
                if ((ActiveView is Graphics.DockableWindows.GraphicsDock) ||
                    ((ActiveView).GetType().ToString() == "Graphics.DockableWindows.GraphicsDock"))
                {
                    // Only the first checked toggle button in the graphics tab is unchecked: the
                    // inner break leaves the group, and isMatched then stops the outer loop.
                    bool isMatched = false;
                    foreach (RibbonGroup group in m_oRibbonTabGraphics.Items)
                    {
                        if (isMatched)
                        {
                            break;
                        }
                        foreach (Control control in group.Items)
                        {
                            if (control is RibbonToggleButton)
                            {
                                if ((control as RibbonToggleButton).IsChecked == true)
                                {
                                    (control as RibbonToggleButton).IsChecked = false;
                                    isMatched = true;
                                    // After the toggle is unchecked, an empty menu command is sent
                                    // to the active graphics view.
                                    ActiveView.MenuCommand("");
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
        #endregion

        #region Document Closed

        /// <summary>
        /// Runs as a tab closes. Clean or read-only documents close at once. A dirty document gets
        /// a Yes/No/Cancel prompt unless the close comes from closing the project. Throwing
        /// CancelSaveException ends the close here, so the remaining steps (tag cleanup, dispose,
        /// clearing currentView) do not run. When m_bCallFromCloseProject is true, a dirty document
        /// gets no prompt and no Close call before the tab is disposed.
        /// </summary>
        void OnDocumentClosing(object sender, EventArgs e)
        {
            if (sender is AvalonDock.ManagedContent)
            {
                AvalonDock.ManagedContent tab = (AvalonDock.ManagedContent)sender;

                if (tab is IView)
                {
                    IView activeViewItem = (IView)tab;
                    IDocument doc = activeViewItem.Document;


                    if (currentView != null)
                    {
                        // Same check as in OnDocumentLoaded, but applied to currentView: the first
                        // checked graphics toggle is unchecked and an empty command is sent.
                        if ((currentView is Graphics.DockableWindows.GraphicsDock) ||
                            ((currentView).GetType().ToString() == "Graphics.DockableWindows.GraphicsDock"))
                        {
                            bool isMatched = false;
                            foreach (RibbonGroup group in m_oRibbonTabGraphics.Items)
                            {
                                if (isMatched)
                                {
                                    break;
                                }
                                foreach (Control control in group.Items)
                                {
                                    if (control is RibbonToggleButton)
                                    {
                                        if ((control as RibbonToggleButton).IsChecked == true)
                                        {
                                            (control as RibbonToggleButton).IsChecked = false;
                                            isMatched = true;
                                            currentView.MenuCommand("");
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    if (activeViewItem is AvalonDock.ManagedContent)
                        ((AvalonDock.ManagedContent)activeViewItem).Focus();
                    // With no document, the method returns before any cleanup or dispose and
                    // before the quick-access toolbar gets focus.
                    if (doc == null)
                        return;

                    if (!doc.IsDirty || doc.IsReadOnly)
                    {
                        doc.Close();
                    }
                    else if (!m_bCallFromCloseProject)
                    {
                        //Ask if you want to save modified documents
                        MessageBoxResult result = CustomMessageBox.Show(this, string.Format(StringTable.Main_Close_Confirm_Text_First, doc.FullName),
                            StringTable.Main_Close_Confirm_Caption, MessageBoxButton.YesNoCancel);

                        if (result == MessageBoxResult.Cancel)
                        {
                            // The document stays dirty and the exception ends the close, so the
                            // tab stays open.
                            doc.IsDirty = true;
                            throw new CancelSaveException();
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            if (doc.IsDirty)
                            {
                                foreach (FloatingWindow fw in dockManager.FloatingWindows)
                                {
                                    // Floating windows are matched by the dirty title form: a
                                    // document named "A" matches a window titled "A*".
                                    if (fw.ContentTitle.ToString().Equals(doc.Name + "*"))
                                    {
                                        fw.Hide();
                                    }
                                }
                            }
                        }
                        else if (result == MessageBoxResult.Yes)
                        {
                            // A user-object graphics document is saved unless SkipUserObjectSave
                            // returns true; other documents are always saved on Yes.
                            if (doc is Graphics.GDocument && ((Graphics.GDocument)doc).IsUserObject)
                            {
                                //UserObject라도 project에서 수정했다면 수정된것이므로, 저장 묻기
                                if (!SkipUserObjectSave())
                                {
                                    activeViewItem.MenuCommand("Save");
                                }
                            }
                            else
                            {
                                activeViewItem.MenuCommand("Save");
                            }

                            //옵션에 HTML 파일 생성이 체크되어 있을 경우만 생성
                            //UserObject에서 Native HTML 만들면 안됨.
                            if (ProjectSettingsHandler.SaveHTMLWithDocument
                                && activeViewItem is Graphics.DockableWindows.GraphicsDock
                                && !(doc as Graphics.GDocument).IsUserObject)
                                this.HTMLFileSave(activeViewItem as AvalonDock.DockableContent);

                            // If the save failed or was declined, the document is still dirty, so
                            // the close is cancelled instead of losing changes.
                            if (doc.IsDirty)
                            {
                                throw new CancelSaveException();
                            }
                        }
                    }

                    if (doc is TagsEditor.TDocument)
                    {
                        // to remove tag manager
                        if (!System.IO.File.Exists(doc.Path))
                        {
                            // Only for a tags document with no file on disk. The manager key is
                            // the full name with forward slashes, upper-cased: "Tags\Main" becomes
                            // "TAGS/MAIN". The alarm document for the same path is removed too.
                            Kernel.Tag.TagManager.RemoveManager(doc.FullNameDocument.Replace("\\", "/").ToUpper(), ((TagsEditor.TDocument)doc).IsDTE, true);
                            AlarmsEditor.Util.AlarmsUtil.RemoveAlarmDocument(doc.Path);
                        }

                        ((TagsEditor.TDocument)doc).UnregisterCanReplaceTags(new TagsEditor.TDocument.CanReplaceTagsHandler(Document_CanReplaceTags));
                        ((TagsEditor.TDocument)doc).UnregisterReplaceTagsEvent(new TagsEditor.TDocument.ReplaceTagsHandler(Document_ReplaceTags));
                    }

                    // The grid is moved to a dummy selection only when the closing tab is the
                    // active view; this is checked before currentView is cleared.
                    if (tab.Equals(ActiveView))
                    {
                        PropertiesSection.selectDummy();
                    }

                    // The tab is disposed first; currentView is cleared only if it pointed at this
                    // tab, so another current view stays current.
                    tab.Dispose();
                    if (currentView == activeViewItem)
                    {
                        currentView = null;
                    }

                    // RenderActiveView runs after the clear, so currentView may be null at that
                    // point.
                    RenderActiveView();
                }

                quickAccessToolBar.Focus();
            }
        }
        #endregion

        #region Menu

        /// <summary>
        /// Closes the current project first. When the sender is a string found in the saved recent
        /// items, its index goes into RowCount, it is removed, and the list is saved again.
        /// Example: items "A","B","C" with sender "B" gives RowCount 1 and saves "A","C". A string
        /// not in the list leaves RowCount unchanged; any string sender then updates the
        /// recent-files registry.
        /// </summary>
        private void OnRecentFileSelected(object sender, EventArgs e)
        {
            CloseProject(false);
            if (sender != null && sender is string)
            {
                List<string> strProject = SplitRecentItems(Config.GetConfigurationValue("RecentItems"));
                if (strProject.Contains(sender.ToString()))
                {
                    RowCount = strProject.IndexOf(sender.ToString());
                    strProject.Remove(sender.ToString());
                    SaveRecentItems(strProject);
                }
                Main_UpdateMRURegistry("RecentFiles");
            }
        }

        private void OnProjectRenaming(object sender, EventArgs e)
        {
            // The splash runs on its own STA thread so it can show WPF UI alongside the main
            // window.
            threadSplash = new Thread(new ThreadStart(ShowSplash));
            threadSplash.SetApartmentState(ApartmentState.STA);
            threadSplash.Start();
            // The thread pauses 100 ms after starting the splash thread and before the first
            // UpdateSplash call, which sets the splash to 5 with the renaming text.
            Thread.Sleep(100);
            UpdateSplash(5, StringTable.SplashDescr_RenamingProject);
        }

        private void OnProjectOpenRequested(object sender, EventArgs e)
        {
            // The sender must be a string or null; any other type throws InvalidCastException at
            // this cast.
            InitializeProject((string)sender, false, -1);
        }

        private void OnLoadingFinished(object sender, EventArgs e)
        {
            // Closes the splash shown by OnProjectRenaming or by other code that shows it.
            StopSplash();
        }

        #endregion
    }
}
