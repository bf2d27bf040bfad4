using System.Collections.Generic;

namespace Kernel.Tag
{
    /// <summary>
    /// Subscriptions of tag properties by clients and the hand-over of property changes to the
    /// gRPC tag service and to the redundant partner, which register here for them.
    /// </summary>
    public partial class TagManager
    {
        public delegate void RemoveEventSubscribe(IEvent ev);

        public delegate void SendToOtherCPUHandler(TagProperty property);

        private static readonly HashSet<TagProperty> subscriptions = new HashSet<TagProperty>();

        private static RemoveEventSubscribe onRemoveEventSubscribe;

        private static SendToOtherCPUHandler onSendToOtherCPU;

        /// <summary>
        /// Records the first subscription of a property; with forceSendProperties the current value
        /// goes to the subscribers at once.
        /// </summary>
        public static void AddSubscription(TagProperty property, bool forceSendProperties)
        {
            lock (subscriptions)
            {
                subscriptions.Add(property);
            }
            if (forceSendProperties)
                property.SendEvents();
        }

        public static void RemoveSubscription(TagProperty property)
        {
            lock (subscriptions)
            {
                subscriptions.Remove(property);
            }
        }

        /// <summary>
        /// Releases the subscriptions of a viewer that left: its events leave every subscribed
        /// property, and the events no viewer holds any more are removed.
        /// </summary>
        public static void UnsubscribeFromViewerClosed(string viewerId)
        {
            List<TagProperty> properties;
            lock (subscriptions)
            {
                properties = new List<TagProperty>(subscriptions);
            }
            foreach (TagProperty property in properties)
                property.RemoveEvents(viewerId);
        }

        public static bool IsSubscribed(TagProperty property)
        {
            lock (subscriptions)
            {
                return subscriptions.Contains(property);
            }
        }

        public static void RegisterRemoveEventSubscribeEvent(RemoveEventSubscribe handler)
        {
            onRemoveEventSubscribe += handler;
        }

        public static void UnregisterRemoveEventSubscribeEvent(RemoveEventSubscribe handler)
        {
            onRemoveEventSubscribe -= handler;
        }

        /// <summary>
        /// Tells the tag service that an event of a viewer was removed from its property.
        /// </summary>
        public static void RemoveEventSubscribeEvent(IEvent ev)
        {
            RemoveEventSubscribe h = onRemoveEventSubscribe;
            if (h != null)
                h(ev);
        }

        public static void RegisterSendToOtherCPUEvent(SendToOtherCPUHandler handler)
        {
            onSendToOtherCPU += handler;
        }

        public static void UnregisterSendToOtherCPUEvent(SendToOtherCPUHandler handler)
        {
            onSendToOtherCPU -= handler;
        }

        /// <summary>
        /// Hands a changed property to the redundancy link, which sends it to the partner CPU.
        /// </summary>
        public static void SendToOtherCPU(TagProperty property)
        {
            SendToOtherCPUHandler h = onSendToOtherCPU;
            if (h != null)
                h(property);
        }
    }
}
