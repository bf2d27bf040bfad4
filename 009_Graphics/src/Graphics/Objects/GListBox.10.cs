/*
 * Keeps a WPF ListBox selection in step with a text expression and cleans up records for
 * dynamically sized, tag-driven items. When the viewer tag manager is running, SetSelectedText
 * first refreshes the expression from its linked tag property. It then selects the item whose
 * content matches, or clears the selection, with checkEsignOnChanged held false while it changes
 * things. ClearDynamicTagsItems drops the subscribed tags and dynamic events whose names start
 * with each item's tag prefix, and prunes the removed-item lists. IsItemRemoved queries one of
 * those lists, and ClearItemTextDictionary empties the item text cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Graphics.Objects.Properties;
using Kernel.Tag;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, System.ICloneable, IEventHandler ,  INumberOfDecimals
    {
        /// <summary>
        /// Matching is by text: a string Content is compared directly and any other Content through
        /// ToString, against m_exprSelectedText.Expression.
        /// </summary>
        public void SetSelectedText()
        {
            ListBox lstbox = m_oListBox;
            ListBoxItem itemToSet = null;

            if (Kernel.Tag.ViewerTagManager.IsRunning)
            {
                string tag;
                ITagProperty prop = null;
                if (m_exprSelectedText.Expr != "")
                {
                    tag = Kernel.Tag.ViewerTagManager.GetPropertyFromName(m_exprSelectedText.Expr);
                    if (!string.IsNullOrEmpty(tag))
                    {
                        // The property name has the form "name;number", so "Motor;2" looks up tag
                        // "Motor" with index 2. The second part must parse as an int, or int.Parse
                        // throws.
                        prop = Kernel.Tag.ViewerTagManager.GetTagProperty(tag.Split(';')[0], int.Parse(tag.Split(';')[1]), true);

                        if (prop != null)
                        {
                            // The expression is assigned only when the tag value differs, so an
                            // unchanged tag causes no write.
                            if (m_exprSelectedText.Expression != prop.ValueString)
                            {
                                m_exprSelectedText.Expression = prop.ValueString;
                            }
                        }
                    }
                }
            }

            // An empty or missing list returns here, before checkEsignOnChanged is touched.
            if (lstbox == null || lstbox.Items.Count <= 0) return;
            // If the selected item already shows the expression's text, nothing needs to change,
            // so the method returns early.
            if (lstbox.SelectedIndex >= 0)
            {
                //Fix eseguito con le if di seguito riportate, 
                //notare che in caso di lista con elementi di classe ListBoxItem tale fix non è necessario in quanto costoro
                //hanno proprietà di Content di classe String, al contrario se pur apparentemente ListBoxItem è il tipo composito scelto al momento per
                //le liste di tipo testuale, la propreità Content utilizza anch'esso un'elemento interno di tipo ListBoxItem.
                //inoltre l'opportunità o meno di mantenere proprietà di Expression di tipo String o di ListBoxItem nei casi polimorfi a seconda
                //del tipo di lista la demando poichè necessità di definire la via esatta da seguire
                if (lstbox.Items[lstbox.SelectedIndex] as ListBoxItem is ListBoxItem item)
                    if (item.Content.ToString() == m_exprSelectedText.Expression)
                        return;
            }
            itemToSet = null;
            // The first item whose content matches wins. Items that are not ListBoxItem are never
            // matched.
            foreach (Object item in lstbox.Items)
            {
                if (item is ListBoxItem)
                {
                    ListBoxItem itemBox = (ListBoxItem)item;
                    if (itemBox.Content is string)
                    {
                        if ((string)itemBox.Content == m_exprSelectedText.Expression)
                        {
                            itemToSet = itemBox;
                            break;
                        }
                    }
                    else
                        if (itemBox.Content.ToString() == m_exprSelectedText.Expression)
                    {
                        itemToSet = itemBox;
                        break;
                    }
                }
            }

            // The flag stays false while the selection is changed from code, and every exit below
            // sets it back to true.
            checkEsignOnChanged = false;
            if (itemToSet != null)
            {
                if (lstbox.SelectedItem == null || !lstbox.SelectedItem.Equals(itemToSet))
                {
                    lstbox.SelectedItem = itemToSet;
                }
                // The current expression is stored as OnOpenValue, which records the value the
                // selection was set from.
                String s = SelectedText.Expression;
                SelectedText.OnOpenValue = s;
                if ((lstbox.SelectedItem != null) && (lstbox.SelectedItem.ToString() != s))
                    lstbox.SelectedItem = s;

                checkEsignOnChanged = true;
                return;
            }

            // With no matching item, a non-empty expression and the tag manager not running, the
            // current selection is left as it is.
            if (!string.IsNullOrEmpty(m_exprSelectedText.Expression) && !Kernel.Tag.ViewerTagManager.IsRunning)
            {
                checkEsignOnChanged = true;
                return;
            }

            // Otherwise the selection is cleared, and "-1" is written to the index expression only
            // when that expression is bound (its Expr is not empty).
            lstbox.SelectedIndex = -1;
            if (m_exprSelectedIndex.Expr != string.Empty)
                m_exprSelectedIndex.Expression = "-1";
            if ((lstbox.SelectedItem != null) && (lstbox.SelectedItem.ToString() != m_exprSelectedText.Expression))
                lstbox.SelectedItem = m_exprSelectedText.Expression;

            checkEsignOnChanged = true;
        }

        /// <summary>
        /// For each runtime item, this drops the tag and event records that share its tag-name
        /// prefix. It then keeps only the removed entries whose tag names the tag manager still
        /// reports.
        /// </summary>
        private void ClearDynamicTagsItems(List<GListBoxRuntimeItem> dynamicSizeItems)
        {
            if (dynamicSizeItems == null || dynamicSizeItems.Count == 0)
                return;
            
            foreach (GListBoxRuntimeItem pushbutton in dynamicSizeItems)
            {
                string tagName = pushbutton.TagName;
                string colService = "";

                // "@Motor;col" yields tagName "Motor" and colService "col". Without ';' the whole
                // name is used as given and colService stays empty.
                if (pushbutton.TagName.Contains(";"))
                {
                    tagName = pushbutton.TagName.Split(';')[0].Replace("@", "");
                    colService = pushbutton.TagName.Split(';')[1];
                }

                // The match is a prefix match, so "Motor" also catches "Motor2". ToList takes a
                // snapshot so that removing entries does not disturb the enumeration.
                foreach (GListBoxTag gListBoxTag in m_lSubscribedTags.Where(c => c.TagName.StartsWith(tagName)).ToList())
                {
                    lock (m_lSubscribedTags)
                        m_lSubscribedTags.Remove(gListBoxTag);
                }

                foreach (KeyValuePair<GListBoxRuntimeItem, IEvent> gListBoxTag in m_deDynamicEvents.Where(c => c.Key.TagName.StartsWith(tagName)).ToList())
                {
                    // Before an event entry is dropped, Subscribe is called with both flags false
                    // on the matching dynamic-size entry, if one exists.
                    if (m_dpDynamicSize.ContainsKey(gListBoxTag.Key))
                        m_dpDynamicSize[gListBoxTag.Key].Subscribe(gListBoxTag.Value, false, false);

                    lock (m_deDynamicEvents)
                        m_deDynamicEvents.Remove(gListBoxTag.Key);
                }

                List<string> runtimeItems = new List<string>();
                foreach (var runtimeItem in _removedRuntimeItems)
                {
                    runtimeItems.Add(runtimeItem.TagName);
                }

                List<string> removedItemTags = new List<string>();
                foreach (var item in _removedItems)
                {
                    if (item is GListBoxRuntimeItem)
                    {
                        removedItemTags.Add(((GListBoxRuntimeItem)item).TagName);
                    }
                }

                // Removed entries with this prefix survive only if their tag name appears in the
                // values the tag manager returns for the tag and service. For example, with values
                // {"Motor1"}, the entries "Motor1" and "Motor2" become "Motor1" alone.
                List<string> tagNames = ViewerTagManager.GetTagValues(tagName, colService).ToList();
                var dynamicItemsToRemove = runtimeItems.Intersect(tagNames).ToList();
                foreach (var item in _removedRuntimeItems.Where(i => i.TagName.StartsWith(tagName)).ToList())
                {
                    if (!dynamicItemsToRemove.Contains(item.TagName))
                        _removedRuntimeItems.Remove(item);
                }

                var itemsToRemove = removedItemTags.Intersect(tagNames).ToList();
                foreach (var item in _removedItems.Where(i => i is GListBoxRuntimeItem && ((GListBoxRuntimeItem)i).TagName.StartsWith(tagName)).ToList())
                {
                    if (item is GListBoxRuntimeItem && !itemsToRemove.Contains(((GListBoxRuntimeItem)item).TagName))
                        _removedItems.Remove(item);
                }
            }

        }

        /// <summary>
        /// A linear scan that stops at the first equal entry. An empty removed list gives false.
        /// </summary>
        private bool IsItemRemoved(object item)
        {
            bool isContained = false;
            foreach (var o in _removedItems)
            {
                if (o is GListBoxRuntimeItem && item is GListBoxRuntimeItem)
                {
                    isContained = ((GListBoxRuntimeItem)o).Equals((GListBoxRuntimeItem)item);
                }
                else
                    isContained = o.Equals(item);
                if (isContained)
                    break;
            }

            return isContained;
        }

        public void ClearItemTextDictionary()
        {
            // A null dictionary is treated as already empty.
            if (_itemTextDictionary == null)
                return;

            _itemTextDictionary.Clear();
        }
    }
}
