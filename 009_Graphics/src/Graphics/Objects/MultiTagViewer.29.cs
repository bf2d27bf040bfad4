/*
 * Builds one editable text-box column of the viewer's data grid for a single item, and wires mouse
 * and focus handlers onto the text box inside a cell. CreateColumn4 looks up the item's tag type
 * from the data source path and picks a text binding, using the project date and time format for
 * timestamps and DateTime values. It also sets the background, foreground, read-only state and
 * width, then stores the column on the item. AttachHandlers and DetachHandlers find the TextBox in
 * a cell's ContentPresenter and add or remove shared handler delegates, which are created on first
 * use and then reused for every cell.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Kernel.Tag;
using ConfigSuite.ProjectSettings;
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using WPFHelpers.Controls;
using WPFHelpers;
using Graphics.Objects.ItemObjects;
using System.Diagnostics.CodeAnalysis;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region data grid content creation


        /// <summary>
        /// Returns the new column and also stores it in item.DataGridColumnObject, so the item
        /// keeps a reference to its own column.
        /// </summary>
        private System.Windows.Controls.DataGridColumn CreateColumn4(MultiTagViewerItem item)
        {
            DataGridTemplateColumn column = CreateTemplateColumn(item.Header);

            DataTemplate template = new DataTemplate();
            template.DataType = typeof(MultiTagViewerRow);

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBox));

            factory.SetValue(TextBox.ToolTipProperty, null);

            // The tag path drops the last segment of the item path and prefixes the data source,
            // so DataSource "Pump" with Path "Status.Value" gives "Pump.Status". A path without a
            // dot uses the data source alone.
            string tagPath;
            if (item.Path.Contains('.'))
            {
                tagPath = config.DataSource + "." + item.Path.Substring(0, item.Path.LastIndexOf('.'));
            }
            else
            {
                tagPath = config.DataSource;
            }

            string tagType = ViewerTagManager.GetTagType(tagPath);

            // When the plain path gives no type, a dotted path is retried with "[0]" after the
            // data source, such as "Pump[0].Status". An undotted path keeps the empty type, so the
            // DateTime branch below cannot match it.
            if (string.IsNullOrWhiteSpace(tagType))
            {
                if (item.Path.Contains('.'))
                {
                    string indexedPath = config.DataSource + "[0]." + item.Path.Substring(0, item.Path.LastIndexOf('.'));

                    tagType = ViewerTagManager.GetTagType(indexedPath);
                }
            }

            // Every branch binds through the row indexer "[ItemID][Text_Text]" two-way and commits
            // on lost focus. Only "Timestamp" and a "Value" whose tag type is DateTime add the
            // project's date and time StringFormat.
            if (item.Path == "Timestamp")
            {
                factory.SetBinding(TextBox.TextProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "Text_Text"))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true,
                    StringFormat = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat
                });
            }
            else if (item.Path == "Value" && tagType == typeof(DateTime).Name)
            {
                factory.SetBinding(TextBox.TextProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "Text_Text"))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true,
                    StringFormat = ProjectSettingsHandler.DateFormat + " " + ProjectSettingsHandler.TimeFormat
                });
            }
            else
            {
                factory.SetBinding(TextBox.TextProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "Text_Text"))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                });
            }

            // Tag is bound to the row's whole entry for this item, so a handler can reach the
            // cell's data from the sending TextBox.
            factory.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", item.ItemID))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });

            // A dynamic background combines the item's background value and its dynamic color list
            // through the converter. Otherwise a fixed brush is applied.
            if (item.Background.IsDynamic)
            {
                MultiBinding backgroundBinding = new MultiBinding();
                backgroundBinding.Converter = new DynamicColorMultiConverter();
                backgroundBinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", item.ItemID, "Text_Background")));
                backgroundBinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", item.ItemID, "Text_DynamicColors")));
                factory.SetBinding(TextBox.BackgroundProperty, backgroundBinding);
            }
            else
            {
                factory.SetValue(TextBox.BackgroundProperty, item.Background.SelectedBrush);
            }

            // Stores the current column count as a string, which is the index this column gets if
            // it is appended next. This is recorded only while subscribed and only once per item.
            if (IsSubscribed && !columnIndexByItem.ContainsKey(item))
            {
                columnIndexByItem.Add(item, dataGrid.Columns.Count.ToString());
            }

            // Input-disabled items and the "Comm" path are made read-only on both the TextBox and
            // the column.
            if (!item.InputEnabled || item.Path == "Comm")
            {
                factory.SetValue(TextBox.IsReadOnlyProperty, true);
                column.SetValue(System.Windows.Controls.DataGridColumn.IsReadOnlyProperty, true);
            }

            // A negative width is clamped to 0 and written back into the item before it becomes
            // the column width.
            if (item.Width < 0)
            {
                item.Width = 0;
            }

            // A NaN width leaves the text box without a fixed width, so its size comes from the
            // cell layout.
            factory.SetValue(FrameworkElement.WidthProperty, double.NaN);
            factory.SetValue(TextBox.ForegroundProperty, item.Foreground.SelectedBrush);
            factory.SetValue(TextBox.BorderBrushProperty, System.Windows.Media.Brushes.Transparent);

            ApplyColumnHeaderStyle(column, item, null);

            template.VisualTree = factory;

            column.CellTemplate = template;

            column.Width = item.Width;

            item.DataGridColumnObject = column;

            return item.DataGridColumnObject;
        }

        /// <summary>
        /// Each delegate is created only when its field is still null and is then reused for every
        /// cell. Reusing the same instance is what lets DetachHandlers remove exactly what was
        /// added. doubleClickHandler goes on left-button-up and contextMenuHandler on double-click,
        /// as the names stand.
        /// </summary>
        private void AttachHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            // If the presenter holds no TextBox, the method does nothing and returns without
            // error.
            TextBox textBox = WPFHelper.FindVisualChild<TextBox>(presenter);
            if (textBox != null)
            {
                // added to the template textbox
                if (previewLeftDownHandler == null)
                {
                    previewLeftDownHandler = OnCellMouseDown;
                }

                textBox.AddHandler(TextBox.PreviewMouseLeftButtonDownEvent, previewLeftDownHandler);

                if (doubleClickHandler == null)
                {
                    doubleClickHandler = new MouseButtonEventHandler(OnPreviewMouseUpRow);
                }

                textBox.AddHandler(TextBox.PreviewMouseLeftButtonUpEvent, doubleClickHandler);

                if (contextMenuHandler == null)
                {
                    contextMenuHandler = new MouseButtonEventHandler(OnMouseDoubleClickRow);
                }

                textBox.AddHandler(Control.MouseDoubleClickEvent, contextMenuHandler);

                if (previewMouseDownHandler == null)
                {
                    previewMouseDownHandler = new MouseButtonEventHandler(OnEditorPreviewMouseDown);
                }

                textBox.AddHandler(TextBox.PreviewMouseDownEvent, previewMouseDownHandler);

                if (focusChangedHandler == null)
                {
                    focusChangedHandler = new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus);
                }

                textBox.AddHandler(TextBox.GotKeyboardFocusEvent, focusChangedHandler);
            }
        }

        /// <summary>
        /// Removes the same shared delegates from the cell's TextBox. A delegate whose field is
        /// null is skipped. TextBox.MouseDoubleClickEvent is the inherited Control event, so it
        /// matches the event used when attaching.
        /// </summary>
        private void DetachHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            TextBox textBox = WPFHelper.FindVisualChild<TextBox>(presenter);
            if (textBox != null)
            {
                // added to the template textbox
                if (previewLeftDownHandler != null)
                {
                    textBox.RemoveHandler(TextBox.PreviewMouseLeftButtonDownEvent, previewLeftDownHandler);
                }

                if (doubleClickHandler != null)
                {
                    textBox.RemoveHandler(TextBox.PreviewMouseLeftButtonUpEvent, doubleClickHandler);
                }

                if (contextMenuHandler != null)
                {
                    textBox.RemoveHandler(TextBox.MouseDoubleClickEvent, contextMenuHandler);
                }

                if (focusChangedHandler != null)
                {
                    textBox.RemoveHandler(TextBox.GotKeyboardFocusEvent, focusChangedHandler);
                }

                if (previewMouseDownHandler != null)
                {
                    textBox.RemoveHandler(TextBox.PreviewMouseDownEvent, previewMouseDownHandler);
                }
            }
        }

        #endregion
    }
}
