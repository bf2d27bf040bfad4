/*
 * Turns each tag-change event into a one-entry StateInfoWithTypeServer and raises
 * OnReceiveSetEventEvent with it. Handlers are added through RegisterOnReceiveSetEventEvent, which
 * first removes any earlier entry for the same method. SetEvent builds the entry in steps: the key
 * from the vector's full name or the tag's name, the value as text, the type and the property
 * index, then the optional viewer Guid. Viewer tags and events without a tag property are dropped
 * before anything is raised.
 */
using System;
using Kernel.Engine;
using Kernel.Tag;
using ProtoBuf;
using ServiceCommonTypes.Tags;
using ConfigSuite;

namespace GrpcService.Services
{
    public class TagsEngine : AbstractEngine
    {
        #region Evénements

        #region SetEvent

        /// <summary>
        /// Définition du delegate pour l'envoi d'information sur le changement de valeur des tags
        /// </summary>
        /// <param name="component"></param>
        public delegate void OnReceiveSetEventHandler(StateInfoWithTypeServer component);

        /// <summary>
        /// Evénement sur le changement de valeur des tags
        /// </summary>
        public event OnReceiveSetEventHandler OnReceiveSetEventEvent;

        /// <summary>
        /// Fonction d'enregistrement sur l'évèvement OnReceiveSetEventEvent
        /// </summary>
        /// <param name="handler">OnReceiveSetEventHandler</param>
        public void RegisterOnReceiveSetEventEvent(OnReceiveSetEventHandler handler)
        {
            if (OnReceiveSetEventEvent == null)
                OnReceiveSetEventEvent += handler;
            else
            {
                // Re-registering therefore replaces the earlier entry instead of adding a second
                // one, so a handler runs once per event.
                UnregisterOnReceiveSetEventEvent(handler);
                OnReceiveSetEventEvent += handler;
            }
        }

        /// <summary>
        /// Désenregistrement sur l'évèvement OnReceiveSetEventEvent
        /// </summary>
        /// <param name="handler">OnReceiveSetEventHandler</param>
        public void UnregisterOnReceiveSetEventEvent(OnReceiveSetEventHandler handler)
        {
            if (OnReceiveSetEventEvent == null)
                return;

            // GetInvocationList returns an array, so removing entries inside this loop does not
            // disturb the iteration.
            foreach (Delegate d in OnReceiveSetEventEvent.GetInvocationList())
            {
                // Only the method is compared, not the target, so handlers for the same method on
                // other instances are removed too.
                if (d.Method == handler.Method)
                {
                    OnReceiveSetEventEvent -= (OnReceiveSetEventHandler)d;
                }
            }
        }

        /// <summary>
        /// Envoi l'information de la mise à jour d'un tag
        /// </summary>
        /// <param name="ev"></param>
        public override bool SetEvent(IEvent ev)
        {
            if (ev == null)
                return false;

            ChangedItemWithTypeServer[] properties = new ChangedItemWithTypeServer[1];

            properties[0] = new ChangedItemWithTypeServer();

            // Events whose Info is not an ITagProperty return false without notifying anyone.
            ITagProperty property = ev.Info as ITagProperty;
            if (property == null)
                return false;

            DynamicVector vector = property.Tag as DynamicVector;
            if (vector != null)
            {
                // Vectors are keyed by their full name; while the vector is cleaning, the entry is
                // flagged so receivers know its size is dynamic.
                properties[0].Key = TagKey.FormatTagName(TagManager.GetVectorFullName(vector));
                if (vector.isCleaning)
                    properties[0].IsDynamicTagSize = true;

            }
            else if (property.Tag is ITag)
            {
                properties[0].Key = TagKey.FormatTagName(((ITag)property.Tag).Name.ValueString);
            }
            else
            {
                // A tag that is neither a DynamicVector nor an ITag still produces an entry, with
                // an empty key.
                properties[0].Key = "";
            }

            if (property.Type == EnumTagType.DateTime)
            {
                // Invariant culture keeps the date text independent of the machine's locale.
                properties[0].Value = property.ValueDateTime.ToString(
                    ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeHistoricsFormatWithSeparator,
                    System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                properties[0].Value = Convert.ToString(property.Value);
            }

            properties[0].Type = (int)property.Type;
            properties[0].PropertyIndex = property.Index;
            ITag tag = property.Tag as ITag;

            if (tag != null)
            {
                // A viewer tag stops here, after the entry is built but before any handler is
                // called.
                if (tag.IsViewerTag)
                    return false;
            }

            if (!String.IsNullOrEmpty(property.FromViewerId))
            {
                // The Guid constructor throws FormatException if FromViewerId is not in a Guid
                // format.
                properties[0].ViewerId = new Guid(property.FromViewerId);
            }

            StateInfoWithTypeServer stateInfo = new StateInfoWithTypeServer();

            stateInfo.TagsData = properties;

            // The local copy keeps an unsubscribe on another thread from emptying the event
            // between the null check and the call.
            OnReceiveSetEventHandler sce = OnReceiveSetEventEvent;
            sce?.Invoke(stateInfo);

            // The method returns false on every path, including after a notification is sent.
            return false;
        }

        #endregion

        #endregion

        public override string EngineName => "TagsEngine";

        /// <inheritdoc />
        protected override bool EnableReloadOnTagChange => false;
    }
}
