/*
 * Tears down a list box object so that nothing it subscribed to keeps calling into it. A disposed
 * flag makes it run once. When disposing is true it releases the managed state in a fixed order:
 * per-item and per-tag subscriptions, then dynamic-size tag subscriptions and their events, then
 * the runtime and removed item lists. Next come the property objects, each unhooked from
 * ProcessPropertyChanged, ProcessPropertyChanging and, where it has an expression,
 * AcceptExpression before it is disposed. It ends with the item list, its callbacks and the hosted
 * list box control. On every call that gets past the guard, base.Dispose runs and the flag is then
 * set.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using Graphics.Objects.Properties;
using Kernel;

namespace Graphics.Objects
{
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, Kernel.Tag.IEventHandler, Graphics.Objects.Properties.INumberOfDecimals
    {
        /// <summary>
        /// This follows the dispose pattern. disposing is true when called through Dispose(), which
        /// allows managed members to be touched. When it is false, all of the managed cleanup below
        /// is skipped and only the base class runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Every call after the first returns here, so repeated disposal does nothing. The flag
            // is set only at the very end, after base.Dispose has run.
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                // Each subscribed item is disposed, then the list is cleared and the field set to
                // null, so later code sees null rather than a list of disposed items.
                if (m_lSubscribedItems != null)
                {
                    if (m_lSubscribedItems.Count > 0)
                    {
                        foreach (GListBoxTagItem item in m_lSubscribedItems)
                        {
                            item.Dispose();
                        }
                        m_lSubscribedItems.Clear();
                    }
                    m_lSubscribedItems = null;
                }
                if (m_lSubscribedTags != null)
                {
                    if (m_lSubscribedTags.Count > 0)
                    {
                        foreach (GListBoxTag tag in m_lSubscribedTags)
                        {
                            tag.Dispose();
                        }
                        m_lSubscribedTags.Clear();
                    }
                    m_lSubscribedTags = null;
                }
                if (m_dpDynamicSize != null)
                {
                    if (m_dpDynamicSize.Count > 0)
                    {
                        // Entries are taken one at a time with ElementAt(0) and removed, instead
                        // of using foreach, because removing from a Dictionary while enumerating
                        // it throws. For example, with two entries the loop runs twice and
                        // finishes when Count is 0.
                        while (m_dpDynamicSize.Count > 0)
                        {
                            KeyValuePair<GListBoxRuntimeItem, Kernel.Tag.ITagProperty> item = m_dpDynamicSize.ElementAt(0);
                            // Before an entry is dropped, the event stored for the same runtime
                            // item is passed to Subscribe with both flags false. This needs
                            // m_deDynamicEvents to still be filled, which is why this dictionary
                            // is emptied before that one. Entries with no stored event are removed
                            // without the call.
                            if (m_deDynamicEvents != null && m_deDynamicEvents.ContainsKey(item.Key))
                            {
                                m_dpDynamicSize[item.Key].Subscribe(m_deDynamicEvents[item.Key], false, false);
                            }
                            m_dpDynamicSize.Remove(item.Key);
                        }
                    }
                    m_dpDynamicSize = null;
                }
                if (m_deDynamicEvents != null)
                {
                    if (m_deDynamicEvents.Count > 0)
                    {
                        // Uses the same ElementAt(0) loop. Each removal is made while holding a
                        // lock on the dictionary object itself.
                        while (m_deDynamicEvents.Count > 0)
                        {
                            KeyValuePair<GListBoxRuntimeItem, Kernel.Tag.IEvent> item = m_deDynamicEvents.ElementAt(0);
                            lock (m_deDynamicEvents)
                            {
                                m_deDynamicEvents.Remove(item.Key);
                            }
                        }
                    }
                    m_deDynamicEvents = null;
                }
                // These lists are only cleared and set to null; the runtime items they hold are
                // not disposed here.
                if (_runtimeItems != null)
                {
                    _runtimeItems.Clear();
                    _runtimeItems = null;
                }
                if (_removedRuntimeItems != null)
                {
                    _removedRuntimeItems.Clear();
                    _removedRuntimeItems = null;
                }
                if (_removedItems != null)
                {
                    _removedItems.Clear();
                    _removedItems = null;
                }

                // Delegates compare equal by target and method, so a handler newly built for
                // ProcessPropertyChanged matches the one made for the same method on this
                // instance. Every Unregister call below relies on this.
                if (_esign != null)
                {
                    _esign.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _esign.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _esign.Dispose();
                    _esign = null;
                }

                if (_selectionChanged != null)
                {
                    _selectionChanged.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _selectionChanged.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _selectionChanged.Dispose();
                    _selectionChanged = null;
                }

                if ((_cornerRadius != null))
                {
                    _cornerRadius.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _cornerRadius.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _cornerRadius.Dispose();
                    _cornerRadius = null;
                }

                // Foreground, background and highlight each carry an optional Expression, which is
                // also hooked to AcceptExpression. The expression is unhooked, disposed and set to
                // null on its property before the property itself is disposed.
                if ((_foreground != null))
                {
                    _foreground.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _foreground.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (_foreground.Expression != null)
                    {
                        _foreground.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _foreground.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _foreground.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        _foreground.Expression.Dispose();
                        _foreground.Expression = null;
                    }
                    _foreground.Dispose();
                    _foreground = null;
                }

                if ((_background != null))
                {
                    _background.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _background.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (_background.Expression != null)
                    {
                        _background.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _background.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _background.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        _background.Expression.Dispose();
                        _background.Expression = null;
                    }
                    _background.Dispose();
                    _background = null;
                }

                if ((_highlightItem != null))
                {
                    _highlightItem.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _highlightItem.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    if (_highlightItem.Expression != null)
                    {
                        _highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                        _highlightItem.Expression.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _highlightItem.Expression.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                        _highlightItem.Expression.Dispose();
                        _highlightItem.Expression = null;
                    }
                    _highlightItem.Dispose();
                    _highlightItem = null;
                }

                // The selected text and selected index expressions are expression objects
                // themselves, so all three handlers, AcceptExpression included, are removed from
                // them directly.
                if (m_exprSelectedText != null)
                {
                    m_exprSelectedText.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_exprSelectedText.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_exprSelectedText.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                    m_exprSelectedText.Dispose();
                    m_exprSelectedText = null;
                }

                if (m_exprSelectedIndex != null)
                {
                    m_exprSelectedIndex.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    m_exprSelectedIndex.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    m_exprSelectedIndex.UnregisterOnAcceptExpressionValueEvent(new AcceptExpressionValueHandler(AcceptExpression));
                    m_exprSelectedIndex.Dispose();
                    m_exprSelectedIndex = null;
                }

                // The CollectionChanged hook on Items is removed only when Items exists. Then the
                // UpdateItems and GetScreenTag callbacks and the property handlers are detached
                // before the item list is disposed.
                if ((_gtItems != null))
                {
                    if (_gtItems.Items != null)
                    {
                        _gtItems.Items.UnregisterOnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventHandler(_gtItems_CollectionChanged));
                    }
                    _gtItems.UnregisterUpdateItems(new GItemList.UpdateItems(_gtItems_UpdateItemsEvent));
                    _gtItems.UnregisterGetScreenTag(new GItemList.ScreenTags(_gtItems_getScreenTag));
                    _gtItems.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _gtItems.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _gtItems.Dispose();
                    _gtItems = null;
                }

                // Only the changed and changing handlers are registered on this property, so only
                // those two are removed.
                if (_numberOfDecimals != null)
                {
                    _numberOfDecimals.UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                    _numberOfDecimals.UnregisterOnPropertyChanging(new PropertyChangingEventHandler(ProcessPropertyChanging));
                    _numberOfDecimals.Dispose();
                    _numberOfDecimals = null;
                }

                // Each entry is unhooked from ProcessPropertyChanged, disposed and set to null in
                // place. Only after that is the list cleared and the field dropped.
                if ((_items != null))
                {
                    for (int i = 0; i < _items.Count; i++)
                    {
                        _items[i].UnregisterOnPropertyChanged(new PropertyChangedEventHandler(ProcessPropertyChanged));
                        _items[i].Dispose();
                        _items[i] = null;
                    }
                    _items.Clear();
                    _items = null;
                }

                // The grid and label references are simply released; nothing else is done with
                // them here.
                m_oGrid = null;
                m_oLabel = null;

                // The control's items are cleared, its style removed and the SelectionChanged
                // handler detached, so the control no longer calls m_oListBox_SelectionChanged on
                // this object.
                if (m_oListBox != null)
                {
                    m_oListBox.Items.Clear();
                    m_oListBox.Style = null;
                    m_oListBox.SelectionChanged -= m_oListBox_SelectionChanged;
                    m_oListBox = null;
                }
            }
            // The base cleanup runs for both values of disposing and comes after this object's own
            // cleanup. disposed is set only once it returns.
            base.Dispose(disposing);
            disposed = true;
        }

    }
}
