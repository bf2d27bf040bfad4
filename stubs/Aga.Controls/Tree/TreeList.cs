using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Stand-in for Aga.Controls' TreeList: a ListView whose rows (Rows, its items) are the shown nodes of a
    /// tree, each expanded node followed by its children. The items come from the ITreeModel (Model). The
    /// list always ends with an empty row, where a name is typed to add a row.
    /// </summary>
    public class TreeList : ListView
    {
        private ITreeModel model;

        public TreeList()
        {
            SelectionMode = SelectionMode.Extended;
            ItemsSource = Rows;
        }

        public ITreeModel Model
        {
            get { return model; }
            set
            {
                model = value;
                CleanRows();
            }
        }

        /// <summary>The shown rows, in order.</summary>
        public TreeRows Rows { get; } = new TreeRows();

        /// <summary>The top-level rows.</summary>
        public IList<TreeNode> Nodes
        {
            get { return Rows.Where(n => n.Parent == null).ToList(); }
        }

        /// <summary>While false, the + and - keys of a row don't expand or collapse it (they are typed into its boxes).</summary>
        public bool AllowAddSubtrExpansion { get; set; } = true;

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }

        /// <summary>Tells the rows' expanders again whether their items can have children.</summary>
        public void RefreshItens()
        {
            foreach (TreeNode node in Rows.ToList())
                node.OnPropertyChanged("IsExpandable");
        }

        /// <summary>Leaves only the empty row.</summary>
        public void CleanRows()
        {
            Rows.Clear();
            if (model != null)
                Rows.Add(NewRow(model.NewNode()));
        }

        /// <summary>
        /// Expands a row (its children are made from the model the first time and shown after it) or
        /// collapses it (its shown descendants leave the rows).
        /// </summary>
        public void SetIsExpanded(TreeNode node, bool value)
        {
            if (value == node.IsExpanded)
                return;
            if (!value)
            {
                RemoveChildren(node);
                node.SetExpanded(false);
                return;
            }
            // The change is told once the children are shown, so its handlers find them.
            node.IsExpanding = true;
            try
            {
                node.SetExpanded(true, false);
                if (!node.IsExpandedOnce || node.Children.Count == 0)
                    CreateChildrenNodes(node);
                else
                    ShowChildren(node);
            }
            finally
            {
                node.IsExpanding = false;
            }
            node.OnPropertyChanged("IsExpanded");
        }

        /// <summary>Makes a row's children from the model; when the row is expanded and shown they are shown after it.</summary>
        public void CreateChildrenNodes(TreeNode node)
        {
            RemoveChildren(node);
            node.Children.Clear();
            if (model != null)
            {
                foreach (object item in model.GetChildren(node.Tag))
                    node.Children.Add(NewRow(item, node));
            }
            node.IsExpandedOnce = true;
            if (node.IsExpanded)
                ShowChildren(node);
        }

        /// <summary>Takes a row's shown descendants out of the rows; the row keeps its children.</summary>
        public void RemoveChildren(TreeNode node)
        {
            foreach (TreeNode child in node.Children)
            {
                RemoveChildren(child);
                Rows.Remove(child);
            }
        }

        /// <summary>
        /// Fills the empty row (or, when the given row holds an item, a new row after it) with the model's item
        /// of that name, keeps the given columns and ends the rows with a new empty row. Returns the filled row.
        /// </summary>
        public TreeNode AddChildren(TreeNode node, string name, object tag, int rowType, string type, string value, string quality, string timeStamp)
        {
            TreeNode row = node;
            if (!model.IsEmpty(node))
            {
                row = NewRow(null);
                Rows.Insert(Rows.IndexOf(node) + 1 + ShownDescendants(node), row);
            }
            row.Tag = model.NewNode(tag, name, true, timeStamp, null);
            row.Tag = model.GetNode(row);
            row.IsExpandedOnce = false;
            row.Node.Name = name;
            row.Node.Value = value;
            row.Node.Quality = quality;
            row.Node.TimeStamp = timeStamp;
            EndWithEmptyRow();
            return row;
        }

        /// <summary>
        /// A row took a new name: its item is made again by the model and its children again when it is
        /// expanded; the next row (a new empty one when this was the last) is selected. Returns true when the
        /// model gives no item for the name; the row is then empty again.
        /// </summary>
        public bool VerifyChildren(TreeNode node)
        {
            object item = model.GetNode(node);
            if (item == null)
            {
                node.Tag = model.NewNode();
                return true;
            }
            node.Tag = item;
            node.IsExpandedOnce = false;
            if (node.IsExpanded)
                CreateChildrenNodes(node);
            EndWithEmptyRow();
            SelectedIndex = Rows.IndexOf(node) + 1;
            return false;
        }

        /// <summary>A row whose name is wrong: its item shows the error and its shown children go.</summary>
        public void CleanNodeWithError(TreeNode node)
        {
            RemoveChildren(node);
            node.Tag = model.GetNodeWithVectorError(node);
            node.SetExpanded(false);
            node.IsExpandedOnce = false;
        }

        private TreeNode NewRow(object item, TreeNode parent = null)
        {
            return new TreeNode(model, item) { Parent = parent, Expand = SetIsExpanded };
        }

        private void ShowChildren(TreeNode node)
        {
            int index = Rows.IndexOf(node);
            if (index < 0)
                return;
            foreach (TreeNode child in node.Children)
            {
                Rows.Insert(++index, child);
                if (child.IsExpanded)
                {
                    ShowChildren(child);
                    index += ShownDescendants(child);
                }
            }
        }

        private int ShownDescendants(TreeNode node)
        {
            int count = 0;
            if (!node.IsExpanded)
                return 0;
            foreach (TreeNode child in node.Children)
            {
                if (Rows.Contains(child))
                    count += 1 + ShownDescendants(child);
            }
            return count;
        }

        private void EndWithEmptyRow()
        {
            if (Rows.Count == 0 || !model.IsEmpty(Rows[Rows.Count - 1]))
                Rows.Add(NewRow(model.NewNode()));
        }
    }

    /// <summary>The rows of a TreeList, with the range operations it is handled with.</summary>
    public class TreeRows : ObservableCollection<TreeNode>
    {
        public void InsertRange(int index, IEnumerable<TreeNode> nodes)
        {
            foreach (TreeNode node in nodes)
                Insert(index++, node);
        }

        public void RemoveRange(int index, int count)
        {
            for (int i = 0; i < count && index < Count; i++)
                RemoveAt(index);
        }
    }
}
