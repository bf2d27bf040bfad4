/*
 * Partial GListBox logic that manages tag-bound list items and keeps the list in step with its
 * headers and the screen tag. AddListBoxTagItem either subscribes a tag through an engine event
 * and inserts a text item, or undoes both. State is shared through m_lSubscribedItems, the
 * m_deDynamicEvents map keyed by a runtime item built from tag name and index, and the m_oListBox
 * control. Newly added GItem headers are wired to this object's handlers, and a screen tag change
 * refreshes the list while keeping its selected index.
 */
namespace Graphics.Objects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ConfigSuite.RuntimeConfiguration;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using Graphics.Objects.Properties;
    using Kernel.Tag;
    using System.Windows;
    using System.Collections.Specialized;
    using Kernel;
    using System.Xml.Linq;

    /// <summary>
    /// Graphic object representing List Box
    /// </summary>
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        #region METHODS

        //kreira dinamiòku stavku koja je pridružena nekom tagu iz ListBoxItems kolekcije
        private void AddListBoxTagItem(bool activate, ITagProperty prop, GListBoxTagItem property, IEventHandler handler)
        {           
            if (m_lSubscribedItems == null)
                m_lSubscribedItems = new List<GListBoxTagItem>();

            GListBoxRuntimeItem oItem = new GListBoxRuntimeItem();
            oItem.TagName = property.Property;
            oItem.Index = property.TagIndex;

            if (activate)
            {
                // A repeated activation for the same item returns here, so it is not subscribed or
                // inserted twice.
                if (m_lSubscribedItems.Contains(property))
                    return;

                // Without an engine or tag property nothing is subscribed or inserted, though the
                // subscribed list has already been created above.
                if (_engine == null || prop == null)
                    return;

                IEvent evt = _engine.CreateEvent(Kernel.Engine.EngEventType.Simple, TagEventType.Asynchronous);
                evt.Info = property;
                evt.Handler = handler;
                evt.Id = 1;

                // An event is created on every activation, but it is stored only when no entry
                // exists for this key; otherwise the stored event is the one set and subscribed
                // below.
                lock (m_deDynamicEvents)
                {
                    if (!m_deDynamicEvents.ContainsKey(oItem))
                    {
                        m_deDynamicEvents.Add(oItem, evt);
                    }
                }
                m_deDynamicEvents[oItem].Set();
                prop.Subscribe(m_deDynamicEvents[oItem], activate);

                lock (m_lSubscribedItems)
                {
                    m_lSubscribedItems.Add(property);
                }

                // The new text item starts with the tag's current value string as its expression
                // and is inserted together with the tag item it belongs to.
                GText gtext = new GText();
                gtext.setExpressionAddressITag();
                gtext.Text.Expression = prop.ValueString;
                InsertItem(property, prop.ValueString, gtext, 0);
            }
            else
            {
                // Deactivating an item that was never activated does nothing.
                if (m_lSubscribedItems.Contains(property) == false)
                    return;

                // The tag is unsubscribed only when an event was stored for this key, and that
                // entry is dropped so a later activation creates a fresh one.
                if (prop != null && m_deDynamicEvents.ContainsKey(oItem))
                {
                    prop.Subscribe(m_deDynamicEvents[oItem], activate);
                    lock (m_deDynamicEvents)
                    {
                        m_deDynamicEvents.Remove(oItem);
                    }
                }

                lock (m_lSubscribedItems)
                {
                    m_lSubscribedItems.Remove(property);
                }
                // Only the first list entry whose Tag equals this tag item is removed; the break
                // also stops the foreach before it continues over a collection that has just been
                // changed, which would throw.
                foreach (ListBoxItem item in m_oListBox.Items)
                {
                    if ((item.Tag is GListBoxTagItem))
                    {
                        if (item.Tag.Equals(property))
                        {
                            m_oListBox.Items.Remove(item);
                            break;
                        }
                    }
                }
            }
        }

        private void _gtItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The change is flagged for every kind of collection change, but only additions are
            // wired up below.
            SetChanged("GItem");

            if (e.Action != NotifyCollectionChangedAction.Add)
                return;

            if (e.NewItems.Count > 0)
            {
                foreach (GItem gitem in e.NewItems)
                {
                    if (gitem == null)
                        continue;

                    gitem.Header.RegisterOnPropertyChanged(ProcessPropertyChanged);
                    if (IsSubscribed || ConfigSuite.RuntimeConfiguration.Program.IsRuntime)
                    {
                        // When subscribed or in runtime, the expression handler is removed first
                        // so the registration below is not added on top of an earlier one.
                        gitem.Header.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    }
                    gitem.Header.RegisterOnPropertyChanging(ProcessPropertyChanging);
                    gitem.Header.RegisterOnAcceptExpressionValueEvent(AcceptExpression);
                    gitem.Header.Container = this;
                }
            }

        }

        private void CompiledObject_ScreenTagChanged(string screenTagName)
        {
            base.ParentDocument.CompiledObject_ScreenTagChangedDelegate(screenTagName);

            // The selected index is saved before the update and put back afterwards, so the same
            // position stays selected after the refresh.
            int selectedCurrentIndex = m_oListBox.SelectedIndex;

            UpdateGListBox();

            m_oListBox.SelectedIndex = selectedCurrentIndex;

        }

        #endregion
    }
}
