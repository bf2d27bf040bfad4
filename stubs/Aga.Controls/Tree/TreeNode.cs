using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Stand-in for Aga.Controls' tree node: one row of a TreeList, holding the program's item (Tag), its
    /// parent and children and whether it is expanded. Node holds the row's columns as the program gave
    /// them when it added the row (TreeList.AddChildren).
    /// </summary>
    public class TreeNode : INotifyPropertyChanged
    {
        private readonly ITreeModel model;
        private object tag;
        private bool isExpanded;

        public TreeNode(ITreeModel model, object tag)
        {
            this.model = model;
            this.tag = tag;
            Node = new NodeData(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Tag
        {
            get { return tag; }
            set
            {
                tag = value;
                OnPropertyChanged("Tag");
                OnPropertyChanged("IsExpandable");
            }
        }

        public TreeNode Parent { get; internal set; }

        public Collection<TreeNode> Children { get; } = new Collection<TreeNode>();

        /// <summary>0 for a top-level row, one more for each parent.</summary>
        public int Level
        {
            get { return Parent == null ? 0 : Parent.Level + 1; }
        }

        public NodeData Node { get; }

        /// <summary>Whether the model says the item can have children.</summary>
        public bool IsExpandable
        {
            get { return model != null && model.HasChildren(tag); }
        }

        public bool HasChildren
        {
            get { return IsExpandable; }
        }

        /// <summary>Setting it expands or collapses the row in its tree (TreeList.SetIsExpanded).</summary>
        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (Expand != null)
                    Expand(this, value);
                else
                    SetExpanded(value);
            }
        }

        /// <summary>Whether the children were made since the row was last filled; the next expand makes them otherwise.</summary>
        public bool IsExpandedOnce { get; set; }

        /// <summary>True while the tree puts the row's children in.</summary>
        public bool IsExpanding { get; internal set; }

        /// <summary>How the row's tree expands and collapses it (TreeList.SetIsExpanded).</summary>
        internal Action<TreeNode, bool> Expand { get; set; }

        public void RegisterOnPropertyChanged(PropertyChangedEventHandler handler)
        {
            PropertyChanged += handler;
        }

        internal void SetExpanded(bool value, bool notify = true)
        {
            if (isExpanded == value)
                return;
            isExpanded = value;
            if (notify)
                OnPropertyChanged("IsExpanded");
        }

        internal void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The columns of a row as the program added it; UpperNode is the row's top-level row, so sorting by
        /// its name keeps child rows with their top row.
        /// </summary>
        public class NodeData
        {
            private readonly TreeNode owner;

            internal NodeData(TreeNode owner)
            {
                this.owner = owner;
            }

            public string Name { get; set; } = "";

            public string Value { get; set; } = "";

            public string TimeStamp { get; set; } = "";

            public string Quality { get; set; } = "";

            public NodeData UpperNode
            {
                get
                {
                    TreeNode top = owner;
                    while (top.Parent != null)
                        top = top.Parent;
                    return top.Node;
                }
            }
        }
    }
}
