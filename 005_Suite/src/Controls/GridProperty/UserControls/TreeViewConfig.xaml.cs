/*
 * A WPF property-grid editor for a tree of GTreeItem nodes held in the GTreeViewConfig bound to
 * Configuration. Users add, delete and rename nodes in place; renaming works by toggling each
 * node's ShowTextBox visibility. Nodes are moved by drag and drop. PreviewMouseDown arms the tree
 * and hooks MouseMove, MouseMove starts DoDragDrop, and Drop edits the collections inside the
 * owning GView's compound undo step when one is found. A combo box picks a node whose logic code
 * is edited in a modal LogicDlg, and its close handler writes the code and compile flags back. A
 * key box records the name of a single unmodified key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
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
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace Suite.Controls.GridProperty.UserControls
{
	public partial class TreeViewConfig : System.Windows.Controls.UserControl, INotifyPropertyChanged, IPGUserControl
	{
		/// <summary>
		/// Starts as a throwaway ItemsControl so the AllowDrop writes in PreviewMouseDown have an
		/// object before any drag is armed; it is replaced by the tree view when a drag is armed.
		/// </summary>
		private System.Windows.Controls.ItemsControl dragSource = new System.Windows.Controls.ItemsControl();

		public static readonly System.Windows.DependencyProperty ConfigurationProperty;

		static TreeViewConfig()
		{
			// Default is null, bindings are two-way by default, and the coerce callback turns an
			// assigned null into an empty configuration.
			TreeViewConfig.ConfigurationProperty = System.Windows.DependencyProperty.Register("Configuration", typeof(Graphics.Objects.Properties.GTreeViewConfig), typeof(Suite.Controls.GridProperty.UserControls.TreeViewConfig), new System.Windows.FrameworkPropertyMetadata(null, System.Windows.FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new System.Windows.PropertyChangedCallback(Suite.Controls.GridProperty.UserControls.TreeViewConfig.OnConfigurationChanged), new System.Windows.CoerceValueCallback(Suite.Controls.GridProperty.UserControls.TreeViewConfig.CoerceConfigurationValue)));
		}

		/// <summary>
		/// Any null written to Configuration is stored as a new empty GTreeViewConfig, so handlers
		/// such as OnSelectedItemChanged can dereference it once a value has been set.
		/// </summary>
		private static object CoerceConfigurationValue(System.Windows.DependencyObject d, object value)
		{
			if (value != null)
				return value;
			return new Graphics.Objects.Properties.GTreeViewConfig();
		}

		private static void OnConfigurationChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
		{
		}

		public TreeViewConfig()
		{
			this.InitializeComponent();
			// Preview events are used so the control sees mouse and key input before the tree view
			// items react to it.
			this.tvItems.PreviewMouseDown += new System.Windows.Input.MouseButtonEventHandler(this.tvItems_PreviewMouseDown);
			this.tvItems.Drop += new System.Windows.DragEventHandler(this.tvItems_Drop);
			this.tvItems.PreviewMouseDoubleClick += new System.Windows.Input.MouseButtonEventHandler(this.tvItems_PreviewMouseDoubleClick);
			this.tvItems.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(this.tvItems_KeyDown);
			base.SizeChanged += new System.Windows.SizeChangedEventHandler(this.UserControl_SizeChanged);
		}

		private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
		{
			// Keeps the tree 10 pixels narrower than the control, e.g. ActualWidth 250 gives
			// MaxWidth 240; at 10 or less the old MaxWidth stays.
			if (this.ActualWidth > 10)
			{
				this.tvItems.MaxWidth = this.ActualWidth - 10;
			}
		}

		public Graphics.Objects.Properties.GTreeViewConfig Configuration
		{
			get
			{
				return (Graphics.Objects.Properties.GTreeViewConfig)this.GetValue(Suite.Controls.GridProperty.UserControls.TreeViewConfig.ConfigurationProperty);
			}

			set
			{
				this.SetValue(Suite.Controls.GridProperty.UserControls.TreeViewConfig.ConfigurationProperty, value);
			}
		}

		private void tvItems_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			GTreeItem treeItem = this.tvItems.SelectedItem as GTreeItem;
			if (treeItem == null)
				return;
			// Only a double-click on the item's text opens the rename box; double-clicks on the
			// expander or padding are ignored.
			if (!(e.OriginalSource is System.Windows.Controls.TextBlock))
				return;
			treeItem.ShowTextBox = System.Windows.Visibility.Visible;
		}

		private void tvItems_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Delete passes force false, so it is ignored while the name is being edited and the
			// textbox keeps the key.
			if (e.Key == Key.Delete)
			{
				this.RemoveSelectedItem(false);
				return;
			}
			// Escape first closes an open editor; a second Escape clears the selection.
			if (e.Key == Key.Escape)
			{
				GTreeItem treeItem = this.tvItems.SelectedItem as GTreeItem;
				if (treeItem != null && treeItem.ShowTextBox == System.Windows.Visibility.Visible)
				{
					treeItem.ShowTextBox = System.Windows.Visibility.Collapsed;
					return;
				}
				this.ClearSelection(this.tvItems);
			}
			else if (e.Key == Key.F2)
			{
				GTreeItem treeItem = this.tvItems.SelectedItem as GTreeItem;
				if (treeItem != null)
				{
					treeItem.ShowTextBox = System.Windows.Visibility.Visible;
				}
			}
			else if (e.Key == Key.Enter)
			{
				GTreeItem treeItem = this.tvItems.SelectedItem as GTreeItem;
				if (treeItem != null && treeItem.ShowTextBox == System.Windows.Visibility.Visible)
				{
					// Enter commits the edit by collapsing the textbox through the same path as
					// losing focus.
					this.Tb_LostFocus(null, null);
				}
			}
		}

		/// <summary>
		/// Removes the node from its parent's Items, or from the root collection when it has no
		/// parent. With force false nothing happens while its editor is open; the Remove button
		/// passes true.
		/// </summary>
		private void RemoveSelectedItem(bool force)
		{
			GTreeItem selectedItem = this.tvItems.SelectedItem as GTreeItem;
			if (selectedItem == null)
				return;
			if (!force && selectedItem.ShowTextBox == System.Windows.Visibility.Visible)
				return;
			GTreeItem parent = selectedItem.Parent;
			if (parent != null)
			{
				parent.Items.Remove(selectedItem);
			}
			else
			{
				(this.tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>).Remove(selectedItem);
			}
		}

		private void ClearSelection(System.Windows.Controls.TreeView treeView)
		{
			if (treeView == null)
				return;
			// SelectedItem is a TreeViewItem only when the tree holds containers directly; for
			// data-bound GTreeItem nodes, the node's own IsSelected flag is cleared.
			TreeViewItem container = treeView.SelectedItem as TreeViewItem;
			if (container != null)
			{
				container.IsSelected = false;
				return;
			}
			GTreeItem treeItem = treeView.SelectedItem as GTreeItem;
			if (treeItem != null)
			{
				treeItem.IsSelected = false;
			}
		}

		private void tvItems_Drop(object sender, System.Windows.DragEventArgs e)
		{
			GTreeItem draggedItem = e.Data.GetData(typeof(GTreeItem)) as GTreeItem;
			GView view = null;
			// A node whose logic container is a graphic object with a component has its enclosing
			// GView looked up, so each move below becomes one undoable compound step; Begin and
			// End are paired on every path that changes collections.
			if (draggedItem != null && draggedItem.Logic.Container is IGraphicObject)
			{
				IGraphicObject graphicObject = (IGraphicObject)draggedItem.Logic.Container;
				if (graphicObject.Component != null)
				{
					view = WPFHelper.GetVisualParent<GView>((Visual)graphicObject.Component);
				}
			}
			if (draggedItem == null)
				return;

			TreeViewItem targetContainer = WPFHelper.GetVisualParent<TreeViewItem>(e.OriginalSource as Visual);
			GTreeItem targetItem = null;
			if (targetContainer != null)
			{
				targetItem = targetContainer.Header as GTreeItem;
			}
			PHIObservableCollectionWpf<GTreeItem> rootItems = this.tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
			GTreeItem oldParent = draggedItem.Parent;

			// Shift reorders a node within a sibling list. A drop on blank space, where no
			// TreeViewItem is under the pointer, moves the node to the end of its current list:
			// A,B,C with B dropped on blank gives A,C,B.
			if (Keyboard.Modifiers == ModifierKeys.Shift)
			{
				if (targetContainer == null)
				{
					if (view != null)
						view.BeginCompoundDo();
					if (oldParent == null)
					{
						rootItems.Remove(draggedItem);
						rootItems.Add(draggedItem);
					}
					else
					{
						oldParent.Items.Remove(draggedItem);
						oldParent.Items.Add(draggedItem);
					}
					if (view != null)
						view.EndCompoundDo();
					return;
				}

				// Otherwise the node is inserted at the target's index in the target's list. That
				// index is read before removal, so A,B,C with A dropped on C gives index 2, then
				// B,C after removal, then B,C,A; C dropped on A gives C,A,B.
				if (!this.IsValidDropTarget(draggedItem, targetItem))
					return;
				GTreeItem targetParent = null;
				if (targetItem != null)
				{
					targetParent = targetItem.Parent;
				}
				int index;
				if (targetParent != null)
					index = targetParent.Items.IndexOf(targetItem);
				else
					index = this.tvItems.Items.IndexOf(targetItem);
				// A negative index means the target is not in that list, so the drop is aborted
				// before anything changes.
				if (index < 0)
					return;

				if (view != null)
					view.BeginCompoundDo();
				if (oldParent != null)
					oldParent.Items.Remove(draggedItem);
				else
					rootItems.Remove(draggedItem);
				if (targetParent != null)
					targetParent.Items.Insert(index, draggedItem);
				else
					rootItems.Insert(index, draggedItem);
				// The node takes the target's parent, which is null at root level.
				draggedItem.Parent = targetItem.Parent;
				if (view != null)
					view.EndCompoundDo();
				return;
			}

			// A plain drop must land on a node, and the dragged node becomes the target's last
			// child.
			if (targetContainer == null)
				return;
			if (!this.IsValidDropTarget(draggedItem, targetItem))
				return;
			if (view != null)
				view.BeginCompoundDo();
			if (oldParent != null)
				oldParent.Items.Remove(draggedItem);
			else
				rootItems.Remove(draggedItem);
			targetItem.Add(draggedItem);
			draggedItem.Parent = targetItem;
			if (view != null)
				view.EndCompoundDo();
		}

		/// <summary>
		/// Rejects a target equal to the dragged node or to any node in its subtree, checked by
		/// recursing through Items. The log entry is written at each level through which a
		/// descendant match returns false; a direct self-drop is not logged.
		/// </summary>
		private bool IsValidDropTarget(GTreeItem draggedItem, GTreeItem targetItem)
		{
			if (draggedItem.Equals(targetItem))
				return false;
			foreach (GTreeItem child in draggedItem.Items)
			{
				if (!this.IsValidDropTarget(child, targetItem))
				{
					Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(ConfigSuite.Internationalization.StringTable.MenuConfig_DragDropError, targetItem.Value, draggedItem.Value));
					return false;
				}
			}
			return true;
		}

		private void tvItems_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Double-clicks are marked handled here so they never arm a drag.
			if (e.ClickCount == 2)
			{
				e.Handled = true;
				return;
			}
			// This is the selection before this click is processed, so a node whose editor is open
			// blocks drag arming.
			GTreeItem treeItem = this.tvItems.SelectedItem as GTreeItem;
			if (!(e.OriginalSource is System.Windows.Controls.TextBlock))
			{
				this.dragSource.AllowDrop = false;
				return;
			}
			if (treeItem != null && treeItem.ShowTextBox == System.Windows.Visibility.Visible)
			{
				this.dragSource.AllowDrop = false;
				return;
			}
			this.dragSource = sender as System.Windows.Controls.ItemsControl;
			this.dragSource.AllowDrop = true;
			// Each arming press adds another MouseMove subscription; subscriptions are removed
			// only when MouseMove finds no selected GTreeItem.
			this.dragSource.MouseMove += new System.Windows.Input.MouseEventHandler(this.tvItems_MouseMove);
		}

		private void tvItems_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (!((System.Windows.Controls.ItemsControl)sender).AllowDrop || e.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
				return;
			System.Windows.DataObject dataObject = null;
			TreeView treeView = sender as TreeView;
			if (treeView != null && treeView.SelectedItem is GTreeItem)
			{
				// The node is stored under its own type, which is the key that tvItems_Drop reads
				// with GetData(typeof(GTreeItem)).
				dataObject = new System.Windows.DataObject(treeView.SelectedItem as GTreeItem);
			}
			if (dataObject == null)
			{
				this.dragSource.MouseMove -= new System.Windows.Input.MouseEventHandler(this.tvItems_MouseMove);
				return;
			}
			// DoDragDrop blocks until the drop finishes, and tvItems_Drop runs within it.
			System.Windows.DragDrop.DoDragDrop((System.Windows.Controls.ItemsControl)sender, dataObject, System.Windows.DragDropEffects.Link);
		}

		private void AddNode(object sender, System.Windows.RoutedEventArgs e)
		{
			// A new node labelled from the string table becomes a child of the selected node,
			// which is expanded. With no selection or an empty tree, it is appended at root level.
			GTreeItem nodeItem = new GTreeItem();
			nodeItem.Value = ConfigSuite.Internationalization.StringTable.GMenuItem_NewItem;
			PHIObservableCollectionWpf<GTreeItem>? list = this.tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
			GTreeItem root = this.tvItems.SelectedItem as GTreeItem;
			if (this.tvItems.Items.Count != 0 && root != null)
			{
				root.IsExpanded = true;
				root.Add(nodeItem);
				return;
			}
			list.Add(nodeItem);
			this.tvItems.ItemsSource = list;
		}

		private void RemoveNode(object sender, System.Windows.RoutedEventArgs e)
		{
			this.RemoveSelectedItem(true);
		}

		private void Tb_LostFocus(object sender, System.Windows.RoutedEventArgs e)
		{
			GTreeItem tv = this.tvItems.SelectedItem as GTreeItem;
			if (tv != null)
			{
				// Only hides the editor; the tree selection is kept.
				tv.ShowTextBox = System.Windows.Visibility.Collapsed;
			}
		}

		/// <summary>
		/// Closes the editor of the previously selected node, marks the new node's logic as
		/// compilable, and publishes the selection, or null when nothing is selected.
		/// Config_OnClick and Remove read that selection.
		/// </summary>
		private void OnSelectedItemChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<object> e)
		{
			GTreeItem oldTreeView = e.OldValue as GTreeItem;
			if (oldTreeView != null)
			{
				if (oldTreeView.ShowTextBox == System.Windows.Visibility.Visible)
				{
					oldTreeView.ShowTextBox = System.Windows.Visibility.Collapsed;
				}
			}
			GTreeItem newTreeView = e.NewValue as GTreeItem;
			if (newTreeView != null)
			{
				newTreeView.Logic.CanCompile = true;
			}
			this.Configuration.SelectedItem = newTreeView;
		}

		private void tbEdit_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
		{
			// Focusing and selecting all text when the editor appears means typing replaces the
			// whole name.
			if ((bool)e.NewValue)
			{
				PhiTextBox textBox = (PhiTextBox)sender;
				textBox.Focus();
				textBox.SelectAll();
			}
		}

		/// <summary>
		/// Reveals a node picked in the combo box by expanding every ancestor, root first through
		/// the recursion, and then selecting it.
		/// </summary>
		private void Selector_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			GTreeItem gInstance;
			if (e.AddedItems.Count > 0)
			{
				gInstance = e.AddedItems[0] as GTreeItem;
			}
			else
				return;
			if (gInstance == null)
				return;
			SetParentToExpanded(gInstance);
			gInstance.IsSelected = true;
		}

		private void SetParentToExpanded(GTreeItem treeItem)
		{
			if (treeItem.Parent != null)
			{
				SetParentToExpanded(treeItem.Parent);
			}
			treeItem.IsExpanded = true;
		}

		private void btnEraseKey_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.tbKey.Valor = "";
		}

		private void tbKey_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			PhiTextBox txtbx = (PhiTextBox)sender;
			ModifierKeys modifiers = e.KeyboardDevice.Modifiers;
			bool hasAltMod = (modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;
			bool hasCtrlMod = (modifiers & ModifierKeys.Control) == ModifierKeys.Control;
			bool hasShiftMod = (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
			// Keys with Alt, Ctrl or Shift are left unhandled, so shortcuts still work and nothing
			// is recorded.
			if (hasAltMod || hasCtrlMod || hasShiftMod)
				return;

			bool isCharacterKey = e.Key >= Key.D0 && e.Key <= Key.Z;
			// F10 arrives as Key.System with the real key in SystemKey, so it is checked and
			// stored through SystemKey.
			bool isFunctionKey = (e.Key >= Key.F1 && e.Key <= Key.F24) || (e.Key == Key.System && e.SystemKey == Key.F10);
			// NumPad0 through Subtract covers the digits plus Multiply, Add, Separator and
			// Subtract; Divide is added separately and Decimal is excluded.
			bool isNumPadKey = (e.Key >= Key.NumPad0 && e.Key <= Key.Subtract) || e.Key == Key.Divide;
			bool isArrowKey = e.Key >= Key.Left && e.Key <= Key.Down;
			bool isEditKey = e.Key == Key.Insert || e.Key == Key.Delete || e.Key == Key.Home || e.Key == Key.End || e.Key == Key.PageUp || e.Key == Key.PageDown || e.Key == Key.Back || e.Key == Key.Enter || e.Key == Key.Space || e.Key == Key.Escape;

			if (isCharacterKey || isFunctionKey || isNumPadKey || isArrowKey || isEditKey)
			{
				Key key = e.Key;
				if (e.Key == Key.System)
				{
					key = e.SystemKey;
				}
				string keyString = key.ToString();
				if (e.Key == Key.PageDown)
				{
					// Key.PageDown and Key.Next share one enum value, so ToString could return
					// either name; the name is fixed explicitly.
					keyString = "PageDown";
				}
				txtbx.Valor = keyString;
			}
			// Every unmodified key is swallowed, so the box never receives typed text and only
			// holds key names.
			e.Handled = true;
		}

		private void btnOpenLogic_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			this.OpenLogicDialog();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void SetChanged(string name)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
			}
		}

		/// <summary>
		/// Works from the combo box selection, not the tree selection, and returns false when there
		/// is no node or logic so callers can let the click proceed. The dialog is named after the
		/// owning GTreeView plus "_Item", or "TreeViewItem" when the container is not a GTreeView.
		/// The code is verified before the modal dialog opens, and the result is applied in
		/// logicDlgClosed.
		/// </summary>
		public bool OpenLogicDialog()
		{
			GTreeItem node = this.oComboBox.SelectedItem as GTreeItem;
			GLogic logic = null;
			if (node == null)
			{
				return false;
			}
			logic = node.Logic;
			if (logic == null)
			{
				return false;
			}
			LogicDlg eventsDlg;
			GTreeView graphInstance = logic.Container as GTreeView;
			if (graphInstance == null)
			{
				eventsDlg = new LogicDlg("TreeViewItem");
			}
			else
			{
				eventsDlg = new LogicDlg(graphInstance.ItemName + "_Item");
			}
			eventsDlg.SourceCode = logic.Code;
			eventsDlg.Closed += new System.EventHandler(this.logicDlgClosed);
			eventsDlg.VerifyCode();
			eventsDlg.Owner = System.Windows.Application.Current.MainWindow;
			eventsDlg.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			eventsDlg.ShowDialog();
			return true;
		}

		private void ptbExpression_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			if (this.OpenLogicDialog())
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Results apply only when the dialog reports a positive result. resultVerify true sets
		/// Compiled and HasError to false, and false sets both to true. The combo selection is read
		/// again here.
		/// </summary>
		private void logicDlgClosed(object sender, System.EventArgs e)
		{
			GTreeItem node = this.oComboBox.SelectedItem as GTreeItem;
			if (node == null)
				return;
			LogicDlg dlg = sender as LogicDlg;
			if (dlg == null || !dlg.m_bDialogResult)
			{
				return;
			}
			node.Logic.Code = dlg.SourceCode;
			if (dlg.resultVerify)
			{
				node.Logic.Compiled = false;
				node.Logic.HasError = false;
			}
			else
			{
				node.Logic.Compiled = true;
				node.Logic.HasError = true;
			}
		}

		/// <summary>
		/// Copy, Cut and Paste commands are marked handled without acting, so they do nothing in
		/// this control; the two handlers below cancel clipboard copy and paste.
		/// </summary>
		private void Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (e.Command == System.Windows.Input.ApplicationCommands.Copy)
			{
				e.Handled = true;
			}
			else if (e.Command == System.Windows.Input.ApplicationCommands.Cut)
			{
				e.Handled = true;
			}
			else if (e.Command == System.Windows.Input.ApplicationCommands.Paste)
			{
				e.Handled = true;
			}
		}

		private void Command_OnCopying(object sender, System.Windows.DataObjectCopyingEventArgs e)
		{
			e.CancelCommand();
		}

		private void Command_OnPasting(object sender, System.Windows.DataObjectPastingEventArgs e)
		{
			e.CancelCommand();
		}

		/// <summary>
		/// Clears the current selection and focuses the tree so later keys go to it.
		/// </summary>
		private void treeView_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			System.Windows.Controls.TreeView tv = sender as System.Windows.Controls.TreeView;
			if (tv == null)
				return;
			if (tv.SelectedItem == null)
				return;
			((GTreeItem)tv.SelectedItem).IsSelected = false;
			tv.Focus();
		}

		/// <summary>
		/// The button's Tag holds the property-grid item whose Value is the configuration; the work
		/// is done by the selected node's SrcFile container.
		/// </summary>
		private void Config_OnClick(object sender, System.Windows.RoutedEventArgs e)
		{
			GTreeViewConfig config = ((PropertyItem)((FrameworkElement)sender).Tag).Value as GTreeViewConfig;
			if (config == null)
				return;
			if (config.SelectedItem != null)
			{
				((AbstractPropertyContainer)config.SelectedItem.SrcFile).Config(sender, e);
			}
		}

		private void Remove(object sender, System.Windows.RoutedEventArgs e)
		{
			GTreeViewConfig config = ((PropertyItem)((FrameworkElement)sender).Tag).Value as GTreeViewConfig;
			if (config != null && config.SelectedItem != null)
			{
				((AbstractPropertyContainer)config.SelectedItem.SrcFile).Config((object)null, e);
			}
		}

		/// <summary>
		/// Switches to the config tab and finds the combo item whose ItemID matches. It selects
		/// that item and opens its logic dialog. Only top-level combo items are searched, and null
		/// is returned in every case.
		/// </summary>
		public System.Windows.FrameworkElement FocusTag(System.Guid id, string aux)
		{
			this.tbiConfig.Focus();
			foreach (GTreeItem item in this.oComboBox.Items.SourceCollection)
			{
				if (item.ItemID == id)
				{
					this.oComboBox.SelectedItem = item;
					this.ptbExpression.Focus();
					this.OpenLogicDialog();
					return null;
				}
			}
			return null;
		}
	}
}
