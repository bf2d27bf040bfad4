/*
 * A WPF control that edits a menu configuration as a tree of GTreeItem nodes, with the GMenuConfig
 * held in the Configuration dependency property. Tree events handle inline renaming by toggling
 * each node's ShowTextBox, along with deletion and drag-and-drop that either reorders nodes or
 * moves them under a new parent. When the dragged item's graphic sits inside a GView, each move is
 * bracketed by BeginCompoundDo and EndCompoundDo. A mouse-down on a node label arms dragSource and
 * subscribes the MouseMove handler that starts the drag, and tvItems_Drop completes it. Other
 * handlers capture a single key name into a PhiTextBox, block clipboard commands, and store the
 * logic dialog's results on the item selected in oComboBox.
 */
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Editors.Dialogs;
using Graphics;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using System;
using System.CodeDom.Compiler;
using WPFHelpers;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using WPFHelpers.Collections;
using WPFHelpers.Controls;
using WPFHelpers.InterfacesWpf;
using Xceed.Wpf.Toolkit.PropertyGrid;
using DataObject = System.Windows.DataObject;

namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Interaction logic for MenuConfig.xaml
    /// </summary>
    public partial class MenuConfig : UserControl, INotifyPropertyChanged, IPGUserControl
    {
        /// <summary>
        /// Binds two-way by default, so edits flow back to the binding source. CoerceMap turns a
        /// null value into a new GMenuConfig, so the effective value is not null.
        /// </summary>
        public static readonly DependencyProperty ConfigurationProperty =
            DependencyProperty.Register("Configuration", typeof(GMenuConfig), typeof(MenuConfig),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, PropertyChangedCallback, CoerceMap));

        #region Ctrs

        public MenuConfig()
        {
            InitializeComponent();

            // Keeps the tree 10 pixels narrower than the control. For example, at a width of 300
            // the tree is capped at 290. At a width of 10 or less, the previous cap is left in
            // place.
            SizeChanged += (sender, e) =>
                               {
                                   if (ActualWidth > 10)
                                       tvItems.MaxWidth = ActualWidth - 10;
                               };
            tvItems.PreviewMouseDoubleClick += tvItems_PreviewMouseDoubleClick;
            tvItems.PreviewKeyDown += tvItems_PreviewKeyDown;
            tvItems.PreviewMouseDown += tvItems_PreviewMouseDown;

            // Whether a drop is accepted depends on AllowDrop, which the mouse-down handler sets
            // through dragSource.
            tvItems.Drop += tvItems_Drop;
        }
        #endregion

        #region Properties

        public GMenuConfig Configuration
        {
            get { return (GMenuConfig)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        #endregion

        #region Events

        void tvItems_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (tvItems.SelectedItem is not GTreeItem selected)
                return;

            // Only a double-click on the label text opens the editor. Clicks on the expander or on
            // empty space are ignored.
            if (e.OriginalSource is not TextBlock)
                return;
            selected.ShowTextBox = Visibility.Visible;
        }

        void tvItems_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Passes force as false, so pressing Delete while the inline editor is open leaves
                // the node in place.
                RemoveSelected(false);
                return;
            }
            else if (e.Key == Key.Escape)
            {
                // The first Escape closes an open editor. Only an Escape with no editor open
                // clears the selection.
                var selected = tvItems.SelectedItem as GTreeItem;
                if (selected != null && selected.ShowTextBox == Visibility.Visible)
                {
                    selected.ShowTextBox = Visibility.Collapsed;
                    return;
                }

                unselect(tvItems);
            }
            else if (e.Key == Key.F2)
            {
                if (tvItems.SelectedItem is not GTreeItem target)
                    return;

                target.ShowTextBox = Visibility.Visible;
            }
            else if (e.Key == Key.Return)
            {
                if (tvItems.SelectedItem is not GTreeItem target)
                    return;

                // Commits the edit by reusing the lost-focus handler, which collapses the text
                // box. That handler ignores its arguments, so passing nulls works.
                if (target.ShowTextBox == Visibility.Visible)
                    tvItems_LostFocus(null, null);
            }
        }

        /// <summary>
        /// The context menu passes force as true to remove a node even while it is being renamed. A
        /// child node is removed from its parent's Items, and a root node is removed from the
        /// ItemsSource collection.
        /// </summary>
        void RemoveSelected(bool force)
        {
            if (tvItems.SelectedItem is not GTreeItem selected)
                return;

            if (!force && selected.ShowTextBox == Visibility.Visible)
                return;

            var ctreeviewparent = selected.Parent;
            if (ctreeviewparent != null)
            {
                ctreeviewparent.Items.Remove(selected);
                return;
            }

            (tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>).Remove(selected);
        }

        void unselect(TreeView a)
        {
            if (a == null)
                return;

            // Handles both a container and a data item as SelectedItem. With a bound ItemsSource,
            // SelectedItem is the data item, so the GTreeItem branch applies in that case.
            if (a.SelectedItem is not TreeViewItem selected)
            {
                if (a.SelectedItem is not GTreeItem tmp)
                    return;

                tmp.IsSelected = false;
                return;
            }

            selected.IsSelected = false;
        }

        /// <summary>
        /// A Shift+drop places the dragged node as a sibling at the target's position. A plain drop
        /// appends it as a child of the target.
        /// </summary>
        void tvItems_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetData(typeof(GTreeItem)) is not GTreeItem data)
                return;

            GView view = null;
            // Finds the GView that hosts the item's graphic, so that the removal and the insertion
            // form one compound undo step.
            if (data.Logic.Container is IGraphicObject graphic && graphic.Component != null)
                view = WPFHelper.GetVisualParent<GView>(graphic.Component);

            // The target node is found by walking the visual parents of the element under the
            // pointer up to its TreeViewItem.
            var targetView = WPFHelper.GetVisualParent<TreeViewItem>(e.OriginalSource as Visual);
            GTreeItem target = null;
            if (targetView != null)
                target = targetView.Header as GTreeItem;

            var collection = tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
            // A null parent means the dragged node is at root level and lives in the ItemsSource
            // collection.
            GTreeItem previous = data.Parent;

            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.Shift:
                    {
                        // A Shift+drop on empty space moves the node to the end of its current
                        // list. For example, dragging A in [A,B,C] gives [B,C,A].
                        if (targetView == null)
                        {
                            if (view != null)
                                view.BeginCompoundDo();

                            if (previous == null)
                            {
                                collection.Remove(data);
                                collection.Add(data);
                            }
                            else
                            {
                                previous.Items.Remove(data);
                                previous.Items.Add(data);
                            }

                            if (view != null)
                                view.EndCompoundDo();
                            return;
                        }

                        //evitar drag n drop de dentro para fora
                        if (!CanMoveTo(data, target))
                            return;

                        GTreeItem targetParent = target?.Parent;
                        int index;
                        // The index is taken before the removal. With [A,B,C], Shift-dropping A on
                        // C finds index 2, removal gives [B,C], and the insert gives [B,C,A].
                        // Dropping C on A finds index 0 and gives [C,A,B].
                        if (targetParent != null)
                            index = targetParent.Items.IndexOf(target);
                        else
                            index = tvItems.Items.IndexOf(target);

                        // If the target is not in the list, nothing is moved and no compound step
                        // is begun.
                        if (index < 0)
                            return;

                        if (view != null)
                            view.BeginCompoundDo();

                        if (previous != null)
                            previous.Items.Remove(data);
                        else
                            collection.Remove(data);

                        if (targetParent != null)
                            targetParent.Items.Insert(index, data);
                        else
                            collection.Insert(index, data);

                        // Keeps Parent in step with the containing list, so that later moves and
                        // removals pick the right collection.
                        data.Parent = targetParent;

                        if (view != null)
                            view.EndCompoundDo();
                        return;
                    }
                default:
                    {
                        // A plain drop needs a node under the pointer, so a drop on empty space
                        // does nothing.
                        if (targetView == null)
                            return;

                        //evitar drag n drop de dentro para fora
                        if (!CanMoveTo(data, target))
                            return;

                        if (view != null)
                            view.BeginCompoundDo();

                        if (previous != null)
                            previous.Items.Remove(data);
                        else
                            collection.Remove(data);

                        target.Add(data);
                        data.Parent = target;

                        if (view != null)
                            view.EndCompoundDo();
                        return;
                    }
            }

        }

        /// <summary>
        /// Returns false when the target is the item itself or any of its descendants, which stops
        /// a node from being moved into its own subtree. Dropping a node on itself logs nothing.
        /// For a descendant match, one error is logged per level above it: with A&gt;B&gt;C,
        /// dropping A on C logs once for B and once for A.
        /// </summary>
        bool CanMoveTo(GTreeItem item, GTreeItem target)
        {
            if (item.Equals(target))
                return false;

            foreach (var child in item.Items)
            {
                if (CanMoveTo(child, target))
                    continue;

                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, string.Format(StringTable.MenuConfig_DragDropError, target.Value, item.Value));
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Starts as a placeholder, so the mouse-down handler can set AllowDrop before any drag has
        /// been armed.
        /// </summary>
        ItemsControl dragSource = new ItemsControl();

        private void tvItems_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // The second press of a double-click is marked handled here, so it cannot arm a
                // drag. Renaming on double-click is done by the preview double-click handler.
                e.Handled = true;
                return;
            }

            var tmp = tvItems.SelectedItem as GTreeItem;
            // A drag is armed only by pressing on a label while no editor is open. Otherwise
            // AllowDrop is cleared, which also makes the MouseMove handler ignore movement.
            if (e.OriginalSource is not TextBlock || (tmp != null && tmp.ShowTextBox == Visibility.Visible))
            {
                dragSource.AllowDrop = false;
                return;
            }

            dragSource = sender as ItemsControl;

            dragSource.AllowDrop = true;
            // The handler is subscribed on every arming press. It is unsubscribed only on the path
            // where the sender is not a TreeView with a GTreeItem selected.
            dragSource.MouseMove += DragSource_MouseMove;
        }
        void DragSource_MouseMove(Object sender, MouseEventArgs e)
        {
            if (((ItemsControl)sender).AllowDrop == false)
                return;

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (sender is TreeView tree && tree.SelectedItem is GTreeItem selected)
            {
                // Wraps the node so that tvItems_Drop can read it back with
                // GetData(typeof(GTreeItem)).
                DataObject dragData = new DataObject(selected);
                DragDrop.DoDragDrop(tree, dragData, DragDropEffects.Link);
                return;
            }

            dragSource.MouseMove -= DragSource_MouseMove;
        }

        #region Events

        void mnAddNew_Click(object sender, RoutedEventArgs e)
        {
            var collection = tvItems.ItemsSource as PHIObservableCollectionWpf<GTreeItem>;
            GTreeItem item = new GTreeItem();
            item.Value = StringTable.GMenuItem_NewItem;

            // The new item goes to the root when the tree is empty or no node is selected.
            // Otherwise it becomes a child of the selected node, which is expanded so the item
            // shows.
            if (tvItems.Items.Count == 0 || tvItems.SelectedItem is not GTreeItem items)
            {
                collection.Add(item);
                tvItems.ItemsSource = collection;
                return;
            }

            items.IsExpanded = true;
            items.Add(item);
        }

        void mnRemove_Click(object sender, RoutedEventArgs e)
        {
            RemoveSelected(true);
        }

        void tvItems_LostFocus(object sender, RoutedEventArgs e)
        {
            if (tvItems.SelectedItem is not GTreeItem target)
                return;

            target.ShowTextBox = Visibility.Collapsed;
        }

        void TextBox_IsVisibleChanged_1(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the inline editor appears it takes focus and selects all its text, so typing
            // replaces the whole name.
            if ((bool)e.NewValue == false)
                return;

            ((PhiTextBox)sender).Focus();
            ((PhiTextBox)sender).SelectAll();
        }

        /// <summary>
        /// The signature matches a selected-item-changed event. It closes the editor on the old
        /// node, enables compiling on the new one, and copies the selection into
        /// Configuration.SelectedItem, which becomes null for a non-GTreeItem.
        /// </summary>
        void TreeViewItem_PreviewLeftButtonDown(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.OldValue is GTreeItem oldItem)
            {
                if (oldItem.ShowTextBox == Visibility.Visible)
                    oldItem.ShowTextBox = Visibility.Collapsed;
            }
            if (e.NewValue is GTreeItem newItem)
                newItem.Logic.CanCompile = true;

            Configuration.SelectedItem = e.NewValue as GTreeItem;
        }

        /// <summary>
        /// Picking an item in the combo box shows it in the tree by expanding its ancestors and
        /// then selecting it.
        /// </summary>
        void oComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count <= 0)
                return;

            if (e.AddedItems[0] is not GTreeItem item)
                return;

            ExpandParents(item);
            item.IsSelected = true;
        }

        /// <summary>
        /// Recurses to the root first, so ancestors are expanded from the top down.
        /// </summary>
        void ExpandParents(GTreeItem item)
        {
            if (item.Parent != null)
                ExpandParents(item.Parent);

            item.IsExpanded = true;
        }

        #endregion

        #region Config

        /// <summary>
        /// Stores the name of a single pressed key instead of typing characters. Any Alt, Control
        /// or Shift modifier returns unhandled. Keys outside the allowed groups are swallowed.
        /// </summary>
        void PhiTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var phitextbox = (PhiTextBox)sender;
            string str;

            var modifiers = e.KeyboardDevice.Modifiers;
            if ((modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                || (modifiers & ModifierKeys.Control) == ModifierKeys.Control
                || (modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                return;

            // The Key enum places D0 through D9 directly before A through Z, so this one range
            // covers both digits and letters.
            bool alfaNum = e.Key >= Key.D0 && e.Key <= Key.Z;

            bool functionKeys = (e.Key >= Key.F1 && e.Key <= Key.F24)
                                || (e.Key == Key.System && e.SystemKey == Key.F10);

            // NumPad0 through Subtract covers the digit keys plus Multiply, Add, Separator and
            // Subtract. Divide lies outside that range, so it is checked separately.
            bool numPadKeys = (e.Key >= Key.NumPad0 && e.Key <= Key.Subtract)
                              || e.Key == Key.Divide;

            bool arrowKeys = e.Key >= Key.Left && e.Key <= Key.Down;

            bool allowedkeys = e.Key == Key.Insert
                               || e.Key == Key.Delete
                               || e.Key == Key.Home
                               || e.Key == Key.End
                               || e.Key == Key.PageUp
                               || e.Key == Key.PageDown
                               || e.Key == Key.Back
                               || e.Key == Key.Return
                               || e.Key == Key.Space
                               || e.Key == Key.Escape;

            if (!(alfaNum || functionKeys || numPadKeys || arrowKeys || allowedkeys))
            {
                e.Handled = true;
                return;
            }

            // F10 arrives as Key.System with SystemKey F10, so it is stored as "F10".
            str = (e.Key != Key.System) ? e.Key.ToString() : e.SystemKey.ToString();
            // Key.PageDown shares its numeric value with another Key member, so ToString might
            // return that other name. The name is therefore set explicitly.
            if (e.Key == Key.PageDown)
                str = "PageDown";

            // For example, pressing A stores "A" and numpad 5 stores "NumPad5". Marking the event
            // handled keeps the text box from also inserting the character.
            phitextbox.Valor = str;
            e.Handled = true;
        }

        void btnEraseKey_Click(object sender, RoutedEventArgs e)
        {
            tbKey.Valor = string.Empty;
        }

        protected void SetChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void CompileMenu_Click(object sender, MouseButtonEventArgs e)
        {
            // The mouse event is marked handled only when OpenLogicDialog returns true.
            if (OpenLogicDialog())
                e.Handled = true;
        }

        void LogicDlg_Closed(object sender, EventArgs e)
        {
            if (oComboBox.SelectedItem is not GTreeItem item)
                return;

            var dlg = sender as LogicDlg;
            // Nothing is stored unless the dialog's result flag is set. The code is written to the
            // item selected in oComboBox, not to the tree selection.
            if (!dlg.m_bDialogResult)
                return;

            item.Logic.Code = dlg.SourceCode;

            // When resultVerify is true, both Compiled and HasError are cleared. Otherwise both
            // are set.
            if (dlg.resultVerify)
            {
                item.Logic.Compiled = false;
                item.Logic.HasError = false;
                return;
            }

            item.Logic.Compiled = true;
            item.Logic.HasError = true;
        }

        public FrameworkElement FocusTag(Guid id, string aux)
        {
            // Switches to the config tab, selects the combo item whose ItemID matches id, focuses
            // the expression box and opens the logic dialog. It returns null whether or not a
            // match is found.
            tbiConfig.Focus();
            foreach (GTreeItem gitem in oComboBox.Items.SourceCollection)
            {
                if (gitem.ItemID != id)
                    continue;

                oComboBox.SelectedItem = gitem;
                ptbExpression.Focus();
                OpenLogicDialog();
                return null;
            }

            return null;
        }

        void TextBox_PreviewExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Together with the copying and pasting handlers, this blocks all clipboard changes to
            // the key text.
            if (e.Command == ApplicationCommands.Cut
                || e.Command == ApplicationCommands.Copy
                || e.Command == ApplicationCommands.Paste)
                e.Handled = true;
        }

        void TextBox_CopyingHandler(object sender, DataObjectCopyingEventArgs e)
        {
            e.CancelCommand();
        }

        void TextBox_PastingHandler(object sender, DataObjectPastingEventArgs e)
        {
            e.CancelCommand();
        }

        #region Menu config UI Events

        void tvItems_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var treeview = sender as TreeView;
            if (treeview == null)
                return;

            // A click with a node selected clears that selection and returns keyboard focus to the
            // tree.
            if (treeview.SelectedItem == null)
                return;

            ((GTreeItem)treeview.SelectedItem).IsSelected = false;

            tvItems.Focus();
        }
        #endregion

        GMenuConfig cConfig(object sender)
        {
            // Expects the sender to be a FrameworkElement whose Tag holds a CustomPropertyItem. It
            // yields null when that item's Value is not a GMenuConfig.
            return ((sender as FrameworkElement).Tag as CustomPropertyItem).Value as GMenuConfig;
        }

        void mnConfig_Click(object sender, RoutedEventArgs e)
        {
            var config = cConfig(sender);

            if (config == null)
                return;

            if (config.SelectedItem == null)
                return;

            config.SelectedItem.SrcFile.Config(sender, e);
        }

        private void Remove(object sender, RoutedEventArgs e)
        {
            var config = cConfig(sender);

            if (config == null)
                return;

            if (config.SelectedItem == null)
                return;

            // Differs from mnConfig_Click only in passing null as the sender to SrcFile.Config.
            config.SelectedItem.SrcFile.Config(null, e);
        }

        void mnEdit_Click(object sender, RoutedEventArgs e)
        {
            OpenLogicDialog();
        }

        #region Static Method
        /// <summary>
        /// Replaces null with a fresh GMenuConfig, so the control always has a configuration to
        /// edit.
        /// </summary>
        static object CoerceMap(DependencyObject obj, object value)
        {
            return value ?? new GMenuConfig();
        }

        static void PropertyChangedCallback(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {

        }
        #endregion


    }

}
