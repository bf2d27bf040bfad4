/*
 * Keeps a list box's entries in step with tag subscriptions, item collection edits and screen tag
 * changes. AddListBoxTagItem subscribes a tag property to an asynchronous engine event and inserts
 * a matching entry, or undoes both. The events are stored in m_deDynamicEvents and the subscribed
 * tag items in m_lSubscribedItems. _gtItems_CollectionChanged hooks handlers onto the headers of
 * added GItems. CompiledObject_ScreenTagChanged refreshes the list but keeps the selected
 * position.
 */
using ConfigSuite.RuntimeConfiguration;
using ConfigSuite.ServiceUpdate;
using EditorResources;
using Graphics.Configurations;
using Graphics.Configurations.Browse;
using Graphics.Configurations.Display.ListBox;
using Graphics.Objects.Extensions;
using Graphics.Objects.General;
using Graphics.Objects.Properties;
using Graphics.Resources;
using Kernel;
using Kernel.Collections.Extensions;
using Kernel.Communication;
using Kernel.Engine;
using Kernel.Tag;
using Kernel.Utility;
using Kernel.Utility.Extension;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Subscribing returns with no effect when property is already subscribed, the engine is
        /// null or prop is null. Unsubscribing returns when property was never subscribed.
        /// </summary>
        private void AddListBoxTagItem(bool activate, ITagProperty prop, GListBoxTagItem property, IEventHandler handler)
        {
            GListBoxRuntimeItem item = null;
            IEvent evt = null;
            if (m_lSubscribedItems == null)
                m_lSubscribedItems = new List<GListBoxTagItem>();

            // This runtime item, built from the tag name and index, is the key into
            // m_deDynamicEvents on both paths.
            item = new GListBoxRuntimeItem();
            item.TagName = property.Property;
            item.Index = property.TagIndex;

            if (activate)
            {
                if (m_lSubscribedItems.Contains(property))
                    return;

                if (_engine == null)
                    return;

                if (prop == null)
                    return;

                //create and subscribe runtimeitem with events
                evt = _engine.CreateEvent(EngEventType.Simple, TagEventType.Asynchronous);
                evt.Id = 1;
                // Info carries the tag item, so the handler can tell which entry raised the event.
                evt.Info = property;
                evt.Handler = handler;

                // An event already stored under this key is kept, and the new one is dropped. Set
                // and Subscribe below then act on the stored event.
                lock (m_deDynamicEvents)
                    if (!m_deDynamicEvents.ContainsKey(item))
                        m_deDynamicEvents.Add(item, evt);

                m_deDynamicEvents[item].Set();
                prop.Subscribe(m_deDynamicEvents[item], activate, false);

                lock (m_lSubscribedItems)
                    m_lSubscribedItems.Add(property);

                // The new entry shows the tag's current value string. It is inserted at position
                // 0, so the latest subscription appears first.
                Graphics.Objects.Properties.GText gtxt_new = new Graphics.Objects.Properties.GText();

                gtxt_new.setExpressionAddressITag();
                gtxt_new.Text.Expression = prop.ValueString;

                InsertItem(property, prop.ValueString, gtxt_new, 0);
            }
            else
            {
                if (!m_lSubscribedItems.Contains(property))
                    return;

                // The same Subscribe call, with activate false, detaches the stored event before
                // its key is removed.
                if (prop != null && m_deDynamicEvents.ContainsKey(item))
                {
                    prop.Subscribe(m_deDynamicEvents[item], activate, false);

                    lock (m_deDynamicEvents)
                        m_deDynamicEvents.Remove(item);
                }

                lock (m_lSubscribedItems)
                    m_lSubscribedItems.Remove(property);

                //remove items
                foreach (ListBoxItem p in ((ItemsControl)this.m_oListBox).Items)
                {
                    // Only the first entry whose Tag equals property is removed. The break also
                    // ends the loop before it continues over the changed Items collection.
                    if (p.Tag is GListBoxTagItem)
                        if (((GListBoxTagItem)p.Tag).Equals(property))
                        {
                            ((ItemsControl)m_oListBox).Items.Remove(p);
                            break;
                        }
                }
            }
        }

        private void _gtItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every collection action marks GItem as changed, but only Add attaches handlers.
            // Removed items are not unhooked here.
            SetChanged("GItem");

            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                if (e.NewItems.Count > 0)
                    foreach (GItem gt in e.NewItems)
                    {
                        if (gt == null)
                            continue;

                        gt.Header.RegisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));

                        // At runtime or while subscribed, expression acceptance is unregistered
                        // and no changing handler is added. In design mode, both handlers are
                        // registered.
                        if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                            gt.Header.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        else
                        {
                            gt.Header.RegisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                            gt.Header.RegisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        }

                        gt.Header.Container = this;
                    }
            }
        }

        private void CompiledObject_ScreenTagChanged(string screenTagName)
        {
            // call for base (regenerateTranslation)
            ParentDocument.CompiledObject_ScreenTagChangedDelegate(screenTagName);

            // The index is read before UpdateGListBox and written back after it, so the same
            // position stays selected.
            int selectedIndex = ((Selector)this.m_oListBox).SelectedIndex;

            // call for update
            this.UpdateGListBox();

            ((Selector)this.m_oListBox).SelectedIndex = selectedIndex;
        }

    }
}
