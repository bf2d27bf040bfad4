using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ServiceCommonTypes;
using WPFHelpers;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        void AttachRowHandlers(MultiTagViewerItem i, ContentPresenter a)
        {
            // If the presenter has no button in its visual tree yet, nothing is attached.
            var partButton = WPFHelper.FindVisualChild<Button>(a);
            if (partButton == null)
                return;

            // Each handler field is filled once and reused, so the same delegate instance is added
            // here and removed in DetachRowHandlers; removing a different instance of the same
            // method would leave the handler attached.
            if (mouseDownHandler == null)
                mouseDownHandler = OnGridMouseDown;
            partButton.PreviewMouseLeftButtonDown += mouseDownHandler;

            if (mouseUpHandler == null)
                mouseUpHandler = OnRowMouseUp;
            partButton.PreviewMouseLeftButtonUp += mouseUpHandler;

            if (mouseEnterHandler == null)
                mouseEnterHandler = OnRowMouseDoubleClick;
            partButton.MouseDoubleClick += mouseEnterHandler;
        }
        void DetachRowHandlers(MultiTagViewerItem i, ContentPresenter a)
        {
            var partButton = WPFHelper.FindVisualChild<Button>(a);
            if (partButton == null)
                return;
            // A null field means no handler was ever created, so there is nothing to remove.
            if (mouseDownHandler != null)
                partButton.PreviewMouseLeftButtonDown -= mouseDownHandler;
            if (mouseUpHandler != null)
                partButton.PreviewMouseLeftButtonUp -= mouseUpHandler;
            if (mouseEnterHandler != null)
                partButton.MouseDoubleClick -= mouseEnterHandler;
        }

#if false // repeat of MultiTagViewer.27.cs CreateColumn3 (the check box column; the name CreateColumn is the combo box column of MultiTagViewer.30.cs)
        /// <summary>
        /// Creo la colonna corrispondente al MultiTagViewerItem che mi viene passato
        /// e la restituisco
        /// </summary>
        private DataGridColumn CreateColumn(MultiTagViewerItem a)
        {
            var dataGridColumn = CreateHeaderColumn(a.Header);

            DataTemplate t = new DataTemplate() {DataType=typeof(MultiTagViewerRow)};

            FrameworkElementFactory element = new FrameworkElementFactory(typeof(CheckBox));

            element.SetValue(FrameworkElement.ToolTipProperty, null);

            string type = ViewerTagManager.GetTagType(config.DataSource);
            // The binding path indexes the row by item ID and then by key, so each column reads
            // its own entry of a shared row.
            element.SetBinding(ContentControl.ContentProperty, new Binding($"[{a.ItemID}][{"CheckBox_Text"}]")
            {
                Mode=BindingMode.TwoWay,
                UpdateSourceTrigger=UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });
            // The date format is applied only to timestamp columns or DateTime sources. The result
            // is the project date format, a space, then the time format.
            if (a.Path == "Timestamp" || type == "DateTime")
            {
                element.SetBinding(ContentControl.ContentStringFormatProperty, new Binding($"[{a.ItemID}][{"CheckBox_StringFormat"}]")
                {
                    StringFormat = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateFormat + " " + ConfigSuite.ProjectSettings.ProjectSettingsHandler.TimeFormat
                });
            }
            element.SetBinding(CheckBox.IsCheckedProperty, new Binding($"[{a.ItemID}][{"CheckBox_IsChecked"}]")
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                NotifyOnSourceUpdated = true,
                NotifyOnTargetUpdated = true
            });
            element.SetBinding(FrameworkElement.TagProperty, new Binding($"[{a.ItemID}]"));
            element.SetValue(Control.ForegroundProperty, a.Foreground.SelectedBrush);

            //width
            if (a.Width < 0)
                a.Width = 0;

            // NaN lets the check box size itself to its content inside the cell.
            element.SetValue(FrameworkElement.WidthProperty, Double.NaN);

            if (a.InputEnabled)
            {
                FrameworkElementFactory gridTemplate = new FrameworkElementFactory(typeof(Grid));
                gridTemplate.SetValue(Control.BackgroundProperty, a.Background.SelectedBrush);
                gridTemplate.AppendChild(element);
                t.VisualTree = gridTemplate;
            }
            else 
            {
                // When input is not allowed, the check box is shown disabled next to a label. Both
                // are bound to the same item entry through Tag.
                FrameworkElementFactory gridTemplate = new FrameworkElementFactory(typeof(Grid));
                var label = new FrameworkElementFactory(typeof(System.Windows.Controls.Label));
                label.SetBinding(FrameworkElement.TagProperty, new Binding($"[{a.ItemID}]"));
                element.SetValue(UIElement.IsEnabledProperty, false);

                label.SetValue(FrameworkElement.WidthProperty, Double.NaN);

                gridTemplate.SetValue(Control.BackgroundProperty, a.Background.SelectedBrush);
                gridTemplate.AppendChild(element);
                gridTemplate.AppendChild(label);
                t.VisualTree = gridTemplate;
            }

            // The header style is applied before the cell template and the width are set.
            ApplyColumnHeaderStyle(dataGridColumn, a, null);
            dataGridColumn.CellTemplate = t;
            dataGridColumn.Width = a.Width;
            
            a.DataGridColumnObject = dataGridColumn;
            // The column is stored on the item before being returned, so the item keeps a
            // reference to the column built for it.
            return a.DataGridColumnObject;
        }
