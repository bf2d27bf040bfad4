/*
 * Removes list box items at runtime while recording what was removed, and rebuilds the designer
 * item list before serialization. RemoveItemAt sorts each item by the type of its Tag, drops any
 * tag subscriptions the item held, and records it in _removedItems or _removedRuntimeItems
 * depending on whether it sits before _runtimeItemsInitialIndex. RemoveAllItems repeats that
 * removal at index 0 until the box is empty. The OnSerializing hook rebuilds _items only when
 * hasChangedItems is set, then clears the flag.
 */
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Controls;
using ListBoxBindings;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        public void RemoveItemAt(int index)
        {
            // Indexes outside the item range return without removing anything or throwing.
            if (index <= -1)
                return;

            if (index >= m_oListBox.Items.Count)
                return;

            var matcher = new ListBoxItemMatcher();
            matcher.cbItem = m_oListBox.Items[index] as ListBoxItem;
            var item = matcher.cbItem;

            // An untagged item is recorded only if its content matches a key of _runtimeItems, and
            // the key is then picked by position relative to _runtimeItemsInitialIndex: with an
            // initial index of 3, removing index 5 records the third key.
            if (item == null || item.Tag == null)
            {
                if (_runtimeItems.Keys.ToList().Find(matcher.MatchesItemContent) != null)
                    if (index - _runtimeItemsInitialIndex < _runtimeItems.Count)
                        _removedRuntimeItems.Add(_runtimeItems.ElementAt(index - _runtimeItemsInitialIndex).Key);
            }

            else if (item.Tag is GListBoxTagItem)
            {
                var tag = (GListBoxTagItem) item.Tag;
                var tagProperty = Kernel.Tag.ViewerTagManager.GetTagProperty(tag.Property, true);
                var runtimeItem = new GListBoxRuntimeItem() { TagName = tag.Property, Index = tag.TagIndex };

                if (tagProperty != null)
                    if (m_deDynamicEvents.ContainsKey(runtimeItem))
                    {
                        tagProperty.Subscribe(m_deDynamicEvents[runtimeItem], false, false);
                        lock (m_deDynamicEvents)
                            m_deDynamicEvents.Remove(runtimeItem);
                    }

                // The item is dropped from all three subscription collections so that later tag
                // updates no longer target it.
                if (m_lSubscribedItems.Contains(tag))
                    lock (m_lSubscribedItems)
                        m_lSubscribedItems.Remove(tag);  

                var property = m_lSubscribedTags.FirstOrDefault(x => x.CompareTo(tag) == 0);
                if (property != null)
                    lock (m_lSubscribedTags)
                        m_lSubscribedTags.Remove(property);

                // Items before _runtimeItemsInitialIndex are the static ones, and removing one
                // shifts the runtime block down by one place, so the index is decremented to keep
                // the offset arithmetic above correct.
                if (index < _runtimeItemsInitialIndex)
                {
                    _removedItems.Add(runtimeItem);
                    _runtimeItemsInitialIndex--;
                }
                else
                {
                    _removedRuntimeItems.Add(runtimeItem);
                }
            }

            else if (item.Tag is GText)
            {
                // A GText item at or after the initial index is removed from the box without being
                // recorded.
                if (index < _runtimeItemsInitialIndex)
                {
                    _removedItems.Add(item.Tag);
                    _runtimeItemsInitialIndex--;
                }
            }

            else if (item.Tag is GListBoxRuntimeItem)
            {
                _removedRuntimeItems.Add((GListBoxRuntimeItem) item.Tag);
            }

            if (_itemTextDictionary != null)
                if (_itemTextDictionary.ContainsKey(item))
                    _itemTextDictionary.Remove(item);

            m_oListBox.Items.RemoveAt(index);
            hasChanhedItemsFromScript = true;
        }

        public void RemoveAllItems()
        {
            while(m_oListBox.Items.Count > 0)
            {
                // Index 0 is removed on each pass because RemoveAt shifts the remaining items
                // down.
                RemoveItemAt(0);
            }
        }

        private void UpdateItemsFromProperty()
        {
            // When the text is empty, the item list is cleared without reading any headers.
            if (string.IsNullOrEmpty(_gtItems.TextBlock.Text))
            {
                _items.Clear();
                return;
            }


            _items.Clear();
            foreach (var item in _gtItems.Items)
            {
                // Only a header without an error updates LastValidItem, so an item whose header
                // has an error keeps its last valid expression.
                if (string.IsNullOrEmpty(item.Header.Error))
                {
                    item.LastValidItem = item.Header.Expression;
                    item.Text = item.Header.Expression;
                }

                var text = new GText();
                text.LoadContainer(this);
                // A null LastValidItem gives an empty expression, and LastValidText is set only
                // when a value exists.
                text.Text.Expression = item.LastValidItem?.Trim() ?? "";
                if (item.LastValidItem != null)
                    text.LastValidText.Expression = item.LastValidItem.Trim();

                text.setExpressionAddressITag();
                _items.Add(text);
            }
        }


        public override Type getScriptWrapper()
        {
            return typeof(IListBox);
        }

        public override IAbstractGObject getScriptWrapperObject()
        {
            return new ListBoxAdapter(this);
        }

        [OnSerializing]
        void Serializing(StreamingContext c)
        {
            CheckSave(ref _selectionChanged);
            if (hasChangedItems)
            {
                UpdateItemsFromProperty();
                hasChangedItems = false;
            }
        }
    }
}
