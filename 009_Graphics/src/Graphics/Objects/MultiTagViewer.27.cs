/*
 * Builds a DataGrid template column whose cells show a check box for one viewer item, and adds or
 * removes mouse handlers on the elements rendered inside a cell's ContentPresenter. The handler
 * delegates are created once, kept in fields and then reused, so each detach call passes
 * RemoveHandler the same instance that was added. Without that, removal would not find the
 * handler. Items use one set of handler fields and cells use another, but both sets route to
 * OnCellMouseDown, OnPreviewMouseUpRow and OnMouseDoubleClickRow. CreateColumn3 builds the cell
 * layout that the cell attach and detach methods later search, and it stores the finished column
 * on the item before returning it.
 */
namespace Graphics.Objects
{
    using ConfigSuite;
    using ConfigSuite.AttributeHelper;
    using ConfigSuite.ProjectSettings;
    using Graphics.Objects.Properties;
    using Kernel.Tag;
    using System;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Xml.Serialization;
    using WPFHelpers;
    using WPFHelpers.Controls;

    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Wires the first Button found in the presenter's visual tree; if the template has not
        /// produced one, nothing is attached. Preview events tunnel, so these handlers see the
        /// left-button presses before the button's own handling, which marks the plain events
        /// handled.
        /// </summary>
        private void AttachItemHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            Button button = WPFHelper.FindVisualChild<Button>(presenter);
            if (button == null)
            {
                return;
            }

            // Delegates are created on the first call only and shared by every item's button
            // afterwards.
            if (mouseDownHandler == null)
            {
                mouseDownHandler = new MouseButtonEventHandler(OnCellMouseDown);
            }

            if (mouseUpHandler == null)
            {
                mouseUpHandler = new MouseButtonEventHandler(OnPreviewMouseUpRow);
            }

            if (mouseDoubleClickHandler == null)
            {
                mouseDoubleClickHandler = new MouseButtonEventHandler(OnMouseDoubleClickRow);
            }

