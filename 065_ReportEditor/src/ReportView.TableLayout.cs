/*
 * Keeps a selected report table's shape in step with its property editors. The Changing handlers
 * push a report memento, record the column or row count from before the edit and mark the document
 * dirty. The Changed handlers then compare the new count with that recorded baseline and add or
 * remove columns, cells and rows in the first row group, filling new cells with placeholder text.
 * A count of zero or less leaves the table untouched and keeps the old count as a pending
 * baseline, so the next positive count is measured against it. The alignment handler maps a combo
 * option to the table figure's horizontal page anchor.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Editors;
using Editors.PropertyObjects;

namespace ReportEditor;

/// <summary>
/// Interaction logic for ReportView.xaml
/// </summary>
public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
{
    #region Report View

    private void OnColumnCountChanging(object sender, PropertyChangingEventArgs e)
    {
        // The memento is pushed while the table still has the shape it had before the edit.
        PushReportMemento(null);
        // The count before the edit becomes the baseline that RebuildColumns compares the new
        // count with.
        caretOffset = (sender as PropEditInt).Value;
        reportDocument.IsDirty = true;
    }

    private void OnRowCountChanging(object sender, PropertyChangingEventArgs e)
    {
        PushReportMemento(null);
        // The count before the edit becomes the baseline that RebuildRows compares the new count
        // with.
        previousRowCount = (sender as PropEditInt).Value;
        reportDocument.IsDirty = true;
    }

    private void OnDocumentChanging(object sender, PropertyChangingEventArgs e)
    {
        PushReportMemento(null);
        Document.IsDirty = true;
    }

    #endregion

    #region Table Layout

    /// <summary>
    /// Table Layout
    /// </summary>
    private void OnTableAlignmentChanged(object sender, PropertyChangedEventArgs e)
    {
        // Option text other than Center, Left or Right leaves the anchor as it was.
        string position = (sender as PropCombo).Options[(sender as PropCombo).SelectedIndex];

        if (position == "Center")
        {
            _selectedTable._figure.HorizontalAnchor = FigureHorizontalAnchor.PageCenter;
        }
        else if (position == "Left")
        {
            _selectedTable._figure.HorizontalAnchor = FigureHorizontalAnchor.PageLeft;
        }
        else if (position == "Right")
        {
            _selectedTable._figure.HorizontalAnchor = FigureHorizontalAnchor.PageRight;
        }
    }

    #endregion

    #region Table Form

    /// <summary>
    /// Table Form
    /// </summary>
    private void RebuildColumns(object sender, PropertyChangedEventArgs e)
    {
        // A count of zero or less changes nothing in the table. The last real count is kept in
        // pendingColumnCount, because the next Changing event records zero, and a later positive
        // count must still compare with the columns actually present.
        if (((PropEditInt)_selectedTable.NumberOfColumns).Value <= 0)
        {
            if (caretOffset <= 0)
                return;

            pendingColumnCount = caretOffset;
            return;
        }

        // The baseline is pendingColumnCount when set, otherwise the recorded count. For example,
        // baseline 3 and value 5 add columns at indices 3 and 4, named Column Name 4 and Column
        // Name 5. An equal count falls to the else branch, where the loops run zero times.
        if (((PropEditInt)_selectedTable.NumberOfColumns).Value > (pendingColumnCount != 0 ? pendingColumnCount : caretOffset))
        {
            int firstNewColumn = pendingColumnCount != 0 ? pendingColumnCount : caretOffset;
            for (int column = firstNewColumn; column < ((PropEditInt)_selectedTable.NumberOfColumns).Value; column++)
            {
                TableColumn tableColumn = new TableColumn();
                GridLengthConverter converter = new GridLengthConverter();
                tableColumn.Width = (GridLength)converter.ConvertFromString("150");
                _selectedTable._table.Columns.Add(tableColumn);
                _selectedTable.ColumnName.Options.Add("Column Name " + (column + 1));
            }

            // Row 0 is skipped because its one cell spans the full width. Row 1 holds headers, and
            // later rows hold data.
            for (int row = 1; row < _selectedTable._table.RowGroups[0].Rows.Count; row++)
            {
                int firstNewCell = pendingColumnCount != 0 ? pendingColumnCount : caretOffset;
                for (int column = firstNewCell; column < ((PropEditInt)_selectedTable.NumberOfColumns).Value; column++)
                {
                    TableCell tableCell = new TableCell();
                    tableCell.BorderBrush = Brushes.Black;
                    double thickness = 0.0;
                    if (_selectedTable.GridLines.Value)
                    {
                        thickness = 0.5;
                    }

                    tableCell.BorderThickness = new Thickness(thickness);
                    _selectedTable._table.RowGroups[0].Rows[row].Cells.Add(tableCell);

                    // Indexing by column works because the row had exactly that many cells before
                    // the add, so the new cell sits at that index.
                    TextRange textRange = new TextRange(_selectedTable._table.RowGroups[0].Rows[row].Cells[column].ContentStart, _selectedTable._table.RowGroups[0].Rows[row].Cells[column].ContentEnd);
                    if (row == 1)
                    {
                        textRange.Text = "Column Name " + (column + 1);
                    }
                    else
                    {
                        // Row index 2 with column index 2 gives Data13.
                        textRange.Text = "Data" + (row - 1) + (column + 1);
                    }
                }
            }
        }
        else
        {
            // Removal runs from the highest old index down to the new count. For example, baseline
            // 5 and value 2 remove indices 4, 3 and 2.
            int lastColumn = pendingColumnCount != 0 ? pendingColumnCount - 1 : caretOffset - 1;
            for (int column = lastColumn; column > ((PropEditInt)_selectedTable.NumberOfColumns).Value - 1; column--)
            {
                _selectedTable._table.Columns.RemoveAt(column);
                _selectedTable.ColumnName.Options.RemoveAt(column);
            }

            for (int row = 1; row < _selectedTable._table.RowGroups[0].Rows.Count; row++)
            {
                int lastCell = pendingColumnCount != 0 ? pendingColumnCount - 1 : caretOffset - 1;
                for (int column = lastCell; column > ((PropEditInt)_selectedTable.NumberOfColumns).Value - 1; column--)
                {
                    TableCell tableCell = _selectedTable._table.RowGroups[0].Rows[row].Cells[column];
                    _selectedTable._table.RowGroups[0].Rows[row].Cells.Remove(tableCell);
                }
            }
        }

        // The pending baseline is used only once. The title cell's span follows the column count,
        // with a minimum of 1.
        pendingColumnCount = 0;
        _selectedTable._table.RowGroups[0].Rows[0].Cells[0].ColumnSpan = ((PropEditInt)_selectedTable.NumberOfColumns).Value > 0 ? ((PropEditInt)_selectedTable.NumberOfColumns).Value : 1;
    }

    private void RebuildRows(object sender, PropertyChangedEventArgs e)
    {
        // This follows the same zero rule as columns. Here columnIndex holds the pending row
        // baseline.
        if (((PropEditInt)_selectedTable.NumberOfRows).Value <= 0)
        {
            if (previousRowCount <= 0)
                return;

            columnIndex = previousRowCount;
            return;
        }

        if (((PropEditInt)_selectedTable.NumberOfRows).Value > (columnIndex != 0 ? columnIndex : previousRowCount))
        {
            int firstNewRow = columnIndex != 0 ? columnIndex : previousRowCount;
            for (int row = firstNewRow; row < ((PropEditInt)_selectedTable.NumberOfRows).Value; row++)
            {
                TableRow tableRow = new TableRow();
                _selectedTable._table.RowGroups[0].Rows.Add(tableRow);

                // Each new row gets one cell per current column, so it matches the table's width.
                for (int column = 0; column < ((PropEditInt)_selectedTable.NumberOfColumns).Value; column++)
                {
                    TableCell tableCell = new TableCell();
                    tableCell.BorderBrush = Brushes.Black;
                    double thickness = 0.0;
                    if (_selectedTable.GridLines.Value)
                    {
                        thickness = 0.5;
                    }

                    tableCell.BorderThickness = new Thickness(thickness);
                    _selectedTable._table.RowGroups[0].Rows[row].Cells.Add(tableCell);

                    TextRange textRange = new TextRange(_selectedTable._table.RowGroups[0].Rows[row].Cells[column].ContentStart, _selectedTable._table.RowGroups[0].Rows[row].Cells[column].ContentEnd);
                    // Row index 3 with column index 0 gives Data21.
                    textRange.Text = "Data" + (row - 1) + (column + 1);
                }
            }
        }
        else
        {
            int lastRow = columnIndex != 0 ? columnIndex - 1 : previousRowCount - 1;
            // Rows are removed from the end down to the new count. For example, baseline 6 and
            // value 4 remove indices 5 and 4.
            for (int row = lastRow; row > ((PropEditInt)_selectedTable.NumberOfRows).Value - 1; row--)
            {
                TableRow tableRow = _selectedTable._table.RowGroups[0].Rows[row];
                _selectedTable._table.RowGroups[0].Rows.Remove(tableRow);
            }
        }

        // The pending row baseline is cleared after it is applied.
        columnIndex = 0;
    }

    #endregion
}
