/*
 * Handles runtime events for a tag-bound combo-box graphic and prunes its per-tag bookkeeping.
 * ProcessEvent dispatches on the event id. Id 0 applies the configured selection expressions, id 1
 * refreshes the text of one tag-bound item from its tag's current value, and id 2 rebuilds through
 * UpdateGComboBox. After any id other than 0, the earlier selection is restored. For each given
 * runtime item, InitTagItemsRuntimeSelectionItems drops its group's tags and event entries, and
 * keeps only the runtime items and pending objects whose names ViewerTagManager still reports.
 */
namespace Graphics.Objects
{
    using Kernel.Tag;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;
    using System.Windows.Controls;
    using Graphics.Objects.Properties;
    using WPFHelpers.Converters;

    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        public void ProcessEvent(IEvent ev)
        {
            if (comboBox == null) return;

            // Captured before the switch so the last step can put the selection back after a
            // content refresh or a rebuild.
            int iOldIndex = comboBox.SelectedIndex;
            switch (ev.Id)
            {
                case 0:
                    if (!string.IsNullOrEmpty(SelectedIndex.Expression))
                    {
                        // A non-negative index always wins. A negative index defers to
                        // SelectedText only when one is set; otherwise the selection becomes -1.
                        // For example, index "-1" with an empty SelectedText gives -1, but with
                        // SelectedText set, SetSelectedText runs instead. The expression must be
                        // an integer string, since Convert.ToInt32 throws FormatException
                        // otherwise.
                        if (Convert.ToInt32(selectedIndex.Expression) >= 0 || string.IsNullOrEmpty(SelectedText.Expression))
                        {
                            comboBox.SelectedIndex = ((Convert.ToInt32(selectedIndex.Expression) >= 0) ? Convert.ToInt32(selectedIndex.Expression) : -1);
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
                    break;
                case 1:
                    {
                        ItemCollection items = comboBox.Items;
                        bool lockTaken2 = false;
                        try
                        {
                            // Locking Items makes the lookup and the Content write one step for
                            // any other code that locks the same collection; the finally block
                            // releases the lock only if it was taken.
                            Monitor.Enter(items, ref lockTaken2);
                            {
                                var matcher = new TagMatcher();
                                // An ev.Info that is not a GComboBoxTagItem yields null, and the
                                // event then changes nothing.
                                matcher.TagItem = ev.Info as GComboBoxTagItem;
                                if (matcher.TagItem != null)
                                {
                                    // The key is built from the tag property and index to match
                                    // the itemEvents keys, so only items with a registered event
                                    // are refreshed.
                                    var runtimeItem = new GComboBoxRuntimeItem { TagName = matcher.TagItem.Property, Index = matcher.TagItem.TagIndex };
                                    if (itemEvents.ContainsKey(runtimeItem))
                                    {
                                        ComboBoxItem boxItem = comboBox.Items.Cast<ComboBoxItem>().FirstOrDefault(matcher.IsMatch);
                                        if (boxItem != null)
                                        {
                                            var property = ViewerTagManager.GetTagProperty(matcher.TagItem.Property, true);
                                            if (property != null)
                                            {
                                                object o = property.ValueString;
                                                // Double tags pass through
                                                // ExponentialToDoubleConverter with NumberOfDecimals
                                                // as the converter parameter; every other type shows
                                                // ValueString unchanged.
                                                if (property.Type == EnumTagType.Double)
                                                {
                                                    var conv = new ExponentialToDoubleConverter();
                                                    o = conv.Convert(property.ValueString, typeof(double), NumberOfDecimals.Value, CultureInfo.CurrentCulture);
                                                }

                                                boxItem.Content = o;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (lockTaken2)
                            {
                                Monitor.Exit(items);
                            }
                        }
                    }
                    break;
                case 2:
                    UpdateGComboBox();
                    break;
            }

            // Id 0 is the only case meant to change the selection; every other id, including
            // unknown ones, restores the index captured at the start.
            if (ev.Id != 0)
                comboBox.SelectedIndex = iOldIndex;
        }

        private void InitTagItemsRuntimeSelectionItems(List<GComboBoxRuntimeItem> items)
        {
            if (items == null || items.Count == 0) return;

            foreach (var item in items)
            {
                TagGroup group = new TagGroup();
                group.TagName = item.TagName;
                string propName = "";
                // A name of the form group;property is split. For example, "@Pump;Name" gives the
                // group tag name "Pump" and propName "Name". Without ';' the whole name is the
                // group and propName stays empty.
                if (item.TagName.Contains(";"))
                {
                    group.TagName = item.TagName.Split(';')[0].Replace("@", "");
                    propName = item.TagName.Split(';')[1];
                }

                // Matches are copied to a list first so that removing them does not change the
                // collection being enumerated.
                List<GComboBoxTag> itemTags = tags.Where(group.MatchesTag).ToList();
                foreach (var itemTag in itemTags)
                {
                    lock (tags)
                    {
                        tags.Remove(itemTag);
                    }
                }

                List<KeyValuePair<GComboBoxRuntimeItem, IEvent>> pairKeyEventList = itemEvents.Where(group.MatchesEvent).ToList();
                foreach(var pairKeyEvent in pairKeyEventList)
                {
                    // Subscribe is called with the stored event and two false flags only when a
                    // tag property exists for that key; the entry is then dropped from itemEvents
                    // either way.
                    if (itemTagProperties.ContainsKey(pairKeyEvent.Key))
                        itemTagProperties[pairKeyEvent.Key].Subscribe(pairKeyEvent.Value, false, false);

                    lock (itemEvents)
                    {
                        itemEvents.Remove(pairKeyEvent.Key);
                    }
                }

                List<string> itemsTagNames = new List<string>();
                foreach(GComboBoxRuntimeItem itemTagName in runtimeItems)
                {
                    itemsTagNames.Add(itemTagName.TagName);
                }

                List<string> evsTagNames = new List<string>();
                foreach (object obj in pendingObjects)
                {
                    if (obj is GComboBoxRuntimeItem gobj)
                    {
                        evsTagNames.Add(gobj.TagName);
                    }
                }

                // The values currently reported for this group and property, against which the
                // remaining entries are checked.
                List<string> tagNames = ViewerTagManager.GetTagValues(group.TagName, propName).ToList();
                var combinedItemSelectionNames = itemsTagNames.Intersect(tagNames).ToList();
                var itemsToRemove = runtimeItems.Where(group.MatchesRuntimeItem).ToList();
                foreach (GComboBoxRuntimeItem itemToRemove in itemsToRemove)
                {
                    // Each runtime item's name is already in itemsTagNames, so it is in the
                    // intersection exactly when it is among tagNames. For example, with values {A,
                    // B} and group items A and C, only C is removed.
                    if (!combinedItemSelectionNames.Contains(itemToRemove.TagName))
                    {
                        runtimeItems.Remove(itemToRemove);
                    }
                }

                var combinedEvsSelectionNames = evsTagNames.Intersect(tagNames).ToList();
                var evsToRemove = pendingObjects.Where(group.MatchesPendingObject).ToList();
                foreach (var evToRemove in evsToRemove)
                {
                    // Pending objects follow the same rule; objects that match the group but are
                    // not GComboBoxRuntimeItem are kept.
                    if (evToRemove is GComboBoxRuntimeItem runtimeItem && !combinedEvsSelectionNames.Contains(runtimeItem.TagName))
                    {
                        pendingObjects.Remove(evToRemove);
                    }
                }
            }
        }
    }
}
