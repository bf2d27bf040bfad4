/*
 * Pushes per-row dynamic values from the rows collection into the cells of one DataGrid column,
 * either as image sources or as background and foreground brushes. Both methods hold the lock on
 * rows and walk every row. For each row they step the row's own enumerator to the requested
 * column, look up the generated DataGridRow, its cells presenter and the DataGridCell, and skip
 * any row whose visual containers cannot be obtained. Values come from the row's Current entry, so
 * the column stepping must happen before any cell is touched.
 */
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using Kernel.Tag;
using System.Windows.Controls.Primitives;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Private methods

        /// <summary>
        /// Sets the Image inside the given column's cell of every generated row to the image
        /// converted from that row's value; does nothing when image is null.
        /// </summary>
        private void ApplyImages(GItemImage image, int columnIndex)
        {
            if (image == null)
                return;

            // The whole pass runs under the lock on rows, so other code locking the same
            // collection cannot change it while the rows are enumerated.
            lock (rows)
            {
                using (IEnumerator<MultiTagViewerRow> it = rows.GetEnumerator())
                {
                    MultiTagViewerRow currentRow;
                    int columnsCount = 0;
                    while (it.MoveNext())  //loop by rows
                    {
                        currentRow = it.Current;
                        // Reset followed by columnIndex + 1 MoveNext calls (three calls for
                        // columnIndex 2) leaves the row's Current at the entry read at the end of
                        // this iteration.
                        currentRow.Reset();
                        columnsCount = 0;
                        while (columnsCount <= columnIndex)  //loop by columns
                        {
                            currentRow.MoveNext();
                            columnsCount++;
                        }
                        // ContainerFromItem returns null for rows whose container has not been
                        // generated yet, so those rows are skipped rather than failing.
                        DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(currentRow);
                        if (dataGridRow == null)
                            continue;
                        DataGridCellsPresenter dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                        if (dataGridCellsPresenter == null)
                        {
                            // The cells presenter may not exist until layout has run, so layout is
                            // forced once and the lookup retried before giving up on this row.
                            dataGrid.UpdateLayout();
                            dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                            if (dataGridCellsPresenter == null)
                                continue;
                        }
                        // Fetches the cell container at columnIndex from the presenter's
                        // generator; a null or non-cell result skips the row.
                        DataGridCell cell = WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGridCellsPresenter.ItemContainerGenerator, columnIndex, true) as DataGridCell;
                        if (cell == null)
                            continue;
                        // Without a logical expression on the image's dynamic settings, no row
                        // gets a new source.
                        if (image.DynamicImages.DynamicExpression.LogicalExpr == null)
                            continue;
                        Image img = WPFHelper.FindVisualChild<Image>(cell);
                        if (img == null)
                            continue;
                        // Only the first Image found in the cell's visual tree receives the
                        // converted value.
                        img.Source = currentRow.Current.Value.ConvertToImageSource();
                    }
                }
            }
        }

        /// <summary>
        /// Applies each row's dynamic background and foreground brushes to the cell at columnIndex
        /// and to the control the item reports for that cell, and marks the item's brush settings
        /// as dynamically changed.
        /// </summary>
        private void ApplyColors(MultiTagViewerItem image, int columnIndex)
        {
            if (image == null)
                return;

            lock (rows)
            {
                Brush dynamicBackgroundBrush;
                Brush dynamicForegroundBrush;
                MultiTagViewerRow currentRow;
                Control cellControl;
                using (IEnumerator<MultiTagViewerRow> it = rows.GetEnumerator())
                {
                    while (it.MoveNext())  //loop by rows
                    {
                        currentRow = it.Current;
                        currentRow.Reset();
                        int columnsCount = 0;
                        while (columnsCount <= columnIndex)  //loop by columns
                        {
                            currentRow.MoveNext();
                            columnsCount++;
                        }
                        //until DataGridCell is generated, we have a null
                        DataGridRow dataGridRow = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromItem(currentRow);
                        if (dataGridRow == null)
                            continue;
                        DataGridCellsPresenter dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                        if (dataGridCellsPresenter == null)
                        {
                            dataGrid.UpdateLayout();
                            dataGridCellsPresenter = WPFHelper.FindVisualChild<DataGridCellsPresenter>(dataGridRow);
                            if (dataGridCellsPresenter == null)
                                continue;
                        }

                        DataGridCell cell = WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGridCellsPresenter.ItemContainerGenerator, columnIndex, true) as DataGridCell;
                        if (cell == null)
                        {
                            // When the cell is not generated, scrolling the row and column into
                            // view makes the grid create it, then the lookup is repeated.
                            dataGrid.ScrollIntoView(currentRow, dataGrid.Columns[columnIndex]);
                            cell = (DataGridCell)WPFHelpers.MockHelper.Mock.ContainerFromIndex(dataGridCellsPresenter.ItemContainerGenerator, columnIndex, true);
                        }

                        // The control is obtained even if cell is still null, and every later use
                        // of cell or cellControl checks for null.
                        cellControl = image.GetControl(cell);
                        dynamicBackgroundBrush = currentRow.Current.Value.GetBackgroundBrush();

                        if (dynamicBackgroundBrush != null)
                        {
                            if (cell != null)
                            {
                                cell.Background = dynamicBackgroundBrush;
                            }
                            if (cellControl != null)
                            {
                                // The brush is only assigned when the control has none or holds a
                                // different one, avoiding redundant property changes.
                                if (cellControl.Background == null || cellControl.Background.Equals(dynamicBackgroundBrush) == false)
                                {
                                    cellControl.Background = dynamicBackgroundBrush;
                                }
                            }
                            // Records on the item that its background was set from a dynamic
                            // value, once for every row that produced a background brush.
                            image.Background.DynamicChanged = true;

                            // For a CheckBox, the brush is also set on the first Grid in the cell
                            // and on the Grid nested inside it, so the check box's own layout
                            // panels show the same background.
                            if (cellControl is CheckBox)
                            {
                                Grid chkGrid = WPFHelper.FindVisualChild<Grid>(cell);
                                if (chkGrid != null)
                                {
                                    chkGrid.Background = dynamicBackgroundBrush;
                                    chkGrid = WPFHelper.FindVisualChild<Grid>(chkGrid);
                                    if (chkGrid != null)
                                    {
                                        chkGrid.Background = dynamicBackgroundBrush;
                                    }
                                }
                            }
                        }

                        dynamicForegroundBrush = currentRow.Current.Value.GetForegroundBrush();
                        // A null foreground brush ends work on this row, but any background brush
                        // set above stays applied.
                        if (dynamicForegroundBrush == null)
                            continue;

                        if (cell != null)
                        {
                            cell.Foreground = dynamicForegroundBrush;
                        }
                        if (cellControl != null)
                        {
                            if (cellControl.Foreground == null || cellControl.Foreground.Equals(dynamicForegroundBrush) == false)
                            {
                                cellControl.Foreground = dynamicForegroundBrush;
                            }
                        }
                        image.Foreground.DynamicChanged = true;

                        // A CheckBox's label text is drawn by a TextBlock in the cell, so it gets
                        // the foreground brush directly.
                        if (cellControl is CheckBox)
                        {
                            TextBlock txtbox = WPFHelper.FindVisualChild<TextBlock>(cell);
                            if (txtbox != null)
                            {
                                txtbox.Foreground = dynamicForegroundBrush;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
