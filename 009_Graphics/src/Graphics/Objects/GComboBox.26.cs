/*
 * Tears down a combo box graphic object when it is disposed. A guard flag lets cleanup run once.
 * When called with disposing true, it disposes the owned tag lists. It detaches this object's
 * property-changed, property-changing and expression-accept handlers from each property wrapper
 * and its expression, then disposes and nulls each one. It unhooks the WPF ComboBox event handlers
 * last. Base-class disposal runs after this and before the flag is set, so subclasses and the base
 * see the standard dispose pattern order.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Graphics.Views;
using Kernel.Tag;
using Graphics.Objects.Properties;
using Graphics.Reolutions;
using Graphics.Enums;
using Kernel;
using Kernel.Common;
using Graphics.ToolTips;
using ConfigSuite.Common;
using System.Windows.Interop;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, Properties.INumberOfDecimals
    {
        #region destructor
        /// <summary>
        /// Standard dispose-pattern override: disposing is true for an explicit Dispose call, and
        /// managed fields are only touched in that case; base.Dispose is always reached unless the
        /// object was already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Makes repeated calls a no-op, so fields already set to null are never dereferenced a
            // second time.
            if (disposed)
                return;
            #region dispose managed resources
            // Managed objects are released only on the explicit path; with disposing false, only
            // the base cleanup and the flag update run.
            if (disposing)
            {
                if (tagItems != null)
                {
                    // Each tag entry is disposed before the list is emptied, so the list never
                    // drops references to objects that are still live.
                    if (tagItems.Count > 0)
                    {
                        foreach (var item in tagItems)
                            item.Dispose();
                        tagItems.Clear();
                    }
                    tagItems = null;
                }
                if (tags != null)
                {
                    if (tags.Count > 0)
                    {
                        foreach (var item in tags)
                            item.Dispose();
                        tags.Clear();
                    }
                    tags = null;
                }
                // This dictionary must be drained before itemEvents is cleared, because
                // unsubscribing each item property needs the matching handler looked up from
                // itemEvents by the same key.
                if (itemTagProperties != null)
                {
                    // A while loop that always takes the first entry and removes it avoids
                    // changing the dictionary during a foreach enumeration; the count falls by one
                    // per pass until it reaches zero.
                    while (itemTagProperties.Count > 0)
                    {
                        var entry = itemTagProperties.ElementAt(0);
                        // Unsubscribes only when a handler was stored for this key; a key with no
                        // handler is removed without a Subscribe call.
                        if (itemEvents != null && itemEvents.ContainsKey(entry.Key))
                            itemTagProperties[entry.Key].Subscribe(itemEvents[entry.Key], false, false);
                        itemTagProperties.Remove(entry.Key);
                    }
                    itemTagProperties = null;
                }
                if (itemEvents != null)
                {
                    // Drained with the same take-first-then-remove pattern. Only the Remove call
                    // is under the lock, so the handler dictionary is locked just while it is
                    // changed.
                    while (itemEvents.Count > 0)
                    {
                        var event2Remove = itemEvents.ElementAt(0);
                        lock (itemEvents)
                        {
                            itemEvents.Remove(event2Remove.Key);
                        }
                    }
                }
                // Set to null outside the null check; assigning null to a field that is already
                // null is harmless.
                itemEvents = null;
                if (ItemSelections != null)
                {
                    ItemSelections.Clear();
                    ItemSelections = null;
                }
                if (runtimeItems != null)
                {
                    runtimeItems.Clear();
                    runtimeItems = null;
                }
                if (pendingObjects != null)
                {
                    pendingObjects.Clear();
                    pendingObjects = null;
                }
                // The general pattern below is to unregister this object's two handlers before
                // calling Dispose on each property object, so a change raised during disposal
                // cannot call back into a half-torn-down control.
                if (esignConfig != null)
                {
                    esignConfig.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    esignConfig.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    esignConfig.Dispose();
                    esignConfig = null;
                }
                if (selectionChanged != null)
                {
                    selectionChanged.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectionChanged.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectionChanged.Dispose();
                    selectionChanged = null;
                }
                if (cornerRadius != null)
                {
                    cornerRadius.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    cornerRadius.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    cornerRadius.Dispose();
                    cornerRadius = null;
                }
                if (foregroundBrush != null)
                {
                    foregroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    foregroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // An expression attached to a brush holds its own registrations, including the
                    // AcceptExpression callback, so it is unhooked and disposed separately before
                    // the brush itself.
                    if (foregroundBrush.Expression != null)
                    {
                        foregroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        foregroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        foregroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        foregroundBrush.Expression.Dispose();
                        foregroundBrush.Expression = null;
                    }
                    foregroundBrush.Dispose();
                    foregroundBrush = null;
                }
                if (backgroundBrush != null)
                {
                    backgroundBrush.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    backgroundBrush.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (backgroundBrush.Expression != null)
                    {
                        backgroundBrush.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        backgroundBrush.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        backgroundBrush.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        backgroundBrush.Expression.Dispose();
                        backgroundBrush.Expression = null;
                    }
                    backgroundBrush.Dispose();
                    backgroundBrush = null;
                }
                if (highlightItem != null)
                {
                    highlightItem.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    highlightItem.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // The same three handlers are removed from the expression here; only the order
                    // of the unregister calls differs from the brush blocks.
                    if (highlightItem.Expression != null)
                    {
                        highlightItem.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        highlightItem.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        highlightItem.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        highlightItem.Expression.Dispose();
                        highlightItem.Expression = null;
                    }
                    highlightItem.Dispose();
                    highlightItem = null;
                }
                // These property objects register AcceptExpression directly on themselves, not on
                // a nested Expression, so the handler is removed from the object itself.
                if (selectedTextExpr != null)
                {
                    selectedTextExpr.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedTextExpr.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedTextExpr.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedTextExpr.Dispose();
                    selectedTextExpr = null;
                }
                if (selectedIndex != null)
                {
                    selectedIndex.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedIndex.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedIndex.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedIndex.Dispose();
                    selectedIndex = null;
                }
                if (inputEnabled != null)
                {
                    inputEnabled.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    inputEnabled.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    inputEnabled.Dispose();
                    inputEnabled = null;
                }
                // The items list has extra hooks: a collection-changed handler on its Items, the
                // items-updated callback and the screen-tag lookup. Each is removed so the list no
                // longer calls back into this control.
                if (itemsList != null)
                {
                    // Items is checked for null before unregistering, since the collection may not
                    // exist even when the list does.
                    if (itemsList.Items != null)
                        itemsList.Items.UnregisterOnCollectionChanged(OnItemsCollectionChanged);
                    itemsList.UnregisterUpdateItems(OnItemsUpdated);
                    itemsList.UnregisterGetScreenTag(GetScreenTags);
                    itemsList.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    itemsList.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    itemsList.Dispose();
                    itemsList = null;
                }
                if (selectedValue != null)
                {
                    selectedValue.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedValue.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    selectedValue.Dispose();
                    selectedValue = null;
                }
                if (comboItems != null)
                {
                    // Each entry is unhooked, disposed and set to null in place, and the list is
                    // cleared after the loop; a null entry here would throw on the first call.
                    for (int i = 0; i < comboItems.Count; i++)
                    {
                        comboItems[i].UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        comboItems[i].Dispose();
                        comboItems[i] = null;
                    }
                    comboItems.Clear();
                    comboItems = null;
                }
                // The layout grid and items panel are only dropped, not disposed, since they are
                // plain visual references.
                if (layoutGrid != null)
                    layoutGrid = null;
                if (itemsPanel != null)
                    itemsPanel = null;
                // Clearing the items and the style, then removing the four event handlers, stops
                // the WPF ComboBox from calling back into this object after teardown.
                if (comboBox != null)
                {
                    comboBox.Items.Clear();
                    comboBox.Style = null;
                    comboBox.SelectionChanged -= OnComboSelectionChanged;
                    comboBox.PreviewKeyUp -= OnComboBoxKeyDown;
                    comboBox.PreviewLostKeyboardFocus -= OnKeyboardFocusChanged;
                    comboBox.DropDownOpened -= OnDropDownOpened;
                    comboBox = null;
                }
            }
            #endregion
            // Base cleanup runs after this class releases its own fields, then the flag is set so
            // a second call returns at the guard above.
            base.Dispose(disposing);
            disposed = true;
        }
        #endregion
    }
}
