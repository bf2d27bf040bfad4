/*
 * Extends ObservableCollection with its own CollectionChanged handler list and with special
 * handling for the WPF collection views bound to it. Subscribers reach _collectionChanged through
 * the overridden event. Single-item changes flow through the base methods into
 * OnCollectionChanged. AddRange, RemoveRange and SetCollection change the items quietly and then
 * call OnCollectionChangedMultiItem, which refreshes view subscribers and passes the arguments to
 * other handlers. Most mutators first raise PropertyChanging through NotifyChanging, and several
 * end with CommitListCollctionViewEditing, which commits a view's pending item edit.
 */
using Kernel.Collections;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Data;

namespace WPFHelpers.Collections
{
    public partial class PHIObservableCollectionWpf<T> :
        ObservableCollection<T>, ICloneable, INotifyPropertyChanging
    {
        /// <summary>
        /// While true, OnCollectionChanged returns at once, so the per-item events raised by
        /// base.Add are dropped. Only AddRange and SetCollection set it, and
        /// OnCollectionChangedMultiItem ignores it.
        /// </summary>
        private bool suppressOnChanged;
        /// <summary>
        /// Backing list for the overridden CollectionChanged event, so every subscriber lands here,
        /// including views bound to the collection; both notification paths and the commit helper
        /// walk it.
        /// </summary>
        private NotifyCollectionChangedEventHandler _collectionChanged;
        private PropertyChangingEventHandler _propertyChanging;

        /// <summary>
        /// Handlers are not called here: the loop only looks for ListCollectionView targets that
        /// have an item edit pending, commits that edit and refreshes the view.
        /// </summary>
        public void CommitListCollctionViewEditing()
        {
            NotifyCollectionChangedEventHandler handler = _collectionChanged;
            if (handler != null)
            {
                Delegate[] InvocationList = handler.GetInvocationList();
                for (int x = 0; x < InvocationList.Length; ++x)
                {
                    NotifyCollectionChangedEventHandler eventHandler =
                        (NotifyCollectionChangedEventHandler)
                        InvocationList[x];

                    if (eventHandler.Target is ListCollectionView)
                    {
                        // A view in the middle of AddNew is skipped, so its pending new item is
                        // neither committed nor refreshed.
                        if (((ListCollectionView)eventHandler.Target).IsAddingNew)
                        {
                            continue;
                        }
                        else if (((ListCollectionView)eventHandler.Target).IsEditingItem)
                        {
                            ((ListCollectionView)eventHandler.Target).CommitEdit();
                            ((ListCollectionView)eventHandler.Target).Refresh();
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Can be called by property setters of derived types to raise the System.Collections.ObjectModel.ObservableCollection{T}.CollectionChanged event.
        /// </summary>
        /// <param name="e">The details of the change.</param>
        protected void OnCollectionChangedMultiItem(NotifyCollectionChangedEventArgs e)
        {
            NotifyCollectionChangedEventHandler handler = _collectionChanged;
            if (handler != null)
            {
                // The loop walks a snapshot array, so handlers added or removed while it runs do
                // not change this pass.
                Delegate[] InvocationList = handler.GetInvocationList();
                for (int x = 0; x < InvocationList.Length; ++x)
                {
                    NotifyCollectionChangedEventHandler eventHandler =
                        (NotifyCollectionChangedEventHandler)
                        InvocationList[x];

                    // ListCollectionView must be tested before CollectionView because it derives
                    // from it. Views are refreshed instead of being handed e, because WPF
                    // collection views do not accept multi-item change arguments. Every other
                    // handler receives e unchanged.
                    switch (eventHandler.Target)
                    {
                        case ListCollectionView t:
                            if (t.IsAddingNew)
                            {
                                // A view busy with AddNew gets neither a refresh nor the event.
                                continue;
                            }
                            else if (((ListCollectionView)eventHandler.Target).IsEditingItem)
                            {
                                ((ListCollectionView)eventHandler.Target).CommitEdit();

                            }
                            ((ListCollectionView)eventHandler.Target).Refresh();
                            break;
                        case CollectionView t:
                            t.Refresh();
                            break;
                        default:
                            eventHandler(this, e);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Can be called by property setters of derived types to raise the System.Collections.ObjectModel.ObservableCollection{T}.CollectionChanged event.
        /// </summary>
        /// <param name="e">The details of the change.</param>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                if (suppressOnChanged)
                    return;
                // The base call runs first, then each handler stored in _collectionChanged is
                // invoked directly with the same arguments.
                base.OnCollectionChanged(e);
                if (_collectionChanged != null)
                    _collectionChanged(this, e);
            }
            catch
            {
            }
        }

        public PHIObservableCollectionWpf()
            : base()
        {

        }

        public PHIObservableCollectionWpf(ICollection<T> list)
            : base(list)
        {
            
        }

        /// <summary>
        /// This hides Collection&lt;T&gt;.Add rather than overriding it, so a call made through
        /// Collection&lt;T&gt;, IList&lt;T&gt; or ICollection&lt;T&gt; reaches base.Add and raises
        /// no PropertyChanging. The same holds for Insert, Remove, RemoveAt and Clear.
        /// </summary>
        public void Add(T item)
        {
            // The index passed is the slot the new item will take: with three items it is 3.
            NotifyChanging("Add", Count);
            base.Add(item);
            CommitListCollctionViewEditing();
        }

        public void Insert(int index, T item)
        {
            NotifyChanging("Insert", index);
            // Writing to Items skips InsertItem, so the base raises no CollectionChanged and no
            // Count change here; the only CollectionChanged is the custom one built below. Unlike
            // Add, pending view edits are not committed.
            Items.Insert(index, item);
            NotifyCollectionChangedEventArgs e = new PHINotifyCollectionChangedEventArgs(
                NotifyCollectionChangedAction.Add, item, "Insert", item, index);
            OnCollectionChanged(e);
        }

        public void AddRange(IList<T> collection)
        {
            // OC deficiency: No AddRange method. ^o)
            NotifyChanging("AddRange");
            // Each base.Add still goes through InsertItem, but its CollectionChanged is dropped by
            // the flag, leaving one combined event after the loop.
            suppressOnChanged = true;
            foreach (T item in collection)
            {
                base.Add(item);
            }
            suppressOnChanged = false;
            // The arguments carry a copy of the input list and no starting index. An empty input
            // still raises an Add with an empty list.
            OnCollectionChangedMultiItem(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Add, collection.ToList()));
        }

        /// <summary>
        /// No suppression is applied, so each removal and each addition raises its own
        /// CollectionChanged. A removal item that isn't present is skipped by base.Remove.
        /// </summary>
        public void AddRemoveRange(IList<T> removeCollection, IList<T> addCollection)
        {
            // OC deficiency: No AddRange method. ^o)
            NotifyChanging("AddRemoveRange");
            foreach (T item in removeCollection)
            {
                base.Remove(item);
            }
            foreach (T item in addCollection)
            {
                base.Add(item);
            }
        }

        public new bool Remove(T item)
        {
            bool removed = false;
            try
            {
                // For an item that isn't in the collection, IndexOf gives -1 and PropertyChanging
                // is still raised with that index.
                NotifyChanging("Remove", IndexOf(item));
                // Any exception thrown while notifying or removing makes the method return false.
                removed = base.Remove(item);
                CommitListCollctionViewEditing();
            }
            catch (Exception)
            {
                return false;
            }
            return removed;
        }

        public new void RemoveAt(int index)
        {
            // An index outside 0..Count-1 does nothing and raises nothing.
            if (index > -1 && index < Count)
            {
                NotifyChanging("RemoveAt", index);
                base.RemoveAt(index);
                CommitListCollctionViewEditing();
            }
        }

        public void RemoveRange(IList<T> collection)
        {

            NotifyChanging("RemoveRange");
            foreach (T item in collection)
            {
                // Removing through Items bypasses RemoveItem, so no per-item events are raised.
                // The Remove event below lists every entry of the input, including any that were
                // not found.
                Items.Remove(item);
            }
            OnCollectionChangedMultiItem(
                new NotifyCollectionChangedEventArgs(
                    NotifyCollectionChangedAction.Remove, collection.ToList()));
            CommitListCollctionViewEditing();
        }

        public new void Clear()
        {
            // On an empty collection nothing is cleared or announced, but pending view edits are
            // still committed.
            if (Items.Count > 0)
            {
                base.Clear();
                // PropertyChanging for Count is raised after the items are already gone.
                NotifyChanging("Count");
            }
            CommitListCollctionViewEditing();
        }

        /// <summary>
        /// This method does not raise the PropertyChanging event and does not commit pending view edits.
        /// </summary>
        /// <param name="index">The index of the item to remove.</param>
        public void OnlyRemove(int index)
        {
            if (index > -1 && index < Count)
            {
                // base.RemoveAt still raises CollectionChanged through RemoveItem.
                base.RemoveAt(index);
            }
        }

        /// <summary>
        /// Determines whether an element is in the System.Collections.ObjectModel.Collection{T}.
        /// </summary>
        /// <param name="item">The object to locate in the System.Collections.ObjectModel.Collection{T}.
        /// The value can be null for reference types.</param>
        public bool Contains(IComparable item)
        {
            IEnumerator<T> iEnum = Items.GetEnumerator();
            bool disposing = false;
            T Item;
            try
            {
                while (iEnum.MoveNext())
                {
                    Item = iEnum.Current;
                    // A null argument never matches, so the scan returns false.
                    if (item != null &&
                       item.CompareTo(Item) == 0)
                    {
                        disposing = true;
                        break;
                    }
                }
                return disposing;
            }
            finally
            {
                if (iEnum != null) iEnum.Dispose();
            }
        }

        public void SetCollection(Collection<T> collection)
        {
            // This clear runs before suppression, so it raises its own Reset event, and it also
            // runs when collection is null. Passing the collection itself empties it first, so the
            // loop finds nothing and the result is empty.
            base.Clear();
            suppressOnChanged = true;

            if (collection != null)
            {
                foreach (T item in collection)
                {
                    // Items that implement ICloneable are cloned, and anything else is copied
                    // as it is.
                    if (item is ICloneable)
                    {
                        // The clone is cast back to T, so a Clone that returns another type throws
                        // here.
                        base.Add((T)((ICloneable)item).Clone());
                    }
                    else
                    {
                        base.Add(item);
                    }
                }
            }
            suppressOnChanged = false;
            if (collection != null)
            {
                // The arguments list the items that were actually added, clones included. A
                // null source leaves the collection empty and raises no Add event.
                OnCollectionChangedMultiItem(
                    new NotifyCollectionChangedEventArgs(
                        NotifyCollectionChangedAction.Add, Items.ToList()));
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Subscribers, including views that bind through INotifyCollectionChanged, are stored in
        /// _collectionChanged, which every notification path here reads.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler CollectionChanged = _collectionChanged;
                NotifyCollectionChangedEventHandler load;
                do
                {
                    load = CollectionChanged;
                    NotifyCollectionChangedEventHandler replacementEventHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(load, value);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // load; if another thread changed it first, the newer value comes back and the
                    // loop retries with it.
                    CollectionChanged = Interlocked.CompareExchange(ref _collectionChanged, replacementEventHandler, load);
                }
                while (CollectionChanged != load);
            }
            remove
            {
                NotifyCollectionChangedEventHandler CollectionChanged = _collectionChanged;
                NotifyCollectionChangedEventHandler load;
                do
                {
                    load = CollectionChanged;
                    // Removing a handler that isn't registered gives back the same list, so the
                    // exchange stores an unchanged value.
                    NotifyCollectionChangedEventHandler replacementEventHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(load, value);
                    CollectionChanged = Interlocked.CompareExchange(ref _collectionChanged, replacementEventHandler, load);
                }
                while (CollectionChanged != load);
            }
        }

        public bool IsOnCollectionChangedRegistered(NotifyCollectionChangedEventHandler prospectiveHandler)
        {
            // Take a snapshot of the event invocation list
            if (_collectionChanged == null)
                return false;

            Delegate[] delListeners = _collectionChanged.GetInvocationList();
            int Index = 0;
            do
            {
                // Only method names are compared, so a handler with the same method name on any
                // other target or type counts as registered. The do-while is safe because a
                // non-null delegate has at least one entry in its invocation list.
                if (delListeners[Index].Method.Name == prospectiveHandler.Method.Name)
                {
                    return true;
                }
                Index++;
            }
            while (Index < delListeners.Length);
            return false;
        }

        /// <summary>
        /// Implements INotifyPropertyChanging with the same lock-free retry loops that
        /// CollectionChanged uses.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler PropertyChanging = _propertyChanging;
                PropertyChangingEventHandler load;
                do
                {
                    load = PropertyChanging;
                    PropertyChangingEventHandler replacementEventHandler = (PropertyChangingEventHandler) Delegate.Combine(load, value);
                    PropertyChanging = Interlocked.CompareExchange(ref _propertyChanging, replacementEventHandler, load);
                }
                while (PropertyChanging != load);
            }
            remove
            {
                PropertyChangingEventHandler PropertyChanging = _propertyChanging;
                PropertyChangingEventHandler load;
                do
                {
                    load = PropertyChanging;
                    PropertyChangingEventHandler replacementEventHandler = (PropertyChangingEventHandler) Delegate.Remove(load, value);
                    PropertyChanging = Interlocked.CompareExchange(ref _propertyChanging, replacementEventHandler, load);
                }
                while (PropertyChanging != load);
            }
        }

        protected void NotifyChanging(string propertyName)
        {
            // Used for whole-collection changes and raises plain PropertyChangingEventArgs with no
            // index.
            if (_propertyChanging != null)
                _propertyChanging(this, new PropertyChangingEventArgs(propertyName));
        }

        protected void NotifyChanging(string propertyName, int itemIndex)
        {
            // The index-carrying arguments are built even when nobody is subscribed.
            PropertyChangingEventArgs e = new PHINotifyCollectionChangingEventArgs(propertyName, itemIndex);
            if (_propertyChanging != null)
                _propertyChanging(this, e);
        }

        /// <summary>
        /// Registers a handler on the `PropertyChanging` event, removing earlier
        /// registrations of the same method and target first.
        /// </summary>
        /// <param name="handler">The event handler to register.</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging != null)
            {
                // Earlier registrations of the same method and target are removed first, so a handler is
                // never registered twice.
                UnregisterOnPropertyChanging(handler);
            }
            PropertyChanging += handler;
        }

        /// <summary>
        /// Removes every registration of the handler's method and target from the `PropertyChanging` event.
        /// </summary>
        /// <param name="handler">The event handler to remove.</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (_propertyChanging == null)
            {
                return;
            }

            // The loop walks a snapshot array, so unsubscribing inside it does not disturb the
            // iteration.
            Delegate[] delListeners = _propertyChanging.GetInvocationList();
            for (int x = 0; x < delListeners.Length; ++x)
            {
                Delegate leResult = delListeners[x];
                // Handlers are compared by method and by target, so only registrations of this
                // method from the same instance are removed.
                if (((PropertyChangingEventHandler)leResult).Method == handler.Method &&
                    leResult.Target == handler.Target)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)leResult;
                }
            }
        }

        /// <summary>
        /// Checks to see if a handler with the same method name has already registered on
        /// the `PropertyChanging` event.
        /// </summary>
        /// <param name="prospectiveHandler">The event handler to be tested.</param>
        /// <returns>True if such a handler is registered.</returns>
        public bool IsPropertyChangingRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (_propertyChanging == null)
            {
                return false;
            }

            Delegate[] delListeners = _propertyChanging.GetInvocationList();
            int Index = 0;
            do
            {
                // Unlike UnregisterOnPropertyChanging, the target is ignored here.
                if (((PropertyChangingEventHandler)
                     (delListeners[Index])).Method.Name
                    == prospectiveHandler.Method.Name)
                {
                    return true;
                }
                Index++;
            }
            while (Index < delListeners.Length);
            return false;
        }

        public object Clone()
        {
            // The runtime type must have a public parameterless constructor, otherwise
            // CreateInstance throws. The new instance starts without this instance's handlers.
            PHIObservableCollectionWpf<T> collection =
                (PHIObservableCollectionWpf<T>)Activator.CreateInstance(GetType());
            // Items that implement ICloneable are cloned, and all others are shared with the
            // source.
            collection.SetCollection(this);
            return collection;
        }

        public T Find(Predicate<T> match)
        {
            // The search runs over a copy of the items and returns the first match, or default(T)
            // if nothing matches.
            return Items.ToList<T>().Find(match);
        }
    }
}
