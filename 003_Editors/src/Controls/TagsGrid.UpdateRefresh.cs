/*
 * Keeps the tag grid's rows in step with the tag managers and with pasted values. UpdateGroupName
 * moves every listed tag to a new communication group and saves its manager. UpdateGrid drops the
 * row matching a changed tag. RefreshTGrid rebuilds the list from gridGroup and gridServer and
 * warns about tags that disappeared. RefreshGrid fires the static RefreshEvent. AddNewItem pushes
 * a value through a cell's edit and commit cycle, setting itemOldValue beforehand and consulting
 * pastedEmptyRow afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using Kernel.Helpers;
using Kernel.Tag;
using DataGridCell = System.Windows.Controls.DataGridCell;
using DataGridColumn = System.Windows.Controls.DataGridColumn;
using MessageBox = System.Windows.MessageBox;
using Visual = System.Windows.Media.Visual;
using WPFHelpers;
using Kernel.Messages;
using Logger = Kernel.Helpers.Logger;
using ConfigSuite.Internationalization;

namespace Editors.Controls
{
    public partial class TagsGrid : WPFHelpers.Controls.DataGridFix
    {
        /// <summary>
        /// Only the group part of each URI changes; Server and Item are copied from the tag's
        /// current URI into one CommURI object reused for every row.
        /// </summary>
        public void UpdateGroupName(string groupName)
        {
            //REBUILD COMMURIS
            CommURI comm = new CommURI("");
            GeneralTagEnumerator iterator = null;

            for (int i = 0; i < oTagsList.Count; i++)
            {
                // The "@" prefix is added before parsing; when MoveNext finds nothing the row is
                // skipped but the enumerator is still disposed.
                iterator = new GeneralTagEnumerator("@" + oTagsList[i].Tag, null);
                if (iterator.MoveNext())
                {
                    TagManager tm = TagManager.GetManagerFromTagName(iterator.Current.MainTag);
                    if (tm == null)
                    {
                        // Leaves the whole method at once, so rows after this one keep their old
                        // group and the cleanup below is not reached.
                        return;
                    }
                    Kernel.Tag.ITag tag = tm.GetTag(oTagsList[i].Tag, false);
                    comm.Server = tag.CommUri.Server;
                    comm.Group = groupName;
                    comm.Item = tag.CommUri.Item;
                    tag.Comm.Value = comm.Uri;
                    // Saves once per row, so a manager owning several listed tags is saved several
                    // times.
                    tm.Save();
                }
                iterator.Dispose();
                iterator = null;
            }
            if (iterator != null)
            {
                iterator.Dispose();
                iterator = null;
            }
            if (comm != null)
            {
                ((IDisposable)comm).Dispose();
                comm = null;
            }
        }

        public void UpdateGrid(Kernel.Tag.ITag tag, string oldGroup)
        {
            // ignoreUpdates lets callers suppress removals, for example while they change tags
            // themselves.
            if (ignoreUpdates) return;
            if (tag == null) return;
            GeneralTagEnumerator iterator = new GeneralTagEnumerator("@" + tag.Name.ValueString, null);
            if (iterator.MoveNext())
            {
                for (int i = 0; i < oTagsList.Count; i++)
                {
                    // CompareTo is a culture-sensitive, case-sensitive comparison, and only the
                    // first matching row is removed before the loop stops.
                    if (oTagsList[i].Tag.CompareTo(iterator.Current.TagName) == 0)
                    {
                        oTagsList.RemoveAt(i);
                        Items.Refresh();
                        break;
                    }
                }
            }
            iterator.Dispose();
            iterator = null;
        }

        public void RefreshTGrid()
        {
            // Returns without rebuilding when no handler is attached, or while a cell edit or
            // paste is in progress, so items under edit are not replaced.
            if (RefreshEvent == null)
            {
                return;
            }
            if (IsEditingCell)
            {
                return;
            }
            if (IsPasting)
            {
                return;
            }
            List<string> previousTags = new List<string>();
            foreach (TagsListItem item in oTagsList)
            {
                if (!String.IsNullOrEmpty(item.Tag))
                {
                    // Normalises names before the rebuild, e.g. " @Pump1 " becomes "Pump1".
                    previousTags.Add(item.Tag.Replace('@'.ToString(), "").Trim());
                }
            }
            InitializeTagsGrid(gridGroup, gridServer);
            Items.Refresh();
            foreach (string previousTag in previousTags)
            {
                string upperTag = previousTag.ToUpper();
                // Matching ignores case, so a previous "pump1" is still found as "@PUMP1" and
                // produces no warning.
                if (oTagsList.ToList().Find(t => t.Tag != null && t.Tag.Replace('@'.ToString(), "").Trim().ToUpper() == upperTag) == null)
                {
                    // The warning puts the "@" back on the name and also passes the group as
                    // message data.
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, new MessageData(string.Format(StringTable.DriverView_TagHasBeenRemoved, "@" + previousTag, gridGroup), gridGroup));
                }
            }
        }

        public static void RefreshGrid()
        {
            // RefreshEvent is static, so this notifies every handler attached to it, whichever
            // grid attached it.
            if (RefreshEvent != null)
            {
                RefreshEvent();
            }
        }
        public void OnInsertNewTag(Object oTag)
        {
            if (insertNewTagEvent != null)
            {
                insertNewTagEvent(oTag);
            }
        }

        private bool AddNewItem(TagsGrid grid, int rowIndex, int colindex, string value)
        {
            // An empty value is rejected before any cell is touched.
            if (String.IsNullOrEmpty(value))
            {
                return false;
            }
            // Forcing the template and layout builds the visual tree so GetCell can locate a cell
            // that may not be realised yet.
            grid.ApplyTemplate();
            grid.UpdateLayout();
            DataGridCell cell = DataGridHelper.GetCell(grid, rowIndex, colindex);
            if (cell != null)
            {
                cell.IsEditing = true;
                ContentPresenter cp = cell.Content as ContentPresenter;
                cp.ApplyTemplate();
                cp.UpdateLayout();
                if (cp.Content is TagsListItem)
                {
                    // The row's previous tag and item are recorded before the edit, for use by the
                    // commit that follows.
                    itemOldValue.Tag = ((TagsListItem)cp.Content).Tag;
                    itemOldValue.Item = ((TagsListItem)cp.Content).Item;
                }
                else
                {
                    // A cell with no TagsListItem (such as the new-item row) gets a fresh item
                    // appended to oTagsList, and its old values are recorded as blank.
                    cp.Content = new TagsListItem();
                    oTagsList.Add(cp.Content as TagsListItem);
                    itemOldValue.Tag = "";
                    itemOldValue.Item = "";
                }
                // Column 0 writes through the tag picker, column 1 through the text box; any other
                // column gets no value.
                if (colindex == 0)
                {
                    TagPicker tp = WPFHelpers.WPFHelper.FindVisualChild<TagPicker>(cp);
                    if (tp != null)
                    {
                        ((TagsListItem)cp.Content).Tag = value;
                        // IsPasting is set on the picker before NameTag so the picker knows the
                        // name comes from a paste.
                        tp.IsPasting = true;
                        tp.NameTag = value;
                    }
                }
                else if (colindex == 1)
                {
                    var textBox = WPFHelpers.WPFHelper.FindVisualChild<WPFHelpers.Controls.PhiTextBox>(cp);
                    if (textBox != null)
                    {
                        textBox.Focus();
                        textBox.Valor = value;
                    }
                }
                cell.IsEditing = false;
                DataGridRow row = DataGridHelper.GetRow(grid, rowIndex);
                // The commit is raised directly, as if the user had finished editing the cell.
                grid.OnCellEditEnding(new DataGridCellEditEndingEventArgs(cell.Column, row, cp, DataGridEditAction.Commit));
                // A pasted empty row that ends with no item and had no old tag is taken out of the
                // list again.
                if (pastedEmptyRow && ((TagsListItem)cp.Content).Item == "" && itemOldValue.Tag == "")
                {
                    oTagsList.Remove(cp.Content as TagsListItem);
                }
                else
                {
                    pastedEmptyRow = false;
                }
            }
            // Runs whether or not the cell was found.
            TryAddNewItem();
            // Returns true while pastedEmptyRow stays set, otherwise whatever skipPastedRow holds.
            if (!pastedEmptyRow)
            {
                return skipPastedRow;
            }
            return true;
        }
    }
}
