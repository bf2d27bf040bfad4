using Graphics.Objects.Properties;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Windows.Controls;
using WPFHelpers.Converters;
using WPFHelpers.MockHelper;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
#if false // repeat of GMatrixGrid.13.cs
        public void Last()
        {
            int tagSize = 0;
            string tagName = CurrentTagName;
            // Names starting with '#' are resolved before the size lookup.
            if (CurrentTagName.StartsWith('#'.ToString()))
                tagName = ResolveTagName(CurrentTagName, false);
            tagSize = ViewerTagManager.GetTagSize(tagName, 2);

            RebuildGrid(tagSize - 1, true);
        }
#endif

        private void UpdateNavigationButtons()
        {
            int size = 0;
            string tagName = CurrentTagName;
            if (CurrentTagName.StartsWith('#'.ToString()))
                tagName = ResolveTagName(CurrentTagName, false);
            size = ViewerTagManager.GetTagSize(tagName, 2);

            TextBox tb = Mock.FindVisualChild<TextBox>(ToolbarPanel);
            if (tb != null)
                tb.Text = currentDepth.ToString();

            foreach (var i in Mock.FindAllVisualChild<Button>(ToolbarPanel))
                switch (i.Name)
                {
                    case "btnBefore":
                    case "btnFirst":
                        i.IsEnabled = currentDepth != 0;
                        break;
                    case "btnNext":
                    case "btnLast":
                        // A single-layer tag disables forward navigation even at depth 0.
                        i.IsEnabled = currentDepth != (size - 1) && size != 1;
                        break;
                }
        }

        private void UpdateDepthExpression()
        {
            // The depth is only written back when a depth expression is configured.
            if (string.IsNullOrEmpty(depthIndex.Expr))
                return;
            depthIndex.Expression = currentDepth.ToString();
        }

#if false // repeat of GMatrixGrid.14.cs
        public void UpdateZIndex()
        {
            RebuildGrid(currentDepth, true);
        }
#endif

        private void RebuildGrid(int page, bool bReset = true)
        {
            // Tags are unsubscribed before the columns are rebuilt and subscribed again after, so
            // the cell bindings follow the new depth layer.
            SubscribeTags(Engine, false);
            currentDepth = page;
            CreateColumns();
            SubscribeTags(Engine, true);

            UpdateNavigationButtons();

            int row = -1, column = -1;
            if (!string.IsNullOrEmpty(columnIndex.Expr))
                int.TryParse(columnIndex.Expression, out column);
            if (!string.IsNullOrEmpty(rowIndex.Expr))
                int.TryParse(rowIndex.Expression, out row);

            // If only one index expression parses, the other defaults to 0, so a cell in the first
            // row or column is still selected.
            if (row != -1 || column != -1)
            {
                if (row == -1)
                    row = 0;
                if (column == -1)
                    column = 0;

                DataGridCell cell = GetCell(row, column);

                if (cell != null)
                {
                    dataGrid.SelectedCells.Clear();
                    dataGrid.SelectedCells.Add(Mock.CreateDataGridCellInfo(cell));
                }
            }

            // With bReset false, the depth expression is left unchanged.
            if (bReset)
                UpdateDepthExpression();
        }

#if false // repeat of GMatrixGrid.14.cs
        public void ProcessEvent(IEvent ev)
        {
            if (ev.Info == columnIndex)
            {
                SelectCellsFromIndexes();
                return;
            }
            if (ev.Info == rowIndex)
            {
                ApplySelectionFromIndexes();
                return;
            }
            if (ev.Info == depthIndex)
            {
                RefreshTagSize();
                return;
            }
            if (ev.Info == selectedValue)
            {
                DeferSelectedValueUpdate();
                return;
            }
            if (ev.Info is CellBinding)
            {
                CellBinding binding = (CellBinding)ev.Info;
                int row = binding.Position.Row;
                int column = binding.Position.Column;

                DataGridCell cell = GetCell(row, column);

                if (cell == null)
                    return;

                if ((cell.Content as TextBlock) == null)
                    return;

                TagKey tagKey = binding.Property.Tag as TagKey;
                if (tagKey == null)
                    return;

                bool invalid = false;
                // Property 116 is read as a flag. Only when it is missing or false is property 4
                // checked, and any value other than 192 marks the cell invalid.
                ITagProperty val = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, (byte)116), false);
                if ((val == null) || !val.ValueBool)
                {
                    // If property 4 cannot be read, the value is still shown as valid.
                    ITagProperty quality = ViewerTagManager.GetTagProperty(new TagKey(tagKey.Name, (byte)4), false);
                    if ((quality != null) && (quality.ValueInt != 192))
                        invalid = true;
                }

                string tmp;

                // Invalid values show dashes instead of a stale number, and the dashes also go
                // into the backing item and the selected value.
                if (invalid)
                    tmp = "----";
                else if (binding.Property.Type == Kernel.Tag.EnumTagType.Analog)
                {
                    ExponentialToDoubleConverter converter = new ExponentialToDoubleConverter();

                    // Analog values are formatted with the configured number of decimals in the
                    // current culture, so the cell text follows the local decimal separator.
                    tmp = converter.Convert(binding.Property.ValueString, binding.Property.GetType(), NumberOfDecimals.Value, System.Globalization.CultureInfo.CurrentCulture).ToString();
                }
                else
                    tmp = binding.Property.ValueString;

                (cell.Content as TextBlock).Text = tmp;

                // Keeps the backing row items in step with the display: element 1 of a cell's
                // array holds the shown text. The bounds checks skip cells that have no backing
                // entry.
                if (row < cellItems.Count && column < cellItems[row].List.Count && cellItems[row].List[column] is object[])
                {
                    if ((cellItems[row].List[column] as object[]).Length > 1)
                        (cellItems[row].List[column] as object[])[1] = tmp;
                }

                // When the updated cell is selected, its new text is pushed into the
                // selected-value expression.
                if (cell.IsSelected && !string.IsNullOrEmpty(selectedValue.Expr))
                    selectedValue.Expression = (cell.Content as TextBlock).Text;

                if (cellAutoSize.Value)
                {
                    DataGridColumn dataGridColumn = dataGrid.Columns[column];
                    // Setting the width to 0 before SizeToCells makes the column measure again, so
                    // it can shrink to fit a shorter value as well as grow.
                    dataGridColumn.Width = 0d;
                    dataGrid.InvalidateVisual();
                    dataGridColumn.Width = DataGridLength.SizeToCells;
                    dataGrid.InvalidateVisual();
                }
                return;
            }
            if (ev.Info == tagProperty)
            {
                UpdateZIndex();
                return;
            }
        }
#endif
    }
}
