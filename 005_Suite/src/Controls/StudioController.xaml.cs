using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Kernel;
using Editors;
using Kernel.Helpers;
using Suite.Controls;
using RuleBasedSystemEditor;
using Graphics;
using Kernel.Exceptions;
using Microsoft.Win32;
using TagsEditor;
using DatabaseEditor;

namespace Suite.Controls
{
    public partial class StudioTreeView : TreeView
    {
#if false // repeat of StudioTreeView.DocksAndEvents.cs
        private RoutedCommand FindCommand(string name)
        {
            for (int i = 0; i < CommandBindings.Count; i++)
            {
                RoutedCommand cmd = CommandBindings[i].Command as RoutedCommand;
                if (cmd.Name == name)
                    return cmd;
            }
            return null;
        }
#endif

        private void Node_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            _contextOpen = false;
        }

        public void DocCreated(string sPath)
        {
            string sFullPath = Paths.GetFullNameFromPath(sPath);
            // An existing node means the event was already applied, so nothing is added twice.
            StudioTreeNode newNode = FindNodeFromPath(sFullPath, null, true);
            if (newNode != null)
                return;

            StudioTreeNode parent = FindLastNodeFromPath(sFullPath, false);
            if (parent == null)
                return;

            if (parent.Editor is RBSEditor)
            {
                if (!File.Exists(sPath))
                    return;

                FileInfo fileInfo = new FileInfo(sFullPath);
                if (parent.NodeName == fileInfo.Name)
                    return;
            }

            if (parent.Editor is TEditor)
            {
                // Only the text before the first dot is compared, uppercased, so "integer.tg"
                // matches "INTEGER".
                string docName = System.IO.Path.GetFileName(sPath).Split('.')[0].ToUpper();
                if (docName.Equals("Boolean".ToUpper())
                    || docName.Equals("Integer".ToUpper())
                    || docName.Equals("Float".ToUpper())
                    || docName.Equals("String".ToUpper())
                    || docName.Equals("DateTime".ToUpper()))
                {
                    return;
                }
            }

            if (!sPath.Contains(parent.Path))
                return;

            // For example, parent "C:\P\Tags" and path "C:\P\Tags\Sub\a.tg" give "\Sub\a.tg",
            // which becomes "Sub\a.tg" after the leading separator is dropped.
            string sRelative = sPath.Substring(parent.Path.Length);
            if (sRelative.Length <= 0)
                return;

            if (sRelative[0] == '/' || sRelative[0] == '\\')
                sRelative = sRelative.Substring(1);

            string[] sPathArray = sRelative.Split('\\', '/');
            StudioTreeNode curNode = parent;
            IEditor editor = curNode.Editor;

            if (editor is DriverEditor.DriverEditor)
            {
                // Directly under the drive root, the first segment names the driver and picks the
                // editor. Deeper folders match on the path instead. A name with no match keeps the
                // parent's editor.
                if (sPathArray.Length > 1 && driveNodePosition >= 0 && curNode == (StudioTreeNode)_root.Items[driveNodePosition])
                {
                    switch (sPathArray[0])
                    {
                        case "Database":
                            editor = new DBEditor();
                            break;
                        case "OPC DA Client":
                            editor = new OPCDAClientEditor.OPCDAEditor();
                            break;
                        case "OPC HDA Client":
                            editor = new OPCHDAClientEditor.OPCHDAEditor();
                            break;
                        case "OPC UA Client":
                            editor = new OPCUAClientEditor.OPCUAEditor();
                            break;
                    }
                }
                else if (curNode.Path.Contains(@"Driver\Database"))
                {
                    editor = new DBEditor();
                }
                else if (curNode.Path.Contains(@"Driver\OPC DA Client"))
                {
                    editor = new OPCDAClientEditor.OPCDAEditor();
                }
                else if (curNode.Path.Contains(@"Driver\OPC HDA Client"))
                {
                    editor = new OPCHDAClientEditor.OPCHDAEditor();
                }
                else if (curNode.Path.Contains(@"Driver\OPC UA Client"))
                {
                    editor = new OPCUAClientEditor.OPCUAEditor();
                }
            }

            // Every segment but the last becomes a new folder node. For example, "A\B\x.tg" adds
            // folders A and B, then the document.
            for (int i = 0; i < sPathArray.Length - 1; i++) //Last is the file itself
            {
                newNode = new StudioTreeNode(sPathArray[i], editor, false);
                if (Paths.IsSystemImagesChildPath(sPath))
                {
                    newNode.IsSystem = true;
                    newNode.Icon = WPFHelpers.Res.LoadBmpPackedImage("/Icons/ImagesFolder.png", null);
                }
                else if (curNode.IsDriversSubFolder)
                {
                    newNode.IsDriverDevice = true;
                    newNode.Icon = WPFHelpers.Res.LoadBmpPackedImage("/images/server.png", "Suite");
                }

                curNode.Items.Add(newNode);
                curNode = newNode;
            }

            // The SystemTags file and files in the system images folder get no document node.
            // Folders above them are still created.
            if ((sPath.ToUpper() != (curNode.Editor.Path + "\\" + "SystemTags".ToUpper() + ".tg").ToUpper()) && !Paths.IsSystemImagesChildPath(sPath))
            {
                StudioTreeNode docNode = new StudioTreeNode(Paths.GetNameFromPath(sPath), editor.DocumentIcon, editor);

                if (editor is GEditor gEditor && gEditor.IsUserObject)
                {
                    GDocument doc = editor.CreateDocument(sPath) as GDocument;
                    if (doc != null && !doc.CanEditTemplate())
                        docNode.IsLocked = true;
                }
                else if (editor is RBSEditor)
                {
                    try
                    {
                        docNode.UpdateRbsIcon(sPath);
                    }
                    catch (RbsInvalidFactException)
                    {
                        // An invalid rules file leaves no document node. Folder nodes already
                        // added remain, and RefreshDrive is not run.
                        return;
                    }
                }
#if false // MachineLearningEditor: declared by no part, and the studio registers no machine learning editor (Main.InitializeProject.cs AddEditor), so no node has one
                else if (editor is MLEditor)
                {
                    docNode.UpdateMLIcon(sPath);
                }
#endif

                curNode.Items.Add(docNode);
                curNode.Items.Refresh();
                docNode.Focus();
                if (docNodeCallback != null)
                {
                    docNodeCallback.Invoke(docNode);
                }
            }

            RefreshDrive();
            StudioTreeNode createdNode = FindNodeFromPath(sFullPath, null, curNode.IsDriveViewFolder);
            // Focus falls back to the folder when no node exists for the path, such as for skipped
            // files.
            if (createdNode != null)
                createdNode.Focus();
            else if (curNode != null)
                curNode.Focus();
        }

