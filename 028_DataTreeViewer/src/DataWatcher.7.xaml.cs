/*
 * Handles a click inside a data watcher tree row by finding the enclosing TreeListItem, storing it
 * in selNode, and refreshing what that row shows for its tag. When lastError holds a name other
 * than this row's, each tag event on the row has its property looked up and, while the runtime
 * runs, subscribed with that event; the event is then disposed, and an expanded row's children
 * lose their tags through RemoveNodeTags. The row's tag name then goes to ViewerTagManager.
 * Depending on whether it resolves, contains a member path or ends in ".Type", the row is either
 * checked for bracket balance and stripped of children and text, or refreshed through UpdateTag.
 * The fields selNode, tagFullName and statusText carry state between calls, and statusText is set
 * from the row's first text box at the end.
 */
using Aga.Controls.Tree;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings.LogLevel;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Controls;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, IEventHandler
    {
        /// <summary>
        /// The argument is cast with as, so an argument that is not a Visual reaches
        /// GetVisualParent as null.
        /// </summary>
        void ClickText(Object o)
        {
            #region variables
            List<PhiTextBox> editTags;
            List<PhiTextBox> arrayList2;
            int outerForCount;
            int innerForCount;
            ITagEvent teAux;
            IEnumerator<TreeNode> nodeFilhosList;
            TreeNode nodeFilho;
            string manager;
            bool? isChecked;
            RowStruct rs;
            string tagName3;
            string errorMessage;
            ITagProperty tagProp;
            ITagProperty tagProperty;
            IEnumerator<string> enumerator;
            #endregion

            // A null status counts the same as false: the method returns before touching selNode
            // or statusText.
            if (!connectionStatus.HasValue || !connectionStatus.Value)
            {
                return;
            }

            // selNode is a field. It is assigned before the next early return, so it keeps the
            // clicked row, or null, even when the method stops here.
            selNode = WPFHelper.GetVisualParent<TreeListItem>(o as Visual);
            // A row whose node is in the middle of expanding is ignored, so its children are not
            // rebuilt while expansion runs.
            if (selNode == null || selNode.Node == null || selNode.Node.IsExpanding)
            {
                return;
            }

            // Rows whose type value is -1, and nodes not tagged with a RowStruct, skip the
            // subscription block but still reach the name handling below.
            if (selNode.Node.Tag is RowStruct && (int)((RowStruct)selNode.Node.Tag).rowType != -1)
            {
                rs = (RowStruct)selNode.Node.Tag;
                if (((RowStruct)selNode.Node.Tag).tagName != null)
                {
                    // Names are compared in lower case after every "@" is removed. For example,
                    // the tag name "@Foo" matches a viewer system tag "foo". A match returns at
                    // once and leaves statusText unchanged.
                    enumerator = TagManager.ViewerSystemTags.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            if (enumerator.Current.ToLower().Equals(((RowStruct)selNode.Node.Tag).tagName.Replace("@", "").ToLower()))
                            {
                                return;
                            }
                        }
                    }
                    finally
                    {
                        // The enumerator is disposed in finally, as a foreach loop would do, even
                        // when the loop returns early on a match.
                        enumerator.Dispose();
                    }
                }

                // lastError is not assigned in this method. The block runs only when it is
                // non-empty and differs from the clicked row's tag name.
                if (rs.tagName != lastError && !string.IsNullOrEmpty(lastError))
                {
                    if (rs.tagEvent != null && rs.tagEvent.Count > 0)
                    {
                        for (outerForCount = 0; outerForCount < rs.tagEvent.Count; outerForCount++)
                        {
                            teAux = rs.tagEvent[outerForCount];
                            tagProp = null;
                            try
                            {
                                if (teAux != null && teAux.Tag != null)
                                {
                                    try
                                    {
                                        // Array rows resolve through GetDynamicVectorSize. All
                                        // other row types use GetTagProperty with false.
                                        if (rs.rowType == RowStructType.Array)
                                        {
                                            tagProp = ViewerTagManager.GetDynamicVectorSize(teAux.Tag.ToString());
                                        }
                                        else
                                        {
                                            tagProp = ViewerTagManager.GetTagProperty(teAux.Tag.ToString(), false);
                                        }

                                        // Subscription happens only while the runtime is running.
                                        // Otherwise the property is looked up and discarded.
                                        if (tagProp != null && IsRuntimeRunning())
                                        {
                                            tagProp.Subscribe(teAux, false, false);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Viewer, "Data Watcher (TextBox) Value changed -- ", ex);
                                    }
                                    // The event is disposed whether or not a property was found or
                                    // subscribed.
                                    teAux.Dispose();
                                }
                            }
                            catch (Exception e)
                            {
                                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Viewer, "Data Watcher (TextBox) Value changed -- ", e);
                            }
                        }
                    }

                    // Only an expanded row that has children has its child tags removed. A
                    // collapsed row keeps them.
                    if (selNode.Node.IsExpanded && selNode.Node.HasChildren)
                    {
                        RemoveNodeTags(selNode.Node);
                    }
                }
            }

            // Reset so that tagFullName stays empty when the row's name fails the checks below.
            tagFullName = "";
            // Both lists come from separate calls on the same row. Index 0 is the row's first text
            // box, and the branches below clear or fill index 1 and up.
            editTags = WPFHelper.FindAllVisualChild<PhiTextBox>(selNode);
            arrayList2 = WPFHelper.FindAllVisualChild<PhiTextBox>(selNode);
            // Null or empty names, and names starting with "[" or ".", skip the lookup entirely.
            // They go straight to the statusText update.
            if (selNode.Node != null
                && ((RowStruct)selNode.Node.Tag).tagName != null
                && !((RowStruct)selNode.Node.Tag).tagName.StartsWith("[")
                && !((RowStruct)selNode.Node.Tag).tagName.StartsWith(".")
                && !string.IsNullOrEmpty(((RowStruct)selNode.Node.Tag).tagName))
            {
                tagName3 = ((RowStruct)selNode.Node.Tag).tagName;
                // Only one leading "@" is removed. Then everything from the first "[" or "."
                // onward is cut, so "@Motor[2].Speed" becomes "Motor" for the manager lookup.
                if (tagName3.StartsWith("@"))
                {
                    tagName3 = tagName3.Substring(1);
                }
                if (tagName3.Contains('[') || tagName3.Contains('.'))
                {
                    tagName3 = tagName3.Split('[', '.')[0];
                }

                manager = Kernel.Tag.ViewerTagManager.GetManagerNameFromTagName(tagName3);
                // The manager name is compared case-insensitively. For system tags, an unchecked
                // toggle (false) is set to null, while true or null stays as it is.
                if (!string.IsNullOrEmpty(manager) && manager.ToUpper() == "SystemTags".ToUpper())
                {
                    isChecked = cbShowHideSystemTags.IsChecked;
                    if (isChecked == false)
                    {
                        cbShowHideSystemTags.IsChecked = null;
                    }
                }

                // Unlike tagName3, this keeps the full path and only drops a leading "@":
                // "@Motor[2].Speed" becomes "Motor[2].Speed".
                tagFullName = ((RowStruct)selNode.Node.Tag).tagName;
                if (tagFullName.StartsWith("@"))
                {
                    tagFullName = tagFullName.Substring(1);
                }

                try
                {
                    // A null property means the name does not resolve to a tag. That case
                    // validates brackets and may clear the row.
                    tagProperty = ViewerTagManager.GetTagProperty(ViewerTagManager.GetPropertyFromName(tagFullName), false);
                    if (tagProperty == null)
                    {
                        // errorMessage stays empty unless UpdateTag or the bracket handling throws
                        // IndexOutOfRangeException.
                        errorMessage = "";
                        try
                        {
                            // The bracket check gets the raw tag name, "@" included. On balanced
                            // brackets the row keeps its children, and the first text box is
                            // cleared only if VerifyChildren returns true.
                            if (CheckOpenAndCloseArrayCount(((RowStruct)selNode.Node.Tag).tagName))
                            {
                                if (tree.VerifyChildren(selNode.Node))
                                {
                                    arrayList2[0].Valor = "";
                                }
                            }
                            else
                            {
                                // On unbalanced brackets the node is marked with
                                // CleanNodeWithError. Each child's own children and its row are
                                // removed before the child list is cleared, and the expander is
                                // hidden.
                                tree.CleanNodeWithError(selNode.Node);
                                nodeFilhosList = selNode.Node.Children.GetEnumerator();
                                try
                                {
                                    while (nodeFilhosList.MoveNext())
                                    {
                                        nodeFilho = nodeFilhosList.Current;
                                        tree.RemoveChildren(nodeFilho);
                                        tree.Rows.Remove(nodeFilho);
                                    }
                                }
                                finally
                                {
                                    if (nodeFilhosList != null) nodeFilhosList.Dispose();
                                }
                                selNode.Node.Children.Clear();
                                WPFHelper.FindVisualChild<RowExpander>(selNode).Visibility = Visibility.Hidden;
                                // The loop starts at 1, so every text box except the first is
                                // blanked, in both Valor and the inner TextBox text.
                                for (innerForCount = 1; innerForCount < editTags.Count; innerForCount = innerForCount + 1)
                                {
                                    editTags[innerForCount].Valor = "";
                                    editTags[innerForCount].TextBox.Text = "";
                                }
                            }
                            // UpdateTag runs after both bracket outcomes, with the tree's selected
                            // index minus one.
                            UpdateTag(tree.SelectedIndex - 1);
                        }
                        catch (IndexOutOfRangeException)
                        {
                            errorMessage = StringTable.DataWatcher_InvalidIndex;
                        }

                        // After an index error, children are removed only when the first text box
                        // holds non-whitespace text. The second box is cleared only if the row has
                        // one.
                        if (!string.IsNullOrEmpty(errorMessage) && editTags[0].Valor.Trim().Length > 0)
                        {
                            nodeFilhosList = selNode.Node.Children.GetEnumerator();
                            try
                            {
                                while (nodeFilhosList.MoveNext())
                                {
                                    nodeFilho = nodeFilhosList.Current;
                                    tree.RemoveChildren(nodeFilho);
                                    tree.Rows.Remove(nodeFilho);
                                }
                            }
                            finally
                            {
                                if (nodeFilhosList != null) nodeFilhosList.Dispose();
                            }
                            selNode.Node.Children.Clear();
                            if (arrayList2.Count > 1)
                            {
                                arrayList2[1].Valor = "";
                            }
                        }
                    }
                    else if (tagFullName.Contains('.'))
                    {
                        // A ".Type" member shows the resolved property's Type in the second text
                        // box, for example for "Motor.Type", and does not call UpdateTag.
                        if (tagFullName.EndsWith(".Type"))
                        {
                            if (arrayList2.Count > 1)
                            {
                                arrayList2[1].Valor = tagProperty.Type.ToString();
                            }
                        }
                        else
                        {
                            // statusText holds the first box's value from the previous call. If it
                            // is unchanged, bracket validation is skipped but UpdateTag still
                            // runs.
                            if (editTags[0].Valor != statusText)
                            {
                                if (CheckOpenAndCloseArrayCount(((RowStruct)selNode.Node.Tag).tagName))
                                {
                                    if (tree.VerifyChildren(selNode.Node))
                                    {
                                        editTags[0].Valor = "";
                                    }
                                }
                                else
                                {
                                    tree.CleanNodeWithError(selNode.Node);
                                    nodeFilhosList = selNode.Node.Children.GetEnumerator();
                                    try
                                    {
                                        while (nodeFilhosList.MoveNext())
                                        {
                                            nodeFilho = nodeFilhosList.Current;
                                            tree.RemoveChildren(nodeFilho);
                                            tree.Rows.Remove(nodeFilho);
                                        }
                                    }
                                    finally
                                    {
                                        if (nodeFilhosList != null) nodeFilhosList.Dispose();
                                    }
                                    selNode.Node.Children.Clear();
                                    WPFHelper.FindVisualChild<RowExpander>(selNode).Visibility = Visibility.Hidden;
                                    for (innerForCount = 1; innerForCount < editTags.Count; innerForCount = innerForCount + 1)
                                    {
                                        editTags[innerForCount].Valor = "";
                                        editTags[innerForCount].TextBox.Text = "";
                                    }
                                }
                            }
                            UpdateTag(tree.SelectedIndex - 1);
                        }

                        // Whatever the sub-branch did, a member path row always ends with its
                        // children removed from both the node and the tree rows.
                        nodeFilhosList = selNode.Node.Children.GetEnumerator();
                        try
                        {
                            while (nodeFilhosList.MoveNext())
                            {
                                nodeFilho = nodeFilhosList.Current;
                                tree.RemoveChildren(nodeFilho);
                                tree.Rows.Remove(nodeFilho);
                            }
                        }
                        finally
                        {
                            if (nodeFilhosList != null) nodeFilhosList.Dispose();
                        }
                        selNode.Node.Children.Clear();
                    }
                    else
                    {
                        // Plain names get the same validation as member paths, but their children
                        // are kept when the brackets balance.
                        if (editTags[0].Valor != statusText)
                        {
                            if (CheckOpenAndCloseArrayCount(((RowStruct)selNode.Node.Tag).tagName))
                            {
                                if (tree.VerifyChildren(selNode.Node))
                                {
                                    editTags[0].Valor = "";
                                }
                            }
                            else
                            {
                                tree.CleanNodeWithError(selNode.Node);
                                nodeFilhosList = selNode.Node.Children.GetEnumerator();
                                try
                                {
                                    while (nodeFilhosList.MoveNext())
                                    {
                                        nodeFilho = nodeFilhosList.Current;
                                        tree.RemoveChildren(nodeFilho);
                                        tree.Rows.Remove(nodeFilho);
                                    }
                                }
                                finally
                                {
                                    if (nodeFilhosList != null) nodeFilhosList.Dispose();
                                }
                                selNode.Node.Children.Clear();
                                WPFHelper.FindVisualChild<RowExpander>(selNode).Visibility = Visibility.Hidden;
                                for (innerForCount = 1; innerForCount < editTags.Count; innerForCount = innerForCount + 1)
                                {
                                    editTags[innerForCount].Valor = "";
                                    editTags[innerForCount].TextBox.Text = "";
                                }
                            }
                        }
                        UpdateTag(tree.SelectedIndex - 1);
                    }
                }
                catch (Exception e)
                {
                    RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Viewer, "Data Watcher (TextBox) Value changed -- ", e);
                }

                // Runs after both the successful and the logged-failure paths, following any
                // change made to cbShowHideSystemTags above.
                SyncSystemTagsToggle();
                tree.RefreshItens();
            }

            // Runs whenever the method gets this far, even when the name checks skipped the
            // lookup. The member-path and plain-name branches compare the next call's first text
            // box against this value.
            statusText = editTags[0].Valor;
        }
    }
}
