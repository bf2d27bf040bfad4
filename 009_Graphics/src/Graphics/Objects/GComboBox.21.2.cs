/*
 * Subscribes a combo box to a tag and to the item tags that tag lists, or drops that subscription.
 * The tag name is cleaned and resolved, then each value the viewer tag manager returns for it
 * becomes an entry in the shared tags list, plus one GComboBoxTagItem per value that entry lists.
 * Entries are added, refreshed or removed under a lock on that list. Properties for all collected
 * names are then fetched in one call and paired by position with the items before each item is
 * registered with the handler.
 */
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// When activate is false, entries matching a value are removed from the tags list instead
        /// of being added.
        /// </summary>
        public void SubscribeTag(IEngine e, bool activate, string tagName, int index, Kernel.Tag.IEventHandler handler, string member = "")
        {
            TagAddress id = new TagAddress();
            id.Member = member;
            id.Index = index;

            if (tagItems == null)
                tagItems = new List<GComboBoxTagItem>();
            if (tags == null)
                tags = new List<GComboBoxTag>();

            // Every '@' is stripped, and a name with '#' is resolved to a screen tag name; an
            // empty result ends the call before any lookup.
            tagName = tagName.Replace("@", "");
            if (tagName.Contains('#'))
            {
                tagName = GetScreenTagName(tagName, true);
            }

            if (string.IsNullOrEmpty(tagName))
                return;

            string[] values = ViewerTagManager.GetTagValues(tagName, id.Member);

            var items = new List<GComboBoxTagItem>();
            var tagNames = new List<string>();

            foreach (var value in values)
            {
                TagRequest request = new TagRequest();
                request.Address = id;
                request.TagName = value;

                GComboBoxRuntimeItem rti = new GComboBoxRuntimeItem();
                rti.TagName = request.TagName;
                rti.Index = request.Address.Index;

                // Values already present as runtime items are skipped, with the
                // ContainsRuntimeItem check made only when activating.
                if (activate && ContainsRuntimeItem(rti))
                    continue;

                if (runtimeItems.Contains(rti))
                    continue;

                GComboBoxTag t = tags.FirstOrDefault(request.Matches);

                string[] oldItems = null;
                // For a value such as "A;B", only "A" is looked up, but the entry and its items
                // keep the full "A;B".
                if (request.TagName.Contains(';'))
                {
                    oldItems = ViewerTagManager.GetTagValues(request.TagName.Split(';')[0], request.Address.Member);
                }
                else
                {
                    oldItems = ViewerTagManager.GetTagValues(request.TagName, request.Address.Member);
                }

                if (t != null)
                {
                    t.Properties = oldItems;

                    bool acquire = false;
                    try
                    {
                        // The ref flag lets the finally block call Exit only when the lock was
                        // actually taken.
                        Monitor.Enter(tags, ref acquire);

                        if (!activate)
                            tags.Remove(t);
                    }
                    finally
                    {
                        if (acquire)
                            Monitor.Exit(tags);
                    }
                }
                else
                {
                    var newTag = new GComboBoxTag();
                    newTag.TagName = request.TagName;
                    newTag.MemberName = request.Address.Member;
                    newTag.Properties = oldItems;
                    newTag.Index = request.Address.Index;

                    bool acquire = false;
                    try
                    {
                        Monitor.Enter(tags, ref acquire);

                        tags.Add(newTag);
                    }
                    finally
                    {
                        if (acquire)
                            Monitor.Exit(tags);
                    }
                }

                foreach (var itemTagName in oldItems)
                {
                    var newItem = new GComboBoxTagItem();
                    newItem.TagName = request.TagName;
                    newItem.MemberName = request.Address.Member;
                    newItem.Property = itemTagName;
                    newItem.TagIndex = request.Address.Index;
                    // IndexOf finds the first match, so duplicate values share an index:
                    // ["x","y","x"] gives 0, 1, 0.
                    newItem.Index = oldItems.ToList().IndexOf(itemTagName);

                    // The same tag name is added once per item, keeping tagNames the same length
                    // as items.
                    tagNames.Add(request.TagName);
                    items.Add(newItem);
                }
            }

            Dictionary<TagKey, ITagProperty> tagItemsProperties = ViewerTagManager.GetTagsProperties(tagNames);

            int position = 0;
            // Properties are matched to items by enumeration order; extra properties are ignored,
            // and a dictionary with fewer entries than items leaves the trailing items
            // unregistered.
            foreach (KeyValuePair<TagKey, ITagProperty> property in tagItemsProperties)
            {
                if (items.Count > position)
                {
                    RegisterTagItem(activate, property.Value, items[position], handler);
                    position++;
                }
            }
        }
    }
}
