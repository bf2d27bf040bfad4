/*
 * Wraps graphic objects as a tree of bindable view-model nodes, each with a name, an icon, a
 * foreground brush and child nodes built recursively from a GGrouping's children. Children of a
 * locked grouping are shown in gray. Callers attach expand and collapse handlers through the
 * Register methods, which first try to remove a handler with the same method. Raising an expansion
 * sets AlreadyUpdated and raising a collapse clears it. FindItem and RemoveItem search the subtree
 * depth-first by component reference, and Dispose tears down the whole subtree.
 */
using System;
using System.Collections.Generic;
using Graphics.Objects;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using WPFHelpers.ViewModels;
using System.Windows;

namespace Graphics
{
    public class GraphicItem : ViewModelBase, IDisposable
    {
        public event RoutedEventHandler ItemExpandedEvent;
        public event RoutedEventHandler ItemCollapsedEvent;
        /// <summary>
        /// Default name given by the parameterless constructor; Name returns it as-is, so callers
        /// can compare against this constant to spot placeholder nodes.
        /// </summary>
        public const string GRAPHICITEM_EMPTY = "Empty_Item";
        private string fName;
        private IGraphicObject myComponent;
        private BitmapImage myIcon;
        private List<GraphicItem> fChildren;
        /// <summary>
        /// Set only when an expansion actually reached a handler and cleared by a raised collapse,
        /// so callers can skip rebuilding a node that was already expanded.
        /// </summary>
        private bool fAlreadyUpdated;
        private Brush fItemFgColor;

        private bool disposed = false;

        /// <summary>
        /// If any handler is attached, a handler with the same method is removed first, so repeated
        /// registration does not normally stack duplicate calls on one expansion.
        /// </summary>
        public void RegisterOnItemExpanded(RoutedEventHandler handler)
        {
            if(ItemExpandedEvent != null)
            {
                UnregisterOnItemExpanded(handler);
            }
            ItemExpandedEvent += handler;
        }

        /// <summary>
        /// Compares methods rather than whole delegates to decide whether a removal is needed; the
        /// removal itself uses the passed delegate, which also has to match the stored target.
        /// </summary>
        public void UnregisterOnItemExpanded(RoutedEventHandler handler)
        {
            if (ItemExpandedEvent != null)
            {
                foreach (Delegate d in ItemExpandedEvent.GetInvocationList())
                {
                    if (d.Method == handler.Method)
                    {
                        ItemExpandedEvent -= handler;
                    }
                }
            }
        }

        /// <summary>
        /// The flag changes only when at least one handler ran; with no subscribers the node stays
        /// in its previous state.
        /// </summary>
        public void OnItemExpanded(RoutedEventArgs args)
        {
            if (ItemExpandedEvent != null)
            {
                ItemExpandedEvent(this, args);
                fAlreadyUpdated = true;
            }
        }

        /// <summary>
        /// Same replace-then-add approach as the expanded event, written with an early return for
        /// the empty case.
        /// </summary>
        public void RegisterOnItemCollapsed(RoutedEventHandler handler)
        {
            if (ItemCollapsedEvent == null)
            {
                ItemCollapsedEvent += handler;
                return;
            }
            UnregisterOnItemCollapsed(handler);
            ItemCollapsedEvent += handler;
        }

