using System;
using System.Linq;

namespace EventsEditor.Controls
{
    /// <summary>
    /// Lets an automation panel read the selected item index from a widget through a delegate the
    /// widget registers.
    /// </summary>
    public class WrapperAutomationModel
    {
        public delegate int GetItemIndexHandler();
        public event GetItemIndexHandler GetItemIndex;

        public int ItemIndex
        {
            get
            {
                // With no handler registered the index reads as 0. With several, invoking the
                // event returns the result of the last one.
                if (GetItemIndex != null)
                {
                    return GetItemIndex();
                }
                return 0;
            }
        }

        public int GetIndex()
        {
            return ItemIndex;
        }

        /// <summary>
        /// Removing by method first keeps at most one handler per method, so registering again
        /// replaces the old target instead of adding another.
        /// </summary>
        public void RegisterGetItemIndex(GetItemIndexHandler handler)
        {
            // In case of new value being registered, we unregistered any potential old handler
            UnregisterGetItemIndex(handler);

            // We check if the handler is not null : this should not happen
            if (handler != null)
            {
                GetItemIndex += handler;
            }
            else if (!Kernel.Logic.LogicalCompiler.ValidatingApplication)
            {
                throw new Exception("Every widget with an automation item index handler must provide a delegate to access this" +
                  " from the automated right panel. Please make sure that the AutomationItemIndex property in the widget does something.");
            }
        }

        public void UnregisterGetItemIndex(GetItemIndexHandler handler)
        {
            if (GetItemIndex != null && handler != null)
            {
                // We need to unregister the old handler because its linked dataContext is refreshed everytime
                // the user selects a new index and it may not be the same as the old one hence the new one would
                // not take it place.

                // We remove the same method with different target to be sure that no method with a different dataContext remains (and keeps it in memory)
                foreach (var del in GetItemIndex.GetInvocationList())
                {
                    // Matching on Method only, not Target, also removes the same method bound to a
                    // different instance or data context.
                    if (del.Method == handler.Method)
                    {
                        GetItemIndex -= del as GetItemIndexHandler;
                    }
                }
            }
        }
    }
}
