/*
 * Rebuilds the combo box's entries in three passes. It first empties the control, handing each
 * tag-bound entry's stored handler back to its tag property and dropping the matching records from
 * itemEvents, tagItems and tags. It then reconciles runtime items against tagProperties. Last, it
 * re-adds the configured comboItems and then the runtime items from enabledByItem. One running
 * index numbers the configured items first and continues into the runtime items.
 */
using ConfigSuite.AttributeHelper;
using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region METHODS
        public void UpdateGComboBox()
        {
            // Without a control nothing is cleared, so all bookkeeping collections keep their
            // current contents.
            if (comboBox == null)
                return;
            ItemCollection items = comboBox.Items;

            lock (items)
            {
                #region CLEAR ITEMS
                // Always works on entry 0 and removes it at the end of the pass, so the loop ends
                // once the control is empty.
                while (comboBox.Items.Count > 0)
                {
                    ComboBoxItem comboBoxItem = comboBox.Items[0] as ComboBoxItem;

                    if (comboBoxItem != null &&
                        comboBoxItem.Tag is GComboBoxTagItem)
                    {
                        GComboBoxTagItem tagItem = (GComboBoxTagItem)comboBoxItem.Tag;
                        ITagProperty property;

                        // A missing property becomes null instead of an exception, so clearing
                        // continues for the remaining entries.
                        try
                        {
                            property = ViewerTagManager.GetTagProperty(tagItem.Property, true);
                        }
                        catch (TagPropertyNotFoundException)
                        {
                            property = null;
                        }

                        // Built only to serve as the lookup key into itemEvents, using the same
                        // name and index as the tag item.
                        GComboBoxRuntimeItem runtimeItem = new GComboBoxRuntimeItem();
                        runtimeItem.TagName = tagItem.Property;
                        runtimeItem.Index = tagItem.TagIndex;

                        // If the tag property is not found, the stored entry stays in itemEvents;
                        // it is removed only after being handed back to the property.
                        if (property != null &&
                            itemEvents.ContainsKey(runtimeItem))
                        {
                            // This runs before the removal because the handler is read from the
                            // itemEvents entry.
                            property.Subscribe(itemEvents[runtimeItem], false, false);

                            lock (itemEvents)
                                itemEvents.Remove(runtimeItem);
                        }

                        if (tagItems.Contains(tagItem))
                        {
                            lock (tagItems)
                                tagItems.Remove(tagItem);
                        }

                        // Matches on TagIndex alone, and only the first match is removed.
                        GComboBoxTag tag = tags.FirstOrDefault(t => t.Index == tagItem.TagIndex);

                        if (tag != null)
                        {
                            lock (tags)
                                tags.Remove(tag);
                        }
                    }

                    // Removes every entry whatever its Tag holds, so plain text entries are
                    // cleared too.
                    comboBox.Items.RemoveAt(0);
                }
                #endregion

                #region UPDATE TAG VALIDITY
                // Also runs when only leftover itemEvents remain, for example entries whose
                // property lookup failed above.
                if ((tagProperties != null && tags != null && tags.Count > 0) ||
                    (itemEvents != null && itemEvents.Count > 0))
                    SynchronizeRuntimeItems(tagProperties.Keys.ToList());
                #endregion

                #region ITEMS
                int index = 0;

                foreach (GText item in comboItems)
                {
                    // An item counts as tag-bound when AddressTag is set or its text starts with
                    // "#". It subscribes using LastValidText, while literal items are inserted by
                    // their current text.
                    if (item.AddressTag ||
                        item.Text.Expr.StartsWith("#"))
                    {
                        item.SubscribeQualities(_engine, true);
                        SubscribeTag(_engine, true, item.LastValidText.Expr, index, this, "");
                        SubscribeItemTag(item.LastValidText.Expr, index, true, "");
                    }
                    else if (pendingItems == null ||
                             !ContainsItem(item))
                        InsertItem(null, item.Text.Expression, item, 0);

                    // The index grows for literal items too, so with 3 configured items the first
                    // runtime item gets index 3.
                    index++;
                }

                // Holds the control's count after the configured items are handled and before any
                // runtime items are processed.
                cachedItemCount = comboBox.Items.Count;
                #endregion

                #region RUNTIME ITEMS
                if (enabledByItem != null)
                {
                    foreach (KeyValuePair<GComboBoxRuntimeItem, Boolean> keyValue in enabledByItem)
                    {
                        // Enabled entries are subscribed as tags. The others are inserted as
                        // literal text at their own Index, unless runtimeItems already contains
                        // them.
                        if (keyValue.Value)
                        {
                            // TagName holds two parts split at ';', as in "A;B". The first part is
                            // the tag name, and the second part goes to SubscribeTag as its final
                            // argument.
                            SubscribeTag(_engine, true, keyValue.Key.TagName.Split(';')[0], index, this, keyValue.Key.TagName.Split(';')[1]);
                            SubscribeItemTag(keyValue.Key.TagName.Split(';')[0], index, true, "");
                        }
                        else if (runtimeItems == null ||
                                 !runtimeItems.Contains(keyValue.Key))
                            InsertItem(null, keyValue.Key.TagName.Split(';')[0], null, keyValue.Key.Index);

                        index++;
                    }
                }
                #endregion
            }
        }

        #endregion
    }
}
