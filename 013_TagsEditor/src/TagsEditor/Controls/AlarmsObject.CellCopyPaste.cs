/*
 * Handles copy and paste of alarm grid cells and focusing of a cell's text editor. Copying
 * resolves the selected cells, plus the current cell when it still fits, to row item indexes and
 * column display indexes. It groups them by row and writes them as HTML, tab-separated text,
 * Unicode text and comma-separated text into one clipboard data object. Pasting takes the rows and
 * 1-based range from ParseClipboardText and writes them through SetCellValue from the target's
 * first row and column, tiling the data when the target is a multiple of the source. Errors during
 * copy are logged rather than thrown.
 */
namespace TagsEditor.Controls
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;

    using Editors.Controls;

    using Kernel.Helpers;
    using Kernel.Messages;

    using WPFHelpers;
    using WPFHelpers.Controls;
    using WPFHelpers.Dialogs;

    #endregion

    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : INotifyPropertyChanged
    {
        // ========================================= EVENT HANDLING =========================================

        #region Event Handling

        #region Cell Editing

        private void FocusCellEditor(DataGridCell cell)
        {
            // Editing mode is switched on first so that the content presenter searched below hosts
            // the cell's editing content.
            cell.IsEditing = true;

            // Apply the template to the cell
            ContentPresenter cp = cell.Content as ContentPresenter;
            // ApplyTemplate and UpdateLayout build the visual tree now, so FindVisualChild has
            // children to search in the same pass.
            cp.ApplyTemplate();
            cp.UpdateLayout();

            // find editing control
            PhiTextBox cmb = WPFHelper.FindVisualChild<PhiTextBox>(cp);

            // Focus and select-all are applied only when focus is not already inside the text box,
            // so a user already typing there keeps the caret where it is.
            if (cmb != null && !cmb.IsKeyboardFocusWithin)
            {
                cmb.Focus();
                cmb.SelectAll();
            }
        }

        /// <summary>
        /// Commits the pending cell and row edits and refreshes the view.
        /// </summary>
        /// <param name="dataGrid">The data grid.</param>
        private void CommitAllEdits(DataGrid dataGrid)
        {
            // The cell is committed before the row so its edited value is pushed before the row
            // edit ends; Items.Refresh then redraws the rows from the items.
            dataGrid.CommitEdit(DataGridEditingUnit.Cell, true);
            dataGrid.CommitEdit(DataGridEditingUnit.Row, true);
            dataGrid.Items.Refresh();
        }

        /// <summary>
        /// Return 0-index grid (rows, columns) position of specified cells.
        /// </summary>
        private static AlarmKey GetSelectionBounds(DataGrid dataGrid, IList<DataGridCellInfo> dataGridCellInfos, out int selectedCellLength)
        {
            // Bounds start at opposite extremes so the first valid cell sets both minimum and
            // maximum; with no valid cells they stay at int.MaxValue and int.MinValue and the
            // length stays 0.
            selectedCellLength = 0;
            int rowStart = int.MaxValue;
            int rowEnd = int.MinValue;
            int columnStart = int.MaxValue;
            int columnEnd = int.MinValue;
            foreach (DataGridCellInfo info in dataGridCellInfos)
            {
                // A cell whose item is not a TagAlarmItem, is not in Items, or has a negative
                // display index stops the scan, so later cells add nothing to the bounds or the
                // length.
                if (info.Item is not TagAlarmItem rowItem)
                    break;
                int indexRow = dataGrid.Items.IndexOf(rowItem);
                int indexColumn = info.Column.DisplayIndex;
                if (indexRow < 0)
                    break;
                if (indexColumn < 0)
                    break;

                // Example: cells at (row 2, column 1) and (row 4, column 3) give rows 2..4,
                // columns 1..3 and a length of 2, fewer than the 9 cells of that rectangle.
                rowStart = Math.Min(rowStart, indexRow);
                rowEnd = Math.Max(rowEnd, indexRow);

                columnStart = Math.Min(columnStart, indexColumn);
                columnEnd = Math.Max(columnEnd, indexColumn);

                selectedCellLength++;
            }
            return new AlarmKey(rowStart, rowEnd, columnStart, columnEnd);
        }
        #endregion

        #region Paste Cells
        /// <summary>
        /// Splits the clipboard text into rows of cell values.
        /// </summary>
        /// <param name="text">The clipboard text.</param>
        /// <param name="cellSeparators">The characters separating the cells of a row.</param>
        /// <param name="lineSeparator">The text separating the rows.</param>
        private static (Dictionary<int, List<string>> rows, AlarmKey range) ParseClipboardText(string text, char[] cellSeparators, string lineSeparator)
        {
            Dictionary<int, List<string>> rows = [];
            // Only one trailing line separator is dropped, so text ending in a line break gives no
            // extra empty row, while an inner empty line still becomes a row.
            if (text.EndsWith(lineSeparator))
                text = text.Remove(text.LastIndexOf(lineSeparator), lineSeparator.Length);

            int maxColumns = int.MinValue;
            // Example: "a\tb\r\nc\r\n" with "\r\n" lines and tab cells gives rows 0:[a,b] and
            // 1:[c]; empty text gives one row holding one empty cell.
            List<string> lines = text.Split(lineSeparator, StringSplitOptions.None).ToList();
            for (int lineIndex = 0; lineIndex < lines.Count; lineIndex++)
            {
                List<string> cells = lines[lineIndex].Split(cellSeparators).ToList();
                rows.Add(lineIndex, cells);
                maxColumns = Math.Max(maxColumns, cells.Count);
            }
            // The range is 1-based: the example above yields rows 1..2 and columns 1..2, the
            // column count coming from the widest line.
            return (rows, new AlarmKey(1, lines.Count, 1, maxColumns));
        }

        /// <summary>
        /// Pastes the clipboard rows into the target range, repeating them when the target is a multiple of the source.
        /// </summary>
        /// <param name="target">The target range.</param>
        /// <param name="rows">The clipboard rows.</param>
        /// <param name="source">The range of the clipboard data.</param>
        private void PasteGridData(AlarmKey target, Dictionary<int, List<string>> rows, AlarmKey source)
        {
            int rowRepeat = 1;
            int columnRepeat = 1;
            int targetRows = target.RowCount();
            int targetColumns = target.ColumnCount();
            int sourceRows = source.RowCount();
            int sourceColumns = source.ColumnCount();
            // Tiling is used only when every target dimension is 1 or a whole multiple of the
            // source; otherwise both repeats stay 1 and the source is pasted once.
            if ((targetRows == 1 || targetRows % sourceRows == 0) && (targetColumns == 1 || targetColumns % sourceColumns == 0))
            {
                // Example: a 4x1 target and a 2x3 source give rowRepeat 2 and columnRepeat 1, so 4
                // rows of 3 values; a 3x1 target fails the test and gets the 2 rows once.
                rowRepeat = (int)Math.Ceiling((double)targetRows / sourceRows);
                columnRepeat = (int)Math.Ceiling((double)targetColumns / sourceColumns);
            }

            int totalRows = rowRepeat * sourceRows;
            int totalColumns = columnRepeat * sourceColumns;
            // The progress popup appears only for 100 or more rows, with the row count as its
            // maximum.
            if (totalRows >= 100)
                ProgressBarPopup.Start(StringTable.AlarmGrid_PasteClipboardContent_ProgressBar_Caption, 0d, totalRows, false);

            List<List<string>> rowValues = rows.Values.ToList();
            int startRow = target.GetMinRow();
            int startColumn = target.GetMinColumn();
            for (int rowOffset = 0; rowOffset < totalRows; rowOffset++)
            {
                int rowIndex = startRow + rowOffset;
                if (ProgressBarPopup.IsRunning)
                    ProgressBarPopup.IncrementProgress(1d, string.Format(StringTable.AlarmGrid_PasteClipboardContent_ProgressBar_IncrementProgress, rowIndex, totalRows));

                // Modulo picks which source row is reused on each repeat; the column loop does the
                // same for source columns.
                List<string> values = rowValues[rowOffset % sourceRows];
                for (int columnOffset = 0; columnOffset < totalColumns; columnOffset++)
                {
                    int columnIndex = startColumn + columnOffset;
                    // A line shorter than the widest one gets no SetCellValue call for its missing
                    // positions.
                    if (columnOffset % sourceColumns >= values.Count)
                        continue;
                    string value = values[columnOffset % sourceColumns];
                    SetCellValue(rowIndex, columnIndex, value);
                }
            }

            if (ProgressBarPopup.IsRunning)
                ProgressBarPopup.Close();
        }
        #endregion

        #region Copy Cells
        private void CopySelection()
        {
            CopySelectedCells(gridTags);
        }

        private void CopySelectedCells(DataGrid dataGrid)
        {
            try
            {
                var selected = GetSelectedCellsForCopy(dataGrid);
                if (selected == null || selected.Count == 0)
                    return;

                // Collect data to copy
                (List<AlarmCell> sortedItems, AlarmKey range) = BuildCopyRows(dataGrid, selected);

                // BuildCopyRows stops at the first unusable cell, so a shorter result means part
                // of the selection could not be placed and nothing is copied.
                if (sortedItems.Count != selected.Count)
                    return;

                // Unless it is a single cell, the selection must pass range.HasCellCount;
                // otherwise the user is warned, the warning is logged against this document and
                // the clipboard is left untouched.
                if (!range.HasCellCount(sortedItems.Count) && !range.IsSingleCell())
                {
                    CustomMessageBox.Show(StringTable.AlarmGrid_CopySelectedCells_InvalidMultipleSelection, StringTable.AlarmGrid_CopySelectedCells_Caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    Kernel.Messages.MessageData selectionMessageData = new Kernel.Messages.MessageData(StringTable.AlarmGrid_CopySelectedCells_InvalidMultipleSelection, DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), DocumentFolder);
                    Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, selectionMessageData);
                    return;
                }

                // Convert to common clipboard format
                SortedDictionary<int, List<AlarmCell>> dictionary = GroupRowsByIndex(sortedItems);

                // All four formats are filled from the same rows, so a receiving application can
                // read whichever it supports.
                Collection<string> clipboardFormats = new([DataFormats.Html, DataFormats.Text, DataFormats.UnicodeText, DataFormats.CommaSeparatedValue]);
                Dictionary<string, StringBuilder> clipboardBuilders = new(clipboardFormats.Count);
                foreach (var clipboardFormat in clipboardFormats)
                {
                    var clipboardBuilder = new StringBuilder();
                    clipboardBuilders[clipboardFormat] = clipboardBuilder;
                }

                AppendClipboardRows(dictionary, clipboardBuilders);

                // Use clipboard builders to copy data to clipboard
                var dataObject = new System.Windows.DataObject();
                foreach (var clipboardFormat in clipboardFormats)
                {
                    // Passing true lets the data object also offer each value under formats it can
                    // convert to.
                    dataObject.SetData(clipboardFormat, clipboardBuilders[clipboardFormat].ToString(), true);
                }
                Clipboard.SetDataObject(dataObject);
            }
            catch (Exception ex)
            {
                // Any exception during copy is logged as an error with its message and does not
                // reach the caller.
                Kernel.Messages.MessageData tmpMessageData = new Kernel.Messages.MessageData(string.Format(StringTable.AlarmGrid_CopySelectedCells_Exception, ex.Message), DocumentName, DocumentFullName.Replace('/', Path.DirectorySeparatorChar), DocumentFolder);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, tmpMessageData);
            }
        }

        private static IList<DataGridCellInfo> GetSelectedCellsForCopy(DataGrid dataGrid)
        {
            IList<DataGridCellInfo> selectedCells = dataGrid.SelectedCells?.ToList() ?? [];

            // Add the current cell when it is not selected and still forms a complete range with the selection.
            var currentCell = dataGrid.CurrentCell;
            if (!currentCell.IsValid || currentCell.Item is not TagAlarmItem || currentCell.Column == null)
                return selectedCells;
            // The current cell is skipped when it is already selected, so it cannot appear twice.
            if (selectedCells.Any(info => info.Column == currentCell.Column
                                       && info.Item == currentCell.Item))
                return selectedCells;
            // The current cell is kept only if the combined set still resolves fully and passes
            // HasCellCount; otherwise the plain selection is copied.
            IList<DataGridCellInfo> combinedSelection = [.. selectedCells, currentCell];
            var (sorted, range) = BuildCopyRows(dataGrid, combinedSelection);
            if (sorted.Count == combinedSelection.Count && range.HasCellCount(sorted.Count))
                return combinedSelection;
            return selectedCells;
        }

        /// <summary>
        /// Positions are the item's index in Items and the column's DisplayIndex, so they follow
        /// the displayed order; the list keeps selection order until GroupRowsByIndex sorts it.
        /// </summary>
        private static (List<AlarmCell> items, AlarmKey range) BuildCopyRows(DataGrid dataGrid, IList<DataGridCellInfo> selectedCells)
        {
            List<AlarmCell> sortedItems = [];
            int minRow = int.MaxValue;
            int maxRow = int.MinValue;
            int minColumn = int.MaxValue;
            int maxColumn = int.MinValue;
            foreach (var info in selectedCells)
            {
                // As in GetSelectionBounds, the first unusable cell ends the loop; callers detect
                // this by comparing counts.
                if (info.Item is not TagAlarmItem rowItem)
                    break;
                var row = dataGrid.Items.IndexOf(rowItem);
                var column = info.Column.DisplayIndex;
                if (row < 0)
                    break;
                if (column < 0)
                    break;
                var value = GetCellDisplayText(rowItem, info.Column);
                sortedItems.Add(new(row, column, value));

                minRow = Math.Min(minRow, row);
                maxRow = Math.Max(maxRow, row);
                minColumn = Math.Min(minColumn, column);
                maxColumn = Math.Max(maxColumn, column);
            }
            return (sortedItems, new AlarmKey(minRow, maxRow, minColumn, maxColumn));
        }

        private static SortedDictionary<int, List<AlarmCell>> GroupRowsByIndex(List<AlarmCell> rawList)
        {
            // The SortedDictionary orders rows by ascending index and each row is then sorted by
            // column, so output reads top to bottom and left to right whatever the selection
            // order.
            SortedDictionary<int, List<AlarmCell>> result = [];
            foreach (var assortedInfo in rawList)
            {
                if (!result.TryGetValue(assortedInfo.GetRowIndex(), out var info))
                {
                    info = [];
                    result.Add(assortedInfo.GetRowIndex(), info);
                }
                info.Add(assortedInfo);
            }

            // Organize each value by column number
            foreach (var info in result.Values)
            {
                info.Sort(static (a, b) => a.GetColumnIndex().CompareTo(b.GetColumnIndex()));
            }
            return result;
        }

        private static void AppendClipboardRows(SortedDictionary<int, List<AlarmCell>> dictionary, Dictionary<string, StringBuilder> clipboardBuilders)
        {
            // Just use the column order; ignore the view index
            foreach (var keyvalue in dictionary.Values)
            {
                // Cells are written one after another, so column gaps close: a row with x in
                // column 1 and y in column 3 becomes "x\ty" in text and "x,y" in CSV.
                var numberOfColumns = keyvalue.Count;
                clipboardBuilders[DataFormats.Html].Append("<TR>");
                for (int i = 0; i < numberOfColumns; i++)
                {
                    var stringValue = keyvalue[i].Value;
                    clipboardBuilders[DataFormats.Html].Append("<TD>").Append(stringValue).Append("</TD>");
                    clipboardBuilders[DataFormats.Text].Append(stringValue);
                    clipboardBuilders[DataFormats.CommaSeparatedValue].Append(stringValue);
                    // Separators go only between cells, never after the last one.
                    if (i != numberOfColumns - 1)
                    {
                        clipboardBuilders[DataFormats.Text].Append('\t');
                        clipboardBuilders[DataFormats.CommaSeparatedValue].Append(',');
                    }
                }
                // Every format ends each row with a line break, so a 2x2 selection A,B over C,D
                // gives the text "A\tB", newline, "C\tD", newline.
                clipboardBuilders[DataFormats.Html].Append("</TR>").AppendLine();
                clipboardBuilders[DataFormats.Text].AppendLine();
                clipboardBuilders[DataFormats.CommaSeparatedValue].AppendLine();
            }

            // Unicode text reuses the finished tab-separated text.
            clipboardBuilders[DataFormats.UnicodeText].Append(clipboardBuilders[DataFormats.Text]);
            // The HTML builder is passed to ClipboardHelper after all rows are written and before
            // the caller reads it into the data object.
            ClipboardHelper.GetClipboardContentForHtml(clipboardBuilders[DataFormats.Html]);
        }
        #endregion

        #endregion
    }
}
