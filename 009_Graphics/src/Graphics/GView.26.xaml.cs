/*
 * Records edits made in the script editor as undo steps. RecordScriptEvent picks the event section
 * named by m_sCodeName and finds its previous code: the captured m_sPreviousText, or else the code
 * the current selection still holds. It then passes that code to PushScriptEdit. PushScriptEdit
 * stores the code in a ScriptViewMemento on the undo history, together with the object index,
 * section name, caret and selection, then refreshes the script view. The pushes sit between
 * BeginCompoundDo and EndCompoundDo. m_sPreviousText is cleared afterwards, so each captured text
 * is used once.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using Editors;
using Graphics.Objects;

namespace Graphics
{
    /// <summary>
    /// Interaction logic for GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Records the edit of the current script section in the undo history
        /// </summary>
        private void RecordScriptEvent()
        {
            // Only a single selected object gets its own position. IndexOf gives -1 when that
            // object is not in m_oGraphicsArray, and the mouse and selection cases then record
            // nothing. With zero or several objects selected, the index is 1.
            int index = m_oSelectedObjects.Count == 1 ? m_oGraphicsArray.IndexOf(m_oSelectedObjects[0]) : 1;
            BeginCompoundDo();
            // A section name not listed below records nothing, but it still passes through the
            // Begin/EndCompoundDo bracket.
            switch (m_sCodeName)
            {
                case "OnOpen":
                    // The view-level sections (OnOpen, OnClose, OnWhile) skip the index check.
                    // Their fallback code comes from the selected GView's view element.
                    PushScriptEdit(index, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code);
                    break;
                case "OnClose":
                    PushScriptEdit(index, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code);
                    break;
                case "OnWhile":
                    PushScriptEdit(index, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code);
                    break;
                case "MouseUp":
                    if (index >= 0)
                    {
                        // Only objects derived from AbstractGObjectWithAction carry mouse scripts.
                        if (ScriptView.CurrentSelection is AbstractGObjectWithAction)
                        {
                            PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseUp.Code);
                        }
                        else
                        {
                            // For a selection without mouse actions, no memento is pushed. The
                            // script view is only refreshed at its current selection range.
                            ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                        }
                    }
                    break;
                case "MouseDown":
                    // Unlike MouseUp, these mouse cases have no refresh branch. A non-action
                    // selection leaves the view untouched.
                    if (index >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction)
                    {
                        PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDown.Code);
                    }
                    break;
                case "MouseWhile":
                    if (index >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction)
                    {
                        PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseWhile.Code);
                    }
                    break;
                case "MouseRightUp":
                    if (index >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction)
                    {
                        PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightUp.Code);
                    }
                    break;
                case "MouseRightDown":
                    if (index >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction)
                    {
                        PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseRightDown.Code);
                    }
                    break;
                case "MouseDoubleClick":
                    if (index >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction)
                    {
                        PushScriptEdit(index, m_sPreviousText ?? ((AbstractGObjectWithAction)ScriptView.CurrentSelection).MouseDoubleClick.Code);
                    }
                    break;
                case "SelectionChanged":
                    if (index >= 0)
                    {
                        // Only combo boxes and list boxes carry SelectionChanged code, so any
                        // other selection records nothing.
                        if (ScriptView.CurrentSelection is GComboBox)
                        {
                            PushScriptEdit(index, m_sPreviousText ?? ((GComboBox)ScriptView.CurrentSelection).SelectionChanged.Code);
                        }
                        else if (ScriptView.CurrentSelection is GListBox)
                        {
                            PushScriptEdit(index, m_sPreviousText ?? ((GListBox)ScriptView.CurrentSelection).SelectionChanged.Code);
                        }
                    }
                    break;
            }
            // Clearing the captured text makes the next recording fall back to the selection's
            // current code, unless new text is captured first.
            m_sPreviousText = null;
            EndCompoundDo();
        }

        private void PushScriptEdit(int index, string sPreviousCode)
        {
            // Caret position and selection range are captured at the moment of the push, alongside
            // the previous code.
            m_oUndoRedoHistory.Do(new ScriptEdits.ScriptViewMemento(index, m_sCodeName, sPreviousCode, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
            // The refresh reuses the same selection start and length that were stored in the
            // memento.
            ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
        }
    }
}
