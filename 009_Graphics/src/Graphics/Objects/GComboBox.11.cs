/*
 * Adds and removes entries of a WPF combo box while it runs, and keeps the side collections in
 * step with the visible item list. The code treats the first cachedItemCount items as cached
 * entries. Entries after them line up with the order of the enabledByItem dictionary. Inserting
 * records a keyed runtime item and sets clearPending. Removing moves an item's descriptor into
 * pendingItems or runtimeItems and detaches any tag handler and link before the item leaves
 * comboBox.Items.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Xml.Serialization;
using WPFHelpers;


namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Public methods

        /// <summary>
        /// Tag entries are only registered in enabledByItem (value true) and the list is rebuilt by
        /// UpdateGComboBox. Plain text entries are inserted at once and registered with value
        /// false.
        /// </summary>
        public void InsertRuntimeItems(string itemName, string member, bool isTag, bool isScreenTag)
        {
            // Inserting can shift or reset the selection, so the index is saved and put back at
            // the end.
            int old_selItem = comboBox.SelectedIndex;

            if (isTag)
            {
                if (enabledByItem == null)
                    enabledByItem = new Dictionary<GComboBoxRuntimeItem, bool>();
                if (isScreenTag)
                {
                    // Removing every '#' and adding one in front gives a single leading '#', so
                    // "A#B" becomes "#AB".
                    itemName = "#" + itemName.Replace("#", "");
                    GComboBoxRuntimeItem item = new GComboBoxRuntimeItem();
                    // The key text is "NAME;MEMBER" in upper case, so names that differ only in
                    // case produce the same key text.
                    item.TagName = string.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                    // The new entry's index is the dictionary size before it is added, so entries
                    // are numbered 0, 1, 2 in order of insertion.
                    item.Index = enabledByItem.Count;
                    if (!enabledByItem.ContainsKey(item))
                        enabledByItem.Add(item, true);
                    if (itemName.Contains('#'))
                        itemName = GetScreenTagName(itemName, true);
                }
                else
                {
                    itemName = itemName.Replace("@", "");
                    GComboBoxRuntimeItem item = new GComboBoxRuntimeItem();
                    item.TagName = string.Format("{0};{1}", itemName.ToUpper(), member.ToUpper());
                    item.Index = enabledByItem.Count;
                    if (!enabledByItem.ContainsKey(item))
                        enabledByItem.Add(item, true);
                }
                UpdateGComboBox();
            }
            else
            {
                if (enabledByItem == null)
                    enabledByItem = new Dictionary<GComboBoxRuntimeItem, bool>();
                // The insert position is the current enabledByItem count, the same number used as
                // the runtime item's Index below.
                InsertItem(null, itemName, null, enabledByItem.Count);
                GComboBoxRuntimeItem item = new GComboBoxRuntimeItem();
                // Unlike the tag branches, the item name keeps its case here; only the member is
                // upper-cased.
                item.TagName = string.Format("{0};{1}", itemName, member.ToUpper());
                item.Index = enabledByItem.Count;
                enabledByItem.Add(item, false);
            }
            comboBox.SelectedIndex = old_selItem;
            clearPending = true;
        }

        public void RemoveSelectedItem()
        {
            if (comboBox.SelectedIndex > -1)
            {
                RemoveItemAt(comboBox.SelectedIndex);
            }
        }

        /// <summary>
        /// Out-of-range indexes, including -1 from an empty selection, do nothing.
        /// </summary>
        public void RemoveItemAt(int index)
        {
            if (index > -1 && index < comboBox.Items.Count)
            {
                ItemHolder holder = new ItemHolder();
                holder.Item = comboBox.Items[index] as ComboBoxItem;

                if (holder.Item != null && holder.Item.Tag != null)
                {
                    if (holder.Item.Tag is GComboBoxTagItem)
                    {
                        TagHolder tagHolder = new TagHolder();
                        tagHolder.TagItem = (GComboBoxTagItem)holder.Item.Tag;
                        // The tag's property text doubles as the runtime item's TagName, which is
                        // the key under which a handler was stored in m_TagAssociationIntEvent.
                        ITagProperty tag = ViewerTagManager.GetTagProperty(tagHolder.TagItem.Property, true);
                        GComboBoxRuntimeItem runtimeItem = new GComboBoxRuntimeItem();
                        runtimeItem.TagName = tagHolder.TagItem.Property;
                        runtimeItem.Index = tagHolder.TagItem.TagIndex;
                        if (tag != null && m_TagAssociationIntEvent.ContainsKey(runtimeItem))
                        {
                            // The stored handler is passed back to Subscribe before its entry is
                            // dropped from the map.
                            tag.Subscribe(m_TagAssociationIntEvent[runtimeItem], false, false);
                            lock (m_TagAssociationIntEvent)
                            {
                                m_TagAssociationIntEvent.Remove(runtimeItem);
                            }
                        }
                        if (tagItems.Contains(tagHolder.TagItem))
                        {
                            lock (tagItems)
                            {
                                tagItems.Remove(tagHolder.TagItem);
                            }
                        }
                        // Search the tag associated (if there is one) in the link collection.
                        GComboBoxTag t = tags.FirstOrDefault<GComboBoxTag>(tagHolder.MatchesTag);
                        if (t != null)
                        {
                            lock (tags)
                            {
                                tags.Remove(t);
                            }
                        }
                        // An index below cachedItemCount is a cached item, so it is queued in
                        // pendingItems and the cached count shrinks by one. This keeps the
                        // boundary correct for the items that follow.
                        if (index < cachedItemCount)
                        {
                            pendingItems.Add(runtimeItem);
                            cachedItemCount--;
                        }
                        else
                            runtimeItems.Add(runtimeItem);
                    }
                    else if (holder.Item.Tag is Graphics.Objects.Properties.GText)
                    {
                        if (index < cachedItemCount)
                        {
                            pendingItems.Add(holder.Item.Tag);
                            cachedItemCount--;
                        }
                    }
                    else if (holder.Item.Tag is GComboBoxRuntimeItem)
                        runtimeItems.Add((GComboBoxRuntimeItem)holder.Item.Tag);
                }
                else
                {
                    // Items without a Tag map to enabledByItem by their offset past the cached
                    // items. With cachedItemCount 3 and index 5, this picks the dictionary entry
                    // at position 2.
                    List<GComboBoxRuntimeItem> keys = enabledByItem.Keys.ToList<GComboBoxRuntimeItem>();
                    if (keys.Find(holder.MatchesItem) != null && index - cachedItemCount < enabledByItem.Count)
                        runtimeItems.Add(enabledByItem.ElementAt(index - cachedItemCount).Key);
                }
                if (itemTexts != null && holder.Item != null && itemTexts.ContainsKey(holder.Item))
                    itemTexts.Remove(holder.Item);

                // The item is removed from the control only after all bookkeeping has read it
                // through holder.
                comboBox.Items.RemoveAt(index);

                if (comboBox.Items.Count == 0)
                {
                    // When the list becomes empty, the local WindowBrushKey resource is removed
                    // from the combo box.
                    comboBox.Resources.Remove(System.Windows.SystemColors.WindowBrushKey);
                }
                clearPending = true;
            }
        }

        public void RemoveAllItems()
        {
            // Removing index 0 again and again sends each item through RemoveItemAt, so its
            // handler, link and pending or runtime record are all handled.
            while (comboBox.Items.Count > 0)
                RemoveItemAt(0);
        }
        #endregion Public methods
    }
}
