/*
 * Manages tag subscriptions for the items of a multi-tag viewer and reacts to the events the tag
 * system sends back. SubscribeTagEvents builds one engine event per tag property through
 * CreateTagEvent, subscribes it, and files the events in eventSubscriptions under a key made from
 * the item ID and the event ID. With the flag false, it replays those stored events with false and
 * drops the entry. ProcessEvent reads the property, tag and item back out of each event's Info
 * list and dispatches on the event ID and the item's graphic object type.
 */
using System;
using System.Collections.Generic;

using Kernel;
using Kernel.Engine;
using Kernel.Tag;

using ServiceCommonTypes.Tags;
using Graphics.Objects.ItemObjects;
using Graphics.Objects.Properties;

namespace Graphics.Objects
{
    public partial class MultiTagViewer : AbstractObjectWithItems, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// With writer true it subscribes every value entry and the dynamic vector size of the tag;
        /// with writer false it tears down whatever was stored for this item and event ID.
        /// </summary>
        private void SubscribeTagEvents (string tag, bool writer, MultiTagViewerItem item, IEventHandler eventHandler, string operation, int _eventID, int target)
        {
            List<IEvent> events = new List<IEvent> ();

            if (writer)
            {
                // The dictionary is created lazily on the first subscription, so the unsubscribe
                // branch must tolerate it being null.
                if (eventSubscriptions == null)
                    eventSubscriptions = new Dictionary<string, List<IEvent>> ();

                // Only the first parsed reference is used; when it parses without error, its root
                // is kept, e.g. "Recipe.Items[3]" splits to "Recipe", "Items", "3]" and "Recipe"
                // is resolved.
                ScreenTagEnumerator list = new ScreenTagEnumerator (tag);
                if (list.MoveNext ())
                {
                    if (list.Current.ErrorCode.Key == EnumTagStringErrors.NoError)
                    {
                        string[] tokens = list.Current.OriginalCall.Split (new char[] { '.', '[' });
                        tag = ResolveTagPath (tokens[0]);
                    }
                }

                // Everything from "[index]" on is cut, so "Pump[index].Speed" becomes "Pump".
                if (tag.Contains ("[index]"))
                    tag = tag.Substring (0, tag.IndexOf ("[index]"));

                string[] tags = null;

                // Each value entry gets an event with the fixed ID 7, which ProcessEvent routes to
                // RestoreComboSelections for combo boxes; the base tag, not tags[i], is stored in
                // the event.
                tags = ViewerTagManager.GetTagValues (tag, "");
                for (int i = 0; i < tags.Length; i++)
                {
                    ITagProperty property = ViewerTagManager.GetTagProperty (TagKey.FormatTagName (tags[i]), true);

                    CreateTagEvent (tag, writer, item, operation, 7, ref events, property);
                }

                // The dynamic size property, when present, is the only one subscribed with the
                // caller's event ID.
                ITagProperty dynamicSize = ViewerTagManager.GetDynamicVectorSize (TagKey.FormatTagName (tag));

                if (dynamicSize != null)
                    CreateTagEvent (tag, writer, item, operation, _eventID, ref events, dynamicSize);

                // The key is the two numbers concatenated as text, e.g. item 4 and event 6 give
                // "46"; an existing list is extended, so repeated subscriptions accumulate events.
                if (events.Count > 0)
                {
                    if (eventSubscriptions.ContainsKey (item.ItemID.ToString () + _eventID.ToString ()))
                    {
                        eventSubscriptions[item.ItemID.ToString () + _eventID.ToString ()].AddRange (events);
                    }
                    else
                    {
                        eventSubscriptions.Add (item.ItemID.ToString () + _eventID.ToString (), events);
                    }
                }

                list.Dispose ();
            }
            else
            {
                // Nothing was ever stored for this key, so there is nothing to unsubscribe.
                if (eventSubscriptions == null)
                    return;

                if (!eventSubscriptions.ContainsKey (item.ItemID.ToString () + _eventID.ToString ()))
                    return;

                events = eventSubscriptions[item.ItemID.ToString () + _eventID.ToString ()];

                for (int i = 0; i < events.Count; i++)
                {
                    IEvent ev = events[i];
                    // Each stored event is passed back to its property with false for the flag
                    // that was true at subscription time.
                    if (ev.Info is List<object>)
                        (((List<object>) ev.Info)[0] as ITagProperty).Subscribe (ev, writer, false);
                }
                eventSubscriptions.Remove (item.ItemID.ToString () + _eventID.ToString ());
            }
        }

