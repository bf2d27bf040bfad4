/*
 * Receives notifications that a tag changed or that tags must be reloaded, and passes each one on
 * to locally registered handlers. For each kind of notification, the register method adds to a
 * single multicast delegate field. The public entry points drop invalid input and call private
 * dispatchers, which run the handler chain and discard any exception. Because of
 * ConcurrencyMode.Multiple, WCF may call into one instance from several threads at once.
 */
#region Using Directives

using System;
using System.ServiceModel;

#endregion

namespace ServiceCommonTypes.Tags
{
    /// <summary>
    /// delegates
    /// </summary>
    /// <param name="stateInfo"></param>
    public delegate void TagChangedCallbackHandler(StateInfoWithTypeServer stateInfo);
    /// <summary>
    /// ReloadChangedTags drops calls whose manager path is null or empty, but tagName may be null.
    /// </summary>
    public delegate void ReloadChangedTagsCallbackHandler(string managerPath, string tagName);

    /// <summary>
    /// Callback for notifiyng the change of a tag
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TagChangedCallback : ITagChangedCallback
    {
        #region Private Members

        /// <summary>
        /// Null while no handler is registered, so the dispatcher checks it before invoking.
        /// </summary>
        private TagChangedCallbackHandler TagChangedHandler;

        private ReloadChangedTagsCallbackHandler ReloadChangedTagsHandler;

        #endregion

        #region ITagChangedCallback Member

        public void RegisterOnTagChangedCallback(TagChangedCallbackHandler handler)
        {
            if (this.TagChangedHandler == null)
                this.TagChangedHandler += handler;
            else
            {
                // Removing before adding means that registering the same handler twice leaves the
                // list as [h], not [h, h].
                this.UnregisterOnTagChangedCallback(handler);
                this.TagChangedHandler += handler;
            }
        }

        public void UnregisterOnTagChangedCallback(TagChangedCallbackHandler handler)
        {
            if (TagChangedHandler == null)
                return;

            Delegate[] delegates = this.TagChangedHandler.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                // The match uses only the Method, but -= removes the last entry that equals
                // handler in both target and method.
                if (delegates[i].Method == handler.Method)
                {
                    this.TagChangedHandler -= handler;
                }
            }
        }

        /// <summary>
        /// tag changed
        /// </summary>
        /// <param name="stateInfo"></param>
        public void UpdateChangedTags(StateInfoWithTypeServer stateInfo)
        {
            // A null state is ignored, so handlers never receive null.
            if (stateInfo == null)
                return;

            TagChangedDispatch(stateInfo);
        }

        private void TagChangedDispatch(StateInfoWithTypeServer l)
        {
            // An exception from one handler stops the handlers after it in the chain and is
            // discarded here, so it does not reach the caller.
            try
            {
                if (TagChangedHandler == null)
                    return;

                TagChangedHandler(l);
            }
            catch
            { }
        }

        #endregion

        #region ITagChangedCallback Member

        public void RegisterOnReloadChangedTagsCallback(ReloadChangedTagsCallbackHandler handler)
        {
            if (ReloadChangedTagsHandler == null)
                ReloadChangedTagsHandler += handler;
            else
            {
                // Same replace-on-register rule as the tag-changed handlers.
                UnregisterOnReloadChangedTagsCallback(handler);
                ReloadChangedTagsHandler += handler;
            }
        }

        public void UnregisterOnReloadChangedTagsCallback(ReloadChangedTagsCallbackHandler handler)
        {
            if (ReloadChangedTagsHandler == null)
                return;

            Delegate[] delegates = ReloadChangedTagsHandler.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                if (delegates[i].Method == handler.Method)
                {
                    ReloadChangedTagsHandler -= handler;
                }
            }
        }

        public void ReloadChangedTags(string managerPath, string tagName)
        {
            if (string.IsNullOrEmpty(managerPath))
                return;

            ReloadChangedTagsDispatcher(managerPath, tagName);
        }

        private void ReloadChangedTagsDispatcher(string managerPath, string tagName)
        {
            try
            {
                if (ReloadChangedTagsHandler == null)
                    return;
                ReloadChangedTagsHandler(managerPath, tagName);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
