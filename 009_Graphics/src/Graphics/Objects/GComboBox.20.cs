/*
 * Subscribes or unsubscribes the combo box to the tags named by one tag expression. The expression
 * is cleaned and resolved, then expanded into item tag names. Each name not already present is
 * recorded in tags and expanded again into one item per property. The property descriptions
 * fetched for all those names are then passed to SyncTagItem, paired with the items by position,
 * together with the handler.
 */
using System.Collections.Generic;
using System.Linq;
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using ServiceCommonTypes.Tags;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, System.ICloneable, IEventHandler, INumberOfDecimals
    {
        public void SubscribeTag(IEngine e, bool activate, string tagName, int index, IEventHandler handler, string member = "")
        {
            if (tagItems == null)
                tagItems = new List<GComboBoxTagItem>();
            if (tags == null)
                tags = new List<GComboBoxTag>();

            // Any '@' is stripped and a name containing '#' is resolved through GetScreenTagName;
            // if the result is empty, nothing is subscribed.
            tagName = tagName.Replace("@", "");
            if (tagName.Contains('#'))
                tagName = GetScreenTagName(tagName, true);
            if (string.IsNullOrEmpty(tagName))
                return;

            string[] tagNames = ViewerTagManager.GetTagValues(tagName, member);
            List<GComboBoxTagItem> items = new List<GComboBoxTagItem>();
            List<string> propertyTagNames = new List<string>();

            foreach (string itemTagName in tagNames)
            {
                GComboBoxRuntimeItem runtimeItem = new GComboBoxRuntimeItem();
                runtimeItem.TagName = itemTagName;
                runtimeItem.Index = index;

                // Names already held are skipped: through ContainsItem only when activating, and
                // through runtimeItems in every case.
                if (activate && ContainsItem(runtimeItem))
                    continue;
                if (runtimeItems.Contains(runtimeItem))
                    continue;

                GComboBoxTag tag = tags.FirstOrDefault(t => t.TagName == itemTagName && t.MemberName == member && t.Index == index);

                string[] properties;
                // For a name such as X;Y, only X is expanded into properties.
                if (itemTagName.Contains(";"))
                    properties = ViewerTagManager.GetTagValues(itemTagName.Split(';')[0], member);
                else
                    properties = ViewerTagManager.GetTagValues(itemTagName, member);

                if (tag != null)
                {
                    tag.Properties = properties;
                    lock (tags)
                    {
                        // On deactivation a matching record is removed, but when no record
                        // matches, a new one is still added below.
                        if (!activate)
                            tags.Remove(tag);
                    }
                }
                else
                {
                    GComboBoxTag newTag = new GComboBoxTag();
                    newTag.TagName = itemTagName;
                    newTag.MemberName = member;
                    newTag.Properties = properties;
                    newTag.Index = index;
                    lock (tags)
                    {
                        tags.Add(newTag);
                    }
                }

                foreach (string property in properties)
                {
                    GComboBoxTagItem item = new GComboBoxTagItem();
                    item.TagName = itemTagName;
                    item.MemberName = member;
                    item.Property = property;
                    item.TagIndex = index;
                    // IndexOf returns the first match, so properties A, B, A get indexes 0, 1, 0.
                    item.Index = properties.ToList().IndexOf(property);
                    // The item tag name is added once per property, which keeps this list the same
                    // length as items.
                    propertyTagNames.Add(itemTagName);
                    items.Add(item);
                }
            }

            Dictionary<TagKey, ITagProperty> tagProperties = ViewerTagManager.GetTagsProperties(propertyTagNames);
            int position = 0;
            // Entries are paired with items by enumeration order: the nth entry goes to items[n],
            // and entries beyond the item count are ignored.
            foreach (KeyValuePair<TagKey, ITagProperty> pair in tagProperties)
            {
                if (items.Count > position)
                {
                    SyncTagItem(activate, pair.Value, items[position], handler);
                    position++;
                }
            }
        }
    }
}
