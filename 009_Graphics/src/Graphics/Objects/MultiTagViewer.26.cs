/*
 * Builds and updates the DataGrid columns of a multi-tag viewer from its configured column items.
 * A column is built according to the item's graphic object type. The button builder makes a cell
 * template whose bindings index into the row by item ID. It then stores the new column back on the
 * item, where later calls find it through DataGridColumnObject. Property-change events from row
 * wrappers redraw image cells whose images are dynamic. TryResolveTagName checks whether every
 * column path shares one dotted prefix that names a DynamicVector tag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using Kernel.Tag;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Functions

        #region Private
        /// <summary>
        /// Returns true only when tagName ends up non-empty and, if a TagManager with columns is
        /// given, every path holds a dot, all prefixes match and the prefix resolves to a
        /// DynamicVector. For example, "Vec.A" and "Vec.B" give "Vec". Without a TagManager or
        /// columns, tagName keeps its incoming value.
        /// </summary>
        private bool TryResolveTagName(ITypeString typeString, ref string tagName)
        {
            bool result = true;
            TagManager tagManager = typeString as TagManager;
            if (tagManager != null && this.Config.ColumnsFields.Count > 0)
            {
                string prefix = "";
                foreach (MultiTagViewerItem item in this.Config.ColumnsFields)
                {
                    if (!item.Path.Contains("."))
                    {
                        result = false;
                        break;
                    }

                    // The first path seeds the prefix. Each later path must start with the same
                    // segment before its first dot.
                    if (string.IsNullOrEmpty(prefix))
                    {
                        prefix = item.Path.Split('.')[0];
                        continue;
                    }

                    if (prefix != item.Path.Split('.')[0])
                    {
                        result = false;
                        break;
                    }
                }

                // This lookup and the assignment below run even after a mismatch has broken the
                // loop, so tagName is overwritten whatever the result.
                if (!(tagManager.Get(prefix) is DynamicVector))
                {
                    result = false;
                }

                tagName = prefix;
            }

            // An empty name fails even when no TagManager or column was available to supply one.
            if (string.IsNullOrEmpty(tagName))
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// At runtime the refresh is queued with BeginInvoke and runs later on the dispatcher's
        /// thread. If there is no dispatcher, the change is dropped. Outside runtime the refresh
        /// runs at once on the caller's thread.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                Dispatcher dispatcher = DispatcherObject;
                if (dispatcher != null)
                {
                    dispatcher.BeginInvoke(new Action(() => RefreshDynamicImage(sender, e)));
                }
                return;
            }

            RefreshDynamicImage(sender, e);
        }

        private void RefreshDynamicImage(object sender, PropertyChangedEventArgs e)
        {
            MultiTagViewerRowItemWrapper wrapper = sender as MultiTagViewerRowItemWrapper;
            if (wrapper == null)
            {
                return;
            }

            // The cell index passed on is the item's position in ColumnsFields, or -1 if it is not
            // there.
            MultiTagViewerItem item = wrapper.MultiTagItem;
            if (!(item.GraphicObject is GItemImage))
            {
                return;
            }

            if (((GItemImage)item.GraphicObject).DynamicImages != null && ((GItemImage)item.GraphicObject).DynamicImages.IsDynamic)
            {
                UpdateCellImage(item.GraphicObject as GItemImage, this.Config.ColumnsFields.IndexOf(item));
            }
        }

        private DataGridTemplateColumn CreateTemplateColumn(string header)
        {
            DataGridTemplateColumn column = new DataGridTemplateColumn();
            // Translation happens before escaping, so underscores in the translated text are
            // doubled too.
            if (LanguageHelper.IsLanguageEnabled)
            {
                header = LanguageHelper.GetLanguageValue(header);
            }

            // Doubling keeps WPF from reading a single underscore as an access-key marker, so
            // "Tag_Value" shows as written.
            if (header.Contains("_"))
            {
                header = header.Replace("_", "__");
            }

            column.Header = header;
            return column;
        }

        /// <summary>
        /// Without forceNew, an existing column found on the item only has its cell style applied,
        /// and only at runtime. Image items qualify only with dynamic images. The column returned
        /// always comes from one of the builders below.
        /// </summary>
        private DataGridColumn CreateDataGridColumn(MultiTagViewerItem item, bool forceNew = false)
        {
            DataGridTemplateColumn column = null;
            if (!forceNew)
            {
                if (item.GraphicObject is GItemImage)
                {
                    if (((GItemImage)item.GraphicObject).DynamicImages != null && ((GItemImage)item.GraphicObject).DynamicImages.IsDynamic)
                    {
                        column = item.DataGridColumnObject;
                    }
                }
                else
                {
                    column = item.DataGridColumnObject;
                }

                if (column != null && ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                {
                    ApplyCellStyle(item, column);
                }
            }

            // Checks run in this order: button, check box, image, combo box, and anything else
            // falls through to CreateColumn4.
            if (item.GraphicObject is GItemButton)
            {
                return CreateButtonColumn(item);
            }

            if (item.GraphicObject is GItemCheckBox)
            {
                return CreateColumn3(item);
            }

            if (item.GraphicObject is GItemImage)
            {
                return CreateColumn2(item);
            }

            if (item.GraphicObject is GItemComboBox)
            {
                return CreateColumn(item);
            }

            return CreateColumn4(item);
        }

        /// <summary>
        /// Only static brushes become setters. A transparent solid brush adds no setter but still
        /// sets hasStyle. So a transparent static background alone replaces the column's CellStyle
        /// with an empty style.
        /// </summary>
        private void ApplyCellStyle(MultiTagViewerItem item, DataGridColumn column)
        {
            if (item == null || column == null)
            {
                throw new ArgumentException();
            }

            bool hasStyle = false;
            Style style = new Style();

            if (item.Background != null && !item.Background.IsDynamic)
            {
                Brush background = item.Background.SelectedBrush;
                if (background != null && !(background is SolidColorBrush && ((SolidColorBrush)background).Color == Brushes.Transparent.Color))
                {
                    style.Setters.Add(new Setter(Control.BackgroundProperty, item.Background.SelectedBrush));
                }
                hasStyle = true;
            }

            if (item.Foreground != null && !item.Foreground.IsDynamic)
            {
                Brush foreground = item.Foreground.SelectedBrush;
                if (foreground != null && !(foreground is SolidColorBrush && ((SolidColorBrush)foreground).Color == Brushes.Transparent.Color))
                {
                    style.Setters.Add(new Setter(Control.ForegroundProperty, item.Foreground.SelectedBrush));
                }
                hasStyle = true;
            }

            if (hasStyle)
            {
                column.CellStyle = style;
            }
        }

        private DataGridColumn CreateButtonColumn(MultiTagViewerItem item)
        {
            DataGridTemplateColumn column = CreateTemplateColumn(item.Header);
            DataTemplate template = new DataTemplate();
            template.DataType = typeof (MultiTagViewerRow);
            FrameworkElementFactory button = new FrameworkElementFactory(typeof (Button));
            button.SetValue(FrameworkElement.ToolTipProperty, null);
            string tagType = ViewerTagManager.GetTagType(this.config.DataSource);
            // The path "[ItemID][Button_Text]" indexes the MultiTagViewerRow twice. The binding is
            // two-way and updates on each property change.
            button.SetBinding(ContentControl.ContentProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "Button_Text"))
            {
                Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true
            });
            // A date and time string format is applied when the column path is "Timestamp" or the
            // data source's tag type is "DateTime".
            if (item.Path == "Timestamp" || tagType == "DateTime")
            {
                button.SetBinding(ContentControl.ContentStringFormatProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "Button_StringFormat"))
                {
                    StringFormat = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat
                });
            }
            // The button's Tag carries the row's whole entry for this item, for example "[3]", so
            // handlers can reach it.
            button.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", item.ItemID)));
            button.SetValue(Control.ForegroundProperty, item.Foreground.SelectedBrush);
            button.SetValue(Control.BackgroundProperty, item.Background.SelectedBrush);
            // A negative width is clamped to zero before it is cast to a DataGridLength below. A
            // NaN button width lets the button size itself within the cell.
            if (item.Width < 0)
            {
                item.Width = 0d;
            }
            button.SetValue(FrameworkElement.WidthProperty, double.NaN);
            ApplyColumnHeaderStyle(column, item, null);
            template.VisualTree = button;
            column.CellTemplate = template;
            column.Width = (DataGridLength)item.Width;
            // Storing the column on the item lets CreateDataGridColumn find it through
            // DataGridColumnObject on later calls.
            item.DataGridColumnObject = column;
            return item.DataGridColumnObject;
        }
        #endregion

        #endregion
    }
}
