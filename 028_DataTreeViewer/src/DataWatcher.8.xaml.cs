/*
 * Removes rows from a tag watcher tree when the user presses Delete, and checks that a tag name
 * has as many '[' as ']'. The key handler keeps only selected nodes that are top-level nodes,
 * walks each one's descendants depth first through RemoveNodeTags, then releases the top node's
 * own tag events and drops its row. For every event object, the row type chooses the lookup: array
 * rows ask for the dynamic vector size tag, other rows for the tag property. Subscribe with both
 * flags false is called only when the runtime is running, and the object is disposed either way.
 * The system tags toggle is synced once all removals are done.
 */
#pragma warning disable CS8618

using Aga.Controls.Tree;
using ConfigSuite.ProjectSettings.LogLevel;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DataTreeViewer;

public partial class DataWatcher : UserControl, IEventHandler
{
    /// <summary>
    /// Check the count of array open/close brackets in Tag Name
    /// </summary>
    public bool CheckOpenAndCloseArrayCount(string tagName)
    {
        // Only totals are compared, not their order: "a[1]" gives 1 and 1 and returns true, "a]["
        // also returns true, and an empty name returns true.
        int arrayOpenCount = 0;
        int arrayCloseCount = 0;
        var tempTagName = tagName;
        for (var i = 0; i < tempTagName.Length; i++)
        {
            char curItem = tempTagName[i];
            if (curItem == '[')
            {
                arrayOpenCount++;
            }
            else if (curItem == ']')
            {
                arrayCloseCount++;
            }
        }

        return arrayOpenCount == arrayCloseCount;
    }

    /// <summary>
    /// Recursively detach the tag events of the child nodes and remove them from the tree
    /// </summary>
    private void RemoveNodeTags(TreeNode node)
    {
        foreach (var child in node.Children)
        {
            // Children are handled before their parent, so the deepest rows lose their events
            // first.
            RemoveNodeTags(child);

            if (!(child.Tag is RowStruct rs))
                continue;

            if (rs.tagEvent != null && rs.tagEvent.Count > 0)
            {
                for (var j = 0; j < rs.tagEvent.Count; j++)
                {
                    var nd = rs.tagEvent[j];

                    ITagProperty? subscribedTag = null;
                    try
                    {
                        if (rs.rowType != RowStructType.arrayType) subscribedTag = ViewerTagManager.GetTagProperty(nd.Tag.ToString(), false);
                        else subscribedTag = ViewerTagManager.GetDynamicVectorSize(nd.Tag.ToString());
                        if (subscribedTag != null && IsRuntimeRunning()) subscribedTag.Subscribe(nd, false, false);
                    }
                    catch (Exception ex) { Kernel.Helpers.RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.TagListManager, "Data Watcher Remove Item -- ", ex); }

                    // Disposal still happens when the lookup or Subscribe throws, because the
                    // exception is caught and logged inside the try.
                    nd.Dispose();
                }
                rs.tagEvent.Clear();
                // Setting the list to null marks the row as released; the null check above then
                // skips it on any later pass.
                rs.tagEvent = null;
            }

            tree.Rows.Remove(child);
        }
    }

    /// <summary>
    /// Handle the "DELETE" key
    /// </summary>
    private void HandleTreeKeyDown(object sender, KeyEventArgs e)
    {
        // Any exception from the handler is swallowed, so a failed delete leaves in place whatever
        // was already removed.
        try
        {
            if (WPFHelpers.MockHelper.Mock.GetOriginalSource(e) is TreeListItem)
            {
                if (e.Key == Key.Delete)
                {
                    List<TreeNode> deleteSelection = new List<TreeNode>();

                    // Selection must first be explicitly copied, since deleting items as you iterate through the collection will throw an InvalidOperationException exception
                    foreach (TreeNode selectedNode in this.tree.SelectedItems)
                    {
                        // Because all the items are linked together in a hierarchy
                        //  you only need to delete the top items
                        if (!this.tree.Nodes.Contains(selectedNode))
                            continue;

                        // Descendants are released here at once, but the top node itself waits for
                        // the second loop.
                        RemoveNodeTags(selectedNode);

                        // A top node that is the tree's last row is not queued, so its own events
                        // and row stay; with three rows and the third selected, only its children
                        // are removed.
                        if (this.tree.Rows.Count > 0 && !this.tree.Rows[this.tree.Rows.Count - 1].Equals(selectedNode))
                            deleteSelection.Add(selectedNode);
                    }

                    foreach (TreeNode deleteNode in deleteSelection)
                    {
                        if (deleteNode.Tag is RowStruct rs && rs.tagEvent != null && rs.tagEvent.Count > 0)
                        {
                            for (var j = 0; j < rs.tagEvent.Count; j++)
                            {
                                var nd = rs.tagEvent[j];

                                ITagProperty? subscribedTag = null;
                                try
                                {
                                    if (rs.rowType != RowStructType.arrayType) subscribedTag = ViewerTagManager.GetTagProperty(nd.Tag.ToString(), false);
                                    else subscribedTag = ViewerTagManager.GetDynamicVectorSize(nd.Tag.ToString());
                                    if (subscribedTag != null && IsRuntimeRunning()) subscribedTag.Subscribe(nd, false, false);
                                }
                                catch (Exception) { }

                                nd.Dispose();
                            }
                            rs.tagEvent.Clear();
                            rs.tagEvent = null;
                        }

                        this.tree.Rows.Remove(deleteNode);
                    }
                    // Called once after the whole selection is processed, not per node.
                    SyncSystemTagsToggle();
                }
            }
        }
        catch(Exception) { }

    }
}
