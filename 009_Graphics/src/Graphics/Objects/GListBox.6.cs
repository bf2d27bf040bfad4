/*
 * Rebuilds the list box contents. It first empties the WPF list box one row at a time, passing
 * each tag-bound row's stored handler back to its tag property's Subscribe and dropping that row
 * from the subscribed-item and subscribed-tag lists. Any dynamic size entries still recorded are
 * then cleared. Next it repopulates from the design items in _items and then from _runtimeItems,
 * subscribing tag-driven entries and inserting static ones unless they are marked removed. One
 * running index numbers entries across both sources.
 */
#region using

using Graphics.Objects.Properties;
using Kernel.Exceptions;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Windows.Controls;
using System.Windows;

#endregion using

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Public Methods

        public void UpdateGListBox()
        {
            // With no WPF list box there is nothing to rebuild, so no subscription state is
            // touched.
            if (m_oListBox == null) { return; }

            lock (m_oListBox.Items)
            {
                // Each pass reads index 0 and removes that row at the end, so the next row moves
                // to the front.
                while (m_oListBox.Items.Count > 0)
                {
                    ListBoxItem lbt = m_oListBox.Items[0] as ListBoxItem;
                    if (lbt != null && lbt.Tag is GListBoxTagItem glbiTemp)
                    {
                        ITagProperty tagProperty;
                        try
                        {
                            // A missing tag property is caught and treated as null, so the handler
                            // step is skipped but the list cleanup below still runs.
                            tagProperty = ViewerTagManager.GetTagProperty(glbiTemp.Property, true);
                        }
                        catch (TagPropertyNotFoundException)
                        {
                            tagProperty = null;
                        }

                        // This pair of tag name and tag index is the key for looking up the row's
                        // handler in m_deDynamicEvents.
                        GListBoxRuntimeItem item = new GListBoxRuntimeItem();
                        item.TagName = glbiTemp.Property;
                        item.Index = glbiTemp.TagIndex;

                        if (tagProperty != null && m_deDynamicEvents.ContainsKey(item))
                        {
                            tagProperty.Subscribe(m_deDynamicEvents[item], false, false);
                            lock (m_deDynamicEvents)
                            {
                                m_deDynamicEvents.Remove(item);
                            }
                        }

                        if (m_lSubscribedItems.Contains(glbiTemp))
                        {
                            lock (m_lSubscribedItems)
                            {
                                m_lSubscribedItems.Remove(glbiTemp);
                            }
                        }

                        // Subscribed tags are matched by CompareTo returning 0, not by reference.
                        GListBoxTag glbtTemp = m_lSubscribedTags.FirstOrDefault(x => x.CompareTo(glbiTemp) == 0);
                        if (glbtTemp != null)
                        {
                            lock (m_lSubscribedTags)
                            {
                                m_lSubscribedTags.Remove(glbtTemp);
                            }
                        }
                    }
                    m_oListBox.Items.Remove(lbt);
                }

                if ((m_dpDynamicSize != null && m_lSubscribedTags != null && m_lSubscribedTags.Count > 0)
                    || (m_deDynamicEvents != null && m_deDynamicEvents.Count > 0))
                {
                    // ToList hands ClearDynamicTagsItems a separate list holding every key of the
                    // dynamic size map.
                    ClearDynamicTagsItems(m_dpDynamicSize.Keys.ToList());
                }

                int iTagIndex = 0;
                // iTagIndex advances for every design item, tagged or not, so each item's index
                // equals its position in _items.
                foreach (GText text in _items)
                {
                    // An item is tag-driven when flagged as an address tag or when its text starts
                    // with "#"; subscription then uses LastValidText rather than Text.
                    if (text.AddressTag || text.Text.Expr.StartsWith("#"))
                    {
                        text.SubscribeQualities(_engine, true);
                        SubscribeTag(_engine, true, text.LastValidText.Expr, iTagIndex, this, "");
                        SubscribeTagSize(text.LastValidText.Expr, iTagIndex, true, "");
                    }
                    else if (_removedItems == null || !IsItemRemoved(text))
                    {
                        InsertItem(null, text.Text.Expression, text, 0);
                    }
                    iTagIndex++;
                }

                // Row count after the design items, marking where runtime items begin.
                _runtimeItemsInitialIndex = m_oListBox.Items.Count;

                if (_runtimeItems != null)
                {
                    foreach (var rItem in _runtimeItems)
                    {
                        // A true value marks a tag-driven runtime entry; false entries are
                        // inserted as plain rows.
                        if (rItem.Value)
                        {
                            // TagName is split on ';': for "Level;x" the tag is "Level" and "x" is
                            // passed as the last argument.
                            SubscribeTag(_engine, true, rItem.Key.TagName.Split(';')[0], iTagIndex, this, rItem.Key.TagName.Split(';')[1]);
                            SubscribeTagSize(rItem.Key.TagName.Split(';')[0], iTagIndex, true, "");
                        }
                        else if (_removedRuntimeItems == null || !_removedRuntimeItems.Contains(rItem.Key))
                        {
                            InsertItem(null, rItem.Key.TagName.Split(';')[0], null, rItem.Key.Index);
                        }
                        iTagIndex++;
                    }
                }
            }
        }

        #endregion Public Methods
    }
}
