/*
 * Wraps graphic objects as a tree of view-model nodes, each holding a name, an icon, a foreground
 * brush and child nodes. The constructors build the whole subtree at once by recursing into
 * grouping objects, greying the direct children of locked groups. FindItem and RemoveItem walk
 * that tree by component reference, and ClearAllChildren and Dispose tear it down depth-first. The
 * expand and collapse events use register helpers that replace a handler with the same method
 * rather than stacking it, and firing them sets or clears the AlreadyUpdated flag.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using ConfigSuite.Security;
using Graphics.Objects;
using WPFHelpers.ViewModels;

namespace Graphics
{
    public class GraphicItem : ViewModelBase, IDisposable
    {
        public event RoutedEventHandler ItemExpandedEvent;
        /// <summary>
        /// Adds the handler after removing any subscribed delegate with the same method, so calling
        /// this twice for one handler leaves one subscription.
        /// </summary>
        public void RegisterOnItemExpanded(RoutedEventHandler handler)
        {
            if (ItemExpandedEvent == null)
            {
                ItemExpandedEvent += handler;
            }
            else
            {
                UnregisterOnItemExpanded(handler);
                ItemExpandedEvent += handler;
            }
        }

        /// <summary>
        /// Matches on the delegate's Method only, then removes with -= handler, which uses delegate
        /// equality (method and target); the loop stops at the first match.
        /// </summary>
        public void UnregisterOnItemExpanded(RoutedEventHandler handler)
        {
            if (ItemExpandedEvent != null)
            {
                Delegate[] dlgt = ItemExpandedEvent.GetInvocationList();

                for (int i = 0; i < dlgt.Length; ++i)
                {
                    if (dlgt[i].Method == handler.Method)
                    {
                        ItemExpandedEvent -= handler;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the item as updated after notifying subscribers, so AlreadyUpdated reads true once
        /// the item has been expanded.
        /// </summary>
        public void OnItemExpanded(RoutedEventArgs args)
        {
            if (ItemExpandedEvent != null)
                ItemExpandedEvent(this, args);
            _bUpdated = true;
        }


        public event RoutedEventHandler ItemCollapsedEvent;
        public void RegisterOnItemCollapsed(RoutedEventHandler handler)
        {
           
            if (ItemCollapsedEvent == null)
            {
                ItemCollapsedEvent += handler;
            }
            else
            {
                UnregisterOnItemCollapsed(handler);
                ItemCollapsedEvent += handler;
            }
        }

        public void UnregisterOnItemCollapsed(RoutedEventHandler handler)
        {
            if (ItemCollapsedEvent != null)
            {
                Delegate[] dlgt = ItemCollapsedEvent.GetInvocationList();

                for (int i = 0; i < dlgt.Length; ++i)
                {
                    if (dlgt[i].Method == handler.Method)
                    {
                        ItemCollapsedEvent -= handler;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Resets the updated flag, so AlreadyUpdated reads false after a collapse.
        /// </summary>
        public void OnItemCollapsed(RoutedEventArgs args)
        {
            if (ItemCollapsedEvent != null)
                ItemCollapsedEvent(this, args);
            _bUpdated = false;
        }

        /// <summary>
        /// Clears depth-first: each child empties its own list before this list is cleared.
        /// </summary>
        public void ClearAllChildren()
        {
            foreach (GraphicItem item in _children)
            {
                item.ClearAllChildren();
            }

            _children.Clear();
        }

            #region Constructor(s) and Destructor

        /// <summary>
        /// Name given to items made with the parameterless constructor.
        /// </summary>
        public const string GRAPHICITEM_EMPTY = "Empty_Item";

        private string _name;
        private IGraphicObject _component; 
        private BitmapImage _icon;
        /// <summary>
        /// Set by OnItemExpanded and cleared by OnItemCollapsed; read through AlreadyUpdated.
        /// </summary>
        private bool _bUpdated;
        private List<GraphicItem> _children;
        private Brush _itemForeground = Brushes.Black;

        public bool AlreadyUpdated { get { return _bUpdated; } }
        /// <summary>
        /// Builds a placeholder item with no component and no icon; Icon then returns an empty
        /// bitmap and DisplayName ends in "(GDocument)".
        /// </summary>
        public GraphicItem()
        {
            _children = new List<GraphicItem>();

            _name = GRAPHICITEM_EMPTY;
        }

        public GraphicItem(IGraphicObject obj)
            : this(obj, false)
        {
        }

        /// <summary>
        /// The icon URI is asked of the GDocument reached through the component's ParentSecurity,
        /// so the component must implement IObjectSecurity and its parent must be a GDocument, or
        /// the casts fail.
        /// </summary>
        public GraphicItem(IGraphicObject obj, bool isChildLocked)
        {
            _children = new List<GraphicItem>();

            if (obj != null)
            {
                _component = obj;
                _name = obj.Name.Text;
                _icon = new BitmapImage(((GDocument)(((IObjectSecurity)_component).ParentSecurity)).getLogicalObjectIconUri(_component));

                ItemForeground = isChildLocked == true ? Brushes.Gray : Brushes.Black;

                // Each child is built with this group's IsLocked, so locking reaches only one
                // level: in locked group A holding unlocked group B, B is grey but B's children
                // are black.
                if (obj is GGrouping)
                {
                    foreach (IGraphicObject child in ((GGrouping)obj).Children)
                    {
                        _children.Add(new GraphicItem(child, ((GGrouping)obj).IsLocked.Value));
                        if (((GGrouping)obj).IsLocked.Value)
                            _children[_children.Count - 1].ItemForeground = Brushes.Gray;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the constructor above, children are built unlocked and greyed afterwards only
        /// when this group is locked, and the name comes from the argument rather than the object.
        /// </summary>
        public GraphicItem(IGraphicObject obj, string name)
        {
            _children = new List<GraphicItem>();

            if (obj != null)
            {
                _component = obj;
                _icon = new BitmapImage(((GDocument)(((IObjectSecurity)_component).ParentSecurity)).getLogicalObjectIconUri(_component));
                if (obj is GGrouping)
                {
                    foreach (IGraphicObject child in ((GGrouping)obj).Children)
                    {
                        _children.Add(new GraphicItem(child));
                        if (((GGrouping)obj).IsLocked.Value)
                            _children[_children.Count - 1].ItemForeground = Brushes.Gray;
                    }
                }
            }

            _name = name;
        }

        /// <summary>
        /// The icon comes from the given URI even when obj is null, so no parent document lookup is
        /// needed.
        /// </summary>
        public GraphicItem(IGraphicObject obj, string name, Uri uri)
        {
            _children = new List<GraphicItem>();

            _icon = new BitmapImage(uri);
            if (obj != null)
            {
                _component = obj;
                if (obj is GGrouping)
                {
                    foreach (IGraphicObject child in ((GGrouping)obj).Children)
                    {
                        _children.Add(new GraphicItem(child));
                        if (((GGrouping)obj).IsLocked.Value)
                            _children[_children.Count-1].ItemForeground = Brushes.Gray;
                    }
                }
            }

            _name = name;
        }


        #endregion Constructor(s) and Destructor


        /// <summary>
        /// Depth-first pre-order search by reference on Component, returning the first match or
        /// null; a null argument matches any item without a component, such as a placeholder.
        /// </summary>
        public GraphicItem FindItem(IGraphicObject oObject)
        {
            GraphicItem graphicItem = null;

            if (Component == oObject )
                return this;


            foreach (GraphicItem item in Children)
            {
                if (item.Component == oObject)
                {
                    graphicItem = item;
                    break;
                }

                if (graphicItem == null)
                {
                    graphicItem = item.FindItem(oObject);
                    if (graphicItem != null)
                        break;
                }
            }


            return graphicItem;
        }


        /// <summary>
        /// Only descendants are searched; this item itself is never removed, and at most one match
        /// is taken out.
        /// </summary>
        public bool RemoveItem(IGraphicObject oObject)
        {
            bool bReturn = false;

            foreach (GraphicItem item in Children)
            {
                if (item.Component == oObject)
                {
                    // Breaking right after the removal keeps the foreach from continuing over the
                    // changed list, which would throw.
                    Children.Remove(item);
                    bReturn = true;
                    break;
                }

                if (item.RemoveItem(oObject))
                {
                    bReturn = true;
                    break;
                }
            }

            return bReturn;
        }

        #region IEqualable<GraphicItem> Members
        /// <summary>
        /// Equality goes by Name alone, so two items wrapping different components but sharing a
        /// name are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            GraphicItem item = obj as GraphicItem;
            if (item == null)
                return false;
            if (item.Name == null)
                return false;
            return Name.Equals(item.Name);
        }

        /// <summary>
        /// Hashes Name to stay consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }


        public override string ToString()
        {
            return Name + " (ToString)";
        }
        #endregion IEqualable<GraphicItem> Members

        #region Properties
        public string Name
        {
            get
            {
                // A null name, as after Dispose, reads as an empty string so Equals, GetHashCode
                // and DisplayName do not fail.
                return _name ?? "";

            }
            set
            {
                _name = value;
                OnPropertyChanged("Name");
            }

        }

        public string DisplayName
        {
            get
            {
                // For example a GGrouping item named "Layer" shows "Layer(GGrouping)".
                return Name + "(" + (Component != null ? Component.GetType().Name : "GDocument") + ")";
            }
        }

        public BitmapImage Icon
        {
            get
            {
                // When no icon was loaded, a new empty bitmap is returned on each read.
                return _icon ?? new BitmapImage();
            }
        }

        public IGraphicObject Component { set { _component = value; } get { return _component; } }

        public List<GraphicItem> Children
        {
            get
            {
                return _children;
            }
        }

        public Brush ItemForeground
        {
            set
            {
                // Skips equal brushes so bindings get no redundant PropertyChanged.
                if (_itemForeground.Equals(value))
                    return;
                _itemForeground = value;
                OnPropertyChanged("ItemForeground");
            }

            get
            {
                return _itemForeground;
            }
        }
        #endregion Properties

        #region IDisposer
        public override void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private bool disposed = false;

        /// <summary>
        /// The disposed flag makes repeated calls no-ops; children are disposed before references
        /// are dropped.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {

                foreach (GraphicItem child in _children)
                    child.Dispose();

                _name = null;
                _component = null;
                _icon = null;

                // Goes through the property, so one last PropertyChanged is raised before the base
                // class is disposed.
                ItemForeground = null;
                _children.Clear();
                _children = null;
               
                base.Dispose(true);
            }
            disposed = true;
        }
        #endregion IDisposer

    }
}
