/*
 * Represents one node in a tree of tags, holding a name, a data type name, a kind, a parent link
 * and an observable collection of child nodes. The tree view raises expand and collapse
 * notifications through OnItemExpanded and OnItemCollapsed, which forward them to registered
 * handlers and record whether the node is currently expanded. Lookups such as SelectedItem and
 * Contains search the subtree depth first, while DisplayName walks up the parent chain to build a
 * dotted path that Equals uses for comparison. Dispose tears down the whole subtree recursively
 * and drops handlers and references.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using WPFHelpers.ViewModels;
using WPFHelpers.Collections;

namespace TagsEditor.PropertyObjects
{
    public class TagViewModel : ViewModelBase
    {
        EnumTagViewModelType itemType;

        event RoutedEventHandler itemExpandedEvent;
        event RoutedEventHandler itemCollapsedEvent;

        public event RoutedEventHandler ItemExpandedEvent
        {
            add
            {
                itemExpandedEvent += value;
            }
            remove
            {
                itemExpandedEvent -= value;
            }
        }

        /// <summary>
        /// Adding goes through UnregisterOnItemExpanded first, so registering the same handler
        /// method twice leaves a single subscription.
        /// </summary>
        public void RegisterOnItemExpanded(RoutedEventHandler handler)
        {
            if (itemExpandedEvent == null)
                itemExpandedEvent += handler;
            else
            {
                UnregisterOnItemExpanded(handler);
                itemExpandedEvent += handler;
            }
        }

        public void UnregisterOnItemExpanded(RoutedEventHandler handler)
        {
            if (itemExpandedEvent != null)
            {
                // Handlers are matched by their Method only, not by their target object.
                Delegate[] Invocations = itemExpandedEvent.GetInvocationList();

                for (int i = 0; i < Invocations.Length; i++)
                    if (Invocations[i].Method == handler.Method)
                    {
                        itemExpandedEvent -= handler;
                        break;
                    }
            }
        }


        public void OnItemExpanded(RoutedEventArgs args)
        {
            if (itemExpandedEvent != null)
                this.itemExpandedEvent(this, args);

            // AlreadyUpdated reports true from here until the next OnItemCollapsed resets it.
            bUpdated = true;
        }


        public event RoutedEventHandler ItemCollapsedEvent
        {
            add
            {
                itemCollapsedEvent += value;
            }
            remove
            {
                itemCollapsedEvent -= value;
            }
        }


        /// <summary>
        /// Removing any existing subscription with the same method before adding keeps repeated
        /// registrations from stacking up.
        /// </summary>
        public void RegisterOnItemCollapsed(RoutedEventHandler handler)
        {
            if (itemCollapsedEvent == null)
                itemCollapsedEvent += handler;
            else
            {
                UnregisterOnItemCollapsed(handler);
                itemCollapsedEvent += handler;
            }
        }

        public void UnregisterOnItemCollapsed(RoutedEventHandler handler)
        {
            if (this.itemCollapsedEvent != null)
            {
                Delegate[] Invocations = itemCollapsedEvent.GetInvocationList();

                for (int i = 0; i < Invocations.Length; i++)
                    if (Invocations[i].Method == handler.Method)
                    {
                        itemCollapsedEvent -= handler;
                        break;
                    }
            }
        }


        public void OnItemCollapsed(RoutedEventArgs args)
        {
            if (itemCollapsedEvent != null)
                this.itemCollapsedEvent(this, args);

            bUpdated = false;
        }



        /// <summary>
        /// Creates a node with no parent, so it acts as a root and its DataTypeName stays null.
        /// </summary>
        public TagViewModel(string name)
        {
            Name = name;
        }

        public TagViewModel(string name, TagViewModel oParent, string DataTypeName)
        {
            Name = name;
            this.oParent = oParent;
            this.DataTypeName = DataTypeName;
        }


        // Attributes
        private bool bUpdated = false;
        public bool AlreadyUpdated
        {
            get { return bUpdated; }
        }

        private string sName = "";
        public string Name
        {
            get { return sName; }
            set { sName = value; }
        }

        bool bSelected = false;
        public bool IsSelected
        {
            get { return bSelected; }
            set
            {
                if (bSelected != value)
                {
                    bSelected = value;
                    if (IsSelected)
                        OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Searches depth first: this node wins if it is selected, otherwise the first child in
        /// order that is selected, or that has a selected descendant, decides the result. For
        /// example, if child 0 is unselected with a selected grandchild and child 1 is selected,
        /// the grandchild is returned. The result is null when nothing in the subtree is selected.
        /// </summary>
        public TagViewModel SelectedItem
        {
            get
            {
                if (this.IsSelected == true)
                    return this;

                TagViewModel oReturn = null;

                if (Children != null)
                    for (int i = 0; i < Children.Count; i++)
                    {
                        TagViewModel oView = Children[i];

                        // Slots set to null by ClearAllChildren are skipped.
                        if (oView == null)
                            continue;

                        if (oView.IsSelected == true)
                        {
                            oReturn = oView;
                            break;
                        }
                        else if (oView.SelectedItem != null)
                        {
                            oReturn = oView.SelectedItem;
                            break;
                        }
                    }

                return oReturn;
            }
        }

        public EnumTagViewModelType ItemType
        {
            get { return itemType; }
            set { itemType = value; }
        }

        private TagViewModel oParent;
        public TagViewModel Parent
        {
            get { return oParent; }
        }
        private PHIObservableCollectionWpf<TagViewModel> _children = new PHIObservableCollectionWpf<TagViewModel>();
        public PHIObservableCollectionWpf<TagViewModel> Children
        {
            get
            {
                // Recreates an empty collection after ClearAllChildren has set it to null, unless
                // the node has been disposed.
                if (this._children == null && !_disposed)
                {
                    _children = new PHIObservableCollectionWpf<TagViewModel>();
                }
                return _children;
            }
        }

        // Methods
        public void ClearAllChildren(bool setToNull = true)
        {
            if (_children == null) return;
            for (int i = 0; i < _children.Count; i++)
                if (_children[i] != null)
                {
                    _children[i].ClearAllChildren(setToNull);
                    _children[i].Dispose();
                    _children[i] = null;
                }


            _children.Clear();
            if (setToNull == true)
                _children = null;
        }

        /// <summary>
        /// Tests whether obj is this node or any node in its subtree, comparing with == rather than
        /// the overridden Equals.
        /// </summary>
        public bool Contains(object obj)
        {
            bool bReturn = false;

            if (this == obj)
                return true;

            if (Children != null)
                foreach (TagViewModel o in Children)
                {
                    if (o == null)
                        continue;

                    if (o == obj)
                    {
                        bReturn = true;
                        break;
                    }

                    // Recursing into each child means the whole subtree is searched, stopping at
                    // the first match.
                    bReturn = o.Contains(obj);
                    if (bReturn == true)
                        break;
                }

            return bReturn;
        }

        /// <summary>
        /// Two nodes count as equal when their dotted DisplayName paths match, even if they are
        /// different instances. A disposed node equals nothing.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this._disposed)
                return false;

            if (obj == null || base.GetType() != obj.GetType())
                return false;

            var o = (TagViewModel)obj;
            return (this.DisplayName == o.DisplayName);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return Name + " (ToString)";
        }




        private string sDataTypeName;
        public string DataTypeName
        {
            get { return sDataTypeName; }
            set
            {
                sDataTypeName = value;
            }
        }

        /// <summary>
        /// Builds a dotted path by prepending each ancestor's name, leaving out ancestors of kind
        /// Vector. For example, X under a Vector node Axes under Motor yields "Motor.X".
        /// </summary>
        public string DisplayName
        {
            get 
            {
                string sReturn = Name;

                TagViewModel oObj = Parent;

                while (oObj != null)
                {
                    if (oObj.ItemType != EnumTagViewModelType.Vector)
                        sReturn = oObj.Name + "." + sReturn;

                    oObj = oObj.Parent;
                }

                return sReturn;                 
            }
        }

        /// <summary>
        /// Does nothing when already disposed or when called without disposing, so repeated calls
        /// are harmless.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (!disposing)
                return;

            if (_children != null)
            {
                _children.ClearOnCollectionChanged();
            }
            // Clearing with the default setToNull disposes every descendant and leaves _children
            // null.
            ClearAllChildren();

            sName = null;
            sDataTypeName = null;
            oParent = null;
            // Dropping the handler lists releases the subscribers held by this node.
            itemExpandedEvent = null;
            itemCollapsedEvent = null;

            base.Dispose(disposing);
        }
    }
}
