/*
 * Detaches event handlers from a set of editor controls and a tab control held in fields of this
 * partial UserControl, then drops those references so the control no longer keeps them wired.
 * Dispose(bool) follows the usual disposing pattern, with the boolean field isHighlightSuspended
 * serving as the done marker: it is checked on entry and set only at the very end. The first group
 * of editors is released only when disposing is true, while the remaining editors and tabControl1
 * are released on either path. For every editor, the handlers on the control itself are removed
 * first, then those reached through its TextArea, and the field is nulled last.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using WPFHelpers;

namespace Graphics
{
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Returns at once if an earlier call has completed. Otherwise it unhooks handlers and
        /// clears fields, and the disposing argument decides whether the first group of editors is
        /// included. Because it is protected virtual, a subclass can override it to add its own
        /// release steps and still reach this body through a base call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // isHighlightSuspended is set to true only on the last line, so any call after a full
            // run returns here and does nothing. For example, Dispose(true) followed by
            // Dispose(false) makes the second call a no-op. If an exception escaped partway
            // through, the flag stays false and a retry starts over, skipping fields that were
            // already set to null through their own checks.
            if (isHighlightSuspended)
                return;
            // The seven editor blocks from here to the closing brace run only when disposing is
            // true. With disposing false, control jumps straight to the textBoxtabItemOBJ_MouseUp
            // block.
            if (disposing)
            {
                // PreviewGotKeyboardFocus is detached from this control itself through base, not
                // from an editor. It is therefore removed before any editor field is visited and
                // does not depend on any of them being non-null.
                base.PreviewGotKeyboardFocus -= RefreshAutoCompleteScreenTags;
                // The null test skips the block for an editor that was never assigned or was
                // already released on an earlier pass, because the field is set to null at the end
                // of its block.
                if (textBoxtabItemSCR_OnOpen != null)
                {
                    // In C#, removing with -= a handler that is not currently attached does
                    // nothing. These lines therefore need not know which events were actually
                    // subscribed. They only need to name the same method and target the
                    // subscription used, because removal matches on both.
                    textBoxtabItemSCR_OnOpen.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemSCR_OnOpen.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemSCR_OnOpen.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemSCR_OnOpen.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemSCR_OnOpen.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnOpen.GotFocus -= ShowEditingMarker;
                    textBoxtabItemSCR_OnOpen.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemSCR_OnOpen.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnOpen.TextChanged -= OnEditorTextChanged;
                    // Loaded is detached through an editor-specific method rather than one of the
                    // shared handlers above, so each block must name its own _Loaded method.
                    textBoxtabItemSCR_OnOpen.Loaded -= textBoxtabItemSCR_OnOpen_Loaded;
                    // TextArea is read repeatedly below. Without this guard, an editor whose
                    // TextArea is null would throw NullReferenceException on the first removal,
                    // leaving the remaining fields and the final flag unset.
                    if (textBoxtabItemSCR_OnOpen.TextArea != null)
                    {
                        // TextEntering and TextEntered belong to the inner TextArea rather than to
                        // the outer editor, so they are removed through it.
                        textBoxtabItemSCR_OnOpen.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemSCR_OnOpen.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemSCR_OnOpen.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemSCR_OnOpen.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemSCR_OnOpen.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemSCR_OnOpen.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    // Clearing the field releases this control's reference to the editor and makes
                    // the null test above skip the block on any later run.
                    textBoxtabItemSCR_OnOpen = null;
                }
                // The OnWhile editor repeats the same unwire-then-null sequence as OnOpen. A
                // change to the handlers wired at subscription time has to be mirrored in every
                // block here.
                if (textBoxtabItemSCR_OnWhile != null)
                {
                    textBoxtabItemSCR_OnWhile.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemSCR_OnWhile.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemSCR_OnWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemSCR_OnWhile.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemSCR_OnWhile.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnWhile.GotFocus -= ShowEditingMarker;
                    textBoxtabItemSCR_OnWhile.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemSCR_OnWhile.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnWhile.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemSCR_OnWhile.Loaded -= textBoxtabItemSCR_OnWhile_Loaded;
                    if (textBoxtabItemSCR_OnWhile.TextArea != null)
                    {
                        textBoxtabItemSCR_OnWhile.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemSCR_OnWhile.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemSCR_OnWhile.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemSCR_OnWhile.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemSCR_OnWhile.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemSCR_OnWhile.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemSCR_OnWhile = null;
                }
                // The OnClose editor is released the same way, and its field is nulled only after
                // the TextArea lines that read through it.
                if (textBoxtabItemSCR_OnClose != null)
                {
                    textBoxtabItemSCR_OnClose.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemSCR_OnClose.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemSCR_OnClose.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemSCR_OnClose.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemSCR_OnClose.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnClose.GotFocus -= ShowEditingMarker;
                    textBoxtabItemSCR_OnClose.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemSCR_OnClose.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemSCR_OnClose.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemSCR_OnClose.Loaded -= textBoxtabItemSCR_OnClose_Loaded;
                    if (textBoxtabItemSCR_OnClose.TextArea != null)
                    {
                        textBoxtabItemSCR_OnClose.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemSCR_OnClose.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemSCR_OnClose.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemSCR_OnClose.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemSCR_OnClose.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemSCR_OnClose.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemSCR_OnClose = null;
                }
                // The MouseDoubleClick editor block follows. Within a block, the order of the
                // removals does not matter, but nulling the field must come after them.
                if (textBoxtabItemOBJ_MouseDoubleClick != null)
                {
                    textBoxtabItemOBJ_MouseDoubleClick.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemOBJ_MouseDoubleClick.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemOBJ_MouseDoubleClick.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemOBJ_MouseDoubleClick.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemOBJ_MouseDoubleClick.GotFocus -= ShowEditingMarker;
                    textBoxtabItemOBJ_MouseDoubleClick.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemOBJ_MouseDoubleClick.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseDoubleClick.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemOBJ_MouseDoubleClick.Loaded -= textBoxtabItemOBJ_MouseDoubleClick_Loaded;
                    if (textBoxtabItemOBJ_MouseDoubleClick.TextArea != null)
                    {
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemOBJ_MouseDoubleClick.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemOBJ_MouseDoubleClick = null;
                }
                // The MouseDown editor block follows. Nulling must stay last because the TextArea
                // lines read through this field, and setting it to null earlier would make them
                // throw NullReferenceException.
                if (textBoxtabItemOBJ_MouseDown != null)
                {
                    textBoxtabItemOBJ_MouseDown.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemOBJ_MouseDown.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemOBJ_MouseDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemOBJ_MouseDown.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemOBJ_MouseDown.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseDown.GotFocus -= ShowEditingMarker;
                    textBoxtabItemOBJ_MouseDown.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemOBJ_MouseDown.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseDown.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemOBJ_MouseDown.Loaded -= textBoxtabItemOBJ_MouseDown_Loaded;
                    if (textBoxtabItemOBJ_MouseDown.TextArea != null)
                    {
                        textBoxtabItemOBJ_MouseDown.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemOBJ_MouseDown.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemOBJ_MouseDown.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemOBJ_MouseDown.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemOBJ_MouseDown.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemOBJ_MouseDown.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemOBJ_MouseDown = null;
                }
                // The MouseRightDown editor block follows, with the same control-level,
                // TextArea-level, then null order.
                if (textBoxtabItemOBJ_MouseRightDown != null)
                {
                    textBoxtabItemOBJ_MouseRightDown.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemOBJ_MouseRightDown.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemOBJ_MouseRightDown.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemOBJ_MouseRightDown.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemOBJ_MouseRightDown.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseRightDown.GotFocus -= ShowEditingMarker;
                    textBoxtabItemOBJ_MouseRightDown.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemOBJ_MouseRightDown.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseRightDown.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemOBJ_MouseRightDown.Loaded -= textBoxtabItemOBJ_MouseRightDown_Loaded;
                    // This condition tests TextArea itself before it is read below.
                    if (textBoxtabItemOBJ_MouseRightDown.TextArea != null)
                    {
                        textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemOBJ_MouseRightDown.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemOBJ_MouseRightDown.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemOBJ_MouseRightDown.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemOBJ_MouseRightDown.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemOBJ_MouseRightDown.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemOBJ_MouseRightDown = null;
                }
                // MouseRightUp is the last editor released only on the disposing path.
                if (textBoxtabItemOBJ_MouseRightUp != null)
                {
                    textBoxtabItemOBJ_MouseRightUp.MouseRightButtonUp -= OnTabMouseUp;
                    textBoxtabItemOBJ_MouseRightUp.PreviewMouseUp -= OnEditorMouseUp;
                    textBoxtabItemOBJ_MouseRightUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                    textBoxtabItemOBJ_MouseRightUp.PreviewKeyDown -= OnEditorKeyDown;
                    textBoxtabItemOBJ_MouseRightUp.PreviewKeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseRightUp.GotFocus -= ShowEditingMarker;
                    textBoxtabItemOBJ_MouseRightUp.LostKeyboardFocus -= UpdateEditingMarker;
                    textBoxtabItemOBJ_MouseRightUp.KeyUp -= OnEditorKeyUp;
                    textBoxtabItemOBJ_MouseRightUp.TextChanged -= OnEditorTextChanged;
                    textBoxtabItemOBJ_MouseRightUp.Loaded -= textBoxtabItemOBJ_MouseRightUp_Loaded;
                    if (textBoxtabItemOBJ_MouseRightUp.TextArea != null)
                    {
                        textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntering -= OnTextEnteredIgnored;
                        textBoxtabItemOBJ_MouseRightUp.TextArea.TextEntered -= OnTextEntered;
                        textBoxtabItemOBJ_MouseRightUp.TextArea.GotFocus -= HandleLoaded;
                        textBoxtabItemOBJ_MouseRightUp.TextArea.LostFocus -= HandleUnloaded;
                        textBoxtabItemOBJ_MouseRightUp.TextArea.KeyUp -= OnEditorKeyDown2;
                        textBoxtabItemOBJ_MouseRightUp.TextArea.TextView.Drop -= OnScriptDrag;
                    }
                    textBoxtabItemOBJ_MouseRightUp = null;
                }
            }
            // From here on, the blocks sit outside the if (disposing) branch, so they also run
            // when disposing is false. Tracing Dispose(false) on a fresh control: the seven
            // editors above keep their handlers and fields, while MouseUp, MouseWhile and
            // SelectionChanged are unwired and nulled, and then tabControl1 is released.
            if (textBoxtabItemOBJ_MouseUp != null)
            {
                textBoxtabItemOBJ_MouseUp.MouseRightButtonUp -= OnTabMouseUp;
                textBoxtabItemOBJ_MouseUp.PreviewMouseUp -= OnEditorMouseUp;
                textBoxtabItemOBJ_MouseUp.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                textBoxtabItemOBJ_MouseUp.PreviewKeyDown -= OnEditorKeyDown;
                textBoxtabItemOBJ_MouseUp.PreviewKeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_MouseUp.GotFocus -= ShowEditingMarker;
                textBoxtabItemOBJ_MouseUp.LostKeyboardFocus -= UpdateEditingMarker;
                textBoxtabItemOBJ_MouseUp.KeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_MouseUp.TextChanged -= OnEditorTextChanged;
                textBoxtabItemOBJ_MouseUp.Loaded -= textBoxtabItemOBJ_MouseUp_Loaded;
                if (textBoxtabItemOBJ_MouseUp.TextArea != null)
                {
                    textBoxtabItemOBJ_MouseUp.TextArea.TextEntering -= OnTextEnteredIgnored;
                    textBoxtabItemOBJ_MouseUp.TextArea.TextEntered -= OnTextEntered;
                    textBoxtabItemOBJ_MouseUp.TextArea.GotFocus -= HandleLoaded;
                    textBoxtabItemOBJ_MouseUp.TextArea.LostFocus -= HandleUnloaded;
                    textBoxtabItemOBJ_MouseUp.TextArea.KeyUp -= OnEditorKeyDown2;
                    textBoxtabItemOBJ_MouseUp.TextArea.TextView.Drop -= OnScriptDrag;
                }
                textBoxtabItemOBJ_MouseUp = null;
            }
            // The MouseWhile editor is released with the same pattern, ending with its field set
            // to null so a later call skips it.
            if (textBoxtabItemOBJ_MouseWhile != null)
            {
                textBoxtabItemOBJ_MouseWhile.MouseRightButtonUp -= OnTabMouseUp;
                textBoxtabItemOBJ_MouseWhile.PreviewMouseUp -= OnEditorMouseUp;
                textBoxtabItemOBJ_MouseWhile.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                textBoxtabItemOBJ_MouseWhile.PreviewKeyDown -= OnEditorKeyDown;
                textBoxtabItemOBJ_MouseWhile.PreviewKeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_MouseWhile.MouseRightButtonUp -= OnTabMouseUp;
                textBoxtabItemOBJ_MouseWhile.PreviewMouseUp -= OnEditorMouseUp;
                textBoxtabItemOBJ_MouseWhile.PreviewKeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_MouseWhile.GotFocus -= ShowEditingMarker;
                textBoxtabItemOBJ_MouseWhile.LostKeyboardFocus -= UpdateEditingMarker;
                textBoxtabItemOBJ_MouseWhile.KeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_MouseWhile.TextChanged -= OnEditorTextChanged;
                textBoxtabItemOBJ_MouseWhile.Loaded -= textBoxtabItemOBJ_MouseWhile_Loaded;
                if (textBoxtabItemOBJ_MouseWhile.TextArea != null)
                {
                    textBoxtabItemOBJ_MouseWhile.TextArea.TextEntering -= OnTextEnteredIgnored;
                    textBoxtabItemOBJ_MouseWhile.TextArea.TextEntered -= OnTextEntered;
                    textBoxtabItemOBJ_MouseWhile.TextArea.GotFocus -= HandleLoaded;
                    textBoxtabItemOBJ_MouseWhile.TextArea.LostFocus -= HandleUnloaded;
                    textBoxtabItemOBJ_MouseWhile.TextArea.KeyUp -= OnEditorKeyDown2;
                    textBoxtabItemOBJ_MouseWhile.TextArea.TextView.Drop -= OnScriptDrag;
                }
                textBoxtabItemOBJ_MouseWhile = null;
            }
            // The SelectionChanged editor is the last editor field visited before the tab control.
            if (textBoxtabItemOBJ_SelectionChanged != null)
            {
                textBoxtabItemOBJ_SelectionChanged.MouseRightButtonUp -= OnTabMouseUp;
                textBoxtabItemOBJ_SelectionChanged.PreviewMouseUp -= OnEditorMouseUp;
                textBoxtabItemOBJ_SelectionChanged.PreviewLostKeyboardFocus -= ValidateOnFocusChange;
                textBoxtabItemOBJ_SelectionChanged.PreviewKeyDown -= OnEditorKeyDown;
                textBoxtabItemOBJ_SelectionChanged.PreviewKeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_SelectionChanged.GotFocus -= ShowEditingMarker;
                textBoxtabItemOBJ_SelectionChanged.LostKeyboardFocus -= UpdateEditingMarker;
                textBoxtabItemOBJ_SelectionChanged.KeyUp -= OnEditorKeyUp;
                textBoxtabItemOBJ_SelectionChanged.TextChanged -= OnEditorTextChanged;
                if (textBoxtabItemOBJ_SelectionChanged.TextArea != null)
                {
                    textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntering -= OnTextEnteredIgnored;
                    textBoxtabItemOBJ_SelectionChanged.TextArea.TextEntered -= OnTextEntered;
                    textBoxtabItemOBJ_SelectionChanged.TextArea.GotFocus -= HandleLoaded;
                    textBoxtabItemOBJ_SelectionChanged.TextArea.LostFocus -= HandleUnloaded;
                    textBoxtabItemOBJ_SelectionChanged.TextArea.KeyUp -= OnEditorKeyDown2;
                    textBoxtabItemOBJ_SelectionChanged.TextArea.TextView.Drop -= OnScriptDrag;
                }
                textBoxtabItemOBJ_SelectionChanged = null;
            }
            // tabControl1 is handled after all the editors and, like them, only while the field is
            // still non-null.
            if (tabControl1 != null)
            {
                // Detaching SelectionChanged before Items.Clear matters. In WPF, removing the
                // selected item raises SelectionChanged, so without this order, clearing would
                // invoke OnTabSelectionChanged during teardown.
                tabControl1.SelectionChanged -= OnTabSelectionChanged;
                tabControl1.PreviewKeyDown -= HandleControlKeyDown;
                // Items.Clear empties the tab control's item collection. WPF throws
                // InvalidOperationException on changes to Items while ItemsSource is set, so this
                // relies on the tabs having been added to Items directly.
                tabControl1.Items.Clear();
                // Resources.Clear empties the tab control's local resource dictionary, so the
                // entries stored there are dropped as well.
                tabControl1.Resources.Clear();
                // Nulling the field ends this control's reference to the tab control and makes the
                // check above skip it on a repeat call.
                tabControl1 = null;
            }
            // Placed after every release and reached on both disposing paths, so the early return
            // at the top fires only once this method has reached its end without throwing.
            isHighlightSuspended = true;
        }
    }
}
