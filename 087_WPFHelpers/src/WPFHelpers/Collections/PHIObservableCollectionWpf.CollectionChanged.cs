using System;
using System.Collections.Specialized;

namespace WPFHelpers.Collections
{
    public partial class PHIObservableCollectionWpf<T>
    {
        /// <summary>
        /// Registers a handler on the `CollectionChanged` event, removing earlier
        /// registrations of the same method and target first (the twin of RegisterOnPropertyChanging).
        /// </summary>
        /// <param name="handler">The event handler to register.</param>
        public void RegisterOnCollectionChanged(NotifyCollectionChangedEventHandler handler)
        {
            if (_collectionChanged != null)
            {
                UnregisterOnCollectionChanged(handler);
            }
            CollectionChanged += handler;
        }

        /// <summary>
        /// Removes every registration of the handler's method and target from the `CollectionChanged` event.
        /// </summary>
        /// <param name="handler">The event handler to remove.</param>
        public void UnregisterOnCollectionChanged(NotifyCollectionChangedEventHandler handler)
        {
            if (_collectionChanged == null)
            {
                return;
            }

            Delegate[] delListeners = _collectionChanged.GetInvocationList();
            for (int x = 0; x < delListeners.Length; ++x)
            {
                Delegate leResult = delListeners[x];
                if (((NotifyCollectionChangedEventHandler)leResult).Method == handler.Method &&
                    leResult.Target == handler.Target)
                {
                    CollectionChanged -= (NotifyCollectionChangedEventHandler)leResult;
                }
            }
        }
    }
}
