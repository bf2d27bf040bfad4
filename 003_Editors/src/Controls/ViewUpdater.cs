/*
 * A process-wide publish/subscribe point for two notifications: a tag changed its group, and an
 * opened view grid needs updating for a tag and document. Subscribers register handlers, any code
 * raises the notification through the matching On method, and subscribers unregister when done.
 * Registering first removes any subscription with the same method and target, so a handler
 * registered twice is called once.
 */
using System;

namespace Editors.Controls
{
    public abstract partial class ViewUpdater
    {
        /// <summary>
        /// Static, so subscribers stay referenced and called until they unregister.
        /// </summary>
        private static event UpdateView ViewUpdated;

        private static event UpdateOpenedViewGrid OpenedViewGridUpdated;

        /// <summary>Updates the view.</summary>
        /// <param name="oTag">The o tag.</param>
        /// <param name="oldGroup">The old group.</param>
        public static void OnUpdateView(Kernel.Tag.ITypeString oTag, string oldGroup)
        {
            // With no subscribers the event field is null, and invoking it would throw.
            if (ViewUpdater.ViewUpdated != null)
                ViewUpdater.ViewUpdated(oTag, oldGroup);
        }

        /// <summary>Registers the update view.</summary>
        /// <param name="handler">The handler.</param>
        public static void RegisterUpdateView(UpdateView handler)
        {
            // Removing any matching entry before adding keeps at most one copy of this handler.
            if (ViewUpdater.ViewUpdated != null)
                ViewUpdater.UnregisterUpdateView(handler);
            ViewUpdater.ViewUpdated += handler;
        }

        /// <summary>Unregisters the update view.</summary>
        /// <param name="handler">The handler.</param>
        public static void UnregisterUpdateView(UpdateView handler)
        {
            if (ViewUpdater.ViewUpdated != null)
            {
                // The loop works on this array copy, so removing entries from the event inside it
                // does not disturb the iteration.
                Delegate[] invocationList = ViewUpdater.ViewUpdated.GetInvocationList();
                for (int index = 0; index < invocationList.Length; ++index)
                {
                    Delegate updateView = invocationList[index];
                    // Matching compares method and target rather than delegate instance, so a new
                    // delegate wrapping the same method of the same object is still found.
                    if (updateView.Method == handler.Method && updateView.Target == handler.Target)
                        ViewUpdater.ViewUpdated -= (UpdateView)updateView;
                }
            }
        }

        public static void OnUpdateOpenedViewGrid(string tag, string document)
        {
            if (ViewUpdater.OpenedViewGridUpdated != null)
            {
                ViewUpdater.OpenedViewGridUpdated(tag, document);
            }
        }

        public static void RegisterUpdateOpenedViewGridEvent(UpdateOpenedViewGrid handler)
        {
            if (ViewUpdater.OpenedViewGridUpdated != null)
                ViewUpdater.UnregisterUpdateOpenedViewGridEvent(handler);
            ViewUpdater.OpenedViewGridUpdated += handler;
        }

        public static void UnregisterUpdateOpenedViewGridEvent(UpdateOpenedViewGrid handler)
        {
            if (ViewUpdater.OpenedViewGridUpdated != null)
            {
                Delegate[] invocationList = ViewUpdater.OpenedViewGridUpdated.GetInvocationList();
                for (int index = 0; index < invocationList.Length; ++index)
                {
                    Delegate updateOpenedViewGrid = invocationList[index];
                    // Delegate removal compares method and target, so removing the given handler
                    // drops one matching subscription.
                    if (updateOpenedViewGrid.Method == handler.Method && updateOpenedViewGrid.Target == handler.Target)
                        ViewUpdater.OpenedViewGridUpdated -= handler;
                }
            }
        }
    }
}
