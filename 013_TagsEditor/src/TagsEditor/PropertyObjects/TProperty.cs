/*
 * Builds and maintains a lazily loaded tree of TagViewModel items for the tag, vector or
 * TagManager a property edits, and relays property updates to registered handlers.
 * UpdateComboViewItems tears down any earlier tree, then creates a root item, adding an empty
 * placeholder child when the object has contents so the item shows as expandable. Expanding or
 * collapsing an item runs OnItemExpandedOrCollapsed, which resolves the item's real object through
 * GeneralTagEnumerator or GetSelectedItem and fills its children through UpdateViewChildren and
 * CreateChildItem. Each child gets the same expand, collapse and property-changed handlers, which
 * ReleaseChildren removes recursively before the root is replaced or disposed. The
 * propertyChangedHandler field is shared by all of these, so UpdateComboViewItems must run before
 * any child is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Editors;
using Kernel;
using Kernel.Tag;
using System.Windows;
using Kernel.Helpers;
using Kernel.Messages;
using System.Windows.Controls;
using System.Threading;

namespace TagsEditor.PropertyObjects
{
    public abstract class TProperty : AbstractPropertyContainer, IReferencedObject, IPropertyGridHelper
    {
        /// <summary>
        /// Thread responsible to dispose any unselected properties 
        /// </summary>
        public const string DISPOSE_THREAD_NAME = "DisposeUnselectedProperties";

        /// <summary>
        /// Handlers receive the property that was updated, so one handler can serve many
        /// properties.
        /// </summary>
        public delegate void UpdatePropertyDelegate(TProperty tProp);

        public event UpdatePropertyDelegate UpdatePropertyEvent;

        /// <summary>
        /// Set by each UpdateComboViewItems call and attached to the root and to every child item,
        /// so the same instance is needed later to unregister them.
        /// </summary>
        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        /// <summary>
        /// Implements an event on the update property method.
        /// It will also fire the properties that register on the event
        /// handler chain.
        /// </summary>
        /// <param name="tProp">Property that was updated</param>
        protected void OnUpdateProperty(TProperty tProp)
        {
            // With no subscribers the event field is null, and invoking it would throw a
            // NullReferenceException.
            if (UpdatePropertyEvent == null)
            {
                return;
            }
            UpdatePropertyEvent(tProp);
        }

        /// <summary>
        /// Registers the property with an handler responsible to be
        /// executed when some other property changes his value.
        /// Needed when on of those properties changes the value of
        /// several properties at the same time, and the user wants
        /// to refresh only once instead of several times.
        /// </summary>
        /// <param name="handler">The handler method to execute whenever the event returns</param>
        public virtual void RegisterOnUpdateProperty(UpdatePropertyDelegate handler)
        {
            // On the first registration there is nothing to deduplicate, so the handler is added
            // directly.
            if (UpdatePropertyEvent == null)
            {
                UpdatePropertyEvent += handler;
                return;
            }
            // Removing any delegate with the same method and target first means repeated
            // registration leaves it in the invocation list once, so one update fires it once.
            UnregisterOnUpdateProperty(handler);
            UpdatePropertyEvent += handler;
        }

        /// <summary>
        /// Unregisters the property from some handler
        /// It will be used whenever the PropertyEditor does not want to
        /// be called again while the properties still have some changes
        /// left
        /// </summary>
        /// <param name="handler">The handler method to execute whenever the event returns</param>
        public virtual void UnregisterOnUpdateProperty(UpdatePropertyDelegate handler)
        {
            // Removes every delegate in the chain whose method and target match, not only the
            // first one.
            Delegate[] invocationList;
            int index;
            if (UpdatePropertyEvent == null)
            {
                return;
            }
            // GetInvocationList returns an array snapshot, so removing delegates from the event
            // inside the loop does not disturb the iteration.
            invocationList = UpdatePropertyEvent.GetInvocationList();
            for (index = 0; index < invocationList.Length; ++index)
            {
                Delegate registered = invocationList[index];
                // Matches by method and target, so only the delegate bound to the same instance
                // as the one passed in is removed.
                if (registered.Method == handler.Method && registered.Target == handler.Target)
                {
                    UpdatePropertyEvent -= (UpdatePropertyDelegate)registered;
                }
            }
        }

        /// <summary>
        /// The tag, vector or TagManager this property wraps; later code casts it to ITypeString
        /// and uses it as the root of every tree lookup.
        /// </summary>
        public abstract object TagObject { get; }
        public abstract EditorReference GetEditorReference();

        public virtual void copiaDados(TProperty tProp)
        {
            //Nada
        }

        /// <summary>
        /// Top of the view tree; owned by this object and disposed whenever it is replaced or this
        /// object is disposed.
        /// </summary>
        protected TagViewModel root;

        /// <summary>
        /// oTagObject must implement ITypeString, or the cast for the root name throws
        /// InvalidCastException. A tag root returns early, before the property-changed handler is
        /// attached; vector and TagManager roots get that handler attached at the end.
        /// </summary>
        public TagViewModel UpdateComboViewItems(object oTagObject,
                                 System.ComponentModel.PropertyChangedEventHandler oPropChangedHandler)
        {
            // The old tree is unhooked first so its items stop calling into this object and the
            // previous handler once the new tree replaces them.
            if (root != null)
            {
                ReleaseChildren(root);
                if (propertyChangedHandler != null)
                {
                    root.UnregisterOnPropertyChanged(propertyChangedHandler);
                }
                // A new delegate to the same method on this instance compares equal to the one
                // registered earlier.
                root.UnregisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedOrCollapsed));
                root.UnregisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedOrCollapsed));
                root.Dispose();
                root = null;
            }

            this.propertyChangedHandler = oPropChangedHandler;
            root = new TagViewModel(((ITypeString)oTagObject).AtomicName);
            root.RegisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedOrCollapsed));
            root.RegisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedOrCollapsed));

            if (oTagObject is ITag)
            {
                root.ItemType = EnumTagViewModelType.Tag;
                return root;
            }

            if (oTagObject is AbstractVector)
            {
                root.ItemType = EnumTagViewModelType.Vector;
                if (((AbstractVector)oTagObject).Count > 0 && root.Children != null)
                {
                    // The empty-named child is only a placeholder that makes the item expandable;
                    // OnItemExpandedOrCollapsed clears it before loading the real children.
                    root.Children.Add(new TagViewModel(""));
                }
            }
            else
            {
                if (oTagObject is TagManager)
                {
                    root.ItemType = EnumTagViewModelType.DataType;
                    if (((TagManager)oTagObject).Tags.Count > 0 && root.Children != null)
                    {
                        root.Children.Add(new TagViewModel(""));
                    }
                }
            }
            root.RegisterOnPropertyChanged(propertyChangedHandler);

            return root;
        }

        /// <summary>
        /// Loads an item's children on demand. Items marked AlreadyUpdated are skipped, so each
        /// item is filled at most once per tree.
        /// </summary>
        private void OnItemExpandedOrCollapsed(object sender, RoutedEventArgs args)
        {
            TagViewModel item = sender as TagViewModel;
            GeneralTagEnumerator enumerator;
            object found;
            TagManager topManager;
            bool isUdt;
            if (item == null)
                return;
            if (item.AlreadyUpdated)
                return;

            // Climbs from TagObject's parent to the topmost TagManager; if that manager is one of
            // the values in TagManager.UDTs, the lookup runs in that type's scope.
            topManager = ((ITypeString)TagObject).GetParent();
            while (topManager.Parent != null)
            {
                topManager = topManager.Parent;
            }

            item.ClearAllChildren(false);
            // The root item has no parent and is filled straight from TagObject.
            if (item.Parent == null)
            {
                UpdateViewChildren(ref item, TagObject);
                return;
            }

            isUdt = TagManager.UDTs.ContainsValue(topManager);
            if (isUdt)
            {
                // The lookup string is "@" plus the display name with every '@' removed, so both
                // "@Motor" and "Motor" give "@Motor"; the UDT case also passes TagObject's parent.
                enumerator = new GeneralTagEnumerator("@" + item.DisplayName.Replace('@'.ToString(), ""),
                    ((ITypeString)TagObject).GetParent(), null);
            }
            else
            {
                enumerator = new GeneralTagEnumerator("@" + item.DisplayName.Replace('@'.ToString(), ""),
                    null);
            }
            item.ClearAllChildren(false);

            // When the enumerator yields nothing or reports an error, the children are rebuilt
            // from TagObject instead.
            if (!enumerator.MoveNext() || enumerator.Current.ErrorCode.Key != EnumTagStringErrors.NoError)
            {
                LoadChildrenForItem(TagObject, item);
            }
            else
            {
                found = enumerator.FindTag(enumerator.Current, isUdt);
                if (found is TagManager)
                {
                    // A found manager whose type differs from the item's DataTypeName is not used;
                    // the item is rebuilt from its declared type instead.
                    if (item.DataTypeName != ((TagManager)found).StringType)
                    {
                        LoadChildrenForItem(TagObject, item);
                    }
                    else
                    {
                        UpdateViewChildren(ref item, found);
                    }
                }
                else if (found is AbstractTag && ((AbstractTag)found).Value.ValueString == "?????")
                {
                    LoadChildrenForItem(TagObject, item);
                }
                else
                {
                    UpdateViewChildren(ref item, found);
                }
            }
            enumerator.Dispose();
        }

        /// <summary>
        /// Does nothing unless tagObject is a vector or TagManager. DataType items get a fresh
        /// instance of their type from TagFactory, which supplies the member list; Vector items are
        /// looked up by display name inside tagObject. Other item types stay empty.
        /// </summary>
        private void LoadChildrenForItem(object tagObject, TagViewModel item)
        {
            if (!(tagObject is AbstractVector) && !(tagObject is TagManager))
            {
                return;
            }

            if (item.ItemType == EnumTagViewModelType.DataType)
            {
                object created;
                created = TagFactory.CreateTag(item.DataTypeName);
                UpdateViewChildren(ref item, created);
                return;
            }

            if (item.ItemType == EnumTagViewModelType.Vector)
            {
                UpdateViewChildren(ref item, GetSelectedItem(item.DisplayName, tagObject));
            }
        }

        /// <summary>
        /// A tag is a leaf, so it adds nothing; a null object matches none of the type checks and
        /// adds nothing either. Children are collected in a list and appended in one AddRange call.
        /// </summary>
        private void UpdateViewChildren(ref TagViewModel item, object tagObject)
        {
            List<TagViewModel> children;
            if (tagObject is ITag)
            {
                return;
            }

            if (tagObject is AbstractVector)
            {
                ((AbstractVector)tagObject).Reset();
                children = new List<TagViewModel>();
                while (((AbstractVector)tagObject).MoveNext())
                {
                    object element = ((AbstractVector)tagObject).Current;
                    if (item.Children != null)
                    {
                        children.Add(CreateChildItem(element, item));
                    }
                }
                item.Children.AddRange(children);
                return;
            }

            if (tagObject is TagManager)
            {
                if (item.Children == null)
                {
                    return;
                }
                children = new List<TagViewModel>();
                foreach (object tag in ((TagManager)tagObject).Tags)
                {
                    children.Add(CreateChildItem(tag, item));
                }
                item.Children.AddRange(children);
            }
        }

        /// <summary>
        /// Managers and vectors become expandable items with a placeholder when they have contents;
        /// any other object becomes a leaf with an empty type name.
        /// </summary>
        private TagViewModel CreateChildItem(object tagObject, TagViewModel parent)
        {
            TagViewModel item;
            if (tagObject is TagManager)
            {
                item = new TagViewModel(((ITypeString)tagObject).AtomicName, parent, ((TagManager)tagObject).StringType);
                item.ItemType = EnumTagViewModelType.DataType;
                if (((TagManager)tagObject).Tags.Count > 0 && item.Children != null)
                {
                    item.Children.Add(new TagViewModel(""));
                }
            }
            else if (tagObject is AbstractVector)
            {
                object selected;
                // The vector is resolved through its dotted path under the parent, e.g. "Root" and
                // "Arr" give "Root.Arr", searched from TagObject. Its type name comes from the
                // object found, or from the vector itself when nothing is found.
                selected = GetSelectedItem(parent.Name + "." + ((ITypeString)tagObject).AtomicName, TagObject);
                item = new TagViewModel(((ITypeString)tagObject).AtomicName, parent, ((ITypeString)(selected ?? tagObject)).StringType);
                item.ItemType = EnumTagViewModelType.Vector;
                if (((AbstractVector)tagObject).Count > 0 && item.Children != null)
                {
                    item.Children.Add(new TagViewModel(""));
                }
            }
            else
            {
                item = new TagViewModel(((ITypeString)tagObject).AtomicName, parent, "");
            }

            // Only items holding a placeholder can expand, so leaves get no expand or collapse
            // handlers.
            if (item.Children != null && item.Children.Count > 0)
            {
                item.RegisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedOrCollapsed));
                item.RegisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedOrCollapsed));
            }
            // Every child gets the shared property-changed handler, which UnregisterItemHandlers
            // later removes.
            item.RegisterOnPropertyChanged(propertyChangedHandler);

            return item;
        }

        /// <summary>
        /// Removes the three handlers CreateChildItem can attach; the property-changed step is
        /// skipped when no handler was ever supplied.
        /// </summary>
        private void UnregisterItemHandlers(TagViewModel item)
        {
            item.UnregisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedOrCollapsed));
            item.UnregisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedOrCollapsed));

            if (propertyChangedHandler == null)
            {
                return;
            }
            item.UnregisterOnPropertyChanged(propertyChangedHandler);
        }

        /// <summary>
        /// Walks depth first and unhooks every descendant but not the item itself; callers unhook
        /// the root separately. Null entries are skipped.
        /// </summary>
        private void ReleaseChildren(TagViewModel item)
        {
            int index;
            TagViewModel child;

            if (item.Children == null)
            {
                return;
            }
            for (index = 0; index < item.Children.Count; ++index)
            {
                child = item.Children[index];
                if (child == null)
                {
                    continue;
                }
                UnregisterItemHandlers(child);
                ReleaseChildren(child);
            }
        }

        /// <summary>
        /// Recursive search by name, returning the first match or null. A tag matches when tagName
        /// starts with its name. A vector matches on its exact name; otherwise each element is
        /// searched with the full name. A manager matches on its exact name; otherwise each child
        /// is searched with the text after the first dot.
        /// </summary>
        public object GetSelectedItem(string tagName, object oTagObject)
        {
            object selected;
            selected = null;
            if (oTagObject is ITag)
            {
                if (tagName.StartsWith(((ITypeString)oTagObject).AtomicName))
                {
                    selected = oTagObject;
                }
            }
            else
            {
                if (oTagObject is AbstractVector)
                {
                    if (((ITypeString)oTagObject).AtomicName == tagName)
                    {
                        return oTagObject;
                    }
                    ((AbstractVector)oTagObject).Reset();
                    while (((AbstractVector)oTagObject).MoveNext())
                    {
                        object element;
                        element = ((AbstractVector)oTagObject).Current;
                        selected = GetSelectedItem(tagName, element);
                        if (selected != null)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    if (oTagObject is TagManager)
                    {
                        if (((ITypeString)oTagObject).AtomicName == tagName)
                        {
                            selected = oTagObject;
                        }
                        else
                        {
                            IEnumerator<object> tags;
                            tags = ((TagManager)oTagObject).Tags.GetEnumerator();
                            try
                            {
                                while (tags.MoveNext())
                                {
                                    object tag;
                                    tag = tags.Current;
                                    // IndexOf returns -1 when there is no dot, so Remove(0, 0)
                                    // keeps the name whole; "Top.Arr" becomes "Arr".
                                    selected = GetSelectedItem(tagName.Remove(0, tagName.IndexOf(".") + 1), tag);
                                    if (selected is ITag)
                                    {
                                        string path;
                                        // The tag's full name is expected to contain a '/'; the
                                        // part after it must equal or end with tagName. For
                                        // example "X/Top.Arr" gives "Top.Arr", which matches
                                        // "Top.Arr" and also "Arr".
                                        path = ((ITag)selected).Name.ValueString.Split('/')[1];
                                        if (!path.Equals(tagName) && !path.EndsWith(tagName))
                                        {
                                            selected = null;
                                        }
                                    }
                                    if (selected != null)
                                    {
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                // The finally block disposes the enumerator even when a recursive
                                // call throws.
                                if (tags != null) tags.Dispose();
                            }
                        }
                    }
                }
            }

            return selected;
        }

        /// <summary>
        /// Hidden from the property grid; returns an empty string when TagObject is not an
        /// ITypeString.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual string PGName
        {
            get
            {
                ITypeString typeString;
                typeString = TagObject as ITypeString;
                if (typeString == null)
                {
                    return "";
                }
                return typeString.AtomicName;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// The _disposed flag makes repeat calls do nothing. Tree teardown matches
        /// UpdateComboViewItems, and clearing the event drops all subscribers so none is called
        /// after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (root != null)
                    {
                        ReleaseChildren(root);
                        if (propertyChangedHandler != null)
                        {
                            root.UnregisterOnPropertyChanged(propertyChangedHandler);
                        }
                        root.UnregisterOnItemExpanded(new RoutedEventHandler(OnItemExpandedOrCollapsed));
                        root.UnregisterOnItemCollapsed(new RoutedEventHandler(OnItemExpandedOrCollapsed));
                        root.Dispose();
                        root = null;
                    }
                    if (UpdatePropertyEvent != null)
                    {
                        UpdatePropertyEvent = null;
                    }
                }
                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