            button.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseDownHandler);
            button.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, mouseUpHandler);
            button.AddHandler(Control.MouseDoubleClickEvent, mouseDoubleClickHandler);
        }

        /// <summary>
        /// Removes the handlers from the first Button in the presenter. The null checks skip any
        /// delegate that was never created, which happens when nothing was ever attached.
        /// </summary>
        private void DetachItemHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            Button button = WPFHelper.FindVisualChild<Button>(presenter);
            if (button == null)
            {
                return;
            }

            if (mouseDownHandler != null)
            {
                button.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, mouseDownHandler);
            }

            if (mouseUpHandler != null)
            {
                button.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, mouseUpHandler);
            }

            if (mouseDoubleClickHandler != null)
            {
                button.RemoveHandler(Control.MouseDoubleClickEvent, mouseDoubleClickHandler);
            }
        }

        /// <summary>
        /// Every binding path indexes the row twice: with ItemID 5 the text path is
        /// "[5][CheckBox_Text]", so a MultiTagViewerRow holds one entry per item, each keyed by
        /// strings such as CheckBox_Text and CheckBox_IsChecked.
        /// </summary>
        private DataGridColumn CreateColumn3(MultiTagViewerItem item)
        {
            DataGridTemplateColumn column = CreateTemplateColumn(item.Header);
            DataTemplate template = new DataTemplate();
            template.DataType = typeof(MultiTagViewerRow);

            FrameworkElementFactory checkBox = new FrameworkElementFactory(typeof(CheckBox));
            checkBox.SetValue(FrameworkElement.ToolTipProperty, null);

            // The data source's tag type decides below whether the content is formatted as a date
            // and time.
            string tagType = ViewerTagManager.GetTagType(config.DataSource);

            checkBox.SetBinding(ContentControl.ContentProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "CheckBox_Text"))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });

            // Either a Timestamp path or a DateTime tag gets a ContentStringFormat binding. That
            // binding reads the CheckBox_StringFormat entry, formatted with the project's date
            // format, a space, then its time format.
            if (item.Path == "Timestamp" || tagType == "DateTime")
            {
                Binding formatBinding = new Binding(string.Format("[{0}][{1}]", item.ItemID, "CheckBox_StringFormat"));
                formatBinding.StringFormat = string.Concat(ProjectSettingsHandler.DateFormat, " ", ProjectSettingsHandler.TimeFormat);
                checkBox.SetBinding(ContentControl.ContentStringFormatProperty, formatBinding);
            }

            // Two-way binding with PropertyChanged writes the checked state back to the row entry
            // as soon as the user toggles the box.
            checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new Binding(string.Format("[{0}][{1}]", item.ItemID, "CheckBox_IsChecked"))
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });
            // Tag carries the whole per-item entry "[ItemID]", so mouse handlers can reach the
            // cell's data from the element.
            checkBox.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", item.ItemID)));
            checkBox.SetValue(Control.ForegroundProperty, item.Foreground.SelectedBrush);

            // A negative width is clamped to zero here, before it is copied to column.Width at the
            // end; this also changes the stored item.
            if (item.Width < 0d)
            {
                item.Width = 0d;
            }

            // NaN width lets the check box size to its content instead of a fixed width.
            checkBox.SetValue(FrameworkElement.WidthProperty, double.NaN);

            // When input is enabled, the Grid holds only the live check box, which receives the
            // mouse events.
            if (item.InputEnabled)
            {
                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                grid.SetValue(Control.BackgroundProperty, item.Background.SelectedBrush);
                grid.AppendChild(checkBox);
                template.VisualTree = grid;
            }
            else
            {
                // When input is disabled, the check box is disabled and a Label is appended after
                // it in the same Grid cell, so the label is drawn on top. AttachCellHandlers wires
                // that label in this mode.
                FrameworkElementFactory grid = new FrameworkElementFactory(typeof(Grid));
                FrameworkElementFactory label = new FrameworkElementFactory(typeof(Label));
                label.SetBinding(FrameworkElement.TagProperty, new Binding(string.Format("[{0}]", item.ItemID)));
                checkBox.SetValue(UIElement.IsEnabledProperty, false);
                label.SetValue(FrameworkElement.WidthProperty, double.NaN);
                grid.SetValue(Control.BackgroundProperty, item.Background.SelectedBrush);
                grid.AppendChild(checkBox);
                grid.AppendChild(label);
                template.VisualTree = grid;
            }

            ApplyColumnHeaderStyle(column, item, null);

            column.CellTemplate = template;
            column.Width = item.Width;
            // The column is cached on the item and that same reference is returned.
            item.DataGridColumnObject = column;
            return item.DataGridColumnObject;
        }

        /// <summary>
        /// Uses its own cached delegates, separate from the button handlers, and chooses the
        /// element to match the layout CreateColumn3 built: the check box when input is enabled,
        /// otherwise the overlaying label. If that element is not yet in the visual tree, it
        /// returns without attaching.
        /// </summary>
        private void AttachCellHandlers(MultiTagViewerItem item, ContentPresenter presenter)
        {
            if (cellLeftButtonDownHandler == null)
            {
                cellLeftButtonDownHandler = new MouseButtonEventHandler(OnCellMouseDown);
            }

            if (cellLeftButtonUpHandler == null)
            {
                cellLeftButtonUpHandler = new MouseButtonEventHandler(OnPreviewMouseUpRow);
            }

            if (cellDoubleClickHandler == null)
            {
                cellDoubleClickHandler = new MouseButtonEventHandler(OnMouseDoubleClickRow);
            }

            if (item.InputEnabled)
            {
                CheckBox checkBox = WPFHelper.FindVisualChild<CheckBox>(presenter);
                if (checkBox == null)
                {
                    return;
                }

                checkBox.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellLeftButtonDownHandler);
                checkBox.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellLeftButtonUpHandler);
                checkBox.AddHandler(Control.MouseDoubleClickEvent, cellDoubleClickHandler);
            }
            else
            {
                Label textBox = WPFHelper.FindVisualChild<Label>(presenter);
                if (textBox == null)
                {
                    return;
                }

                textBox.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellLeftButtonDownHandler);
                textBox.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellLeftButtonUpHandler);
                textBox.AddHandler(Control.MouseDoubleClickEvent, cellDoubleClickHandler);
            }
        }

        /// <summary>
        /// Mirrors AttachCellHandlers. Because InputEnabled selects which element is searched, it
        /// must have the same value as when the handlers were attached; otherwise the other element
        /// type is looked up and the attached handlers stay in place.
        /// </summary>
        private void DetachCellHandlers2(MultiTagViewerItem item, ContentPresenter presenter)
        {
            if (item.InputEnabled)
            {
                CheckBox checkBox = WPFHelper.FindVisualChild<CheckBox>(presenter);
                if (checkBox == null)
                {
                    return;
                }

                // Each removal is skipped when its delegate was never created, so detaching before
                // any attach does nothing.
                if (cellLeftButtonDownHandler != null)
                {
                    checkBox.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellLeftButtonDownHandler);
                }

                if (cellLeftButtonUpHandler != null)
                {
                    checkBox.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellLeftButtonUpHandler);
                }

                if (cellDoubleClickHandler != null)
                {
                    checkBox.RemoveHandler(Control.MouseDoubleClickEvent, cellDoubleClickHandler);
                }
            }
            else
            {
                Label textBox = WPFHelper.FindVisualChild<Label>(presenter);
                if (textBox == null)
                {
                    return;
                }

                if (cellLeftButtonDownHandler != null)
                {
                    textBox.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, cellLeftButtonDownHandler);
                }

                if (cellLeftButtonUpHandler != null)
                {
                    textBox.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, cellLeftButtonUpHandler);
                }

                if (cellDoubleClickHandler != null)
                {
                    textBox.RemoveHandler(Control.MouseDoubleClickEvent, cellDoubleClickHandler);
                }
            }
        }
    }
}
