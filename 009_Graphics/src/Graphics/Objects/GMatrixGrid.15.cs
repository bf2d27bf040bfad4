/*
 * Keeps a WPF DataGrid's selected cell in line with the grid's row, column and depth index
 * expressions and with a screen tag, and deep-copies the grid's property objects on Clone.
 * SyncSelection and RefreshSelectionFromTag read the index expressions, check them, and then
 * change the selection. GetCell depends on GetRow to find the row container before it looks for
 * the cell inside it. When a container has not been generated yet, both methods scroll it into
 * view and try once more. ResolveTagName turns a '#' tag reference into a tag name read through
 * CompiledObject, and it can register OnScreenTagChanged so that later tag changes select the cell
 * again.
 */
#nullable enable

using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class GMatrixGrid : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
        private void SyncSelection()
        {
            int row;
            int col;
            // A row expression that is not an integer leaves the selection alone, and isRefreshing
            // is then never set.
            if (!int.TryParse(rowIndex.Expression, out row))
            {
                return;
            }

            isRefreshing = true;
            if (!string.IsNullOrEmpty(columnIndex.Expression))
            {
                // The parse result is ignored, so text that is not numeric gives col 0, which is
                // the first column.
                int.TryParse(columnIndex.Expression, out col);
            }
            else if (dataGrid.SelectedCells.Count > 0)
            {
                var dataGridCellInfo = dataGrid.SelectedCells[0];
                var columns = dataGrid.Columns;
                // IndexOf returns -1 for a column that is not in the collection. GetCell then
                // returns null and the current selection stays as it is.
                col = columns.IndexOf(dataGridCellInfo.Column);
            }
            else
                col = 0;

            var selectedCell = GetCell(row, col);
            if (selectedCell != null)
            {
                // The selection is only cleared once a replacement cell exists. This keeps a
                // failed lookup from leaving the grid with no selection.
                dataGrid.SelectedCells.Clear();
                dataGrid.SelectedCells.Add(WPFHelpers.MockHelper.Mock.CreateDataGridCellInfo(selectedCell));
            }

            isRefreshing = false;
        }

        private void RefreshSelectionFromTag()
        {
            int index;
            string name;
            if (!int.TryParse(depthIndex.Expression, out index))
            {
                return;
            }

            // The depth index must fall within 0 to size-1. For example, with size 5, index 5
            // returns and selects nothing.
            if (index < 0)
                return;

            if (CurrentTagName.StartsWith("#"))
                name = ResolveTagName(CurrentTagName, false);
            else
                name = CurrentTagName;

            var size = ResolveTagSize(name, 2);
            if (index >= size)
                return;

            SelectCurrentCell(index, false);
        }

        private void ScheduleSelectionUpdate()
        {
            if (string.IsNullOrEmpty(selectedValue.Expr))
                return;

            if (dataGrid.SelectedCells.Count > 0)
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(UpdateCellText), DispatcherPriority.ContextIdle);
        }

        public DataGridCell GetCell(int row, int column)
        {
            const bool retry = true;
            // A negative column, for example -1 from IndexOf, returns null before any row lookup.
            if (column < 0)
                return null;

            var rowContainer = this.GetRow(row);

            if (rowContainer == null)
                return null;

            // once the row is obtained, the next step is to find the cell presenter
            var presenter = WPFHelpers.MockHelper.Mock.FindVisualChild<DataGridCellsPresenter>(rowContainer);
            if (presenter == null)
                return null;

            // try to obtain the cell but it may not have been generated yet
            var cell =
                (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, retry);
            // If the cell was generated on the first attempt, it is returned without scrolling.
            if (cell != null)
                return cell;

            // now try to bring into view and retry
            if (dataGrid.Columns.Count > column)
                dataGrid.ScrollIntoView(dataGrid.Items[row], dataGrid.Columns[column]);

            return (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(presenter.ItemContainerGenerator, column, retry);
        }

        public DataGridRow GetRow(int index)
        {
            DataGridRow row = null;

            // A negative index or a null grid returns null.
            if (index >= 0)
            {
                if (dataGrid != null)
                {
                    row = (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGrid.ItemContainerGenerator, index, true);
                    if (row == null)
                    {
                        if (dataGrid.Items.Count > index)
                        {
                            // UpdateLayout forces pending layout first. The scroll only happens
                            // when the item at index is a CellHelper, and the retry can still
                            // return null.
                            dataGrid.UpdateLayout();
                            var rowModel = dataGrid.Items[index] as CellHelper;
                            if (rowModel != null)
                            {
                                dataGrid.ScrollIntoView(rowModel);
                            }
                        }

                        row = (DataGridRow)WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGrid.ItemContainerGenerator, index, true);
                    }
                }
            }

            return row;
        }

        public override object Clone()
        {
            var clone = (GMatrixGrid)base.Clone();

            // Each property object is replaced by its own Clone, so the copy does not share these
            // instances with the original. Because of the 'as' casts, a Clone of another type
            // would leave the property null.
            clone.DataSource = DataSource.Clone() as GPropEditTag;
            clone.ColumnIndex = ColumnIndex.Clone() as GExpr;
            clone.RowIndex = RowIndex.Clone() as GExpr;
            clone.DepthIndex = DepthIndex.Clone() as GExpr;
            clone.SelectedValue = SelectedValue.Clone() as GExpr;
            clone.AltLineColor = AltLineColor.Clone() as GPropBrush;
            clone.Background = Background.Clone() as GPropBrush;
            clone.Foreground = Foreground.Clone() as GPropBrush;
            clone.ColumnHeaderBgd = ColumnHeaderBgd.Clone() as GPropBrush;
            clone.ColumnHeaderFgd = ColumnHeaderFgd.Clone() as GPropBrush;
            clone.LineColor = LineColor.Clone() as GPropBrush;
            clone.RowHeaderBgd = RowHeaderBgd.Clone() as GPropBrush;
            clone.RowHeaderFgd = RowHeaderFgd.Clone() as GPropBrush;
            clone.SelectedLine = SelectedLine.Clone() as GPropBrush;
            clone.ColumnWidth = ColumnWidth.Clone() as GPropEditDouble;
            clone.RowHeight = RowHeight.Clone() as GPropEditDouble;
            clone.Font = Font.Clone() as GFont;
            clone.InputEnable = InputEnable.Clone() as GPropBool;
            clone.ShowGridLines = ShowGridLines.Clone() as GPropBool;

            clone.CellAutoSize = CellAutoSize.Clone() as GPropBool;

            clone.NumberOfDecimals = NumberOfDecimals.Clone() as GNumberOfDecimals;
            clone.Esign = Esign.Clone() as GEsignConfig;
            return clone;
        }

        private string ResolveTagName(string theTag, bool enableRtc)
        {
            string result = "";
            var colNo = "";
            var index = -1;
            try
            {
                // A bracket counts as an index only when it comes before the first dot or when
                // there is no dot. For "#Tag[3].Field", colNo is "3", index is 3, and theTag
                // becomes "#Tag.Field".
                if (theTag.Contains("[") && (!theTag.Contains(".") || theTag.IndexOf("[") < theTag.IndexOf(".")))
                {
                    var startIndex = theTag.IndexOf("[");
                    var endIndex = theTag.IndexOf("]");
                    colNo = theTag.Substring(startIndex + 1, endIndex - startIndex - 1);
                    int.TryParse(colNo, out index);
                    theTag = theTag.Substring(0, startIndex) + theTag.Substring(endIndex + 1, theTag.Length - endIndex - 1);
                }

                string fullName;
                // Continuing that example, fullName becomes "#Tag.Field._Name". A missing '#' is
                // added in front.
                if (theTag.EndsWith("._Name"))
                    fullName = theTag;
                else
                    fullName = theTag + "._Name";

                if (fullName[0] != '#')
                    fullName = "#" + fullName;

                var document = ParentDocument;
                var theOriginalTag = AbstractGObject.GetStrippedSourceName(CurrentTagName);
                // The current tag is stripped of its bracket index in the same way, so it can be
                // looked up in the document's ScreenTags dictionary.
                if (theOriginalTag.Contains("[") && (!theOriginalTag.Contains(".") || theOriginalTag.IndexOf("[") < theOriginalTag.IndexOf(".")))
                {
                    var startIndex = theOriginalTag.IndexOf("[");
                    var endIndex = theOriginalTag.IndexOf("]");
                    theOriginalTag = theOriginalTag.Substring(0, startIndex) + theOriginalTag.Substring(endIndex + 1, theOriginalTag.Length - endIndex - 1);
                }

                if (document != null && document.ScreenTags.Dic.ContainsKey(theOriginalTag))
                {
                    isLoading = true;
                }

                if (IsSubscribed)
                {
                    if (CompiledObject != null)
                    {
                        // Registration happens only when the caller passes true.
                        if (enableRtc)
                        {
                            CompiledObject.RegisterOnScreenTagChanged(new ScreenTagChangedHandler(OnScreenTagChanged));
                        }

                        result = CompiledObject.getScreenTagValue(fullName).ToString();

                        // The stripped index is put back into the resolved value before its first
                        // dot. For example, "Other.X" becomes "Other[3].X", and "Other" becomes
                        // "Other[3]". A result equal to the "?????" literal is left unchanged.
                        if (index >= 0 && result != "?????")
                        {
                            if (result.Contains("."))
                                result = result.Insert(result.IndexOf("."), "[" + colNo + "]");
                            else
                                result = result + "[" + colNo + "]";
                        }
                    }
                }
            }
            catch
            {
            }

            // The result is an empty string when the object is not subscribed, when CompiledObject
            // is null, or when any exception was swallowed, for example Substring failing on a '['
            // with no ']'.
            return result;
        }

        private void OnScreenTagChanged(string name)
        {
            // The cell is selected again at currentIndex with true every time a screen tag change
            // is reported.
            SelectCurrentCell(currentIndex, true);
        }
    }
}
