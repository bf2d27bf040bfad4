/*
 * Binds the list box to the engine and undoes that binding, and queues selection actions that run
 * once the WPF control has loaded. Subscribe lazily creates its collections, then walks the
 * configured items: tag-addressed ones get quality, value and size subscriptions, while plain ones
 * are inserted as fixed rows on activation. On activation it records where runtime rows begin,
 * hooks SelectionChanged and Loaded, and applies a literal selected index or text. On deactivation
 * it unsubscribes the active runtime items, clears all state and rows, and unhooks the events.
 * Actions added through AddOnOpenActionToExecute run in the Loaded handler.
 */
using Graphics.Objects.Properties;
using Kernel.Engine;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Graphics.Objects
{
    partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Properties.INumberOfDecimals
    {
        /// <summary>
        /// Both activation and deactivation pass through here, so the null checks make sure the
        /// lists and dictionaries exist before either path touches them.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            if (_removedItems == null)
            {
                _removedItems = new List<object>();
            }

            if (_removedRuntimeItems == null)
            {
                _removedRuntimeItems = new List<GListBoxRuntimeItem>();
            }

            if (_runtimeItems == null)
            {
                _runtimeItems = new Dictionary<GListBoxRuntimeItem, bool>();
            }

            if (m_deDynamicEvents == null)
            {
                m_deDynamicEvents = new Dictionary<GListBoxRuntimeItem, IEvent>();
            }

            if (m_dpDynamicSize == null)
            {
                m_dpDynamicSize = new Dictionary<GListBoxRuntimeItem, ITagProperty>();
            }

            // i counts every configured item, even plain ones. The deactivation loop keeps
            // counting from there, so with 3 configured items the runtime items get indices 3, 4
            // and so on.
            int i = 0;

            base.Subscribe(eng, activate);

            using (var enumerator = _items.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;

                    // An item is treated as tag-bound when it is flagged as an address or its text
                    // starts with "#". Its subscriptions use LastValidText rather than Text.
                    if (item.AddressTag || item.Text.Expr.StartsWith("#"))
                    {
                        item.SubscribeQualities(eng, activate);
                        SubscribeTag(eng, activate, item.LastValidText.Expr, i, this, "");
                        SubscribeTagSize(item.LastValidText.Expr, i, activate, "");
                    }
                    else if (activate)
                    {
                        // Plain items are inserted only on activation. On deactivation the rows
                        // are removed all at once by Items.Clear further down.
                        InsertItem(null, item.Text.Expression, item, 0);
                    }

                    i++;
                }
            }

            if (activate)
            {
                // The row count at this point is stored so that later code can tell fixed rows
                // apart from runtime rows.
                _runtimeItemsInitialIndex = m_oListBox.Items.Count;

                m_oListBox.SelectionChanged += m_oListBox_SelectionChanged;
                m_oListBox.Loaded += m_oListBox_Loaded;

                // A non-empty selected-index setting takes precedence over selected text. Only a
                // literal integer is applied, for example "2" selects row 2, while expressions and
                // non-numeric text are skipped here.
                if (m_exprSelectedIndex != null && !string.IsNullOrEmpty(m_exprSelectedIndex.Expr))
                {
                    if (!m_exprSelectedIndex.IsExpression(m_exprSelectedIndex.Expr))
                    {
                        int newIndex;
                        if (int.TryParse(m_exprSelectedIndex.Expr, out newIndex))
                        {
                            m_oListBox.SelectedIndex = newIndex;
                        }
                    }
                }
                else if (m_exprSelectedText != null && !m_exprSelectedText.IsExpression(m_exprSelectedText.Expr))
                {
                    SetSelectedText();
                }
            }
            else
            {
                if (_runtimeItems != null)
                {
                    foreach (var runtimeItem in _runtimeItems)
                    {
                        if (runtimeItem.Value)
                        {
                            // TagName holds two parts separated by ';'. The first is the tag to
                            // unsubscribe and the second goes in as the final argument. Only
                            // entries whose flag is true are unsubscribed.
                            SubscribeTag(_engine, false, runtimeItem.Key.TagName.Split(';')[0], i, this, runtimeItem.Key.TagName.Split(';')[1]);
                        }

                        i++;
                    }
                }

                if (_removedItems != null)
                {
                    _removedItems.Clear();
                }

                if (_removedRuntimeItems != null)
                {
                    _removedRuntimeItems.Clear();
                }

                if (_runtimeItems != null)
                {
                    _runtimeItems.Clear();
                }

                m_oListBox.SelectionChanged -= m_oListBox_SelectionChanged;
                m_oListBox.Loaded -= m_oListBox_Loaded;
                // Removing all rows here clears both fixed and runtime rows, so the next
                // activation rebuilds them from scratch.
                m_oListBox.Items.Clear();
            }
        }

        public void AddOnOpenActionToExecute(string name, Action oAction)
        {
            if (m_dActionToExecuteAfterLoad == null)
            {
                m_dActionToExecuteAfterLoad = new Dictionary<string, Action>();
            }

            lock (m_dActionToExecuteAfterLoad)
            {
                // Removing an existing entry first lets a repeated name replace its earlier action
                // instead of making Add throw on a duplicate key.
                if (m_dActionToExecuteAfterLoad.ContainsKey(name))
                {
                    m_dActionToExecuteAfterLoad.Remove(name);
                }

                // A queued index wins over a text. A text request is dropped while an index is
                // pending, and queuing an index removes a pending text action.
                if (name == PROCESS_SELECTED_TEXT)
                {
                    if (m_dActionToExecuteAfterLoad.ContainsKey(PROCESS_SELECTED_INDEX))
                    {
                        return;
                    }
                }

                if (name == PROCESS_SELECTED_INDEX)
                {
                    if (m_dActionToExecuteAfterLoad.ContainsKey(PROCESS_SELECTED_TEXT))
                    {
                        m_dActionToExecuteAfterLoad.Remove(PROCESS_SELECTED_TEXT);
                    }
                }

                m_dActionToExecuteAfterLoad.Add(name, oAction);
            }
        }

        /// <summary>
        /// Actions run in the dictionary's enumeration order, and this method leaves every entry in
        /// place after running it.
        /// </summary>
        private void ExecutePendingActions()
        {
            if (m_dActionToExecuteAfterLoad != null)
            {
                foreach (var pair in m_dActionToExecuteAfterLoad)
                {
                    pair.Value.Invoke();
                }
            }
        }

        private void m_oListBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The flag is set before the pending actions run, so any selection change they make
            // already sees it as true.
            checkEsignOnChanged = true;

            ExecutePendingActions();
            UpdateLanguageChanged();
        }
    }
}
