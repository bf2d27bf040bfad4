/*
 * Records undo history for edits made in the script editor attached to this view. Each key press
 * from the editor is classified, and when it changes text, or starts typing into an empty view
 * script, a ScriptViewMemento holding the previous code, caret and selection is pushed inside a
 * compound undo step. A one-shot timer can defer RecordScriptEvent to the UI thread, and every key
 * press cancels a pending timer first. ScriptViewUpdate moves focus into the editor and reapplies
 * a selection range.
 */
using Graphics.Objects;
using ScriptEdits;
using System;
using System.Threading;
using System.Windows.Input;
using System.Windows.Threading;
using WPFHelpers;

namespace Graphics
{
    public partial class GView : System.Windows.Controls.Grid, Editors.IView
    {
        /// <summary>
        /// A period of 0 makes the timer fire once, dueTime milliseconds from now; the new timer
        /// replaces Clock, which the key handler disposes to cancel it.
        /// </summary>
        public void StartTimer(int dueTime)
        {
            Clock = new(new TimerCallback(TimerProc));
            Clock.Change(dueTime, 0);
        }

        public void ScriptViewUpdate(int SelectionStart, int SelectionLength)
        {
            // Does nothing when no script view is attached.
            if (ScriptView == null)
                return;
            // CanValidade is held false while focus moves and the selection is applied, and set
            // back to true at the end.
            ScriptView.CanValidade = false;
            // This control takes focus before the script editor does.
            Focus();
            ScriptView.FocusScript();
            // The range is selected only when a text editor is selected; focus still moves
            // otherwise.
            if (ScriptView.SelectedTextEditor != null)
                ScriptView.SelectedTextEditor.Select(SelectionStart, SelectionLength);
            ScriptView.CanValidade = true;
        }

        private void TimerProc(object? state)
        {
            // The callback runs on a thread-pool thread, so the recording is queued on the UI
            // dispatcher instead of run here.
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(RecordScriptEvent));
            // Clearing Clock means later key presses find no pending timer to dispose.
            Clock = null;
        }

        private void ScriptView_KeyPressedEvent(string name, System.Windows.Input.KeyEventArgs e)
        {
            bool bModifier;

            int index;

            // Text changes made while undoing or redoing are not recorded again.
            if (m_oUndoRedoHistory.InUndoRedo)
                return;

            // Cancels a pending deferred recording before this key press is handled.
            if (Clock != null)
            {
                Clock.Dispose();
                Clock = null;
            }

            // Any memento pushed below joins one compound step, closed at the end of the method.
            BeginCompoundDo();

            // Space, Enter, Delete and Backspace count as text-changing keys, as do Ctrl+X and
            // Ctrl+V when Control is the only modifier; Ctrl+Shift+V, for example, is not counted.
            if (e.Key == Key.Space || e.Key == Key.Enter || e.Key == Key.Delete || e.Key == Key.Back)
                bModifier = true;
            else if (Keyboard.Modifiers == ModifierKeys.Control)
                bModifier = e.Key == Key.X || e.Key == Key.V;
            else
                bModifier = false;

            // A single selected object outside any group is identified by its position in
            // m_oGraphicsArray; no selection or a multi-selection uses 1.
            if (m_oSelectedObjects.Count == 1 && m_oSelectedObjects[0].ParentGroup == null)
                index = m_oGraphicsArray.IndexOf(m_oSelectedObjects[0]);
            else
                index = 1;

            // The script is chosen by the suffix of the editor name; view scripts are read from
            // the view element of the selection cast to GView.
            if (name.EndsWith("OnOpen"))
            {
                // Besides text-changing keys, the first key giving a non-space character into an
                // empty script is recorded. The memento stores m_sPreviousText when it is set,
                // else the current code.
                if (bModifier || (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code) && WPFHelper.GetCharFromKey(e.Key) != ' '))
                    m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "OnOpen", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
            }
            else if (name.EndsWith("OnWhile"))
            {
                // Same rule as for OnOpen, applied to the OnWhile script.
                if (bModifier || (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code) && WPFHelper.GetCharFromKey(e.Key) != ' '))
                    m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "OnWhile", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
            }
            else if (name.EndsWith("OnClose"))
            {
                // Same rule again, for the OnClose script.
                if (bModifier || (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code) && WPFHelper.GetCharFromKey(e.Key) != ' '))
                    m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "OnClose", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
            }
            else if (bModifier)
            {
                // Object scripts are recorded only on text-changing keys; mouse scripts need a
                // selection deriving from AbstractGObjectWithAction.
                if (ScriptView.CurrentSelection is AbstractGObjectWithAction)
                {
                    // The suffixes do not overlap: "MouseRightUp" does not end with "MouseUp", so
                    // each name matches one branch.
                    if (name.EndsWith("MouseUp"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseUp", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (name.EndsWith("MouseDown"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseDown", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (name.EndsWith("MouseWhile"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseWhile", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (name.EndsWith("MouseRightUp"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseRightUp", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (name.EndsWith("MouseRightDown"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseRightDown", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (name.EndsWith("MouseDoubleClick"))
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "MouseDoubleClick", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDoubleClick.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                }
                else if (name.EndsWith("SelectionChanged"))
                {
                    // SelectionChanged is recorded only for combo boxes and list boxes.
                    if (ScriptView.CurrentSelection is GComboBox)
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "SelectionChanged", m_sPreviousText ?? ((GComboBox)ScriptView.CurrentSelection).SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    else if (ScriptView.CurrentSelection is GListBox)
                        m_oUndoRedoHistory.Do(new ScriptViewMemento(index, "SelectionChanged", m_sPreviousText ?? ((GListBox)ScriptView.CurrentSelection).SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                }
            }

            // Closes the compound step even when no memento was pushed.
            EndCompoundDo();
        }
    }
}
