/*
 * Tears down everything a GComboBox holds when it is disposed. When disposing is true it disposes
 * the tag items and tags, undoes per-key tag subscriptions, and empties the lookup lists. It also
 * detaches ProcessPropertyChanged, ProcessPropertyChanging and AcceptExpression from each property
 * object and its expression before disposing them, then unhooks the native combo box's event
 * handlers. The base class cleanup runs afterwards in every non-repeated call, and the disposed
 * flag turns any later call into a no-op.
 */
using Graphics.Objects.Properties;
using Kernel.Tag;
using System;
using System.Linq;

namespace Graphics.Objects
{
    public partial class GComboBox : AbstractGObjectWithActionRotatable, ICloneable, IEventHandler, INumberOfDecimals
    {
        /// <summary>
        /// Follows the Dispose(bool) pattern: managed fields are released only when disposing is
        /// true, while base.Dispose and the flag update happen either way.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A second call returns here, so handlers are never unregistered twice and
            // already-nulled fields are not touched again.
            if (disposed)
                return;
            if (disposing)
            {
                if (tagItems != null)
                {
                    if (tagItems.Count > 0)
                    {
                        // Every tag item is disposed before the list is cleared, and the field is
                        // then nulled so the list can be collected.
                        foreach (var tagItem in tagItems)
                            tagItem.Dispose();
                        tagItems.Clear();
                    }
                    tagItems = null;
                }
                if (tags != null)
                {
                    if (tags.Count > 0)
                    {
                        foreach (var tag in tags)
                            tag.Dispose();
                        tags.Clear();
                    }
                    tags = null;
                }
                if (tagProperties != null)
                {
                    if (tagProperties.Count > 0)
                    {
                        // Taking the first entry and removing it on each pass empties the
                        // collection without keeping an enumerator over it while it changes.
                        while (0 < tagProperties.Count)
                        {
                            var entry = tagProperties.ElementAt(0);
                            var key = entry.Key;
                            // Only keys that also have an entry in tagEvents get the
                            // Subscribe(..., false, false) call with their handler. tagEvents is
                            // emptied by the next block, so it must still be filled while this
                            // loop runs.
                            if (tagEvents != null && tagEvents.ContainsKey(key))
                                tagProperties[key].Subscribe(tagEvents[key], false, false);
                            tagProperties.Remove(key);
                        }
                    }
                    tagProperties = null;
                }
                if (tagEvents != null)
                {
                    if (tagEvents.Count > 0)
                    {
                        while (0 < tagEvents.Count)
                        {
                            var pair = tagEvents.ElementAt(0);
                            // Each removal is done while holding a lock on the tagEvents
                            // collection itself.
                            var syncRoot = tagEvents;
                            lock (syncRoot)
                            {
                                tagEvents.Remove(pair.Key);
                            }
                        }
                    }
                    tagEvents = null;
                }
                // These three collections are only cleared and dropped; their elements are not
                // disposed here.
                if (enabledByItem != null)
                {
                    enabledByItem.Clear();
                    enabledByItem = null;
                }
                if (runtimeItems != null)
                {
                    runtimeItems.Clear();
                    runtimeItems = null;
                }
                if (pendingItems != null)
                {
                    pendingItems.Clear();
                    pendingItems = null;
                }
                // For each property object, both change handlers are removed before Dispose, so
                // the object stops holding references to this control's methods.
                if (esign != null)
                {
                    esign.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    esign.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    esign.Dispose();
                    esign = null;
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
                if (foreground != null)
                {
                    foreground.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    foreground.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // The expression is a separate object with its own three registrations,
                    // including AcceptExpression. It is unhooked, disposed and nulled before its
                    // owning property is disposed.
                    if (foreground.Expression != null)
                    {
                        foreground.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        foreground.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        foreground.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        foreground.Expression.Dispose();
                        foreground.Expression = null;
                    }
                    foreground.Dispose();
                    foreground = null;
                }
                if (background != null)
                {
                    background.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    background.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    if (background.Expression != null)
                    {
                        background.Expression.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        background.Expression.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                        background.Expression.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                        background.Expression.Dispose();
                        background.Expression = null;
                    }
                    background.Dispose();
                    background = null;
                }
                if (highlightItem != null)
                {
                    highlightItem.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    highlightItem.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // highlightItem unregisters the expression's handlers in a different order
                    // than foreground and background, but it removes the same three.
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
                if (selectedText != null)
                {
                    selectedText.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    selectedText.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    // selectedText and selectedIndex register AcceptExpression directly on the
                    // property rather than on an Expression, so it is removed here as well.
                    selectedText.UnregisterOnAcceptExpressionValueEvent(AcceptExpression);
                    selectedText.Dispose();
                    selectedText = null;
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
                if (itemsList != null)
                {
                    // The collection-changed handler lives on the Items collection, which is
                    // checked separately because it may be null even when itemsList is not.
                    if (itemsList.Items != null)
                        itemsList.Items.UnregisterOnCollectionChanged(OnItemsCollectionChanged);
                    // itemsList carries two further callbacks, HandleItemsUpdate and
                    // GetScreenTags, besides the two change handlers.
                    itemsList.UnregisterUpdateItems(HandleItemsUpdate);
                    itemsList.UnregisterGetScreenTag(GetScreenTags);
                    itemsList.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    itemsList.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    itemsList.Dispose();
                    itemsList = null;
                }
                if (numberOfDecimals != null)
                {
                    numberOfDecimals.UnregisterOnPropertyChanged(ProcessPropertyChanged);
                    numberOfDecimals.UnregisterOnPropertyChanging(ProcessPropertyChanging);
                    numberOfDecimals.Dispose();
                    numberOfDecimals = null;
                }
                if (comboItems != null)
                {
                    // An indexed loop is used so each slot can be set to null after its item is
                    // unhooked and disposed. Then the list itself is cleared.
                    for (int i = 0; i < comboItems.Count; ++i)
                    {
                        comboItems[i].UnregisterOnPropertyChanged(ProcessPropertyChanged);
                        comboItems[i].Dispose();
                        comboItems[i] = null;
                    }
                    comboItems.Clear();
                    comboItems = null;
                }
                // grid and headerLabel are only dereferenced, not disposed.
                if (grid != null)
                {
                    grid = null;
                }
                if (headerLabel != null)
                {
                    headerLabel = null;
                }
                if (comboBox != null)
                {
                    // Clearing Items and removing the Style drops what the control holds before
                    // the reference is released.
                    comboBox.Items.Clear();
                    comboBox.Style = null;
                    comboBox.SelectionChanged -= OnComboSelectionChanged;
                    // PreviewKeyUp is paired with OnComboKeyDown. Removal with -= only takes
                    // effect if it uses the same event and handler pairing that was used when
                    // attaching.
                    comboBox.PreviewKeyUp -= OnComboKeyDown;
                    comboBox.PreviewLostKeyboardFocus -= OnKeyboardFocusChanged;
                    comboBox.DropDownOpened -= OnComboDropDownOpened;
                    comboBox = null;
                }
            }
            // Base cleanup runs after this class's own teardown, in both the disposing and
            // non-disposing paths.
            base.Dispose(disposing);
            // The flag is set last, so if an exception is thrown above, disposed stays false.
            disposed = true;
        }
    }
}
