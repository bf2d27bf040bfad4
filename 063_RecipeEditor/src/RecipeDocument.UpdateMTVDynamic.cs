/*
 * Keeps one static list of handlers, shared by every RecipeDocument instance, that receive a tag
 * name when an MTV dynamic update is raised. Subscribing and unsubscribing use a lock-free
 * compare-and-swap loop. Register clears a matching earlier subscription before adding, and
 * OnUpdateMTVDynamic passes the tag name to every current handler. The file also hands out editor
 * references built from a name and info string.
 */
using System;
using System.Threading;
using Editors;
using Kernel.Messages;
using Kernel.Tag;

namespace RecipeEditor
{
    public partial class RecipeDocument : AbstractDocument, IReferencedObject
    {
        public EditorReference GetEditorReference(string Name, string info)
        {
            return new RecipeEditorReference(Name, info);
        }

        #region on update event

        public static event UpdateMTVDynamicHandler UpdateMTVDynamicEvent
        {
            add
            {
                // Retry until no other thread has swapped the field between the read and the
                // CompareExchange; if one has, current holds the newer list and the combine is
                // redone on it.
                UpdateMTVDynamicHandler current = _updateDynamicHandler;
                UpdateMTVDynamicHandler previous;
                do
                {
                    previous = current;
                    UpdateMTVDynamicHandler combined = (UpdateMTVDynamicHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref _updateDynamicHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                UpdateMTVDynamicHandler current = _updateDynamicHandler;
                UpdateMTVDynamicHandler previous;
                do
                {
                    previous = current;
                    // Delegate.Remove drops the last matching entry and yields null once the list
                    // is empty, which the null checks below treat as having no subscribers.
                    UpdateMTVDynamicHandler reduced = (UpdateMTVDynamicHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref _updateDynamicHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        public void OnUpdateMTVDynamic(string tagName)
        {
            // Handlers run synchronously on the caller's thread, in subscription order, each
            // receiving tagName unchanged.
            if (_updateDynamicHandler != null)
                _updateDynamicHandler(tagName);
        }

        public static void RegisterOnUpdateMTVDynamic(UpdateMTVDynamicHandler handler)
        {
            if (_updateDynamicHandler != null)
            {
                // Removing first means registering the same delegate twice leaves one entry
                // instead of two.
                UnregisterOnUpdateMTVDynamic(handler);
            }
            UpdateMTVDynamicEvent += handler;
        }

        public static void UnregisterOnUpdateMTVDynamic(UpdateMTVDynamicHandler handler)
        {
            if (_updateDynamicHandler != null)
            {
                Delegate[] handlerArray = _updateDynamicHandler.GetInvocationList();
                for (int i = 0; i < handlerArray.Length; ++i)
                {
                    // The scan matches on method only, but the removal below also needs the target
                    // to match for an entry to go.
                    if (handlerArray[i].Method == handler.Method)
                    {
                        UpdateMTVDynamicEvent -= handler;
                        break;
                    }
                }
            }
        }

        public bool IsOnUpdateMTVDynamicEventHandlerRegistered(UpdateMTVDynamicHandler prospectiveHandler)
        {
            if (_updateDynamicHandler != null)
            {
                var invocations = _updateDynamicHandler.GetInvocationList();
                {
                    for (int i = 0; i < invocations.Length; i++)
                    {
                        // Comparison is by method name only, so any subscribed method with that
                        // name, on any type, makes this return true.
                        if (((UpdateMTVDynamicHandler)invocations[i]).Method.Name == prospectiveHandler.Method.Name)
                        {
                            return true; // the handler is registered in the event
                        }
                    }
                }
            }
            return false; //prospectiveHandler not registered in event
        }
        #endregion

    }
}
