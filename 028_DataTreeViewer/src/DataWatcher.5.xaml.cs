/*
 * Keeps a tag-watching tree filled with rows and their live properties, and reports whether a
 * process named "RunTime" is alive. ReloadTags and OnFilterChanged each build a list of
 * DataWatcherItem entries, call RefreshRowEvents and pass the list to BuildTagTree. BuildTagTree
 * merges the entries by upper-cased name in sorted order and fetches their Value, TimeStamp and
 * Quality properties in one grouped call. It also adds dynamic vector size properties and appends
 * every entry as a child of the tree's last row. The static runtimeProcess field is shared between
 * calls and is replaced only while syncLock is held.
 */
using Kernel.Helpers;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using System.Windows.Controls;

namespace DataTreeViewer
{
    public partial class DataWatcher : UserControl, Kernel.Tag.IEventHandler
    {
        /// <summary>
        /// Uses double-checked locking: the first test skips the lock while the cached process is
        /// still alive, and only a dead or missing process leads to a lookup by name.
        /// </summary>
        private static bool IsRuntimeRunning()
        {
            bool lockTaken = false;

            if (runtimeProcess == null || runtimeProcess.HasExited)
            {
                try
                {
                    // lockTaken is set only once the lock is really held, so the finally block
                    // never exits a lock this thread does not own.
                    System.Threading.Monitor.Enter(syncLock, ref lockTaken);

                    // Tested again inside the lock because another thread may have replaced the
                    // process between the first test and acquiring the lock.
                    if (runtimeProcess == null || runtimeProcess.HasExited)
                    {

                        Process[] processes = Process.GetProcessesByName("RunTime");

                        if (processes != null && processes.Length != 0)
                        {
                            // When several processes share the name, the first one in the returned
                            // array is cached.
                            runtimeProcess = processes[0];
                        }
                        else
                        {
                            runtimeProcess = null;
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        System.Threading.Monitor.Exit(syncLock);
                    }
                }
            }

            // Read outside the lock, so a process that exits right after being cached gives false
            // here and is looked up again on the next call.
            return runtimeProcess != null && !runtimeProcess.HasExited;

        }

        private void ReloadTags()
        {

            List<string> tagsToSubscribe = null;
            // An empty tree returns at once, which also keeps Rows.Last() and the last-row lookup
            // in BuildTagTree from running on no rows.
            if (tree.Rows.Count == 0)
            {
                return;
            }
            else
            {
                // The names of the rows are collected for any row count, one row included.
                tagsToSubscribe = new List<string>();
            }

            IEnumerator<Aga.Controls.Tree.TreeNode> iEnumerator = tree.Rows.GetEnumerator();

            try
            {
                while (iEnumerator.MoveNext())
                {
                    string tagName;
                    RowStruct rowCurrent = (RowStruct)iEnumerator.Current.Tag;

                    // Only top-level rows that carry a tag name add to the list; child rows and
                    // unnamed rows are skipped.
                    if (!rowCurrent.IsZeroLevel || string.IsNullOrEmpty(rowCurrent.tagName))
                    {
                        continue;
                    }

                    tagName = rowCurrent.tagName;

                    tagsToSubscribe.Add(tagName);
                }
            }
            finally
            {
                // The enumerator is disposed in finally, as a foreach loop would do.
                iEnumerator.Dispose();
            }

            // Row events are refreshed before the new rows are built, the same order
            // OnFilterChanged uses.
            RefreshRowEvents();

            List<Kernel.Helpers.DataWatcherItem> lstToSub = Kernel.Tag.ViewerTagManager.LoadAllTagsDataWatcher(true, false, tagsToSubscribe);
            BuildTagTree(lstToSub);

            tree.RefreshItens();

            // Leaves the view scrolled to the final row after the rebuild.
            tree.ScrollIntoView(tree.Rows.Last());
        }

        private void OnFilterChanged(object o, RoutedEventArgs t)
        {
            bool checkValue;
            // The null-conditional gives null when the checkbox does not exist, and that case
            // becomes false below.
            bool? isChecked = cbShowHideSystemTags?.IsChecked;

            if (isChecked.HasValue)
            {
                checkValue = cbShowHideSystemTags.IsChecked.Value;
            }
            else
            {
                checkValue = false;
            }

            // Loads tags using the checkbox state and no name list, so the load is not limited to
            // particular names.
            List<Kernel.Helpers.DataWatcherItem> lstSub = Kernel.Tag.ViewerTagManager.LoadAllTagsDataWatcher(checkValue, true, null);

            // When the box is checked, items named in ViewerSystemTags are removed; for example,
            // items {A, B} with system tags {B} leave {A}.
            if (checkValue && lstSub != null && lstSub.Count > 0)
            {
                var systemTags = Kernel.Tag.TagManager.ViewerSystemTags;

                if (systemTags != null && systemTags.Count > 0)
                {
                    lstSub = lstSub.Where(x => !systemTags.Contains(x.TagName)).ToList();
                }
            }

            // An active filter keeps its own name list; an empty filter text drops that list and
            // falls through to a full rebuild, while a non-empty one refills the list and lets
            // FilterTags build the view instead.
            if (allTagNames != null)
            {
                if (string.IsNullOrEmpty(ptbFilter.Valor))
                {
                    allTagNames = null;
                }
                else
                {
                    // The filter's name list is cleared and refilled so it matches this load;
                    // items with empty names are left out.
                    allTagNames.Clear();

                    if (lstSub != null)
                    {
                        foreach (DataWatcherItem dwi in lstSub)
                        {
                            if (!string.IsNullOrEmpty(dwi.TagName))
                                allTagNames.Add(dwi.TagName);
                        }
                    }

                    FilterTags(ptbFilter.Valor);
                    // Returning here skips RefreshRowEvents and BuildTagTree, because FilterTags
                    // builds the view from the refilled names.
                    return;
                }
            }

            RefreshRowEvents();

            // Writing checkValue back turns an indeterminate (null) checkbox state into unchecked.
            cbShowHideSystemTags.IsChecked = checkValue;

            BuildTagTree(lstSub);
        }

        private void BuildTagTree(List<Kernel.Helpers.DataWatcherItem> lst)
        {
            // A null list adds nothing and leaves the tree unchanged.
            if (lst == null)
            {
                return;
            }

            // Entries are keyed by upper-cased name, so rows come out in the default string order
            // of those keys.
            SortedDictionary<string, Kernel.Helpers.DataWatcherItemRT> sorted = new SortedDictionary<string, Kernel.Helpers.DataWatcherItemRT>();

            List<string> tagsToSub = new List<string>();

            foreach (Kernel.Helpers.DataWatcherItem dwi in lst)
            {
                String sKey = dwi.TagName;
                Kernel.Helpers.DataWatcherItemRT dwItem = new Kernel.Helpers.DataWatcherItemRT(dwi);

                if (dwi.RowType == Kernel.Tag.RowStructType.tagDefault)
                {
                    // Each default row asks for three properties, each keyed as the name, a
                    // semicolon and the integer of a PropArrayNames member, for example "Motor;"
                    // followed by the number of Quality.
                    tagsToSub.Add(sKey + ";" + (int)Kernel.Tag.PropArrayNames.Quality);
                    tagsToSub.Add(sKey + ";" + (int)Kernel.Tag.PropArrayNames.TimeStamp);
                    tagsToSub.Add(sKey + ";" + (int)Kernel.Tag.PropArrayNames.Value);
                    
                }
                else if(dwi.RowType == RowStructType.Command)
                {

                    string sv;
                    // A command name is split at its last dot: for "Tank.Value" the text "Value"
                    // is parsed as the property and "Tank" is the tag. A name with no dot gives an
                    // empty string, which the parse rejects, so the row gets no value.
                    if (!sKey.Contains('.'))
                        sv = "";
                    else
                        sv = sKey.Substring(sKey.LastIndexOf('.') + 1, sKey.Length - (sKey.LastIndexOf('.') + 1));

                    // The non-generic Enum.TryParse also accepts numeric text, so a suffix such as
                    // "3" yields the member with value 3.
                    if (Enum.TryParse(typeof(Kernel.Tag.PropArrayNames), sv, out object result))
                    {
                        if (result is Kernel.Tag.PropArrayNames vec)
                        {
                            PropArrayNames pan = vec;
                            int indexPan = (int)pan;
                            ITagProperty itp = Kernel.Tag.ViewerTagManager.GetTagProperty(sKey.Contains('.') ? sKey.Substring(0, sKey.LastIndexOf('.')) : "", indexPan, false);
                            if (itp != null)
                            {
                                dwItem.TagValue = itp; 
                            }
                        }
                    }
                }
                else
                {
                    // Other rows show "{ index, type }", or "{ type }" when the index is empty;
                    // Index "0..9" with Type "INT" becomes "{ 0..9, INT }".
                    string plc_dt = dwi.Index;
                    if(!string.IsNullOrEmpty(plc_dt))
                    {
                        plc_dt += ", ";
                    }
                    plc_dt  += dwi.Type;
                    plc_dt = "{ " + plc_dt + " }";
                    dwItem.Index = plc_dt;
                }

                // Names differing only in case share one key, and the later entry replaces the
                // earlier one.
                sorted[sKey.ToUpper()] = dwItem;
            }

            // Results are matched back by upper-cased name, and the property's Index picks the
            // slot it fills; any other index is ignored.
            Dictionary<TagKey, ITagProperty> grp_subscription = ViewerTagManager.GetTagsProperties(tagsToSub);

            if (grp_subscription != null)
            {
                foreach (KeyValuePair<TagKey, Kernel.Tag.ITagProperty> kvp in grp_subscription)
                {
                    String sKey = kvp.Key.Name;
                    if (sKey != null)
                    {
                        if (sorted.TryGetValue(sKey.ToUpper(), out var dwItem))
                        {
                            Kernel.Tag.ITagProperty tagProperty = kvp.Value;

                            switch ((PropArrayNames)tagProperty.Index)
                            {
                                case PropArrayNames.Value:
                                    dwItem.TagValue = tagProperty;
                                    break;
                                case PropArrayNames.TimeStamp:
                                    dwItem.TagTimestamp = tagProperty;
                                    break;
                                case PropArrayNames.Quality:
                                    dwItem.TagQuality = tagProperty;
                                    break;
                            }

                        }
                    }
                }
            }

            // Dynamic vector size properties are matched by tag name, and only the first one found
            // for an entry is kept.
            List<ITagProperty> grp_size_subscription = ViewerTagManager.SubscribeDynamicVectorsSizes(true, false);
            if (grp_size_subscription != null)
            {
                foreach (Kernel.Tag.ITagProperty subscribedProp in grp_size_subscription)
                {
                    if (subscribedProp.Tag is ServiceCommonTypes.Tags.TagKey sub_tagKey)
                    {

                        String sKey = sub_tagKey.Name;
                        if (sKey != null)
                        {
                            if (sorted.TryGetValue(sKey.ToUpper(), out var dwItem))
                            {
                                if (dwItem.TagSize1 == null)
                                    dwItem.TagSize1 = subscribedProp;
                            }
                        }
                    }
                }
            }

            foreach (DataWatcherItemRT dwitem in sorted.Values)
            {
                // The current last row is read again on each pass, and it becomes the parent of
                // the new child.
                Aga.Controls.Tree.TreeNode tn = tree.Rows[tree.Rows.Count - 1];
                // The row kind is chosen by which properties were found: all three make a default
                // row, and a command value makes a command row with blank quality and timestamp. A
                // size property makes a size row, and anything else becomes a plain row.
                if (dwitem.TagValue != null && dwitem.TagQuality != null && dwitem.TagTimestamp != null)
                {
                    if (tree.AddChildren(tn, dwitem.TagName, dwitem.TagValue, (int)Kernel.Tag.RowStructType.tagDefault,
                            dwitem.TagValue.Type.ToString(), dwitem.TagValue.ValueString, dwitem.TagQuality.ValueString,
                            dwitem.TagTimestamp.ValueString).Tag is RowStruct rsRow)
                    {
                        SubscribeRowTags(rsRow, dwitem);
                    }
                }
                else if (dwitem.TagValue != null && dwitem.RowType == Kernel.Tag.RowStructType.Command)
                {
                    if (tree.AddChildren(tn, dwitem.TagName, dwitem.TagValue, (int)Kernel.Tag.RowStructType.Command,
                            dwitem.TagValue.Type.ToString(), dwitem.TagValue.ValueString, "",
                            "").Tag is RowStruct rsRow)
                    {
                        SubscribeRowTags(rsRow, dwitem);
                    }
                }
                else if (dwitem.TagSize1 != null)
                {
                    if (tree.AddChildren(tn, dwitem.TagName, dwitem.TagSize1, (int)dwitem.RowType, dwitem.Type, dwitem.Index, "",
                            "").Tag is RowStruct rsRow)
                    {
                        SubscribeSizeTag(rsRow, dwitem);
                    }
                }
                else
                {
                    // This row has no property and so no subscription.
                    tree.AddChildren(tn, dwitem.TagName, null, (int)dwitem.RowType, dwitem.Type, dwitem.Index, "",
                            "");
                }
            }
        }
    }
}
