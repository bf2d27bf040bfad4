/*
 * Builds and maintains a lazily filled tree of TagViewModel nodes that mirrors a tag object, and
 * lets listeners subscribe to property updates. UpdateComboViewItems tears down any earlier tree
 * and creates a root, giving it a placeholder child when there are items to show so that it can be
 * expanded. Expanding or collapsing a node calls OnProcureTag, which looks up the tag behind that
 * node and fills its children through PopulateTag and makeUDT. Each new child is wired to the same
 * expand, collapse and property-changed handlers, and the Clean and Restore helpers remove or
 * re-add those subscriptions across a subtree. The root field and the stored property-changed
 * handler are shared by all of these steps and by Dispose, which unhooks the tree the same way
 * before releasing it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Editors;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

namespace TagsEditor.PropertyObjects
{
    public abstract class TProperty : AbstractPropertyContainer, IReferencedObject, IPropertyGridHelper
    {
        public const string DISPOSE_THREAD_NAME = "DisposeUnselectedProperties";

        public delegate void UpdatePropertyDelegate(TProperty tProp);
        /// <summary>
        /// Raised through OnUpdateProperty and cleared to null in Dispose.
        /// </summary>
        public event UpdatePropertyDelegate UpdatePropertyEvent;

        /// <summary>
        /// Handler passed to UpdateComboViewItems. It is kept so it can be detached from the old
        /// tree and attached to nodes that are created later, when they are expanded.
        /// </summary>
        PropertyChangedEventHandler _propChangedHandler;

        /// <summary>
        /// Root of the current tree. It is null before the first UpdateComboViewItems call and
        /// after Dispose.
        /// </summary>
        protected TagViewModel root;

        /// <summary>
        /// Read again on every expansion to resolve nodes, and read by PGName for the display name.
        /// </summary>
        public abstract object TagObject
        {
            get;
        }

        public abstract EditorReference GetEditorReference();

        /// <summary>
        /// Does nothing when no handler is subscribed. The property passed in is handed on as
        /// given, so it need not be this instance.
        /// </summary>
        protected void OnUpdateProperty(TProperty tProp)
        {
            if (UpdatePropertyEvent != null)
            {
                UpdatePropertyEvent(tProp);
            }
        }

        /// <summary>
        /// Any earlier handler with the same method and target is removed first, so registering
        /// twice never leaves duplicate calls.
        /// </summary>
        public virtual void RegisterOnUpdateProperty(UpdatePropertyDelegate handler)
        {
            if (UpdatePropertyEvent != null)
            {
                UnregisterOnUpdateProperty(handler);
            }

            UpdatePropertyEvent += handler;
        }

        public virtual void UnregisterOnUpdateProperty(UpdatePropertyDelegate handler)
        {
            if (UpdatePropertyEvent != null)
            {
                // The invocation list is a snapshot array, so removing delegates from the event
                // inside the loop does not change the array being walked.
                Delegate[] delegates = UpdatePropertyEvent.GetInvocationList();

                for (int i = 0; i < delegates.Length; i++)
                {
                    Delegate d = delegates[i];


                    // Matches by method and target, so only the handler bound to the same
                    // instance as the one passed in is removed.
                    if (d.Method == handler.Method && d.Target == handler.Target)
                    {
                        UpdatePropertyEvent -= ((TProperty.UpdatePropertyDelegate)d);
                    }
                }
            }
        }

        public virtual void copiaDados(TProperty tProp)
        {
        }

        #region Make TagViewModel

        /// <summary>
        /// Returns the new root. For example, a vector with three elements gives a root with one
        /// placeholder child, while an empty vector gives a root with no children.
        /// </summary>
        public TagViewModel UpdateComboViewItems(object oTagObject, PropertyChangedEventHandler oPropChangedHandler)
        {

            // The descendants are unhooked first, then the root's own handlers, and then the root
            // is disposed, so the discarded tree no longer calls back into this object.
            if (root != null)
            {
                CleanTreeViewRecursively(root);

                if (_propChangedHandler != null)
                    root.UnregisterOnPropertyChanged(_propChangedHandler);

                root.UnregisterOnItemExpanded(this.OnProcureTag);

                root.UnregisterOnItemCollapsed(this.OnProcureTag);

                root.Dispose();
                root = null;
            }

            // Stored before any node is created, because makeUDT and RestoreTreeViewRecursively
            // attach this same handler to every child.
            _propChangedHandler = oPropChangedHandler;

            /*
             *  Create a TagViewModel(ATOMIZED NAME)
             */
            root = new TagViewModel(((ITypeString)oTagObject).AtomicName);

            //Treat the OnExpanded and OnCollapsed events
            root.RegisterOnItemExpanded(this.OnProcureTag);

            root.RegisterOnItemCollapsed(this.OnProcureTag);

            // A plain tag has nothing to expand, so the root is returned without a placeholder and
            // before the property-changed handler is attached to it.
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
                    //Dummy child to keep the root box coming with a (+) sign so that we can treat on expansion
                    root.Children.Add(new TagViewModel(""));
                }
            }
            else if (oTagObject is TagManager)
            {
                root.ItemType = EnumTagViewModelType.DataType;

                // A TagManager counts as non-empty when its Tags list has at least one entry.
                if (((IList<object>)((TagManager)oTagObject).Tags).Count > 0 && root.Children != null)
                {
                    //Dummy child to keep the root box coming with a (+) sign so that we can treat on expansion
                    root.Children.Add(new TagViewModel(""));
                }
            }

            //Treat the property changed events
            root.RegisterOnPropertyChanged(_propChangedHandler);

            return root;
        }



        /// <summary>
        /// Expands tag items of TreeView with child items
        /// </summary>
        private void OnProcureTag(object sender, System.Windows.RoutedEventArgs e)
        {
            // The sender is the node that raised the event; any other sender is ignored.
            TagViewModel tagItem = sender as TagViewModel;

            if (tagItem == null)
                return;

            // A node expanded before is not rebuilt: the same handler runs on collapse too, and
            // here it only renews the subscriptions of the node's descendants.
            if (tagItem.AlreadyUpdated)
            {
                CleanTreeViewRecursively(tagItem);
                RestoreTreeViewRecursively(tagItem);
                return;
            }

            // Walks up to the top of the parent chain. That top manager is only used to decide
            // whether the tag sits inside a type registered in TagManager.UDTs.
            TagManager parent = ((ITypeString)TagObject).GetParent();

            //find hierarchy tops

            while (parent.Parent != null)
            {
                parent = parent.Parent;
            }

            #region Update Tree

            //clear item to update
            tagItem.ClearAllChildren(false);

            // The root node is filled straight from TagObject, with no search.
            if (tagItem.Parent == null)
            {
                //tagItem is top level (MAIN node)
                PopulateTag(ref tagItem, TagObject);
                return;
            }

            bool isUdt = TagManager.UDTs.ContainsValue(parent);

            //find a tag
            string str = "@" + tagItem.DisplayName.Replace("@", "");
            GeneralTagEnumerator Search;

            // Inside a UDT the search is scoped to TagObject's direct parent; otherwise the search
            // is not given a parent.
            if (isUdt)
                Search = new GeneralTagEnumerator(str, ((ITypeString)TagObject).GetParent(), (Dictionary<string, string>)null);
            else
                Search = new GeneralTagEnumerator(str, (Dictionary<string, string>)null);

            //clear item to update
            tagItem.ClearAllChildren(false);

            // The node is filled from the found object only when the first search result has no
            // error and the object is usable. A TagManager whose type string differs from the
            // node's DataTypeName, or an AbstractTag whose value string equals the literal
            // "?????", falls back to PopulateDataType.
            if (Search.MoveNext() && Search.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
            {
                object result = Search.FindTag(Search.Current, isUdt);

                if (result is TagManager && tagItem.DataTypeName != ((TagManager)result).StringType)
                {
                    PopulateDataType(TagObject, tagItem);
                }
                else if (result is AbstractTag && ((AbstractTag)result).Value.ValueString == "?????")
                {
                    PopulateDataType(TagObject, tagItem);
                }
                else
                {
                    PopulateTag(ref tagItem, result);
                }
            }
            else
            {
                // A search with no result or with an error also falls back to building the
                // children from TagObject.
                PopulateDataType(TagObject, tagItem);
            }

            Search.Dispose();

            #endregion Update Tree
        }

        #region Vector and UDT Update

        /// <summary>
        /// Only acts when obj is a vector or TagManager. A DataType node gets the members of a
        /// fresh instance created from its type name, and a Vector node gets the elements of the
        /// item named by its DisplayName under obj. Any other node is left with no children, since
        /// its children were already cleared.
        /// </summary>
        private void PopulateDataType(object obj, TagViewModel tag)
        {

            if (obj is AbstractVector || obj is TagManager)
            {
                if (tag.ItemType == EnumTagViewModelType.DataType)
                {
                    object created = TagFactory.CreateTag(tag.DataTypeName);
                    PopulateTag(ref tag, created);
                }
                else if (tag.ItemType == EnumTagViewModelType.Vector)
                {
                    object child = GetSelectedItem(tag.DisplayName, obj);
                    PopulateTag(ref tag, child);
                }
            }
        }

        /// <summary>
        /// A plain tag adds no children. Vectors and TagManagers add one node per element or entry,
        /// each built by makeUDT.
        /// </summary>
        private void PopulateTag(ref TagViewModel tag, object obj)
        {
            if (obj is ITag)
            {
                return;
            }

            if (obj is AbstractVector)
            {
                ((AbstractVector)obj).Reset();
                List<TagViewModel> _childsList = new List<TagViewModel>();

                while (((AbstractVector)obj).MoveNext())
                {
                    object current = ((AbstractVector)obj).Current;

                    if (tag.Children != null)
                        _childsList.Add(makeUDT(current, tag));
                }

                tag.Children.AddRange(_childsList);
                return;
            }

            if (obj is TagManager && tag.Children != null)
            {
                List<TagViewModel> _childs = new List<TagViewModel>();

                foreach (object enTag in ((IList<object>)((TagManager)obj).Tags))
                {
                    _childs.Add(makeUDT(enTag, tag));
                }

                tag.Children.AddRange(_childs);
            }
        }

        /// <summary>
        /// Creates the child node for one element, named by its AtomicName and linked to
        /// parentItem.
        /// </summary>
        private TagViewModel makeUDT(object item, TagViewModel parentItem)
        {
            object selectedItem;
            TagViewModel tagViewModel;
            
            // A TagManager keeps its own StringType as the node's type; items that are neither a
            // manager nor a vector get an empty type string.
            if (item is TagManager)
                tagViewModel = new TagViewModel(((ITypeString)item).AtomicName, parentItem, (item as TagManager).StringType);

            else if (item is AbstractVector)
            {
                // Vector elements take their type string from the item found by the dotted path
                // under TagObject, or from the vector itself when nothing is found.
                selectedItem = GetSelectedItem(parentItem.Name + "." + ((ITypeString)item).AtomicName, TagObject);
                tagViewModel = new TagViewModel(((ITypeString)item).AtomicName, parentItem, ((ITypeString)(selectedItem ?? item)).StringType);
            }

            else
                tagViewModel = new TagViewModel(((ITypeString)item).AtomicName, parentItem, "");

            // Non-empty vectors and managers get a placeholder child so the node shows an expand
            // sign before its real children are loaded.
            if (item is AbstractVector)
            {
                tagViewModel.ItemType = EnumTagViewModelType.Vector;

                if (((AbstractVector)item).Count > 0 && tagViewModel.Children != null)
                    tagViewModel.Children.Add(new TagViewModel(""));
            }
            else if (item is TagManager)
            {
                tagViewModel.ItemType = EnumTagViewModelType.DataType;

                if (((IList<object>)((TagManager)item).Tags).Count > 0 && tagViewModel.Children != null)
                    tagViewModel.Children.Add(new TagViewModel(""));
            }

            // Only nodes with a placeholder get the expand and collapse handlers, while every node
            // gets the property-changed handler.
            if (tagViewModel.Children != null && tagViewModel.Children.Count > 0)
            {
                tagViewModel.RegisterOnItemExpanded(this.OnProcureTag);

                tagViewModel.RegisterOnItemCollapsed(this.OnProcureTag);
            }

            tagViewModel.RegisterOnPropertyChanged(_propChangedHandler);

            return tagViewModel;
        }

        #endregion Vector and UDT Update

        #region Clean TreeView

        /// <summary>
        /// Unsubscribe to events
        /// </summary>
        private void CleanTreeView(TagViewModel oViewModel)
        {

            oViewModel.UnregisterOnItemExpanded(this.OnProcureTag);

            oViewModel.UnregisterOnItemCollapsed(this.OnProcureTag);

            // The property-changed handler is only removed when one was stored.
            if (_propChangedHandler != null)
                oViewModel.UnregisterOnPropertyChanged(_propChangedHandler);
        }

        /// <summary>
        /// Depth-first over the descendants only; the node passed in keeps its subscriptions, so
        /// callers unhook it separately.
        /// </summary>
        private void CleanTreeViewRecursively(TagViewModel viewModel)
        {
            if (viewModel.Children == null)
            {
                return;
            }

            for (int i = 0; i < viewModel.Children.Count; i++)
            {
                TagViewModel tagViewModel = viewModel.Children[i];
                if (tagViewModel != null)
                {
                    CleanTreeView(tagViewModel);
                    CleanTreeViewRecursively(tagViewModel);
                }
            }
        }

        /// <summary>
        /// Mirrors CleanTreeViewRecursively: expand and collapse handlers go back only on
        /// descendants that have children, and the property-changed handler goes back on all of
        /// them.
        /// </summary>
        private void RestoreTreeViewRecursively(TagViewModel viewModel)
        {
            if (viewModel.Children == null)
            {
                return;
            }

            for (int i = 0; i < viewModel.Children.Count; i++)
            {
                TagViewModel tagViewModel = viewModel.Children[i];
                if (tagViewModel != null)
                {
                    if (tagViewModel.Children != null && tagViewModel.Children.Count > 0)
                    {
                        tagViewModel.RegisterOnItemExpanded(this.OnProcureTag);

                        tagViewModel.RegisterOnItemCollapsed(this.OnProcureTag);
                    }

                    tagViewModel.RegisterOnPropertyChanged(_propChangedHandler);
                    RestoreTreeViewRecursively(tagViewModel);
                }
            }
        }

        #endregion Clean TreeView

        #endregion Make TagViewModel

        /// <summary>
        /// Depth-first search returning the first match, or null.
        /// </summary>
        public object GetSelectedItem(String tagName, object oTagObject)
        {
            object result = null;

            // Plain tags match by prefix: an AtomicName of "Speed" matches both "Speed" and
            // "SpeedMax".
            if (oTagObject is ITag && tagName.StartsWith((oTagObject as ITypeString).AtomicName))
            {
                return oTagObject;
            }

            // A vector matches by exact AtomicName; otherwise its elements are searched in order.
            if ((oTagObject as AbstractVector) != null)
            {
                if (((ITypeString)oTagObject).AtomicName == tagName)
                    return oTagObject;

                AbstractVector av = oTagObject as AbstractVector;

                av.Reset();

                while (av.MoveNext())
                {
                    object o = av.Current;
                    if ((result = GetSelectedItem(tagName, o)) != null)
                        break;
                }
            }
            else if (oTagObject is TagManager)
            {
                if (((ITypeString)oTagObject).AtomicName == tagName)
                    return oTagObject;

                foreach (object o in ((IList<object>)((TagManager)oTagObject).Tags))
                {
                    // The first dotted segment is stripped before searching each entry, so
                    // "Pump.Motor.Speed" becomes "Motor.Speed". A name with no dot is passed on
                    // unchanged, since IndexOf returns -1 and Remove(0, 0) removes nothing.
                    result = GetSelectedItem(tagName.Remove(0, tagName.IndexOf(".") + 1), o);

                    if ((result as ITag) != null)
                    {
                        // Expects the tag's name string to contain at least one '/'. The part
                        // after the first '/' must equal, or end with, the unstripped tagName;
                        // otherwise the tag is rejected and the search moves on.
                        string subDev = (result as ITag).Name.ValueString.Split(new char[] { '/' })[1];

                        if (subDev.Equals(tagName) == false && subDev.EndsWith(tagName) == false)
                            result = null;
                    }

                    if (result != null)
                        break;
                }
            }

            return result;
        }

        [Browsable(false)]
        public virtual string PGName
        {
            // Shows the tag's AtomicName, or an empty string when TagObject has no type string.
            get
            {
                ITypeString tag = TagObject as ITypeString;

                if (tag != null)
                    return tag.AtomicName;
                else
                    return "";
            }
        }

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            // Runs only while _disposed is false. Managed teardown happens only when disposing is
            // true, and base.Dispose is called in both cases.
            if (!_disposed)
            {
                if (disposing)
                {
                    #region Clean TreeView

                    if (root != null)
                    {
                        CleanTreeViewRecursively(root);

                        if (_propChangedHandler != null)
                            root.UnregisterOnPropertyChanged(_propChangedHandler);

                        root.UnregisterOnItemExpanded(this.OnProcureTag);

                        root.UnregisterOnItemCollapsed(this.OnProcureTag);

                        root.Dispose();
                        root = null;
                    }

                    #endregion Clean TreeView

                    // Drops every UpdatePropertyEvent subscriber, so handlers registered earlier
                    // are no longer kept alive by this object.
                    UpdatePropertyEvent = null;
                }

                base.Dispose(disposing);
            }
        }

        #endregion
    }
}
