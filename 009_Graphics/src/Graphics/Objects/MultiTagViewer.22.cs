/*
 * Manages the per-cell event handlers and the column layout of the MultiTagViewer data grid.
 * RefreshAllColumns walks every configured column and calls RefreshColumn. For rows flagged
 * IsHandlerRegistered, RefreshColumn clears the flag and has RefreshCell detach the handlers that
 * match the cell's item type, and UpdateCell is the attaching counterpart. LoadColumns builds grid
 * columns from config.ColumnsFields, and ComputeTotalWidth adds a blank column when the visible
 * columns are narrower than the grid. The rows collection is the shared state, guarded by its
 * lock.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Functions

        /// <summary>
        /// The row parameter is used as a column index, both into ColumnsFields and as the cell's
        /// column in the grid. Only rows that are still flagged are processed, and each flag is
        /// cleared first, so a row is handled at most once per call.
        /// </summary>
        void RefreshColumn(int row)
        {
            if (!Program.IsViewer) return;
            if (rows == null) return;
            lock (rows)
            {
                foreach (var t in rows)
                {
                    if (!t.IsHandlerRegistered) continue;
                    t.IsHandlerRegistered = false;
                    // Scrolling to items is switched off only while the cell is fetched and
                    // detached, then restored.
                    DataGridHelper.CanScrollToItem = false;
                    RefreshCell(t, row);
                    DataGridHelper.CanScrollToItem = true;
                }
            }
        }

        void RefreshCell(MultiTagViewerRow tr, int row)
        {
            // The grid row is the row's Index offset by Config.StartIndex, so Index 12 with
            // StartIndex 10 is grid row 2. A null cell is skipped.
            var cell = DataGridHelper.GetCell(dataGrid, tr.Index - Config.StartIndex, row);
            if (cell == null) return;
            var item = config.ColumnsFields[row];
            if (item.GraphicObject is GItemImage)
            {
                DetachCellHandlers(item, (ContentPresenter)cell.Content);
                return;
            }

            if (item.GraphicObject is GItemCheckBox)
            {
                DetachCellHandlers2(item, (ContentPresenter)cell.Content);
                return;
            }

            if (item.GraphicObject is GItemComboBox)
            {
                DetachSelectionHandler(item, (ContentPresenter)cell.Content);
                return;
            }

            // Image, check box and combo box items are tested first. Any other non-button item
            // falls through to DetachHandlers, and only buttons reach DetachItemHandlers.
            if (!(item.GraphicObject is GItemButton))
            {
                DetachHandlers(item, (ContentPresenter)cell.Content);
                return;
            }

            DetachItemHandlers(item, (ContentPresenter)cell.Content);
        }

        /// <summary>
        /// Attaches handlers instead of detaching them. Image items get CreateColumnCoverage rather
        /// than a handler.
        /// </summary>
        void UpdateCell(MultiTagViewerRow tr, int row)
        {
            var cell = DataGridHelper.GetCell(dataGrid, tr.Index - Config.StartIndex, row);
            if (cell == null) return;
            var item = config.ColumnsFields[row];
            if (item.GraphicObject is GItemButton)
            {
                AttachItemHandlers(item, (ContentPresenter)cell.Content);
                return;
            }

            if (item.GraphicObject is GItemCheckBox)
            {
                AttachCellHandlers(item, (ContentPresenter)cell.Content);
                return;
            }

            if (item.GraphicObject is GItemImage)
            {
                CreateColumnCoverage(item, (ContentPresenter)cell.Content);
                return;
            }

            if (item.GraphicObject is GItemComboBox)
            {
                AttachSelectionHandler(item, (ContentPresenter)cell.Content);
                return;
            }

            AttachHandlers(item, (ContentPresenter)cell.Content);
        }

        private void RefreshAllColumns()
        {
            if (Config?.ColumnsFields == null) return;
            if (rows == null) return;

            lock (rows)
            {
                // Takes a snapshot of the flagged rows. Because RefreshColumn clears the flag, it
                // is set again on these rows before each column. With 3 columns and 2 flagged
                // rows, this makes 6 RefreshCell calls. The nested lock in RefreshColumn is on the
                // same object and thread, which Monitor allows.
                var waiting = rows.Where(t => t.IsHandlerRegistered).ToArray();
                for (int i = 0; i < Config.ColumnsFields.Count; i++)
                {
                    foreach (var t in waiting)
                        t.IsHandlerRegistered = true;
                    RefreshColumn(i);
                }
            }
        }

        private void LoadColumns()
        {
            try
            {
                foreach (var column in config.ColumnsFields)
                {
                    column.LoadComponentData(this);
                    _ = dataGrid.Columns;
                    dataGrid.Columns.Add(CreateDataGridColumn(column, false));
                    // Visibility is applied only when subscribed. IndexOf supplies the column's
                    // position in ColumnsFields.
                    if (IsSubscribed)
                        SetColumnVisibility(config.ColumnsFields.IndexOf(column),
                            column.IsVisible.ExpressionBool);
                }
            }
            catch (Exception e)
            {
                // Errors are logged only in runtime mode and are swallowed otherwise. Columns
                // added before the failure stay in the grid.
                if (Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.MGraphicsRuntime, e);
            }
        }

        private void ComputeTotalWidth()
        {
            try
            {
                if (dataGrid == null) return;

                // The cellHeight field serves as the running total of visible column widths.
                foreach (var col in dataGrid.Columns.Where(col => col.Visibility == Visibility.Visible))
                    cellHeight += col.Width.Value;

                // For example, visible widths of 100 and 150 against a grid width of 400 give 250
                // < 400, so one blank filler column is added.
                if (cellHeight < dataGrid.Width)
                {
                    var item = new MultiTagViewerItem();
                    item.Header = string.Empty;
                    item.Path = string.Empty;

                    dataGrid.Columns.Add(CreateDataGridColumn(item, false));
                }

                // The total is reset so the next call starts summing from zero.
                cellHeight = 0.0d;
            }
            catch (Exception e)
            {
                if (Program.IsRuntime)
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.MGraphicsRuntime, e);
            }
        }

        #endregion Functions
    }
}
