/*
 * Builds an image column for the viewer's data grid and attaches or removes mouse handlers on its
 * cells. CreateColumn2 makes a template column whose cell is a Grid holding an Image and a Label.
 * When the item's images are dynamic, the image is bound through a multi-converter to per-row
 * source and image-list entries; otherwise it is loaded once from a file. CreateColumnCoverage and
 * DetachCellHandlers find a cell from the row's index and the item's position in
 * config.ColumnsFields, and share the handler fields so removal uses the delegates that were
 * added.
 */
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using WPFHelpers;
using WPFHelpers.Controls;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region Private Methods

        /// <summary>
        /// Crea una colonna
        /// </summary>
        /// <param name="column">colonna</param>
        /// <returns></returns>
        private DataGridColumn CreateColumn2(MultiTagViewerItem column)
        {
            DataGridTemplateColumn templateColumn = CreateTemplateColumn(column.Header);
            var dataTemplate = new DataTemplate();

            dataTemplate.DataType = typeof(MultiTagViewerRow);
            var grid = new FrameworkElementFactory(typeof(Grid));
            grid.SetValue(FrameworkElement.ToolTipProperty, null);

            var labelFactory = new FrameworkElementFactory(typeof(Label));
            var factory = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));

            // Dynamic images take precedence; the static file is read only when they are absent or
            // not dynamic.
            if (((GItemImage)column.GraphicObject).DynamicImages != null && ((GItemImage)column.GraphicObject).DynamicImages.IsDynamic)
            {
                MultiBinding multiBinding = new MultiBinding();
                multiBinding.Converter = new DynamicImageMultiConverter();
                // With ItemID 7 the paths are "[7][Image_DynSrc]" and "[7][Image_DynImages]",
                // indexing into the row's entry for that item.
                multiBinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", column.ItemID, "Image_DynSrc")) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true });
                multiBinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", column.ItemID, "Image_DynImages")));

                factory.SetBinding(Image.SourceProperty, multiBinding);

                if (base.IsSubscribed)
                {
                    // Only the first call for an item stores the index; later rebuilds keep the
                    // original value.
                    if (!columnIndexByItem.ContainsKey(column))
                    {
                        // Stores the grid's column count at this moment, as a string.
                        columnIndexByItem.Add(column, dataGrid.Columns.Count.ToString());
                    }
                }
            }
            else if (!string.IsNullOrEmpty(((GItemImage)column.GraphicObject).SrcFile.SourceFile))
            {
                // A failed open or decode is logged and leaves the image without a source; the
                // column is still built.
                try
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    // The stream becomes the bitmap's source, and EndInit then builds the image
                    // from it.
                    Stream stream = Paths.GetStream(((GItemImage)column.GraphicObject).SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                    bitmap.StreamSource = stream;
                    bitmap.EndInit();
                    factory.SetValue(Image.SourceProperty, bitmap);
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.MessageSeverity.error, ex);
                }
            }

            // The Label's Tag is bound to the whole row entry for this item, e.g. "[7]".
            labelFactory.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", column.ItemID)));

            // A negative width is clamped to zero before it is applied to the template column
            // below.
            if (column.Width < 0)
            {
                column.Width = 0;
            }
            // NaN lets the image size itself instead of using a fixed width.
            factory.SetValue(Image.WidthProperty, double.NaN);

            ApplyColumnHeaderStyle(templateColumn, column, null);

            grid.AppendChild(factory);
            grid.AppendChild(labelFactory);

            dataTemplate.VisualTree = grid;
            templateColumn.CellTemplate = dataTemplate;
            templateColumn.Width = column.Width;

            // Only dynamic columns keep a reference in DataGridColumnObject; static ones have it
            // reset to null.
            if (((GItemImage)column.GraphicObject).DynamicImages?.IsDynamic == true)
            {
                column.DataGridColumnObject = templateColumn;
                return column.DataGridColumnObject;
            }

            column.DataGridColumnObject = null;
            return templateColumn;
        }

        private void CreateColumnCoverage(MultiTagViewerItem column, ContentPresenter presenter)
        {
            // Looks the column up by its position in the configuration, so this position must
            // match the grid's column order.
            int columnIndex = config.ColumnsFields.IndexOf(column);
            MultiTagViewerRow row = presenter.Content as MultiTagViewerRow;

            if (row != null)
            {
                DataGridCell cell = DataGridHelper.GetCell(dataGrid, row.Index, columnIndex);

                if (cell != null)
                {
                    var dataRowItem = row.ElementAt(columnIndex);
                    // Exposes the item's value on the cell's Tag.
                    cell.Tag = dataRowItem.Value;

                    // Both handlers are created once and reused, so DetachCellHandlers can remove
                    // the exact delegate instances added here.
                    if (cellMouseDownHandler == null)
                    {
                        cellMouseDownHandler = OnCellMouseDown;
                    }
                    if (cellClickHandler == null)
                    {
                        cellClickHandler = OnPreviewMouseUpRow;
                    }
                    cell.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellMouseDownHandler);
                    cell.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellClickHandler);
                }
            }
        }

        /// <summary>
        /// Undoes CreateColumnCoverage for one cell, using the same row and column lookup.
        /// </summary>
        private void DetachCellHandlers(MultiTagViewerItem column, ContentPresenter presenter)
        {
            int columnIndex = config.ColumnsFields.IndexOf(column);

            MultiTagViewerRow row = presenter.Content as MultiTagViewerRow;

            if (row != null)
            {
                DataGridCell cell = DataGridHelper.GetCell(dataGrid, row.Index, columnIndex);
                {
                    if (cell != null)
                    {
                        var dataRowItem = row.ElementAt(columnIndex);
                        // If the handlers were never created, nothing was attached and there is
                        // nothing to remove.
                        if (cellMouseDownHandler != null)
                        {
                            cell.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellMouseDownHandler);
                        }
                        if (cellClickHandler != null)
                        {
                            cell.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellClickHandler);
                        }
                    }
                    return;
                }
            }
        }

        #endregion Private Methods
    }
}
