/*
 * Keeps a list box's entries tied to tag values. Entries are either static text items or runtime
 * items added by script. Runtime items are keyed by "NAME;MEMBER" strings, and a flag records
 * whether each one is tag-bound. When a screen tag is renamed, every row that refers to it is
 * found by position and subscribed again under the resolved name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Windows.Input;
using Kernel.Tag;
using Kernel;
using ConfigSuite.RuntimeConfiguration;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Graphics.Controls;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        public void RemoveSelectedItem()
        {
            // A SelectedIndex of -1 means nothing is selected, so the call does nothing in that
            // case.
            if (m_oListBox.SelectedIndex > -1)
            {
                RemoveItemAt(m_oListBox.SelectedIndex);
            }
        }

        private void CompiledObject_ScreenTagChanging(string screenTagName)
        {
            String screenTagNameNew = "";
            // Strips every '#' and then prefixes exactly one, so "##Speed" and "Speed" both become
            // "#Speed".
            screenTagName = "#" + screenTagName.Replace("#", "");
            if (screenTagName.Contains('#'))
            {
                screenTagNameNew = GetScreenTagName(screenTagName, true);
            }
            // Rows are not subscribed again when the lookup returns an empty string or the literal
            // "?????".
            if (!string.IsNullOrEmpty(screenTagNameNew) && !screenTagNameNew.Equals("?????")) {
                foreach (Int32 oldIdx in GetScreenTagIndex(screenTagName)) {
                    SubscribeTagSize(screenTagNameNew, oldIdx, false, "");
                    SubscribeTag(_engine, false, screenTagNameNew, oldIdx, this, "");
                }
            }
        }

        /// <summary>
        /// Row numbers run across _items first and then continue through _runtimeItems. For
        /// example, with 3 static items, a match on the second runtime item yields 4.
        /// </summary>
        private List<int> GetScreenTagIndex(string screenTagName)
        {
            List<int> lst = new List<int>();
            int item_idx = 0;
            foreach (GText item in _items)
            {
                // Static items match only when they are address tags and their expression equals
                // the name exactly, with case significant.
                if (item.AddressTag && item.Text.Expr.Equals(screenTagName)) {
                    lst.Add(item_idx);
                }
                item_idx++;
            }
            foreach (var item in _runtimeItems)
            {
                // Runtime keys are compared on the part before ';' and without regard to case.
                if (item.Key.TagName.ToString().Split(';')[0].ToUpper().Equals(screenTagName.ToUpper()))
                {
                    lst.Add(item_idx);
                }
                item_idx++;
            }
            return lst;
        }

        private Dictionary<string, string> _gtItems_getScreenTag()
        {
            if(ParentDocument != null && ParentDocument.ScreenTags != null && ParentDocument.ScreenTags.Dic != null)
            {
                return ParentDocument.ScreenTags.Dic;
            }

            // A new empty dictionary is returned when any link in the chain is null, so anything
            // added to it is not kept.
            return new Dictionary<string, string>();
        }

        private void _gtItems_UpdateItemsEvent()
        {
            if (!Program.IsRuntime)
            {
                // Changes are flagged only at design time, not at runtime.
                hasChangedItems = true;
            }
        }

        public void InsertRuntimeItems(String itemName, String member, Boolean isTag, Boolean isScreenTag)
        {
            // The selection is saved here and restored at the end, because inserting or rebuilding
            // may move it.
            var idx = m_oListBox.SelectedIndex;
            if (!isTag) {
                if (_runtimeItems == null)
                {
                    _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();
                }
                // The row is inserted at the current runtime count, and that same count becomes
                // the new item's Index before the add.
                InsertItem(null, itemName, null, _runtimeItems.Count);
                GListBoxRuntimeItem tagItem = new GListBoxRuntimeItem();
                tagItem.TagName = String.Format("{0};{1}", itemName, member.ToUpper());
                tagItem.Index = _runtimeItems.Count;
                _runtimeItems.Add(tagItem, false);
            }
            else if (isScreenTag) {
                // The screen tag name is normalised to a single leading '#', the same way as in
                // CompiledObject_ScreenTagChanging.
                itemName = "#" + itemName.Replace('#'.ToString(), "");
                GListBoxRuntimeItem tagName = new GListBoxRuntimeItem();
                tagName.TagName = String.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                tagName.Index = _runtimeItems.Count;
                // The key is added only when no equal key exists; a repeat keeps the existing
                // entry.
                if (!_runtimeItems.ContainsKey(tagName))
                {
                    _runtimeItems.Add(tagName, true);
                }
                if (itemName.Contains('#'))
                {
                    itemName = GetScreenTagName(itemName, true);
                }
                UpdateGListBox();
            }
            else {
                // Every '@' is removed before upper-casing. For example, "@Motor" with member
                // "speed" gives "MOTOR;SPEED".
                itemName = itemName.Replace('@'.ToString(), "");
                GListBoxRuntimeItem tagName = new GListBoxRuntimeItem();
                tagName.TagName = String.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                tagName.Index = _runtimeItems.Count;
                if (!_runtimeItems.ContainsKey(tagName))
                {
                    _runtimeItems.Add(tagName, true);
                }
                UpdateGListBox();
            }
            m_oListBox.SelectedIndex = idx;
            hasChanhedItemsFromScript = true;
        }
    }
}
