/*
 * Rebuilds the logical-tree entries for one document path on the main dispatcher. It finds the
 * editor node for the path, takes the document from an already open view or has the editor create
 * it, removes the nodes built earlier for that document, and then adds fresh nodes for the
 * document's logical objects. OPC DA, OPC HDA, VXL, driver and database editors are instead
 * repopulated as a whole through Populate on the editor node. A tag document that is not DTE also
 * clears and rebuilds the IO-server editor nodes. Finally the editor node is reordered and the
 * search handler runs, and any exception raised inside the dispatched work is caught and dropped.
 */
using ConfigSuite.Configuration;
using Editors;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TunnelingEditor;
using Model;
using App.Tunneling.Views;

namespace Suite.Controls
{
    /// <summary>
    /// Tree view
    /// </summary>
    public partial class LogicalTreeView : Grid
    {
        /// <summary>
        /// All work runs inside one _mainDispatcher.Invoke call, so every item collection below is
        /// changed from that dispatcher. sPath is used both to look up the editor node through
        /// getEditorNode and to identify the document.
        /// </summary>
        private void initDocProject(string sPath)
        {
            _mainDispatcher.Invoke((Action)(() =>
            {
                // These are declared outside the try so each stage can assign them.
                // logicalTreeNodeDocs becomes the node that receives the new document children,
                // either a separate document node or the editor node itself.
                LogicalTreeNodeBase logicalTreeNodeDocs = null;
                IView viewDoc = null;
                IDocument docDoc = null;
                LogicalTreeNodeEditor nodeEditorIOServer = null;

                try
                {
                    // If no editor node exists for the path there is nothing to rebuild, so the
                    // whole update is skipped.
                    LogicalTreeNodeEditor logicalTreeNodeEditor = getEditorNode(sPath);
                    if (logicalTreeNodeEditor == null)
                        return;

                    // The document held by an open view is preferred, so the tree is built from
                    // the same object that view uses. The editor creates a document from the path
                    // only when there is no view or the view has no document.
                    viewDoc = _container.IsViewOpened(sPath);
                    if (viewDoc != null && viewDoc.Document != null)
                    {
                        docDoc = viewDoc.Document;
                    }
                    else
                    {
                        docDoc = logicalTreeNodeEditor.Editor.CreateDocument(sPath);
                    }

                    if (docDoc == null)
                        return;

                    // _cancelTask(tokenDocChanged) is called at many points between the steps
                    // below and acts as a recurring checkpoint on the document-changed token
                    // during the rebuild.
                    _cancelTask(tokenDocChanged);

                    // When the editor keeps documents as their own child nodes, the old children
                    // are cleared here. Otherwise the editor node holds document items directly,
                    // and the else branch removes only the items that belong to sPath.
                    if (logicalTreeNodeEditor.Editor.IncludeDocsInLogicalTree)
                    {
                        // For these editor kinds the editor node's whole child list is cleared.
                        // Their children are rebuilt later through Populate on the editor node,
                        // not one logical object at a time.
                        if (docDoc.Editor is OPCDAClientEditor.OPCDAEditor
                            || docDoc.Editor is OPCHDAClientEditor.OPCHDAEditor
                            || docDoc.Editor is VXLEditor.VXL_Editor
                            || docDoc.Editor is DriverEditor.DriverEditor
                            || docDoc.Editor is DatabaseEditor.DBEditor)
                        {
                            logicalTreeNodeEditor.Items.Clear();
                        }
                        else
                        {
                            // The child node for this document under the editor node is required,
                            // because without it there is nowhere to attach the objects, so the
                            // update stops.
                            logicalTreeNodeDocs = getDocNode(logicalTreeNodeEditor, sPath);
                            if (logicalTreeNodeDocs == null)
                                return;

                            // A tag document that is not DTE also clears the IO-server editor
                            // nodes. They are repopulated further down, after the tag objects have
                            // been added.
                            if (docDoc.Editor is TagsEditor.TEditor && !((TagsEditor.TDocument)docDoc).IsDTE)
                            {
                                nodeEditorIOServer = getEditorNode(Paths.OPCHDAClientPath);
                                if (nodeEditorIOServer != null)
                                {
                                    nodeEditorIOServer.Items.Clear();
                                }

                                nodeEditorIOServer = getEditorNode(Paths.OPCDAClientPath);
                                if (nodeEditorIOServer != null)
                                {
                                    nodeEditorIOServer.Items.Clear();
                                }

                                nodeEditorIOServer = getEditorNode(Paths.DatabasePath);
                                if (nodeEditorIOServer != null)
                                {
                                    nodeEditorIOServer.Items.Clear();
                                }

                                // The PI node is touched only when PI is installed, which is the
                                // same condition used when it is rebuilt below.
                                if (ConfigHelper.HasPIInstalled)
                                {
                                    nodeEditorIOServer = getEditorNode(Paths.PIPath);
                                    if (nodeEditorIOServer != null)
                                    {
                                        nodeEditorIOServer.Items.Clear();
                                    }
                                }

                                nodeEditorIOServer = getEditorNode(Paths.DriverPath);
                                if (nodeEditorIOServer != null)
                                {
                                    nodeEditorIOServer.Items.Clear();
                                }
                            }

                            logicalTreeNodeDocs.Items.Clear();
                        }

                        _cancelTask(tokenDocChanged);
                    }
                    else
                    {
                        // In this case the document's objects sit directly under the editor node,
                        // mixed with objects from other documents.
                        logicalTreeNodeDocs = logicalTreeNodeEditor;

                        // Removes only logical-object and tag-vector items whose DocumentPath
                        // equals sPath. The index advances only when nothing is removed, because
                        // RemoveAt shifts the next item into the same slot. Example: items
                        // [A(sPath), B(other), C(sPath)]: A is removed at 0, B is kept and the
                        // index moves to 1, C is removed at 1, leaving [B].
                        int index = 0;
                        while (index < logicalTreeNodeDocs.Items.Count)
                        {
                            _cancelTask(tokenDocChanged);

                            if (logicalTreeNodeDocs.Items[index] is LogicalTreeNodeLogicalObject
                                && ((LogicalTreeNodeLogicalObject)logicalTreeNodeDocs.Items[index]).DocumentPath == sPath)
                            {
                                logicalTreeNodeDocs.Items.RemoveAt(index);
                            }
                            else if (logicalTreeNodeDocs.Items[index] is TagVectorNode
                                && ((TagVectorNode)logicalTreeNodeDocs.Items[index]).DocumentPath == sPath)
                            {
                                logicalTreeNodeDocs.Items.RemoveAt(index);
                            }
                            else
                            {
                                index++;
                            }
                        }
                    }

                    _cancelTask(tokenDocChanged);

                    // For these editor kinds the children come from Populate on the editor node
                    // itself, not from the document's logical objects.
                    if (logicalTreeNodeEditor.Editor is OPCDAClientEditor.OPCDAEditor
                        || logicalTreeNodeEditor.Editor is OPCHDAClientEditor.OPCHDAEditor
                        || logicalTreeNodeEditor.Editor is VXLEditor.VXL_Editor
                        || docDoc.Editor is DriverEditor.DriverEditor
                        || logicalTreeNodeEditor.Editor is DatabaseEditor.DBEditor)
                    {
                        logicalTreeNodeEditor.Items.Clear();
                        logicalTreeNodeEditor.Populate();
                        _cancelTask(tokenDocChanged);
                    }
                    else
                    {
                        // If the list is null no object nodes are added, but the IO-server refresh
                        // and the final ordering still run.
                        IList<object> logicalObjects = docDoc.getLogicalObjects();
                        if (logicalObjects != null)
                        {
                            foreach (object obj in logicalObjects)
                            {
                                // Only IReferencedObject entries become nodes, and every other
                                // entry is skipped.
                                if (!(obj is IReferencedObject))
                                    continue;

                                _cancelTask(tokenDocChanged);

                                // A tunneling item gets a node only when TagLeft or TagRight is
                                // not empty. An item with both empty is left out of the tree.
                                if (docDoc.Editor is TunnelingEditor.TunEditor)
                                {
                                    TunItem ti = obj as TunItem;
                                    if (ti.TagLeft != string.Empty || ti.TagRight != string.Empty)
                                    {
                                        TunnelDocumentNode tunnelNode = new TunnelDocumentNode(logicalTreeNodeDocs, docDoc, (IReferencedObject)obj);
                                        logicalTreeNodeDocs.Items.Add(tunnelNode);
                                        tunnelNode.Populate();
                                    }
                                }
                                else if (docDoc.Editor is TagsEditor.TEditor)
                                {
                                    LogicalTreeNodeBase logicalTreeNode;

                                    // In a tag document a single ITag becomes a
                                    // LogicalTreeNodeLogicalObject. Any other referenced object
                                    // becomes a TagVectorNode, which also receives obj as its last
                                    // argument.
                                    if (obj is ITag)
                                    {
                                        logicalTreeNode = new LogicalTreeNodeLogicalObject(logicalTreeNodeDocs, docDoc, (IReferencedObject)obj);
                                    }
                                    else
                                    {
                                        logicalTreeNode = new TagVectorNode(logicalTreeNodeDocs, docDoc, (IReferencedObject)obj, obj);
                                    }

                                    // Each new node is added to its parent's Items before Populate
                                    // is called on it. The same order is used in the other two
                                    // branches.
                                    logicalTreeNodeDocs.Items.Add(logicalTreeNode);
                                    logicalTreeNode.Populate();
                                }
                                else
                                {
                                    // For every other editor, each referenced object becomes a
                                    // plain LogicalTreeNodeLogicalObject under
                                    // logicalTreeNodeDocs.
                                    LogicalTreeNodeLogicalObject logicalObjectNode = new LogicalTreeNodeLogicalObject(logicalTreeNodeDocs, docDoc, (IReferencedObject)obj);
                                    logicalTreeNodeDocs.Items.Add(logicalObjectNode);
                                    logicalObjectNode.Populate();
                                }
                            }
                        }

                        // This rebuilds the IO-server editor nodes that were cleared earlier for a
                        // non-DTE tag document. Each one is cleared, repopulated and sorted with
                        // its own editor's getLogicalTreeOrder, and a node that is not found is
                        // skipped.
                        if (docDoc.Editor is TagsEditor.TEditor && !((TagsEditor.TDocument)docDoc).IsDTE)
                        {
                            nodeEditorIOServer = getEditorNode(Paths.OPCHDAClientPath);
                            if (nodeEditorIOServer != null)
                            {
                                _cancelTask(tokenDocChanged);
                                nodeEditorIOServer.Items.Clear();
                                nodeEditorIOServer.Populate();
                                nodeEditorIOServer.Order(nodeEditorIOServer.Editor.getLogicalTreeOrder);
                            }

                            nodeEditorIOServer = getEditorNode(Paths.OPCDAClientPath);
                            if (nodeEditorIOServer != null)
                            {
                                nodeEditorIOServer.Items.Clear();
                                nodeEditorIOServer.Populate();
                                nodeEditorIOServer.Order(nodeEditorIOServer.Editor.getLogicalTreeOrder);
                            }

                            _cancelTask(tokenDocChanged);

                            nodeEditorIOServer = getEditorNode(Paths.DatabasePath);
                            if (nodeEditorIOServer != null)
                            {
                                nodeEditorIOServer.Items.Clear();
                                nodeEditorIOServer.Populate();
                                nodeEditorIOServer.Order(nodeEditorIOServer.Editor.getLogicalTreeOrder);
                            }

                            // PI is rebuilt only when it is installed, the same condition used
                            // when it was cleared.
                            if (ConfigHelper.HasPIInstalled)
                            {
                                nodeEditorIOServer = getEditorNode(Paths.PIPath);
                                if (nodeEditorIOServer != null)
                                {
                                    nodeEditorIOServer.Items.Clear();
                                    nodeEditorIOServer.Populate();
                                    nodeEditorIOServer.Order(nodeEditorIOServer.Editor.getLogicalTreeOrder);
                                }
                            }

                            nodeEditorIOServer = getEditorNode(Paths.DriverPath);
                            if (nodeEditorIOServer != null)
                            {
                                nodeEditorIOServer.Items.Clear();
                                nodeEditorIOServer.Populate();
                                nodeEditorIOServer.Order(nodeEditorIOServer.Editor.getLogicalTreeOrder);
                            }

                            _cancelTask(tokenDocChanged);
                        }
                    }

                    // The editor node is sorted only after all children are in place.
                    // SearchButton_Click is then called directly with null sender and arguments,
                    // so its handling runs against the rebuilt tree.
                    logicalTreeNodeEditor.Order(logicalTreeNodeEditor.Editor.getLogicalTreeOrder);
                    SearchButton_Click(null, null);
                }
                catch { }
            }));
        }
    }
}
