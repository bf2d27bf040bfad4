/*
 * Releases everything a list-box display object holds, in one pass guarded by the disposed flag.
 * It disposes the timer subscribers for display items and tags, and unsubscribes each dynamic size
 * entry from its matching dynamic event before dropping both maps. It empties the runtime and
 * removed item lists, and detaches ProcessPropertyChanged, ProcessPropertyChanging and, where
 * present, AcceptExpression from each property and expression before disposing it. Finally it
 * disposes the display items and lets go of the grid, label and list controls. Managed cleanup
 * runs only when disposing is true, while the base Dispose call and setting the flag happen in
 * both cases.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Linq;

namespace Graphics.Objects
{
    /// <summary>
    /// Объект отображения и обработки ListBox
    /// </summary>
    internal partial class GListBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // если ресурсы уже были удалены, то повторно лишний раз не следует этого делать
            if (disposed)
                return;

            // With disposing false none of the managed members are touched, and control goes
            // straight to the base class handler below.
            if (disposing)
            {
                // корректное удаление таймерных подписчиков для элементов отображения
                if (m_lSubscribedItems != null)
                {
                    // The Count check only skips the loop and Clear for an empty list. The field
                    // is nulled in either case, so a non-null but empty list ends up null as well.
                    if (m_lSubscribedItems.Count > 0)
                    {
                        // Each subscriber is disposed while the list still holds it; clearing the
                        // list first would lose the references that need disposing.
                        foreach (var item in m_lSubscribedItems)
                            item.Dispose();
                        m_lSubscribedItems.Clear();
                    }

                    m_lSubscribedItems = null;
                }

                // корректное удаление таймерных подписчиков для тегов
                if (m_lSubscribedTags != null)
                {
                    if (m_lSubscribedTags.Count > 0)
                    {
                        // The explicit enumerator sits in a using block so it is itself disposed
                        // after the walk; each tag subscriber it yields is disposed in turn.
                        using (var enumerator = m_lSubscribedTags.GetEnumerator())
                            while (enumerator.MoveNext())
                                enumerator.Current.Dispose();

                        m_lSubscribedTags.Clear();
                    }
                    m_lSubscribedTags = null;
                }

                // корректное удаление имеющихся динамических изменений границ элемента (ширины и высоты)
                if (m_dpDynamicSize != null)
                {
                    // Each pass takes the first entry and removes it, so the dictionary is never
                    // changed while a foreach is enumerating it. With three entries the loop runs
                    // three times and ends on Count 0.
                    while (m_dpDynamicSize.Count > 0)
                    {
                        var item = m_dpDynamicSize.ElementAt(0);
                        // A size entry is unsubscribed only when a dynamic event with the same key
                        // exists. This needs m_deDynamicEvents to be intact, which is why the
                        // sizes are torn down before the events further below.
                        if (m_deDynamicEvents != null && m_deDynamicEvents.ContainsKey(item.Key))
                            m_dpDynamicSize[item.Key].Subscribe(m_deDynamicEvents[item.Key], false, false);
                        m_dpDynamicSize.Remove(item.Key);
                    }
                }
                // Nulled even when the map was already null, so this point is reached the same way
                // either way.
                m_dpDynamicSize = null;

                // корректное удаление динамических событий для элементов
                if (m_deDynamicEvents != null)
                {
                    while (m_deDynamicEvents.Count > 0)
                    {
                        var item = m_deDynamicEvents.ElementAt(0);
                        // Each removal runs under a lock on the dictionary itself, so any other
                        // code that locks the same dictionary cannot run at the same time as a
                        // removal.
                        lock (m_deDynamicEvents) m_deDynamicEvents.Remove(item.Key);
                    }
                }
                m_deDynamicEvents = null;

                // корректное удаление списка внутренних элементов
                if (_runtimeItems != null)
                {
                    // The lists are only emptied and dropped; their elements are not disposed
                    // here.
                    _runtimeItems.Clear();
                    _runtimeItems = null;
                }

                // корректное удаление списка уделяемых внутренних элементов
                if (_removedRuntimeItems != null)
                {
                    _removedRuntimeItems.Clear();
                    _removedRuntimeItems = null;
                }

                // корректное удаление списка удаленных элементов
                if (_removedItems != null)
                {
                    _removedItems.Clear();
                    _removedItems = null;
                }

                // корректное удаление всех свойств
                if (_esign != null)
                {
                    // Handlers are detached before Dispose so the property no longer calls back
                    // into this object. The same unregister, dispose, set-to-null order repeats
                    // for each property that follows.
                    _esign.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _esign.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _esign.Dispose();
                    _esign = null;
                }
                if (_selectionChanged != null)
                {
                    _selectionChanged.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _selectionChanged.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _selectionChanged.Dispose();
                    _selectionChanged = null;
                }
                if (_cornerRadius != null)
                {
                    _cornerRadius.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _cornerRadius.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _cornerRadius.Dispose();
                    _cornerRadius = null;
                }
                if (_foreground != null)
                {
                    _foreground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _foreground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // For properties that carry an Expression, its three handlers (including
                    // AcceptExpression) are removed and the expression is disposed and cleared
                    // before the owning property itself is disposed.
                    if (_foreground.Expression != null)
                    {
                        _foreground.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _foreground.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _foreground.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        _foreground.Expression.Dispose();
                        _foreground.Expression = null;
                    }
                    _foreground.Dispose();
                    _foreground = null;
                }
                if (_background != null)
                {
                    _background.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _background.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (_background.Expression != null)
                    {
                        _background.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _background.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _background.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        _background.Expression.Dispose();
                        _background.Expression = null;
                    }
                    _background.Dispose();
                    _background = null;
                }
                if (_highlightItem != null)
                {
                    _highlightItem.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _highlightItem.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (_highlightItem.Expression != null)
                    {
                        _highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        _highlightItem.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _highlightItem.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        _highlightItem.Expression.Dispose();
                        _highlightItem.Expression = null;
                    }
                    _highlightItem.Dispose();
                    _highlightItem = null;
                }
                // The selected-text and selected-index fields are expressions themselves, so all
                // three handlers come straight off them.
                if (m_exprSelectedText != null)
                {
                    m_exprSelectedText.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_exprSelectedText.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_exprSelectedText.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    m_exprSelectedText.Dispose();
                    m_exprSelectedText = null;
                }
                if (m_exprSelectedIndex != null)
                {
                    m_exprSelectedIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    m_exprSelectedIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    m_exprSelectedIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    m_exprSelectedIndex.Dispose();
                    m_exprSelectedIndex = null;
                }
                if (_gtItems != null)
                {
                    // Items may be null, so the collection-changed handler is removed only when a
                    // collection exists. The other four handlers are removed regardless.
                    if (_gtItems.Items != null)
                        _gtItems.Items.UnregisterOnCollectionChanged(_gtItems_CollectionChanged);
                    _gtItems.UnregisterUpdateItems(_gtItems_UpdateItemsEvent);
                    _gtItems.UnregisterGetScreenTag(_gtItems_getScreenTag);
                    _gtItems.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _gtItems.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _gtItems.Dispose();
                    _gtItems = null;
                }
                if (_numberOfDecimals != null)
                {
                    _numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    _numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    _numberOfDecimals.Dispose();
                    _numberOfDecimals = null;
                }

                // корректное удаление элементов отображения
                if (_items != null)
                {
                    // The index loop is what lets each slot be set to null after its handler is
                    // detached and the item is disposed. Only after that is the list cleared and
                    // dropped.
                    for (int i = 0; i < _items.Count; i++)
                    {
                        _items[i].UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        _items[i].Dispose();
                        _items[i] = null;
                    }

                    _items.Clear();
                    _items = null;
                }

                // удаление основного контейнера
                if (m_oGrid != null)
                    m_oGrid = null;

                if (m_oLabel != null)
                    m_oLabel = null;

                if (m_oListBox != null)
                {
                    // The control's items and style are cleared and its SelectionChanged handler
                    // removed, so the control keeps no reference back to this object.
                    m_oListBox.Items.Clear();
                    m_oListBox.Style = null;
                    m_oListBox.SelectionChanged -= m_oListBox_SelectionChanged;
                    m_oListBox = null;
                }
            }

            // вызов обработчика базового класса
            base.Dispose(disposing);
            // The flag is set after the base handler runs, and it makes the check at the top
            // return on any later call.
            disposed = true;
        }
    }
}
