/*
 * Keeps the grid control in step with the object's property objects and raises change
 * notifications. One handler serves every watched property, and the sender is matched by reference
 * against each backing field in turn. The first match updates the grid, reports the change by
 * public property name and returns. Changes from any other sender go to the base class's
 * ProcessPropertyChanged.
 */
using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void OnSourcePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Until the component exists, every change is dropped, including ones that would reach
            // the base handler.
            if (_component == null) return;
            // These three property names are ignored whichever object raised them, so they never
            // reach the per-sender branches or the base handler.
            if (e.PropertyName == "IsCommonPropertyEqual")
            {
                return;
            }

            if (e.PropertyName == "AllowColumnConfig")
            {
                return;
            }

            if (e.PropertyName == "Error")
            {
                return;
            }

            if (sender == dataSource)
            {
                // The preview is rebuilt only while not subscribed; when subscribed, only the
                // change notification is raised.
                if (!IsSubscribed)
                    RefreshPreview();
                SetChanged(nameof(DataSource));
                return;
            }

            if (sender == rowIndex)
            {
                SetChanged(nameof(RowIndex));
                return;
            }

            if (sender == columnIndex)
            {
                SetChanged(nameof(ColumnIndex));
                return;
            }

            if (sender == depthIndex)
            {
                SetChanged(nameof(DepthIndex));
                return;
            }

            if (sender == selectedValue)
            {
                // The grid's selected value is pushed only while subscribed, but the notification
                // is raised either way.
                if (IsSubscribed)
                    dataGrid.SelectedValue = selectedValue.Expression;
                SetChanged(nameof(SelectedValue));
                return;
            }

            if (sender == inputEnable)
            {
                // Outside runtime the grid is always read-only. At runtime it is read-only exactly
                // when inputEnable.Value is false.
                if (IsSubscribed)
                    dataGrid.IsReadOnly = RuntimeConfiguration.Program.IsRuntime ? !inputEnable.Value : true;
                SetChanged(nameof(InputEnable));
                return;
            }

            if (sender == cellAutoSize)
            {
                // Auto-size replaces the fixed row height and column width with automatic sizing
                // and disables the two manual properties. Turning it off restores both from their
                // stored values and re-enables them.
                if (cellAutoSize.Value == true)
                {
                    // Equals is used because NaN == NaN is false, while
                    // double.NaN.Equals(double.NaN) is true, so a grid already on auto height is
                    // not reassigned.
                    if (!dataGrid.RowHeight.Equals(double.NaN))
                        dataGrid.RowHeight = double.NaN;
                    if (!dataGrid.ColumnWidth.Equals(DataGridLength.SizeToCells))
                        dataGrid.ColumnWidth = DataGridLength.SizeToCells;
                    rowHeight.IsEnabled = false;
                    columnWidth.IsEnabled = false;
                }
                else
                {
                    dataGrid.RowHeight = rowHeight.Value;
                    dataGrid.ColumnWidth = (DataGridLength)columnWidth.Value;
                    rowHeight.IsEnabled = true;
                    columnWidth.IsEnabled = true;
                }

                // Setting the grid-wide width does not change columns that already exist, so each
                // column is given the new width. The first cellItems.Count rows are likewise given
                // the new height.
                foreach (DataGridColumn column in dataGrid.Columns)
                    column.Width = dataGrid.ColumnWidth;

                for (int i = 0; i < cellItems.Count; i++)
                    DataGridHelper.GetRow(dataGrid, i).Height = dataGrid.RowHeight;

                // All three are reported because toggling auto-size changes the effective row
                // height and column width too.
                SetChanged(nameof(CellAutoSize));
                SetChanged(nameof(RowHeight));
                SetChanged(nameof(ColumnWidth));
                return;
            }

            if (sender == columnHeaderBackground)
            {
                // The background and foreground branches both rebuild the whole header style, so
                // each one also picks up the other's current value.
                dataGrid.ColumnHeaderStyle = BuildHeaderStyle();
                SetChanged(nameof(ColumnHeaderBgd));
                return;
            }

            if (sender == columnHeaderFgd)
            {
                dataGrid.ColumnHeaderStyle = BuildHeaderStyle();
                SetChanged(nameof(ColumnHeaderFgd));
                return;
            }
            if (sender == rowHeaderBackground)
            {
                // The row-header branches rebuild the whole row-header style in the same way.
                dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
                SetChanged(nameof(RowHeaderBgd));
                return;
            }
            if (sender == rowHeaderForeground)
            {
                dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
                SetChanged(nameof(RowHeaderFgd));
                return;
            }

            if (sender == background)
            {
                dataGrid.Background = background.SelectedBrush;
                SetChanged(nameof(Background));
                return;
            }

            if (sender == foreground)
            {
                dataGrid.Foreground = foreground.SelectedBrush;
                SetChanged(nameof(Foreground));
                return;
            }

            if (sender == lineColor)
            {
                // The three line-colour properties all go through ApplyBrushes, so a change to one
                // reapplies all of them together.
                ApplyBrushes();
                SetChanged(nameof(LineColor));
                return;
            }

            if (sender == alternatedLineColor)
            {
                ApplyBrushes();
                SetChanged("AlternatedLineColor");
                return;
            }

            if (sender == selectedLine)
            {
                ApplyBrushes();
                SetChanged(nameof(SelectedLine));
                return;
            }

            if (sender == rowHeight)
            {
                dataGrid.RowHeight = rowHeight.Value;
                SetChanged(nameof(RowHeight));
                return;
            }
            // Unlike the row-height branch, this one also copies the width into every existing
            // column.
            if (sender == columnWidth)
            {
                dataGrid.ColumnWidth = (DataGridLength)columnWidth.Value;
                foreach (DataGridColumn column in dataGrid.Columns)
                    column.Width = dataGrid.ColumnWidth;
                SetChanged(nameof(ColumnWidth));
                return;
            }

            if (sender == showGridLines)
            {
                SetLineStyle();
                SetChanged(nameof(ShowGridLines));
                return;
            }

            if (sender == font)
            {
                dataGrid.FontFamily = font.GetFontFamily();
                dataGrid.FontSize = font.Size;
                // Only a true Bold or Italic gives the bold or italic style; any other value gives
                // Normal.
                dataGrid.FontWeight = font.Bold == true ? FontWeights.Bold : FontWeights.Normal;
                dataGrid.FontStyle = font.Italic == true ? FontStyles.Italic : FontStyles.Normal;
                SetChanged(nameof(Font));
                return;
            }

            // No visual update is made here; only the notification is raised.
            if (sender == numberOfDecimals)
            {
                SetChanged(nameof(NumberOfDecimals));
                return;
            }

            if (sender == esignConfig) // Para atualizar o e-sign
            {
                SetChanged(nameof(Esign));
                return;
            }

            // A sender that matched no field is passed to the base class.
            base.ProcessPropertyChanged(sender, e);
        }
    }
}
