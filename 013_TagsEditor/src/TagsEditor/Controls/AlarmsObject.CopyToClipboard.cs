/*
 * Copies the selected cells of the tags grid to the clipboard as HTML, plain text, Unicode text
 * and CSV. The selected cells are first reduced to one column range per alarm row. Each range is
 * turned into row clipboard arguments whose cells are filled with alarm values. The formatted rows
 * are appended for each format, and all formats are then placed on the clipboard together.
 */
using Editors.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged
    {
        private void CopySelectedCells()
        {
            PutGridDataOnClipboard(gridTags);
        }

        /// <summary>
        /// Adds one clipboard cell per display index from start to end inclusive, so a range of 1
        /// to 3 yields three cells. A row whose item is not a TagAlarmItem still gets its cells,
        /// with null content, so the cell count always equals the column span.
        /// </summary>
        protected void OnCopyingRowClipboardContent(DataGridRowClipboardEventArgs args)
        {
            WPFHelpers.Controls.DataGridFix dataGrid = gridTags;
            if (dataGrid == null)
                return;

            int startColumn = args.StartColumnDisplayIndex;
            for (int columnIndex = startColumn; columnIndex <= args.EndColumnDisplayIndex; columnIndex++)
            {
                var column = dataGrid.ColumnFromDisplayIndex(columnIndex);
          
                var item = args.Item as TagAlarmItem;
                object cellContent = null;
                if (item != null)
                {
                    cellContent = GetAlarmValue(item, columnIndex);
                }
              
                args.ClipboardRowContent.Add(new DataGridClipboardCellContent(args.Item, column, cellContent));
            }

        }
        /// <summary>
        /// Maps each alarm's RowIndex to a pair of display indexes: the column of the first
        /// selected cell seen for that row and the column of the last one seen. For cells in row 4
        /// at columns 2 and then 5, the result maps 4 to (2, 5). Cells whose item is not a
        /// TagAlarmItem or whose RowIndex is negative are skipped, and an empty selection gives an
        /// empty map.
        /// </summary>
        private Dictionary<int, KeyValuePair<int, int>> GetSelectedColumnRanges(DataGrid dataGrid)
        {
            var result = new Dictionary<int, KeyValuePair<int, int>>();
            if (dataGrid.SelectedCells.Count > 0)
            {
                foreach (var selectedCell in dataGrid.SelectedCells)
                {
                    var rowIndex = -1;
                    var tagAlarm = selectedCell.Item as TagAlarmItem;
                    if (tagAlarm != null)
                    {
                        rowIndex = tagAlarm.RowIndex;
                        if (rowIndex >= 0)
                        {
                            var columnIndex = selectedCell.Column.DisplayIndex;

                            if (result.ContainsKey(rowIndex))
                            {
                                KeyValuePair<int, int> indexRange = result[rowIndex];
                                // Keeps the first column as the start and replaces the end with
                                // this cell's column.
                                indexRange = new KeyValuePair<int, int>(indexRange.Key, columnIndex);
                                result[rowIndex] = indexRange;
                            }
                            else
                            {
                                KeyValuePair<int, int> indexRange = new KeyValuePair<int, int>(columnIndex, columnIndex);
                                result.Add(rowIndex, indexRange);
                            }
                        }
                    }
                }
            }
            return result;
        }

        private void PutGridDataOnClipboard(DataGrid dataGrid)
        {
            var supportedFormats = new Collection<string>(new string[]
            {
                DataFormats.Html,
                DataFormats.Text,
                DataFormats.UnicodeText,
                DataFormats.CommaSeparatedValue
            });

            // prepare a text buffer for all items separated per format
            var clipboardContent = new Dictionary<string, StringBuilder>(supportedFormats.Count);
            // Each format gets its own builder, so every row can be appended to all of them in one
            // pass.
            foreach (var supportedFormat in supportedFormats)
            {
                clipboardContent[supportedFormat] = new StringBuilder();
            }

            var selectedCells = GetSelectedColumnRanges(dataGrid);
            // With no usable selection, nothing is placed on the clipboard and its previous
            // content stays.
            if (selectedCells.Count > 0)
            {
                foreach (var selectedCell in selectedCells)
                {
                    KeyValuePair<int, int> indexRange = selectedCell.Value;
                    int primaryColumnIndex = indexRange.Key;
                    int columnIndex = indexRange.Value;
                    // The key is the alarm's RowIndex and picks the item from Items, while the
                    // stored pair supplies the start and end columns.
                    var args = new DataGridRowClipboardEventArgs(Items[selectedCell.Key], primaryColumnIndex, columnIndex, false);
                    // This fills ClipboardRowContent, which FormatClipboardCellValues reads below,
                    // so it must run first.
                    OnCopyingRowClipboardContent(args);

                    foreach (var supportedFormat in supportedFormats)
                    {
                        clipboardContent[supportedFormat].Append(args.FormatClipboardCellValues(supportedFormat));
                    }
                }

                ClipboardHelper.GetClipboardContentForHtml(clipboardContent[DataFormats.Html]);

                // Any exception while building or setting the data object is swallowed, so the
                // copy simply does not take place.
                try
                {
                    DataObject dataObject = new DataObject();
                    foreach (var supportedFormat in supportedFormats)
                    {
                        // Passing true lets the data object also offer each string in formats it
                        // can be converted to.
                        dataObject.SetData(supportedFormat, clipboardContent[supportedFormat].ToString(), true);
                    }
                    Clipboard.SetDataObject(dataObject);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
