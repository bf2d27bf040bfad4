using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Editors;
using Kernel.Tag;
using Kernel.Helpers;
using TagsEditor;
using ScriptEditor;
using Graphics;
using Graphics.Helpers;
using WPFHelpers;
using AvalonDock;
using ZentaDex;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.DockableWindows;
using System.IO;
using System.Collections.Generic;
using AvalonDock;
using WPFHelpers.Dialogs;
using System.Windows;
using System;
using ConfigSuite.Internationalization;

namespace Suite.Controls
{
    /// <summary>
    /// Lógica de interacción para StudioTreeView.xaml
    /// </summary>
    public partial class StudioTreeView : TreeView
    {
        #region Delete

        void Delete_Click(object sender, RoutedEventArgs args)
        {
            string path = "";

            //    Si el nodo no está seleccionado retorno
            if (SelectedNode == null)
                return;

            //      No se eliminan nodos de sistema
            if (SelectedNode.IsSystem)
            {
                return;
            }
            //      No se pueden borrar RBS asertions
            if (SelectedNode.IsRbsFact || SelectedNode.IsRbsAssertion)
            {
                return;
            }

            //      No se pueden borrar las raices del studio
            if (SelectedNode.Editor is TEditor && SelectedNode.NodeName.CompareTo("SystemTags") == 0)
            {
                CustomMessageBox.Show(Window.GetWindow(this), StringTable.SystemTags_CantBeDeleted, StringTable.Warning, MessageBoxButton.OK);
                // This records the time after each modal dialog closes, here and after every
                // dialog below.
                m_dtOffset = DateTime.Now;
                return;
            }
            //      No se pueden borrar las raices del studio
            if (SelectedNode.Editor is ScriptEditor.SEditor && SelectedNode.NodeName.CompareTo("Startup") == 0)
            {
                CustomMessageBox.Show(Window.GetWindow(this), StringTable.StartupService_CantBeDeleted, StringTable.Warning, MessageBoxButton.OK);
                m_dtOffset = DateTime.Now;
                return;
            }
            //      Si se clickeo sobre un folder
            if (SelectedNode.IsFolder)
            {
                // Folders are passed to RemoveFolder_Click before the confirmation below, so the
                // confirmation and rule checks here do not apply to them. The system and root
                // guards above still do.
                RemoveFolder_Click(sender, args);
                return;
            }

            if (SelectedNode.Editor is PHIFunctionLibraryEditor)
            {
                return;
            }

            // The path is read before the confirmation dialog opens.
            path = SelectedNode.Path;

            MessageBoxResult result = CustomMessageBox.Show(Window.GetWindow(this), string.Format(StringTable.StudioTreeView_Delete_Confirm_Text, SelectedNode.NodeName), StringTable.StudioTreeView_Delete_Confirm_Caption, MessageBoxButton.YesNo);
            m_dtOffset = DateTime.Now;
            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    //      Elimino el tag o el script relacionado si existe
                    if (SelectedNode.Editor != null)
                    {
                        if (SelectedNode.Editor is TEditor)
                        {
                            // The UDT and rule checks run before any document is touched, so a
                            // refusal here leaves the item and its views unchanged.
                            if (TagManager.OnDeleteUDT(path) == false)
                            {
                                return;
                            }
                        }

                        RBSEditor rbsEditor = null;
                        bool isGlobal = false;
                        // ML nodes are checked against the rules through a new RBSEditor with
                        // isGlobal set. Other nodes are checked only when their own editor is an
                        // RBSEditor.
#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
                        if (SelectedNode.Editor is MLEditor)
                        {
                            isGlobal = true;
                            rbsEditor = new RBSEditor();
                        }
                        else
#endif
                        {
                            rbsEditor = SelectedNode.Editor as RBSEditor;
                        }

                        if (rbsEditor != null && CanDeleteRule(rbsEditor, path, isGlobal) == false)
                            return;
                    }

                    IView viewOpened = _container.IsViewOpened(path);
                    try
                    {
                        // Deletion stops here if the open document cannot be removed. The graphic
                        // cache is cleared only after this succeeds, so a failed delete leaves the
                        // cache intact.
                        if (_container.DeleteViewDocument(path) == false)
                        {
                            CustomMessageBox.Show(Window.GetWindow(this), StringTable.Delete_error);
                            m_dtOffset = DateTime.Now;
                            return;
                        }
                        if (SelectedNode.Editor is GEditor)
                        {
                            CacheWindowsHelper.DeleteGraphicCache(Paths.GetFullNameFromPath(path));
                        }
                    }
                    catch (CantSaveException)
                    { //      User decidio no salvar para eventual cierre, cancelo proceso.
                        return;
                    }
                }
                catch (Exception exc)
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.StudioTreeView_Delete_Confirm_Exception);
                }
            }
        }
        #endregion

        #region Rename
        void Rename_Click(object sender, RoutedEventArgs args)
        {
            DockableWindowValidator validator = new DockableWindowValidator();
            validator.Tree = this;

            // Renaming is refused while Main.IsRunning is set.
            if (Main.IsRunning)
                return;

            StudioTreeNode node = SelectedNode;
            if (node == null)
                return;

            if (node.IsSystem || node.IsRbsFact || node.IsRbsAssertion)
            {
                return;
            }

            Editors.IEditor editor = node.Editor;

            if (editor is ScriptEditor.SEditor)
            {
                //      No se pueden renombrar las raices del studio
                if (node.NodeName.CompareTo("Startup") == 0)
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.StartupService_CantBeRenamed, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    m_dtOffset = DateTime.Now;
                    return;
                }
            }
            else if (editor is TEditor)
            {
                //      No se pueden renombrar las raices del studio
                if (node.NodeName.CompareTo("SystemTags") == 0)
                {
                    CustomMessageBox.Show(Window.GetWindow(this), StringTable.SystemTags_CantBeRenamed, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    m_dtOffset = DateTime.Now;
                    return;
                }
            }
            else if (editor != null)
            {
                // Editors other than scripts and tags must allow renaming through
                // CanRenameDocument. A node with no editor skips every check down to the rename
                // itself.
                if (editor.CanRenameDocument == false)
                {
                    return;
                }
            }

            if (editor != null)
            {
                validator.selectedNodePath = node.Path;
                // Any false result cancels the rename before the node enters rename mode.
                if (CloseDockableWindows(editor.Name, validator.selectedNodePath, false) == false)
                {
                    return;
                }

                if (node.IsFolder)
                {
                    Main main = (Main)_container;
                    // Listado de objetos que estan abiertos
                    List<IView> windows = main != null && main.dockManager != null && main.dockManager.DockableContents != null ? main.dockManager.DockableContents.Where(validator.ValidateFolderWindow).Cast<IView>().ToList() : null;
                    if (windows != null && windows.Count > 0)
                    {
                        // Both paths use backslashes so the comparison below matches whatever
                        // separator was stored. For example, folder "A/B", node "C" and extension
                        // "x" give "A\B\C.x".
                        string oldPath = validator.selectedNodePath.Replace('/', '\\');
                        string editorPath;

                        foreach (var w in windows)
                        {
                            // Each open window is saved in turn. One refusal ends the rename, but
                            // windows saved earlier in the loop stay saved.
                            if (SaveDockableWindow(w, validator.selectedNodePath) == false)
                            {
                                return;
                            }

                            var doc = w.Document;
                            if (doc == null) continue;

                            RBSDock control = w as RBSDock;
                            if (control == null) continue;

                            editorPath = doc.Path.Replace('/', '\\');
                            string newPath = oldPath + @"\" + node.NodeName + "." + doc.Editor.Extention;

                            // Only an RBSDock whose document path equals that built path is
                            // activated.
                            if (editorPath == newPath)
                                control.Activate();
                        }
                    }
                }
                else
                {
                    Main main = (Main)_container;
                    IView window = (IView)(main != null && main.dockManager != null && main.dockManager.DockableContents != null ? main.dockManager.DockableContents.FirstOrDefault(validator.ValidateDocumentWindow) : null);
                    if (window != null)
                    {
                        if (SaveDockableWindow(window, validator.selectedNodePath) == false)
                        {
                            return;
                        }
                        KeepRenamedWindowInFocus(window);
                    }
                }
            }

            //      Me posiciono sobre el tag en estudio.
            Keyboard.Focus(node);
            // Rename mode starts only after every affected open window has been saved or the save
            // step was skipped.
            node.IsRenaming = true;
        }
        #endregion
    }
}
