/*
 * Reacts to files renamed inside the project folder by updating the physical and logical project
 * trees and then fixing whatever points at the renamed file: tags bound to OPC or database driver
 * documents, the user function list, alarm documents, driver data structures or graphic scene
 * variables. The rename work runs under a named mutex built from the watcher's folder, so
 * processes that use the same name take turns. The remaining handlers open the settings dialogs
 * (users, profiles, security, templates, engineering password, OPC server, date and time, script
 * references, database connections, notifications, backup) as modal windows owned by this window.
 * After each dialog they raise property changes or refresh open docks so the ribbon and views show
 * the new settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DriverEditor;
using Editors;
using Kernel.Tag;
using TagsEditor;
using TagsEditor.DockableWindow;
using DatabaseEditor;
using DatabaseEditor.DockableWindows;
using AvalonDock;
using HistoryEditor;
using HistoryEditor.DockableContent;
using AlarmsEditor;
using AlarmsEditor.Util;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using EventsEditor;
using RuleBasedSystemEditor;
using FunctionLibrary;
using WPFHelpers;
using Editors.Controls;
using Kernel.Helpers;
using Kernel.Helpers.Drivers;
using WPFHelpers.Dialogs;
using Kernel.Messages;
using Kernel.ProjectInfo;
using ScriptEditor;
using Graphics.DockableWindows;
using OPCDAClientEditor;
using OPCUAClientEditor;
using RecipeEditor;
using TunnelingEditor;
using ImagesEditor;
using Xceed.Wpf.Toolkit;
using ReportEditor;
using Suite.DockableWindows;
using Suite.Controls;
using TagsGroupEditor;
using File = System.IO.File;
using OPCHDAClientEditor;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using Graphics;
using Ookii.Dialogs.Wpf;
using Suite.Dialogs;
using ConfigSuite.Configuration;
using System.Windows.Markup;
using System.CodeDom.Compiler;

namespace Suite
{
    public partial class Main : RibbonWindow, IViewContainer, INotifyPropertyChanged
    {
        /// <summary>
        /// Overriding the tab action to handle the list changes
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private void HandleFileRenamed(object d, RenamedEventArgs e)
        {
            // While IsPaused is set, rename events are dropped entirely, so a rename made during
            // that time never reaches the trees, tags or settings.
            if (IsPaused)
                return;

            // Only paths that the manager already references are handled; forward slashes are
            // turned into backslashes first so the lookup sees a single separator style.
            if (!IsDocumentPathReferencedInManager(e.FullPath.Replace("/", "\\")))
                return;

            #region RenameEvent

            //Backup files need to be ignored
            if (!e.FullPath.EndsWith(".bkp"))
            {
                // createdNew tells whether this call created the named mutex; when it did, this
                // thread already owns it and skips the wait below.
                bool createdNew = false;
                Mutex mtx = null;
                // The mutex name is the watcher folder with backslashes replaced, because Windows
                // treats a backslash in a kernel object name as a namespace separator.
                try
                {
                    //Creates a Mutex for the project settings file
                    mtx = new Mutex(true, ((FileSystemWatcher) d).Path.Replace("\\", "/"), out createdNew);

                    //If other process owns the Mutex, this process wait until the Mutex
                    //gets released -- Other process finished using this file.
                    if (!createdNew)
                    {
                        // Blocks with no timeout until the other holder releases the mutex; after
                        // that this thread owns it, and the finally block releases it.
                        mtx.WaitOne();
                    }

                    // When the path exists on disk its attributes decide; otherwise the last path
                    // segment is guessed to be a folder when it has no dot and does not end in
                    // one, e.g. "...\\Screens" gives true and "...\\Main.gra" gives false.
                    bool isDirectory =  File.Exists(e.FullPath) ||
                                   Directory.Exists(e.FullPath) 
                          ?
                           (File.GetAttributes(e.FullPath) & FileAttributes.Directory) ==
                        FileAttributes.Directory
                          : (!e.FullPath.Split("\\").Last().Contains('.') && !(e.FullPath.Trim().EndsWith('.')));

                    // DocCreated is queued on the tree's UI thread before the rename handler; the
                    // dispatcher runs items of the same priority in order, so the new path is
                    // known to the tree before the rename is applied.
                    treeViewDock.Tree.Dispatcher.BeginInvoke(new Action(
                    () =>
                    {
                        MyTree.DocCreated(e.FullPath);
                    }
                    ));

                    // The physical tree is updated asynchronously, while the logical tree uses
                    // Invoke, so this thread waits for the logical tree before it touches tags or
                    // settings.
                    treeViewDock.Tree.Dispatcher.BeginInvoke(treeViewDock.Tree.DocRenamedHandler, e.OldFullPath, e.FullPath, isDirectory);
                    logicalTreeViewDock.Tree.Dispatcher.Invoke(logicalTreeViewDock.Tree.DocRenamedHandler, e.OldFullPath, e.FullPath);
                    // Only driver documents with the matching extension inside their own Driver
                    // subfolder qualify; the trailing backslash keeps a sibling folder such as
                    // "Driver\\Database2" from matching "Driver\\Database".
                    if (((e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath("Driver\\OPC DA Client") + "\\") &&
                          e.FullPath.EndsWith(".opcdacl")) ||
                         (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath("Driver\\OPC HDA Client") + "\\") &&
                          e.FullPath.EndsWith(".opchda")) ||
                         (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath("Driver\\OPC UA Client") + "\\") &&
                          e.FullPath.EndsWith(".opcuacl")) ||
                         (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath("Driver\\Database") + "\\") &&
                          e.FullPath.EndsWith(".db"))))

                    {
                        // Managers are keyed by name so each one is saved once even when many of
                        // its tags change; toUpdateView gathers the changed tags for the view
                        // refresh after saving.
                        Dictionary<string, TagManager> managersToSave = new Dictionary<string, TagManager>();
                        List<ITypeString> toUpdateView = new List<ITypeString>();
                        // Both names lose their extension, e.g. renaming "PLC1.opcdacl" to
                        // "PLC2.opcdacl" gives oldItem "PLC1" and newItem "PLC2"; a dot is always
                        // present because the branch required the extension.
                        string oldItem = e.OldName.Substring(0, e.OldName.LastIndexOf('.'));
                        string newItem = e.Name.Substring(0, e.Name.LastIndexOf('.'));

                        // A fresh editor of the matching driver type supplies the server
                        // identifier, which is compared with each tag's CommUri.Server so that
                        // only tags of this driver are retargeted.
                        string server = e.FullPath.EndsWith(".opcdacl")
                            ? new OPCDAEditor().Server
                            : e.FullPath.EndsWith(".opchda")
                                ? new OPCHDAEditor().Server
                                : e.FullPath.EndsWith(".opcuacl")
                                    ? new OPCUAEditor().Server
                                    : new DBEditor().Server;

                        // A tag is rewritten only when its group equals the old document name
                        // exactly and its server matches.
                        foreach (ITag tag in TagManager.RetrieveAllTagsBeforeSerializing())
                        {
                            if (oldItem == tag.CommUri.Group && server == tag.CommUri.Server)
                            {
                                // Replace changes every occurrence of the old name in the URI,
                                // item and comm value, not only the group part; e.g. an item
                                // "PLC1.Count_PLC1" becomes "PLC2.Count_PLC2".
                                tag.CommUri.Uri = tag.CommUri.Uri.Replace(oldItem, newItem);
                                tag.CommUri.Item = tag.CommUri.Item.Replace(oldItem, newItem);
                                tag.Comm.Value = tag.Comm.Value.ToString().Replace(oldItem, newItem);
                                // The parent manager is recorded once per name, and the tag once,
                                // so neither is saved or refreshed twice.
                                var manager = tag.GetParent();
                                if (!managersToSave.ContainsKey(manager.Name))
                                {
                                    managersToSave.Add(manager.Name, manager);
                                }
                                if (!toUpdateView.Contains(tag))
                                {
                                    toUpdateView.Add(tag);
                                }
                            }
                        }

                        foreach (KeyValuePair<string, TagManager> pair in managersToSave)
                        {
                            // Each manager is saved while its own object is locked, so other code
                            // that locks the same manager cannot change it during the save.
                            lock (pair.Value)
                            {
                                pair.Value.Save();
                            }
                        }

                        for (int i = 0; i < toUpdateView.Count; i++)
                        {
                            ITypeString item = toUpdateView[i];

                            // Views bound to the item are told it changed before the open grids
                            // are updated.
                            ViewUpdater.OnUpdateView(item, null);

                            //Update View Grid
                            string itemName2 = "";
                            // Only an ITag supplies a grid name; any other item leaves itemName2
                            // empty.
                            if (item is ITag)
                            {
                                itemName2 = ((ITag) item).Name.ValueString;
                            }
                            else if (item is DynamicVector)
                            {
                                DynamicVector vector = item as DynamicVector;
                                string fullVecName = TagManager.GetVectorFullName(vector);
                            }

                            // A name holding a slash is cut to its second segment: "Group/Tag"
                            // gives "Tag" and "A/B/C" gives "B".
                            if (itemName2.Contains('/'))
                            {
                                itemName2 = itemName2.Split('/')[1];
                            }

                            // Open grids are told the row name together with the new group name.
                            ViewUpdater.OnUpdateOpenedViewGrid(itemName2, newItem);
                        }
                    }
                        //user changed user function library
                    else if (e.FullPath.Replace("/", "\\").StartsWith(Paths.AppendProjectPath("FunctionLibrary") + "\\") &&
                             e.FullPath.Replace("/", "\\").EndsWith(".flb"))
                    {
                        // A renamed .flb file under FunctionLibrary reloads both the list of
                        // library document names and the autocomplete function set, so both use
                        // the new file name.
                        FunctionLibraryEditor flEditor = new FunctionLibraryEditor();

                        ConfigHelper.UserFunctionsNames = flEditor.GetAllDocuments();

                        ConfigHelper.AutoCompleteUserFunctions = flEditor.LoadAllFunctions();
                    }
                    else if (e.FullPath.EndsWith(".tg"))
                    {
                        // Renamed .tg documents are handed to the alarms utility with the old and
                        // new full paths.
                        AlarmsUtil.RenameAlarmDocument(e.OldFullPath, e.FullPath);
                    }

                        //if a datatype was renamed, check all driver data structures
                    else if (e.FullPath.EndsWith(".dt"))
                    {
                        //name of renamed datatype
                        string oldDatatypeName = System.IO.Path.GetFileNameWithoutExtension(e.OldFullPath);

                        // DriverStructureConfig holds one serialized DriverStructure per entry;
                        // each entry is deserialized, checked, replaced in place and the whole
                        // list is written back.
                        List<string> driversData = ProjectSettingsHandler.DriverStructureConfig;
                        //verify each driver data structure
                        foreach (string driver in driversData.ToList())
                        {
                            // Each entry is decoded only to compare its DataType with the old
                            // datatype file name, which has no extension.
                            DriverStructure ds = DriverStructure.Deserialize(driver);

                            //if a driver structure got the renamed datatype as one of its structures,
                            //update its name at this structure
                            if (ds.DataType == oldDatatypeName)
                            {
                                // The new datatype name is the renamed file without its extension,
                                // matching how oldDatatypeName was built.
                                string newDatatypeName = System.IO.Path.GetFileNameWithoutExtension(e.FullPath);
                                ds.DataType = newDatatypeName;

                                // The loop walks a ToList copy, so replacing entries of
                                // driversData does not disturb the enumeration; IndexOf returns
                                // the first entry equal to the original string.
                                int driverIndex = driversData.IndexOf(driver);
                                if (driverIndex >= 0)
                                {
                                    driversData[driverIndex] = ds.Serialize();
                                    // The list is assigned back to the setting after each
                                    // replacement.
                                    ProjectSettingsHandler.DriverStructureConfig = driversData;
                                }
                            }
                        }
                    }

                        //if a templates (.gra or .tplt) was renamed, check in all open editors 
                    else if (e.FullPath.EndsWith(".gra") || e.FullPath.EndsWith(".tplt"))
                    {
                        // A renamed .gra or .tplt template refreshes the graphic scene variables
                        // on the window's UI thread, and this thread waits for it to finish.
                        Dispatcher.Invoke(new Action(() => { RefreshGraphicSceneVariables(); }));
                    }
                }
                catch
                {
                }
                finally
                {
                    // The mutex is released whichever branch ran, letting a process waiting on the
                    // same name go ahead.
                    mtx.ReleaseMutex();
                    mtx = null;
                }
            }
            #endregion
        }

        /// <summary>
        /// Takes a message and does nothing with it.
        /// </summary>
        private void HandleNoOpMessage(string message)
        {
        }

        /// <summary>
        /// Only a category path that contains "Data Types" anywhere leads to a refresh; other
        /// selections are ignored.
        /// </summary>
        private void HandleSelectedCategory(string fullPath)
        {
            if (fullPath.Contains("Data Types"))
            {
                RefreshTagTypes();
            }
        }

        /// <summary>
        /// Every open tag dock returned by GetOpenedTDocks reloads its list of tag types.
        /// </summary>
        private void RefreshTagTypes()
        {
            foreach (TDock dock in GetOpenedTDocks())
            {
                dock.UpdateTagTypes();
            }
        }

        /// <summary>
        /// Left and Right arrow presses are marked handled at the preview stage, so no element
        /// below receives them, unless the tag finder or one of the listed fields has keyboard
        /// focus; other keys always pass through.
        /// </summary>
        void m_oRibbonDock_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!this.m_oTagFinder.IsFocused && !this.Redundancy.IsKeyboardFocusWithin &&
                !this.Web.IsKeyboardFocusWithin && !this.Viewer.IsKeyboardFocusWithin &&
                !this.Numbers.IsKeyboardFocusWithin && !this.Events.IsKeyboardFocusWithin &&
                !txtResolutionWidth.IsKeyboardFocusWithin && !txtResolutionHeight.IsKeyboardFocusWithin && !txtModResolutionHeight.IsKeyboardFocusWithin && !txtModResolutionWidth.IsKeyboardFocusWithin &&
                (e.Key == Key.Right || e.Key == Key.Left))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// Whatever the dialog result, Users and InitialUser are raised again and the initial user
        /// combo is rebuilt, so edits made in the dialog show up.
        /// </summary>
        private void ShowUsersDialog(object sender, ExecutedRoutedEventArgs e)
        {
            using (UsersList n = new UsersList())
            {
                n.Owner = this;
                n.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                n.ShowDialog();

                OnPropertyChanged("Users");
                OnPropertyChanged("InitialUser");
                SelectInitialUserItem();
            }
        }
        /// <summary>
        /// Nothing changes unless the profile dialog returns true; then a non-empty new initial
        /// user name is stored and every open graphics dock updates its document security.
        /// </summary>
        private void ShowUserProfileDialog(object sender, ExecutedRoutedEventArgs e)
        {
            using (UserProfile n = new UserProfile())
            {
                n.Owner = this;
                n.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                n.ShowDialog();
                // DialogResult stays null when the window closes without setting it, so it is
                // checked before the cast.
                if (n.DialogResult != null)
                {
                    if ((bool) n.DialogResult)
                    {
                        if (!String.IsNullOrEmpty(n.InitialUserNewName))
                        {
                            ProjectSettingsHandler.InitialUser = n.InitialUserNewName;
                        }
                        foreach (ManagedContent w in dockManager.DockableContents)
                        {
                            if (w is GraphicsDock)
                            {
                                ((GDocument) (w as GraphicsDock).Document).UpdateSecurity();
                            }
                        }
                        OnPropertyChanged("Users");
                        OnPropertyChanged("InitialUser");
                        SelectInitialUserItem();
                    }
                }
            }
        }


        /// <summary>
        /// Shows the security settings dialog with the "Suite" window image; nothing is refreshed
        /// after it closes.
        /// </summary>
        private void ShowSecuritySettingsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            using (SecuritySettingsDialog n = new SecuritySettingsDialog())
            {
                WPFHelpers.ConfigurationHelper.SetWindowImage(n, "Suite");
                n.Owner = this;
                n.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                n.ShowDialog();
            }
        }

        /// <summary>
        /// Runs the registration step through Register.
        /// </summary>
        private void HandleRegisterCommand(object sender, ExecutedRoutedEventArgs e)
        {
            Register();
        }

        /// <summary>
        /// The dialog is refused while any template is dirty; once it closes the tree reloads its
        /// templates if it exists.
        /// </summary>
        private void ShowTemplatesSecurityDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (dockManager.HasDirtyTemplates())
            {
                WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.TemplateLicense_IsDirtyDocument,
                    StringTable.Information, MessageBoxButton.OK,
                    MessageBoxImage.Information);
                return;
            }

            using (TemplatesSecurityDialog n = new TemplatesSecurityDialog())
            {
                WPFHelpers.ConfigurationHelper.SetWindowImage(n, "Suite");
                n.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                n.Owner = this;
                n.ShowDialog();

                if (MyTree != null)
                {
                    MyTree.RefreshTemplates();
                }
            }
        }

        /// <summary>
        /// Keeps the selected text, or the stored initial user when nothing is selected, rebuilds
        /// the items and selects the first item with the same text; when none matches, this method
        /// selects nothing.
        /// </summary>
        private void SelectInitialUserItem()
        {
            //Forz the selection
            RibbonComboBoxItem initialUser = InitialUser;
            string usr = initialUser != null && initialUser.Content != null ? initialUser.Content.ToString() : ProjectSettingsHandler.InitialUser;
            // The box lists the project's users by the name the runtime matches the initial user with (SecurityHandler).
            cbIntialUser.Items.Clear();
            if (ProjectSettingsHandler.Users != null)
                foreach (ConfigSuite.Security.User user in ProjectSettingsHandler.Users)
                    cbIntialUser.Items.Add(new RibbonComboBoxItem { Content = user.Name });
            for (int i = 0; i < cbIntialUser.Items.Count; i++)
            {
                if (((RibbonComboBoxItem) cbIntialUser.Items[i]).Content.ToString().Equals(usr))
                {
                    cbIntialUser.SelectedIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Checks the settings hash, collects every document whose engineering password can be
        /// changed, aborts when any is dirty, shows the password dialog and, on confirmation,
        /// writes the new password into the collected documents.
        /// </summary>
        private void ConfigureEngineeringAccess(object sender, RoutedEventArgs e)
        {
            // The password is read before the dialog can change it; later only documents still
            // holding this old password get the new one at document level.
            string oldPassword = ProjectSettingsHandler.EngineeringAccessPassword;
            using (AccessEngineeringConfigDlg manageEngPassDlg = new AccessEngineeringConfigDlg(false))
            {
                //only allow enter in this dialog if it has the current password
                if (!ProjectSettingsHandler.ValidateHashCode())
                {
                    // The mismatch is shown and logged against the project file path with ".prj"
                    // appended, and the dialog is never opened.
                    CustomMessageBox.Show(StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg,
                                            StringTable.Error_HashDoesntMatch_DlgTitle,
                                            MessageBoxButton.OK);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData((StringTable.Error_HashDoesntMatch_DlgChangeEngPassMsg), Kernel.Helpers.Paths.ProjectFile + ".prj"));
                    return;
                }

                List<IView> lstViews = new List<IView>();
                List<IDocument> lstDocuments = new List<IDocument>();
                // Each editor that can create documents has all of them loaded; "SystemTags" is
                // skipped, and any dirty document ends the method before the dialog opens.
                foreach (IEditor editor in this.Editors.Values)
                {
                    if (editor.CanCreateDocument)
                    {
                        IList<IDocument> docs = editor.LoadAllDocuments();

                        for (int i = 0; i < docs.Count; i++)
                        {
                            IDocument doc = docs[i];
                            if (doc.Name == "SystemTags")
                                continue;

                            if (doc.IsDirty)
                            {
                                CustomMessageBox.Show(this, StringTable.Warning_SaveAllDocuments);
                                return;
                            }

                            // A tag document qualifies when its manager has no password or the
                            // current one and its EPHC check passes; its open view is reused, or a
                            // view is created, for the apply dialog.
                            if (doc as TDocument != null)
                            {
                                TagManager tm = ((TDocument) doc).Manager;
                                if (tm != null && (String.IsNullOrEmpty(tm.EngineeringPassword) || (tm.EngineeringPassword == ProjectSettingsHandler.EngineeringAccessPassword)) &&
                                    tm.ValidateEPHC())
                                {
                                    lstDocuments.Add(doc);
                                    IView v = dockManager.isOpened(doc.Path);
                                    if (v == null)
                                    {
                                        v = doc.Editor.CreateView(doc.Path);
                                    }

                                    lstViews.Add(v);
                                }
                            }
                            else if (doc as EventsEditor.EventsDocument != null)
                            {
                                // An events document qualifies under the same rule, applied to its
                                // events list.
                                if ((String.IsNullOrEmpty(((EventsEditor.EventsDocument) doc).eventsList.EngineeringPassword) ||
                                     (((EventsEditor.EventsDocument) doc).eventsList.EngineeringPassword == ProjectSettingsHandler.EngineeringAccessPassword)) &&
                                    ((EventsEditor.EventsDocument) doc).eventsList.ValidateEPHC())
                                {
                                    lstDocuments.Add(doc);
                                }
                            }
                            else
                            {
                                // Any other document qualifies when any one of the three
                                // conditions holds, so a passing EPHC check alone is enough.
                                if (String.IsNullOrEmpty(doc.EngineeringPassword) || (doc.EngineeringPassword == ProjectSettingsHandler.EngineeringAccessPassword) ||
                                    doc.ValidateEPHC())
                                {
                                    lstDocuments.Add(doc);
                                }
                            }
                        }
                    }
                }

                manageEngPassDlg.Owner = this;
                manageEngPassDlg.ShowDialog();

                // A cancelled or closed dialog leaves every document untouched.
                if (manageEngPassDlg.DialogResult == null || !(bool) manageEngPassDlg.DialogResult)
                    return;

                if (lstDocuments.Count > 0)
                {
                    //Updates all lstDocuments
                    for (int i = 0; i < lstDocuments.Count; i++)
                    {
                        IDocument doc = lstDocuments[i];

                        // Tag managers and events lists always take the new password with a
                        // recomputed EPHC; the document-level password changes only when it still
                        // equals oldPassword.
                        if (doc as TDocument != null)
                        {
                            TagManager tm = ((TDocument) doc).Manager;
                            if (tm != null)
                            {
                                //change EngineeringPassword if needed
                                tm.EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
                                tm.UpdateEPHC();
                            }
                        }
                        else if (doc as EventsEditor.EventsDocument != null)
                        {
                            EventsDocument ed = (EventsDocument) doc;
                            //change EngineeringPassword if needed
                            ed.eventsList.EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
                            ed.eventsList.UpdateEPHC();
                        }
                        if (doc.EngineeringPassword == oldPassword)
                        {
                            doc.EngineeringPassword = ProjectSettingsHandler.EngineeringAccessPassword;
                            doc.UpdateEPHC();
                        }
                    }

                    //also updates if any lstViews is opened
                    ApplyingEngineeringPassword ApplyPassDialog = new ApplyingEngineeringPassword(lstDocuments, lstViews);
                    // The apply dialog receives the updated documents and the collected views so
                    // that open views follow too.
                    ApplyPassDialog.Owner = this;
                    ApplyPassDialog.ShowDialog();
                }

                // The ribbon check box and mode text are refreshed after any confirmed dialog,
                // even when no document qualified.
                ckbEngineeringSecurity.IsChecked = this.HasEngineeringAccess;
                tbEngineeringSecurity.Text = this.EngineeringSecurityMode;
            }
        }

        /// <summary>
        /// On a true result, AutomaticOPCServerInit and UseOPCUA are raised so bound ribbon
        /// controls reread them.
        /// </summary>
        private void ShowOpcServerDialog(object sender, ExecutedRoutedEventArgs e)
        {
            using (OpcServerDlg opcDlg = new OpcServerDlg())
            {
                opcDlg.Owner = this;
                opcDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                opcDlg.ShowDialog();
                if (opcDlg.DialogResult != null)
                {
                    if ((bool) opcDlg.DialogResult)
                    {
                        OnPropertyChanged("AutomaticOPCServerInit");
                        OnPropertyChanged("UseOPCUA");
                    }
                }
            }
        }



        /// <summary>
        /// Opens the date and time settings only when a project setting is loaded.
        /// </summary>
        private void ShowDateTimeSettingsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            using (Dialogs.DateTimeSettings n = new Dialogs.DateTimeSettings())
            {
                n.Owner = this;
                n.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                n.ShowDialog();
            }
        }

        /// <summary>
        /// On a true result the project's script references are replaced by the dialog's AddedRefs
        /// list.
        /// </summary>
        private void ShowAddScriptReferenceDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            using (AddRefScriptDlg addRefScriptDlg = new AddRefScriptDlg())
            {
                addRefScriptDlg.Owner = this;
                addRefScriptDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                if (addRefScriptDlg.ShowDialog().Value)
                {
                    ProjectSettingsHandler.ScriptReferences = addRefScriptDlg.AddedRefs;
                }
            }
        }

        /// <summary>
        /// Open views must be saved before the connections dialog opens; afterwards renamed
        /// connections are pushed into the database, history and alarm editors and their open
        /// docks.
        /// </summary>
        private void ShowDatabaseConnectionsDialog(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            // Collects every open dockable content that is a view; a non-empty list needs the
            // user's save consent first.
            var dockableContents 
                = dockManager.DockableContents.Cast<DockableContent>().Where(m => m is IView).ToList();

            if (dockableContents != null && dockableContents.Count > 0)
            {
                // Answering No ends the method without opening the connections dialog.
                MessageBoxResult strres = WPFHelpers.Dialogs.CustomMessageBox.Show(StringTable.Main_DBConnectionsDlgCheckSave_Msg, StringTable.Main_DBConnectionsDlgCheckSave_Title, MessageBoxButton.YesNo);

                if (strres == MessageBoxResult.Yes)
                {
                    // IsLoaded is true while the views save and is reset only after all of them
                    // saved; a view with no document, or one still dirty after Save, ends the
                    // method there.
                    IsLoaded = true;
                    foreach( DockableContent w in dockableContents)
                    {
                        if (w is IView && (w as IView).Document != null)
                        {
                            (w as IView).MenuCommand("Save");
                            if ((w as IView).Document.IsDirty)
                                return;
                        }
                        else
                        {
                            return;
                        }
                    }
                    IsLoaded = false;
                }
                else
                {
                    return;
                }
            }
            
            using (DataBaseConnectionsDlg connectionsDlg = new DataBaseConnectionsDlg("Suite"))
            {

                connectionsDlg.Owner = this;

                connectionsDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                // The dialog gets the connection items already used by database documents.
                connectionsDlg.itemsInUse = DatabaseEditorView.GetConnectionItemsInUse();
                
                connectionsDlg.ShowDialog();
                if (connectionsDlg.DialogResult != null)
                {
                    if ((bool) connectionsDlg.DialogResult)
                    {
                        // toRename is read by position through its Keys and Values lists, which a
                        // Dictionary enumerates in matching order; e.g. {"Conn1" to "Main"}
                        // renames Conn1 in the database, history and alarm editors and in this
                        // window.
                        if (connectionsDlg.toRename != null && connectionsDlg.toRename.Count > 0)
                        {
                            for (int i = 0; i < connectionsDlg.toRename.Count; i++)
                            {
                                DatabaseEditorView.RenameConnectionItem(connectionsDlg.toRename.Keys.ToList()[i], connectionsDlg.toRename.Values.ToList()[i]);
                                HistoryEditorView.RenameConnectionItem(connectionsDlg.toRename.Keys.ToList()[i], connectionsDlg.toRename.Values.ToList()[i]);
                                AlarmsEditorView.RenameConnectionItem(connectionsDlg.toRename.Keys.ToList()[i], connectionsDlg.toRename.Values.ToList()[i]);
                                this.RenameDatabaseConnection(connectionsDlg.toRename.Keys.ToList()[i], connectionsDlg.toRename.Values.ToList()[i]);
                            }
                            
                            // The connection lists are refreshed once, after every rename is done.
                            DatabaseEditorView.UpdateConnectionItems();
                            HistoryEditorView.UpdateConnectionItems();
                            AlarmsEditorView.UpdateConnectionItems();
                        }

                        // Each open database dock copies the connection item from the reloaded
                        // document with the same name, reapplies it and redraws.
                        foreach (DockableContent w in dockManager.DockableContents)
                        {
                            if (w is DatabaseDock)
                            {
                                foreach (IDocument item in DatabaseEditorView.LoadAllDocuments())
                                {
                                    DBDocument doc = (DBDocument)item;
                                    if (doc.Name == (w as DatabaseDock).Document.Name)
                                    {
                                        ((w as DatabaseDock).Document as DBDocument).ConnectionItem = doc.ConnectionItem;
                                        ((w as DatabaseDock).Document as DBDocument).UpdateConnectionItem(false);

                                        (w as DatabaseDock).UpdateView();
                                        break;
                                    }
                                }
                            }
                            else if (w is HistoryDock)
                            {
                                // For a history dock, items are copied by position from the
                                // reloaded document, only as far as the open document has items;
                                // the dock is then redrawn and saved.
                                foreach (IDocument doc in HistoryEditorView.LoadAllDocuments())
                                {

                                    HistoryDocument hDoc = (HistoryDocument)doc;
                                    if (hDoc.Name == (w as HistoryDock).Document.Name)
                                    {
                                        int index = 0;
                                        foreach (HistoryItem hItem in hDoc.Items)
                                        {
                                            //update history editor data view
                                            if (w is HistoryDock)
                                            {
                                                HistoryDocument hDc = (w as HistoryDock).Document as HistoryDocument;
                                                if (hDc != null && hDc.Items.Count > index)
                                                {
                                                    hDc.Items[index].DatabaseConnection = hItem.DatabaseConnection;
                                                    hDc.Items[index].ConnectionItems = hItem.ConnectionItems;
                                                }
                                            }
                                            index++;
                                        }

                                        ((HistoryDock)w).UpdateView();
                                        (w as HistoryDock).Document.Save();
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Database connections are refreshed on every path that reached the dialog, including
            // a cancelled one.
            RefreshDatabaseConnections();
        }

        /// <summary>
        /// Opens the notification manager in e-mail mode, only when a project setting is loaded.
        /// </summary>
        void cmdMailNotifications_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            using (ManageNotificationsDlg ncDlg = new ManageNotificationsDlg("Suite", NotitificationsTypes.Email))
            {
                ncDlg.Owner = this;
                ncDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ncDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Opens the notification manager in SMS mode, only when a project setting is loaded.
        /// </summary>
        void cmdSsmNotifications_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null)
                return;

            using (ManageNotificationsDlg ncDlg = new ManageNotificationsDlg("Suite", NotitificationsTypes.Sms))
            {
                ncDlg.Owner = this;
                ncDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ncDlg.ShowDialog();
            }
        }

        /// <summary>
        /// Runs only where the Vista folder dialog is supported; otherwise nothing happens.
        /// </summary>
        private void BackupProject2(object sender, RoutedEventArgs e)
        {
            if (VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                VistaFolderBrowserDialog dialog = new VistaFolderBrowserDialog();

                bool? result = dialog.ShowDialog();
                if (result.HasValue && result.Value && !string.IsNullOrWhiteSpace(dialog.SelectedPath))
                {
                    // The prompt handler is attached just for this backup and removed afterwards;
                    // removing a new delegate works because delegates compare by target and
                    // method.
                    BackupHelper.ConfirmBackupEvent += new BackupHelper.ConfirmBackupHandler(ShowProjectBackupPrompt);
                    //try to save the project
                    if (BackupHelper.BeginProjectBackup(dialog.SelectedPath, false))
                    {
                        // A true result from BeginProjectBackup reports success with the project
                        // name; false reports the failure message.
                        CustomMessageBox.Show(string.Format(StringTable.Main_ProjectBackup_Message, ProjectInfo.Info.ProjectName),
                            StringTable.Main_ProjectBackup_MessageTitle, MessageBoxButton.OK);
                    }
                    else
                    {
                        CustomMessageBox.Show(string.Format(StringTable.Main_ProjectBackup_MessageFailed, ProjectInfo.Info.ProjectName),
                            StringTable.Main_ProjectBackup_MessageFailedTitle, MessageBoxButton.OK);
                    }
                    BackupHelper.ConfirmBackupEvent -= new BackupHelper.ConfirmBackupHandler(ShowProjectBackupPrompt);
                }
            }
        }
    }
}
