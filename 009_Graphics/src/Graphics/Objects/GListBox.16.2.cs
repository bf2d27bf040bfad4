/*
 * Removes list box entries at run time while recording what was removed, rebuilds the design-time
 * text items from the items property, and exposes the script wrapper. RemoveItemAt treats
 * _runtimeItemsInitialIndex as the boundary between design-time entries (below it) and entries
 * added at run time (at or above it). Removed entries go into _removedItems or
 * _removedRuntimeItems, and removing a design-time entry moves the boundary down. RemoveAllItems
 * reuses that path, and serialization first rebuilds _items when hasChangedItems is set.
 */
using Kernel.Tag;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Collections.Generic;
using Graphics.Objects.Interfaces;
using Graphics.Objects.Properties;
using System.Windows.Documents;
using System.Windows.Media.Effects;
using System.Collections.Concurrent;
using Graphics.CommonControlWindows;
using Graphics.Objects.Animations;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        public void RemoveItemAt(int index)
        {
            // Out-of-range indexes, including negative ones, are ignored and nothing changes.
            if (index > -1 && index < (m_oListBox as ListBox).Items.Count)
            {
                ListBoxItemHolder itemHolder = new ListBoxItemHolder();
                itemHolder.cbItem = (m_oListBox as ListBox).Items[index] as ListBoxItem;
                if (itemHolder.cbItem != null && itemHolder.cbItem.Tag != null)
                {
                    if (itemHolder.cbItem.Tag is GListBoxTagItem)
                    {
                        TagItemHolder tagHolder = new TagItemHolder();
                        tagHolder.property = (GListBoxTagItem)itemHolder.cbItem.Tag;
                        ITagProperty reader = ViewerTagManager.GetTagProperty(tagHolder.property.Property, true);

                        //dynamic item
                        GListBoxRuntimeItem item = new GListBoxRuntimeItem();
                        item.TagName = tagHolder.property.Property;
                        item.Index = tagHolder.property.TagIndex;
                        if (reader != null && m_deDynamicEvents.ContainsKey(item))
                        {
                            // The stored handler is passed back to the tag reader before its
                            // dictionary entry is dropped.
                            reader.Subscribe(m_deDynamicEvents[item], false, false);
                            lock (m_deDynamicEvents)
                            {
                                m_deDynamicEvents.Remove(item);
                            }
                        }

                        if (m_lSubscribedItems.Contains(tagHolder.property))
                        {
                            //reset the item logic
                            List<GListBoxTagItem> lSubscribedItems = m_lSubscribedItems;
                            lock (lSubscribedItems)
                            {
                                m_lSubscribedItems.Remove(tagHolder.property);
                            }
                        }

                        // Finds the subscribed tag that the holder's match predicate accepts; when
                        // none matches, the tag list is left unchanged.
                        GListBoxTag tag2 = m_lSubscribedTags.FirstOrDefault(tagHolder.MatchesTag);

                        if (tag2 != null)
                        {
                            //reset the tag logic
                            List<GListBoxTag> lSubscribedTags = m_lSubscribedTags;
                            lock (lSubscribedTags)
                            {
                                m_lSubscribedTags.Remove(tag2);
                            }
                        }

                        // Example: with the boundary at 3, removing index 1 records a design-time
                        // removal and lowers the boundary to 2, because the later entries shift
                        // down by one.
                        if (index >= _runtimeItemsInitialIndex)
                        {
                            _removedRuntimeItems.Add(item);
                        }
                        else
                        {
                            _removedItems.Add(item);
                            _runtimeItemsInitialIndex--;
                        }
                    }
                    else if (itemHolder.cbItem.Tag is GText)
                    {
                        // Plain text entries are recorded only when they are design-time entries;
                        // at or above the boundary nothing is recorded.
                        if (index < _runtimeItemsInitialIndex)
                        {
                            _removedItems.Add(itemHolder.cbItem.Tag);
                            _runtimeItemsInitialIndex--;
                        }
                    }
                    else if (itemHolder.cbItem.Tag is GListBoxRuntimeItem)
                    {
                        _removedRuntimeItems.Add((GListBoxRuntimeItem)itemHolder.cbItem.Tag);
                    }
                }
                else if (_runtimeItems.Keys.ToList().Find(itemHolder.MatchesRuntimeItem) != null)
                {
                    if (index - _runtimeItemsInitialIndex < _runtimeItems.Count)
                    {
                        KeyValuePair<GListBoxRuntimeItem, bool> runtimeItem = _runtimeItems.ElementAt(index - _runtimeItemsInitialIndex);
                        _removedRuntimeItems.Add(runtimeItem.Key);
                    }
                }

                // The cached display text is dropped so the dictionary keeps no entry for a
                // removed item.
                if (_itemTextDictionary != null)
                {
                    if (_itemTextDictionary.ContainsKey(itemHolder.cbItem))
                    {
                        _itemTextDictionary.Remove(itemHolder.cbItem);
                    }
                }
                (m_oListBox as ListBox).Items.RemoveAt(index);
                hasChanhedItemsFromScript = true;
            }
        }

        public void RemoveAllItems()
        {
            // Always removing index 0 sends each item through the bookkeeping above. Each pass
            // removes one item, so the loop ends when the list is empty.
            while (((m_oListBox as ListBox).Items).Count > 0)
            {
                RemoveItemAt(0);
            }
        }
        private void UpdateItemsFromProperty()
        {
            // An empty items text clears _items and rebuilds nothing.
            if (!String.IsNullOrEmpty(_gtItems.TextBlock.Text))
            {
                _gtItems.TextBlock.Text.Split(';');
                _items.Clear();
                foreach (GItem item in _gtItems.Items)
                {
                    // Only error-free headers update the last valid value, so an item with a bad
                    // expression keeps its previous valid text.
                    if (String.IsNullOrEmpty(item.Header.Error))
                    {
                        item.LastValidItem = item.Header.Expression;
                        item.Text = item.Header.Expression;
                    }
                    // Each item becomes a new GText bound to this list box, with its expression
                    // trimmed.
                    GText gText = new GText();
                    gText.LoadContainer(this);
                    gText.Text.Expression = item.LastValidItem?.Trim();
                    if (item.LastValidItem != null)
                    {
                        gText.LastValidText.Expression = item.LastValidItem.Trim();
                    }
                    gText.setExpressionAddressITag();
                    _items.Add(gText);
                }
            }
            else
            {
                _items.Clear();
            }
        }

        public override Type getScriptWrapper()
        {
            return typeof(Graphics.Objects.ScriptObjects.IListBox);
        }
        public override Graphics.Objects.ScriptObjects.IAbstractGObject getScriptWrapperObject()
        {
            // Scripts see a wrapper object around this list box.
            return new ListBoxScripting.ListBoxScriptObject(this);
        }

        [OnSerializing]
        void Serializing(StreamingContext c)
        {
            // Pending property edits are turned into _items before the object is written, and the
            // flag is cleared so an unchanged object is not rebuilt.
            if (hasChangedItems)
            {
                UpdateItemsFromProperty();
                hasChangedItems = false;
            }
            CheckSave(ref _selectionChanged);
        }
    }
}
