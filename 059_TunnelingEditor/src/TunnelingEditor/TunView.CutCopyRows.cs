/*
 * Cuts, copies and deletes the selected tunnel rows of the grid. Copy turns the selected cells
 * into a row range and a column span, fills each row's clipboard cells from an item's TagLeft,
 * Direction and TagRight, and puts HTML, text, Unicode text and CSV versions of the same rows on
 * the clipboard together. Delete gathers the selected items, skips the grid's last row, and
 * removes them from the document inside one compound undo step. It then renumbers the rows and
 * refreshes the info display.
 */
using Editors.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TunnelingEditor
{
    public partial class TunView : ScrollViewer
    {
        private void CutSelectedRows(DataGrid e)
        {
            // Copy has to run first, because the delete that follows removes the rows the copy
            // reads.
            this.CopySelectedRows(e);
            this.DeleteSelectedRows(e);
        }

        private void RemoveSelectedItems(DataGrid e)
        {
            List<TunItem> range = new List<TunItem>();
            foreach (object selectedItem in e.SelectedItems)
            {
                if (!(selectedItem is TunItem))
                {
                    continue;
                }
                // An item at the grid's final index is skipped, so that row stays even when it is
                // selected.
                if (this.dgTunItem.Items.IndexOf(selectedItem) >= this.dgTunItem.Items.Count - 1)
                {
                    continue;
                }
                range.Add(selectedItem as TunItem);
            }
            this.RemoveItemsWithUndo(range);
            this.UpdateInfo(false);
        }

        private void DeleteSelectedRows(DataGrid e)
        {
            if (e.SelectedItems.Count > 0)
            {
                this.RemoveSelectedItems(e);
            }
        }

        private void RemoveItemsWithUndo(List<TunItem> itemsToRemove)
        {
            // The compound step makes all the removals and the renumbering undo as one action, so
            // BeginCompoundDo and EndCompoundDo must stay paired.
            this.undoHistory.BeginCompoundDo();
            foreach (TunItem itemToRemove in itemsToRemove)
            {
                // Each item is looked up by reference when it is removed, because earlier removals
                // shift the indices.
                this.tunDocument.Items.RemoveAt(this.tunDocument.Items.IndexOf(itemToRemove));
            }
            // Rows are renumbered once, after every removal is done.
            this.AssignItemRows();
            this.undoHistory.EndCompoundDo();
        }

        private void CopySelectedRows(DataGrid e)
        {
            Collection<string> formats = new Collection<string>(new string[]
            {
                DataFormats.Html,
                DataFormats.Text,
                DataFormats.UnicodeText,
                DataFormats.CommaSeparatedValue
            });
            // Each format gets one builder, which collects every copied row in that format.
            Dictionary<string, StringBuilder> builders = new Dictionary<string, StringBuilder>(formats.Count);
            foreach (string format in formats)
            {
                builders[format] = new StringBuilder();
            }
            int xLeft, xRight, yLeft, yRight;
            // With no selected cells, nothing is copied and the clipboard is left unchanged.
            if (!this.TryGetSelectedRowRange(e, out xLeft, out xRight, out yLeft, out yRight))
            {
                return;
            }
            for (int row = yLeft; row <= yRight; row++)
            {
                DataGridRowClipboardEventArgs args = new DataGridRowClipboardEventArgs(this.dgTunItem.Items[row] as TunItem, xLeft, xRight, false);
                this.OnCopyingRowClipboardContent(args);
                foreach (string format in formats)
                {
                    // Each format renders the cells that OnCopyingRowClipboardContent just added
                    // for this row.
                    builders[format].Append(args.FormatClipboardCellValues(format));
                }
            }
            ClipboardHelper.GetClipboardContentForHtml(builders[DataFormats.Html]);
            try
            {
                DataObject dataObject = new DataObject();
                foreach (string format in formats)
                {
                    // With autoConvert set to true, readers may ask for formats converted from
                    // these.
                    dataObject.SetData(format, builders[format].ToString(), true);
                }
                // Any exception while building or setting the data object is caught and dropped,
                // so a failed copy shows no error.
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception)
            {
            }
        }

        protected void OnCopyingRowClipboardContent(System.Windows.Controls.DataGridRowClipboardEventArgs args)
        {
            for (var index = args.StartColumnDisplayIndex; index <= args.EndColumnDisplayIndex; ++index) {
                var col = this.dgTunItem.ColumnFromDisplayIndex(index);
                object val = null;
                // Index 0 yields TagLeft, index 1 yields Direction through CopyDirectionValue, and
                // any higher index yields TagRight. A row whose item is not a TunItem yields empty
                // strings.
                val = index == 0 ? (args.Item is TunItem ? ((TunItem)args.Item).TagLeft : "") :
                    index == 1 ? (args.Item is TunItem ? TunItem.CopyDirectionValue(((TunItem)args.Item).Direction) : "") :
                    (args.Item is TunItem ? ((TunItem)args.Item).TagRight : "");
                args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, col, val));
            }
        }

        private bool TryGetSelectedRowRange(DataGrid e,
            out int xLeft, out int xRight, out int yLeft, out int yRight)
        {
            // By default all three fields (0 to 2) are copied, and -1 marks the row range as
            // unset.
            xLeft = 0;
            xRight = 2;
            yLeft = -1;
            yRight = -1;
            if (e.SelectedCells.Count > 0)
            {
                int firstRow = e.Items.IndexOf((TunItem)e.SelectedCells[0].Item);
                int lastRow = e.Items.IndexOf((TunItem)e.SelectedCells[e.SelectedCells.Count - 1].Item);
                yLeft = firstRow;
                // Grid display indices run one above field indices, so display index 1 becomes
                // field 0. Display index 0 leaves xLeft at 0.
                if (e.SelectedCells[0].Column.DisplayIndex > 0)
                {
                    xLeft = e.SelectedCells[0].Column.DisplayIndex - 1;
                }
                TunItem lastItem = (TunItem)e.SelectedCells[e.SelectedCells.Count - 1].Item;
                // A trailing item with no tags and Direction Both is left out. For example, cells
                // selected from row 2 down to an empty row 5 copy rows 2 to 4.
                if (lastItem.TagLeft == null && lastItem.Direction == TunDirection.Both && lastItem.TagRight == null)
                {
                    yRight = lastRow - 1;
                }
                else
                {
                    yRight = lastRow;
                }
                xRight = e.SelectedCells[e.SelectedCells.Count - 1].Column.DisplayIndex - 1;
                // The selection can run backward, so the rows are put in ascending order. An empty
                // item alone at row 0 gives yRight -1, the swap moves that to yLeft, and the
                // method returns false.
                if (yLeft > yRight)
                {
                    int swap = yLeft;
                    yLeft = yRight;
                    yRight = swap;
                }
            }

            return yLeft != -1 && yRight != -1;
        }
    }
}
