/*
 * Keeps a WPF combo box in step with configured selection values and live tag data. ProcessEvent
 * handles event 0 by applying the configured selection by index or by text. It handles events 1
 * and 2 by rewriting the content of the matching item from its tag's current value, then restoring
 * the prior selection. SynchronizeRuntimeItems rebuilds the bookkeeping for auto-added tags: it
 * drops their tag entries and event subscriptions, and keeps only runtime and pending items whose
 * names the tag manager still reports.
 */
using Graphics.Objects.Properties;
using WPFHelpers.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;
using Kernel.Tag;
using Kernel;
using ConfigSuite;

namespace Graphics.Objects
{
    #region Classe GComboBox (GOggetto)

    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void ProcessEvent(IEvent ev)
        {
            if (comboBox == null)
            {
                return;
            }
            // The index at entry is saved so that any event other than 0 ends by putting it back,
            // and an item content refresh never changes what is selected.
            int num = comboBox.SelectedIndex;
            if (ev.Id == 0)
            {
                // The emptiness test reads the SelectedIndex property, but the conversions read
                // the selectedIndex field; Convert.ToInt32 throws a FormatException if that
                // expression is not an integer.
                if (!string.IsNullOrEmpty(SelectedIndex.Expression))
                {
                    // Text wins only when the index is negative and a text expression exists. For
                    // example, index "2" selects item 2; index "-1" with no text clears the
                    // selection; index "-1" with text "Auto" selects by text.
                    if (Convert.ToInt32(selectedIndex.Expression) >= 0 || string.IsNullOrEmpty(SelectedText.Expression))
                    {
                        if (Convert.ToInt32(selectedIndex.Expression) >= 0)
                        {
                            comboBox.SelectedIndex = Convert.ToInt32(selectedIndex.Expression);
                        }
                        else
                        {
                            comboBox.SelectedIndex = -1;
                        }
                    }
                    else
                    {
                        SetSelectedText();
                    }
                }
                else if (!string.IsNullOrEmpty(SelectedText.Expression))
                {
                    SetSelectedText();
                }
            }
            else if (ev.Id == 1 || ev.Id == 2)
            {
                ItemCollection items = comboBox.Items;
                lock (items)
                {
                    // The item and the lookup key are built from the event payload, so a payload
                    // that is not a GComboBoxTagItem makes the event change nothing.
                    ComboTagEventContext context = new ComboTagEventContext();
                    context.Item = ev.Info as GComboBoxTagItem;
                    if (context.Item != null)
                    {
                        GComboBoxRuntimeItem runtimeItem = new GComboBoxRuntimeItem();
                        runtimeItem.TagName = context.Item.Property;
                        runtimeItem.Index = context.Item.TagIndex;
                        // Only tags registered in tagEventItems update an item; the key is matched
                        // on tag name and tag index.
                        if (tagEventItems.ContainsKey(runtimeItem))
                        {
                            var result = comboBox.Items.Cast<ComboBoxItem>().FirstOrDefault(context.Matches);
                            if (result != null)
                            {
                                ITagProperty property = ViewerTagManager.GetTagProperty(context.Item.Property, true);
                                if (property != null)
                                {
                                    object content = property.ValueString;
                                    // Float tags are reformatted through
                                    // ExponentialToDoubleConverter using NumberOfDecimals. Other
                                    // types show the raw ValueString.
                                    if (property.Type == EnumTagType.Float)
                                    {
                                        content = new ExponentialToDoubleConverter().Convert(property.ValueString, typeof(double), NumberOfDecimals.Value, CultureInfo.CurrentCulture);
                                    }
                                    result.Content = content;
                                }
                            }
                        }
                    }
                }
            }
            if (ev.Id != 0)
            {
                comboBox.SelectedIndex = num;
            }
        }