#endif
        void AttachCheckBoxHandlers(MultiTagViewerItem a, ContentPresenter b)
        {
            // These are cached in their own fields, separate from the row handler fields, so
            // detaching from cells and detaching from rows use their own delegate instances.
            if (checkBoxMouseDownHandler == null)
                checkBoxMouseDownHandler = OnGridMouseDown;

            if (checkBoxMouseUpHandler == null)
                checkBoxMouseUpHandler = OnRowMouseUp;

            if (checkBoxDoubleClickHandler == null)
                checkBoxDoubleClickHandler = OnRowMouseDoubleClick;

            // InputEnabled decides which child gets the handlers. DetachCheckBoxHandlers branches
            // on the same flag, so it must not change between attach and detach, or the removal
            // looks at the other child type.
            if (a.InputEnabled)
            {
                var partCheckBox = WPFHelper.FindVisualChild<CheckBox>(b);
                if (partCheckBox == null)
                    return;
                partCheckBox.PreviewMouseLeftButtonDown += checkBoxMouseDownHandler;
                partCheckBox.PreviewMouseLeftButtonUp += checkBoxMouseUpHandler;
                partCheckBox.MouseDoubleClick += checkBoxDoubleClickHandler;
            }
            else
            {
                var partText = WPFHelper.FindVisualChild<System.Windows.Controls.Label>(b);
                if (partText == null)
                    return;
                partText.PreviewMouseLeftButtonDown += checkBoxMouseDownHandler;
                partText.PreviewMouseLeftButtonUp += checkBoxMouseUpHandler;
                partText.MouseDoubleClick += checkBoxDoubleClickHandler;
            }
        }
        void DetachCheckBoxHandlers(MultiTagViewerItem a, ContentPresenter b)
        {
            // Same branch as in AttachCheckBoxHandlers, so the handlers are removed from the same
            // kind of child they were added to.
            if (a.InputEnabled)
            {
                var partCheckBox = WPFHelper.FindVisualChild<CheckBox>(b);
                if (partCheckBox == null)
                    return;
                if (checkBoxMouseDownHandler != null)
                    partCheckBox.PreviewMouseLeftButtonDown -= checkBoxMouseDownHandler;
                if (checkBoxMouseUpHandler != null)
                    partCheckBox.PreviewMouseLeftButtonUp -= checkBoxMouseUpHandler;
                if (checkBoxDoubleClickHandler != null)
                    partCheckBox.MouseDoubleClick -= checkBoxDoubleClickHandler;
            }
            else
            {
                var partText = WPFHelper.FindVisualChild<System.Windows.Controls.Label>(b);
                if (partText == null)
                    return;
                if (checkBoxMouseDownHandler != null)
                    partText.PreviewMouseLeftButtonDown -= checkBoxMouseDownHandler;
                if (checkBoxMouseUpHandler != null)
                    partText.PreviewMouseLeftButtonUp -= checkBoxMouseUpHandler;
                if (checkBoxDoubleClickHandler != null)
                    partText.MouseDoubleClick -= checkBoxDoubleClickHandler;
            }
        }
    }
}
