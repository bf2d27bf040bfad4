/*
 * Ties the list box's contents and event handlers to an engine subscription. With activate true,
 * Subscribe creates the bookkeeping collections, subscribes tag-bound items (address tags or text
 * starting with "#") to their tags, inserts the other items as plain entries, hooks
 * SelectionChanged and Loaded, and applies a literal selected index or text. With activate false,
 * it unsubscribes those tags and the flagged runtime items, clears the bookkeeping and the
 * displayed items, and unhooks both handlers. Actions queued through AddOnOpenActionToExecute run
 * each time the control raises Loaded.
 */
using System;
using System.Collections.Generic;
using Kernel.Engine;
using Kernel.Qualities.Base;
using System.Windows;
using Kernel.Utilities;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DynamicExpresso;
using Graphics.Model;
using WPFHelpers.Converters;
using Kernel.NumberDecimals;
using Kernel.Qualities;
using Graphics.Objects.Properties;
using Kernel.Tag;
using DynamicExpresso.Exceptions;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler
        ,Properties.INumberOfDecimals
    {
        public override void Subscribe(IEngine eng, bool activate)
        {
            // The collections are created lazily, so both activation and deactivation can use them
            // even on the first call.
            if (_removedItems == null)
                _removedItems = new List<object>();

            if (_removedRuntimeItems == null)
                _removedRuntimeItems = new List<GListBoxRuntimeItem>();

            if (_runtimeItems == null)
                _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();

            if (m_deDynamicEvents == null)
                m_deDynamicEvents = new Dictionary<GListBoxRuntimeItem, IEvent>();

            if (m_dpDynamicSize == null)
                m_dpDynamicSize = new Dictionary<GListBoxRuntimeItem, ITagProperty>();

            // i is the position passed to tag subscription. While activating it counts every
            // designed item; while deactivating it counts only tag-bound ones, because plain items
            // skip the increment.
            int i = 0;
            
            base.Subscribe(eng, activate);
            foreach (Properties.GText item in _items)
            {
                // Tag-bound items are handled on both activation and deactivation, using the last
                // valid text as the tag address.
                if (item.AddressTag || item.Text.Expr.StartsWith("#"))
                {
                    item.SubscribeQualities(eng, activate);
                    SubscribeTag(eng, activate, item.LastValidText.Expr, i, this);
                    SubscribeTagSize(item.LastValidText.Expr, i, activate);
                    i++;
                    continue;
                }
                // Plain items are only inserted on activation; on deactivation they disappear with
                // the Items.Clear at the end.
                if (activate == false)
                    continue;

                InsertItem(null, item.Text.Expression, item);
                i++;
            }

            if (activate)
            {
                // Records how many entries the designed items produced, so entries added later sit
                // at or after this index.
                _runtimeItemsInitialIndex = ((CollectionView)((ListBox)m_oListBox).Items).Count;
                ((Selector)m_oListBox).SelectionChanged += m_oListBox_SelectionChanged;
                ((ListBox)m_oListBox).Loaded += m_oListBox_Loaded;

                // An index setting takes precedence over a text setting. Only a literal value is
                // applied here, e.g. "2" selects the third entry, while a literal that is not an
                // integer is ignored.
                if (m_exprSelectedIndex != null && !string.IsNullOrEmpty(m_exprSelectedIndex.Expr))
                {
                    if (!m_exprSelectedIndex.IsExpression(m_exprSelectedIndex.Expr))
                    {
                        if (int.TryParse(m_exprSelectedIndex.Expr, out int index))
                            ((ListBox)m_oListBox).SelectedIndex = index;
                    }
                }
                else if (m_exprSelectedText != null)
                {
                    if (!m_exprSelectedText.IsExpression(m_exprSelectedText.Expr))
                    {
                        SetSelectedText();
                    }
                }
                return;
            }

            if (_runtimeItems != null)
            {
                foreach (var item in _runtimeItems)
                {
                    if (item.Value)
                        SubscribeTag(_engine, false, item.Key.TagName.Split(';')[0], i, this, item.Key.TagName.Split(';')[1]);
                    i++;
                }
            }

            if (_removedItems != null)
                _removedItems.Clear();

            if (_removedRuntimeItems != null)
            {
                _removedRuntimeItems.Clear();
            }

            if (_runtimeItems != null)
                _runtimeItems.Clear();

            ((Selector)m_oListBox).SelectionChanged -= m_oListBox_SelectionChanged;
            ((ListBox)m_oListBox).Loaded -= m_oListBox_Loaded;
            ((ItemsControl)m_oListBox).Items.Clear();
        }

        /// <summary>
        /// Queues an action by name; a later action with the same name replaces the earlier one.
        /// Index and text selection exclude each other: queuing the index action drops a queued
        /// text action, and a text action is ignored while an index action is queued.
        /// </summary>
        public void AddOnOpenActionToExecute(string name, Action oAction)
        {
            if (m_dActionToExecuteAfterLoad == null)
                m_dActionToExecuteAfterLoad = new Dictionary<string, Action>();

            lock(m_dActionToExecuteAfterLoad)
            {
                if (name == PROCESS_SELECTED_INDEX)
                {
                    if (m_dActionToExecuteAfterLoad.ContainsKey(PROCESS_SELECTED_TEXT))
                    {
                        m_dActionToExecuteAfterLoad.Remove(PROCESS_SELECTED_TEXT);
                    }
                }else if(name == PROCESS_SELECTED_TEXT)
                {
                    if (m_dActionToExecuteAfterLoad.ContainsKey(PROCESS_SELECTED_INDEX))
                        return;
                }
                
                if (m_dActionToExecuteAfterLoad.ContainsKey(name))
                    m_dActionToExecuteAfterLoad.Remove(name);

                m_dActionToExecuteAfterLoad.Add(name, oAction);
            }
        }

        private void ExecutePendingActions()
        {
            if (m_dActionToExecuteAfterLoad == null)
                return;

            // Actions stay in the dictionary after running, so every Loaded event runs them again.
            foreach (var a in m_dActionToExecuteAfterLoad)
            {
                a.Value.Invoke();
            }
        }

        private void m_oListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is set before the queued actions run, so it is already true while they
            // execute.
            checkEsignOnChanged = true;
            ExecutePendingActions();            
            UpdateLanguageChanged();
        }
    }
}
