/*
 * Handlers for property editors on report tables and data grids: changing events push undo
 * mementos and mark the document dirty, while changed events apply grid lines, column widths and
 * column selection to the flow-document Table and the Figure that holds it.
 * OnColumnSelectionChanged raises the InUndoRedo flag around its own write to the width editor,
 * and OnDocumentChanging2 skips the dirty mark while that flag is set.
 */
using System;
using System.Windows.Documents;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Editors;
using Editors.PropertyObjects;
using ReportEditor.Objects;

namespace ReportEditor
{
    /// <summary>
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : ScrollViewer, INotifyPropertyChanged, IView, ISelectable, IDisposable
    {


        /// <summary>
        /// Walks every row group, row and cell: with GridLines on, the table and each cell get a
        /// 1-unit black border; with it off, only the thicknesses drop to 0.
        /// </summary>
        private void ApplyTableGridLines(object sender, PropertyChangedEventArgs e)
        {
            if (_selectedTable.GridLines.Value)
            {
                _selectedTable._table.BorderThickness = new Thickness(1);

                foreach (TableRowGroup trg in _selectedTable._table.RowGroups)
                {
                    foreach (TableRow tr in trg.Rows)
                    {
                        foreach (TableCell tc in tr.Cells)
                        {
                            tc.BorderThickness = new Thickness(1);
                            tc.BorderBrush = Brushes.Black;
                        }
                    }
                }
            }
            else
            {
                // The cell BorderBrush is left as it was; a zero thickness alone hides the lines.
                _selectedTable._table.BorderThickness = new Thickness(0);

                foreach (TableRowGroup trg in _selectedTable._table.RowGroups)
                {
                    foreach (TableRow tr in trg.Rows)
                    {
                        foreach (TableCell tc in tr.Cells)
                        {
                            tc.BorderThickness = new Thickness(0);
                        }
                    }
                }
            }
        }

        private void OnDocumentChanging2(object sender, PropertyChangingEventArgs e)
        {
            // The memento is pushed before the InUndoRedo check, so a snapshot is taken even
            // during undo or redo; only the dirty mark is skipped.
            PushReportMemento(null);

            if (((ReportDocument)Document).InUndoRedo)
                return;

            Document.IsDirty = true;
        }

        private void OnDataGridPropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if ((_selectedDataGrid == null))
                return;

            if ((sender is PropEditFont))
            {
                // The flag is true when the sending editor is the grid's header editor and false
                // for a body editor of the same type, so the matching part is saved.
                PushDatagridFormatMemento((sender == _selectedDataGrid.HeaderFormat));
            }
            else if ((sender is PropEditDouble))
            {
                PushDatagridHeightMemento((sender == _selectedDataGrid.HeaderHeight));
            }
            else if ((sender is PropCombo))
            {
                PushDatagridTextAlignmentMemento((sender == _selectedDataGrid.HeaderTextAlignment));
            }
            else
            {
                // Any other editor type saves the whole grid state.
                PushDatagridMemento();
            }
        }

        private void OnColumnWidthChanged(object sender, PropertyChangedEventArgs e)
        {
            System.Int32 removeIndex = 0;
            System.Windows.Documents.Table t = null;
            GridLengthConverter g = null;
            double tableWidth = 0;

            removeIndex = _selectedTable.ColumnName.SelectedIndex;
            g = new GridLengthConverter();

            t = _selectedTable._table;
            // The combo's selected index picks the column, and the editor's value becomes a pixel
            // GridLength.
            t.Columns[removeIndex].Width = ((GridLength)(g.ConvertFrom((sender as ValidatedPropEditDouble).Value)));

            // The Figure is sized to fit the table, e.g. columns of 100 and 150 with 1-unit left
            // and right borders give 252.
            tableWidth = t.Columns.Sum(col => col.Width.Value) + t.BorderThickness.Left + t.BorderThickness.Right;
            _selectedTable._figure.Width = new FigureLength(tableWidth);
        }

        private void SaveMementoBeforeChange(object sender, PropertyChangingEventArgs e)
        {
            PushReportMemento(null);
        }

        private void OnColumnSelectionChanged(object sender, PropertyChangedEventArgs e)
        {
            System.Int32 i;

            i = ((PropCombo)sender).SelectedIndex;

            ((ReportDocument)Document).InUndoRedo = true;
            // Convert.ToInt32 rounds to the nearest whole number, with ties going to the even one,
            // so 100.6 shows as 101 and 100.5 as 100.
            _selectedTable.ColumnWidth.Value = Convert.ToInt32(_selectedTable._table.Columns[i].Width.Value);
            ((ReportDocument)Document).InUndoRedo = false;
        }

        /// <summary>
        /// Does nothing, so a change routed here records no memento and sets no dirty flag.
        /// </summary>
        private void IgnoreChanging(object sender, PropertyChangingEventArgs e)
        {
        }

        void OnGridLinesPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GridLines")
            {
                var width = 1.0D;

                if (!((ReportEditor.Objects.RTable)sender).GridLines.Value)
                    width = 0.0D;

                // Only the first row group is updated, and the table's own border is not changed.
                foreach (TableRow tr in (sender as ReportEditor.Objects.RTable)._table.RowGroups[0].Rows)
                {
                    foreach (TableCell tc in tr.Cells)
                    {
                        tc.BorderBrush = Brushes.Black;
                        tc.BorderThickness = new Thickness(width);
                    }
                }
            }

            // The dirty flag is set for every property change on the table, not only for
            // GridLines.
            reportDocument.IsDirty = true;
        }
    }
}