        public void DocDeleted(string sPath, bool bIsFolder)
        {
            StudioTreeNode folderToDelete = FindNodeFromPath(Paths.GetFullNameFromPath(sPath).Split(new char[] { '\\', '/' }), bIsFolder, true);

            if (folderToDelete == null)
                return;

            StudioTreeNode parent = (StudioTreeNode)folderToDelete.Parent;
            // A node without a parent is left in place.
            if (parent == null)
                return;

            parent.Items.Remove(folderToDelete);
            if (docNodeCallback != null)
            {
                docNodeCallback.Invoke(folderToDelete);
            }
        }

        public void DocRenamed(string sOldPath, string sNewPath, bool bIsFolder)
        {
            var nodeToRename = FindNodeFromPath(Paths.GetFullNameFromPath(sOldPath).Split(new char[] { '\\', '/' }), bIsFolder, true);
            StudioTreeNode parentForRename = nodeToRename is null ? null : nodeToRename.Parent as StudioTreeNode;

            StudioTreeNode renameNode = parentForRename;
            // The parent is captured before DocDeleted detaches the node, because once the node is
            // removed it no longer leads back to its folder.
            DocDeleted(sOldPath, bIsFolder);

            // A renamed file is handled as delete plus create, so DocCreated picks the editor,
            // icon and lock state for the new name.
            if (!bIsFolder)
            {
                DocCreated(sNewPath);
                return;
            }

            // A renamed folder is re-added only under a parent that allows folder documents.
            // Otherwise it stays removed.
            if (renameNode != null && renameNode.CanCreateFolderDoc)
            {
                // Only the last segment is used as the name, after turning '/' into '\'. For
                // example, "Tags/Area2" becomes "Area2".
                StudioTreeNode n = new StudioTreeNode(sNewPath.Replace("/", "\\").Split("\\").Last(),
                renameNode.Editor, false);
                renameNode.Items.Add(n);
                renameNode.SortItems();
                // Init fills the new folder's children, since the removed node took its subtree
                // with it.
                n.Init();
                n.SortItems();

                //Rename of parent folders, also means that we need to replace the full path for all tag managers in there
                if (renameNode.Editor is TEditor)
                    UpdateTagMangersInFolder(sOldPath, sNewPath, n);
            }
        }
    }
}
