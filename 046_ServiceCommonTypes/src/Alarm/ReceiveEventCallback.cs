/*
 * Receives items pushed by a WCF service through SendResult and passes each non-null item to
 * handlers registered on this object, which are held in one multicast delegate that
 * RegisterOnReceiveEventCallback and UnregisterOnReceiveEventCallback edit.
 */
namespace ServiceCommonTypes.Alarm
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Implement the receive event callback function.
    /// </summary>
    [CallbackBehaviorAttribute(ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class ReceiveEventCallback : IReceiveEventCallback
    {
        /// <summary>
        /// Null until a handler is registered.
        /// </summary>
        private ReceiveEventCallbackHandler EventCallbackHandler;

        private void OnReceiveEventInvoke(object receiveitem)
        {
            // With no handler registered, the item is silently dropped.
            if (this.EventCallbackHandler != null)
            {
                this.EventCallbackHandler(receiveitem);
            }
        }

        /// <inheritdoc/>
        public void RegisterOnReceiveEventCallback(ReceiveEventCallbackHandler handler)
        {
            if (this.EventCallbackHandler != null)
            {
                // Entries matching the new handler are removed first, so registering the same
                // handler twice still leaves a single copy.
                this.UnregisterOnReceiveEventCallback(handler);
            }

            this.EventCallbackHandler += handler;
        }

        /// <inheritdoc/>
        public void UnregisterOnReceiveEventCallback(ReceiveEventCallbackHandler handler)
        {
            if (this.EventCallbackHandler == null)
            {
                return;
            }

            Delegate[] methodArray = this.EventCallbackHandler.GetInvocationList();
            for (int i = 0; i < methodArray.Length; i++)
            {
                // Entries are matched by method only, but removal uses delegate equality.
                if (methodArray[i].Method != handler.Method)
                {
                    continue;
                }

                this.EventCallbackHandler -= handler;
            }
        }

        /// <inheritdoc/>
        public void SendResult(object eventItem)
        {
            // Null items are dropped and never reach handlers.
            if (eventItem == null)
            {
                return;
            }

            this.OnReceiveEventInvoke(eventItem);
        }
    }
}
