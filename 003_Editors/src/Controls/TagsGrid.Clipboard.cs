using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using WPFHelpers.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// Interaction logic for TagsGrid.xaml
    /// </summary>
    public partial class TagsGrid : DataGridFix, IDisposable
    {
        #region // "Copy paste"



        private void CopySelectedCellsToClipboard(DataGrid dataGrid)
        {
            // The same row content is written in all four formats so that each target program can
            // pick the one it reads.
            Collection<string> formats = new Collection<string>(new string[] { DataFormats.Html, DataFormats.Text, DataFormats.UnicodeText, DataFormats.CommaSeparatedValue });

            // Store something for all the cells
            Dictionary<string, StringBuilder> clipboardText = new Dictionary<string, StringBuilder>(formats.Count);
            foreach (var format in formats)
                clipboardText[format] = new StringBuilder();

            int startFillRow;
            int startFillColumn;
            int endFillRow;
            int endFillColumn;
            if (!CalculateRectangle(dataGrid, out startFillColumn, out endFillColumn, out startFillRow, out endFillRow))
                return;

            for (int row = startFillRow; row <= endFillRow; row++)
            {
                // Each row's cells from startFillColumn to endFillColumn are gathered by the
                // override below, then formatted once per clipboard format.
                var rowContent = new DataGridRowClipboardEventArgs(Items[row] as TagsListItem, startFillColumn, endFillColumn, false);
                OnCopyingRowClipboardContent(rowContent);
                foreach (string format in formats)
                    clipboardText[format].Append(rowContent.FormatClipboardCellValues(format));
            }

            // The HTML text gets its clipboard header from the helper before it is placed on the
            // clipboard.
            ClipboardHelper.GetClipboardContentForHtml(clipboardText[DataFormats.Html]);
            try
            {
                DataObject dataObject = new DataObject();
                foreach (string format in formats)
                {
                    // Passing true for the last argument lets the data be converted to other
                    // compatible formats.
                    dataObject.SetData(format, clipboardText[format].ToString(), true);
                }
                // Clipboard access can fail when another process holds the clipboard; the catch
                // below drops the copy instead of crashing.
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception)
            {
                //We couldn't get the clipboard for our dataObject. This can happen when a COMException is thrown by OpenClipboard...
            }
        }
        /// <summary>
        /// When copying a row, we want to copy the Tag and Item cells, which aren't exactly
        /// "columns" in the usual sense, so this overrides the default which just copies the
        /// bound columns.
        /// </summary>
        /// <param name="args"></param>
        protected override void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
            for (int i = args.StartColumnDisplayIndex; i <= args.EndColumnDisplayIndex; i++)
            {
                // Display index 0 holds the Tag and 1 holds the Item; any other column is copied
                // with a null value.
                if (i == 0)
                    args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, ColumnFromDisplayIndex(i), (args.Item is TagsListItem) ? ((TagsListItem)args.Item).Tag : ""));
                else if (i == 1)
                    args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, ColumnFromDisplayIndex(i), (args.Item is TagsListItem) ? ((TagsListItem)args.Item).Item : ""));
                else
                    args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, ColumnFromDisplayIndex(i), null));
            }
        }
        private bool CalculateRectangle(DataGrid dataGrid, out int minCol, out int maxCol, out int minRow, out int maxRow)
        {
            minCol = 0;
            maxCol = 1;
            minRow = -1;
            maxRow = -1;
            if (dataGrid.SelectedCells.Count > 0)
            {
                //There's no "SelectedRows" dependency property so we have to get creative to determine the min and max...
                ItemCollection rows = Items;
                int maxRowIndex;
                int minRowIndex;
                minRowIndex = rows.IndexOf((TagsListItem)dataGrid.SelectedCells[0].Item);
                maxRowIndex = rows.IndexOf((TagsListItem)dataGrid.SelectedCells[dataGrid.SelectedCells.Count - 1].Item);
                minRow = minRowIndex;
                minCol = dataGrid.SelectedCells[0].Column.DisplayIndex;
                DataGridCellInfo lastCell = dataGrid.SelectedCells[dataGrid.SelectedCells.Count - 1];
                // A last selected row whose Tag and Item are both null is the empty trailing row,
                // so the copy stops one row above it.
                if (((TagsListItem)lastCell.Item).Tag == null && ((TagsListItem)lastCell.Item).Item == null)
                {
                    maxRow = maxRowIndex - 1;
                }
                else
                {
                    maxRow = maxRowIndex;
                }
                maxCol = lastCell.Column.DisplayIndex;
                //(deal with sorting...)
                if (minRow > maxRow)
                {
                    int swap = minRow;
                    minRow = maxRow;
                    maxRow = swap;
                }
            }
            // Returns false when nothing is selected, or when the only selected row is the empty
            // trailing one at index 0, which leaves maxRow at -1.
            if (minRow == -1)
                return false;
            return maxRow != -1;
        }
        #endregion

        private void PasteRow(TagsGrid grid, int rowIndex, string rowText)
        {
            IsPasting = true;
            // Values are split on tabs, one per column; a row text without a tab gives a single
            // value, so an empty second field is added for cells[1].
            List<string> cells = rowText.Split('\t').ToList();
            if (cells.Count < 2)
                cells.Add("");
            // A row whose first two values are empty is not pasted; the flag is set and both
            // columns are left as they were.
            if (string.IsNullOrEmpty(cells[0]) && string.IsNullOrEmpty(cells[1]))
            {
                pastedEmptyRow = true;
                return;
            }
            // If the call returns true for the Tag column, the Item column is not written.
            if (AddNewItem(grid, rowIndex, 0, cells[0]))
            {
                skipPastedRow = false;
                return;
            }
            AddNewItem(grid, rowIndex, 1, cells[1]);
        }

        public bool IsPasting
        {
            get
            {
                return isPasting;
            }
            set
            {
                isPasting = value;
            }
        }
    }
}
