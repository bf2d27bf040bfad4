/*
 * Rebuilds the logical tree for a newly created document and hands document deletion back to the
 * view. BuildTree finds the editor node for sPath and creates the document there. If the editor
 * includes documents in the tree, it replaces that editor's document node or repopulates the whole
 * editor node. Otherwise it adds one node per referenced logical object directly under the editor
 * node. View._cancelTask(View.tokenDocCreated) is called repeatedly between steps. The method ends
 * by reordering the editor node and running the search handler again.
 */
using App.Tunneling.Views;
using Model;

namespace Suite.Controls
{
    public partial class LogicalTreeView
    {
        private sealed partial class DocCreatedContext2
        {
            internal void BuildTree()
            {
                // A path with no editor node returns at once, so nothing is created or changed.
                LogicalTreeNodeEditor a = View.getEditorNode(sPath);
                if (a == null)
                {
                    return;
                }
                LogicalTreeNodeBase c = null;
                // The document is created before branching; each branch calls CreateDocument a
                // second time only when this first call returned null.
                Editors.IDocument d = a.Editor.CreateDocument(sPath);
                if (a.Editor.IncludeDocsInLogicalTree)
                {
                    View._cancelTask(View.tokenDocCreated);
                    c = View.getDocNode(a, sPath);
                    // Any existing document node for the path is removed before a new one is
                    // added, so rebuilding the same path replaces the node rather than adding a
                    // second one.
                    if (c != null)
                    {
                        a.Items.Remove(c);
                    }
                    if (d == null)
                    {
                        d = a.Editor.CreateDocument(sPath);
                    }
                    View._cancelTask(View.tokenDocCreated);
                    if (d != null)
                    {
                        // For these five editor types, the whole editor node is cleared and
                        // repopulated instead of adding a single document node.
                        if (d.Editor is OPCDAClientEditor.OPCDAEditor
                            || d.Editor is OPCHDAClientEditor.OPCHDAEditor
                            || d.Editor is VXLEditor.VXL_Editor
                            || d.Editor is DriverEditor.DriverEditor
                            || d.Editor is DatabaseEditor.DBEditor)
                        {
                            a.Items.Clear();
                            a.Populate();
                            View._cancelTask(View.tokenDocCreated);
                        }
                        else
                        {
                            var e = new LogicalTreeNodeDocument(a, a.Editor, d);
                            a.Items.Add(e);
                            e.Populate();
                            // A tags document that is not DTE also causes the OPC HDA, OPC DA,
                            // database and driver editor nodes to be rebuilt, and the PI node when
                            // PI is installed.
                            if (d.Editor is TagsEditor.TEditor && !((TagsEditor.TDocument)d).IsDTE)
                            {
                                RefreshEditorNode(Kernel.Helpers.Paths.OPCHDAClientPath);
                                View._cancelTask(View.tokenDocCreated);
                                RefreshEditorNode(Kernel.Helpers.Paths.OPCDAClientPath);
                                RefreshEditorNode(Kernel.Helpers.Paths.DatabasePath);
                                View._cancelTask(View.tokenDocCreated);
                                if (ConfigSuite.Configuration.ConfigHelper.HasPIInstalled)
                                {
                                    RefreshEditorNode(Kernel.Helpers.Paths.PIPath);
                                }
                                View._cancelTask(View.tokenDocCreated);
                                RefreshEditorNode(Kernel.Helpers.Paths.DriverPath);
                                View._cancelTask(View.tokenDocCreated);
                            }
                        }
                    }
                }
                else
                {
                    // In this branch the objects hang directly under the editor node, so c is the
                    // editor node itself.
                    c = a;
                    if (d == null)
                    {
                        d = a.Editor.CreateDocument(sPath);
                    }
                    if (d != null)
                    foreach (object l in d.getLogicalObjects())
                    {
                        View._cancelTask(View.tokenDocCreated);
                        // Objects that do not implement IReferencedObject get no node.
                        if (!(l is Kernel.Tag.IReferencedObject referenced))
                        {
                            continue;
                        }
                        if (d.Editor is TunnelingEditor.TunEditor)
                        {
                            var p = l as TunnelingEditor.TunItem;
                            // A tunnel item gets a node only when at least one side has a tag; an
                            // item with both sides empty is skipped.
                            if (p.TagLeft != string.Empty || p.TagRight != string.Empty)
                            {
                                var s = new TunnelDocumentNode(a, d, referenced);
                                c.Items.Add(s);
                                s.Populate();
                            }
                        }
                        else if (d.Editor is TagsEditor.TEditor)
                        {
                            LogicalTreeNodeBase t;
                            // In a tags document, ITag objects become logical-object nodes; any
                            // other referenced object becomes a vector node that also receives the
                            // raw object.
                            if (l is Kernel.Tag.ITag)
                            {
                                t = new LogicalTreeNodeLogicalObject(c, d, referenced);
                            }
                            else
                            {
                                t = new TagVectorNode(c, d, referenced, l);
                            }
                            c.Items.Add(t);
                            t.Populate();
                        }
                        else
                        {
                            var u = new LogicalTreeNodeLogicalObject(a, d, referenced);
                            c.Items.Add(u);
                            u.Populate();
                        }
                    }
                    View._cancelTask(View.tokenDocCreated);
                    // The refresh runs only after the object loop; in this branch the OPC HDA node
                    // is not among the nodes rebuilt.
                    if (d != null && d.Editor is TagsEditor.TEditor && !((TagsEditor.TDocument)d).IsDTE)
                    {
                        RefreshEditorNode(Kernel.Helpers.Paths.OPCDAClientPath);
                        View._cancelTask(View.tokenDocCreated);
                        RefreshEditorNode(Kernel.Helpers.Paths.DatabasePath);
                        if (ConfigSuite.Configuration.ConfigHelper.HasPIInstalled)
                        {
                            RefreshEditorNode(Kernel.Helpers.Paths.PIPath);
                        }
                        View._cancelTask(View.tokenDocCreated);
                        RefreshEditorNode(Kernel.Helpers.Paths.DriverPath);
                    }
                }
                View._cancelTask(View.tokenDocCreated);
                // Both branches end here: the editor node is sorted by its editor's logical-tree
                // order, and the search handler is invoked with null sender and arguments.
                a.Order(a.Editor.getLogicalTreeOrder);
                View.SearchButton_Click(null, null);

                // Clears, repopulates and reorders the editor node at path; it assumes
                // getEditorNode finds a node for every path it is given.
                void RefreshEditorNode(string path)
                {
                    LogicalTreeNodeEditor node = View.getEditorNode(path);
                    node.Items.Clear();
                    node.Populate();
                    node.Order(node.Editor.getLogicalTreeOrder);
                }
            }
        }

        /// <summary>
        /// Pairs the view with a deleted document's path so that HandleDocDeleted can later pass
        /// that path to ExecuteDocDeleted.
        /// </summary>
        private sealed class DocDeletedContext
        {
            public LogicalTreeView View;
            public string sPath;

            internal void HandleDocDeleted()
            {
                View.ExecuteDocDeleted(sPath);
            }
        }

        private sealed partial class DocDeletedExecutionContext
        {
            /// <summary>
            /// Owner is the view and sPath is the deleted document's path.
            /// </summary>
            public LogicalTreeView Owner;
            public string sPath;
        }
    }
}
