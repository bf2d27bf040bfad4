/*
 * Extends ObservableCollection so that each change notification reaches a subscriber on the thread
 * that owns it. Subscriptions live in a private delegate field, which the event accessors update
 * with lock-free compare-and-swap loops. OnCollectionChanged reads that field and walks its
 * invocation list. A handler whose target is a DispatcherObject on another thread is run through
 * that object's dispatcher. An exception from any handler stops delivery to the remaining handlers
 * and is caught.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;
namespace Graphics.Objects
{
    public partial class ObservableCollectionEx<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        /// <summary>
        /// Replaces the base class's event storage; the add and remove accessors and
        /// OnCollectionChanged use only this field.
        /// </summary>
        private NotifyCollectionChangedEventHandler collectionChangedHandler;

        public override event NotifyCollectionChangedEventHandler CollectionChanged
        {
            add
            {
                NotifyCollectionChangedEventHandler oldHandler, newHandler, originalHandler;
                // Combines the handler into a snapshot and publishes the result only if the field
                // still holds that snapshot; if another thread swapped it first, the loop retries
                // so no subscription is lost.
                do
                {
                    oldHandler = collectionChangedHandler;

                    newHandler = (NotifyCollectionChangedEventHandler)Delegate.Combine(oldHandler, value);
                    originalHandler = Interlocked.CompareExchange(ref collectionChangedHandler, newHandler, oldHandler);
                } while (originalHandler != oldHandler);
            }
            remove
            {
                NotifyCollectionChangedEventHandler oldHandler, newHandler, originalHandler;
                do
                {
                    oldHandler = collectionChangedHandler;

                    newHandler = (NotifyCollectionChangedEventHandler)Delegate.Remove(oldHandler, value);
                    originalHandler = Interlocked.CompareExchange(ref collectionChangedHandler, newHandler, oldHandler);
                } while (originalHandler != oldHandler);
            }
        }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            try
            {
                using (BlockReentrancy())
                {
                    // Uses a local copy, so adds or removes during this pass do not change who is
                    // notified.
                    NotifyCollectionChangedEventHandler collectionChanged = collectionChangedHandler;

                    DispatcherPriority priority = DispatcherPriority.Send;
                    if (collectionChanged is null) return;

                    // Walk thru invocation list.
                    Delegate[] delegates = collectionChanged.GetInvocationList();
                    for (int i = 0; i < delegates.Length; i++)
                    {
                        NotifyCollectionChangedEventHandler handler = (NotifyCollectionChangedEventHandler)delegates[i];
                        DispatcherObject dispatcherObject = handler.Target as DispatcherObject;

                        // Dispatcher.Invoke blocks until the handler finishes on the owner thread;
                        // a handler with a null target runs on the calling thread.
                        if (dispatcherObject is not null && !dispatcherObject.CheckAccess())
                        {
                            dispatcherObject.Dispatcher.Invoke(priority, handler, this, e);
                        }
                        else
                            handler(this, e);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        public ObservableCollectionEx() : base()
        {
        }
    }
}
