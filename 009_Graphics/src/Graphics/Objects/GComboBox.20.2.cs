using ConfigSuite;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using DynamicExpresso;
using ConfigSuite.AttributeHelper;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, INumberOfDecimals
    {
#if false // repeat of GComboBox.18.cs
        /// <summary>
        /// Verarbeite ggf. Events der Items, falls sie hinzugefügt werden.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            SetChanged("GItem");

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    if (e.NewItems.Count <= 0)
                        break;

                    foreach (GItem item in e.NewItems)
                    {
                        if (item == null)
                            continue;

                        item.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);

                        // At design time (not runtime) the handlers are always attached; at
                        // runtime only once the element is subscribed, otherwise the expression
                        // handler is detached.
                        if (IsSubscribed || !ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                        {
                            item.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
                            item.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                        }
                        else
                        {
                            item.Header.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        }

                        // The header's Container points back to this combo box.
                        item.Header.Container = this;
                    }
                    break;

                default:
                    break;
            }
        }
#endif

        private void RegisterTagItem(bool runtime, ITagProperty tag, GComboBoxTagItem gitem, IEventHandler handler)
        {
            if (tagItems == null)
                tagItems = new List<GComboBoxTagItem>();

            // The runtime item built from Property and TagIndex is the key under which the tag's
            // event is stored and later found again for removal.
            GComboBoxRuntimeItem ri = new();
            ri.TagName = gitem.Property;
            ri.Index = gitem.TagIndex;

            if (runtime)
            {
                // A tag item already present is not registered twice, so each item gets one event
                // and one combo entry.
                if (tagItems.Contains(gitem))
                    return;

                if (_engine == null || tag == null)
                    return;

                IEvent evt = _engine.CreateEvent(Kernel.Engine.EngEventType.Simple, TagEventType.Asynchronous);

                evt.Handler = handler;
                evt.Info = gitem;
                evt.Id = 1;

                lock (itemEvents)
                {
                    // A duplicate key keeps the event created first, so the new evt is discarded
                    // and the stored one is the one set and subscribed.
                    if (!itemEvents.ContainsKey(ri))
                        itemEvents.Add(ri, evt);
                }

                itemEvents[ri].Set();
                // Subscribe is called with runtime true here; the removal branch calls it with
                // false on the same stored event, so the boolean selects subscribe or drop.
                tag.Subscribe(itemEvents[ri], runtime, false);

                // Diese Collection wird in den Event-Funktionen verändert. 
                List<GComboBoxTagItem> items = tagItems;

                lock (items)
                {
                    tagItems.Add(gitem);
                }

                GText gText = new();
                gText.setExpressionAddressITag();
                gText.Text.Expression = tag.ValueString;

                // The new entry is inserted at index 0, at the top of the list.
                InsertItem(gitem, tag.ValueString, gText, 0);
            }
            else
            {
                if (!tagItems.Contains(gitem))
                    return;

                // The event is shared by every linked item with the same property and index, so it is
                // kept while another of them stays linked.
                if (tag != null && itemEvents.ContainsKey(ri) &&
                    !tagItems.Exists(t => !t.Equals(gitem) && new GComboBoxRuntimeItem { TagName = t.Property, Index = t.TagIndex }.Equals(ri)))
                {
                    tag.Subscribe(itemEvents[ri], runtime, false);

                    lock (itemEvents)
                    {
                        itemEvents.Remove(ri);
                    }
                }

                List<GComboBoxTagItem> gItems = tagItems;

                lock (gItems)
                {
                    tagItems.Remove(gitem);
                }

                foreach (ComboBoxItem cbItem in comboBox.Items)
                {
                    if (cbItem.Tag is GComboBoxTagItem == false)
                        continue;

                    if (((GComboBoxTagItem)cbItem.Tag).Equals(gitem))
                    {
                        // The loop breaks right after removing, because changing comboBox.Items
                        // while its enumerator is still running would throw on the next step.
                        comboBox.Items.Remove(cbItem);
                        break;
                    }
                }
            }
        }
    }
}
