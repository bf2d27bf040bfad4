using System;
using System.Collections.Specialized;

namespace Kernel.Collections
{
    public partial class PHIObservableCollection<T>
    {
        /// <summary>
        /// Registers a handler on CollectionChanged, removing earlier registrations of the same
        /// method and target first: the twin of RegisterOnPropertyChanging (045's documents
        /// register on their collections this way, as PHIObservableCollectionWpf's callers do).
        /// </summary>
        public void RegisterOnCollectionChanged(NotifyCollectionChangedEventHandler handler)
        {
            UnregisterOnCollectionChanged(handler);
            CollectionChanged += handler;
        }

        /// <summary>Removes every registration of the handler's method and target from CollectionChanged.</summary>
        public void UnregisterOnCollectionChanged(NotifyCollectionChangedEventHandler handler)
        {
            NotifyCollectionChangedEventHandler registered = m_notifyCollectionChangedEventHandler;
            if (registered == null)
                return;

            foreach (Delegate listener in registered.GetInvocationList())
                if (listener.Method == handler.Method && listener.Target == handler.Target)
                    CollectionChanged -= (NotifyCollectionChangedEventHandler)listener;
        }
    }
}
