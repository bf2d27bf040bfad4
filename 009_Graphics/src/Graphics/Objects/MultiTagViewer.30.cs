/*
 * Builds the DataGrid column that shows a ComboBox in every row of the multi-tag grid, and handles
 * that grid's ComboBox selection changes and mouse presses. CreateColumn binds each cell's
 * ComboBox to row data keyed by the item's ItemID, including its Tag. The selection and mouse
 * handlers read that Tag back as a MultiTagViewerRowItemWrapper and forward events to it.
 * AttachSelectionHandler and DetachSelectionHandler share one cached selectionChangedHandler
 * delegate. The isRendered flag keeps the ComboBox from re-entering its own selection handler
 * while it reverts a selection.
 */
namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, global::System.ICloneable, global::Kernel.Tag.IEventHandler, global::Graphics.Objects.Properties.INumberOfDecimals
    {
        private global::System.Windows.Controls.DataGridColumn CreateColumn(global::Graphics.Objects.MultiTagViewerItem mulTagItem)
        {
            global::System.Windows.Controls.DataGridTemplateColumn dgc = this.CreateTemplateColumn(mulTagItem.Header);
            global::System.Windows.DataTemplate dataTemplate = new global::System.Windows.DataTemplate();
            dataTemplate.DataType = typeof(global::Graphics.Objects.MultiTagViewerRow);
            global::System.Windows.FrameworkElementFactory feComboBox = new global::System.Windows.FrameworkElementFactory(typeof(global::System.Windows.Controls.ComboBox));
            feComboBox.SetValue(global::System.Windows.FrameworkElement.ToolTipProperty, null);
            // The SelectedItem and SelectedIndex bindings are added only when the ComboBox item
            // has an expression for them. For ItemID 5, the item path is "[5][Combo_Item]" and the
            // index path is "[5][Combo_Index]"; both are two-way and write back on every change.
            if (!string.IsNullOrEmpty(((global::Graphics.Objects.ItemObjects.GItemComboBox)mulTagItem.GraphicObject).SelectedItem.Expression))
            {
                feComboBox.SetBinding(global::System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new global::System.Windows.Data.Binding(string.Format("[{0}][{1}]", mulTagItem.ItemID, "Combo_Item"))
                {
                    Mode = global::System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = global::System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                });
            }
            if (!string.IsNullOrEmpty(((global::Graphics.Objects.ItemObjects.GItemComboBox)mulTagItem.GraphicObject).SelectedIndex.Expression))
            {
                feComboBox.SetBinding(global::System.Windows.Controls.Primitives.Selector.SelectedIndexProperty, new global::System.Windows.Data.Binding(string.Format("[{0}][{1}]", mulTagItem.ItemID, "Combo_Index"))
                {
                    Mode = global::System.Windows.Data.BindingMode.TwoWay,
                    UpdateSourceTrigger = global::System.Windows.Data.UpdateSourceTrigger.PropertyChanged,
                    NotifyOnSourceUpdated = true,
                    NotifyOnTargetUpdated = true
                });
            }
            // The Tag is bound to the row's entry for this item. OnComboSelectionChanged acts only
            // when that entry is a MultiTagViewerRowItemWrapper.
            feComboBox.SetBinding(global::System.Windows.FrameworkElement.TagProperty, new global::System.Windows.Data.Binding(string.Format("[{0}]", mulTagItem.ItemID)));
            // Applying this style to each ComboBoxItem makes the drop-down entries use the same
            // foreground brush as the closed box.
            global::System.Windows.Style style = new global::System.Windows.Style();
            style.TargetType = typeof(global::System.Windows.Controls.ComboBoxItem);
            style.Setters.Add(new global::System.Windows.Setter(global::System.Windows.Controls.ComboBoxItem.ForegroundProperty, mulTagItem.Foreground.SelectedBrush));
            feComboBox.SetValue(global::System.Windows.Controls.ItemsControl.ItemContainerStyleProperty, style);
            feComboBox.SetValue(global::System.Windows.Controls.ComboBox.ForegroundProperty, mulTagItem.Foreground.SelectedBrush);
            feComboBox.SetValue(global::System.Windows.Controls.ComboBox.BackgroundProperty, mulTagItem.Background.SelectedBrush);
            this.ApplyColumnHeaderStyle(dgc, mulTagItem, null);
            // With OneTime, the list is read once, when a cell's ComboBox is created. Replacing
            // the list in the row data later does not refresh cells that already exist.
            feComboBox.SetBinding(global::System.Windows.Controls.ItemsControl.ItemsSourceProperty, new global::System.Windows.Data.Binding(string.Format("[{0}][{1}]", mulTagItem.ItemID, "Combo_Source")) { Mode = global::System.Windows.Data.BindingMode.OneTime });
            // SelectedValue is taken from each entry's Content property.
            feComboBox.SetValue(global::System.Windows.Controls.Primitives.Selector.SelectedValuePathProperty, "Content");
            if (!mulTagItem.InputEnabled)
            {
                feComboBox.SetValue(global::System.Windows.UIElement.IsEnabledProperty, false);
            }
            // A negative width is clamped to 0 before it is cast to a pixel DataGridLength for the
            // column.
            if (mulTagItem.Width < 0)
            {
                mulTagItem.Width = 0;
            }
            // NaN leaves the ComboBox width automatic, so it sizes to the cell and not to a fixed
            // value.
            feComboBox.SetValue(global::System.Windows.FrameworkElement.WidthProperty, global::System.Double.NaN);
            dataTemplate.VisualTree = feComboBox;
            dgc.CellTemplate = dataTemplate;
            dgc.Width = (global::System.Windows.Controls.DataGridLength)mulTagItem.Width;
            // The new column is stored on the item and then returned from the item, so the caller
            // and the item hold the same column object.
            mulTagItem.DataGridColumnObject = dgc;
            return mulTagItem.DataGridColumnObject;
        }

        private void AttachSelectionHandler(global::Graphics.Objects.MultiTagViewerItem a, global::System.Windows.Controls.ContentPresenter b)
        {
            // The ComboBox is searched for inside the presenter's visual tree. If none is found
            // yet, nothing is attached.
            global::System.Windows.Controls.ComboBox combo = global::WPFHelpers.WPFHelper.FindVisualChild<global::System.Windows.Controls.ComboBox>(b);
            if (combo != null)
            {
                // The delegate is created once and reused for every ComboBox, so
                // DetachSelectionHandler can remove exactly the instance that was added.
                if (this.selectionChangedHandler is null)
                {
                    this.selectionChangedHandler = new global::System.Windows.Controls.SelectionChangedEventHandler(this.OnComboSelectionChanged);
                }
                combo.AddHandler(global::System.Windows.Controls.ComboBox.SelectionChangedEvent, this.selectionChangedHandler);
            }
        }
        private void DetachSelectionHandler(global::Graphics.Objects.MultiTagViewerItem a, global::System.Windows.Controls.ContentPresenter b)
        {
            global::System.Windows.Controls.ComboBox combo = global::WPFHelpers.WPFHelper.FindVisualChild<global::System.Windows.Controls.ComboBox>(b);
            // If no handler was ever created, nothing was attached, so there is nothing to remove.
            if (combo != null && this.selectionChangedHandler is not null)
            {
                combo.RemoveHandler(global::System.Windows.Controls.ComboBox.SelectionChangedEvent, this.selectionChangedHandler);
            }
        }


        private void OnComboSelectionChanged(object sender, global::System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the viewer is not subscribed or the current user
            // may not edit it.
            if (!base.IsSubscribed || !global::Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                return;
            }
            if (sender is global::System.Windows.Controls.ComboBox senderComboBox)
            {
                if (senderComboBox.Tag is global::Graphics.Objects.MultiTagViewerRowItemWrapper item)
                {
                    if (item.MultiTagItem is not null && item.MultiTagItem.GraphicObject is global::Graphics.Objects.ItemObjects.GItemComboBox comboItem)
                    {
                        // Setting SelectedItem and SelectedIndex below raises SelectionChanged
                        // again. While isRendered is true, those nested calls stop here and are
                        // not forwarded to the row item.
                        if (this.isRendered)
                        {
                            return;
                        }
                        // When an electronic-signature step cancelled the change, the earlier
                        // selection is restored and the change is not forwarded. Otherwise the
                        // event goes on to item.SelectionChanged.
                        if (comboItem.ChangedCanceledByEsign)
                        {
                            this.isRendered = true;
                            // RemovedItems holds the item that was selected before. Its position
                            // in Items is used so that index and item stay consistent.
                            if (e.RemovedItems is not null && e.RemovedItems.Count > 0)
                            {
                                senderComboBox.SelectedItem = e.RemovedItems[0];
                                senderComboBox.SelectedIndex = senderComboBox.Items.IndexOf(e.RemovedItems[0]);
                            }
                            else
                            {
                                // If nothing was selected before, the selection is cleared with
                                // index -1.
                                senderComboBox.SelectedItem = null;
                                senderComboBox.SelectedIndex = -1;
                            }
                            // The cancel flag is cleared before the guard is released, so later
                            // selections go through normally.
                            comboItem.ChangedCanceledByEsign = false;
                            this.isRendered = false;
                            return;
                        }
                        item.SelectionChanged(sender, e);
                    }
                }
            }
        }
        private void OnEditorPreviewMouseDown(object sender, global::System.Windows.Input.MouseEventArgs e)
        {
            if (global::Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                if (sender is global::System.Windows.FrameworkElement element)
                {
                    if (element.Tag is not null)
                    {
                        // Only editors whose item has SelectTextOnFocus take part. The Tag is cast
                        // directly to the wrapper here.
                        if (((global::Graphics.Objects.MultiTagViewerRowItemWrapper)element.Tag).MultiTagItem.SelectTextOnFocus)
                        {
                            global::System.Windows.Controls.Control c = new global::System.Windows.Controls.Control();
                            if (sender is global::System.Windows.Controls.PasswordBox pwd)
                            {
                                c = pwd;
                            }
                            else if (sender is global::System.Windows.Controls.TextBox txt)
                            {
                                c = txt;
                            }
                            // This fires only for a click on the inner TextBoxView of an editor
                            // that does not yet hold keyboard focus. Marking the event handled
                            // stops the click's own caret placement, and isFocusHandled records
                            // that focus came from this click.
                            if (!c.IsKeyboardFocusWithin && e.OriginalSource.GetType().Name == "TextBoxView")
                            {
                                e.Handled = true;
                                this.isFocusHandled = true;
                                c.Focus();
                            }
                        }
                    }
                }
            }
        }
        private void OnCellMouseDown(object sender, global::System.Windows.Input.MouseEventArgs e)
        {
            if (global::Kernel.Security.PermissionHandler.CanEditDoAction(this))
            {
                if (sender is global::System.Windows.FrameworkElement element)
                {
                    // Before a TextBox is pressed, its current background is stored on the item as
                    // LastBackgroundColor.
                    if (element is global::System.Windows.Controls.TextBox textBox && textBox.Tag is not null)
                    {
                        ((global::Graphics.Objects.MultiTagViewerRowItemWrapper)textBox.Tag).MultiTagItem.LastBackgroundColor = textBox.Background;
                    }
                    // Cells are handled fully in this branch and always return, even without a
                    // wrapper Tag, so they never reach the generic branch below.
                    if (element is global::System.Windows.Controls.DataGridCell)
                    {
                        if (element.Tag is global::Graphics.Objects.MultiTagViewerRowItemWrapper item)
                        {
                            // The item's Index is absolute and the grid shows rows from
                            // Config.StartIndex onward. For example, Index 12 with StartIndex 10
                            // selects grid row 2.
                            this.dataGrid.SelectedIndex = item.Index - this.Config.StartIndex;
                            // A double-click goes only to MouseDoubleClick; MouseDown is not also
                            // called for it.
                            if (e is global::System.Windows.Input.MouseButtonEventArgs mouseButton && mouseButton.ClickCount == 2)
                            {
                                item.MouseDoubleClick(sender, e);
                                return;
                            }
                            item.MouseDown(sender, e);
                        }
                        return;
                    }
                    // Other elements with a wrapper Tag, including a TextBox handled above, select
                    // their row and forward a plain MouseDown.
                    if (element.Tag is global::Graphics.Objects.MultiTagViewerRowItemWrapper rowItem)
                    {
                        this.dataGrid.SelectedIndex = rowItem.Index - this.Config.StartIndex;
                        rowItem.MouseDown(sender, e);
                    }
                }
            }
        }
    }
}
