/*
 * Refreshes live values in a tree view when a node changes or is re-synced. On a node's property
 * change, each child of an expanded node either has its displayed value refreshed through
 * UpdateTag or, when its row holds a particular tag type, has its old tag-event subscriptions
 * cancelled and disposed and a new DataWatcher event subscribed to the matching tag property.
 * SyncChildNodes rebuilds an expanded node's children by removing their rows from the flat row
 * list and creating them again, collapsing the node when no children result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Kernel;
using Kernel.Tag;
using Kernel.Engine;
using System.Windows;
using System.Windows.Controls;
using Aga.Controls.Tree;
using WPFHelpers;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        #region tree events
        private void TreeNodePropertyChanged(object o, System.ComponentModel.PropertyChangedEventArgs t)
        {
            // A change to IsExpandable alone triggers no refresh.
            if (t.PropertyName == "IsExpandable")
                return;
            TreeNode node = o as TreeNode;
            if (node == null || !node.IsExpanded)
                return;
            foreach (TreeNode tn in node.Children)
            {
                RowStruct rr = (RowStruct)tn.Tag;
                if (rr.rowType == RowStructType.NumericElement || rr.rowType == RowStructType.Property)
                {
                    // UpdateTag takes the child's position in the flat tree.Rows list, not its
                    // index among the node's children.
                    UpdateTag(tree.Rows.IndexOf(tn));
                    continue;
                }
                // Only rows whose type equals the one resolved here get their subscription
                // rebuilt; other rows are skipped.
                if (rr.type != Type.GetTypeFromHandle(ModuleTokens.MetadataResolver.ResolveTypeHandle(16777382)))
                    continue;
                // The property name loses its dots, so ".Speed" becomes "Speed", then "SPEED"
                // after ToUpper below.
                string name = rr.tagName.Replace(".", "");
                tagFullName = "";
                string fullName = BuildTagFullName(tn);
                // Cutting the last occurrence of the row's own name from its built full name
                // leaves the parent tag's name; a leading '@' is then dropped.
                int remIndex = fullName.LastIndexOf(rr.tagName);
                if (remIndex != -1)
                    fullName = fullName.Remove(remIndex, rr.tagName.Length);
                char ch = '@';
                if (fullName.StartsWith(ch.ToString()))
                    fullName = fullName.Substring(1);
                try
                {
                    ITag t2 = (ITag)ViewerTagManager.GetFakeTag(ViewerTagManager.GetTagType(fullName));
                    if (t2 == null)
                        continue;
                    int index = t2.GetPropertyIndex(name.ToUpper());
                    // The property key is "<tag full name>;<property index>", for example
                    // "Motor;3".
                    ITagProperty prop = ViewerTagManager.GetTagProperty(string.Format("{0};{1}", fullName, index), false);
                    if (prop == null)
                        continue;
                    if (rr.tagEvent != null && rr.tagEvent.Count > 0)
                    {
                        int i2 = 0;
                        while (i2 < rr.tagEvent.Count)
                        {
                            ITagEvent te = rr.tagEvent[i2];
                            // An exception while cancelling an old subscription is swallowed, so
                            // the event is still disposed and the loop moves on.
                            try
                            {
                                ITagProperty oldProp = null;
                                if (rr.rowType == RowStructType.Property)
                                    oldProp = ViewerTagManager.GetDynamicVectorSize(te.Tag.ToString());
                                else
                                    oldProp = ViewerTagManager.GetTagProperty(te.Tag.ToString(), false);
                                // The old event goes back through Subscribe with false flags,
                                // whereas a new subscription passes true, and this happens only
                                // while IsRuntimeRunning holds.
                                if (oldProp != null && IsRuntimeRunning())
                                    oldProp.Subscribe(te, false, false);
                            }
                            catch (Exception)
                            {
                            }
                            te.Dispose();
                            i2++;
                        }
                        rr.tagEvent.Clear();
                    }
                    rr.tagEvent = new List<ITagEvent>();
#pragma warning disable CA2000 // Dispose objects before losing scope
                    // The warning is suppressed because rr.tagEvent owns the event, which is
                    // disposed on the next refresh.
                    ITagEvent e = (ITagEvent)eventFactory.CreateEvent(EngEventType.Simple, TagEventType.DataWatcher);
#pragma warning restore CA2000 // Dispose objects before losing scope
                    // Info carries the row and Handler this control, so a later notification can
                    // find the row it updates.
                    e.Info = rr;
                    e.Handler = this;
                    e.Tag = prop.Tag;
                    prop.Subscribe(e, true, false);
                    rr.tagEvent.Add(e);
                    // The row shows the property's current ValueScript right away instead of
                    // waiting for the first notification.
                    rr.value = (string)prop.ValueScript;
                }
                catch (Exception)
                {
                }
            }
        }
        private void SyncChildNodes(TreeNode o)
        {
            if (!o.IsExpanded)
                return;
            // If the node has no children yet, it tries to build them once; if none appear, the
            // node is collapsed and IsExpandedOnce is reset.
            if (o.Children.Count == 0)
            {
                tree.CreateChildrenNodes(o);
                if (o.Children.Count == 0)
                {
                    tree.SetIsExpanded(o, false);
                    o.IsExpandedOnce = false;
                    return;
                }
            }
            // When the first child is not in tree.Rows (index -1), the children are not rebuilt.
            int i1 = tree.Rows.IndexOf(o.Children[0]);
            if (i1 >= 0)
            {
                int count = CountNodes(o);
                o.Children.Clear();
                // Removing the CountNodes(o) rows that start at the first child keeps the flat row
                // list in step with the cleared children.
                tree.Rows.RemoveRange(i1, count);
                tree.CreateChildrenNodes(o);
                foreach (TreeNode tn in o.Children)
                {
                    RowStruct rr = (RowStruct)tn.Tag;
                    // After a rebuild only numeric-element rows are refreshed; property rows are
                    // not.
                    if (rr.rowType == RowStructType.NumericElement)
                        UpdateTag(tree.Rows.IndexOf(tn));
                }
                if (o.Children.Count == 0)
                {
                    tree.SetIsExpanded(o, false);
                    o.IsExpandedOnce = false;
                }
            }
        }
        #endregion
    }
}
