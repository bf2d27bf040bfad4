/*
 * Builds image columns for the viewer's data grid and adds or removes mouse handlers on single
 * grid cells. CreateColumn3 makes a template column whose cell is a Grid holding an Image and a
 * Label, with the Label's Tag bound to the row's entry for the item. The image comes either from a
 * multi-binding over the row's dynamic image data or from a bitmap loaded once from the item's
 * source file. AttachCellHandlers and DetachCellHandlers find a cell by row index and by the
 * item's position in config.ColumnsFields, and they share the handler fields so detaching removes
 * the same delegates that attaching added.
 */
using System;
using System.IO;
using System.Linq;
using WPFHelpers;
using WPFHelpers.Controls;
using Graphics.Objects;
using System.Windows.Data;
using ConfigSuite.ProjectSettings;
using System.Windows;
using System.Windows.Controls;
using Graphics.Objects.ItemObjects;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using Kernel.Helpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        #region Methods

        private DataGridColumn CreateColumn3(MultiTagViewerItem mtvi)
        {
            DataGridTemplateColumn column = CreateHeaderColumn(mtvi.Header);

            DataTemplate template = new DataTemplate();
            template.DataType = typeof(MultiTagViewerRow);

            FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
            grid.SetValue(FrameworkElement.ToolTipProperty, null);

            FrameworkElementFactory labelTagAssociated = new FrameworkElementFactory(typeof(System.Windows.Controls.Label));
            FrameworkElementFactory image = new FrameworkElementFactory(typeof(Image));

            // The item's graphic object is cast to GItemImage, so this method assumes every item
            // it gets wraps an image.
            bool isDynamic = ((GItemImage)mtvi.GraphicObject).DynamicImages != null && ((GItemImage)mtvi.GraphicObject).DynamicImages.IsDynamic;

            if (isDynamic)
            {
                // Both bindings index the row first by ItemID and then by a key, and the converter
                // combines the current source value with the image set into one Source.
                MultiBinding multi = new MultiBinding {
                    Converter = new DynamicImageMultiConverter()
                };
                multi.Bindings.Add(new Binding($"[{mtvi.ItemID}][Image_DynSrc]") { 
                    Mode = BindingMode.TwoWay, 
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, 
                    NotifyOnSourceUpdated = true, 
                    NotifyOnTargetUpdated = true 
                });
                multi.Bindings.Add(new Binding($"[{mtvi.ItemID}][Image_DynImages]"));
                image.SetBinding(Image.SourceProperty, multi);

                // Records the grid's current column count, as text, only while subscribed and only
                // once per item.
                if (IsSubscribed && !columnHeaderCounts.ContainsKey(mtvi))
                    columnHeaderCounts.Add(mtvi, dataGrid.Columns.Count.ToString());
            }
            else if (!string.IsNullOrEmpty(((GItemImage)mtvi.GraphicObject).SrcFile.SourceFile))
            {
                BitmapImage bitmapImage = new BitmapImage();
                try
                {
                    // StreamSource must be set between BeginInit and EndInit. Any failure while
                    // loading is logged as critical, and the image is left with no source instead
                    // of the column failing.
                    bitmapImage.BeginInit();
                    Stream stream = Paths.GetStream(((GItemImage)mtvi.GraphicObject).SrcFile.Path, FileMode.Open, FileAccess.Read, true, true);
                    bitmapImage.StreamSource = stream;
                    bitmapImage.EndInit();
                    image.SetValue(Image.SourceProperty, bitmapImage);
                }
                catch (Exception exImage)
                {
                    Logger.Log(LogLevel.MessageSeverity.Critical, exImage);
                }
            }

            labelTagAssociated.SetBinding(FrameworkElement.TagProperty, new Binding(($"[{mtvi.ItemID}]")));

            // A negative width is raised to 0 before it becomes the column width.
            if (mtvi.Width < 0)
                mtvi.Width = 0;

            // NaN lets the image take its natural width inside the cell.
            image.SetValue(FrameworkElement.WidthProperty, double.NaN);

            ApplyColumnHeaderStyle(column, mtvi, null);

            grid.AppendChild(image);
            grid.AppendChild(labelTagAssociated);
            template.VisualTree = grid;
            column.CellTemplate = template;
            column.Width = mtvi.Width;

            // Only dynamic columns are kept on the item, and for other columns any stored column
            // is cleared to null.
            if (isDynamic)
            {
                mtvi.DataGridColumnObject = column;
                return mtvi.DataGridColumnObject;
            }

            mtvi.DataGridColumnObject = null;
            return column;
        }

        private void AttachCellHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            // The grid column is taken to be at the same position as the item in
            // config.ColumnsFields, so the two orders must match.
            int columnIndex = config.ColumnsFields.IndexOf(item);
            MultiTagViewerRow dataGridRow = presenter.Content as MultiTagViewerRow;
            if (dataGridRow != null)
            {
                System.Windows.Controls.DataGridCell cell = DataGridHelper.GetCell(dataGrid, dataGridRow.Index, columnIndex);

                if (cell != null)
                {
                    var vvv = dataGridRow.ElementAt(columnIndex);
                    // The cell's Tag gets the value of the row's entry at that column position.
                    cell.Tag = vvv.Value;

                    // The handlers are created once and then reused, because RemoveHandler in
                    // DetachCellHandlers only removes a delegate that is the same instance as the
                    // one added.
                    if (previewMouseDownHandler == null)
                        previewMouseDownHandler = new MouseButtonEventHandler(OnGridMouseDown);
                    if (mouseWheelHandler == null)
                        mouseWheelHandler = new MouseButtonEventHandler(OnRowMouseUp);

                    cell.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, previewMouseDownHandler);
                    cell.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, mouseWheelHandler);
                }
            }
        }

        private void DetachCellHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            int columnIndex = config.ColumnsFields.IndexOf(item);
            MultiTagViewerRow dataGridRow = presenter.Content as MultiTagViewerRow;
            if (dataGridRow != null)
            {
                System.Windows.Controls.DataGridCell cell = DataGridHelper.GetCell(dataGrid, dataGridRow.Index, columnIndex);

                if (cell != null)
                {
                    dataGridRow.ElementAt(columnIndex);

                    // Handlers are removed only if they were created, so detaching before any
                    // attach leaves the cell unchanged.
                    if (previewMouseDownHandler != null)
                        cell.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, previewMouseDownHandler);
                    if (mouseWheelHandler != null)
                        cell.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, mouseWheelHandler);
                }
            }
        }

        #endregion Methods
    }
}
