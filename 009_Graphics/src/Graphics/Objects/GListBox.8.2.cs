/*
 * Supplies the ListBox shown in the preview and registers tag data for the list at runtime. A tag
 * name is cleaned, resolved and expanded into tag values, and each value is tracked in a shared
 * list of subscribed tags. Each value is then split into one item per property. The properties of
 * all items are fetched in a single call and paired, in order, with those items before being
 * handed to AddListBoxTagItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel.Drawing;
using Ext = Kernel.Extensions;
using Kernel.Tag;
using Graphics.Objects.Properties;


namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Returns the ListBox only when it is the first child of the content panel, otherwise
        /// null; the cast to Panel assumes ContentControlComponent, or Component when there is
        /// none, is a Panel with at least one child.
        /// </summary>
        public System.Windows.Controls.ListBox GetPreviewObject()
        {
            if (((Panel)(ContentControlComponent ?? Component)).Children[0] is System.Windows.Controls.ListBox)
                return ((Panel)(ContentControlComponent ?? Component)).Children[0] as System.Windows.Controls.ListBox;
            return null;
        }

        /// <summary>
        /// Handles both activation and deactivation for one tag name; index is copied onto every
        /// tag and item created here.
        /// </summary>
        public void SubscribeTag(Kernel.Engine.IEngine e, bool activate, string tagName, int index, IEventHandler handler, string member = "")
        {
            // The two lists are created on first use so that later lookups and locks never meet
            // null.
            if (m_lSubscribedItems == null)
                m_lSubscribedItems = new List<GListBoxTagItem>();
            if (m_lSubscribedTags == null)
                m_lSubscribedTags = new List<GListBoxTag>();

            // All '@' characters are removed, and names containing '#' are resolved through
            // GetScreenTagName; if the result is null or empty, nothing is registered.
            tagName = tagName.Replace("@", "");
            if (tagName.Contains('#'))
                tagName = GetScreenTagName(tagName, true);

            if (!string.IsNullOrEmpty(tagName))
            {
                string[] tags = ViewerTagManager.GetTagValues(tagName, member);
                List<GListBoxTagItem> subscribedList = new List<GListBoxTagItem>();
                List<string> subsTags = new List<string>();
                foreach (var tag in tags)
                {
                    GListBoxRuntimeItem gitem = new GListBoxRuntimeItem { TagName = tag, Index = index };

                    // Removed items are skipped only while activating, but entries in
                    // _removedRuntimeItems are skipped in both modes.
                    if (activate && IsItemRemoved(gitem))
                        continue;
                    if (_removedRuntimeItems.Contains(gitem))
                        continue;

                    GListBoxTag gtag = m_lSubscribedTags.FirstOrDefault(a => a.TagName == tag);

                    string[] properties;
                    // Only the part before the first ';' is queried, so "A;B" looks up "A".
                    if (tag.Contains(";"))
                        properties = ViewerTagManager.GetTagValues(tag.Split(';')[0], member);
                    else
                        properties = ViewerTagManager.GetTagValues(tag, member);

                    if (gtag == null)
                    {
                        gtag = new GListBoxTag { TagName = tag, MemberName = member, Properties = properties, Index = index };
                        lock (m_lSubscribedTags)
                        {
                            m_lSubscribedTags.Add(gtag);
                        }
                    }
                    else
                    {
                        // An existing entry gets fresh properties and, when deactivating, is taken
                        // out of the shared list.
                        gtag.Properties = properties;
                        lock (m_lSubscribedTags)
                        {
                            if (!activate)
                                m_lSubscribedTags.Remove(gtag);
                        }
                    }

                    foreach (var property in properties)
                    {
                        subsTags.Add(tag);
                        // subsTags repeats the tag once per property so that it stays aligned with
                        // subscribedList; IndexOf returns the first match, so properties
                        // ["X","Y","X"] give indexes 0, 1, 0.
                        subscribedList.Add(new GListBoxTagItem { TagName = tag, MemberName = member, Property = property, TagIndex = index, Index = properties.ToList().IndexOf(property) });
                    }
                }

                var dicList = ViewerTagManager.GetTagsProperties(subsTags);

                int idx = 0;
                // Pairing is by position, and any entries beyond subscribedList's count are
                // ignored.
                foreach (var item in dicList)
                {
                    if (subscribedList.Count > idx)
                    {
                        AddListBoxTagItem(activate, item.Value, subscribedList[idx], handler);
                        idx++;
                    }
                }
            }
        }
    }
}
