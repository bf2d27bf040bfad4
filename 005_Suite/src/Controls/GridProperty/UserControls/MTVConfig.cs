/*
 * Handles the two user actions of this control's item list: dropping onto it and opening an
 * editor. OnListDrop accepts either a leaf tree node or an existing MultiTagViewerItem. A leaf
 * node becomes a new item when MTVConfiguration allows it. An existing item is reordered within
 * the list, or removed when dropped elsewhere. OnEditClick works out which text box and bound item
 * a click refers to, then opens a modal LogicDlg seeded with that item's code or expression.
 */
using Editors.Dialogs;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;

namespace Suite.Controls.GridProperty.UserControls
{
    public partial class MTVConfig : UserControl
    {
        void OnListDrop(object sender, DragEventArgs e)
        {
            // Both values come from `as` casts, so either can be null; a drop carrying no tree
            // node continues to the item-move path below.
            TreeViewItem? tvItem = e.Data.GetData(typeof(TreeViewItem)) as TreeViewItem;
            PHIObservableCollectionWpf<MultiTagViewerItem>? lic = ItemsList.ItemsSource as PHIObservableCollectionWpf<MultiTagViewerItem>;

            if (tvItem != null)
            {
                // Only nodes without children become items; a node with children, or a tree node
                // dropped on another target, is ignored.
                if (sender == ItemsList && tvItem.Items.Count == 0)
                {
                    MultiTagViewerItem item = new MultiTagViewerItem(tvItem);
                    item.DataSourceType = MTVConfiguration.DataSourceType;
                    // The data source type is set before CanDrop is asked, so the check sees the
                    // item as it would be stored; a rejected item is logged as an error and not
                    // added.
                    if (MTVConfiguration.CanDrop(item))
                    {
                        lic.Add(item);
                        ItemsList.Focus();
                        ItemsList.SelectedItem = item;
                    }
                    else
                        Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR, StringTable.MTV_Error_DiferrentDimension);
                }
                // Returning here keeps tree-node drops out of the reordering code below.
                return;
            }

            MultiTagViewerItem? itemMove = e.Data.GetData(typeof(MultiTagViewerItem)) as MultiTagViewerItem;

            // Dropping a list item on any element other than ItemsList removes it from the list.
            if (sender != ItemsList)
            {
                lic.Remove(itemMove);
                return;
            }

            if (itemMove == null)
                return;

            // The flag is raised before the item is taken out and cleared before it is put back,
            // so it is set only during the removal.
            MTVConfiguration.IsMoving = true;

            // Walks up from the element under the pointer to find the list row that received the
            // drop.
            ListBoxItem? ListBoxItemCarrier = WPFHelper.GetVisualParent<ListBoxItem>(e.OriginalSource as Visual);

            // A drop on empty list space moves the item to the end: with A, B, C, dropping A below
            // the rows gives B, C, A.
            if (ListBoxItemCarrier == null)
            {
                lic.Remove(itemMove);
                MTVConfiguration.OnItemMoving();
                MTVConfiguration.IsMoving = false;
                lic.Add(itemMove);
                MTVConfiguration.OnItemMoved();
                return;
            }

            // The index is taken before the removal; with A, B, C and C dropped on A, the index is
            // 0, removal leaves A, B, and inserting gives C, A, B.
            int index = lic.IndexOf(ListBoxItemCarrier.Content as MultiTagViewerItem);

            if (index != -1)
            {
                lic.Remove(itemMove);
                MTVConfiguration.OnItemMoving();
                MTVConfiguration.IsMoving = false;
                lic.Insert(index, itemMove);
                MTVConfiguration.OnItemMoved();
            }

        }
        private void OnEditClick(object sender, RoutedEventArgs e)
        {
            Window parentdlg = WPFHelper.GetVisualParent<Window>(this);

            LogicDlg lgdlg;

            // The text box is resolved in up to three steps: the sender itself, a PhiTextBox
            // inside the sender, then a text box inside the nearest enclosing Border.
            if (sender is PhiTextBox phitextbox)
                activeTextBox = phitextbox;
            else
            {
                activeTextBox = WPFHelper.FindVisualChild<PhiTextBox>(sender as Visual);

                if (activeTextBox == null)
                {
                    Border border = WPFHelper.GetVisualParent<Border>(sender as Visual);
                    if (border != null)
                    {
                        List<PhiTextBox> textBoxes = WPFHelper.FindAllVisualChild<PhiTextBox>(border);
                        if (textBoxes.Count > 0)
                        {
                            foreach (PhiTextBox textBox in textBoxes)
                            {
                                // The first text box bound to the same object as the clicked
                                // element is chosen.
                                if (textBox.DataContext == ((FrameworkElement)sender).DataContext)
                                {
                                    activeTextBox = textBox;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The text box and the three item casts are stored in fields, not locals, so they stay
            // set when lgdlg_Closed runs; the first non-null cast in the order logic, expression,
            // text decides the dialog.
            if (activeTextBox != null)
            {
                logicItem = ((FrameworkElement)activeTextBox).DataContext as GItemLogic;
                exprItem = ((FrameworkElement)activeTextBox).DataContext as GItemExpr;
                textItem = ((FrameworkElement)activeTextBox).DataContext as GItemText;
            }
            else
            {
                logicItem = ((FrameworkElement)sender).DataContext as GItemLogic;
                exprItem = ((FrameworkElement)sender).DataContext as GItemExpr;
                textItem = ((FrameworkElement)sender).DataContext as GItemText;
            }

            lgdlg = null;

            if (logicItem != null)
            {
                lgdlg = new LogicDlg("Logic", "(ref object val, int index)", true, false);
                lgdlg.SourceCode = logicItem.Code;
            }
            else if (exprItem != null)
            {
                // For an expression that is a combo box's SelectedIndex or SelectedItem, the
                // dialog also receives the other one's expression; any other expression gets none.
                if ((exprItem as GExpr).Container is GItemComboBox)
                {
                    if (exprItem == ((GItemComboBox)(exprItem as GExpr).Container).SelectedIndex)
                    {
                        lgdlg = new LogicDlg("Text", "(ref object val, int index)", true, true, ((GItemComboBox)(exprItem as GExpr).Container).SelectedItem.Expression);
                    }
                    else if (exprItem == ((GItemComboBox)(exprItem as GExpr).Container).SelectedItem)
                    {
                        lgdlg = new LogicDlg("Text", "(ref object val, int index)", true, true, ((GItemComboBox)(exprItem as GExpr).Container).SelectedIndex.Expression);
                    }
                    else
                    {
                        lgdlg = new LogicDlg("Text", "(ref object val, int index)", true, true);
                    }
                    lgdlg.SourceCode = exprItem.Expression;
                }
                else
                {
                    lgdlg = new LogicDlg("Text", "(ref object val, int index)", true, true);
                    lgdlg.SourceCode = exprItem.Expression;
                }
            }
            else if (textItem != null)
            {
                lgdlg = new LogicDlg("Text", "(ref object val, int index)", true, true);
                lgdlg.SourceCode = textItem.Text.Expression;
            }

            // When the bound object is none of the three kinds, no dialog opens and the event
            // stays unhandled.
            if (lgdlg == null)
                return;

            lgdlg.Owner = parentdlg;
            lgdlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // The handler is attached before ShowDialog, which blocks until the dialog closes.
            lgdlg.Closed += lgdlg_Closed;
            lgdlg.ShowDialog();

            e.Handled = true;

        }
    }
}
