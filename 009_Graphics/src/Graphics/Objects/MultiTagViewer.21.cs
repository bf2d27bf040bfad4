/*
 * Keeps a data grid's selection state in sync: each selection change writes the selected index
 * into SelectedGridIndex, moves a highlight brush onto the selected row, and in cell-selection
 * mode keeps the current cell selected. In viewer mode, the two row-handler methods lock the rows
 * collection and call UpdateCell once for each row not yet flagged, covering every column or just
 * one. Both turn off DataGridHelper.CanScrollToItem while cells update.
 */
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        void OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dtgData = (DataGrid)sender;

            // WPF reports -1 when nothing is selected, so the expression then holds "-1".
            SelectedGridIndex.Expression = dtgData.SelectedIndex.ToString();
            // Runs before the cell logic so the highlight follows the new selection even if that
            // logic throws.
            ApplySelectedRowBackground(dtgData);

            try
            {
                // Only for non-full-row selection whose current cell is a MultiTagViewerRow and
                // whose item asks to select text on focus; any exception here is swallowed.
                if (dtgData.SelectionUnit != DataGridSelectionUnit.FullRow && dtgData.SelectedCells.Count > 0 && dtgData.CurrentCell is { Item: MultiTagViewerRow, } && dtgData.CurrentCell.Item is MultiTagViewerRow mtvr && mtvr.Current is { Value: { MultiTagItem: not null, }, } p && p.Value.MultiTagItem.SelectTextOnFocus)
                {
                    dtgData.SelectedCells.Add(dtgData.CurrentCell);
                }
            }
            catch { }
        }

        /// <summary>
        /// Restores every realized row's saved background first, then saves and replaces the
        /// selected row's. This order keeps the highlight brush from being saved as the original
        /// background when the same row is selected again. Rows not realized by the generator
        /// return null and are skipped. If ConvertToBrush yields null, the existing background
        /// stays.
        /// </summary>
        void ApplySelectedRowBackground(DataGrid grid)
        {
            if (grid == null || grid.ItemsSource == null)
            {
                return;
            }

            foreach (var item in grid.ItemsSource)
            {
                var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (row != null && row.Tag != null && row.Tag is Brush)
                {
                    row.Background = row.Tag as Brush;
                    row.Tag = null;
                }
            }

            if (grid.SelectedItem is MultiTagViewerRow)
            {
                var selectedRow = grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem) as DataGridRow;
                if (selectedRow != null)
                {
                    selectedRow.Tag = selectedRow.Background;
                    selectedRow.Background = selectedLineStyle.ConvertToBrush(true) ?? selectedRow.Background;
                }
            }
        }

        /// <summary>
        /// Does nothing outside viewer mode, when rows is null, or before the grid is loaded;
        /// exceptions are logged as warnings.
        /// </summary>
        void RegisterRowHandlers()
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer || rows == null)
            {
                return;
            }

            try
            {
                if (dataGrid.IsLoaded)
                {
                    var locker = rows;
                    var handlerWasAlreadyRegistered = false;
                    try
                    {
                        // Monitor.Enter sets the flag only once the lock is taken, so the finally
                        // block releases only a lock actually held.
                        Monitor.Enter(locker, ref handlerWasAlreadyRegistered);
                        foreach (var mtr in rows)
                        {
                            // The flag marks a row as processed so later calls skip it.
                            if (!mtr.IsHandlerRegistered)
                            {
                                mtr.IsHandlerRegistered = true;
                                DataGridHelper.CanScrollToItem = false;

                                for (int c = 0; c < dataGrid.Columns.Count; c++)
                                {
                                    UpdateCell(mtr, c);
                                }
                                DataGridHelper.CanScrollToItem = true;
                            }
                        }
                    }
                    finally
                    {
                        if (handlerWasAlreadyRegistered)
                        {
                            Monitor.Exit(locker);
                        }
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Creator, ex);
            }

        }

        /// <summary>
        /// Single-column variant, with no IsLoaded check and no exception handling. Once any call
        /// flags a row, later calls for other columns skip that row.
        /// </summary>
        void UpdateRowHandlers(int column)
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
            {
                return;
            }

            if (rows != null)
            {
                var locker = rows;
                var handlerWasAlreadyRegistered = false;
                try
                {
                    // Gain exclusive lock.
                    Monitor.Enter(locker, ref handlerWasAlreadyRegistered);
                    foreach (var mtr in rows)
                    {
                        if (!mtr.IsHandlerRegistered)
                        {
                            mtr.IsHandlerRegistered = true;
                            DataGridHelper.CanScrollToItem = false;
                            UpdateCell(mtr, column);
                            DataGridHelper.CanScrollToItem = true;
                        }
                    }
                }
                finally
                {
                    if (handlerWasAlreadyRegistered)
                    {
                        Monitor.Exit(locker);
                    }
                }
            }
        }
    }
}
