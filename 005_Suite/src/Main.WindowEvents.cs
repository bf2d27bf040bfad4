/*
 * Handles window-level events for the suite's main ribbon window, including keyboard shortcuts,
 * load-time setup, active-view tracking, tree-node renames and a save prompt for modified graphics
 * pages. Many handlers share the currentView field. OnActiveViewChanged and OnDockActivated set
 * it, and the key, save and report handlers read it. Several methods scan
 * dockManager.DockableContents and select docks by type to push a change into every open dock of
 * that kind, such as tag types, comm groups, new names or service names. Startup screen handling
 * refills cmbStartupScreen before reselecting an item by its text, so the match runs against the
 * refreshed entries.
 */
using ConfigSuite.Internationalization;
using DatabaseEditor;
using DriverEditor;
using DriverEditor.DockableWindows;
using Editors;
using FunctionLibrary.DockableWindows;
using Graphics;
using Graphics.DockableWindows;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using OPCDAClientEditor;
using OPCUAClientEditor;
using ReportEditor;
using RuleBasedSystemEditor;
using ScriptEditor;
using ScriptEditor.DockableWindows;
using Suite.Controls;
using Suite.DockableWindows;
using TagsEditor.DockableWindow;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using AvalonDock;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace Suite
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns a new list of the open docks that are TDocks, in dock manager order. The list is
        /// empty when none is open.
        /// </summary>
        public List<TDock> GetOpenedTDocks()
        {
            List<TDock> docks = new List<TDock>();
            foreach (DockableContent dock in dockManager.DockableContents)
            {
                if (dock is TDock)
                    docks.Add(dock as TDock);
            }
            return docks;
        }

        /// <summary>
        /// Same scan as GetOpenedTDocks, keeping only FunctionLibraryDock instances.
        /// </summary>
        public List<FunctionLibraryDock> GetOpenedFunctionLibraryDocks()
        {
            List<FunctionLibraryDock> docks = new List<FunctionLibraryDock>();
            foreach (DockableContent dock in dockManager.DockableContents)
            {
                if (dock is FunctionLibraryDock)
                    docks.Add(dock as FunctionLibraryDock);
            }
            return docks;
        }

        #region operations

        /// <summary>
        /// Called with the view whose container changed. When the container is a database, OPC DA,
        /// OPC UA or tag dock, every open TDock is refreshed. If the container is itself a TDock,
        /// its tag types are updated, otherwise its communication groups. A view that is also
        /// managed content then gets its document path as its tooltip, with backslashes turned into
        /// forward slashes, so "a\b.gra" becomes "a/b.gra".
        /// </summary>
        private void OnViewContainerChanged(object view, EventArgs e)
        {
            FrameworkElement container = ((IView)view).Container;

            if ((container is DBView) || (container is OPCDAView) || (container is OPCUAView) || (container is TDock))
                foreach (TDock tag in dockManager.DockableContents.Cast<object>().Where(doc => doc is TDock))
                {
                    if ((view as IView).Container is TDock)
                        tag.UpdateTagTypes();
                    else
                        tag.UpdateTagCommGroups();
                }

            if (view is ManagedContent && view is IView)
            {
                if (((ManagedContent)view).Tooltip != ((IView)view).Document.Path.Replace("\\", "/"))
                {
                    ((ManagedContent)view).Tooltip = ((IView)view).Document.Path.Replace("\\", "/");
                }
            }
        }

        #endregion operations

        /// <summary>
        /// Runs on the dispatcher thread, because the menu's controls may only be touched there,
        /// and Invoke blocks the caller until it finishes. The most-recently-used list is filled
        /// with the given project paths that still exist on disk, in their original order, and its
        /// context menu is removed.
        /// </summary>
        private void InvokeOnUiThread(IList<string> lastProject)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                ApplicationMenu u = RibbonApplicationMenu.RibbonPopout;

                u.MruStackPane.ItemsSource = new ObservableCollection<string>(lastProject.Where(p => File.Exists(p)));
                u.MruStackPane.ContextMenu = null;
            }));
        }

        #region private methods

        /// <summary>
        /// Escape in a graphics view cleans the ribbon and deselects graphics objects. Ctrl+Z and
        /// Ctrl+Y undo and redo in the current view. Keyboard.Modifiers is compared for equality,
        /// so they match only when Control is the sole modifier, and Ctrl+Shift+Z is not taken as
        /// undo.
        /// </summary>
        private void OnWindowKeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Key == Key.Escape) && currentView is GraphicsDock)
            {
                cleanRibbon("");
                currentView.MenuCommand("DeselectGraphicsObjects");
            }
            if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.Z) && currentView != null)
            {
                currentView.Undo();
                e.Handled = true;
            }
            if ((Keyboard.Modifiers == ModifierKeys.Control) && (e.Key == Key.Y) && currentView != null)
            {
                currentView.Redo();
                e.Handled = true;
            }
            // F1 opens context help for the focused property-grid item. Each failed check returns
            // without marking the key handled: no Windows folder, no hh.exe, focus in the Hot Keys
            // editor, no help file, or no property item behind the source.
            if (e.Key == Key.F1)
            {
                string winPath = Xceed.Wpf.Toolkit.PropertyGrid.PropertyGrid.GetWindowsFolder();
                if (string.IsNullOrEmpty(winPath))
                    return;

                string hh = System.IO.Path.Combine(winPath, "hh.exe");

                if (!System.IO.File.Exists(hh))
                    return;

                string helpFile = Paths.HelperPath;

                // F1 pressed inside the Hot Keys text box is left to other handlers, so no help
                // opens there.
                if (e.OriginalSource is TextBox hotKeyBox
                    && hotKeyBox.DataContext is Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem hotKeyItem
                    && hotKeyItem.DisplayName.Equals("Hot Keys"))
                    return;

                if (!System.IO.File.Exists(helpFile))
                    return;

                if (!(e.OriginalSource is Control source) || !(source.DataContext is Xceed.Wpf.Toolkit.PropertyGrid.PropertyItem item))
                    return;

                // The topic is the help index of the item's instance plus ".html", so an index of
                // "abc" gives "abc.html". An empty index leaves just ".html", and the parent
                // instance's index is tried next. If that is also empty, no help opens.
                string topic = ".html";
                if (item.Instance is IPropertyContainer container)
                {
                    // The direct cast expects any IPropertyContainer here to also implement
                    // IHelpIndex.
                    topic = ((IHelpIndex)container).getIndex() + ".html";
                    if (topic.Equals(".html") && item.ParentInstance is IPropertyContainer parentContainer)
                        topic = ((IHelpIndex)parentContainer).getIndex() + ".html";
                }

                if (topic.Equals(".html"))
                    return;

                // The help window is placed over the DataContext window if it is a ribbon window,
                // otherwise over the application's main window.
                RibbonWindow owner = null;
                if (DataContext is RibbonWindow dataContextWindow)
                    owner = dataContextWindow;
                else if (Application.Current.MainWindow is RibbonWindow mainWindow)
                    owner = mainWindow;

                // The box is inset 20 px from the left and 50 px from the top, and shrinks by the
                // same amounts, so it ends at the owner's right and bottom edges. For example, a
                // window at (100, 100) sized 800×600 gives (120, 150, 780, 550).
                System.Drawing.Rectangle helpBounds = new System.Drawing.Rectangle(
                    (int)owner.Left + 20,
                    (int)owner.Top + 50,
                    (int)owner.ActualWidth - 20,
                    (int)owner.ActualHeight - 50);

                ProcessStartInfo startInfo = new ProcessStartInfo(hh);
                startInfo.WindowStyle = ProcessWindowStyle.Minimized;
                // hh.exe receives the help file and the topic joined by "::/", as in
                // "<helpFile>::/abc.html". The invariant culture keeps this string independent of
                // locale.
                startInfo.Arguments = string.Format(CultureInfo.InvariantCulture, "{0}::/{1}", helpFile, topic);

                // The process starts minimised. WaitForInputIdle blocks until it accepts input,
                // and the move to the computed bounds is queued on the dispatcher, so it runs
                // after this key handler returns.
                Process helpProcess = Process.Start(startInfo);
                helpProcess.WaitForInputIdle();

                Dispatcher.BeginInvoke(new Action(() => ArrangeHelpWindow(helpProcess, helpBounds)));
                e.Handled = true;
            }
        }

        /// <summary>
        /// The running-apps status refresh runs on a thread-pool thread, so loading is not held up.
        /// The message hook is attached here because it needs the window's native handle.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            Task.Run(() => RefreshRunningAppsStatus());

            WindowInteropHelper helper = new WindowInteropHelper(Window.GetWindow(this));

            HwndSource mainWindowSrc = HwndSource.FromHwnd(helper.Handle);

            mainWindowSrc.AddHook(new HwndSourceHook(HandleWindowMessage));
        }

        /// <summary>
        /// Window procedure hook. A message with msg 0x112 and wParam 0xF093 is marked handled, so
        /// WPF and default processing skip it. Every other message passes through untouched.
        /// </summary>
        private IntPtr HandleWindowMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 0x112 && wParam.ToInt32() == 0xF093)
                handled = true;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Finds the first open graphics dock whose document is a page rather than a user object
        /// and has unsaved changes, then asks whether to save it. Yes saves that page and returns
        /// true, and No returns false. Only that first page is asked about. When no page is
        /// modified, the result is true.
        /// </summary>
        bool ConfirmSaveGraphicDocuments()
        {
            foreach (DockableContent dock in dockManager.DockableContents)
            {
                if (dock is GraphicsDock)
                {
                    if (((GraphicsDock)dock).Document is GDocument document)
                    {
                        if (!document.IsUserObject)
                        {
                            if (document.IsDirty)
                            {
                                if (CustomMessageBox.Show(StringTable.Main_GraphicDocumentsCheckSave_Msg,
                                                             StringTable.Main_DBConnectionsDlgCheckSave_Title,
                                                             System.Windows.MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    // Saving goes through the save button handler, so it acts on
                                    // the current view; the modified page is made current for the
                                    // save and the previous view is restored afterwards. The library
                                    // menu is then refreshed from the saved page.
                                    IView previousView = currentView;
                                    currentView = dock as IView;
                                    SVButton_Click(null, null);
                                    currentView = previousView;
                                    RefreshLibraryMenu(document.FullNameDocument);
                                    return true;
                                }
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        #endregion private methods

        #region StudioTreeView

        /// <summary>
        /// Keeps open views and the startup screen in step after a tree node is renamed. A null
        /// node, or a new name longer than 128 characters, is ignored. The open view is looked up
        /// by path. A rule-based folder maps to the file inside it named after the folder, a driver
        /// device to its .chnl file, and anything else to the node's own path.
        /// </summary>
        private void OnNodeRenamed(StudioTreeNode node, string newName)
        {
            if (node != null && Paths.GetNameFromPath(newName).Length <= 128)
            {
                IEditor editor = node.Editor;
                string path = node.Path;

                IView view;

                if (editor is RBSEditor && node.IsFolder)
                {
                    // For example, path "Rules/Main", node name "Main" and extension "ext" give
                    // "Rules\Main\Main.ext".
                    string filePath = path.Replace("/", "\\") + "\\" + node.NodeName + "." + editor.Extention;
                    view = dockManager?.isOpened(filePath);
                }
                else if (editor is DriverEditor.DriverEditor && node.IsDriverDevice)
                {
                    string filePath = System.IO.Path.Combine(path.Replace("/", "\\"), node.NodeName + ".chnl");
                    view = dockManager?.isOpened(filePath);
                }
                else
                {
                    view = dockManager?.isOpened(path);
                }

                if (view != null)
                {
                    view.Document.Rename(newName);
                }

                // For graphics, the old and new names drop their four-character ".gra" suffix to
                // compare with the startup screen text. If the renamed page was the startup
                // screen, its new name is selected. Otherwise the previous selection is found
                // again by a trimmed, case-insensitive match. The combo box is refilled first, so
                // matching runs against the refreshed items.
                if (editor is GEditor)
                {
                    string TreeView_Old_Graph_Name = Paths.GetDocumentFullNameFromPath(path, Paths.GraphicsPath, ".gra");
                    string oldName = TreeView_Old_Graph_Name.Substring(0, TreeView_Old_Graph_Name.Length - 4);
                    string startup_scr = (this.StartupScreen as ContentControl)?.Content as string;
                    fill_startup_scr_cmb();
                    string tmp = startup_scr;
                    if (oldName == startup_scr)
                    {
                        string TreeView_New_Graph_Name = Paths.GetDocumentFullNameFromPath(newName, Paths.GraphicsPath, ".gra");
                        tmp = TreeView_New_Graph_Name.Substring(0, TreeView_New_Graph_Name.Length - 4);
                    }

                    var startupScreen = cmbStartupScreen.Items
                        .Cast<RibbonComboBoxItem>()
                        .Where(item => ((string)item.Content).Trim().Equals(tmp, StringComparison.OrdinalIgnoreCase))
                        .ToList();

                    if (startupScreen.Count > 0)
                    {
                        StartupScreen = startupScreen.First();
                    }
                }
                else if (editor is ScriptEditor.SEditor)
                {
                    // The script view inside the dock's grid takes the document's new name as its
                    // reference.
                    if (view != null)
                        ((SView)((view as ScriptDock).Content as Grid).Children[0]).ScriptReference
                            = view.Document.Name;
                }
                else if (editor is DriverEditor.DriverEditor)
                {
                    // A driver dock redraws its grid, and any other view that implements
                    // ITagsGridDock renames its open tags grid.
                    DriverDock dd = view as DriverDock;
                    dd?.RefreshGrid();
                }
                else
                {
                    ITagsGridDock tgd = view as ITagsGridDock;
                    tgd?.RenameOpenedTagsGrid();
                }
            }
        }

        /// <summary>
        /// For database, OPC DA, OPC UA and script nodes, passes a rename to open docks using the
        /// same 128-character limit as OnNodeRenamed. Tunneling docks receive the old name then the
        /// new one. Events docks receive the new name then the old one, and are collected during
        /// the scan and updated after it.
        /// </summary>
        private void NotifyNodeChanged(StudioTreeNode node, string newName)
        {
            if (Paths.GetNameFromPath(newName).Length <= 128)
            {
                if (node.Editor is DBEditor || node.Editor is OPCDAClientEditor.OPCDAEditor || node.Editor is OPCUAClientEditor.OPCUAEditor || node.Editor is ScriptEditor.SEditor)
                {
                    List<DockableContent> eventsDocks = new List<DockableContent>();

                    foreach (DockableContent dock in dockManager.DockableContents)
                    {
                        if (dock is TunnelingEditor.DockableWindows.TunnelingDock tunneling)
                        {
                            if (tunneling != null)
                                tunneling.updateFromTo(node.NodeName, newName);
                        }
                        else if (dock is EventsEditor.DockableWindows.EventsDock)
                            eventsDocks.Add(dock);
                    }

                    foreach (DockableContent d in eventsDocks)
                        (d as EventsEditor.DockableWindows.EventsDock).UpdateServices(newName, node.NodeName);
                }
            }
        }

        #endregion StudioTreeView

        #region startup screen stuff

        /// <summary>
        /// Remembers the combo box text, refills the items, then selects the first item whose
        /// content equals that text exactly, case-sensitively. With no match the index becomes -1,
        /// which clears the selection.
        /// </summary>
        private void SelectStartupScreenByText()
        {
            int cur_sel_index = -1;
            string currentSelection = cmbStartupScreen.Text;

            fill_startup_scr_cmb();

            var strListItem = cmbStartupScreen.Items.Cast<RibbonComboBoxItem>().Where(item => ((string)item.Content).Equals(currentSelection)).ToList();
            if (strListItem.Count > 0)
                cur_sel_index = cmbStartupScreen.Items.IndexOf(strListItem[0]);

            cmbStartupScreen.SelectedIndex = cur_sel_index;
        }

        #endregion startup screen stuff

        /// <summary>
        /// A driver dock never becomes the current view and clears the font colour menu instead.
        /// Any other IView becomes current and drives that menu. The ribbon is cleaned for every
        /// IView sender, with e passed on as BoolEventArgs, or null when it is some other type.
        /// </summary>
        private void OnActiveViewChanged(object sender, EventArgs e)
        {
            if (sender is IView)
            {
                if (!(sender is DriverDock))
                {
                    currentView = sender as IView;
                    RefreshFontColorMenu(currentView);
                }

                cleanRibbon(e as BoolEventArgs);
            }

            if (sender is DriverDock)
                RefreshFontColorMenu(null);
        }

        /// <summary>
        /// Takes the current view from the dock manager's active content only when none is set, so
        /// it never replaces a view chosen by OnActiveViewChanged.
        /// </summary>
        private void OnDockActivated(object sender, EventArgs e)
        {
            if (currentView == null)
            {
                if (dockManager.ActiveContent != null)
                {
                    if (dockManager.ActiveContent is IView)
                        currentView = dockManager.ActiveContent as IView;
                }
            }
        }

        /// <summary>
        /// Copies a report's font colour change to the ribbon button. It reads currentView, so the
        /// current view is expected to hold a ReportDocument when this fires.
        /// </summary>
        private void OnReportPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FontColor")
            {
                rb_FontColor.Background = (currentView.Document as ReportDocument).FontColor;
            }
        }

        #region delayed non viewmodel related init stuff

        private void OnFocusQuickAccessToolBar(object sender, EventArgs e)
        {
            quickAccessToolBar.Focus();
        }

        /// <summary>
        /// Resets the UI after a project fails to open. Both trees are cleared, the splash is
        /// finished, the build tab is hidden and the error is logged. Paths.Project is cleared only
        /// after the log message has read it.
        /// </summary>
        private void ResetProjectView()
        {
            MyTree.Items.Clear();
            logicalTreeViewDock.Tree.ClearLogicalTree();
            UpdateSplash(100, StringTable.SplashDescr_LoadingFinish);

            m_oRibbonTabBuild.Visibility = Visibility.Hidden;

            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.LOG_NOT_NEED_USER_ACTION, new MessageData(string.Format(StringTable.OpenProjectError, Paths.Project), ""));

            OutputDockPanel.Focus();

            Paths.Project = string.Empty;
        }

        #endregion delayed non viewmodel related init stuff
    }
}
