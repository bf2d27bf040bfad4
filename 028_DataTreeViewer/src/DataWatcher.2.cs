/*
 * Sorts the rows of a tree-list grid when a column header is clicked and hooks property-change
 * notifications onto a node when its row expander is clicked. Sorting flips the shared sortState
 * field on each click, orders the filtered rows by the clicked column, rebuilds the row list and
 * then reapplies each node's expansion state.
 */
namespace DataTreeViewer
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Aga.Controls.Tree;
    using Kernel.Tag;
    using ConfigSuite.Internationalization;
    using WPFHelpers;

    /// <summary>
    /// Interaction logic for DataWatcher.xaml
    /// </summary>
    public partial class DataWatcher : UserControl, IEventHandler
    {
        #region Private methods

        /// <summary>
        /// The direction alternates on every header click, whichever column is clicked, because a
        /// single sortState field is shared by all columns.
        /// </summary>
        private void OnColumnHeaderClick(object sender, RoutedEventArgs e)
        {
             #region variables
            GridViewColumnHeader column = (e.OriginalSource as GridViewColumnHeader);
            IEnumerable<TreeNode> queryable = null;
            bool descending = false;
            string headerClicked = null;
            TreeNode[] treeNodeNode;
            int treeNodeIndex;
            TreeNode treeNodeTemp;
            #endregion

            if (column != null && column.Content != null)
            {
                // Rows whose node name is one of these three placeholder strings are left out of
                // the query, so they are not put back when the rows are rebuilt below.
                queryable = tree.Rows.Where(x => x.Node.Name != StringTable.DataWatcher_TagNonDeclared && x.Node.Name != StringTable.DataWatcher_HintTagNotMoved && x.Node.Name != StringTable.DataTypeNonDeclared);

                // If sortState is Ascending, this click sorts descending and stores Descending;
                // any other state sorts ascending and stores Ascending.
                descending = (sortState == SortState.Ascending);
                sortState = (descending) ? SortState.Descending : SortState.Ascending;

                // Headers are matched by their displayed text against localized strings; a header
                // matching none of them keeps the filtered rows in their current order.
                headerClicked = column.Content.ToString();
#pragma warning disable format
                if (headerClicked == StringTable.DataWatcher_Tag)
                {
                    // The Tag column orders by the name of each row's parent node, not the row's
                    // own name.
                    queryable = (descending) ? queryable.OrderByDescending(x => x.Node.UpperNode.Name) : queryable.OrderBy(x => x.Node.UpperNode.Name);
                }
                else if (headerClicked == StringTable.DataWatcher_Value)
                {
                    queryable = (descending) ? queryable.OrderByDescending(x => x.Node.Value) : queryable.OrderBy(x => x.Node.Value);
                }
                else if (headerClicked == StringTable.DataWatcher_TimeStamp)
                {
                    queryable = (descending) ? queryable.OrderByDescending(x => x.Node.TimeStamp) : queryable.OrderBy(x => x.Node.TimeStamp);
                }
                else if (headerClicked == StringTable.DataWatcher_Quality)
                {
                    queryable = (descending) ? queryable.OrderByDescending(x => x.Node.Quality) : queryable.OrderBy(x => x.Node.Quality);
                }
#pragma warning restore format

                //Used to Preserve currently expanded nodes.
                treeNodeNode = queryable.ToArray();

                // The query was materialized into the array first, because clearing Rows before
                // enumerating the deferred query would leave nothing to reinsert.
                tree.Rows.Clear();

                tree.Rows.InsertRange(0, treeNodeNode);

                tree.RefreshItens();

                // After the refresh, each node's own IsExpanded flag is pushed back to the tree so
                // expanded branches stay open in the new order.
                for (treeNodeIndex = 0; treeNodeIndex < treeNodeNode.Length; treeNodeIndex++)
                {
                    treeNodeTemp = treeNodeNode[treeNodeIndex];
                    tree.SetIsExpanded(treeNodeTemp, treeNodeTemp.IsExpanded);
                }
            }
        }

        /// <summary>
        /// Occurs when the button is clicked. 
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void OnExpanderClick(object sender, MouseButtonEventArgs e)
        {
            #region variables
            RowExpander rowExpander = sender as RowExpander;
            System.Windows.Controls.Primitives.ToggleButton toggleButton;
            bool? mode = null;
            TreeListItem item;
            #endregion

            if (rowExpander == null)
            {
                return;
            }

            // The expander's checked state is read from the ToggleButton found in its visual tree.
            toggleButton = WPFHelper.FindVisualChild<System.Windows.Controls.Primitives.ToggleButton>(rowExpander);

            if (toggleButton == null)
            {
                return;
            }

            mode = toggleButton.IsChecked;

            // Only an IsChecked value of exactly false continues; true or null returns here.
            if (mode != false)
            {
                return;
            }

            //Recover the item Visual object to be redered with a PropertyChangedEventArgs
            item = WPFHelper.GetVisualParent<TreeListItem>(rowExpander);
            if (item == null)
            {
                return;
            }

            // The handler is attached to the node of the TreeListItem that visually contains the
            // expander.
            item.Node.RegisterOnPropertyChanged(new PropertyChangedEventHandler(TreeNodePropertyChanged));
        }

        #endregion
    }
}
