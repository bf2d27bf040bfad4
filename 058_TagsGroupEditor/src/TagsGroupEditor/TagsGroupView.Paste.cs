using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace TagsGroupEditor
{
    public partial class TagsGroupView
    {
        public void Paste()
        {
            if (!Clipboard.ContainsText())
                return;

            // Every SetTagName call until EndCompoundDo is grouped, so the whole paste undoes as
            // one step.
            undoHistory.BeginCompoundDo();

            // Let's get the data type and structure of our data
            string fullClipboardText = Clipboard.GetData(DataFormats.UnicodeText).ToString();

            // Drop one trailing line break so that a single copied line such as "x\r\n" is pasted
            // as one cell and not taken for multiple rows.
            if (fullClipboardText.EndsWith("\r\n"))
            {
                fullClipboardText = fullClipboardText.Remove(
                    fullClipboardText.LastIndexOf("\r\n"),
                    "\r\n".Length);
            }

            // Count the columns in the clipboard text
            int clipboardColumnCount = fullClipboardText.Split('\t').ToList().Count;

            foreach (DataGridCellInfo cellInfo in dgTags.SelectedCells)
            {
                // Each selected cell is an anchor, and the clipboard is pasted again starting from
                // it.
                int selectedRowIndex = dgTags.Items.IndexOf(cellInfo.Item);
                int selectedColumnIndex = dgTags.Columns.IndexOf(cellInfo.Column);

                // Does it have multiple rows to it?
                if (fullClipboardText.Contains("\r\n"))
                {
                    if (fullClipboardText.Contains('\t')) // Multiple cell rows
                    {
                        // Splitting on both '\r' and '\n' leaves an empty piece between each pair
                        // ("a\r\nb" gives a, "", b); RemoveAll drops these, and blank lines with
                        // them.
                        var rowsOfData = fullClipboardText.Split('\r', '\n').ToList();
                        rowsOfData.RemoveAll(rowText => string.IsNullOrEmpty(rowText));

                        // Go through each row
                        foreach (var rowText in rowsOfData)
                        {
                            PasteCells(selectedRowIndex, selectedColumnIndex, rowText);

                            // Go to next row of datagrid after each row of clipboard
                            selectedRowIndex++;
                        }
                    }
                    else // Single cell rows
                    {
                        var rowsOfData = Clipboard.GetText().Split('\r', '\n').ToList();
                        rowsOfData.RemoveAll(rowText => string.IsNullOrEmpty(rowText));

                        foreach (var rowText in rowsOfData)
                        {
                            SetTagName(selectedRowIndex, selectedColumnIndex, rowText);

                            // Go to next row of datagrid after each row of clipboard
                            selectedRowIndex++;
                        }
                    }
                }
                else if (fullClipboardText.Contains('\t'))
                {
                    // Single row with multiple columns
                    PasteCells(selectedRowIndex, selectedColumnIndex, fullClipboardText);
                }
                else
                {
                    // Single cell
                    SetTagName(selectedRowIndex, selectedColumnIndex, fullClipboardText);
                }

                // A paste at least as wide as the grid is applied only from the first selected
                // cell.
                if (clipboardColumnCount >= columnCount)
                    break;
            }

            undoHistory.EndCompoundDo();
        }

        private void PasteCells(int rowIndex, int columnIndex, string text)
        {
            foreach (string cellvalue in text.Split('\t').ToList())
            {
                // Values past the last grid column are ignored.
                if (columnIndex < columnCount)
                {
                    SetTagName(rowIndex, columnIndex, cellvalue);

                    // Go to next column of datagrid after each item in row of clipboard
                    columnIndex++;
                }
            }
        }

        private void SetTagName(int rowIndex, int columnIndex, string text)
        {
            // Rows past the end are skipped; pasting never adds rows.
            if (rowIndex < 0 || GroupTags.Count <= rowIndex)
                return;

            // Proceed to edit the cell value
            TagsGroupItem rowItem = GroupTags[rowIndex];
            // Only the first column holds the name; other columns only take up a position.
            if (columnIndex == 0)
                rowItem.TagName = text;
        }
    }
}
