using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ConfigSuite.AttributeHelper;
using Kernel;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Seleziona la cella identificate dai valori degli expression index
        /// </summary>
        private void SelectCellsFromIndexes()
        {
            int column;
            if (!int.TryParse(columnIndex.Expression, out column) || column < 0)
                return;
            if (column >= dataGrid.Columns.Count)
                return;

            // IsLocked is held while the selection is rewritten, so code that checks it can tell
            // these changes come from the indexes and not from the user. Both exits that return
            // early do so before the lock is taken.
            IsLocked = true;
            int row = 0;
            if (!string.IsNullOrEmpty(rowIndex.Expression))
            {
                // If parsing fails, int.TryParse leaves row at 0, so the first row is used.
                int.TryParse(rowIndex.Expression, out row);
            }
            else if (dataGrid.SelectedCells.Count > 0)
            {
                // With no row expression, the row is taken from the selected item's Title, which
                // must parse as an integer. Otherwise row stays 0.
                var selectedInfo = dataGrid.SelectedCells[0];
                if (selectedInfo.Item is CellHelper helper)
                    int.TryParse(helper.Title, out row);
            }

            var cell = GetCell(row, column);
            if (cell != null)
            {
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(WPFHelpers.MockHelper.Mock.CreateDataGridCellInfo(cell));
            }
            IsLocked = false;
        }

        /// <summary>
        /// Seleziona la cella identificate dai valori delle proprietà RowIndex e ColumnIndex
        /// </summary>
        private void ApplySelectionFromIndexes()
        {
            int row;
            if (!int.TryParse(rowIndex.Expression, out row))
                return;

            IsLocked = true;
            int column = 0;
            if (!string.IsNullOrEmpty(columnIndex.Expression))
            {
                // If parsing fails, column is 0.
                int.TryParse(columnIndex.Expression, out column);
            }
            else if (dataGrid.SelectedCells.Count > 0)
            {
                // IndexOf returns -1 when the column is not found, and GetCell then returns null,
                // so the selection is left as it was.
                column = dataGrid.Columns.IndexOf(dataGrid.SelectedCells[0].Column);
            }

            var cell = GetCell(row, column);
            if (cell != null)
            {
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(WPFHelpers.MockHelper.Mock.CreateDataGridCellInfo(cell));
            }
            IsLocked = false;
        }

        /// <summary>
        /// Ricostruisce la griglia se l'indice di profondità rientra nella dimensione del tag
        /// </summary>
        private void RefreshTagSize()
        {
            int depth;
            // The depth must be in the range [0, size). For example, a size of 4 accepts depths 0
            // to 3. Negative or unparsable values are ignored.
            if (!int.TryParse(depthIndex.Expression, out depth) || depth < 0)
                return;

            // Names that start with "#" are passed through ResolveTagName before the size lookup.
            string tagName = CurrentTagName.StartsWith("#") ? ResolveTagName(CurrentTagName, false) : CurrentTagName;
            int size = Kernel.Tag.ViewerTagManager.GetTagSize(tagName, 2);
            if (depth >= size)
                return;

            RebuildGrid(depth, false);
        }

        /// <summary>
        /// Accoda l'aggiornamento delle celle quando è presente un valore selezionato
        /// </summary>
        private void DeferSelectedValueUpdate()
        {
            if (string.IsNullOrEmpty(selectedValue.Expr))
                return;
            // ContextIdle makes UpdateCells run only after pending layout and input work, once the
            // selection has settled. It runs only when a selected-value expression exists and a
            // cell is selected.
            if (dataGrid.SelectedCells.Count > 0)
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateCellText), DispatcherPriority.ContextIdle);
        }

