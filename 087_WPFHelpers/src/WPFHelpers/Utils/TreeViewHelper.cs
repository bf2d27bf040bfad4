using System.Windows.Controls;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// Tree view helpers.
    /// </summary>
    public static class TreeViewHelper
    {
        /// <summary>
        /// Collapses the item and every item under it that has a container.
        /// </summary>
        public static void CollapsAll(TreeViewItem item)
        {
            if (item == null)
                return;
            foreach (object child in item.Items)
            {
                if (item.ItemContainerGenerator.ContainerFromItem(child) is TreeViewItem childItem)
                    CollapsAll(childItem);
            }
            item.IsExpanded = false;
        }
    }
}
