/*
 * Handles the main window's dock panels and ribbon commands. The toggle handlers show or hide
 * fixed AvalonDock panels. ResetDockLayout rewrites the layout file named by ProductTitle from a
 * built-in XML template and restores it, and ShowContent shows a dock window on a chosen side.
 * CloseProject goes through the visible documents and asks whether to save dirty ones, then saves
 * the layout, releases the file-watcher mutexes, clears the trees and panels, and encrypts the
 * project file with a backup kept until the write succeeds. OnWindowClosing stores the splash
 * position, may stop a running project, and cancels the close when CloseProject returns false.
 * Most command handlers forward a fixed string to currentView.MenuCommand, and the CanExecute
 * handlers enable them by the type of the active view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Xml;
using AlarmsEditor;
using AlarmsEditor.DockableWindows;
using AvalonDock;
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.ProjectSettings.LogLevel;
using ConfigSuite.Security;
using DriverEditor;
using EventsEditor.DockableWindows;
using Editors;
using Graphics;
using HistoryEditor.DockableContent;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using LanguageEditor;
using LanguageEditor.DockableWindows;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using OutputTabs;
using RecipeEditor;
using RecipeEditor.DockableWindows;
using ScriptEditor;
using ServiceCommonTypes;
using Suite.Controls;
using System.Windows.Media;
using System.Windows.Forms;
using System.Windows.Threading;
using TagsEditor;
using TagsEditor.DockableWindow;
using WPFHelpers.Dialogs;
using WPFHelpers.Compilers;
using WPFHelpers.Guide;
using WPFHelpers.Utils;

namespace Suite
{
    /// <summary> 
    /// Main window.
    /// </summary>
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        #region Private methods

        /// <summary>
        /// Updates the checked state of the toggle button that corresponds to the given window title
        /// </summary>
        /// <param name="id">the title of the window</param>
        /// <param name="value">true if the window is being hidden</param>
        private void SetWindowToggleChecked(string id, bool value)
        {
            // Each branch compares the title with a localized string table entry, so the match
            // depends on the current language's strings. The toggle is checked when the window is
            // not hidden, so value true unchecks it. A title that matches none of the seven
            // entries changes no toggle.
            if (StringTable.AppCommands_NavigationTree_Title.CompareTo(id) == 0)
                NavTree.IsChecked = !value;
            else if (StringTable.AppCommands_LogicalTree_Title.CompareTo(id) == 0)
                LogTree.IsChecked = !value;
            else if (StringTable.AppCommands_OutputWindow_Title.CompareTo(id) == 0)
                OutWindow.IsChecked = !value;
            else if (StringTable.AppCommands_LogWindow_Title.CompareTo(id) == 0)
                LogWindow.IsChecked = !value;
            else if (StringTable.AppCommands_BuildWindow_Title.CompareTo(id) == 0)
                BuildWindow.IsChecked = !value;
            else if (StringTable.AppCommands_SearchWindow_Title.CompareTo(id) == 0)
                SerWindow.IsChecked = !value;
            else if (StringTable.Main_ObjectBrowser.CompareTo(id) == 0)
                ProWindow.IsChecked = !value;
        }

        /// <summary>
        /// Shows the navigation tree only when its state is Hidden; any other state, such as docked
        /// or floating, hides it.
        /// </summary>
        private void ToggleNavigationTreeVisibility(object sender, RoutedEventArgs e)
        {
            if (treeViewDock.State == DockableContentState.Hidden)
                treeViewDock.Show();
            else
                treeViewDock.Hide();
        }

        /// <summary>
        /// Same show-or-hide rule as the navigation tree, applied to the logical tree dock.
        /// </summary>
        private void ToggleLogicalTreeVisibility(object sender, RoutedEventArgs e)
        {
            if (logicalTreeViewDock.State == DockableContentState.Hidden)
                logicalTreeViewDock.Show();
            else
                logicalTreeViewDock.Hide();
        }

        /// <summary>
        /// Shows the output panel when it is hidden and hides it in any other state.
        /// </summary>
        private void ToggleOutputVisibility(object sender, RoutedEventArgs e)
        {
            if (OutputDockPanel.State == DockableContentState.Hidden)
                OutputDockPanel.Show();
            else
                OutputDockPanel.Hide();
        }

        /// <summary>
        /// Shows the build panel when it is hidden and hides it in any other state.
        /// </summary>
        private void ToggleBuildWindowVisibility(object sender, RoutedEventArgs e)
        {
            if (BuildDockPanel.State == DockableContentState.Hidden)
                BuildDockPanel.Show();
            else
                BuildDockPanel.Hide();
        }

        /// <summary>
        /// Shows the log panel when it is hidden and hides it in any other state.
        /// </summary>
        private void ToggleLogVisibility(object sender, RoutedEventArgs e)
        {
            if (LogDockPanel.State == DockableContentState.Hidden)
                LogDockPanel.Show();
            else
                LogDockPanel.Hide();
        }

        /// <summary>
        /// Shows the property dock when it is hidden and hides it in any other state.
        /// </summary>
        private void TogglePropertyVisibility(object sender, RoutedEventArgs e)
        {
            if (PropertyDock.State == DockableContentState.Hidden)
                PropertyDock.Show();
            else
                PropertyDock.Hide();
        }

        /// <summary>
        /// Reset the current layout to the default one
        /// </summary>
        private void ResetDockLayout(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the user answers Yes to the confirmation.
            if (CustomMessageBox.Show(StringTable.Confirm_ResetLayout, 
            StringTable.Confirm_ResetLayout_Title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Collects every dock that is not one of the seven fixed panels (build, find, log,
                // output, both trees and properties), such as open editor documents. These docks
                // are shown again after the restore.
                List<DockableContent> contentToRemove = new List<DockableContent>();
                foreach (DockableContent dock in dockManager.DockableContents)
                {
                    if (dock != BuildDockPanel && dock != FindDockPanel && dock != LogDockPanel && dock != OutputDockPanel &&
                        dock != logicalTreeViewDock && dock != treeViewDock && dock != PropertyDock)
                    {
                        contentToRemove.Add(dock);
                    }
                }

                // The layout file path is ProductTitle itself, and any existing file is replaced
                // by the default template from GetDefaultMyLayoutFile.
                try
                {
                    if (System.IO.File.Exists(ProductTitle))
                        File.Delete(ProductTitle);

                    // Create a file to write to.
                    using (FileStream fs = System.IO.File.Create(ProductTitle))
                    {
                        // Encodes the whole template string as UTF-8 bytes and writes them in one
                        // call.
                        Byte[] info = new UTF8Encoding(true).GetBytes(GetDefaultMyLayoutFile());
                        fs.Write(info, 0, info.Length);
                        fs.Close();
                    }
                }
                catch (Exception ex)
                {
                    // A permission failure gets its own message. Any write failure returns before
                    // the dock manager is touched, so the current layout stays as it was.
                    string er = ex is UnauthorizedAccessException ? StringTable.SaveLayoutPermissionError : StringTable.SaveLayoutError;
                    Logger.Log(MessageSeverity.ERROR, string.Format(er, ProductTitle));
                    return;
                }

                // The four bottom panels are made visible as documents before the restore. The
                // template places them by name in the bottom pane.
                BuildDockPanel.ShowAsDocument();
                FindDockPanel.ShowAsDocument();
                LogDockPanel.ShowAsDocument();
                OutputDockPanel.ShowAsDocument();

                // The flag is raised only for the duration of RestoreLayout and lowered right
                // after, so it marks just this restore call.
                dockManager.resetLayout_Click = true;

                // Reads the file written above, so the restored layout is the default template.
                dockManager.RestoreLayout(ProductTitle);

                dockManager.resetLayout_Click = false;

                // CloseDockPanels and ShowDefaultLayout run after the restore, so they act on the
                // layout that was just loaded.
                CloseDockPanels();
                ShowDefaultLayout();

                // The layout file is parsed as XML first. If it does not parse, the catch logs a
                // restore error, and the collected documents are not shown again.
                try
                {
                    var xml = new XmlDocument();
                    xml.Load(ProductTitle);

                    foreach (DockableContent dock in contentToRemove)
                    {
                        // Each dock collected before the reset reappears as a document tab,
                        // because the template lists only the fixed panels.
                        dock.ShowAsDocument();
                    }
                }
                catch (Exception)
                {
                    Logger.Log(MessageSeverity.ERROR, string.Format(StringTable.RestoreLayoutError, ProductTitle));
                }
            }
            
        }

        public string GetDefaultMyLayoutFile()
        {
            // The default layout has a left pane with the navigation and logical trees. A vertical
            // panel in the middle holds the main document pane above a bottom pane with output,
            // log, find and build. A right pane holds the property grid. The Name attributes refer
            // to the dock contents by name.
            return
                "<DockingManager version=\"1.3.0\">\r\n        <ResizingPanel ResizeWidth=\"*\" ResizeHeight=\"*\" EffectiveSize=\"0,0\" Orientation=\"Horizontal\">\r\n        <DockablePane ResizeWidth=\"200\" ResizeHeight=\"*\" EffectiveSize=\"200,0\" ID=\"24ee5ab4-9b08-47ec-ba13-e8693d8bf043\" Anchor=\"Left\" SelectedIndex=\"0\" IsAutoHidden=\"false\">\r\n            <DockableContent Name=\"DockTreeView\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"d69ffacc-ea13-4910-b09d-b88681075da4\" />\r\n            <DockableContent Name=\"DockLogicalTreeView\" FloatingWindowSize=\"250,400\" ChildIndex=\"1\" Width=\"100\" Height=\"100\" Anchor=\"Left\" State=\"Docked\" ContainerPaneID=\"24ee5ab4-9b08-47ec-ba13-e8693d8bf043\" />\r\n        </DockablePane>\r\n        <ResizingPanel ResizeWidth=\"*\" ResizeHeight=\"*\" EffectiveSize=\"0,0\" Orientation=\"Vertical\">\r\n            <DocumentPane IsMain=\"true\" ResizeWidth=\"*\" ResizeHeight=\"*\" EffectiveSize=\"1364,547\" />\r\n            <DockablePane ResizeWidth=\"*\" ResizeHeight=\"200\" EffectiveSize=\"200,0\" ID=\"4a67083f-7dc3-4b99-acb7-0b7c4cf3a30c\" Anchor=\"Bottom\" SelectedIndex=\"3\" IsAutoHidden=\"false\">\r\n                <DockableContent Name=\"DockOutput\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"f872d42e-9ac0-4f18-809a-2a45b8f2231a\" />\r\n                <DockableContent Name=\"DockLog\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"230765c9-879b-4043-889f-684928dcb58d\" />\r\n                <DockableContent Name=\"DockFind\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"d8c34c48-2003-4c66-8c29-af7ffa28c9c0\" />\r\n                <DockableContent Name=\"DockBuild\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"f73dcb82-1770-424c-af2c-be4418f5890b\" />\r\n            </DockablePane>\r\n        </ResizingPanel>\r\n        <DockablePane ResizeWidth=\"380\" ResizeHeight=\"*\" EffectiveSize=\"200,0\" ID=\"802f10e8-bdd9-428a-a216-9cd5f5aa15e9\" Anchor=\"Right\" IsAutoHidden=\"false\">\r\n            <DockableContent Name=\"PropertyGridDock\" FloatingWindowSize=\"250,400\" ChildIndex=\"0\" Width=\"100\" Height=\"100\" Anchor=\"Right\" State=\"Docked\" ContainerPaneID=\"cf9a947c-3386-4a85-a371-68f35eaca0b3\" />\r\n        </DockablePane>\r\n    </ResizingPanel>\r\n    <Hidden />\r\n    <Windows />\r\n</DockingManager>";
        }

        /// <summary>
        /// Shows the find panel when it is hidden and hides it in any other state.
        /// </summary>
        private void ToggleFindVisibility(object sender, RoutedEventArgs e)
        {
            if (FindDockPanel.State == DockableContentState.Hidden)
                FindDockPanel.Show();
            else
                FindDockPanel.Hide();
        }

        /// <summary>
        /// Selects the edit ribbon tab before giving focus to the tag finder.
        /// </summary>
        private void FocusTagFinder(object sender, RoutedEventArgs e)
        {
            m_oRibbonDock.SelectedItem = m_oRibbonTabEdit;
            m_oTagFinder.GetFocus();
        }

        /// <summary>
        /// Show the dock window given in the specified position. Used to position the navigation trees always on the left.
        /// </summary>
        /// <param name="content">Dock window to be shown</param>
        /// <param name="dock">Position</param>
        public void ShowContent(DockableContent content, AnchorStyle dock)
        {
            // Scans for a dock whose container is a visible DockablePane anchored on the requested
            // side and whose state is not DockableWindow, and stops at the first match. The
            // content is then shown with that pane's anchor, or with dock itself when no pane
            // qualifies.
            bool found = false;
            foreach (DockableContent c in dockManager.DockableContents)
            {
                if (
                    c.ContainerPane != null && c.ContainerPane is DockablePane &&
                    ((DockablePane) c.ContainerPane).Anchor == dock && c.State != DockableContentState.DockableWindow && !c.ContainerPane.IsHidden
                )
                {
                    content.Show(((DockablePane) c.ContainerPane).Anchor);
                    found = true;
                    break;
                }
            }
            
            if(!found)
                content.Show(dock);
        }

        /// <summary>
        /// Save the settings and shut the application down.
        /// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
        {
            // User settings and the run-as-admin configuration are written before Shutdown is
            // called.
            Properties.Settings.Default.Save();
            RunAsAdminConfig.Flush();
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// For each watcher, takes a named mutex keyed by the watched path and disposes the watcher
        /// while holding it. Backslashes are turned into forward slashes because a backslash in a
        /// mutex name is read as a namespace separator.
        /// </summary>
        private void ReleaseWatcherMutexes()
        {
            foreach (FileSystemWatcher watcher in FileWatchers)
            {
                bool createdNew = false;
                Mutex mutex = null;
                try
                {
                    // With initiallyOwned true, a newly created mutex is already held. If another
                    // holder created it first, WaitOne blocks until that holder releases it.
                    mutex = new Mutex(true, watcher.Path.Replace("\\", "/"), out createdNew);
                    if (!createdNew)
                    {
                        mutex.WaitOne();
                    }

                    // The watcher is disposed only after this thread holds the mutex for its path.
                    watcher.Dispose();
                }
                catch { }
                finally
                {
                    // Release runs in finally, so it happens whether or not the body threw, as
                    // long as a mutex was created.
                    mutex?.ReleaseMutex();
                    mutex = null;
                }
            }

            // The list is emptied after the loop, so a later call does not dispose the same
            // watchers again.
            FileWatchers.Clear();
        }

        /// <summary>
        /// Close the current opened project.
        /// </summary>
        private bool CloseProject(bool keepStarted = false)
        {
            // IsPaused stays true while documents are closed and is reset only at the end of a
            // completed close.
            IsPaused = true;

            // Whether the user's answer applies to all the remaining documents
            bool projectPruned = false;
            // dialogAnswer holds the Yes/No answer from the last dialog shown. Once the user ticks
            // apply-to-all, later dirty documents reuse that answer without being asked.
            bool? dialogAnswer = null;

            // Check changes by the user
            Keyboard.Focus(this);
            // Only visible dock contents are considered. Each one is later cast to IView, so every
            // visible content is expected to implement it.
            List<ManagedContent> contentList = dockManager.DockableContents.Cast<ManagedContent>()
                .Where(content => content.IsVisible).ToList();

            // Close user object documents last
            for (int i = 0; i < contentList.Count; i++)
            {
                ManagedContent content = contentList[i];
                if (content is IView view)
                {
                    if (view.Document is GDocument document && document.IsUserObject)
                    {
                        var cont = contentList[i];
                        contentList.RemoveAt(i);
                        contentList.Add(cont);
                    }
                }
            }

            foreach (ManagedContent content in contentList)
            {
                // The cast has no type check, so a visible content that is not an IView throws
                // here.
                IView view = (IView)content;

                Editors.IDocument document = view.Document;

                // A clean document closes without a prompt. Its pane closes only if document.Close
                // returns true.
                if (!document.IsDirty)
                {
                    if (document.Close())
                    {
                        content.Close();
                    }
                }
                else
                {
                    // For a dirty document, the dialog is shown until the user ticks apply-to-all.
                    // A null result means cancel: the whole project close stops and returns false,
                    // and the documents already closed stay closed.
                    MessageBoxApplyToAll dialog = new MessageBoxApplyToAll();
                    if (!projectPruned)
                    {
                        dialog.Show(this, string.Format(StringTable.Main_Close_Confirm_Text_First, document.FullName),
                            StringTable.Main_Close_Confirm_Caption);
                        projectPruned = dialog.ApplyToAll;

                        if (dialog.Result == null)
                            return false;

                        dialogAnswer = dialog.Result;
                    }

                    // Marks that the saves and closes come from this loop. The flag is cleared
                    // after the loop, or left set when a return exits early.
                    m_bCallFromCloseProject = true;
                    if (dialogAnswer == true)
                    {
                        // On Yes, the document is saved through its view. If it is still dirty
                        // afterwards, the save did not complete and the close is abandoned. On No,
                        // the document closes and its changes are discarded.
                        view.MenuCommand("Save");
                        if (document.IsDirty)
                            return false;
                    }

                    if (document.Close())
                        content.Close();
                }

                // Resets the property grid's selection after each content is handled, whether or
                // not it closed.
                PropertiesSection.selectDummy();
                
            }
            m_bCallFromCloseProject = false;

            // Save layout
            try
            {
                // The layout is saved after the documents are closed, so it records the remaining
                // panels. A failure is logged and the close continues.
                dockManager.SaveLayout(ProductTitle);
            }
            catch (Exception ex)
            {
                var er = ex is UnauthorizedAccessException
                    ? StringTable.SaveLayoutPermissionError
                    : StringTable.SaveLayoutError;
                Logger.Log(MessageSeverity.ERROR, string.Format(er, ProductTitle));
            }

            // Releases the file watchers before the project state is torn down.
            ReleaseWatcherMutexes();

            // Delete old backups
            BackupHelper.CleanProjectBackups();

            // When keepStarted is true, the language document, project DLLs, project settings and
            // tags are left as they are.
            if (!keepStarted)
            {
                // Reset LanguageDocument
                LanguageEditor.LanguageEditor.ResetLanguageDocument();

                // Remove temporal project dlls
                CsToJs.RemoveProjectDlls();
                
                // If Checklargerversion returns true for the version held by the project settings,
                // the splash is stopped and true is returned at once. That skips the settings
                // close, the tag reset, the clearing of trees and panels, and the encryption
                // below.
                if (!ConfigSuite.Configuration.Version.Checklargerversion(ProjectSettingsHandler.JalleTixVersion))
                {
                    ProjectSettingsHandler.CloseProjectSettings(true);
                }
                else
                {
                    StopSplash();
                    return true;
                }
                TagManager.Reset();
            }

            // Reset the migration confirmation
            ConfigSuite.Configuration.Version.MigrationConfirmed = false;
            // Clears both trees, the current view and the four output panels, so nothing from the
            // closed project stays on screen.
            MyTree.Items.Clear();
            logicalTreeViewDock.Tree.ClearLogicalTree();
            currentView = null;
            OutputDockPanel.ClearOutput();
            LogDockPanel.ClearLog();
            FindDockPanel.ClearFind();
            BuildDockPanel.ClearOutput();
            // Back to runtime tab
            m_oRibbonTabRuntime.IsSelected = true;
            // Hide Project Dependant Tabs
            DependantTabsVisibility("HasProjectVisibility");

            // Encrypt the project file, keeping a backup to restore if something goes wrong.
            string fileBakPath = $"{Paths.Project}.bak";
            // backupTaken records whether the .bak copy exists, so the restore in catch runs only
            // when there is something to copy back.
            bool backupTaken = false;

            try
            {
                //No update because the user has no project opened 
                if (Paths.Project != string.Empty && System.IO.File.Exists(Paths.Project))
                {
                    //Backup the project in a temp file.
                    if (System.IO.File.Exists(fileBakPath))
                        System.IO.File.Delete(fileBakPath);
                    // File.Copy without an overwrite flag fails if the target exists, which is why
                    // any old .bak is deleted first.
                    System.IO.File.Copy(Paths.Project, fileBakPath);
                    backupTaken = true;
                    // The project text is read as UTF-8, and every double quote becomes a single
                    // quote before encryption.
                    string config = System.IO.File.ReadAllText(Paths.Project, Encoding.UTF8);
                    config = config.Replace("\"", "'");
                    // The encrypted text replaces the project file. The backup is deleted only
                    // after this write succeeds.
                    string encryptedConfig = PermissionConfig._crypt.Encrypt(config);
                    System.IO.File.WriteAllText(Paths.Project, encryptedConfig, Encoding.UTF8);
                    // Remove the temp file
                    if (System.IO.File.Exists(fileBakPath))
                        System.IO.File.Delete(fileBakPath);
                }
            }
            catch
            {
                //If something goes wrong, just delete the project file and recover the temporal bak.
                if (backupTaken)
                {
                    // Removes the project file that may be partly written, because the copy below
                    // would fail if the target already existed.
                    if (System.IO.File.Exists(Paths.Project))
                        System.IO.File.Delete(Paths.Project);
                    // Restore path. It copies the backup taken above over the deleted project
                    // file. If the failure happened before that copy existed, the project file is
                    // left untouched.
                    System.IO.File.Copy(fileBakPath, Paths.Project);
                }
            }

            // Hide the build tab
            m_oRibbonTabBuild.Visibility = Visibility.Collapsed;

            // If it is being closed, set the project path to empty
            if (!keepStarted)
                Paths.Project = string.Empty;

            // Reached only when every document closed and the version check did not return early.
            IsPaused = false;
            return true;
        }

        /// <summary>
        /// Closes the <see cref="Main"/> window, checking if data has been saved.
        /// </summary>
        private void OnWindowClosing(object sender, CancelEventArgs e)
        {
            // Any exception in this handler is swallowed, which leaves e.Cancel at whatever value
            // it held at that point.
            try
            {
                // Finds the screen that contains the window's coordinates and stores the point
                // that centers the splash on that screen. Example: a screen with left 1920 and
                // width 1920, and a splash 400 wide, gives X = 960 - 200 + 1920 = 2680.
                var pos = new Point();
                HelpWindowUtils.GetWindowCoords(this, ref pos);

                var screen = Screen.FromPoint(new System.Drawing.Point((int) pos.X, (int) pos.Y));
                var newposition = new System.Drawing.Point();
                // With no splash object, the method returns before any of the project-close steps
                // below.
                if (spl == null) return;
                newposition.X = (int) (screen.Bounds.Width / 2 - spl.RenderSize.Width / 2 +
                                       screen.Bounds.Left);
                newposition.Y = (int) ((screen.Bounds.Height / 2 - spl.RenderSize.Height / 2) +
                                       screen.Bounds.Top);
                Config.SetConfigurationValue("SplashPos", newposition.X + "," + newposition.Y);
                // backupProjectCancelled is passed to CloseProject as keepStarted. It becomes true
                // only when the project is running, the user declines to stop it, and
                // BackupProjectOnLoad is off.
                var backupProjectCancelled = false;
                if (IsRunning)
                {
                    if (CustomMessageBox.Show(this,
                        StringTable.Main_WindowClosing_Confirm_Text,
                        StringTable.Main_WindowClosing_Confirm_Caption, MessageBoxButton.YesNo) ==
                        MessageBoxResult.Yes)
                    {
                        StopProject(null, null);
                    }
                    else
                    {
                        if (!ProjectSettingsHandler.BackupProjectOnLoad)
                            backupProjectCancelled = true;
                    }
                }

                m_bCallFromCloseProject = true;
                
                // A false return from CloseProject, from a cancelled dialog or an unfinished save,
                // cancels the window close.
                e.Cancel = !CloseProject(backupProjectCancelled);
                
                m_bCallFromCloseProject = false;
                
                if (e.Cancel) return;

                // The observable files are disposed only after the close has been confirmed.
                _observableFiles?.Dispose();
            }
            catch (Exception)
            {
                //Ignore
            }
        }

        /// <summary>
        /// Close
        /// </summary>
        private void OnExitClicked(object sender, RoutedEventArgs e)
        {
            // Goes through the normal window close, which raises the Closing event.
            Close();
        }

        /// <summary>
        /// Launch the data watcher of the runtime application in a new window.
        /// </summary>
        private void LaunchDataWatcher(object sender, RoutedEventArgs e)
        { 
            try
            {
                if (RuntimeProcess != null)
                {
                    // If the runtime process started more than two seconds ago, the thread sleeps
                    // for the milliseconds part of the elapsed time, between 0 and 999 ms.
                    // Example: 5.3 s elapsed gives a 300 ms sleep.
                    if (RuntimeProcess.StartTime.AddSeconds(2) < DateTime.Now)
                    {
                        Thread.Sleep(DateTime.Now.Subtract(RuntimeProcess.StartTime).Milliseconds);
                    }
                }

                // Launch the data watcher
                if (File.Exists(Paths.AppendInstallPath("DataWatcher.exe")))
                {
                    // The data watcher is started with localhost and the project's configured port
                    // as its arguments.
                    Process.Start(Paths.AppendInstallPath("DataWatcher.exe"), "localhost " +
                                                                              ProjectSettingsHandler.Port.ToString());
                }
                else
                {
                    // A missing executable is logged to the runtime log as a warning, and nothing
                    // is started.
                    RuntimeLogger.Log(MessageSeverity.WARN,new MessageData(string.Format(StringTable.FileNotFound, "DataWatcher.exe"),""));
                }



            }
            catch
            {
                //Ignore
            }
        }

        /// <summary>
        /// Does nothing when raised.
        /// </summary>
        private void NoOpRoutedHandler(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Does nothing when executed.
        /// </summary>
        private void NoOpExecutedHandler(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Open the active user guide
        /// </summary>
        private void OpenHelpGuide(object sender, RoutedEventArgs e)
        {
            GuideHelper.OpenGuide("");
        }

        #endregion
        #region Window command handlers

        /// <summary>
        /// Undo 
        /// </summary>
        private void UndoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // currentView is dereferenced without a null check, and CloseProject sets it to null,
            // so these handlers expect an active view. The view decides what each command string
            // does.
            currentView.MenuCommand("Undo");
        }

        /// <summary>
        /// Redo 
        /// </summary>
        private void RedoCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "Redo" to the active view.
            currentView.MenuCommand("Redo");
        }
        
        /// <summary>
        /// Create a new tag in the selected content.
        /// </summary>
        private void InsertTagCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertTag" to the active view.
            currentView.MenuCommand("InsertTag");
        }

        /// <summary>
        /// Removes the selected tag from the selected content.
        /// </summary>
        private void RemoveTagCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveTag" to the active view.
            currentView.MenuCommand("RemoveTag");
        }

        /// <summary>
        /// Open an existing file or title to import in the selected content.
        /// </summary>
        private void ImportCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "Import" to the active view.
            currentView.MenuCommand("Import");
        }

        /// <summary>
        /// Export the current content to a file or title.
        /// </summary>
        private void ExportCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "Export" to the active view.
            currentView.MenuCommand("Export");
        }

        /// <summary>
        /// ExportGroups 
        /// </summary>
        private void ExportShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            // Sends the same "Export" string as ExportCommand, so both bindings behave the same in
            // a given view.
            currentView.MenuCommand("Export");
        }

        /// <summary>
        /// ImportGroups
        /// </summary>
        private void ImportShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            // Sends the same "Import" string as ImportCommand.
            currentView.MenuCommand("Import");
        }

        /// <summary>
        /// DeleteGroups
        /// </summary>
        private void DeleteGroupsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "DeleteGroups" to the active view.
            currentView.MenuCommand("DeleteGroups");
        }

        private void CanExecuteAlarmViewCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled for the document named "SystemTags", and the name comparison is
            // case-sensitive.
            if (
                ActiveView != null &&
                ActiveView.Document != null &&
                ActiveView.Document.Name != null &&
                ActiveView.Document.Name.Equals("SystemTags")
            )
            {
                e.CanExecute = false;
            }
            else
            {
                // Otherwise enabled, unless the active view is a TDock whose grid shows the alarm
                // view grid. Any view that is not a TDock, or a TDock without a grid, enables it.
                TDock tDock = ActiveView as TDock;
                e.CanExecute = tDock == null ||
                               tDock.TViewGrid == null ||
                               tDock.TViewGrid.AlarmViewGridVisibility != Visibility.Visible;
            }
        }

        /// <summary>
        /// Verify everything in the system
        /// </summary>
        private void VerifyCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "Verify" to the active view.
            currentView.MenuCommand("Verify");
        }

        /// <summary>
        /// Create a new event in the selected content.
        /// </summary>
        private void InsertEventCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertEvent" to the active view.
            currentView.MenuCommand("InsertEvent");
        }

        /// <summary>
        /// Removes the selected event from the selected content.
        /// </summary>
        private void RemoveEventCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveEvent" to the active view.
            currentView.MenuCommand("RemoveEvent");
        }
         
        /// <summary>
        /// Adds an opc item into the selected content at the desired position.
        /// </summary>
        private void InsertOpcItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertOPCItem" to the active view.
            currentView.MenuCommand("InsertOPCItem");
        }

        /// <summary>
        /// Removes the selected opc item from the selected content.
        /// </summary>
        private void RemoveOpcItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveOPCItem" to the active view.
            currentView.MenuCommand("RemoveOPCItem");
        }

        /// <summary>
        /// Adds a PI item into the selected content at the desired position.
        /// </summary>
        private void InsertPiItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertPIItem" to the active view.
            currentView.MenuCommand("InsertPIItem");
        }

        /// <summary>
        /// Removes the selected PI item from the selected content.
        /// </summary>
        private void RemovePiItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemovePIItem" to the active view.
            currentView.MenuCommand("RemovePIItem");
        }

        /// <summary>
        /// Export a recipe file.
        /// </summary>
        private void ExportRecipeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ExportRecipe" to the active view.
            currentView.MenuCommand("ExportRecipe");
        }

        /// <summary>
        /// Import a recipe file.
        /// </summary>
        private void ImportRecipeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ImportRecipe" to the active view.
            currentView.MenuCommand("ImportRecipe");
        }

        /// <summary>
        /// Export a language file.
        /// </summary>
        private void ExportLanguageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ExportLanguage" to the active view.
            currentView.MenuCommand("ExportLanguage");
        }

        /// <summary>
        /// Add a language in a language Document.
        /// </summary>
        private void InsertLanguageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertLanguage" to the active view.
            currentView.MenuCommand("InsertLanguage");
        }

        /// <summary>
        /// Remove a language from a language Document.
        /// </summary>
        private void RemoveLanguageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveLanguage" to the active view.
            currentView.MenuCommand("RemoveLanguage");
        }

        private void ImportLanguageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ImportLanguage" to the active view.
            currentView.MenuCommand("ImportLanguage");
        }

        private void ExportTriggerCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ExportTrigger" to the active view.
            currentView.MenuCommand("ExportTrigger");
        }

        private void ImportTriggerCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ImportTrigger" to the active view.
            currentView.MenuCommand("ImportTrigger");
        }

        private void ExportUserFunctionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ExportUserFunction" to the active view.
            currentView.MenuCommand("ExportUserFunction");
        }

        private void ImportUserFunctionCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "ImportUserFunction" to the active view.
            currentView.MenuCommand("ImportUserFunction");
        }

        /// <summary>
        /// Add a controller in a driver Document.
        /// </summary>
        private void InsertDriverItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertDriverItem" to the active view.
            currentView.MenuCommand("InsertDriverItem");
        }

        /// <summary>
        /// Search new tags in the selected device.
        /// </summary>
        private void TagIntegrationCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "TagIntegration" to the active view.
            currentView.MenuCommand("TagIntegration");
        }

        /// <summary>
        /// Remove a device in a driver Document.
        /// </summary>
        private void RemoveDriverItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveDriverItem" to the active view.
            currentView.MenuCommand("RemoveDriverItem");
        }

        /// <summary>
        /// Search new tags in the selected device.
        /// </summary>
        private void TagIntegrationShortcut(object sender, ExecutedRoutedEventArgs e)
        {
            // Sends the same "TagIntegration" string as TagIntegrationCommand.
            currentView.MenuCommand("TagIntegration");
        }

        /// <summary>
        /// Triggers
        /// </summary>
        private void CanExecuteRecipeDock(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only for a RecipeDock whose document has TypeIndex 0. The cast relies on a
            // RecipeDock's document being a RecipeDocument.
            if (currentView is RecipeDock && ((RecipeDocument) currentView.Document).TypeIndex == 0)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Languages
        /// </summary>
        private void CanExecuteLanguageDock(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the current view is a LanguageDock.
            if (currentView is LanguageDock)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// LanguagesGroup
        /// </summary>
        private void CanExecuteLanguageEdit(object sender, CanExecuteRoutedEventArgs e)
        {
            // Uses the same test as CanExecuteLanguageDock, so both command groups are enabled
            // together.
            if (currentView is LanguageDock)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Events
        /// </summary>
        private void CanExecuteEventsDock(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the current view is an EventsDock.
            if (currentView is EventsDock)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        private void CanExecuteAlarmsDock(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the current view is an AlarmsDock.
            if (currentView is AlarmsDock)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// History
        /// </summary>
        private void CanExecuteHistoryDock(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the current view is a HistoryDock.
            if (currentView is HistoryDock)
            {
                e.CanExecute = true;
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Add a new chart on a Chart document
        /// </summary>
        private void InsertChartCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertChart" to the active view.
            currentView.MenuCommand("InsertChart");
        }

        private void RemoveChartCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveChart" to the active view.
            currentView.MenuCommand("RemoveChart");
        }

        /// <summary>
        /// Add a new table on a Table document
        /// </summary>
        private void InsertTableCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertTable" to the active view.
            currentView.MenuCommand("InsertTable");
        }

        /// <summary>
        /// Remove a table from a table document
        /// </summary>
        private void RemoveTableCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveTable" to the active view.
            currentView.MenuCommand("RemoveTable");
        }

        /// <summary>
        /// Add a new dataGrid on a dataGrid document
        /// </summary>
        private void InsertDataGridCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertDataGrid" to the active view.
            currentView.MenuCommand("InsertDataGrid");
        }

        /// <summary>
        /// Remove a dataGrid from a dataGrid document
        /// </summary>
        private void RemoveDataGridCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveDataGrid" to the active view.
            currentView.MenuCommand("RemoveDataGrid");
        }

        /// <summary>
        /// Add a new image on a report image document
        /// </summary>
        private void InsertReportImageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "InsertReportImage" to the active view.
            currentView.MenuCommand("InsertReportImage");
        }

        /// <summary>
        /// Remove a image from a report image document
        /// </summary>
        private void RemoveReportImageCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "RemoveReportImage" to the active view.
            currentView.MenuCommand("RemoveReportImage");
        }

        /// <summary>
        /// Set bold text in the selected content
        /// </summary>
        private void SetBoldCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "SetBold" to the active view.
            currentView.MenuCommand("SetBold");
        }

        /// <summary>
        /// Set italic text in the selected content
        /// </summary>
        private void SetItalicCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Forwards "SetItalic" to the active view.
            currentView.MenuCommand("SetItalic");
        }

        #endregion
    }
}
