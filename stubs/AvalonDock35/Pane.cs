// Stands in for AvalonDock 1.x (AvalonDock35): the base of the panes that show contents as tabs.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace AvalonDock
{
    public abstract class Pane : TabControl
    {
        internal DockingManager manager;

        private bool selectingInCode;

        /// <summary>
        /// True while the pane is not shown, which is the case for a side pane with no content.
        /// </summary>
        public bool IsHidden
        {
            get { return Visibility != Visibility.Visible; }
        }

        /// <summary>
        /// The manager whose layout holds this pane.
        /// </summary>
        public DockingManager GetManager()
        {
            if (manager != null)
                return manager;
            DependencyObject parent = this;
            while (parent != null && !(parent is DockingManager))
                parent = LogicalTreeHelper.GetParent(parent) ?? (parent is Visual ? VisualTreeHelper.GetParent(parent) : null);
            return parent as DockingManager;
        }

        internal void Attach(ManagedContent content)
        {
            if (content.ContainerPane == this)
                return;
            if (content.ContainerPane != null)
                content.ContainerPane.Detach(content);
            Items.Add(content);
            content.ContainerPane = this;
            Select(content);
        }

        /// <summary>
        /// Brings the content's tab to the front without taking it for a user's tab click.
        /// </summary>
        internal void Select(ManagedContent content)
        {
            selectingInCode = true;
            try
            {
                SelectedItem = content;
            }
            finally
            {
                selectingInCode = false;
            }
        }

        internal void Detach(ManagedContent content)
        {
            Items.Remove(content);
            if (content.ContainerPane == this)
                content.ContainerPane = null;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TabItem;
        }

        /// <summary>
        /// The tab shows the content's title and tooltip and hosts the content itself.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TabItem tab = element as TabItem;
            ManagedContent content = item as ManagedContent;
            if (tab != null && content != null)
            {
                // Set before the base call, which puts the item itself in an unset header.
                tab.SetBinding(HeaderedContentControl.HeaderProperty, new Binding("Title") { Source = content });
                tab.SetBinding(ToolTipProperty, new Binding("Tooltip") { Source = content });
            }
            base.PrepareContainerForItemOverride(element, item);
            if (tab != null && content != null)
                tab.Content = content;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            UpdateVisibility();
        }

        internal virtual void UpdateVisibility()
        {
            Visibility = Items.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            ManagedContent selected = SelectedItem as ManagedContent;
            DockingManager owner = GetManager();
            if (selected != null && owner != null && !selectingInCode)
                owner.OnTabSelected(selected);
        }
    }
}
