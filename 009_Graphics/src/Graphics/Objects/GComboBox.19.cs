/*
 * Links or unlinks one tag-backed entry of the combo box, chosen by the flag a. Linking records c
 * in tagItems, subscribes b to an event shared by every item with the same property and index, and
 * inserts an entry showing b's value string. Unlinking reverses these steps, keeping the shared
 * event while another item still uses its key. Both paths return early when the item's linked
 * state already matches the request.
 */
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Private methods
        private void SyncTagItem(bool a, ITagProperty b, GComboBoxTagItem c, IEventHandler d)
        {
            if (tagItems == null)
            {
                tagItems = new List<GComboBoxTagItem>();
            }

            // Items with equal Property and TagIndex give equal keys, so they map to one event in
            // itemEvents.
            GComboBoxRuntimeItem runtimeItem = new GComboBoxRuntimeItem();
            runtimeItem.TagName = c.Property;
            runtimeItem.Index = c.TagIndex;

            if (a)
            {
                // Linking an item already linked does nothing, so it gets no second subscription
                // or entry.
                if (tagItems.Contains(c))
                {
                    return;
                }
                if (_engine == null || b == null)
                {
                    return;
                }

                // This event is stored only when the key has none; otherwise it is dropped and the
                // existing event is reused.
                IEvent tagEvent = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                tagEvent.Id = 1;
                tagEvent.Info = c;
                tagEvent.Handler = d;

                lock (itemEvents)
                {
                    if (!itemEvents.ContainsKey(runtimeItem))
                    {
                        itemEvents.Add(runtimeItem, tagEvent);
                    }
                }

                // Reading through the dictionary makes Set and Subscribe act on the shared event,
                // not always on tagEvent.
                itemEvents[runtimeItem].Set();
                b.Subscribe(itemEvents[runtimeItem], a, false);

                lock (tagItems)
                {
                    tagItems.Add(c);
                }

                GText gText = new GText();
                gText.setExpressionAddressITag();
                gText.Text.Expression = b.ValueString;
                // The new entry shows the tag's current value string and goes at position 0.
                InsertItem(c, b.ValueString, gText, 0);
                return;
            }

            if (!tagItems.Contains(c))
            {
                return;
            }

            // The event is shared by every linked item with the same property and index, so it is
            // kept while another of them stays linked.
            if (b != null && itemEvents.ContainsKey(runtimeItem) &&
                !tagItems.Exists(t => !t.Equals(c) && new GComboBoxRuntimeItem { TagName = t.Property, Index = t.TagIndex }.Equals(runtimeItem)))
            {
                b.Subscribe(itemEvents[runtimeItem], a, false);
                lock (itemEvents)
                {
                    itemEvents.Remove(runtimeItem);
                }
            }

            lock (tagItems)
            {
                tagItems.Remove(c);
            }

            // Only the first entry whose Tag equals c is removed; breaking right away stops
            // enumeration after Items changes.
            foreach (ComboBoxItem comboBoxItem in comboBox.Items)
            {
                if (comboBoxItem.Tag is GComboBoxTagItem gComboBoxTagItem && gComboBoxTagItem.Equals(c))
                {
                    comboBox.Items.Remove(comboBoxItem);
                    break;
                }
            }
        }
        #endregion
    }
}
