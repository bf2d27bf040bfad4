/*
 * Handles user interaction on the matrix grid. Selecting a cell copies its text and its row and
 * column into the bound expressions. Enter in the page box jumps to a typed index kept within the
 * tag's size. The pager buttons forward to First, Next, Before and Last. Resizing fits the grid
 * above the footer. Property changes are queued onto the dispatcher at runtime.
 */
using Graphics.Objects.Properties;
using Kernel;
using WPFHelpers;
using System.Windows.Controls;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Threading;
using ConfigSuite;
using ConfigSuite.Internationalization;
using Kernel.Messages;
using Kernel.Tag;
using System.Windows;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // Selection is ignored unless a selected-value expression is bound.
            if (string.IsNullOrEmpty(selectedValue.Expr))
                return;

            if (dataGrid.SelectedCells.Count > 0)
            {
                var cellInfo = dataGrid.SelectedCells[0];
                int row = 0;
                int col = dataGrid.Columns.IndexOf(cellInfo.Column);

                if (dataGrid.SelectedCells[0].Item is CellHelper)
                {
                    // Row stays 0 when the item is not a CellHelper or its Title is not an
                    // integer.
                    int.TryParse(((CellHelper)dataGrid.SelectedCells[0].Item).Title, out row);
                }

                // Index expressions are updated before the cell text is read; the count check
                // above guarantees at least one selected cell.
                UpdateIndexExpressions();

                var cell = GetCell(row, col);
                if (cell != null)
                {
                    if (cell.Content is TextBlock)
                        selectedValue.Expression = (cell.Content as TextBlock).Text;
                }
            }
            else
                return;
        }
        void UpdateIndexExpressions()
        {
            // No index expression is written while isRefreshing is set.
            if (isRefreshing)
                return;

            if (!string.IsNullOrEmpty(columnIndex.Expr))
            {
                // The column index is the selected column's position in the grid's Columns
                // collection.
                columnIndex.Expression = dataGrid.Columns.IndexOf(dataGrid.SelectedCells[0].Column).ToString();
            }

            if (!string.IsNullOrEmpty(rowIndex.Expr))
            {
                var cell = dataGrid.SelectedCells[0];
                if (cell.Item is CellHelper)
                {
                    rowIndex.Expression = ((CellHelper)cell.Item).Title;
                }
            }
        }

        void OnTagKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                var tb = sender as TextBox;

                // Non-integer input resets the pager buttons and logs a warning naming this
                // object.
                if (!int.TryParse(tb.Text, out int nextindex))
                {
                    UpdatePagerButtons();
                    RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, RuntimeSource.Page, string.Format(StringTable.MatrixGrid_DepthError, Name.Text));
                    return;
                }

                if (nextindex >= 0)
                {
                    string result;

                    // An expression starting with "#" means CurrentTagName must be resolved first.
                    if (DataSource.Expr.StartsWith("#"))
                        result = ResolveTagName(CurrentTagName, false);
                    else
                        result = CurrentTagName;

                    int number = ResolveTagSize(result, 2);

                    // The index is clamped to the size: with a size of 5, input 7 selects 4, input
                    // 3 selects 3, and a negative input selects 0 below.
                    if (nextindex < number)
                        SelectCurrentCell(nextindex, true);
                    else
                        SelectCurrentCell(number - 1, true);
                }
                else
                {
                    SelectCurrentCell(0, true);
                }
            }
        }

        void OnFirstClick(object sender, RoutedEventArgs e)
        {
            First();
        }

        void OnNextClick(object sender, RoutedEventArgs e)
        {
            Next();
        }

        void Before_Click(object sender, RoutedEventArgs e)
        {
            Before();
        }

        void OnLastClick(object sender, RoutedEventArgs e)
        {
            Last();
        }

        void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            dataGrid.Width = WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0).Width;
            // The footer and a 10-unit margin are subtracted: a new height of 300 with a 40-high
            // footer gives 250, never below 0.
            dataGrid.Height = Math.Max(0, WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0).Height - footerPanel.Height - 10);
        }

        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Outside runtime the change is handled synchronously.
            if (!RuntimeConfiguration.Program.IsRuntime)
            {
                OnSourcePropertyChanged(obj, e);
                return;
            }

            Dispatcher dispatcher;

            // With no dispatcher available, the change is dropped.
            if ((dispatcher = DispatcherObject) == null)
                return;

            // BeginInvoke queues the handler to run later on the dispatcher's thread rather than
            // on the caller's thread.
            dispatcher.BeginInvoke(new Action(() =>
            {
                OnSourcePropertyChanged(obj, e);
            }));
        }
    }
}
