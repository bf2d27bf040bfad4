/*
 * Edits a GMenuConfig as a tree of GTreeItem nodes shown in tvItems, with keys, buttons and drag
 * and drop to add, remove, rename, reorder and reparent nodes. Renaming works by toggling each
 * node's ShowTextBox between Visible and Collapsed, and most handlers check that flag so a node
 * being renamed is not deleted or dragged. Tree selection is copied into
 * Configuration.SelectedItem, while the combo box oComboBox picks the node whose key, logic code
 * and source file are edited. Tree changes on drop are wrapped in BeginCompoundDo/EndCompoundDo on
 * the GView found above the dragged item's logic container, when there is one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Dialogs;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel.Helpers;
using WPFHelpers;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace Suite.Controls.GridProperty.UserControls
{
	public partial class MenuConfig : UserControl, INotifyPropertyChanged, IPGUserControl
	{
		/// <summary>
		/// Starts as a detached ItemsControl so AllowDrop can be set on a press before any drag was
		/// armed; a press on node text replaces it with the tree itself.
		/// </summary>
		private ItemsControl dragSource;

		/// <summary>
		/// Binds two-way by default, and the coerce callback turns a null that is set into a new
		/// GMenuConfig.
		/// </summary>
		public static readonly DependencyProperty ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(GMenuConfig), typeof(MenuConfig), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnConfigurationChanged, CoerceConfiguration));

		public GMenuConfig Configuration
		{
			get
			{
				return (GMenuConfig)GetValue(ConfigurationProperty);
			}
			set
			{
				SetValue(ConfigurationProperty, value);
			}
		}

		public MenuConfig()
		{
			dragSource = new ItemsControl();
			// Handlers are attached after InitializeComponent because tvItems only exists once the
			// markup is loaded.
			InitializeComponent();
			tvItems.PreviewMouseDown += TreeItems_PreviewMouseDown;
			tvItems.Drop += TreeItems_Drop;
			tvItems.PreviewKeyDown += TreeItems_PreviewKeyDown;
			tvItems.PreviewMouseDoubleClick += TreeItems_PreviewMouseDoubleClick;
			SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// Keeps the tree 10 units narrower than the control, so a width of 300 gives MaxWidth 290;
		/// at 10 or less MaxWidth is left as it was, which avoids a negative value.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (ActualWidth > 10.0)
			{
				tvItems.MaxWidth = ActualWidth - 10.0;
			}
		}

		private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
		}

		private static object CoerceConfiguration(DependencyObject d, object value)
		{
            return value ?? new GMenuConfig();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void SetChanged(string name)
		{
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// A double click on a node's text opens its inline edit box.
		/// </summary>
		private void TreeItems_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			GTreeItem gTreeItem = tvItems.SelectedItem as GTreeItem;
			if (gTreeItem != null && e.OriginalSource is TextBlock)
			{
				gTreeItem.ShowTextBox = Visibility.Visible;
			}
		}

		/// <summary>
		/// Delete removes the node unless it is being renamed; Escape first closes an open edit box
		/// and only clears the selection when none is open; F2 opens the edit box; Return closes it
		/// through EditBox_LostFocus, which ignores its arguments, so nulls are passed.
		/// </summary>
		private void TreeItems_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete)
			{
				RemoveSelectedItem(false);
				return;
			}
			if (e.Key == Key.Escape)
			{
				GTreeItem gTreeItem = tvItems.SelectedItem as GTreeItem;
				if (gTreeItem != null && gTreeItem.ShowTextBox == Visibility.Visible)
				{
					gTreeItem.ShowTextBox = Visibility.Collapsed;
					return;
				}
				ClearSelection(tvItems);
				return;
			}
			else
			{
				if (e.Key == Key.F2)
				{
					GTreeItem gTreeItem2 = tvItems.SelectedItem as GTreeItem;
					if (gTreeItem2 != null)
					{
						gTreeItem2.ShowTextBox = Visibility.Visible;
						return;
					}
				}
				else if (e.Key == Key.Return)
				{
					GTreeItem gTreeItem3 = tvItems.SelectedItem as GTreeItem;
					if (gTreeItem3 != null && gTreeItem3.ShowTextBox == Visibility.Visible)
					{
						EditBox_LostFocus(null, null);
					}
				}
				return;
			}
		}

		/// <summary>
		/// With force false a node in rename mode is kept, so Delete typed inside its edit box does
		/// not remove it; the Remove button passes true. A node without a parent is taken out of
		/// the root collection.
		/// </summary>
		private void RemoveSelectedItem(bool force)
		{
			GTreeItem gTreeItem = tvItems.SelectedItem as GTreeItem;
			if (gTreeItem != null && (force || gTreeItem.ShowTextBox != Visibility.Visible))
			{
				GTreeItem parent = gTreeItem.Parent;
				if (parent != null)
				{
					parent.Items.Remove(gTreeItem);
					return;
				}
				(tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>).Remove(gTreeItem);
			}
		}

		/// <summary>
		/// Selection may be either a TreeViewItem container or the GTreeItem data, so both cases
		/// are cleared.
		/// </summary>
		private void ClearSelection(TreeView treeView)
		{
			if (treeView == null)
			{
				return;
			}
			TreeViewItem treeViewItem = treeView.SelectedItem as TreeViewItem;
			if (treeViewItem != null)
			{
				treeViewItem.IsSelected = false;
				return;
			}
			GTreeItem gTreeItem = treeView.SelectedItem as GTreeItem;
			if (gTreeItem != null)
			{
				gTreeItem.IsSelected = false;
			}
		}

		/// <summary>
		/// A plain drop on a node makes the dragged item its last child. Shift plus drop on a node
		/// moves the item into the target's sibling list at the target's index, and Shift plus drop
		/// on empty space moves it to the end of its own list.
		/// </summary>
		private void TreeItems_Drop(object sender, DragEventArgs e)
		{
			GTreeItem gTreeItem = e.Data.GetData(typeof(GTreeItem)) as GTreeItem;
			GView component = null;
			if (gTreeItem != null && gTreeItem.Logic.Container is IGraphicObject iGraphicObject && iGraphicObject.Component != null)
			{
				component = WPFHelper.GetVisualParent<GView>(iGraphicObject.Component);
			}
			if (gTreeItem != null)
			{
				TreeViewItem visualParent = WPFHelper.GetVisualParent<TreeViewItem>(e.OriginalSource as Visual);
				GTreeItem gTreeItem2 = null;
				if (visualParent != null)
				{
					gTreeItem2 = visualParent.Header as GTreeItem;
				}
				PHIObservableCollectionWpf<GTreeItem> pHIObservableCollectionWpf = tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
				GTreeItem parent = gTreeItem.Parent;
				if (Keyboard.Modifiers == ModifierKeys.Shift)
				{
					if (visualParent == null)
					{
						component?.BeginCompoundDo();
						if (parent != null)
						{
							parent.Items.Remove(gTreeItem);
							parent.Items.Add(gTreeItem);
						}
						else
						{
							pHIObservableCollectionWpf.Remove(gTreeItem);
							pHIObservableCollectionWpf.Add(gTreeItem);
						}
						component?.EndCompoundDo();
						return;
					}
					if (CanMove(gTreeItem, gTreeItem2))
					{
						GTreeItem gTreeItem3 = null;
						if (gTreeItem2 != null)
						{
							gTreeItem3 = gTreeItem2.Parent;
						}
						int num = -1;
						if (gTreeItem3 != null)
						{
							num = gTreeItem3.Items.IndexOf(gTreeItem2);
						}
						else
						{
							// A target with no parent is a root node, so its index is looked up in
							// the tree's own items.
							num = tvItems.Items.IndexOf(gTreeItem2);
						}
						// Trace: root list [A,B,C], Shift-drop C on A gives index 0, C is removed
						// and inserted at 0, giving [C,A,B]; dragging A onto C gives index 2, and
						// after A is removed it lands at 2, giving [B,C,A].
						if (num >= 0)
						{
							component?.BeginCompoundDo();
							if (parent != null)
							{
								parent.Items.Remove(gTreeItem);
							}
							else
							{
								pHIObservableCollectionWpf.Remove(gTreeItem);
							}
							if (gTreeItem3 != null)
							{
								gTreeItem3.Items.Insert(num, gTreeItem);
							}
							else
							{
								pHIObservableCollectionWpf.Insert(num, gTreeItem);
							}
							// The moved node now shares the target's parent, or has none at root
							// level.
							gTreeItem.Parent = gTreeItem2.Parent;
							component?.EndCompoundDo();
							return;
						}
					}
				}
				else if (visualParent != null && CanMove(gTreeItem, gTreeItem2))
				{
					component?.BeginCompoundDo();
					if (parent != null)
					{
						parent.Items.Remove(gTreeItem);
						gTreeItem2.Add(gTreeItem);
					}
					else
					{
						pHIObservableCollectionWpf.Remove(gTreeItem);
						gTreeItem2.Add(gTreeItem);
					}
					gTreeItem.Parent = gTreeItem2;
					component?.EndCompoundDo();
				}
			}
		}

		/// <summary>
		/// Refuses a move when the target is the source itself or any node in its subtree, which
		/// would otherwise detach a branch into itself. One error is logged for each level between
		/// the source and a matching descendant: a target two levels down logs twice, a direct
		/// child once, and the source itself not at all.
		/// </summary>
		private bool CanMove(GTreeItem source, GTreeItem target)
		{
			if (source.Equals(target))
			{
				return false;
			}
			foreach (GTreeItem item in source.Items)
			{
				if (!CanMove(item, target))
				{
					Logger.Log(LogLevel.MessageSeverity.Error, string.Format(StringTable.MenuConfig_DragDropError, target.Value, source.Value));
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Marks a second press as handled. A press on node text arms a drag from the tree unless
		/// the selected node is being renamed, and a press anywhere else disarms it.
		/// </summary>
		private void TreeItems_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ClickCount == 2)
			{
				e.Handled = true;
				return;
			}
			GTreeItem gTreeItem = tvItems.SelectedItem as GTreeItem;
			if (e.OriginalSource is TextBlock)
			{
				if (gTreeItem != null && gTreeItem.ShowTextBox == Visibility.Visible)
				{
					dragSource.AllowDrop = false;
					return;
				}
				dragSource = sender as ItemsControl;
				dragSource.AllowDrop = true;
				dragSource.MouseMove += DragSource_MouseMove;
			}
			else
			{
				dragSource.AllowDrop = false;
			}
		}

		/// <summary>
		/// Starts a Link drag carrying the selected GTreeItem only while the drag is armed and the
		/// left button is held; with no selected node it detaches itself from the drag source.
		/// </summary>
		private void DragSource_MouseMove(object sender, MouseEventArgs e)
		{
			if (!((ItemsControl)sender).AllowDrop || e.LeftButton != MouseButtonState.Pressed)
			{
				return;
			}
			DataObject dataObject = null;
			if (sender is TreeView treeView && treeView.SelectedItem is GTreeItem && treeView.SelectedItem != null)
			{
				dataObject = new DataObject(treeView.SelectedItem as GTreeItem);
			}
			if (dataObject == null)
			{
				dragSource.MouseMove -= DragSource_MouseMove;
			}
			else
			{
				DragDrop.DoDragDrop((ItemsControl)sender, dataObject, DragDropEffects.Link);
			}
		}

		/// <summary>
		/// The new node gets the localized default name and goes to the root when the tree is empty
		/// or nothing is selected, otherwise it becomes a child of the selected node. Clearing the
		/// selection afterwards means the next add goes to the root unless a node is selected
		/// again.
		/// </summary>
		private void AddItem_Click(object sender, RoutedEventArgs e)
		{
			PHIObservableCollectionWpf<GTreeItem> pHIObservableCollectionWpf = tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
			GTreeItem gTreeItem = new GTreeItem();
			GTreeItem gTreeItem2 = tvItems.SelectedItem as GTreeItem;
			gTreeItem.Value = StringTable.GMenuItem_NewItem;
			if (tvItems.Items.Count == 0 || gTreeItem2 == null)
			{
				pHIObservableCollectionWpf.Add(gTreeItem);
				tvItems.ItemsSource = pHIObservableCollectionWpf;
			}
			else
			{
				if (gTreeItem2 == null)
				{
					return;
				}
				gTreeItem2.Add(gTreeItem);
			}
			ClearSelection(tvItems);
		}

		private void RemoveItem_Click(object sender, RoutedEventArgs e)
		{
			RemoveSelectedItem(true);
		}

		private void EditBox_LostFocus(object sender, RoutedEventArgs e)
		{
			GTreeItem gTreeItem = tvItems.SelectedItem as GTreeItem;
			if (gTreeItem != null)
			{
				gTreeItem.ShowTextBox = Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Closes an edit box left open on the node being left, sets CanCompile on the new node and
		/// mirrors it into Configuration.SelectedItem, which becomes null when nothing is selected.
		/// </summary>
		private void TreeItems_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
		{
			GTreeItem gTreeItem = e.OldValue as GTreeItem;
			if (gTreeItem != null && gTreeItem.ShowTextBox == Visibility.Visible)
			{
				gTreeItem.ShowTextBox = Visibility.Collapsed;
			}
			GTreeItem gTreeItem2 = e.NewValue as GTreeItem;
			if (gTreeItem2 != null)
			{
				gTreeItem2.Logic.CanCompile = true;
			}
			Configuration.SelectedItem = gTreeItem2;
		}

		/// <summary>
		/// Focusing and selecting all text when the box appears lets typing replace the whole name.
		/// </summary>
		private void EditBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue)
			{
				((PhiTextBox)sender).Focus();
				((PhiTextBox)sender).SelectAll();
			}
		}

		/// <summary>
		/// ExpandToItem recurses to the root before expanding, so ancestors open from the top down
		/// and the chosen node can be shown and selected.
		/// </summary>
		private void ItemsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e.AddedItems.Count > 0)
			{
				GTreeItem gTreeItem = e.AddedItems[0] as GTreeItem;
				if (gTreeItem != null)
				{
					ExpandToItem(gTreeItem);
					gTreeItem.IsSelected = true;
				}
			}
		}

		private void ExpandToItem(GTreeItem item)
		{
			if (item.Parent != null)
			{
				ExpandToItem(item.Parent);
			}
			item.IsExpanded = true;
		}

		/// <summary>
		/// Records the name of a single key pressed without Alt, Ctrl or Shift; every such key is
		/// marked handled, so no typed text reaches the box. The ranges cover digits and letters,
		/// F1 to F24, the numeric pad keys, the arrows and a set of editing keys.
		/// </summary>
		private void KeyBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			PhiTextBox phiTextBox = (PhiTextBox)sender;
			if ((e.KeyboardDevice.Modifiers & ModifierKeys.Alt) != ModifierKeys.Alt && (e.KeyboardDevice.Modifiers & ModifierKeys.Control) != ModifierKeys.Control && (e.KeyboardDevice.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
			{
				bool flag = e.Key >= Key.D0 && e.Key <= Key.Z;
				bool flag2 = (e.Key >= Key.F1 && e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10);
				bool flag3 = (e.Key >= Key.NumPad0 && e.Key <= Key.Subtract) || e.Key == Key.Divide;
				bool flag4 = e.Key >= Key.Left && e.Key <= Key.Down;
				bool flag5 = e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Back || e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Escape;
				if (flag || flag2 || flag3 || flag4 || flag5)
				{
					string text = e.Key.ToString();
					// F10 arrives as Key.System, with the real key in SystemKey.
					if (e.Key == Key.System)
					{
						text = e.SystemKey.ToString();
					}
					// Key.PageDown shares its value with Key.Next, so ToString might yield the
					// other name; the text is set explicitly.
					if (e.Key == Key.PageDown)
					{
						text = "PageDown";
					}
					phiTextBox.Valor = text;
				}
				e.Handled = true;
			}
		}

		private void EraseKey_Click(object sender, RoutedEventArgs e)
		{
			tbKey.Valor = "";
		}

		private void Expression_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (OpenLogicDialog())
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Applies only to the combo box's selected node and only when the dialog was accepted;
		/// resultVerify true stores Compiled false and HasError false, otherwise both are stored
		/// true.
		/// </summary>
		private void LogicDialog_Closed(object sender, EventArgs e)
		{
			if (oComboBox.SelectedItem is GTreeItem gTreeItem)
			{
				LogicDlg logicDlg = sender as LogicDlg;
				if (logicDlg.m_bDialogResult)
				{
					gTreeItem.Logic.Code = logicDlg.SourceCode;
					if (logicDlg.resultVerify)
					{
						gTreeItem.Logic.Compiled = false;
						gTreeItem.Logic.HasError = false;
					}
					else
					{
						gTreeItem.Logic.Compiled = true;
						gTreeItem.Logic.HasError = true;
					}
				}
			}
		}

		/// <summary>
		/// Copy, cut and paste are blocked here and in the two handlers below, so the key box only
		/// holds names set by KeyBox_PreviewKeyDown.
		/// </summary>
		private void KeyBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			if (e.Command == ApplicationCommands.Copy || e.Command == ApplicationCommands.Cut || e.Command == ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}

		private void KeyBox_Copying(object sender, DataObjectCopyingEventArgs e)
		{
			e.CancelCommand();
		}

		private void KeyBox_Pasting(object sender, DataObjectPastingEventArgs e)
		{
			e.CancelCommand();
		}

		/// <summary>
		/// The cast assumes the tree only holds GTreeItem objects.
		/// </summary>
		private void TreeItems_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is TreeView treeView && treeView.SelectedItem != null)
			{
				((GTreeItem)treeView.SelectedItem).IsSelected = false;
				treeView.Focus();
			}
		}

		private void ConfigSource_Click(object sender, RoutedEventArgs e)
		{
			// The button's Tag holds the property grid item whose value is the edited GMenuConfig.
			GMenuConfig menuConfig = ((PropertyItem)((FrameworkElement)sender).Tag).Value as GMenuConfig;
			if (menuConfig != null && menuConfig.SelectedItem != null)
			{
				((AbstractPropertyContainer)menuConfig.SelectedItem.SrcFile).Config(sender, e);
			}
		}

		private void RemoveSource_Click(object sender, RoutedEventArgs e)
		{
			// Same call as ConfigSource_Click, but with a null sender.
			GMenuConfig menuConfig = ((PropertyItem)((FrameworkElement)sender).Tag).Value as GMenuConfig;
			if (menuConfig != null && menuConfig.SelectedItem != null)
			{
				((AbstractPropertyContainer)menuConfig.SelectedItem.SrcFile).Config(null, e);
			}
		}

		private void EditExpression(object sender, RoutedEventArgs e)
		{
			OpenLogicDialog();
		}

		/// <summary>
		/// Finds the first node in the combo box source whose ItemID matches, selects it, focuses
		/// the expression box and opens the logic dialog; with no match only tbiConfig gets focus.
		/// The result is always null.
		/// </summary>
		public FrameworkElement FocusTag(Guid id, string aux)
		{
			tbiConfig.Focus();
			foreach (GTreeItem item2 in oComboBox.Items.SourceCollection)
			{
				if (item2.ItemID == id)
				{
					oComboBox.SelectedItem = item2;
					ptbExpression.Focus();
					OpenLogicDialog();
					break;
				}
			}
			return null;
		}
	}
}
