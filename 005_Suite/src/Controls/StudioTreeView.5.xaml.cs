/*
 * Handles inline renaming, selection changes, double-click opening and context menus for the
 * studio tree. Before a rename, SaveDockableWindow asks the user to save an open dirty document,
 * and IsNameValid checks the proposed name against sibling nodes and, for graphics and function
 * libraries, against files on disk. TextBox_KeyDown and TreeView_SelectedItemChanged end rename
 * mode: Escape restores the old name, while moving the selection away commits the typed text. The
 * context menu handlers share the _contextOpen and _updatedDriversContextMenu flags, so node
 * selection and driver menu filling happen at most once until those flags change.
 */
using ConfigSuite.Internationalization;
using Editors;
using FunctionLibrary.DockableWindows;
using Kernel;
using Kernel.Common.Timelines;
using Kernel.ComponentModel.Core;
using Kernel.DocumentManager;
using Kernel.EmailNotifiers;
using Kernel.Helpers;
using Kernel.Replication.Transferences;
using Kernel.Server;
using Kernel.TagChangesets;
using Kernel.Tags;
using MachineLearningEditor;
using RecipeEditor;
using ReportEditor;
using RuleBasedSystemEditor;
using ServiceCommonTypes.Results;
using ServiceCommonTypes.Traps;
using Suite.Controls.Trees;
using Suite.Controls.Uc;
using Suite.Forms;
using Suite.Helpers;
using Suite.HelperTypes.Projects;
using Suite.HelperTypes.TreeView;
using Suite.Forms.RegistrationPrivileges;
using ZentaDex.Libs;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;
using WPFHelpers.Dialogs.Output;
using WPFHelpers.Images;
using WPFHelpers.TreeView;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace Suite.Controls
{
    /// <summary>
    ///     Interaction logic for StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        /// <summary>
        /// Returns true when the rename may go ahead. A window with no document, or with an
        /// unmodified one, passes at once; otherwise the user is asked, and No or Cancel both
        /// return false.
        /// </summary>
        private bool SaveDockableWindow(IView openDockableWindow, string selectedNodePath)
        {
            IDocument document = openDockableWindow.Document;

            if (document == null)
                return true;

            if (!document.IsDirty)
                return true;

            // The document path is shown with forward slashes turned into backslashes in both
            // message boxes.
            string fullName = Paths.GetFullNameFromPath(selectedNodePath);

            MessageBoxResult res =
                CustomMessageBox.Show(Window.GetWindow(this),
                    string.Format(StringTable.RenameDocument_IsDirty, fullName,
                        document.FullName.Replace("/", "\\")), StringTable.RenameDocument, MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);
            if (res != MessageBoxResult.Yes)
                return false;

            // Function library docks save their document directly; every other view is sent the
            // "Save" menu command.
            if (openDockableWindow is FunctionLibraryDock)
                document.Save();
            else
                openDockableWindow.MenuCommand("Save");

            // IsDirty is checked again to find out whether the save worked, since neither save
            // call returns a result here.
            if (!document.IsDirty)
                return true;

            CustomMessageBox.Show(Window.GetWindow(this),
                string.Format(StringTable.RenameDocument_UnableToSaveDocument, fullName,
                    document.FullName.Replace("/", "\\")), StringTable.RenameDocument, MessageBoxButton.OK,
                MessageBoxImage.Error);

            return false;
        }

        /// <summary>
        /// A name of up to 128 characters is accepted, so 129 fails; any backslash also fails. The
        /// root skips the sibling and file checks.
        /// </summary>
        private bool IsNameValid(StudioTreeNode node, string name)
        {
            if (name.Length > 128)
                return false;

            if (name.Contains("\\"))
                return false;

            if (node == _root)
                return true;

            // A sibling with the same name rejects the name before any disk scan is done.
            if (((StudioTreeNode)node.Parent).FindChildByName(name, true, false) != null)
                return false;

            string extension = node.Editor.Extention;

            // For "gra" and "flb" editors the matching folder on disk is scanned. A non-folder
            // node is rejected if any file's name from its path equals the new name, while folder
            // nodes are never rejected by this scan.
            if (extension == "gra")
            {
                string[] fileNames = Paths.GetFiles(Paths.GraphicsPath, "*gra");
                for (int i = 0; i < fileNames.Length; i++)
                {
                    if (Paths.GetNameFromPath(fileNames[i]) == name && !node.IsFolder)
                        return false;
                }
            }
            else if (extension == "flb")
            {
                string[] fileNames = Paths.GetFiles(Paths.FunctionLibraryPath, "*flb");
                for (int i = 0; i < fileNames.Length; i++)
                {
                    if (Paths.GetNameFromPath(fileNames[i]) == name && !node.IsFolder)
                        return false;
                }
            }

            return true;
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            PhiTextBox textBox = sender as PhiTextBox;

            if (textBox == null)
                return;

            StudioTreeNode node = WPFHelper.GetVisualParent<StudioTreeNode>(sender as Visual);

            BindingExpression bindingExpression =
                textBox.GetBindingExpression(PhiTextBox.ValorProperty);

            // Only Escape is handled; any other key leaves the event unhandled.
            if (e.Key != Key.Escape)
                return;

            // The flag is set before focus moves back to the node. The else branch runs only if
            // that focus change cleared KeepOldName before the check below.
            textBox.KeepOldName = true;
            Keyboard.Focus(node);

            if (textBox.KeepOldName)
            {
                // Escape restores the node's current name in the text box and pushes it to the
                // bound source, which cancels the edit.
                textBox.TextBox.Text = node.NodeName;
                node.IsRenaming = false;

                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                textBox.KeepOldName = false;
                e.Handled = true;
            }
            else
            {
                if (bindingExpression != null)
                    bindingExpression.UpdateSource();

                AbstractEditor.SupportedServers.Clear();
                e.Handled = false;
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Selection changes caused by clearing the project tree are ignored, so no rename is
            // committed during that clear.
            if (_isClearingProjectTree)
                return;

            StudioTreeNode node = e.OldValue as StudioTreeNode;

            // When the previously selected node was being renamed, the typed text is pushed to the
            // source first. The box is then reset to the node's name and rename mode ends.
            if (node != null && node.IsRenaming)
            {
                PhiTextBox textBox = WPFHelper.FindVisualChild<PhiTextBox>(node);

                if (textBox != null)
                {
                    textBox.GetBindingExpression(PhiTextBox.ValorProperty)?.UpdateSource();
                    textBox.Valor = node.NodeName;
                }

                node.IsRenaming = false;
            }
        }

        private void Node_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            StudioTreeNode selected = null;

            // The event can come from a node or from the whole tree. For the tree, the selected
            // node is used.
            if (sender is StudioTreeNode)
                selected = (StudioTreeNode)sender;

            else if (sender is StudioTreeView)
                selected = ((StudioTreeView)sender).SelectedNode;

            if (selected == null)
                return;

            if (selected.Editor is ImagesEditor.ImagesEditor)
            {
                // Images open only when the sender is the selected node itself, so a double-click
                // raised by the tree view does not open them.
                if (sender == SelectedNode)
                {
                    OpenImages_Click(sender, null);
                    e.Handled = true;
                }
            }
            else if (!selected.IsFolder && selected.Editor != null && !selected.IsEditor)
            {
                // Documents with an editor open through Open_Click, and the event stays unhandled
                // here.
                Open_Click(sender, null);
            }
            else if (selected.IsDriverDevice)
            {
                OpenDevice();
                e.Handled = true;
            }
        }

        private void FolderMenu_Opened(object sender, RoutedEventArgs e)
        {
            ContextMenu menu = sender as ContextMenu;

            if (menu == null)
                return;

            MenuItem item;

            ItemCollection items = menu.Items;

            if (items == null)
                item = null;

            else
                item = items.OfType<MenuItem>().FirstOrDefault(x => x.IsCheckable);

            if (item == null)
                return;

            if (SelectedNode == null)
                return;

            // Its header says "new driver" under a driver node and "new document" otherwise.
            item.Header = SelectedNode.IsDriver
                ? StringTable.StudioTreeView_Driver_NewDriver
                : StringTable.StudioTreeView_FolderMenu_NewDocument;
        }

        private void Node_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Once _contextOpen is set, later openings return at once until the flag is cleared.
            if (_contextOpen)
                return;

            StudioTreeNode node = sender as StudioTreeNode;
            if (node != null)
            {
                // The right-clicked node is selected and given both logical and keyboard focus, so
                // menu commands act on it.
                node.IsSelected = true;
                FocusManager.SetFocusedElement(this, node);
                Keyboard.Focus(node);
                CheckDriverConfig(node.ContextMenu);
            }

            _contextOpen = true;
        }

        /// <summary>
        /// Fills the first item of a menu tagged "Drivers" with one child per .json file in the
        /// driver config folder. For example, "a.json" and "b.json" add items "a" and "b", each
        /// running the "Select" command with that name as its parameter.
        /// </summary>
        private void CheckDriverConfig(ContextMenu cm)
        {
            if (!_updatedDriversContextMenu && cm != null)
            {
                if (cm.Tag != null && cm.Tag.ToString() == "Drivers")
                {
                    if (cm.Items.Count > 0)
                    {
                        MenuItem menu = cm.Items[0] as MenuItem;
                        if (menu != null)
                        {
                            string path = Paths.DriverConfigPath;
                            if (Directory.Exists(path))
                            {
                                string[] drivers = Directory.GetFiles(path, "*.json");
                                for (int i = 0; i < drivers.Length; i++)
                                {
                                    string file = drivers[i];
                                    RoutedCommand cmd = FindCommand("Select");
                                    string name = Path.GetFileNameWithoutExtension(file);
                                    MenuItem item = new MenuItem();
                                    {
                                        item.Header = name;
                                        item.Command = cmd;
                                        item.CommandParameter = name;
                                    }
                                    menu.Items.Add(item);
                                }
                            }

                            // The flag is set even when the folder does not exist, so the driver
                            // list is built at most once per control.
                            _updatedDriversContextMenu = true;
                        }
                    }
                }
            }
        }
    }
}
