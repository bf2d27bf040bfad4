using ConfigSuite.AttributeHelper;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.RuntimeConfiguration;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Messages;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        #region HANDLERS
        
#if false // repeat of GMatrixGrid.9.cs
        private void OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(selectedValue.Expr))
            {
                return;
            }

            if (dataGrid.SelectedCells.Count <= 0)
            {
                return;
            }

            var info = dataGrid.SelectedCells[0];
            int y = 0;
            int x = dataGrid.Columns.IndexOf(info.Column);

            var itemInfo = dataGrid.SelectedCells[0];
            if (itemInfo.Item is CellHelper)
            {
                // The row number is taken from the row's title text; if it does not parse, the row
                // stays 0.
                int.TryParse(((CellHelper)itemInfo.Item).Title, out y);
            }

            // Index expressions are written before the value lookup, so they update even when no
            // text cell is found.
            UpdateIndexExpressions();

            var cell = GetCell(y, x);

            if (cell != null && cell.Content is TextBlock valueText)
            {
                selectedValue.Expression = valueText.Text;
            }
        }

        private void UpdateIndexExpressions()
        {
            // A locked control keeps its row and column expressions unchanged.
            if (IsLocked)
            {
                return;
            }

            if (!string.IsNullOrEmpty(columnIndex.Expr))
            {
                var info = dataGrid.SelectedCells[0];
                columnIndex.Expression = dataGrid.Columns.IndexOf(info.Column).ToString();
            }

            if (string.IsNullOrEmpty(rowIndex.Expr))
            {
                return;
            }

            var rowInfo = dataGrid.SelectedCells[0];
            // Row expression is only set for rows backed by a CellHelper.
            if (rowInfo.Item is not CellHelper cellHelper)
            {
                return;
            }

            rowIndex.Expression = cellHelper.Title;
        }
#endif

#if false // repeat of GMatrixGrid.9.cs (OnTagKeyDown)
        private void OnTagInputKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the typed row number; other keys leave the grid untouched.
            if (e.Key != Key.Enter)
            {
                return;
            }

            // Non-numeric input is logged as an error and the navigation buttons are refreshed;
            // the grid is not rebuilt.
            if (!int.TryParse(((TextBox)sender).Text, out int row))
            {
                UpdateNavigationButtons();
                RuntimeLogger.Log(
                    LogLevel.MessageSeverity.Error,
                    RuntimeSource.Graphics,
                    string.Format(ConfigSuite.Internationalization.StringTable.MatrixGrid_DepthError, Name.Text));
                return;
            }

            // Negative row numbers go to the first row rather than being rejected.
            if (row < 0)
            {
                this.RebuildGrid(0, true);
                return;
            }

            string tagName;
            // A data source expression starting with "#" needs the tag-start marker stripped from
            // the current tag name before the size lookup.
            if (!DataSource.Expr.StartsWith("#"))
            {
                tagName = this.CurrentTagName;
            }
            else
            {
                tagName = RemoveTagStart(this.CurrentTagName, false);
            }

            // Row bound comes from the tag's size in dimension 2; an entry at or past it is
            // clamped to the last row (size minus one).
            int newCrrentRow = Kernel.Tag.ViewerTagManager.GetTagSize(tagName, 2);

            if (row >= newCrrentRow)
            {
                this.RebuildGrid(newCrrentRow - 1, true);
                return;
            }

            this.RebuildGrid(row, true);
        }
#endif

#if false // repeat of GMatrixGrid.9.cs
        private void OnFirstClick(object sender, RoutedEventArgs e)
        {
            First();
        }
#endif

        private void OnBeforeClick(object sender, RoutedEventArgs e)
        {
            Before();
        }

#if false // repeat of GMatrixGrid.9.cs
        private void OnNextClick(object sender, RoutedEventArgs e)
        {
            Next();
        }

        private void OnLastClick(object sender, RoutedEventArgs e)
        {
            Last();
        }
#endif

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Grid height leaves room for the toolbar plus a 10-unit margin.
            this.dataGrid.Height = Math.Max(0, WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0).Height - this.ToolbarPanel.Height - 10);

            this.dataGrid.Width = WPFHelpers.MockHelper.Mock.GetSizeChangedValues(e, 0).Width;

            return;
        }

        #endregion

        #region EVENTS
#if false // repeat of GMatrixGrid.9.cs
        protected override void ProcessPropertyChanged(object obj, PropertyChangedEventArgs e)
        {
            // Sender and args are captured together so the queued callback sees the values from
            // this call.
            var pars = new { sender = obj, args = e };

            // At runtime the change may arrive off the UI thread, so it is queued on the
            // dispatcher; with no dispatcher the change is dropped.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                var dispatcher = DispatcherObject;

                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(
                        new Action(() =>
                        {
                            this.OnSourcePropertyChanged(pars.sender, pars.args);
                        }));
                }
                return;
            }

            this.OnSourcePropertyChanged(pars.sender, pars.args);
        }
#endif
        #endregion
    }
}
