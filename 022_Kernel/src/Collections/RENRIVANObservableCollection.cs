using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace Kernel.Collections
{
    public partial class PHIObservableCollection<T> : ObservableCollection<T>, ICloneable, INotifyPropertyChanging
    {

        private bool DontNotifyCollectionChanged = false;

        public void CommitListCollctionViewEditing()
        {
        }

        /// <summary>
        /// Subscribers of the collection changed event.
        /// </summary>
        private NotifyCollectionChangedEventHandler m_notifyCollectionChangedEventHandler= null;



        /// <summary>
        /// Raise custom CollectionChanged event for multiple item. This is needed to make sure that DataGrid will
        /// update itself accordingly.
        /// </summary>
        /// <param name="e">NotifyCollectionChangedAction.Add/NotifyCollectionChangedAction.Remove action are
        /// supported.</param>
        protected void OnCollectionChangedMultiItem(NotifyCollectionChangedEventArgs e)
        {
            // This goes straight to the stored subscribers and does not check
            // DontNotifyCollectionChanged, so it still fires while per-item events are held back.
            // It calls each handler in turn, in the order they subscribed.
            var collectionChanged = m_notifyCollectionChangedEventHandler;

            if (collectionChanged != null)
            {
                Delegate[] delegateList = collectionChanged.GetInvocationList();
                for (int i = 0; i < delegateList.Length; i++)
                    ((NotifyCollectionChangedEventHandler)delegateList[i])(this, e);
            }
        }


        /// <summary>
        /// Subscribers added through the overridden CollectionChanged event are stored in
        /// m_notifyCollectionChangedEventHandler, so the second call is the one that reaches them.
        /// An exception from any handler stops the handlers after it and is not passed back to the
        /// caller.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // While the flag is set, single-item changes raise nothing, so a batch can end
                // with one multi-item event instead.
                if (!DontNotifyCollectionChanged)
                {
                    // raise OnCollectionChanged
                    base.OnCollectionChanged(e);

                    if (m_notifyCollectionChangedEventHandler != null)
                    {
                        m_notifyCollectionChangedEventHandler(this, e);
                    }
                }
            }
            catch
            {
            }
        }


        // **********************************************************************
        /// <summary>
        /// Default constructor
        /// </summary>
        public PHIObservableCollection()
            : base()
        {
        }

        // **********************************************************************
        /// <summary>
        /// Initializes a new instance of the PHIObservableCollection class that contains elements copied from the specified collection and has sufficient capacity to accommodate the number of elements copied.
        /// </summary>
        /// <param name="list">The collection whose elements are copied to the new list.</param>
        public PHIObservableCollection(ICollection<T> list)
            : base(list)
        {
        }


        #region Native collection class implementations

        // **********************************************************************
        /// <summary>
        /// Adds an item to the end of the List.
        /// </summary>
        /// <param name="item">The object to add to the end of the List.</param>
        public new void Add(T item)
        {
            NotifyChanging("Add", Count);
            base.Add(item);
            CommitListCollctionViewEditing();
        }

        // **********************************************************************
        /// <summary>
        /// Inserts an item to the List at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which item should be inserted.</param>
        /// <param name="item">The object to insert.</param>
        public new void Insert(int index, T item)
        {
            NotifyChanging("Insert", index);

            //Don't use base.Insert since it raises different event
            Items.Insert(index, item);

            List<T> addedlist = new List<T>();
            addedlist.Add(item);
            OnCollectionChanged(new PHINotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, "Insert", item, index));


        }


        public void AddRange(IList<T> collection)
        {
            int currentCount = Items.Count;
            NotifyChanging("AddRange");

            // The flag holds back one Add event per item. Subscribers then get a single Add event
            // that carries the whole list and no start index.
            DontNotifyCollectionChanged = true;
            foreach (T i in collection)
                base.Add(i);
            DontNotifyCollectionChanged = false;

            OnCollectionChangedMultiItem(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
                                                                              collection.ToList()));
        }

        public void AddRemoveRange(IList<T> removeCollection, IList<T> addCollection)
        {
            int currentCount = Items.Count;
            NotifyChanging("AddRemoveRange");

            // The flag is not set here, so every removal and every addition raises its own
            // CollectionChanged event. Only one PropertyChanging notice goes out for the whole
            // batch.
            foreach (T i in removeCollection)
                base.Remove(i);

            foreach (T i in addCollection)
                base.Add(i);
        }

        // **********************************************************************
        /// <summary>
        /// Removes the first occurrence of a specific object from the List.
        /// </summary>
        /// <param name="item">The object to remove from the List.The item can be null for reference types.</param>
        /// <returns>true if item is successfully removed; otherwise, false. This method also returns false if item was not found in the List.</returns>
        public new bool Remove(T item)
        {
            bool removed = false;
            try
            {
                // When the item is absent, IndexOf gives -1 and listeners are still told about a
                // removal at -1.
                NotifyChanging("Remove", IndexOf(item));

                removed = base.Remove(item);
                CommitListCollctionViewEditing();
            }
            catch (Exception)
            {
                // False also comes back when an exception was thrown.
                return false;
            }
            return removed;
        }

        // **********************************************************************
        /// <summary>
        /// Removes the element at the specified index of the List.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public new void RemoveAt(int index)
        {

            // A negative index or an index at or past Count is ignored without notice or
            // exception.
            if (index > -1)
            {
                if (index >= Count) return;

                NotifyChanging("RemoveAt", index);

                base.RemoveAt(index);
                CommitListCollctionViewEditing();
            }
        }

        public void RemoveRange(IList<T> collection)
        {
            NotifyChanging("RemoveRange");

            // Each pass removes the first equal item, and values that are not present are skipped.
            // The event still lists the whole input collection.
            foreach (T i in collection)
                Items.Remove(i);

            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, collection.ToList()));
            CommitListCollctionViewEditing();
        }


        // **********************************************************************
        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public new void Clear()
        {
            // Listeners see "Count" as the changing property name when the list is cleared.
            NotifyChanging("Count");
            base.Clear();
        }
        // **********************************************************************
        /// <summary>
        /// Removes the element at the specified index of the List, minus recording the changes.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        public void OnlyRemove(int index)
        {
            // No PropertyChanging notice is raised here, but the base still raises
            // CollectionChanged.
            base.RemoveAt(index);
        }
        // **********************************************************************
        /// <summary>
        /// Determines whether a value is in the List.
        /// </summary>
        /// <param name="item">The object to locate in the List.  The item can be null for reference types.</param>
        /// <returns>true if item is found in the List; otherwise, false.</returns>
        public bool Contains(IComparable item)
        {
            foreach (T element in Items)
            {
                // Each element must implement IComparable or the cast throws. A null item always
                // returns false.
                IComparable currentItem = (IComparable)element;

                if (item != null && item.CompareTo(currentItem) == 0)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion


        // **********************************************************************
        /// <summary>
        /// Clears and reset all the items in the collection.
        /// </summary>
        /// <param name="collection">The collection of items to copy to the current collection.</param>
        public void SetCollection(Collection<T> collection)
        {
            // The clear happens before the flag is set, so subscribers get a Reset event before
            // the single Add event.
            base.Clear();

            DontNotifyCollectionChanged = true;

            // ICloneable items are cloned. Any other item is copied as it is.
            foreach (T item in collection)
            {
                ICloneable cloneable = item as ICloneable;
                if (cloneable != null)
                    base.Add((T)cloneable.Clone());
                else
                    base.Add(item);
            }

            DontNotifyCollectionChanged = false;

            // The event lists the items that were actually added, clones included.
            OnCollectionChangedMultiItem(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, Items.ToList()));
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Keeps reference-based hashing from the base type.
            return base.GetHashCode();
        }



        #region INotifyCollectionChanged

        /// <summary>
        /// Occurs when the collection changes.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler;
                NotifyCollectionChangedEventHandler existingnotifyCollectionChangedEventHandler;

                // Lock-free update: if another thread replaced the handler field between the read
                // and the swap, the loop retries with the fresh value, so no subscription is lost.
                do
                {
                    existingnotifyCollectionChangedEventHandler = m_notifyCollectionChangedEventHandler;

                    notifyCollectionChangedEventHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(
                        existingnotifyCollectionChangedEventHandler, value);

                } while (
                    Interlocked.CompareExchange(ref m_notifyCollectionChangedEventHandler,
                                                notifyCollectionChangedEventHandler,
                                                existingnotifyCollectionChangedEventHandler) !=
                    existingnotifyCollectionChangedEventHandler);
            }

            remove
            {
                NotifyCollectionChangedEventHandler notifyCollectionChangedEventHandler;
                NotifyCollectionChangedEventHandler existingnotifyCollectionChangedEventHandler;

                // Same retry loop as add. Removing a handler that was never added leaves the list
                // unchanged.
                do
                {
                    existingnotifyCollectionChangedEventHandler = m_notifyCollectionChangedEventHandler;

                    notifyCollectionChangedEventHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(
                        existingnotifyCollectionChangedEventHandler, value);

                } while (
                    Interlocked.CompareExchange(ref m_notifyCollectionChangedEventHandler,
                                                notifyCollectionChangedEventHandler,
                                                existingnotifyCollectionChangedEventHandler) !=
                    existingnotifyCollectionChangedEventHandler);
            }
        }

        /// <summary>
        /// Checks whether a handler with the same method name is already registered on CollectionChanged.
        /// </summary>
        /// <param name="prospectiveHandler">The handler to look for.</param>
        /// <returns>true if a handler with the same method name is registered; otherwise, false.</returns>
        public bool IsOnCollectionChangedRegistered(NotifyCollectionChangedEventHandler prospectiveHandler)
        {
            if (m_notifyCollectionChangedEventHandler != null)
            {
                Delegate[] delList = m_notifyCollectionChangedEventHandler.GetInvocationList();
                for (int i = 0; i < delList.Length; i++)
                {
                    // Only the method name is compared, so a handler on another object, or another
                    // method with the same name, also counts as registered.
                    if (((NotifyCollectionChangedEventHandler)delList[i]).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region INotifyPropertyChanging

        private PropertyChangingEventHandler m_propertyChangingEventHandler;

        /// <summary>
        ///  Occurs when a property value is changing. 
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging
        {
            add
            {
                PropertyChangingEventHandler propertyChangingEventHandler;
                PropertyChangingEventHandler existingpropertyChangingEventHandler;

                do
                {
                    existingpropertyChangingEventHandler = m_propertyChangingEventHandler;

                    propertyChangingEventHandler = (PropertyChangingEventHandler)Delegate.Combine(
                        existingpropertyChangingEventHandler, value);

                } while (Interlocked.CompareExchange(ref m_propertyChangingEventHandler, propertyChangingEventHandler,
                                                     existingpropertyChangingEventHandler) !=
                         existingpropertyChangingEventHandler);
            }

            remove
            {
                PropertyChangingEventHandler propertyChangingEventHandler;
                PropertyChangingEventHandler existingpropertyChangingEventHandler;

                do
                {
                    existingpropertyChangingEventHandler = m_propertyChangingEventHandler;
                    propertyChangingEventHandler = (PropertyChangingEventHandler)Delegate.Remove(
                        existingpropertyChangingEventHandler, value);

                } while (Interlocked.CompareExchange(ref m_propertyChangingEventHandler, propertyChangingEventHandler,
                                                     existingpropertyChangingEventHandler) !=
                         existingpropertyChangingEventHandler);
            }
        }

        /// <summary>
        /// Initiate a notification that the collection is about to change.
        /// </summary>
        /// <param name="propertyName">The name of the property that is changing.</param>
        /// <remarks>
        /// This method should be called before the collection change is commited.
        /// </remarks>
        protected void NotifyChanging(string propertyName)
        {
            if (m_propertyChangingEventHandler != null)
            {
                m_propertyChangingEventHandler(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        protected void NotifyChanging(string propertyName, int itemIndex)
        {
            if (m_propertyChangingEventHandler != null)
            {
                // Listeners get the item index along with the name. The index may be Count for an
                // append or -1 when the item is missing.
                m_propertyChangingEventHandler(this,
                                               new PHINotifyCollectionChangingEventArgs(propertyName,
                                                                                        itemIndex));
            }
        }

        /// <summary>
        /// Registers a PropertyChanging handler
        /// </summary>
        /// <param name="handler">Property Changing Handler</param>
        public void RegisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (m_propertyChangingEventHandler == null)
            {
                PropertyChanging += handler;
            }
            else
            {
                // All handlers with the same method and target are removed first, so that
                // method ends up subscribed once for this target.
                UnregisterOnPropertyChanging(handler);
                PropertyChanging += handler;
            }
        }

        /// <summary>
        /// Removes PropertyChanging handler
        /// </summary>
        /// <param name="handler">Property Changing Handler</param>
        public void UnregisterOnPropertyChanging(PropertyChangingEventHandler handler)
        {
            if (m_propertyChangingEventHandler == null)
            {
                return;
            }

            Delegate[] delList = m_propertyChangingEventHandler.GetInvocationList();
            for (int i = 0; i < delList.Length; i++)
            {
                Delegate del = delList[i];
                // This compares MethodInfo and target, so handlers of other instances stay.
                if (del.Method == handler.Method && del.Target == handler.Target)
                {
                    PropertyChanging -= (PropertyChangingEventHandler)del;
                }
            }
        }

        public bool IsPropertyChangingRegistered(PropertyChangingEventHandler prospectiveHandler)
        {
            if (m_propertyChangingEventHandler != null)
            {
                Delegate[] delList = m_propertyChangingEventHandler.GetInvocationList();
                for (int i = 0; i < delList.Length; i++)
                {
                    // A name-only match, with the same looseness as
                    // IsOnCollectionChangedRegistered.
                    if (((PropertyChangingEventHandler)delList[i]).Method.Name == prospectiveHandler.Method.Name)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion

        #region ICloneable Members

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Creates the copy through its runtime type, so a derived type must have a public
            // parameterless constructor or this throws. The items are cloned by SetCollection, and
            // items that are not ICloneable are copied as they are.
            object newObject = Activator.CreateInstance(GetType());
            ((PHIObservableCollection<T>)newObject).SetCollection(this);
            return newObject;
        }

        #endregion

        public T Find(Predicate<T> match)
        {
            // Searches a snapshot copy of the items. It returns default(T) when nothing matches.
            return Items.ToList().Find(match);
        }
    }
}
