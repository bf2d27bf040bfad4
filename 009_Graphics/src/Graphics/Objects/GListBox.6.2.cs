/*
 * Rebuilds the list box's contents while holding a monitor on its Items collection. It first
 * strips every existing entry and drops the event handler, subscribed item and subscribed tag tied
 * to each one, then clears leftover dynamic tag state. It then re-adds the static items and after
 * them the runtime items. Tag-bound items are subscribed rather than inserted directly, and plain
 * items are inserted unless marked removed. One running index numbers both passes.
 */
using Graphics.Objects.Properties;
using Kernel.DuplicatedEvents;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.PerformanceCounters;
using Kernel.Tag;
using Kernel.Trend;
using Kernel.Types;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Tags;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        #region Private methods

        /// <summary>
        /// Returns at once when m_oListBox is null, leaving every subscription collection
        /// untouched.
        /// </summary>
        public void UpdateGListBox()
        {
            if (m_oListBox == null)
                return;

            var elems = ((ItemsControl)m_oListBox).Items;
            bool gotLock = false;
            try
            {
                // Monitor.Enter sets gotLock only once the lock is actually held, so the finally
                // block releases only a monitor this call took.
                System.Threading.Monitor.Enter(elems, ref gotLock);

                // Remove old items
                while (((ItemsControl)m_oListBox).Items.Count > 0)
                {
                    // Always reads index 0 because each pass removes that entry. A non-ListBoxItem
                    // yields null and skips the subscription cleanup.
                    var lboxItem = ((ItemsControl)m_oListBox).Items[0] as ListBoxItem;
                    if (lboxItem != null && lboxItem.Tag is GListBoxTagItem)
                    {
                        var matcher = new ItemTagMatcher();
                        matcher.property = (GListBoxTagItem)lboxItem.Tag;

                        ITagProperty tagProperty;
                        try
                        {
                            // A missing tag property becomes null, so for that entry only the
                            // bookkeeping lists are cleaned.
                            tagProperty = ViewerTagManager.GetTagProperty(matcher.property.Property, true);
                        }
                        catch (TagPropertyNotFoundException)
                        {
                            tagProperty = null;
                        }

                        // The lookup key pairs the property name with its tag index, the same key
                        // used for m_deDynamicEvents.
                        var runtimeItem = new GListBoxRuntimeItem();
                        runtimeItem.TagName = matcher.property.Property;
                        runtimeItem.Index = matcher.property.TagIndex;

                        if (tagProperty != null && m_deDynamicEvents.ContainsKey(runtimeItem))
                        {
                            // The stored handler is passed back to the tag property before its map
                            // entry is removed, since afterwards this method holds no reference to
                            // it.
                            tagProperty.Subscribe(m_deDynamicEvents[runtimeItem], false, false);
                            lock (m_deDynamicEvents)
                                m_deDynamicEvents.Remove(runtimeItem);
                        }

                        if (m_lSubscribedItems.Contains(matcher.property))
                        {
                            lock (m_lSubscribedItems)
                                m_lSubscribedItems.Remove(matcher.property);
                        }

                        // Only the first subscribed tag that matches is removed for each list
                        // entry.
                        var subscribedTag = m_lSubscribedTags.FirstOrDefault(matcher.MatchesTagValue);
                        if (subscribedTag != null)
                        {
                            lock (m_lSubscribedTags)
                                m_lSubscribedTags.Remove(subscribedTag);
                        }
                    }
                    ((ItemsControl)m_oListBox).Items.Remove(lboxItem);
                }

                // Repeats until both the subscribed tags and the dynamic events are empty. Each
                // pass hands ClearDynamicTagsItems a fresh snapshot of the m_dpDynamicSize keys,
                // so that dictionary may change during the call.
                while ((m_dpDynamicSize != null && m_lSubscribedTags != null && m_lSubscribedTags.Count > 0)
                    || (m_deDynamicEvents != null && m_deDynamicEvents.Count > 0))
                {
                    ClearDynamicTagsItems(m_dpDynamicSize.Keys.ToList());
                }

                // Insert items
                int idx = 0;

                // Static items
                var enumerator2 = _items.GetEnumerator();
                try
                {
                    // idx advances for every static item, including skipped removed ones, so each
                    // item's position in _items is its subscription index.
                    while (enumerator2.MoveNext())
                    {
                        var item = enumerator2.Current;
                        // Address-tag items and expressions starting with '#' are filled through
                        // tag subscriptions instead of being inserted here.
                        if (item.AddressTag || item.Text.Expr.StartsWith("#"))
                        {
                            item.SubscribeQualities(_engine, true);
                            SubscribeTag(_engine, true, item.LastValidText.Expr, idx, this, "");
                            SubscribeTagSize(item.LastValidText.Expr, idx, true, "");
                        }
                        else if (_removedItems == null || !IsItemRemoved(item))
                        {
                            InsertItem(null, item.Text.Expression, item, 0);
                        }
                        idx++;
                    }
                }
                finally
                {
                    enumerator2.Dispose();
                }

                // Marks where runtime entries begin: the number of entries present after the
                // static pass.
                _runtimeItemsInitialIndex = ((ItemsControl)m_oListBox).Items.Count;

                // Dynamic items
                if (_runtimeItems != null)
                {
                    var enumerator = _runtimeItems.GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            var tagData = enumerator.Current;
                            // A true value marks a tag-driven runtime item.
                            if (tagData.Value)
                            {
                                // TagName holds two parts split by ';'. For "Level;2", "Level" is
                                // subscribed and "2" is the last argument. The [1] access needs at
                                // least one ';'.
                                SubscribeTag(_engine, true, tagData.Key.TagName.Split(';')[0], idx, this, tagData.Key.TagName.Split(';')[1]);
                                SubscribeTagSize(tagData.Key.TagName.Split(';')[0], idx, true, "");
                            }
                            else if (_removedRuntimeItems == null || !_removedRuntimeItems.Contains(tagData.Key))
                            {
                                InsertItem(null, tagData.Key.TagName.Split(';')[0], null, tagData.Key.Index);
                            }
                            // Numbering continues from the static pass, so with 3 static items the
                            // first runtime item gets index 3.
                            idx++;
                        }
                    }
                    finally
                    {
                        enumerator.Dispose();
                    }
                }
            }
            finally
            {
                if (gotLock) System.Threading.Monitor.Exit(elems);
            }
        }

        #endregion
    }
}