        #region Process event function
        /// <summary>
        /// Process Events sent by the tags system.
        /// </summary>
        /// <param name="ev">One event sent by tags system.</param>
        public void ProcessEvent (IEvent ev)
        {
            string tag = null;
            MultiTagViewerItem item = null;
            ITagProperty property = null;

            // Event 5 only sets isUpdating, and is ignored while isFrozen is already set.
            if (ev.Id == 5)
            {
                if (isFrozen == true)
                    return;

                isFrozen = true;
                isUpdating = true;
                isFrozen = false;
                return;
            }

            // These positions match the order in which CreateTagEvent builds the Info list:
            // property, tag, item.
            property = ((List<object>) ev.Info)[0] as ITagProperty;
            tag = ((List<object>) ev.Info)[1] as string;
            item = ((List<object>) ev.Info)[2] as MultiTagViewerItem;

            int index;
            // When Aux is not a number, TryParse leaves index at 0.
            int.TryParse (ev.Aux, out index);

            // Colors are applied before the type dispatch, so events 1 and 8 recolor every item
            // kind.
            if (ev.Id == 1 || ev.Id == 8)
                ApplyItemColors (item, index);

            if (item.GraphicObject is GItemText)
            {
                GItemText text = item.GraphicObject as GItemText;
                if (ev.Id == 0)
                    MarkItemsChangedFor (text);
                return;
            }
            else if (item.GraphicObject is GItemButton)
            {
                GItemButton button = item.GraphicObject as GItemButton;
                if (ev.Id == 0)
                    MarkItemsChangedFor (button);
                return;
            }
            else if (item.GraphicObject is GItemImage)
            {
                // Images react only to event 1.
                if (ev.Id != 1)
                    return;

                GItemImage image = item.GraphicObject as GItemImage;
                if (property != null && image != null)
                    UpdateCellImage (image, index);
                return;
            }
            else if (item.GraphicObject is GItemCheckBox)
            {
                GItemCheckBox checkBox = item.GraphicObject as GItemCheckBox;
                if (property == null || checkBox == null)
                    return;

                if (ev.Id == 0)
                    MarkItemsChangedFor (checkBox);
                return;
            }
            else if (item.GraphicObject is GItemComboBox)
            {
                GItemComboBox comboBox = item.GraphicObject as GItemComboBox;

                // Combo boxes use events 6 and 7 for populating and restoring, and events 2 and 3
                // for applying a tag value and storing the selection.
                if (ev.Id == 6)
                {
                    if (property != null && comboBox != null)
                        PopulateColumnCombos (tag, comboBox, index);
                }
                else if (ev.Id == 7)
                {
                    if (property != null && comboBox != null)
                        RestoreComboSelections (tag, comboBox, index);
                }
                else if (ev.Id == 2)
                {
                    ApplyTagValue (property, comboBox, index);
                }
                else if (ev.Id == 3)
                {
                    StoreSelectedValues (comboBox, index);
                }
            }
        }

        /// <summary>
        /// Builds and subscribes one asynchronous event for a property, then appends it to the
        /// caller's list; a null property adds nothing.
        /// </summary>
        private void CreateTagEvent (string tag, bool writer, MultiTagViewerItem item, string operation, int _eventID, ref List<IEvent> events, ITagProperty property)
        {
            List<object> info = null;

            if (property == null)
                return;

            tag = ServiceCommonTypes.Tags.TagKey.FormatTagName (tag);

            IEvent ev = _engine.CreateEvent (EngEventType.CREATE_VIEWER_TAG_SUBSCRIPTION, TagEventType.Asynchronous);
            // ProcessEvent relies on this exact order.
            info = new List<object> () { property, tag, item };

            ev.Id = _eventID;
            ev.Info = info;
            ev.Aux = operation;
            ev.Handler = this;
            // The event is subscribed before it is recorded, so it is added to the list only if
            // Subscribe returns normally.
            property.Subscribe (ev, writer, false);
            events.Add (ev);
        }
        #endregion
    }
}
