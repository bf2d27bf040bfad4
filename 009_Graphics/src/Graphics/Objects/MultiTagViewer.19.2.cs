using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using ConfigSuite.ProjectSettings.LogLevel;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that value is stored as well.
            SelectedGridIndex.Expression = ((Selector)sender).SelectedIndex.ToString();
            UpdateRowBackgrounds((DataGrid)sender);

            try
            {
                // This applies only to cell selection modes. The current cell is added to the
                // selection when its item has SelectTextOnFocus set.
                if (((DataGrid)sender).SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    if (((DataGrid)sender).SelectedCells.Count > 0)
                    {
                        var cell = ((DataGrid)sender).CurrentCell;
                        if (cell.Item is MultiTagViewerRow row)
                        {
                            var current = row.Current;
                            if (current.Value != null)
                            {
                                cell = ((DataGrid)sender).CurrentCell;
                                row = (MultiTagViewerRow)cell.Item;
                                current = row.Current;
                                if (current.Value.MultiTagItem != null)
                                {
                                    cell = ((DataGrid)sender).CurrentCell;
                                    row = (MultiTagViewerRow)cell.Item;
                                    current = row.Current;
                                    if (current.Value.MultiTagItem.SelectTextOnFocus)
                                    {
                                        ((DataGrid)sender).SelectedCells.Add(((DataGrid)sender).CurrentCell);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ändert die Zeilenfarbe am selctedItem.
        /// </summary>
        /// <param name="tableControl"></param>
        private void UpdateRowBackgrounds(DataGrid tableControl)
        {
            if (tableControl != null)
            {
                if (tableControl.ItemsSource != null)
                {
                    var items = tableControl.ItemsSource.GetEnumerator();
                    try
                    {
                        while (items.MoveNext())
                        {
                            // ContainerFromItem returns null for items that have no generated row,
                            // such as rows scrolled out of view, so those rows are skipped.
                            DataGridRow row = tableControl.ItemContainerGenerator.ContainerFromItem(items.Current) as DataGridRow;
                            if (row != null)
                            {
                                if (row.Tag is System.Windows.Media.Brush)
                                {
                                    row.Background = row.Tag as System.Windows.Media.Brush;
                                    row.Tag = null;
                                }
                            }
                        }
                    }
                    finally
                    {
                        (items as IDisposable)?.Dispose();
                    }

                    if (tableControl.SelectedItem != null)
                    {
                        if (tableControl.SelectedItem is MultiTagViewerRow)
                        {
                            var row = tableControl.ItemContainerGenerator.ContainerFromItem(tableControl.SelectedItem) as DataGridRow;
                            if (row != null)
                            {
                                // The original background is kept in Tag so the next selection
                                // change can restore it. The restore loop above must run first;
                                // otherwise this row would lose its highlight straight away and
                                // its saved colour would be overwritten.
                                row.Tag = row.Background;
                                // When the style yields no brush, the row keeps its background,
                                // and Tag holds that same brush.
                                row.Background = this.selectedLineStyle.ConvertToBrush(true) ?? row.Background;
                            }
                        }
                    }
                }
            }
        }

#if false // repeat of MultiTagViewer.21.cs
        private void RegisterRowHandlers()
        {
            // Cells are bound only in the runtime viewer.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                return;

            if (rows == null)
                return;

            try
            {
                // Rows are not flagged before the grid is loaded, so a later call still binds
                // them.
                if (this.dataGrid.IsLoaded)
                {
                    // Locking rows keeps it from changing while the rows are walked.
                    lock (rows)
                    {
                        foreach (var item in rows)
                        {
                            if (!item.IsHandlerRegistered)
                            {
                                // The flag is set before binding, so each row is bound once. Later
                                // calls skip rows that are already flagged.
                                item.IsHandlerRegistered = true;
                                // Scrolling to items is turned off while cells are bound and
                                // turned back on afterwards.
                                DataGridHelper.CanScrollToItem = false;
                                for (int counter = 0; counter < dataGrid.Columns.Count; counter++)
                                {
                                    BindCellContent(item, counter);
                                }

                                DataGridHelper.CanScrollToItem = true;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(MessageSeverity.Error, RuntimeSource.Application, ex);
            }
        }
#endif

        private void HookRowAt(int counter)
        {
            if (!ConfigSuite.RuntimeConfiguration.Program.IsViewer)
                return;

            if (rows == null)
                return;

            lock (rows)
            {
                foreach (var item in rows)
                {
                    if (!item.IsHandlerRegistered)
                    {
                        item.IsHandlerRegistered = true;
                        DataGridHelper.CanScrollToItem = false;
                        // Only the column at counter is bound here, yet the row is flagged.
                        // RegisterRowHandlers will then skip the row's other columns.
                        BindCellContent(item, counter);
                        DataGridHelper.CanScrollToItem = true;
                    }
                }
            }
        }
    }
}
