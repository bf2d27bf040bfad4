using ConfigSuite.Security;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Security;
using Kernel.Tag;
using System;
using System.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
#if false // repeat of MultiTagViewer.30.cs CreateColumn (the combo box column; CreateColumn2 is the image column of MultiTagViewer.28.cs, which MultiTagViewer.26.cs CreateDataGridColumn calls for images)
        /// <summary>
        /// Festlegen aller Eigenschaften der Spalte. Setzen des CellTemplates und der Templateeigenschaften.
        /// </summary>
        private DataGridColumn CreateColumn2(MultiTagViewerItem mtrItem)
        {
            DataGridTemplateColumn column = CreateHeaderColumn(mtrItem.Header);
            DataTemplate dataTemplate = new DataTemplate();
            dataTemplate.DataType = typeof(MultiTagViewerRow);
            var factory = new FrameworkElementFactory(typeof(ComboBox));
            factory.SetValue(FrameworkElement.ToolTipProperty, null);

            // Selection bindings are only added when the combo box defines the matching
            // expression, so an unused SelectedItem or SelectedIndex is not written back to the
            // row.
            if (!string.IsNullOrEmpty(((mtrItem.GraphicObject as GItemComboBox).SelectedItem.Expression)))
                factory.SetBinding(ComboBox.SelectedItemProperty, new Binding($"[{mtrItem.ItemID}][Combo_Item]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true });
            if (!string.IsNullOrEmpty(((mtrItem.GraphicObject as GItemComboBox).SelectedIndex.Expression)))
                factory.SetBinding(ComboBox.SelectedIndexProperty, new Binding($"[{mtrItem.ItemID}][Combo_Index]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, NotifyOnSourceUpdated = true, NotifyOnTargetUpdated = true });

            // The cell's Tag holds the row item wrapper, which the selection handler reads to find
            // the item and its combo box settings.
            factory.SetBinding(FrameworkElement.TagProperty, new Binding($"[{mtrItem.ItemID}]"));

            Style ab = new Style();
            ab.TargetType = typeof(ComboBoxItem);
            
            ab.Setters.Add(new Setter(ComboBoxItem.ForegroundProperty, mtrItem.Foreground.SelectedBrush));
            factory.SetValue(ComboBox.ItemContainerStyleProperty, ab);


            factory.SetValue(ComboBoxItem.ForegroundProperty, mtrItem.Foreground.SelectedBrush);
            factory.SetValue(ComboBoxItem.BackgroundProperty, mtrItem.Background.SelectedBrush);

            ApplyColumnHeaderStyle(column, mtrItem, null);

            // Items are read once when the cell is built; later changes to Combo_Source do not
            // reach an existing combo box.
            factory.SetBinding(ComboBox.ItemsSourceProperty, new Binding($"[{mtrItem.ItemID}][Combo_Source]") { Mode = BindingMode.OneTime });
            factory.SetValue(ComboBox.SelectedValuePathProperty, "Content");

            if (!mtrItem.InputEnabled)
                factory.SetValue(UIElement.IsEnabledProperty, false);

            // A negative width is clamped to zero before it is used as the column width.
            if (mtrItem.Width < 0) mtrItem.Width = 0;
            // NaN lets the combo box stretch to the cell width.
            factory.SetValue(FrameworkElement.WidthProperty, double.NaN);

            dataTemplate.VisualTree = factory;

            column.CellTemplate = dataTemplate;
            column.Width = mtrItem.Width;
            mtrItem.DataGridColumnObject = column;
            return mtrItem.DataGridColumnObject;
        }
#endif

#if false // repeat of MultiTagViewer.30.cs
        private void AttachSelectionHandler(MultiTagViewerItem mtrItem, ContentPresenter content)
        {
            ComboBox comboBox = WPFHelper.FindVisualChild<ComboBox>(content);
            if (comboBox != null)
            {
                // The delegate is created once and reused, so RemoveHandler can detach the same
                // instance that AddHandler attached.
                if (selectionChangedHandler == null) selectionChangedHandler = OnComboSelectionChanged;
                comboBox.AddHandler(ComboBox.SelectionChangedEvent, selectionChangedHandler);
            }
        }
#endif

        private void DoUndoSelectionChanged(MultiTagViewerItem mtrItem, ContentPresenter content)
        {
            ComboBox comboBox = WPFHelper.FindVisualChild<ComboBox>(content);
            if (comboBox != null)
            {
                if (selectionChangedHandler != null)
                    comboBox.RemoveHandler(ComboBox.SelectionChangedEvent, selectionChangedHandler);
            }
        }

        #region Eventing

#if false // repeat of MultiTagViewer.30.cs
        private void OnComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsSubscribed)
                return;

            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;

            ComboBox s = sender as ComboBox;
            if (s == null)
                return;

            MultiTagViewerRowItemWrapper rawitem = s.Tag as MultiTagViewerRowItemWrapper;

            if (rawitem?.MultiTagItem == null)
                return;

            GItemComboBox cmbMtrItem = rawitem.MultiTagItem.GraphicObject as GItemComboBox;

            if (cmbMtrItem == null)
                return;

            if (isEditing)
                return;

            // When an electronic signature cancelled the change, the selection is put back to the
            // item that was removed, or cleared when nothing was selected before, and the change
            // is not forwarded to the row.
            if (cmbMtrItem.ChangedCanceledByEsign)
            {
                // Setting SelectedItem and SelectedIndex below raises SelectionChanged again; the
                // flag makes those nested calls return at the check above instead of reverting or
                // forwarding them.
                isEditing = true;

                if (e.RemovedItems?.Count > 0)
                {
                    s.SelectedItem = e.RemovedItems[0];
                    // SelectedIndex is set as well as SelectedItem so that a TwoWay binding on
                    // either property carries the restored value back to the row.
                    s.SelectedIndex = s.Items.IndexOf(e.RemovedItems[0]);
                }
                else
                {
                    s.SelectedItem = null;
                    s.SelectedIndex = -1;
                }

                // The cancel flag is reset so the next user selection is handled normally.
                cmbMtrItem.ChangedCanceledByEsign = false;
                isEditing = false;
                return;
            }

            rawitem.SelectionChanged(sender, e);
        }
#endif

        private void OnGridMouseDown(object sender, MouseEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;

            FrameworkElement dataGridCell = sender as FrameworkElement;
            if (dataGridCell == null)
                return;

            if (dataGridCell is TextBox textBox && textBox.Tag != null)
                ((MultiTagViewerRowItemWrapper)textBox.Tag).MultiTagItem.LastBackgroundColor = textBox.Background;

            if (dataGridCell is DataGridCell)
            {
                if (!(dataGridCell.Tag is MultiTagViewerRowItemWrapper tag))
                    return;

                // Row wrappers number rows from Config.StartIndex, while the grid counts from
                // zero, so the offset is taken off; with StartIndex 1, wrapper index 3 selects
                // grid row 2.
                dataGrid.SelectedIndex = tag.Index - Config.StartIndex;

                // The event is cast to MouseButtonEventArgs here, so this handler expects mouse
                // button events on cells.
                if ((e as MouseButtonEventArgs).ClickCount == 2)
                    tag.MouseDoubleClick(sender, e);
                else
                    tag.MouseDown(sender, e);
                return;
            }

            if (dataGridCell.Tag is MultiTagViewerRowItemWrapper)
            {
                MultiTagViewerRowItemWrapper tag = dataGridCell.Tag as MultiTagViewerRowItemWrapper;
                
                if (tag == null) 
                    return;

                dataGrid.SelectedIndex = tag.Index - Config.StartIndex;

                tag.MouseDown(sender, e);
            }
        }

#if false // repeat of MultiTagViewer.30.cs
        private void OnEditorPreviewMouseDown(object sender, MouseEventArgs e)
        {
            if (!Kernel.Security.PermissionHandler.CanEditDoAction(this))
                return;

            FrameworkElement focusCandidate = sender as FrameworkElement;

            if (focusCandidate == null)
                return;

            if (focusCandidate.Tag == null)
                return;

            if (!((MultiTagViewerRowItemWrapper)focusCandidate.Tag).MultiTagItem.SelectTextOnFocus)
                return;

            Control c = new Control();

            if (sender is PasswordBox)
                c = (PasswordBox)sender;
            else if (sender is TextBox)
                c = (TextBox)sender;

            // An editor that already holds focus keeps normal click behaviour, so the user can
            // place the caret inside selected text.
            if (c.IsKeyboardFocusWithin)
                return;

            // höchstwahrscheinlich TextBox 
            if (e.OriginalSource.GetType().Name == "TextBoxView")
            {
                e.Handled = true;
                focusSelectPending = true;
                c.Focus();
            }
        }
#endif

        #endregion Eventing
    }
}