#if false // repeat of GMatrixGrid.15.cs
        /// <summary>
        /// Seleziona la cella presente in riga e colonna specificato
        /// </summary>
        /// <param name="row">Riga</param>
        /// <param name="column">Colonna</param>
        /// <returns>La cella corrispondente, null in caso contrario</returns>
        public DataGridCell GetCell(int row, int column)
        {
            if (column < 0) return null;
            DataGridRow rowContainer = GetRow(row);
            if (rowContainer == null) return null;

            var presenter = WPFHelpers.MockHelper.Mock.FindVisualChild<DataGridCellsPresenter>(rowContainer);
            if (presenter == null) return null;

            // With row virtualization a cell that is off screen may have no container yet, so a
            // null here is not final.
            DataGridCell cell = (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, true);
            if (cell != null) return cell;

            // Scrolling the column into view lets the grid build the cell, then the lookup is
            // tried a second time. If the column index is out of range, no scroll happens and the
            // second lookup is expected to give null again.
            if (dataGrid.Columns.Count > column)
            {
                dataGrid.ScrollIntoView(((ItemsControl)dataGrid).Items[row],
                    dataGrid.Columns[column]);
            }
            cell = (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, true);
            return cell;
        }

        /// <summary>
        /// Seleziona la riga indicata
        /// </summary>
        /// <param name="index">Indice della riga</param>
        /// <returns>La riga corrispondente, null in caso contrario</returns>
        public DataGridRow GetRow(int index)
        {
            if (index < 0) return null;
            if (dataGrid == null) return null;

            var rowContainer = (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(((ItemsControl)dataGrid).ItemContainerGenerator, index, true);
            if (rowContainer != null) return rowContainer;

            // The same fallback applies to rows. UpdateLayout runs first so the generator is
            // current, then ScrollIntoView builds the row container before the final lookup. Items
            // that are not CellHelper are never scrolled to.
            if (dataGrid.Items.Count > index)
            {
                dataGrid.UpdateLayout();
                var item = ((ItemsControl)dataGrid).Items[index] as CellHelper;
                if (item != null)
                    dataGrid.ScrollIntoView(item);
            }

            return (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(((ItemsControl)dataGrid).ItemContainerGenerator, index, true);
        }

        public override object Clone()
        {
            // Each display property is assigned the result of its own Clone instead of the source
            // grid's reference. A property added to the class must also be added here, or the
            // clone will keep the source's instance.
            GMatrixGrid grid = (GMatrixGrid)base.Clone();

            grid.DataSource = DataSource.Clone() as GPropEditTag;
            grid.ColumnIndex = ColumnIndex.Clone() as GExpr;
            grid.RowIndex = RowIndex.Clone() as GExpr;
            grid.DepthIndex = DepthIndex.Clone() as GExpr;
            grid.SelectedValue = SelectedValue.Clone() as GExpr;
            grid.AltLineColor = AltLineColor.Clone() as GPropBrush;
            grid.Background = Background.Clone() as GPropBrush;
            grid.Foreground = Foreground.Clone() as GPropBrush;
            grid.ColumnHeaderBgd= ColumnHeaderBgd.Clone() as GPropBrush;
            grid.ColumnHeaderFgd = ColumnHeaderFgd.Clone() as GPropBrush;
            grid.LineColor = LineColor.Clone() as GPropBrush;
            grid.RowHeaderBgd = RowHeaderBgd.Clone() as GPropBrush;
            grid.RowHeaderFgd = RowHeaderFgd.Clone() as GPropBrush;
            grid.SelectedLine = SelectedLine.Clone() as GPropBrush;
            grid.ColumnWidth = ColumnWidth.Clone() as GPropEditDouble;
            grid.RowHeight = RowHeight.Clone() as GPropEditDouble;
            grid.Font= Font.Clone() as GFont;
            grid.InputEnable = InputEnable.Clone() as GPropBool;
            grid.ShowGridLines = ShowGridLines.Clone() as GPropBool;
            grid.CellAutoSize = CellAutoSize.Clone() as GPropBool;
            grid.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
            grid.Esign = Esign.Clone() as GEsignConfig;

            return grid;
        }
#endif
    }
}