        private void SynchronizeRuntimeItems(List<GComboBoxRuntimeItem> autoAddTags)
        {
            // A null or empty list leaves every collection untouched.
            if (autoAddTags == null || autoAddTags.Count == 0)
            {
                return;
            }
            Func<GComboBoxTag, bool> match;
            foreach (GComboBoxRuntimeItem item in autoAddTags)
            {
                var tag = item.TagName;
                string attribute = "";
                // A name such as "@Motor;Name" becomes tag "Motor" and attribute "Name". A name
                // without ';' is used whole, with any '@' kept, and an empty attribute.
                if (item.TagName.Contains(";"))
                {
                    tag = item.TagName.Split(';')[0].Replace("@", "");
                    attribute = item.TagName.Split(';')[1];
                }
                match = (GComboBoxTag t) => t.TagName == tag;
                // Tag entries are removed only on an exact name match. The event and item filters
                // below use substring matching, so "Motor" also catches "Motor2".
                List<GComboBoxTag> toRemove = tags.Where(match).ToList();
                foreach (GComboBoxTag d in toRemove)
                {
                    lock (tags)
                    {
                        tags.Remove(d);
                    }
                }
                Func<KeyValuePair<GComboBoxRuntimeItem, IEvent>, bool> value = (KeyValuePair<GComboBoxRuntimeItem, IEvent> t) => t.Key.TagName.Contains(tag);
                KeyValuePair<GComboBoxRuntimeItem, IEvent>[] array = tagEventItems.Where(value).ToList().ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    KeyValuePair<GComboBoxRuntimeItem, IEvent> keyValuePair = array[i];
                    // Subscribe is called with both flags false on any stored property for the key
                    // before the key leaves tagEventItems.
                    if (tagProperties.ContainsKey(keyValuePair.Key))
                    {
                        tagProperties[keyValuePair.Key].Subscribe(keyValuePair.Value, false, false);
                    }
                    Dictionary<GComboBoxRuntimeItem, IEvent> dictionary2 = tagEventItems;
                    lock (dictionary2)
                    {
                        tagEventItems.Remove(keyValuePair.Key);
                    }
                }
                // These snapshots of runtime and pending item names are taken before the removals
                // below. Intersect also drops duplicate names.
                List<string> remainingAutoAddTags = new List<string>();
                foreach (GComboBoxRuntimeItem r in runtimeItems)
                {
                    remainingAutoAddTags.Add(r.TagName);
                }
                List<string> remainingManualTags = new List<string>();
                foreach (object manualTag in pendingItems)
                {
                    if (manualTag is GComboBoxRuntimeItem)
                    {
                        remainingManualTags.Add(((GComboBoxRuntimeItem)manualTag).TagName);
                    }
                }
                // The tag manager's current values for this tag and attribute decide which items
                // survive.
                List<string> validList = ViewerTagManager.GetTagValues(tag, attribute).ToList();
                List<string> stillRelevantAutoTagsWPSO = remainingAutoAddTags.Intersect(validList).ToList();
                GComboBoxRuntimeItem[] items = runtimeItems.Where((GComboBoxRuntimeItem t) => t.TagName.Contains(tag)).ToList().ToArray();
                foreach (GComboBoxRuntimeItem c in items)
                {
                    // A runtime item whose name contains the tag is removed unless its full name
                    // is among the valid values.
                    if (!stillRelevantAutoTagsWPSO.Contains(c.TagName))
                    {
                        runtimeItems.Remove(c);
                    }
                }
                List<string> stillRelevantManualTagsWPSO = remainingManualTags.Intersect(validList).ToList();
                // Pending items are filtered by their ToString text. Only GComboBoxRuntimeItem
                // entries can be removed; other objects are kept.
                object[] array2 = pendingItems.Where((object t) => t.ToString().Contains(tag)).ToList().ToArray();
                foreach (object c2 in array2)
                {
                    if (c2 is GComboBoxRuntimeItem && !stillRelevantManualTagsWPSO.Contains(((GComboBoxRuntimeItem)c2).TagName))
                    {
                        pendingItems.Remove(c2);
                    }
                }
            }
        }
    }

    #endregion
}
