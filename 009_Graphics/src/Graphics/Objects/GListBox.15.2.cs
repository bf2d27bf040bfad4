/*
 * Keeps a list box's runtime items and screen-tag subscriptions in step. When a screen tag
 * changes, its name is normalized and resolved, and each matching item position found by
 * GetScreenTagIndex is subscribed again for size and value. InsertRuntimeItems adds plain text
 * entries or tag-bound entries to _runtimeItems, whose positions are counted after the _items
 * entries. The current selection is saved before an insertion and restored afterwards.
 */
using System;
using System.Collections.Generic;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        private void CompiledObject_ScreenTagChanging(string screenTagName)
        {
            string text = "";
            // Removes every "#" and then prepends one, so "a#b" becomes "#ab" and the check below
            // holds.
            screenTagName = "#" + screenTagName.Replace("#", "");
            if (screenTagName.Contains("#"))
            {
                text = GetScreenTagName(screenTagName, hastash: true);
            }

            // Subscription is skipped when resolution returns an empty name or the literal
            // "?????".
            if (!string.IsNullOrEmpty(text) && !text.Equals("?????"))
            {
                foreach (int screenTagIndex in GetScreenTagIndex(screenTagName))
                {
                    SubscribeTagSize(text, screenTagIndex, unsubscribe: false, "");
                    SubscribeTag(_engine, unsubscribe: false, text, screenTagIndex, this, "");
                }
            }
        }

        /// <summary>
        /// One counter runs over _items first and then _runtimeItems, so with 3 items a match at
        /// the second runtime item gives index 4. Items match only when AddressTag is set,
        /// comparing Expr case-sensitively; runtime items compare the part of TagName before the
        /// first ';' ignoring case.
        /// </summary>
        private List<int> GetScreenTagIndex(string screenTagName)
        {
            List<int> list = new List<int>();
            int num = 0;
            IEnumerable<GText> items = _items;
            foreach (GText item in items)
            {
                if (item.AddressTag && item.Text.Expr.Equals(screenTagName))
                {
                    list.Add(num);
                }

                num++;
            }

            foreach (KeyValuePair<GListBoxRuntimeItem, bool> runtimeItem in _runtimeItems)
            {
                if (runtimeItem.Key.TagName.Split(';')[0].ToUpper().Equals(screenTagName.ToUpper()))
                {
                    list.Add(num);
                }

                num++;
            }

            return list;
        }

        private Dictionary<string, string> _gtItems_getScreenTag()
        {
            // Falls back to a new empty dictionary when any link in the chain is null, so the
            // result is never null.
            Dictionary<string, string> result = ((ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null) ? ParentDocument.ScreenTags.Dic : new Dictionary<string, string>());

            return result;
        }

        private void _gtItems_UpdateItemsEvent()
        {
            // The change flag is set only outside runtime.
            if (!ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
            {
                hasChangedItems = true;
            }
        }

        public void InsertRuntimeItems(string itemName, string member, bool isTag, bool isScreenTag)
        {
            // Saved so the selection index is put back after the insertion.
            int selectedIndex = m_oListBox.SelectedIndex;
            if (!isTag)
            {
                if (_runtimeItems == null)
                {
                    _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();
                }

                InsertItem(null, itemName, null, _runtimeItems.Count);
                GListBoxRuntimeItem gListBoxRuntimeItem = new GListBoxRuntimeItem();
                // Gives "name;MEMBER", e.g. ("Item", "val") becomes "Item;VAL"; unlike the tag
                // branches, the name keeps its case. The dictionary value false marks a non-tag
                // entry and true a tag entry.
                gListBoxRuntimeItem.TagName = string.Format("{0};{1}", itemName, member.ToUpper());
                gListBoxRuntimeItem.Index = _runtimeItems.Count;
                _runtimeItems.Add(gListBoxRuntimeItem, value: false);
            }
            else
            {
                if (isScreenTag)
                {
                    itemName = "#" + itemName.Replace("#", "");
                    GListBoxRuntimeItem gListBoxRuntimeItem2 = new GListBoxRuntimeItem();
                    gListBoxRuntimeItem2.TagName = string.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                    gListBoxRuntimeItem2.Index = _runtimeItems.Count;
                    // An entry equal to an existing key, by the key type's equality, is not added
                    // again.
                    if (!_runtimeItems.ContainsKey(gListBoxRuntimeItem2))
                    {
                        _runtimeItems.Add(gListBoxRuntimeItem2, value: true);
                    }

                    if (itemName.Contains("#"))
                    {
                        // Resolution happens after TagName is built, so the stored key keeps the
                        // "#" form.
                        itemName = GetScreenTagName(itemName, hastash: true);
                    }
                }
                else
                {
                    // Strips "@", so "@Tag1" with member "x" gives "TAG1;X".
                    itemName = itemName.Replace("@", "");
                    GListBoxRuntimeItem gListBoxRuntimeItem3 = new GListBoxRuntimeItem();
                    gListBoxRuntimeItem3.TagName = string.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                    gListBoxRuntimeItem3.Index = _runtimeItems.Count;
                    if (!_runtimeItems.ContainsKey(gListBoxRuntimeItem3))
                    {
                        _runtimeItems.Add(gListBoxRuntimeItem3, value: true);
                    }
                }

                UpdateGListBox();
            }

            m_oListBox.SelectedIndex = selectedIndex;
            hasChanhedItemsFromScript = true;
        }

        public void RemoveSelectedItem()
        {
            // An index of -1 means nothing is selected, so nothing is removed.
            if (m_oListBox.SelectedIndex > -1)
            {
                RemoveItemAt(m_oListBox.SelectedIndex);
            }
        }
    }
}
