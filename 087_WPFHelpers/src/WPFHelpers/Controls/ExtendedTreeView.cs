using System.Windows;
using System.Windows.Controls;

namespace WPFHelpers.Controls
{
    /// <summary>
    /// The tree view of the editors: a TreeView whose items are ExtendedTreeViewItem containers
    /// (the editors find them as the original source of tree events).
    /// </summary>
    public class ExtendedTreeView : TreeView
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExtendedTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ExtendedTreeViewItem;
        }
    }

    /// <summary>
    /// An item of an ExtendedTreeView; its children are ExtendedTreeViewItem containers too.
    /// </summary>
    public class ExtendedTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExtendedTreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ExtendedTreeViewItem;
        }
    }
}
