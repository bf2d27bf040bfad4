/*
 * Pushes changes from the grid's property objects into the WPF DataGrid and marks which properties
 * changed. ProcessPropertyChanged finds the property object that raised the event by comparing
 * references, applies the matching visual setting to dataGrid, and calls SetChanged with that
 * property's name. Senders it does not recognise go to the base class handler. Some settings, such
 * as the selected value and read-only state, reach dataGrid only while IsSubscribed is true.
 */
#region using

using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;

#endregion

namespace Graphics.Objects;

public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
{
    #region Public

    #region Protected

    /// <summary>
    /// Nothing is applied until _component is set, and three meta-notification names are dropped
    /// before any sender matching.
    /// </summary>
    private void ProcessPropertyChanged(
        object sender,
        PropertyChangedEventArgs e)
    {
        if (_component == null)
            return;
        // These names are ignored for every sender, so they never mark the object changed and
        // never reach the base handler.
        if (e.PropertyName == "IsCommonPropertyEqual")
            return;
        if (e.PropertyName == "AllowColumnConfig")
            return;
        if (e.PropertyName == "Error")
            return;

        if (sender == dataSource)
        {
            // The preview is rebuilt only when not subscribed; in both cases the data source is
            // flagged as changed.
            if (!IsSubscribed)
                RefreshPreview();
            SetChanged("DataSource");
        }
        else if (sender == columnIndex)
            SetChanged("ColumnIndex");
        else if (sender == depthIndex)
            SetChanged("DepthIndex");
        else if (sender == rowIndex)
            SetChanged("RowIndex");
        else if (sender == selectedValue)
        {
            if (IsSubscribed)
                dataGrid.SelectedValue = selectedValue.Expression;
            SetChanged("SelectedValue");
        }
        else if (sender == inputEnable)
        {
            if (IsSubscribed)
                dataGrid.IsReadOnly = RuntimeConfiguration.Program.IsRuntime ? !inputEnable.Value : true;
            SetChanged("InputEnable");
        }
        else if (sender == esign)
            SetChanged("Esign");
        else if (sender == cellAutoSize)
        {
            // Auto-size hands sizing to WPF: a NaN row height and SizeToCells columns fit their
            // content. The fixed-size properties are disabled so they cannot be edited meanwhile.
            if (cellAutoSize.Value)
            {
                // Equals is used because it treats NaN as equal to NaN, whereas == would always
                // report a difference.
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

            // Existing columns keep their own Width, so the grid-level width is copied onto each
            // one.
            foreach (var column in dataGrid.Columns)
                column.Width = dataGrid.ColumnWidth;

            // Row containers are fetched one by one, for each index in cellItems, so their heights
            // follow dataGrid.RowHeight.
            for (var i = 0; i < cellItems.Count; i++)
            {
                var row = DataGridHelper.GetRow(dataGrid, i);
                row.Height = dataGrid.RowHeight;
            }

            // Row height and column width are flagged too, since auto-size changes their effective
            // values.
            SetChanged("CellAutoSize");
            SetChanged("RowHeight");
            SetChanged("ColumnWidth");
        }
        else if (sender == columnHeaderBgd)
        {
            // Background and foreground share one header style, so the whole style is rebuilt
            // whenever either changes.
            dataGrid.ColumnHeaderStyle = CreateColumnHeaderStyle();
            SetChanged("ColumnHeaderBgd");
        }
        else if (sender == columnHeaderFgd)
        {
            dataGrid.ColumnHeaderStyle = CreateColumnHeaderStyle();
            SetChanged("ColumnHeaderFgd");
        }
        else if (sender == rowHeaderBgd)
        {
            dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
            SetChanged("RowHeaderBgd");
        }
        else if (sender == rowHeaderFgd)
        {
            dataGrid.RowHeaderStyle = CreateRowHeaderStyle();
            SetChanged("RowHeaderFgd");
        }
        else if (sender == background)
        {
            dataGrid.Background = background.SelectedBrush;
            SetChanged("Background");
        }
        else if (sender == foreground)
        {
            dataGrid.Foreground = foreground.SelectedBrush;
            SetChanged("Foreground");
        }
        else if (sender == lineColor)
        {
            // The line, alternate line and selected line colours are all applied together by
            // ApplySelectionBrushes.
            ApplySelectionBrushes();
            SetChanged("LineColor");
        }
        else if (sender == alternatedLineColor)
        {
            ApplySelectionBrushes();
            SetChanged("AlternatedLineColor");
        }
        else if (sender == selectedLine)
        {
            ApplySelectionBrushes();
            SetChanged("SelectedLine");
        }
        else if (sender == rowHeight)
        {
            dataGrid.RowHeight = rowHeight.Value;
            SetChanged("RowHeight");
        }
        else if (sender == columnWidth)
        {
            dataGrid.ColumnWidth = (DataGridLength)columnWidth.Value;
            foreach (var column in dataGrid.Columns)
                column.Width = dataGrid.ColumnWidth;
            SetChanged("ColumnWidth");
        }
        else if (sender == showGridLines)
        {
            SetLineStyle();
            SetChanged("ShowGridLines");
        }
        else if (sender == gFont)
        {
            dataGrid.FontFamily = gFont.GetFontFamily();
            dataGrid.FontSize = gFont.Size;
            // Any value other than true gives normal weight or style.
            dataGrid.FontWeight = gFont.Bold == true ? FontWeights.Bold : FontWeights.Normal;
            dataGrid.FontStyle = gFont.Italic == true ? FontStyles.Italic : FontStyles.Normal;
            SetChanged("Font");
        }
        else if (sender == numberOfDecimals)
            SetChanged("NumberOfDecimals");
        else
            base.ProcessPropertyChanged(sender, e);
    }

    #endregion

    #endregion
}
