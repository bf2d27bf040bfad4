using System.Windows.Controls;
using System.Windows.Input;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Stand-in for Aga.Controls' TreeListItem: the container of one row of a TreeList; its Node is the
    /// row's TreeNode. The + and - keys expand and collapse the row while the tree allows it.
    /// </summary>
    public class TreeListItem : ListViewItem
    {
        public TreeNode Node
        {
            get { return DataContext as TreeNode; }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            TreeList tree = ItemsControl.ItemsControlFromItemContainer(this) as TreeList;
            if (tree != null && Node != null && tree.AllowAddSubtrExpansion && (e.Key == Key.Add || e.Key == Key.Subtract))
            {
                tree.SetIsExpanded(Node, e.Key == Key.Add && Node.IsExpandable);
                e.Handled = true;
                return;
            }
            base.OnKeyDown(e);
        }
    }
}
