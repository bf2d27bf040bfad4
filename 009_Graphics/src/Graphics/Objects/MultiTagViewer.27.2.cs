/*
 * Builds the per-column cell templates of a multi-tag data grid and wires mouse and focus handlers
 * onto the text box inside each cell. For each column item, the column-building method looks up
 * the tag type behind the item's path to choose a date/time format. It binds the cell text, tag
 * and background to the row's entry for that item, sets read-only state and width, and stores the
 * finished column back on the item. The attach and detach methods share five lazily created
 * handler fields, so detaching removes the same delegate instances that attaching added.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.ProjectSettings;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel.Tag;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Datagrid functions

        /// <summary>
        /// Returns a DataGridTemplateColumn for the given column
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        private DataGridColumn getDataGridTemplateColumn(MultiTagViewerItem col)
        {
            DataGridTemplateColumn column = CreateHeaderColumn(col.Header);
            DataTemplate template = new DataTemplate();
            template.DataType = typeof(MultiTagViewerRow);
            FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBox));

            textBlockFactory.SetValue(FrameworkElement.ToolTipProperty, null);

            string type = "";

            // The type is looked up on the parent of the path's last segment. For example,
            // DataSource "Src" and Path "A.B" query "Src.A", while a path without a dot queries
            // "Src" itself.
            if (col.Path.Contains('.'))
            {
                type = ViewerTagManager.GetTagType(config.DataSource + "." + col.Path.Substring(0, col.Path.LastIndexOf('.')));
            }
            else
            {
                type = ViewerTagManager.GetTagType(config.DataSource);
            }

            // If the direct lookup gives nothing, retry through the first array element, so
            // "Src[0].A" in the example above.
            if (string.IsNullOrWhiteSpace(type) && col.Path.Contains('.'))
            {
                type = ViewerTagManager.GetTagType(config.DataSource + "[0]." + col.Path.Substring(0, col.Path.LastIndexOf('.')));
            }

            // Timestamps and DateTime values are shown with the project's date format and time
            // format joined by a space.
            if (col.Path == "Timestamp" || (col.Path == "Value" && type == "DateTime"))
            {
                textBlockFactory.SetBinding(TextBox.TextProperty, new Binding(string.Format("[{0}][{1}]", col.ItemID, "Text_Text"))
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
                textBlockFactory.SetBinding(TextBox.TextProperty, new Binding(string.Format("[{0}][{1}]", col.ItemID, "Text_Text"))
                {
                    Mode = BindingMode.TwoWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                });
            }

            // Tag holds the row's whole entry for this item, not just its text, so code that
            // handles events on the text box can reach the entry from the sender.
            textBlockFactory.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", col.ItemID))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.LostFocus,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });

            // A dynamic background is computed by the converter from the entry's base background
            // and its dynamic colour list. Otherwise a fixed brush is set once.
            if (!col.Background.IsDynamic)
            {
                textBlockFactory.SetValue(Control.BackgroundProperty, col.Background.SelectedBrush);
            }
            else
            {
                MultiBinding multibinding = new MultiBinding();
                multibinding.Converter = new DynamicColorMultiConverter();
                multibinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", col.ItemID, "Text_Background")));
                multibinding.Bindings.Add(new Binding(string.Format("[{0}][{1}]", col.ItemID, "Text_DynamicColors")));
                textBlockFactory.SetBinding(Control.BackgroundProperty, multibinding);
            }

            // Records the grid's column count at build time, as a string, for this item. It is
            // only recorded while subscribed and only the first time an item is seen.
            if (IsSubscribed && !columnHeaderCounts.ContainsKey(col))
            {
                columnHeaderCounts.Add(col, dataGrid.Columns.Count.ToString());
            }

            // The read-only flag is set on both the text box and the column, so neither the cell
            // editor nor the grid will accept input.
            if (!col.InputEnabled || col.Path == "Comm")
            {
                textBlockFactory.SetValue(TextBoxBase.IsReadOnlyProperty, true);
                ((DataGridColumn)column).SetValue(DataGridColumn.IsReadOnlyProperty, true);
            }

            // A negative width is clamped to zero on the item itself before it is copied to the
            // column.
            if (col.Width < 0)
            {
                col.Width = 0;
            }

            // NaN lets the text box size itself to the cell instead of taking a fixed width.
            textBlockFactory.SetValue(FrameworkElement.WidthProperty, double.NaN);
            textBlockFactory.SetValue(Control.ForegroundProperty, col.Foreground.SelectedBrush);
            textBlockFactory.SetValue(Control.BorderBrushProperty, Brushes.Transparent);

            ApplyColumnHeaderStyle(column, col, null);

            template.VisualTree = textBlockFactory;
            column.CellTemplate = template;
            column.Width = col.Width;

            col.DataGridColumnObject = column;
            return col.DataGridColumnObject;
        }

        /// <summary>
        /// Only the first TextBox found in the presenter's visual tree gets handlers. If there is
        /// none, nothing is attached.
        /// </summary>
        private void AttachHandlers(MultiTagViewerItem col, ContentPresenter parent)
        {
            TextBox tb = WPFHelper.FindVisualChild<TextBox>(parent);

            if (tb != null)
            {
                // Each delegate is created once and reused, because RemoveHandler in the detach
                // method only removes a handler when given the same delegate instance.
                if (mouseLeftDownHandler == null)
                {
                    mouseLeftDownHandler = new MouseButtonEventHandler(OnGridMouseDown);
                }

                if (cellClickHandler == null)
                {
                    cellClickHandler = new MouseButtonEventHandler(OnRowMouseUp);
                }

                if (contextMenuHandler == null)
                {
                    contextMenuHandler = new MouseButtonEventHandler(OnRowMouseDoubleClick);
                }

                if (doubleClickHandler == null)
                {
                    doubleClickHandler = new MouseButtonEventHandler(OnEditorPreviewMouseDown);
                }

                if (focusChangedHandler == null)
                {
                    focusChangedHandler = new KeyboardFocusChangedEventHandler(OnKeyboardFocusChanged);
                }

                tb.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseLeftDownHandler);
                tb.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellClickHandler);
                tb.AddHandler(Control.MouseDoubleClickEvent, contextMenuHandler);
                tb.AddHandler(UIElement.PreviewMouseDownEvent, doubleClickHandler);
                tb.AddHandler(UIElement.GotKeyboardFocusEvent, focusChangedHandler);
            }
        }

        /// <summary>
        /// Mirrors the attach method on the first TextBox under the presenter. Removing a handler
        /// that was never added has no effect in WPF.
        /// </summary>
        private void DetachHandlers(MultiTagViewerItem col, ContentPresenter parent)
        {
            TextBox tb = WPFHelper.FindVisualChild<TextBox>(parent);

            if (tb != null)
            {
                if (mouseLeftDownHandler != null)
                {
                    tb.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseLeftDownHandler);
                }

                if (cellClickHandler != null)
                {
                    tb.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellClickHandler);
                }

                if (doubleClickHandler != null)
                {
                    tb.RemoveHandler(Control.MouseDoubleClickEvent, contextMenuHandler);
                }

                if (contextMenuHandler != null)
                {
                    tb.RemoveHandler(UIElement.PreviewMouseDownEvent, doubleClickHandler);
                }

                if (focusChangedHandler != null)
                {
                    tb.RemoveHandler(UIElement.GotKeyboardFocusEvent, focusChangedHandler);
                }
            }
        }
        #endregion Datagrid functions
    }
}
