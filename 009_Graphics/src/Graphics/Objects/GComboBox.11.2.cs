using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.AttributeHelper;
using Graphics.Adjusts;
using Graphics.Objects.Properties;
using Graphics.ValueConverters;
using Kernel.Tag;
using Kernel.WPF;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Inserts a runtime item into the combo box.
        /// Tag items are registered under an upper-case name for consistent matching;
        /// static labels are inserted as visible entries and registered as runtime items.
        /// </summary>
        /// <param name="itemName">Original item label or tag.</param>
        /// <param name="member">Member name of the tag without the item prefix.</param>
        /// <param name="isTag">True if the item is bound to a tag, false if it is a static label.</param>
        /// <param name="isScreenTag">True if the item refers to a screen tag (HMI local tag).</param>
        public void InsertRuntimeItems(string itemName, string member, bool isTag, bool isScreenTag)
        {
            GComboBoxRuntimeItem itemUpper;
            GComboBoxRuntimeItem itemBadWhite;
            int selectedIndex;
            // Keep the currently selected index so that we can restore it after
            // the items set has been rebuilt.
            selectedIndex = comboBox.SelectedIndex;

            if (isTag)
            {
                if (isScreenTag)
                {
                    // Screen tags get exactly one leading '#': any '#' already in the name is
                    // stripped first, so a name given with or without it ends up the same.
                    itemName = "#" + itemName.Replace('#'.ToString(), "");
                }
                else
                {
                    itemName = itemName.Replace('@'.ToString(), "");
                }

                // Create a normalized version of the item label and member
                // to keep tag names consistent (upper-case) for all lookups.
                itemUpper = new GComboBoxRuntimeItem();
                // The key is "NAME;MEMBER" in upper case, so the same tag given in different case
                // maps to one entry and is only added once.
                itemUpper.TagName = string.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                // Index is taken before the add, so the first runtime item gets 0, the next 1, and
                // so on.
                if (ItemSelections == null)
                {
                    ItemSelections = new Dictionary<GComboBoxRuntimeItem, bool>();
                }
                itemUpper.Index = ItemSelections.Count;
                if (!ItemSelections.ContainsKey(itemUpper))
                {
                    ItemSelections.Add(itemUpper, true);
                }

                // The name is resolved only after registration, so the key stays "#NAME" and not
                // the resolved name.
                if (isScreenTag && itemName.Contains('#'))
                {
                    itemName = GetScreenTagName(itemName, true);
                }

                UpdateGComboBox();
            }
            else
            {
                if (ItemSelections == null)
                {
                    ItemSelections = new Dictionary<GComboBoxRuntimeItem, bool>();
                }
                // Static labels are added visibly at the end and registered with false, which
                // marks them as not linked to a tag.
                InsertItem(null, itemName, null, ItemSelections.Count);

                // Keep the label as given but upper-case the member.
                itemBadWhite = new GComboBoxRuntimeItem();
                // Unlike tag entries, the label keeps its case, so "Start" and "START" become
                // separate keys; a duplicate key makes Add throw.
                itemBadWhite.TagName = string.Format("{0};{1}", itemName, member.ToUpper());
                itemBadWhite.Index = ItemSelections.Count;
                ItemSelections.Add(itemBadWhite, false);
            }

            // The selection saved on entry is put back, since rebuilding or inserting the items
            // may change it.
            comboBox.SelectedIndex = selectedIndex;
            isRefreshing = true;
        }

        /// <summary>
        /// Removes the currently selected item from the combo box (if any selection exists).
        /// </summary>
        public void RemoveSelectedItem()
        {
            if (comboBox.SelectedIndex > -1)
            {
                this.RemoveItemAt(comboBox.SelectedIndex);
            }
        }
        /// <summary>
        /// Removes an item (visual element or tag) from the combo box at the specified visual index.
        /// Handles tag-based items, static texts, runtime items and entries without a tag.
        /// </summary>
        /// <param name="index">Visual index of the item to remove.</param>
        public void RemoveItemAt(int index)
        {
            if (-1 >= index
                || index >= comboBox.Items.Count)
                return;

            ItemContext itemContext = new ItemContext();
            itemContext.Item = comboBox.Items[index] as ComboBoxItem;
            ComboBoxItem comboBoxItem = itemContext.Item;
            if (comboBoxItem == null || comboBoxItem.Tag == null)
            {
                // An entry with no Tag is treated as a runtime item; its position in
                // ItemSelections is its visual index minus ItemCount, because design-time entries
                // come first. The bounds check keeps ElementAt from throwing when the offset runs
                // past the dictionary.
                if (ItemSelections.Keys.ToList().Find(itemContext.Matches) != null
                    && index - ItemCount < ItemSelections.Count)
                {
                    runtimeItems.Add(System.Linq.Enumerable.ElementAt(this.ItemSelections, index - ItemCount).Key);
                }
            }
            else if (comboBoxItem.Tag is GComboBoxTagItem)
            {
                TagItemContext tagContext = new TagItemContext();
                tagContext.TagItem = (GComboBoxTagItem)comboBoxItem.Tag;
                GComboBoxTagItem item = tagContext.TagItem;
                ITagProperty tagProperty = ViewerTagManager.GetTagProperty(item.Property, true);

                GComboBoxRuntimeItem itemToRemove;
                itemToRemove = new GComboBoxRuntimeItem();
                itemToRemove.TagName = item.Property;
                itemToRemove.Index = item.TagIndex;
                // The lookup key is rebuilt from Property and TagIndex, so it only matches if
                // itemEvents was keyed the same way. The handler is unsubscribed before its entry
                // is dropped, so no further value changes reach the removed entry.
                if (tagProperty != null && itemEvents.ContainsKey(itemToRemove))
                {
                    tagProperty.Subscribe(itemEvents[itemToRemove], false, false);
                    lock (itemEvents)
                    {
                        itemEvents.Remove(itemToRemove);
                    }
                }

                if (tagItems.Contains(item))
                {
                    lock (tagItems)
                    {
                        tagItems.Remove(item);
                    }
                }

                GComboBoxTag gTag = this.tags.FirstOrDefault(tagContext.Matches);
                if (gTag != null)
                {
                    lock (tags)
                    {
                        tags.Remove(gTag);
                    }
                }

                // Indices below ItemCount belong to design-time entries, so the removal is kept in
                // pendingObjects and ItemCount shrinks to keep the runtime offset right. Higher
                // indices are runtime entries and go to runtimeItems instead.
                if (index < ItemCount)
                {
                    pendingObjects.Add(itemToRemove);
                    ItemCount--;
                }
                else
                {
                    runtimeItems.Add(itemToRemove);
                }
            }
            else if (comboBoxItem.Tag is GText)
            {
                if (index < ItemCount)
                {
                    pendingObjects.Add(comboBoxItem.Tag);
                    ItemCount--;
                }
            }
            else if (comboBoxItem.Tag is GComboBoxRuntimeItem)
            {
                runtimeItems.Add((GComboBoxRuntimeItem)comboBoxItem.Tag);
            }

            if (itemTextMap != null && comboBoxItem != null)
            {
                if (itemTextMap.ContainsKey(comboBoxItem))
                    itemTextMap.Remove(comboBoxItem);
            }

            // The item is taken out of the visual list only after all bookkeeping, because the
            // branches above read it by index.
            this.comboBox.Items.RemoveAt(index);

            if (comboBox.Items.Count == 0)
            {
                // Once the list is empty the window brush override is dropped, so the empty box
                // falls back to the default colour.
                this.comboBox.Resources.Remove(SystemColors.WindowBrushKey);
            }

            isRefreshing = true;
        }
        /// <summary>
        /// Removes all items (visual elements, static texts and tag-based items) from the combo box.
        /// </summary>
        public void RemoveAllItems()
        {
            // Index 0 is removed each pass because every removal shifts the remaining items down.
            while (this.comboBox.Items.Count > 0)
            {
                RemoveItemAt(0);
            }
        }
    }
}
