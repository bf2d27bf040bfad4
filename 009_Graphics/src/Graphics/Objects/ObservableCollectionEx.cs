using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Graphics.Objects
{
    /// <summary>
    /// 
    /// We override CollectionChanged in order to reimplement it so that handlers run on the right thread.
    /// In WPF, ObservableCollections may be changed from a worker thread, which causes CollectionChanged
    /// to be raised on a thread other than the one that owns a handler's target.
    /// 
    /// To work around this, we check every handler to determine which dispatcher its target is associated with,
    /// and call each handler on that dispatcher when the current thread has no access to it.
    /// Handlers whose target is not a DispatcherObject are called on the current thread.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        // We will work with a new event handler internally.
        event NotifyCollectionChangedEventHandler collectionChanged;

#if false // repeat of ObservableCollectionEx.2.cs
        /// <summary>
        /// Subscribers are kept only in the private field, and OnCollectionChanged never calls the
        /// base, so only this field drives notifications.
        /// </summary>
        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler initialHandler;
                NotifyCollectionChangedEventHandler observedHandler = collectionChanged;
                // Use a local handler because the event could be unsubscribed via another thread
                // while we are in the middle of executing.
                do // while Interlocked.CompareExchange(iv,...) != initialHandler.
                {
                    initialHandler = observedHandler;
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(initialHandler, value);
                    // CompareExchange stores newHandler only if the field still holds
                    // initialHandler and returns whatever it found, so a concurrent subscribe or
                    // unsubscribe makes the loop retry on the newer list instead of losing it.
                    observedHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, newHandler, initialHandler);
                } while (observedHandler != initialHandler);
            }
            remove
            {
                NotifyCollectionChangedEventHandler initialHandler;
                NotifyCollectionChangedEventHandler observedHandler = collectionChanged;
                // Use a local handler because the event could be unsubscribed via another thread
                // while we are in the middle of executing.
                do // while Interlocked.CompareExchange(iv,...) != initialHandler.
                {
                    initialHandler = observedHandler;
                    // Removing a handler that was never added leaves the list unchanged; removing
                    // the last one leaves null, which means no subscribers.
                    NotifyCollectionChangedEventHandler newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(initialHandler, value);
                    observedHandler = System.Threading.Interlocked.CompareExchange(ref collectionChanged, newHandler, initialHandler);
                } while (observedHandler != initialHandler);
            }
        }

        /// <summary>
        /// Handlers run one at a time in subscription order, and a marshalled one blocks this
        /// thread until it finishes.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // An exception from any handler ends notification of the remaining handlers for this
            // change and is not passed to the caller.
            try
            {
                using (BlockReentrancy())
                {
                    // Read the field once; delegates are immutable, so later add/remove calls do
                    // not alter this pass.
                    NotifyCollectionChangedEventHandler handlers = collectionChanged;
                    if (handlers == null)
                        return;

                    Delegate[] delegates = handlers.GetInvocationList();

                    // Enumerate using the delegates copy.
                    foreach (NotifyCollectionChangedEventHandler handler in delegates)
                    {
                        // Get the DispatcherObject.
                        DispatcherObject? dispatcherObject = handler.Target as DispatcherObject;

                        // Will this handler be executed on a foreign thread?
                        if (dispatcherObject != null && dispatcherObject.CheckAccess() == false)
                        {
                            // Invoke handler in the target dispatcher's thread...
                            dispatcherObject.Dispatcher.Invoke(DispatcherPriority.Send, handler, this, e);
                        }
                        else // Invoke handler in this thread.
                            handler(this, e);
                    }
                }
            }
            catch (Exception)
            {
                // Fail silently.
            }
        }
#endif

    }
}
