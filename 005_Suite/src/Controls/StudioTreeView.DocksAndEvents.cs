/*
 * Keeps the open editor dock windows in step with renames and drag-drops in the studio tree, and
 * handles the tree's own rename, selection, double-click and context-menu events. Open documents
 * are matched to a tree node by comparing paths after turning every forward slash into a
 * backslash, either exactly for a single document or by substring for a folder. Before a node
 * changes, the affected windows are confirmed with the user, saved if dirty and closed, or a
 * single document is saved on its own. The two flags _contextOpen and _updatedDriversContextMenu
 * are set here.
 */
using AvalonDock;
using Kernel;
using Kernel.Helpers;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Dialogs;
using static ConfigSuite.Internationalization.StringTable;

namespace Suite.Controls
{
    public partial class StudioTreeView
    {
        /// <summary>
        /// Returns true only when the window is one of the fifteen listed dock types and its
        /// document path equals the node path once both use backslashes. For example,
        /// "Screens/Main" and "Screens\Main" match. The comparison is an ordinal, case-sensitive
        /// string equality, and any other window type gives false.
        /// </summary>
        private bool ValidateDockableWindowType_Document(object openDockableWindow, string selectedNodePath)
        {
            // Each branch is a type pattern joined by && to its path test. Because && binds
            // tighter than ||, a type that matches but has a different path simply falls through
            // to the remaining type checks.
            return openDockableWindow is TagsEditor.DockableWindow.TDock tDock && ((tDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is TagsGroupEditor.DockableWindows.TagsGroupDock groupDock && ((groupDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is Graphics.DockableWindows.GraphicsDock graphicsDock && ((graphicsDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is ScriptEditor.DockableWindows.ScriptDock scriptDock && ((scriptDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is EventsEditor.DockableWindows.EventsDock eventsDock && ((eventsDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is HistoryEditor.DockableContent.HistoryDock historyDock && ((historyDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is RecipeEditor.DockableWindows.RecipeDock recipeDock && ((recipeDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is ReportEditor.DockableWindows.ReportDock reportDock && ((reportDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is TunnelingEditor.DockableWindows.TunnelingDock tunnelingDock && ((tunnelingDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is DatabaseEditor.DockableWindows.DatabaseDock databaseDock && ((databaseDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is DriverEditor.DockableWindows.DriverDock driverDock && ((driverDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is OPCDAClientEditor.DockableWindows.OPCDock opcDock && ((opcDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is OPCUAClientEditor.DockableWindows.OPCUADock opcuaDock && ((opcuaDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is FunctionLibrary.DockableWindows.FunctionLibraryDock flbDock && ((flbDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")))
                || openDockableWindow is RuleBasedSystemEditor.DockableWindows.RBSDock rbsDock && ((rbsDock.Document.Path.Replace("/", "\\") == selectedNodePath.Replace("/", "\\")));
        }

        /// <summary>
        /// Same type list as the document check, but it uses Contains, so a window matches when the
        /// normalized node path appears anywhere inside its document path. For example, node path
        /// "Screens" matches a document at "Screens\Main".
        /// </summary>
        private bool ValidateDockableWindowType_Folder(object openDockableWindow, string selectedNodePath)
        {
            return openDockableWindow is TagsEditor.DockableWindow.TDock tDock && ((tDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is TagsGroupEditor.DockableWindows.TagsGroupDock groupDock && ((groupDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is Graphics.DockableWindows.GraphicsDock graphicsDock && ((graphicsDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is ScriptEditor.DockableWindows.ScriptDock scriptDock && ((scriptDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is EventsEditor.DockableWindows.EventsDock eventsDock && ((eventsDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is HistoryEditor.DockableContent.HistoryDock historyDock && ((historyDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is RecipeEditor.DockableWindows.RecipeDock recipeDock && ((recipeDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is ReportEditor.DockableWindows.ReportDock reportDock && ((reportDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is TunnelingEditor.DockableWindows.TunnelingDock tunnelingDock && ((tunnelingDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is DatabaseEditor.DockableWindows.DatabaseDock databaseDock && ((databaseDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is DriverEditor.DockableWindows.DriverDock driverDock && ((driverDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is OPCDAClientEditor.DockableWindows.OPCDock opcDock && ((opcDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is OPCUAClientEditor.DockableWindows.OPCUADock opcuaDock && ((opcuaDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is FunctionLibrary.DockableWindows.FunctionLibraryDock flbDock && ((flbDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))))
                || openDockableWindow is RuleBasedSystemEditor.DockableWindows.RBSDock rbsDock && ((rbsDock.Document.Path.Replace("/", "\\").Contains(selectedNodePath.Replace("/", "\\"))));
        }

        /// <summary>
        /// Chooses which editor windows must close from the editor name of the renamed or dropped
        /// node. It returns false when the user declines or a save fails, and true otherwise. The
        /// window lists are built from every window of the given type, not only those under
        /// selectedNodePath.
        /// </summary>
        private bool CloseDockableWindows(string selectedNodeEditorName, string selectedNodePath, bool isDragDrop)
        {
            if (selectedNodeEditorName == Tags_Name)
            {
                // If _container is not a Main or has no dock manager, the list is null and the
                // pattern { Count: > 0 } fails, so this step is skipped.
                var tagWindows = (_container as Main)?.dockManager?.DockableContents.Where(static dockableWindow => dockableWindow is TagsEditor.DockableWindow.TDock).Cast<TagsEditor.DockableWindow.TDock>().ToList();
                // Tag windows are handled first; a refusal here stops the method before any group
                // window is touched.
                if (tagWindows is { Count: > 0 } && !CanCloseDockableWindows(selectedNodePath, "DataType", tagWindows, isDragDrop))
                    return false;

                // When group windows exist, their outcome becomes the result. With none open,
                // control falls through to return true.
                var groupWindows = (_container as Main)?.dockManager?.DockableContents.OfType<TagsGroupEditor.DockableWindows.TagsGroupDock>().ToList();
                if (groupWindows is { Count: > 0 })
                    return CanCloseDockableWindows(selectedNodePath, "TagsGroup", groupWindows, isDragDrop);
            }
            else if (selectedNodeEditorName == DataTypes_Name)
            {
                var tagWindows = (_container as Main)?.dockManager?.DockableContents.Where(static dockableWindow => dockableWindow is TagsEditor.DockableWindow.TDock).Cast<TagsEditor.DockableWindow.TDock>().ToList();
                if (tagWindows is { Count: > 0 })
                    return CanCloseDockableWindows(selectedNodePath, "Tag/DataType", tagWindows, isDragDrop);
            }
            else if (selectedNodeEditorName == DisplayName_UserObject)
            {
                var graphicWindows = (_container as Main)?.dockManager?.DockableContents.Where(static dockableWindow => dockableWindow is Graphics.DockableWindows.GraphicsDock).Cast<Graphics.DockableWindows.GraphicsDock>().ToList();
                if (graphicWindows is { Count: > 0 })
                    return CanCloseDockableWindows(selectedNodePath, "Graphic", graphicWindows, isDragDrop);
            }

            return true;
        }

        /// <summary>
        /// A single Yes/No prompt covers the whole list. Each window is then saved if dirty and
        /// closed in list order. If a save leaves the document dirty, an error is shown and false
        /// is returned, while the windows earlier in the list stay closed.
        /// </summary>
        private bool CanCloseDockableWindows<Dock>(string selectedNodePath, string editorType, List<Dock> closeWindows, bool isDragDrop) where Dock : DockableContent, Editors.IView
        {
            string name = Paths.GetFullNameFromPath(selectedNodePath);
            // The isDragDrop flag picks the drop or the rename wording; the string gets the node's
            // full name and the editor label, such as "Graphic".
            string msgText = String.Format(isDragDrop ? DropNode_CloseDocuments : RenameDocument_CloseDocuments, name, editorType);

            if (CustomMessageBox.Show(Window.GetWindow(this), msgText, RenameDocument, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return false;

            foreach (var dockableWindow in closeWindows)
            {
                var document = dockableWindow.Document;

                if (document.IsDirty)
                {
                    // Saving goes through the window's "Save" menu command. IsDirty is read again
                    // afterwards, because that is the only sign here that the save worked.
                    dockableWindow.MenuCommand("Save");
                    if (document.IsDirty)
                    {
                        CustomMessageBox.Show(Window.GetWindow(this), string.Format(isDragDrop ? DropNode_UnableToSaveDocument : RenameDocument_UnableToSaveDocument, name, document.FullName.Replace("/", "\\")), RenameDocument, MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }

                dockableWindow.Close();
            }

            return true;
        }

        /// <summary>
        /// Activates the window after a rename. The switch converts each of the fifteen known dock
        /// types to DockableContent; any other view yields null, and the ?. skips Activate.
        /// </summary>
        private void KeepRenamedWindowInFocus(Editors.IView openDockableWindow)
        {
            (openDockableWindow switch
            {
                TagsEditor.DockableWindow.TDock tDock => tDock,
                TagsGroupEditor.DockableWindows.TagsGroupDock groupDock => groupDock,
                Graphics.DockableWindows.GraphicsDock graphicsDock => graphicsDock,
                ScriptEditor.DockableWindows.ScriptDock scriptDock => scriptDock,
                EventsEditor.DockableWindows.EventsDock eventsDock => eventsDock,
                HistoryEditor.DockableContent.HistoryDock historyDock => historyDock,
                RecipeEditor.DockableWindows.RecipeDock recipeDock => recipeDock,
                ReportEditor.DockableWindows.ReportDock reportDock => reportDock,
                TunnelingEditor.DockableWindows.TunnelingDock tunnelingDock => tunnelingDock,
                DatabaseEditor.DockableWindows.DatabaseDock databaseDock => databaseDock,
                DriverEditor.DockableWindows.DriverDock driverDock => driverDock,
                OPCDAClientEditor.DockableWindows.OPCDock opcDock => opcDock,
                OPCUAClientEditor.DockableWindows.OPCUADock opcuaDock => opcuaDock,
                FunctionLibrary.DockableWindows.FunctionLibraryDock flbDock => flbDock,
                RuleBasedSystemEditor.DockableWindows.RBSDock rbsDock => rbsDock,
                _ => (DockableContent)null,
            })?.Activate();
        }

        /// <summary>
        /// Returns true without prompting when the view has no document or the document is clean.
        /// Otherwise it asks the user, saves, and returns false if the user says No or the document
        /// is still dirty after the save.
        /// </summary>
        private bool SaveDockableWindow(Editors.IView openDockableWindow, string selectedNodePath)
        {
            var document = openDockableWindow.Document;

            if (document == null || !document.IsDirty)
                return true;

            string name = Paths.GetFullNameFromPath(selectedNodePath);

            if (CustomMessageBox.Show(Window.GetWindow(this), string.Format(RenameDocument_IsDirty, name, document.FullName.Replace("/", "\\")), RenameDocument, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                return false;

            // Function library documents are saved directly on the document; every other view
            // saves through its "Save" menu command.
            if (openDockableWindow is FunctionLibrary.DockableWindows.FunctionLibraryDock)
                document.Save();
            else
                openDockableWindow.MenuCommand("Save");

            if (document.IsDirty)
            {
                CustomMessageBox.Show(Window.GetWindow(this), string.Format(RenameDocument_UnableToSaveDocument, name, document.FullName.Replace("/", "\\")), RenameDocument, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts a name of at most 128 characters with no backslash. For example, a 129-character
        /// name or "a\b" is rejected. The root passes once these checks hold. Any other node must
        /// have no sibling with the same name. For graphics and function library documents that are
        /// not folders, the name also must not match a file already in the matching directory.
        /// </summary>
        private bool IsNameValid(StudioTreeNode node, string name)
        {
            if (name.Length > 128 || name.Contains("\\"))
                return false;

            if (node == _root)
                return true;

            // The node's Parent is cast to StudioTreeNode, so this check assumes every non-root
            // node sits under another tree node.
            if (((StudioTreeNode)node.Parent).FindChildByName(name, true, false) != null)
                return false;

            // The extension is read from the node's editor. Only "gra" and "flb" get the extra
            // file check; every other extension is already valid at this point.
            switch (node.Editor.Extention)
            {
                case "gra":
                    // The "*gra" and "*flb" patterns have no dot, so they match any file name
                    // ending in those letters. The comparison uses the file's name from
                    // Paths.GetNameFromPath.
                    foreach (var fileName in Paths.GetFiles(Paths.GraphicsPath, "*gra"))
                        if (Paths.GetNameFromPath(fileName) == name && !node.IsFolder)
                            return false;
                    break;
                case "flb":
                    foreach (var fileName in Paths.GetFiles(Paths.FunctionLibraryPath, "*flb"))
                        if (Paths.GetNameFromPath(fileName) == name && !node.IsFolder)
                            return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Handles keys in the inline rename text box. Every key except Enter returns at once and
        /// is left for the text box.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is not WPFHelpers.Controls.PhiTextBox textBox)
                return;

            var node = WPFHelper.GetVisualParent<StudioTreeNode>(sender as Visual);
            // The Valor binding may be missing, which is why every UpdateSource call below uses ?.
            var renameAction = textBox.GetBindingExpression(WPFHelpers.Controls.PhiTextBox.ValorProperty);

            switch (e.Key)
            {
                case Key.Enter:
                    // Enter sets KeepOldName and moves keyboard focus back to the tree node before
                    // the text is reset below.
                    textBox.KeepOldName = true;
                    Keyboard.Focus(node);
                    break;
                default:
                    return;
            }

            // The text is reset to the node's NodeName, rename mode ends, the binding source is
            // updated and the flag is cleared. The event is then marked handled so Enter goes no
            // further.
            if (textBox.KeepOldName)
            {
                textBox.TextBox.Text = node.NodeName;
                node.IsRenaming = false;
                renameAction?.UpdateSource();
                textBox.KeepOldName = false;
                e.Handled = true;
                return;
            }

            renameAction?.UpdateSource();
            Editors.AbstractEditor.SupportedServers.Clear();

            e.Handled = false;
        }

        /// <summary>
        /// When selection moves away from a node that is still being renamed, the typed value is
        /// pushed through the Valor binding first. After that the box is reset to NodeName and
        /// rename mode ends. Reversing these steps would push the old name instead of the typed
        /// one.
        /// </summary>
        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.OldValue is StudioTreeNode leavingNode && leavingNode.IsRenaming)
            {
                if (WPFHelper.FindVisualChild<WPFHelpers.Controls.PhiTextBox>(leavingNode) is { } textBox)
                {
                    textBox.GetBindingExpression(WPFHelpers.Controls.PhiTextBox.ValorProperty)?.UpdateSource();
                    textBox.Valor = leavingNode.NodeName;
                }

                leavingNode.IsRenaming = false;
            }
        }

        /// <summary>
        /// Acts only while the left button is pressed. The sender can be a tree node or the tree
        /// view itself; in the second case the selected node is used.
        /// </summary>
        private void Node_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                StudioTreeNode node = null;

                if (sender is StudioTreeNode)
                    node = sender as StudioTreeNode;
                else if (sender is StudioTreeView)
                    node = (sender as StudioTreeView).SelectedNode;

                if (node != null)
                {
                    //  Show images dialog
                    if (node.Editor is ImagesEditor.ImagesEditor)
                    {
                        if (sender == SelectedNode)
                        {
                            OpenImages_Click(sender, null);
                            e.Handled = true;
                        }
                    }
                    else if (!node.IsFolder && node.Editor != null && !node.IsEditor)
                    {
                        Open_Click(sender, null);
                    }
                    else if (node.IsDriverDevice) //Show driver config dialog
                    {
                        OpenDevice();
                    }
                }
            }
        }

        /// <summary>
        /// Relabels the context menu entry tagged "New" each time the menu opens. Driver nodes get
        /// the new-driver text and all other selected nodes get the new-document text.
        /// </summary>
        private void FolderMenu_Opened(object sender, RoutedEventArgs e)
        {
            //New Child Item
            if (sender is ContextMenu folderContextMenu)
            {
                var newFolderItem = folderContextMenu.Items?.OfType<MenuItem>().FirstOrDefault(static n => n.Tag == "New");

                if (newFolderItem != null && SelectedNode != null)
                    newFolderItem.Header = SelectedNode.IsDriver ? StudioTreeView_Driver_NewDriver : StudioTreeView_FolderMenu_NewDocument;
            }
        }

        /// <summary>
        /// The node is selected and given both logical and keyboard focus before its menu opens, so
        /// the menu commands act on this node. _contextOpen is set even when the sender is not a
        /// node.
        /// </summary>
        private void Node_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (_contextOpen)
                return;

            if (sender is StudioTreeNode node)
            {
                node.IsSelected = true;
                FocusManager.SetFocusedElement(this, node);
                Keyboard.Focus(node);
                CheckDriverConfig(node.ContextMenu);
            }

            _contextOpen = true;
        }

        /// <summary>
        /// Fills the first item of the "Drivers" context menu with one entry per .json file in the
        /// driver config directory. For example, "alpha.json" becomes an entry "alpha" that runs
        /// the "Select" command with "alpha" as its parameter. The flag is set once that first item
        /// is a MenuItem, even if the directory is missing, so the menu is filled at most once per
        /// tree view.
        /// </summary>
        private void CheckDriverConfig(ContextMenu cm)
        {
            //Search for config files for drivers
            if (!_updatedDriversContextMenu && cm != null && cm.Tag != null && cm.Tag.ToString() == "Drivers" && cm.Items.Count > 0)
            {
                var MENU = cm.Items[0] as MenuItem;

                //Drivers
                if (MENU != null)
                {
                    string path = Paths.DriverConfigPath;

                    if (System.IO.Directory.Exists(path))
                    {
                        var configFiles = Directory.GetFiles(path, "*.json");

                        for (int i = 0; i < configFiles.Length; i++)
                        {
                            // The lookup runs once per file and returns the same command each
                            // time; it is null when no binding is named "Select".
                            var command = FindCommand("Select");
                            var item = Path.GetFileNameWithoutExtension(configFiles[i]);
                            var menuItem = new MenuItem { Header = item, Command = command, CommandParameter = item };
                            MENU.Items.Add(menuItem);
                        }
                    }

                    _updatedDriversContextMenu = true;
                }
            }
        }

        /// <summary>
        /// Scans this control's CommandBindings in order and returns the first RoutedCommand whose
        /// Name equals the given name, or null when none does.
        /// </summary>
        private RoutedCommand FindCommand(string name)
        {
            for (int i = 0; i < CommandBindings.Count; i++)
            {
                var cmd = CommandBindings[i].Command as RoutedCommand;

                if (cmd.Name == name)
                    return cmd;
            }

            return null;
        }
    }
}
