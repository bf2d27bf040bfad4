using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Kernel.Engine;

namespace Kernel.Tag
{
    /// <summary>
    /// What the communication engines (040 OPCHDAEngine, 042 OPC UA client, 061 VXL) ask of the tag list: the tags their
    /// listener rule accepts, and word when such a tag is added to or deleted from a document, which
    /// they answer by reloading.
    /// </summary>
    public partial class TagManager
    {
        private static readonly List<KeyValuePair<IListenerRule, NotifyCollectionChangedEventHandler>> collectionChangedHandlers =
            new List<KeyValuePair<IListenerRule, NotifyCollectionChangedEventHandler>>();

        public static void RegisterCollectionChanged(IListenerRule rule, NotifyCollectionChangedEventHandler handler)
        {
            lock (collectionChangedHandlers)
                collectionChangedHandlers.Add(new KeyValuePair<IListenerRule, NotifyCollectionChangedEventHandler>(rule, handler));
        }

        public static void UnregisterCollectionChanged(IListenerRule rule, NotifyCollectionChangedEventHandler handler)
        {
            lock (collectionChangedHandlers)
                collectionChangedHandlers.RemoveAll(h => h.Key == rule && h.Value == handler);
        }

        /// <summary>
        /// The tags and dynamic vectors with a communication server (RetrieveEngineTags) that the rule accepts
        /// (all of them without a rule, as 061's engine has none).
        /// </summary>
        public static IList<ITypeString> RetrieveEngineTags(IListenerRule rule)
        {
            return RetrieveEngineTags(rule?.Name).Where(t => Accepts(rule, t)).ToList();
        }

        private static bool Accepts(IListenerRule rule, object tag)
        {
            if (tag is ITag t)
                return t.CommUri != null && (rule == null || rule.IsValid(t));
            if (tag is DynamicVector v)
                return v.CommUri != null && (rule == null || rule.IsValid(v));
            return false;
        }

        /// <summary>
        /// Tells the handlers whose rule accepts the tag that it was added or removed; the event carries the
        /// batch of tags as its one item, as 042's and 061's handlers read it.
        /// </summary>
        private static void OnCollectionChanged(NotifyCollectionChangedAction action, object tag)
        {
            KeyValuePair<IListenerRule, NotifyCollectionChangedEventHandler>[] handlers;
            lock (collectionChangedHandlers)
                handlers = collectionChangedHandlers.ToArray();
            foreach (KeyValuePair<IListenerRule, NotifyCollectionChangedEventHandler> handler in handlers)
            {
                if (Accepts(handler.Key, tag))
                    handler.Value(null, new NotifyCollectionChangedEventArgs(action, (object)new List<ITypeString> { (ITypeString)tag }));
            }
        }
    }
}