        /// <summary>
        /// Stops at the first invocation entry whose method matches, so at most one removal is done
        /// per call.
        /// </summary>
        public void UnregisterOnItemCollapsed(RoutedEventHandler handler)
        {
            if (ItemCollapsedEvent != null)
            {
                Delegate[] invocationList = ItemCollapsedEvent.GetInvocationList();
                int i = 0;
                while (i < invocationList.Length)
                {
                    if (invocationList[i].Method == handler.Method)
                    {
                        ItemCollapsedEvent -= handler;
                        return;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Resets the flag only if a collapse handler ran, so a later expansion is treated as a
        /// fresh update.
        /// </summary>
        public void OnItemCollapsed(RoutedEventArgs args)
        {
            if (ItemCollapsedEvent != null)
            {
                ItemCollapsedEvent(this, args);
                fAlreadyUpdated = false;
            }
        }

        /// <summary>
        /// Clears grandchildren before this node's own list, emptying the whole subtree; the child
        /// nodes are not disposed here.
        /// </summary>
        public void ClearAllChildren()
        {
            foreach (GraphicItem gi in fChildren)
            {
                gi.ClearAllChildren();
            }
            fChildren.Clear();
        }

        public bool AlreadyUpdated
        {
            get
            {
                return this.fAlreadyUpdated;
            }
        }

        public GraphicItem()
        {
            fChildren = new List<GraphicItem>();
            this.fItemFgColor = Brushes.Black;
            this.fName = GRAPHICITEM_EMPTY;
        }

        public GraphicItem(IGraphicObject obj) : this(obj, false) { }

        /// <summary>
        /// isChildLocked comes from the parent grouping's lock state and decides this node's own
        /// brush, gray when locked and black otherwise. A null obj leaves an unnamed node with only
        /// an empty child list.
        /// </summary>
        public GraphicItem(IGraphicObject obj, bool isChildLocked)
        {
            this.fChildren = new List<GraphicItem>();
            this.fItemFgColor = Brushes.Black;
            if (obj != null)
            {
                if (obj is GGrouping)
                {
                    foreach (IGraphicObject obj2 in ((GGrouping)obj).Children)
                    {
                        // Recurses with this grouping's lock value, so a locked grouping grays
                        // every descendant. For example, if group A is locked and contains group
                        // B, B's children get isChildLocked from B, but B itself is gray.
                        this.fChildren.Add(new GraphicItem(obj2, ((GGrouping)obj).IsLocked.Value));
                        if (((GGrouping)obj).IsLocked.Value)
                        {
                            this.fChildren[this.fChildren.Count - 1].ItemForeground = Brushes.Gray;
                        }
                    }
                }
                Brush itemFgColor;
                if (isChildLocked)
                {
                    itemFgColor = Brushes.Gray;
                }
                else
                {
                    itemFgColor = Brushes.Black;
                }
                this.ItemForeground = itemFgColor;
                this.fName = obj.Name.Text;
                this.myComponent = obj;
                // The icon URI is looked up on the owning document, reached by casting the
                // component's ParentSecurity to GDocument.
                this.myIcon = new BitmapImage(((GDocument)this.myComponent.ParentSecurity).getLogicalObjectIconUri(this.myComponent));
            }
        }

        /// <summary>
        /// Uses the caller's name instead of the object's. Child nodes are built with the
        /// one-argument constructor, so only direct children of a locked group are grayed, not
        /// deeper levels.
        /// </summary>
        public GraphicItem(IGraphicObject obj, string name)
        {
            this.fChildren = new List<GraphicItem>();
            this.fItemFgColor = Brushes.Black;
            this.fName = name;
            if (obj != null)
            {
                this.myComponent = obj;
                this.myIcon = new BitmapImage(((GDocument)this.myComponent.ParentSecurity).getLogicalObjectIconUri(this.myComponent));
                if (obj is GGrouping)
                {
                    this.fChildren = new List<GraphicItem>();
                    foreach (IGraphicObject obj2 in ((GGrouping)obj).Children)
                    {
                        this.fChildren.Add(new GraphicItem(obj2));
                        if (((GGrouping)obj).IsLocked.Value)
                        {
                            this.fChildren[this.fChildren.Count - 1].ItemForeground = Brushes.Gray;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like the named constructor, but the icon comes from the given URI and is set even when
        /// obj is null.
        /// </summary>
        public GraphicItem(IGraphicObject obj, string name, Uri uri)
        {
            this.fChildren = new List<GraphicItem>();
            this.fItemFgColor = Brushes.Black;
            this.fName = name;
            this.myIcon = new BitmapImage(uri);
            if (obj != null)
            {
                this.myComponent = obj;
                if (obj is GGrouping)
                {
                    this.fChildren = new List<GraphicItem>();
                    foreach (IGraphicObject obj2 in ((GGrouping)obj).Children)
                    {
                        this.fChildren.Add(new GraphicItem(obj2));
                        if (((GGrouping)obj).IsLocked.Value)
                        {
                            this.fChildren[this.fChildren.Count - 1].ItemForeground = Brushes.Gray;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns this node if it holds the object, otherwise the first match in a depth-first
        /// walk of the children, or null if none is found.
        /// </summary>
        public GraphicItem FindItem(IGraphicObject oObject)
        {
            if (Component == oObject)
            {
                return this;
            }
            GraphicItem tmpItem = null;
            foreach(GraphicItem gi in Children)
            {
                // Stops the loop once an earlier child or its subtree has produced a match.
                if(tmpItem is not null)
                {
                    break;
                }
                if(gi.Component == oObject)
                {
                    tmpItem = gi;
                }
                else
                {
                    tmpItem = gi.FindItem(oObject);
                }
            }
            return tmpItem;
        }

        /// <summary>
        /// Removes only the first node holding the object, searching depth-first, and reports
        /// whether anything was removed.
        /// </summary>
        public bool RemoveItem(IGraphicObject oObject)
        {
            foreach (GraphicItem gi in Children)
            {
                if (gi.Component == oObject)
                {
                    // Returning straight after Remove keeps the enumeration from continuing over
                    // the changed list.
                    Children.Remove(gi);
                    return true;
                }
                if (gi.RemoveItem(oObject))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Equality and hashing depend only on Name, so two distinct nodes with the same name
        /// compare equal. Name never returns null, falling back to an empty string.
        /// </summary>
        public override bool Equals(object obj)
        {
            GraphicItem gItem = obj as GraphicItem;
            if (gItem != null && gItem.Name != null)
            {
                return this.Name.Equals(gItem.Name);
            }
            return false;
        }

        public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name + " (ToString)";
        }

        public string Name
        {
            get
            {
                string text = this.fName;
                return text ?? "";
            }
            set
            {
                if (this.fName != value)
                {
                    this.fName = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Appends the component's runtime type name, or "GDocument" when no component is set, e.g.
        /// "Layer1(GGrouping)".
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.Name + "(" + ((this.Component != null) ? this.Component.GetType().Name : "GDocument") + ")";
            }
        }

        /// <summary>
        /// Creates an empty BitmapImage on first access when none was set, so bindings never
        /// receive null.
        /// </summary>
        public BitmapImage Icon
        {
            get
            {
                BitmapImage result;
                if ((result = this.myIcon) == null)
                {
                    result = (this.myIcon = new BitmapImage());
                }
                return result;
            }
        }

        public IGraphicObject Component
        {
            set
            {
                this.myComponent = value;
            }
            get
            {
                return this.myComponent;
            }
        }

        public List<GraphicItem> Children
        {
            get
            {
                return this.fChildren;
            }
        }

        public System.Windows.Media.Brush ItemForeground
        {
            get
            {
                return this.fItemFgColor;
            }
            set
            {
                // Raises change notification only for a brush that differs by Equals, so assigning
                // the same brush again does not refresh bindings.
                if (!this.fItemFgColor.Equals(value))
                {
                    this.fItemFgColor = value;
                    OnPropertyChanged("ItemForeground");
                }
            }
        }

        public override void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes children depth-first and releases references, then the base view model, and
        /// runs the teardown only once because of the disposed flag.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    foreach (GraphicItem gi in fChildren)
                    {
                        gi.Dispose();
                    }
                    this.fChildren.Clear();
                    this.fChildren = null;
                    this.fName = null;
                    this.myIcon = null;
                    this.myComponent = null;
                    // Going through the property raises a final ItemForeground change notification
                    // before the base is disposed.
                    this.ItemForeground = null;
                    base.Dispose(true);
                }
                this.disposed = true;
            }
        }
    }
}
