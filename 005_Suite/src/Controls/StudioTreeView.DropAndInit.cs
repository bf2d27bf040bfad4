/*
 * Handles the project tree's drag-and-drop move of a document, which renames the file on disk,
 * carries along its companion custom-logic DLL, updates the manifest and moves the tree node. It
 * also builds, clears and releases the tree. DropFile relies on Init having set _container and
 * _root. ClearProjectTree brackets its removal with the _isClearingProjectTree flag.
 */
using AvalonDock;
using Editors;
using Kernel;
using Kernel.Helpers;
using Suite.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers;
using WPFHelpers.Dialogs;
using Ookii.Dialogs.Wpf;
using TagsEditor.DockableWindow;
using ConfigSuite.Internationalization;
using System.Windows.Threading;
using Kernel.Security.FR3;

namespace Suite.Controls
{
    public partial class StudioTreeView
    {
        /// <summary>
        /// Any exception from the dock lookup, file moves or node updates is caught at the end and
        /// shown in an error box, so a partial move is not rolled back.
        /// </summary>
        private void DropFile(StudioTreeNode fromNode, StudioTreeNode toNode, string toPath)
        {
            var matcher = new DockDocumentMatcher();
            matcher.Tree = this;
            matcher.fromNode = fromNode;
            try
            {
                StudioTreeNode fromNodeParent = (StudioTreeNode)fromNode.Parent;

                if (((Main)_container).dockManager.DockableContents == null)
                    return;

                Main main = (Main)_container;
                // Looks for an open dock whose document the matcher links to fromNode; if none is
                // open, the move goes ahead without the dirty check.
                TDock dock = (TDock)main?.dockManager?.DockableContents?.FirstOrDefault(matcher.MatchesDockDocument);
                if (dock != null)
                {
                    IDocument openedDocument = dock.Document;
                    // A document with unsaved edits blocks the move, so the file on disk is never
                    // renamed under an editor that still holds changes.
                    if (openedDocument.IsDirty)
                    {
                        CustomMessageBox.Show(Window.GetWindow(this),
                            string.Format(StringTable.DropNode_IsDirty, Paths.GetFullNameFromPath(SelectedNode.Path), openedDocument.FullName.Replace("/", "\\")),
                            StringTable.RenameDocument, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // Open windows for the selected node must close first; if closing is declined,
                // nothing on disk has changed yet.
                if (!CloseDockableWindows(SelectedNode.Editor.Name, SelectedNode.Path, true))
                    return;

                string oldPath = fromNode.Path;
                File.Move(oldPath, toPath);
                ManifestHelper.RefreshManifestAfterFileRename(oldPath, toPath, null);

                string nodeName = fromNode.NodeName;
                // For example, nodeName "Pump" gives "SmartView.CustomLogic.Pump.dll". The DLL
                // sits beside the document, and its target folder is toNode itself when toNode is
                // a folder, otherwise toNode's parent folder.
                string logicFileName = string.Concat("SmartView.CustomLogic.", nodeName, ".dll");
                string oldLogicPath = string.Concat(fromNode.ParentPath, "\\", logicFileName);
                string newLogicPath = toNode.IsFolder
                    ? string.Concat(toNode.Path, "\\", logicFileName)
                    : string.Concat(toNode.ParentPath, "\\", logicFileName);

                if (File.Exists(oldLogicPath))
                {
                    // The DLL move overwrites any DLL of the same name already in the target
                    // folder.
                    File.Move(oldLogicPath, newLogicPath, true);
                    ManifestHelper.RefreshManifestAfterFileRename(oldLogicPath, newLogicPath, null);
                }

                // The new name passed on has no extension: "C:\P\A.view" becomes "C:\P\A". A
                // toPath with no dot makes Substring throw, and the catch block reports it.
                fromNode.RenameDocument(fromNode, oldPath, toPath.Substring(0, toPath.LastIndexOf('.')), nodeName);

                // A DLL still at the old path is removed only when the old and new paths differ
                // ignoring case, so a case-only rename never deletes the file just moved.
                if (File.Exists(oldLogicPath) && !string.Equals(oldLogicPath, newLogicPath, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(oldLogicPath);
                    ManifestHelper.RefreshManifestAfterFileDelete(oldLogicPath, null);
                }

                List<StudioTreeNode> editorNodes = _root.Items.Cast<StudioTreeNode>()
                    .Where(matcher.IsSameEditor)
                    .Select(DelegateCache.Instance2.ReturnNodeItem)
                    .ToList();

                // The tree is only updated when at least one top-level node matches the same
                // editor. A node without a parent is handled by rebuilding the first such editor
                // node from scratch.
                if (editorNodes.Count > 0)
                {
                    if (fromNodeParent != null)
                    {
                        fromNodeParent.Items.Remove(fromNode);
                        if (toNode.IsFolder)
                        {
                            toNode.Items.Add(fromNode);
                            toNode.Items.Refresh();
                        }
                        else
                        {
                            StudioTreeNode toNodeParent = (StudioTreeNode)toNode.Parent;
                            toNodeParent?.Items.Add(fromNode);
                            toNodeParent?.Items.Refresh();
                        }
                    }
                    else
                    {
                        editorNodes[0].Items.Clear();
                        editorNodes[0].Init();
                    }
                }
            }
            catch (Exception exc)
            {
                CustomMessageBox.Show(Window.GetWindow(this), exc.Message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        public void Init(IViewContainer container)
        {
            // The container must be set before DropFile runs, because DropFile casts it to Main.
            _container = container;
            // Clearing first ensures the tree holds just one root.
            ClearProjectTree();
            _root = new StudioTreeNode(Paths.ProjectFile,
                        Res.LoadBmpPackedImage("/Icons/Root.ico", null), null);
            _root.ToolTip = Paths.Project;
            this.Items.Add(_root);
        }

        public void ClearProjectTree()
        {
            if (this.Items.Count != 0)
            {
                var enabled = this.IsEnabled;
                Visibility oldVisibility = this.Visibility;
                try
                {
                    // Disabling and collapsing the control while items are removed keeps it from
                    // reacting mid-clear. The flag marks that state for other members of the
                    // class.
                    _isClearingProjectTree = true;
                    this.IsEnabled = false;
                    this.Visibility = Visibility.Collapsed;

                    if (_root != null)
                        _root.IsExpanded = false;
                    this.Items.Clear();
                    _root = null;
                }
                finally
                {
                    // The finally block restores the prior visibility, enabled state and flag even
                    // if Clear throws.
                    this.Visibility = oldVisibility;
                    this.IsEnabled = enabled;
                    _isClearingProjectTree = false;
                }
            }
            else
            {
                _root = null;
            }
        }
        public void ReleaseProjectTreeControl()
        {
            _isClearingProjectTree = true;
            _root = null;
            _container = null;
            // Detaches this control's handler from AbstractDocument's channel-creation
            // registration, and the two HTML-save events are cleared after it.
            Editors.AbstractDocument.UnregisterCreateChannelEvent(DriverDocument_CreateChannellEvent);
            StartSaveHTMLDocsEvent = null;
            UpdateSaveHTMLDocsEvent = null;
        }
    }
}
