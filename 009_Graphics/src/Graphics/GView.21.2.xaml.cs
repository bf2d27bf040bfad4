/*
 * Records undo steps for edits to event scripts in a graphics view's script editor, and moves
 * focus and a text selection back into that editor. Key presses in the script editor reach
 * ScriptView_KeyPressedEvent. Inside one compound undo step, it stores an EventCodeMemento with
 * the event name, an object index, the earlier code text, and the caret and selection. StartTimer
 * schedules RecordScriptEvent to run once on the UI dispatcher after a delay. The Clock field is
 * shared: TimerProc clears it after firing, and the key handler disposes any pending timer.
 */
using System;
using System.Windows.Input;
using App.Undo.ScriptEvents;
using Editors;
using Graphics.Objects;


namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : IView
    {
        #region TIMER

        /// <summary>
        /// Arms a one-shot timer with a delay of dueTime milliseconds. A key press handled by
        /// ScriptView_KeyPressedEvent before it fires disposes it, so RecordScriptEvent only runs
        /// after a quiet pause.
        /// </summary>
        public void StartTimer(int dueTime)
        {
            // With only a callback, the timer stays unarmed until Change is called.
            Clock = new System.Threading.Timer(TimerProc);

            // A period of 0 makes it fire once without repeating.
            Clock.Change(dueTime, 0);
        }

        /// <summary>
        /// Runs on a thread pool thread, not on the view's UI thread.
        /// </summary>
        private void TimerProc(object state)
        {
            // WPF objects may only be touched from their dispatcher thread, so RecordScriptEvent
            // is queued there. BeginInvoke returns without waiting for it.
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(RecordScriptEvent));
            // A null Clock tells the key handler that no timer is pending.
            Clock = null;
        }

        #endregion

        public void ScriptViewUpdate(int SelectionStart, int SelectionLength)
        {
            // Nothing happens when no script view is attached.
            if (ScriptView == null)
            {
                return;
            }
            
            // Validation is off while focus moves and text is selected. Both exit paths below set
            // it back to true.
            ScriptView.CanValidade = false;

            // The view takes focus first, then the script editor inside it.
            base.Focus();

            ScriptView.FocusScript();

            // With no selected text editor there is nothing to select, so only validation is
            // restored.
            if (ScriptView.SelectedTextEditor == null)
            {
                ScriptView.CanValidade = true;
                return;
            }

            ScriptView.SelectedTextEditor.Select(SelectionStart, SelectionLength);

            ScriptView.CanValidade = true;
        }

        private void ScriptView_KeyPressedEvent(string name, KeyEventArgs e)
        {
            // Changes applied by undo or redo are not recorded again as new steps.
            if (m_oUndoRedoHistory.InUndoRedo)
            {
                return;
            }

            // A key press cancels a pending delayed RecordScriptEvent.
            if (Clock != null)
            {
                Clock.Dispose();
                Clock = null;
            }

            // Mementos recorded up to EndCompoundDo form one step. The pair runs even when no
            // memento is recorded.
            BeginCompoundDo();

            bool EditKey;

            // Space, Return, Delete and Backspace always count as edits.
            if (e.Key == Key.Space || e.Key == Key.Return ||
                e.Key == Key.Delete || e.Key == Key.Back)
            {
                EditKey = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Modifiers must equal Control exactly, so Ctrl+V counts but Ctrl+Shift+V and
                // Ctrl+C do not.
                EditKey = e.Key == Key.X || e.Key == Key.V;
            }
            else EditKey = false;

            int ind;
            // The real index is used only for one selected object outside any group. Two selected
            // objects, or one inside a group, give ind = 1.
            if (m_oSelectedObjects.Count == 1 && m_oSelectedObjects[0].ParentGroup == null)
            {
                ind = m_oGraphicsArray.IndexOf(m_oSelectedObjects[0]);
            }
            else
            {
                ind = 1;
            }

            if (name.EndsWith("OnOpen"))
            {
                // For the view's own events, a key is also recorded when the script is still empty
                // and the key gives a non-space character. This stores the first character typed
                // into an empty script.
                if (EditKey ||
                    (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code) &&
                     WPFHelpers.WPFHelper.GetCharFromKey(e.Key) != ' '))
                {
                    // The memento keeps m_sPreviousText when set, otherwise the code currently
                    // stored for the event.
                    m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "OnOpen", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code,
                        ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                }
            }
            else if (name.EndsWith("OnWhile"))
            {
                if (EditKey ||
                    (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code) &&
                     WPFHelpers.WPFHelper.GetCharFromKey(e.Key) != ' '))
                {
                    m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "OnWhile", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code,
                        ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                }
            }
            else if (name.EndsWith("OnClose"))
            {
                if (EditKey ||
                    (string.IsNullOrEmpty(((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code) &&
                     WPFHelpers.WPFHelper.GetCharFromKey(e.Key) != ' '))
                {
                    m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "OnClose", m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code,
                        ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                }
            }
            else if (EditKey)
            {
                // Mouse event scripts are recorded only for edit keys, and only when the selection
                // is an object with actions.
                if (ScriptView.CurrentSelection is AbstractGObjectWithAction)
                {
                    if (name.EndsWith("MouseUp"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseUp",
                            m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseUp.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (name.EndsWith("MouseDown"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseDown", m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDown.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (name.EndsWith("MouseWhile"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseWhile",
                            m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseWhile.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (name.EndsWith("MouseRightUp"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseRightUp",
                            m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightUp.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (name.EndsWith("MouseRightDown"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseRightDown",
                            m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightDown.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (name.EndsWith("MouseDoubleClick"))
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "MouseDoubleClick",
                            m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDoubleClick.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                }
                else if (name.EndsWith("SelectionChanged"))
                {
                    // SelectionChanged code is read from combo boxes and list boxes; any other
                    // selection records nothing.
                    if (ScriptView.CurrentSelection is GComboBox)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "SelectionChanged",
                            m_sPreviousText ?? ((GComboBox)ScriptView.CurrentSelection).SelectionChanged.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                    else if (ScriptView.CurrentSelection is GListBox)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(ind, "SelectionChanged",
                            m_sPreviousText ?? ((GListBox)ScriptView.CurrentSelection).SelectionChanged.Code,
                            ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    }
                }
            }

            // Closes the compound step opened above.
            EndCompoundDo();
        }
    }
}
