/*
 * Records an edit of an event script as an undo step. It picks the code text named by m_sCodeName,
 * wraps it with the script editor's caret and selection in an EventCodeMemento, and pushes it into
 * m_oUndoRedoHistory inside a compound operation. It then refreshes the script view. View events
 * (OnOpen, OnWhile, OnClose) read their code from the GView shown in the script editor, mouse
 * events read it from an AbstractGObjectWithAction, and SelectionChanged reads it from a combo box
 * or list box. When m_sPreviousText is set, it takes the place of the current code and is cleared
 * afterwards, so it applies to one recording only.
 */
using App.Undo.ScriptEvents;
using Editors;
using Editors.Helpers;
using Editors.Settings;
using Editors.Windows;
using Graphics.GraphicsObjects;
using Graphics.Helpers;
using Graphics.Mementos;
using Graphics.Nested;
using Graphics.Objects;
using Graphics.Objects.IObjects;
using Kernel;
using LibVLCSharp.Shared;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Graphics
{
    /// <summary>
    /// Главный класс для управления видом
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region Кривая работа, но нужное

        /// <summary>
        /// Call this with m_sCodeName set to the event being edited; an unknown name records
        /// nothing but still clears m_sPreviousText and closes the compound step.
        /// </summary>
        private void RecordScriptEvent()
        {
            // With exactly one selected object, the index is its position in m_oGraphicsArray,
            // which is -1 when the object is not found and then blocks the object-event cases
            // below; with zero or several selected objects the value is 1, so two selected objects
            // give 1.
            int nSelectedObject = m_oSelectedObjects.Count == 1 ? m_oGraphicsArray.IndexOf(m_oSelectedObjects[0]) : 1;
            // Opens a compound step so the memento and the view refresh form one undo unit;
            // EndCompoundDo at the end closes it on every path that returns normally.
            BeginCompoundDo();
            string sCodeArea = m_sCodeName;
            // The event name decides both where the fallback code text comes from and which checks
            // must pass before anything is recorded.
            switch (sCodeArea)
            {
                case "OnOpen":
                    // The cast requires the script editor's current selection to be a GView; view
                    // events skip the index check that object events apply.
                    m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnOpen.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    // Refreshes the script view while keeping the current selection start and
                    // length taken from the editor.
                    ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    break;
                case "OnWhile":
                    m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    break;
                case "OnClose":
                    m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? ((GView)ScriptView.CurrentSelection).m_oViewElement.OnClose.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                    ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    break;
                case "MouseUp":
                    // Object events need a found single selection and a selected object that
                    // carries mouse actions; if either is missing, nothing is recorded for this
                    // event.
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseUp)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseUp.MouseUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "MouseDown":
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseDown)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseDown.MouseDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "MouseWhile":
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseWhile)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseWhile.MouseWhile.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "MouseRightUp":
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseRightUp)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseRightUp.MouseRightUp.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "MouseRightDown":
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseRightDown)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseRightDown.MouseRightDown.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "MouseDoubleClick":
                    if (nSelectedObject >= 0 && ScriptView.CurrentSelection is AbstractGObjectWithAction objMouseDoubleClick)
                    {
                        m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objMouseDoubleClick.MouseDoubleClick.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                        ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                    }
                    break;
                case "SelectionChanged":
                    // A negative index skips recording entirely, just as it does for the mouse
                    // events.
                    if (nSelectedObject >= 0)
                    {
                        switch (ScriptView.CurrentSelection)
                        {
                            // Only combo boxes and list boxes have a SelectionChanged script here;
                            // any other selected type records nothing.
                            case GComboBox objComboBox:
                                m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objComboBox.SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                                ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                                break;
                            case GListBox objListBox:
                                m_oUndoRedoHistory.Do(new EventCodeMemento(nSelectedObject, m_sCodeName, m_sPreviousText ?? objListBox.SelectionChanged.Code, ScriptView.CaretPos, ScriptView.SelectionStart, ScriptView.SelectionLength));
                                ScriptViewUpdate(ScriptView.SelectionStart, ScriptView.SelectionLength);
                                break;
                        }
                    }
                    break;
            }
            // Clearing here means the next recording falls back to the object's current code
            // unless a caller sets the previous text again first.
            m_sPreviousText = null;
            EndCompoundDo();
        }
        #endregion
    }
}
