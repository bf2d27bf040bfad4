using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// A combo box whose drop-down shows its items as a tree (ItemsView, an ExtendedTreeView):
    /// each item's children are its Children and its text is its DisplayName, as the screen
    /// objects' and the imported classes' view models give them. The items are ItemsSource, or the
    /// DataContext when no ItemsSource is set. Choosing an item in the tree closes the drop-down and
    /// raises SelectionChanged with that item; SelectedViewItem is the chosen item (setting it
    /// selects it in the tree without raising anything) and SelectionDisplay the text the closed
    /// box shows.
    /// </summary>
    public class ComboView : ComboBox, IDisposable
    {
        private object selectedViewItem;
        private bool selectingFromCode;
        private Popup popup;

        public ComboView()
        {
            IsEditable = true;
            IsReadOnly = true;
            // The shown text is set by the owner; it must not pick an item by itself.
            IsTextSearchEnabled = false;
            DataContextChanged += (sender, e) => UpdateTreeItems();
        }

        /// <summary>The tree in the drop-down; null until the control has its template.</summary>
        public ExtendedTreeView ItemsView { get; private set; }

        /// <summary>The items selected together in the view, when more than one is.</summary>
        public IList CollectionSelectedItems { get; set; }

        /// <summary>The text the closed box shows.</summary>
        public string SelectionDisplay
        {
            get { return Text; }
            set { Text = value; }
        }

        public object SelectedViewItem
        {
            get { return selectedViewItem; }
            set
            {
                selectedViewItem = value;
                SelectInTree(value);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            popup = GetTemplateChild("PART_Popup") as Popup;
            if (popup == null)
                return;

            if (ItemsView == null)
            {
                var itemTemplate = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding("DisplayName"));
                itemTemplate.VisualTree = text;

                ItemsView = new ExtendedTreeView { ItemTemplate = itemTemplate, MinHeight = 60, MaxHeight = 400 };
                ItemsView.SelectedItemChanged += ItemsView_SelectedItemChanged;
            }
            popup.Child = new Border
            {
                Child = ItemsView,
                BorderThickness = new Thickness(1),
                BorderBrush = System.Windows.SystemColors.ActiveBorderBrush,
                Background = System.Windows.SystemColors.WindowBrush,
                MinWidth = ActualWidth
            };
            UpdateTreeItems();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            UpdateTreeItems();
        }

        private void UpdateTreeItems()
        {
            if (ItemsView != null)
                ItemsView.ItemsSource = ItemsSource ?? DataContext as IEnumerable;
        }

        private void ItemsView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (selectingFromCode || e.NewValue == null || ReferenceEquals(e.NewValue, selectedViewItem))
                return;
            object previous = selectedViewItem;
            selectedViewItem = e.NewValue;
            IsDropDownOpen = false;
            RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                previous == null ? new object[0] : new[] { previous },
                new[] { e.NewValue }));
        }

        /// <summary>
        /// Selects the item's container in the tree, where it has one (the tree generates the
        /// containers of expanded branches only).
        /// </summary>
        private void SelectInTree(object item)
        {
            if (ItemsView == null || item == null)
                return;
            TreeViewItem container = FindContainer(ItemsView, item);
            if (container == null)
                return;
            selectingFromCode = true;
            try
            {
                container.IsSelected = true;
            }
            finally
            {
                selectingFromCode = false;
            }
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            if (parent.ItemContainerGenerator.ContainerFromItem(item) is TreeViewItem found)
                return found;
            foreach (object child in parent.Items)
            {
                if (parent.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childContainer)
                {
                    TreeViewItem inner = FindContainer(childContainer, item);
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        public void Dispose()
        {
            if (ItemsView != null)
            {
                ItemsView.SelectedItemChanged -= ItemsView_SelectedItemChanged;
                ItemsView.ItemsSource = null;
            }
            if (popup != null)
                popup.Child = null;
            selectedViewItem = null;
            CollectionSelectedItems = null;
            GC.SuppressFinalize(this);
        }
    }
}
