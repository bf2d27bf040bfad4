/*
 * Keeps a paged matrix grid's page index, pager footer and selected cell in step with bound tag
 * values and index expressions. ProcessEvent is the entry point: it checks which property or cell
 * binding raised the event, then either writes a formatted tag value into a cell or reruns a
 * selection routine. SelectCurrentCell handles a page change: it drops cell subscriptions, stores
 * the new currentIndex, rebuilds the columns, subscribes again, refreshes the pager and reselects
 * the cell named by the row and column expressions. currentIndex is the state shared by the pager,
 * the depth expression and the selection code.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace Graphics.Objects
{
    /// <summary>
    /// controllo che implementa griglia
    /// </summary>
    public partial class GMatrixGrid :
        #region Eredità
        AbstractObjectWithItems,
        #endregion

        #region Interfacce
        ICloneable, IEventHandler, INumberOfDecimals
        #endregion
    {
        #region Metodi privati
        /// <summary>
        /// Gestisce lo stato dei bottoni di spostamento nella tabella
        /// </summary>
        private void UpdatePagerButtons()
        {
            // A name starting with '#' is first resolved to a real tag name. The page count is
            // whatever ResolveTagSize returns for that tag with argument 2.
            string tagName = CurrentTagName.StartsWith('#'.ToString()) ?
                ResolveTagName(CurrentTagName, false) : CurrentTagName;
            var page = ResolveTagSize(tagName, 2);

            var tbPage = WPFHelpers.MockHelper.Mock.FindVisualChild<TextBox>(footerPanel);
            if (tbPage != null)
            {
                tbPage.Text = currentIndex.ToString();
            }

            // With 3 pages, index 0 disables first and before and enables last and next, and index
            // 2 does the reverse. With a single page, last and next stay disabled at any index.
            var buttons = WPFHelpers.MockHelper.Mock.FindAllVisualChild<Button>(footerPanel);
            foreach (var btn in buttons)
            {
                switch (btn.Name)
                {
                    case "btnFirst":
                    case "btnBefore":
                        btn.IsEnabled = currentIndex != 0;
                        break;
                    case "btnLast":
                    case "btnNext":
                        btn.IsEnabled = currentIndex != page - 1 && page != 1;
                        break;
                }
            }
        }

        /// <summary>
        /// Ricalcola l'indice dei riferimenti di pagina in base al valore corrente
        /// </summary>
        private void SyncDepthExpression()
        {
            // The depth expression is written back only when it is bound, so an unbound depth
            // index stays empty.
            if (!string.IsNullOrEmpty(depthIndex.Expr))
            {
                depthIndex.Expression = currentIndex.ToString();
            }
        }

        private void SelectCurrentCell(int index, bool changePage = true)
        {
            // Subscriptions are removed before the columns are rebuilt and added again afterwards,
            // so the new columns' cells are the ones that receive tag events.
            SetCellsSubscription(Engine, false);
            currentIndex = index;
            CreateColumns();
            SetCellsSubscription(Engine, true);
            UpdatePagerButtons();

            // Both indexes start at -1, which means unbound. int.TryParse writes 0 when parsing
            // fails, so a bound but unparsable expression counts as 0, not as unbound.
            int row = -1;
            int col = -1;
            if (!string.IsNullOrEmpty(columnIndex.Expr))
            {
                int.TryParse(columnIndex.Expression, out col);
            }
            if (!string.IsNullOrEmpty(rowIndex.Expr))
            {
                int.TryParse(rowIndex.Expression, out row);
            }

            // If only one index is bound, the other defaults to 0: a row of "3" with no column
            // expression selects row 3, column 0. If neither is bound, the selection is left as it
            // is.
            if (row != -1 || col != -1)
            {
                if (row == -1)
                    row = 0;
                if (col == -1)
                    col = 0;

                var cell = GetCell(row, col);
                if (cell != null)
                {
                    dataGrid.SelectedCells.Clear();
                    dataGrid.SelectedCells.Add(WPFHelpers.MockHelper.Mock.CreateDataGridCellInfo(cell));
                }
            }

            // Passing false leaves the depth expression unchanged, for callers that change the
            // page without rewriting it.
            if (changePage)
                SyncDepthExpression();
        }

        private void SyncSelectionFromGrid()
        {
            int col;
            // Nothing happens unless the column expression parses to an index inside the grid's
            // current columns; for example, "5" with 4 columns returns at once.
            if (!int.TryParse(columnIndex.Expression, out col) || col < 0 || col >= dataGrid.Columns.Count)
                return;

            // isRefreshing is true only while the selection is being replaced and is cleared at
            // the end.
            isRefreshing = true;
            int row = 0;
            // The row comes from the row expression when that has text, otherwise from the Title
            // of the first selected cell's CellHelper, and otherwise it is 0.
            if (!string.IsNullOrEmpty(rowIndex.Expression))
            {
                int.TryParse(rowIndex.Expression, out row);
            }
            else if (dataGrid.SelectedCells.Count > 0)
            {
                var selected = dataGrid.SelectedCells[0];
                if (selected.Item is CellHelper helper)
                {
                    int.TryParse(helper.Title, out row);
                }
            }

            var cell = GetCell(row, col);
            if (cell != null)
            {
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(WPFHelpers.MockHelper.Mock.CreateDataGridCellInfo(cell));
            }
            isRefreshing = false;
        }
        #endregion

        #region Public Methods
        public void UpdateZIndex() // aggiorna ZIndex
        {
            // Reapplies the current page, which rebuilds the columns and writes the index back
            // into the depth expression.
            SelectCurrentCell(currentIndex, true);
        }

        public void ProcessEvent(IEvent ev)
        {
            // Events are matched in order against the object in ev.Info, and only the first
            // matching branch runs.
            if (ev.Info == tagProperty)
            {
                UpdateZIndex();
                return;
            }

            else if (ev.Info is CellBinding)
            {
                // tag events
                var arg = ev.Info as CellBinding;
                int row = arg.Position.Row, col = arg.Position.Column;

                var cell = GetCell(row, col);
                if (cell == null || !(cell.Content is TextBlock))
                    return;

                var tagKey = arg.Value.Tag as TagKey;
                if (tagKey == null)
                    return;

                // Quality is checked only when the ValueOnBadQuality property is missing or false.
                // In that case any quality other than 192 replaces the value with "----".
                bool showStateCode = false;
                ITagProperty state = Kernel.Tag.ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, (byte)PropArrayNames.ValueOnBadQuality), false);
                if (state == null || !state.ValueBool)
                {
                    ITagProperty tmpIInfo = Kernel.Tag.ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, (byte)PropArrayNames.Quality), false);
                    if (tmpIInfo != null && tmpIInfo.ValueInt != 192)
                    {
                        showStateCode = true;
                    }
                }

                string stateCode = "----";
                if (!showStateCode)
                {
                    // Float values go through the exponential converter with the configured number
                    // of decimals, and other types show their raw string.
                    if (arg.Value.Type == EnumTagType.Float)
                    {
                        WPFHelpers.Converters.ExponentialToDoubleConverter conv = new WPFHelpers.Converters.ExponentialToDoubleConverter();
                        stateCode = conv.Convert(arg.Value.ValueString, arg.Value.GetType(), NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture).ToString();
                    }
                    else
                    {
                        stateCode = arg.Value.ValueString;
                    }
                }

                (cell.Content as TextBlock).Text = stateCode;

                // The text is also copied into the second slot of the stored item array, but only
                // when that row, that column and an array of at least two elements exist.
                if (cellItems.Count > row && cellItems[row].List.Count > col)
                {
                    if (cellItems[row].List[col] is object[] values && values.Length > 1)
                    {
                        values[1] = stateCode;
                    }
                }

                // A selected cell republishes its new text through selectedValue when that
                // property is bound.
                if (cell.IsSelected && !string.IsNullOrEmpty(selectedValue.Expr))
                {
                    selectedValue.Expression = (cell.Content as TextBlock).Text;
                }

                if (!cellAutoSize.Value)
                    return;

                // Setting the width to 0 and then back to SizeToCells makes the column size itself
                // again to fit the new text.
                var column = dataGrid.Columns[col];
                column.Width = 0;
                dataGrid.InvalidateVisual();
                column.Width = DataGridLength.SizeToCells;
                dataGrid.InvalidateVisual();
                ScheduleSelectionUpdate();
            }
            else if (ev.Info == rowIndex)
            {
                // coordinates events
                SyncSelection();
            }

            else if (ev.Info == columnIndex)
            {
                // defines which cell is selected and calls it
                SyncSelectionFromGrid();
            }

            else if (ev.Info == depthIndex)
            {
                RefreshSelectionFromTag();
            }
            else if (ev.Info == selectedValue)
            {
                ScheduleSelectionUpdate();
            }
        }
        #endregion
    }
}
