using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        private void RefreshColumnCells(int columnIndex)
        {
            // Cell handlers only exist in the viewer, so there is nothing to detach elsewhere.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
            {
                return;
            }

            if (rows == null)
            {
                return;
            }

            // Locks the row list so it cannot change while rows are walked and detached.
            lock (rows)
            {
                foreach (MultiTagViewerRow row in rows)
                {
                    if (!row.IsHandlerRegistered)
                    {
                        continue;
                    }

                    // The flag is cleared before detaching, so a row is detached at most once
                    // until it is registered again.
                    row.IsHandlerRegistered = false;
                    // Scrolling to items is switched off while a cell is looked up and restyled,
                    // then switched back on for the next row.
                    DataGridHelper.CanScrollToItem = false;
                    StyleCellContent(row, columnIndex);
                    DataGridHelper.CanScrollToItem = true;
                }
            }
        }

        private void BindCellContent(MultiTagViewerRow row, int columnIndex)
        {
            // Grid rows start at Config.StartIndex, so a row with Index 12 and StartIndex 10 is
            // grid row 2. A null cell means the row is not realized, and it is skipped.
            DataGridCell cell = DataGridHelper.GetCell(dataGrid, row.Index - Config.StartIndex, columnIndex);
            if (cell == null)
            {
                return;
            }

            MultiTagViewerItem item = config.ColumnsFields[columnIndex];
            // The order of the type checks matters: any item that is not a button, check box,
            // image or combo box falls through to the plain-cell handlers.
            if (item.GraphicObject is GItemButton)
            {
                AttachRowHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemCheckBox)
            {
                AttachCheckBoxHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemImage)
            {
                AttachCellHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemComboBox)
            {
                AttachSelectionHandler(item, (ContentPresenter)cell.Content);
            }
            else
            {
                AttachHandlers(item, (ContentPresenter)cell.Content);
            }
        }

#if false // repeat of MultiTagViewer.22.cs
        /// <summary>
        /// Refreshes every configured column in index order; does nothing until the configuration
        /// and its column list exist.
        /// </summary>
        private void RefreshAllColumns()
        {
            if (Config == null || Config.ColumnsFields == null)
            {
                return;
            }

            List<MultiTagViewerRow> registeredRows = new List<MultiTagViewerRow>();
            if (rows != null)
            {
                lock (rows)
                {
                    foreach (MultiTagViewerRow row in rows)
                    {
                        if (row.IsHandlerRegistered)
                        {
                            registeredRows.Add(row);
                        }
                    }
                }
            }

            for (int columnIndex = 0; columnIndex < Config.ColumnsFields.Count; columnIndex++)
            {
                // Rows registered at the start are detached in every column, not only the first.
                foreach (MultiTagViewerRow row in registeredRows)
                {
                    row.IsHandlerRegistered = true;
                }

                RefreshColumnCells(columnIndex);
            }
        }
#endif

        /// <summary>
        /// Mirror of BindCellContent: picks the detach routine by the same item type, so a cell is
        /// detached the same way it was attached.
        /// </summary>
        private void StyleCellContent(MultiTagViewerRow row, int columnIndex)
        {
            DataGridCell cell = DataGridHelper.GetCell(dataGrid, row.Index - Config.StartIndex, columnIndex);
            if (cell == null)
            {
                return;
            }

            MultiTagViewerItem item = config.ColumnsFields[columnIndex];
            if (item.GraphicObject is GItemButton)
            {
                DetachRowHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemCheckBox)
            {
                DetachCheckBoxHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemImage)
            {
                DetachCellHandlers(item, (ContentPresenter)cell.Content);
            }
            else if (item.GraphicObject is GItemComboBox)
            {
                DetachSelectionHandler(item, (ContentPresenter)cell.Content);
            }
            else
            {
                DetachHandlers(item, (ContentPresenter)cell.Content);
            }
        }

        private void LoadColumnItems()
        {
            try
            {
                foreach (MultiTagViewerItem item in config.ColumnsFields)
                {
                    item.LoadComponentData(this);
                    DataGridColumn column = CreateDataGridColumn(item, false);
                    dataGrid.Columns.Add(column);
                    // Column visibility is applied from the item's expression only once
                    // subscribed; before that, columns keep their created visibility.
                    if (IsSubscribed)
                    {
                        SetColumnVisibility(config.ColumnsFields.IndexOf(item), item.IsVisible.ExpressionBool);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only at runtime; elsewhere they are dropped and the remaining
                // columns are not added.
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Server, ex);
                }
            }
        }

        private void RebuildGridColumns()
        {
            try
            {
                if (dataGrid == null)
                {
                    return;
                }

                foreach (DataGridColumn column in dataGrid.Columns)
                {
                    if (column.Visibility == Visibility.Visible)
                    {
                        // Only visible columns count toward the total width. The sum is reset to
                        // zero after use, so each rebuild starts from nothing.
                        maxWidth += column.Width.Value;
                    }
                }

                // When visible columns are narrower than the grid, an empty filler column is added
                // to take up the rest of the width.
                if (maxWidth < dataGrid.Width)
                {
                    MultiTagViewerItem filler = new MultiTagViewerItem();
                    filler.Header = string.Empty;
                    filler.Path = string.Empty;
                    dataGrid.Columns.Add(CreateDataGridColumn(filler, false));
                }

                maxWidth = 0d;
            }
            catch (Exception ex)
            {
                if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, RuntimeSource.Server, ex);
                }
            }
        }
    }
}
