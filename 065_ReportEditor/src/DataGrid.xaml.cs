/*
 * Keeps the selected data grid's table in step with edits made in the property editors.
 * OnEditorPropertyChanged is the single entry point: for font, combo, double or grid-config
 * editors it rebuilds the table, then recolours header or body rows through ApplyCellBrush, or
 * refreshes columns and the document's grid registry through EnsureTableRegistered. Alignment and
 * column-width changes are handled separately after that block. Every path except the width resize
 * marks reportDocument dirty.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using PropertyObjects = Editors.PropertyObjects;

namespace ReportEditor
{
    public partial class ReportView : INotifyPropertyChanged
    {
        /// <summary>
        /// The sender and the property name together choose the branch. The first matching branch
        /// returns early, so the alignment and width checks run only for other senders or when no
        /// grid table is selected.
        /// </summary>
        private void OnEditorPropertyChanged(object? a, PropertyChangedEventArgs b)
        {
            if (_selectedDataGrid != null && _selectedDataGrid.Table != null && a != null
                && (a is PropertyObjects.PropEditFont || a is PropertyObjects.PropCombo || a is PropertyObjects.PropEditDouble || a is PropertyObjects.PropDataGridConfig))
            {
                // The table built here is discarded, and the document's copy, looked up by the
                // grid table's name, is attached instead. When no table has that name, the brush
                // branches do nothing because they require tb.
                _selectedDataGrid.CreateTable(null);
                var dataGridConfig = a as PropertyObjects.PropDataGridConfig;
                var tb = reportDocument.GetTableByName(_selectedDataGrid.Table.Name);
                if (tb != null)
                {
                    _selectedDataGrid.SetTable(tb);
                }

                if (b.PropertyName == "HeaderForeground")
                {
                    if (dataGridConfig != null && tb != null && _selectedDataGrid != null && _selectedDataGrid.Table != null
                        && _selectedDataGrid.Table.RowGroups.Count > 0 && _selectedDataGrid.Table.RowGroups[0].Rows.Count > 0)
                    {
                        // Row 0 of the first row group is the header row, so header colours touch
                        // only that row.
                        ApplyCellBrush(tb, 0, dataGridConfig.HeaderForeground.SelectedBrush, false);
                    }
                }
                else if (b.PropertyName == "HeaderBackground")
                {
                    if (dataGridConfig != null && tb != null && _selectedDataGrid != null && _selectedDataGrid.Table != null
                        && _selectedDataGrid.Table.RowGroups.Count > 0 && _selectedDataGrid.Table.RowGroups[0].Rows.Count > 0)
                    {
                        ApplyCellBrush(tb, 0, dataGridConfig.HeaderBackground.SelectedBrush, true);
                    }
                }
                else if (b.PropertyName == "CellForeground")
                {
                    if (dataGridConfig != null && tb != null && _selectedDataGrid != null && _selectedDataGrid.Table != null
                        && _selectedDataGrid.Table.RowGroups.Count > 0)
                    {
                        // Body rows start at index 1 so the header keeps its own colour. The bound
                        // comes from the grid's table while the brush goes to tb; ApplyCellBrush
                        // skips any index beyond tb's rows.
                        for (int e = 1; e < _selectedDataGrid.Table.RowGroups[0].Rows.Count; e++)
                        {
                            ApplyCellBrush(tb, e, dataGridConfig.CellForeground.SelectedBrush, false);
                        }
                    }
                }
                else if (b.PropertyName == "CellBackground")
                {
                    if (dataGridConfig != null && tb != null && _selectedDataGrid != null && _selectedDataGrid.Table != null
                        && _selectedDataGrid.Table.RowGroups.Count > 0)
                    {
                        for (int i = 1; i < _selectedDataGrid.Table.RowGroups[0].Rows.Count; i++)
                        {
                            ApplyCellBrush(tb, i, dataGridConfig.CellBackground.SelectedBrush, true);
                        }
                    }
                }
                else if (b.PropertyName != "Columns" && _selectedDataGrid != null)
                {
                    // These properties change which columns the grid has, so the column list is
                    // recomputed before the table is rebuilt and registered.
                    if (b.PropertyName == "Type" || b.PropertyName == "Table" || b.PropertyName == "IsFreeQuery")
                    {
                        if (dataGridConfig != null)
                        {
                            dataGridConfig.UpdateColumns();
                        }
                    }

                    EnsureTableRegistered();
                    SetChanged("Config");
                }

                // Reached for every property name in this block, including "Columns", which skips
                // both the recolouring and the re-registration.
                reportDocument.IsDirty = true;
                return;
            }

            if (b.PropertyName == "DataGridAlignment")
            {
                ApplyAlignment();
                reportDocument.IsDirty = true;
                return;
            }

            if (b.PropertyName == "dgcWidth" && _selectedDataGrid != null && _selectedDataGrid.Table != null)
            {
                var table = _selectedDataGrid.Table;
                // The figure is sized to the columns plus the table's and figure's side borders,
                // with 2% extra. For example, columns of 100 and 150 with borders 1, 1, 2 and 2
                // give 256, so the width becomes 261.12.
                var size = table.Columns.Sum(col => col.Width.Value) + table.BorderThickness.Left + table.BorderThickness.Right + _selectedDataGrid._figure.BorderThickness.Left + _selectedDataGrid._figure.BorderThickness.Right;
                _selectedDataGrid._figure.Width = new FigureLength(size * 1.02);
            }
        }

        private void ApplyAlignment()
        {
            if (_selectedDataGrid == null)
            {
                return;
            }

            _selectedDataGrid.SetAlign(_selectedDataGrid._figure);
        }

        /// <summary>
        /// Sets the background or foreground of every cell in one row of the first row group. It
        /// returns without change for a null table, no row groups, or an index past the last row.
        /// </summary>
        private void ApplyCellBrush(Table tb, int idx, Brush b, bool isBackground)
        {
            if (tb == null)
            {
                return;
            }

            if (tb.RowGroups.Count <= 0)
            {
                return;
            }

            if (tb.RowGroups[0].Rows.Count <= idx)
            {
                return;
            }

            foreach (var cell in tb.RowGroups[0].Rows[idx].Cells)
            {
                if (isBackground)
                {
                    cell.Background = b;
                }
                else
                {
                    cell.Foreground = b;
                }
            }
        }

        /// <summary>
        /// Builds a fresh table for the selected grid and stores it under the grid's name. A name
        /// that is not already a key in DicDataGrids gets no entry; only existing entries are
        /// replaced.
        /// </summary>
        private void EnsureTableRegistered()
        {
            if (_selectedDataGrid != null)
            {
                var t = _selectedDataGrid.CreateTable(null);
                if (reportDocument.DicDataGrids.ContainsKey(_selectedDataGrid.Name))
                {
                    reportDocument.DicDataGrids[_selectedDataGrid.Name] = t;
                }
            }
        }
    }
}
