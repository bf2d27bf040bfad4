using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace WPFHelpers.Utils
{
    /// <summary>
    /// An observable concurrent queue
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableConcurrentQueue<T> : ConcurrentQueue<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// An INotifyCollectionChanged.CollectionChanged that this class passes on
        /// </summary>
        public virtual event NotifyCollectionChangedEventHandler? CollectionChanged;

        /// <summary>
        /// An INotifyPropertyChanged.PropertyChanged that this class passes on
        /// </summary>
        public virtual event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Constructs an ObservableConcurrentQUeue of the given Type
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public ObservableConcurrentQueue() : base() { }

        /// <summary>
        /// Constructs an ObservableConcurrentQUeue by passing a collection and passing it to the base
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public ObservableConcurrentQueue(IEnumerable<T> collection) : base(collection) { }

                            
        /// <summary>
        /// Tries to dequeue an item once.
        /// </summary>
        /// <returns>An item if present, or the default if not.</returns>
        public virtual T? Dequeue()
        {
            // Holds default(T) when the queue is empty, so a null or default result can mean
            // either an empty queue or a stored default value.
            T? item;
            // A Remove event is raised only when an item was actually taken, so an empty queue
            // stays silent.
            if (TryDequeue(out item))
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item);
            // Returning item rather than the TryDequeue result means callers cannot tell "empty"
            // apart from a dequeued default value.
            return item;
        }

        /// <summary>
        /// Adds a given T to the queue with an Enqueue
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public virtual void Enqueue(T item)
        {
            // The event is raised after the base enqueue, so Count in the Add event already
            // includes the new item.
            base.Enqueue(item);
            // Handlers run on the enqueuing thread; views bound on a UI thread may need the call
            // marshalled.
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item);
        }

        /// <summary>
        /// Clears the queue by dequeueing an item until it's empty (Count == 0)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public virtual void Clear()
        {
            // Count is read again on every pass, so items enqueued by other threads during the
            // loop are drained too.
            while (Count > 0)
            {
                // Drained items are thrown away and no per-item Remove events are raised; the
                // single Reset below covers them.
                T item;
                // Another thread may empty the queue between the Count check and this call, in
                // which case TryDequeue just returns false.
                TryDequeue(out item);
            }
            // The Reset is raised even when the queue was already empty.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset, default(T));
        }

        /// <summary>
        /// Raises the CollectionChanged event of this queue.
        /// </summary>
        /// <param name="action">The type of change being applied.</param>
        /// <param name="item">The item that was added or removed, or the default if the whole queue changed.</param>
        protected virtual void OnCollectionChanged(NotifyCollectionChangedAction action, T item)
        {
            // Had to use the item being Removed or not being null to flag it as null for C#
            if(action == NotifyCollectionChangedAction.Remove)
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(action, item, item == null ? -1 : 0));
            else if (action == NotifyCollectionChangedAction.Reset)
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(action));
            else
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(action, item, item == null ? -1 : Count - 1));
            // Count is announced after every collection change, so bindings on Count refresh
            // without a separate call.
            OnPropertyChanged("Count");
        }

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the prperty that changed.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // check and the call cannot cause a null invoke.
            var handler = PropertyChanged;
            if (handler == null)
                return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
