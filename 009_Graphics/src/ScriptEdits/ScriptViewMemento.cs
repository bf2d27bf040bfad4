/*
 * Undo/redo snapshot of one event script's code on a graphic object, together with the script
 * editor's caret and selection. The event is picked by name: OnOpen, OnWhile and OnClose for
 * GViewElement objects, and the mouse events or SelectionChanged for other action objects. Restore
 * reads the event's current code and the editor positions into an inverse memento. It then writes
 * the stored code back with compilation off and the undo/redo flag raised, and calls
 * RefreshScriptView to put the caret and selection back, clamped to the editor text. Returning the
 * inverse lets undo and redo alternate.
 */
using System.Collections.Generic;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Memento;
using System.Windows.Media;
using WPFHelpers;

namespace ScriptEdits
{
    class ScriptViewMemento : GraphicsMemento
    {
        /// <summary>
        /// Compared against fixed, case-sensitive names in Restore. A name matching no case leaves
        /// the object untouched and gives the inverse memento an empty code.
        /// </summary>
        object eventName;
        object scriptCode;
        int objectIndex;
        /// <summary>
        /// Recorded editor positions; RefreshScriptView clamps them to the current text, so they
        /// may exceed its length.
        /// </summary>
        int caretPos;
        int selectionStart;
        int selectionLength;
        /// <summary>
        /// There is no child-name form, so the target is always the list entry at this index.
        /// </summary>
        public ScriptViewMemento(int index,string scriptEvent, string code, int caret, int start, int length)
        {

            objectIndex = index;
            eventName = scriptEvent;
            scriptCode = code;
            caretPos = caret;
            selectionStart = start;
            selectionLength = length;
        }

        //Called when a mement needs to be restored, to launch undo and redo
        public override IMemento<List<object>> Restore(List<object> a)
        {
            IGraphicObject obj = (IGraphicObject)a[objectIndex];
            // Stays empty when the event name matches no case, or when SelectionChanged is asked
            // of an object that is neither GComboBox nor GListBox.
            string scriptcontent = "";
            // GViewElement is tested first, so such an object is only matched against OnOpen,
            // OnWhile and OnClose.
            if (obj is GViewElement)
            {
                switch ((string)eventName)
                {
                    case "OnOpen":
                        scriptcontent = ((GViewElement)obj).OnOpen.Code;
                        break;
                    case "OnWhile":
                        scriptcontent = ((GViewElement)obj).OnWhile.Code;
                        break;
                    case "OnClose":
                        scriptcontent = ((GViewElement)obj).OnClose.Code;
                        break;
                }
            }
            else if (obj is AbstractGObjectWithAction)
            {
                switch ((string)eventName)
                {
                    case "MouseUp":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseUp.Code;
                        break;
                    case "MouseDown":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseDown.Code;
                        break;
                    case "MouseWhile":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseWhile.Code;
                        break;
                    case "MouseRightUp":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseRightUp.Code;
                        break;
                    case "MouseRightDown":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseRightDown.Code;
                        break;
                    case "MouseDoubleClick":
                        scriptcontent = ((AbstractGObjectWithAction)obj).MouseDoubleClick.Code;
                        break;
                    // Only GComboBox and GListBox are read here; other action objects leave the
                    // content empty.
                    case "SelectionChanged":
                        if (obj is GComboBox)
                        {
                            scriptcontent = ((GComboBox)obj).SelectionChanged.Code;
                        }
                        if (obj is GListBox)
                        {
                            scriptcontent = ((GListBox)obj).SelectionChanged.Code;
                        }
                        break;
                }
            }
            Memento.IMemento<List<object>> memento;
            // The owning GView is looked up from the object's component and may be null.
            GView parent = WPFHelpers.WPFHelper.GetVisualParent<GView>(obj.Component);
            if (parent != null)
            {
                // Positions are read from the editor before the code changes, so replaying the
                // inverse returns the caret and selection to where they were just before this
                // restore.
                memento = new ScriptViewMemento(objectIndex, (string)eventName, scriptcontent, parent.ScriptView.CaretPos, parent.ScriptView.SelectionStart, parent.ScriptView.SelectionLength);
            }
            else
            {
                // With no editor to read, the inverse reuses this memento's own positions.
                memento = new ScriptViewMemento(objectIndex, (string)eventName, scriptcontent, caretPos, selectionStart, selectionLength);
            }
            // Any object that is not a GViewElement goes to the else branch, which casts it to
            // AbstractGObjectWithAction in each mouse case.
            if (obj is GViewElement)
            {
                switch ((string)eventName)
                {
                    // Each case follows the same order: CanCompile off, InUndoRedo on, assign the
                    // code, refresh the editor, then InUndoRedo off and CanCompile on. So the
                    // refresh runs while both flags are still in their restore state.
                    case "OnOpen":

                        ((GViewElement)obj).OnOpen.CanCompile = false;
                        ((GViewElement)obj).OnOpen.InUndoRedo = true;
                        ((GViewElement)obj).OnOpen.Code = (string)scriptCode;
                        RefreshScriptView(obj);

                        ((GViewElement)obj).OnOpen.InUndoRedo = false;
                        ((GViewElement)obj).OnOpen.CanCompile = true;
                        break;
                    case "OnWhile":
                        ((GViewElement)obj).OnWhile.CanCompile = false;
                        ((GViewElement)obj).OnWhile.InUndoRedo = true;
                        ((GViewElement)obj).OnWhile.Code = (string)scriptCode;
                        RefreshScriptView(obj);

                        ((GViewElement)obj).OnWhile.InUndoRedo = false;
                        ((GViewElement)obj).OnWhile.CanCompile = true;
                        break;
                    case "OnClose":
                        ((GViewElement)obj).OnClose.CanCompile = false;
                        ((GViewElement)obj).OnClose.InUndoRedo = true;
                        ((GViewElement)obj).OnClose.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((GViewElement)obj).OnClose.InUndoRedo = false;
                        ((GViewElement)obj).OnClose.CanCompile = true;
                        break;
                }
            }
            else
            {
                switch ((string)eventName)
                {
                    case "MouseUp":

                        ((AbstractGObjectWithAction)obj).MouseUp.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseUp.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseUp.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseUp.CanCompile = true;
                        break;
                    case "MouseDown":
                        ((AbstractGObjectWithAction)obj).MouseDown.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseDown.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseDown.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseDown.CanCompile = true;
                        break;
                    case "MouseWhile":
                        ((AbstractGObjectWithAction)obj).MouseWhile.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseWhile.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseWhile.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseWhile.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseWhile.CanCompile = true;
                        break;
                    case "MouseRightUp":
                        ((AbstractGObjectWithAction)obj).MouseRightUp.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseRightUp.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseRightUp.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseRightUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseRightUp.CanCompile = true;
                        break;
                    case "MouseRightDown":
                        ((AbstractGObjectWithAction)obj).MouseRightDown.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseRightDown.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseRightDown.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseRightDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseRightDown.CanCompile = true;
                        break;
                    case "MouseDoubleClick":
                        ((AbstractGObjectWithAction)obj).MouseDoubleClick.CanCompile = false;
                        ((AbstractGObjectWithAction)obj).MouseDoubleClick.InUndoRedo = true;
                        ((AbstractGObjectWithAction)obj).MouseDoubleClick.Code = (string)scriptCode;
                        RefreshScriptView(obj);
                        ((AbstractGObjectWithAction)obj).MouseDoubleClick.InUndoRedo = false;
                        ((AbstractGObjectWithAction)obj).MouseDoubleClick.CanCompile = true;
                        break;
                    // These type tests match those used when reading the content, so the inverse
                    // and the applied code refer to the same script.
                    case "SelectionChanged":
                        if (obj is GComboBox)
                        {
                            ((GComboBox)obj).SelectionChanged.CanCompile = false;
                            ((GComboBox)obj).SelectionChanged.InUndoRedo = true;
                            ((GComboBox)obj).SelectionChanged.Code = (string)scriptCode;
                            RefreshScriptView(obj);
                            ((GComboBox)obj).SelectionChanged.InUndoRedo = false;
                            ((GComboBox)obj).SelectionChanged.CanCompile = true;
                        }
                        if (obj is GListBox)
                        {
                            ((GListBox)obj).SelectionChanged.CanCompile = false;
                            ((GListBox)obj).SelectionChanged.InUndoRedo = true;
                            ((GListBox)obj).SelectionChanged.Code = (string)scriptCode;
                            RefreshScriptView(obj);
                            ((GListBox)obj).SelectionChanged.InUndoRedo = false;
                            ((GListBox)obj).SelectionChanged.CanCompile = true;
                        }
                        break;
                }
            }

            // Replaying this inverse restores the code and positions captured above.
            return memento;
        }
        /// <summary>
        /// Pushes the stored caret and selection into the owning GView's script editor, clamped to
        /// the length of CurrentText as read here. Restore calls it right after assigning the code.
        /// It returns without effect when no GView parent is found.
        /// </summary>
        public void RefreshScriptView(IGraphicObject obj)
        {
            GView parent = WPFHelpers.WPFHelper.GetVisualParent<GView>(obj.Component);
            if (parent == null)
                return;
            parent.ScriptView.FocusScript();
            // The caret is clamped to the text end. Example: a text length of 10 with a stored
            // caret of 15 gives 10, and a stored caret of 4 stays 4.
            if (caretPos < parent.ScriptView.CurrentText.Length)
                parent.ScriptView.CaretPos = caretPos;
            else
                parent.ScriptView.CaretPos = parent.ScriptView.CurrentText.Length;
            // A stored start inside the text is used as is; otherwise the result depends on the
            // editor's current start. Example with length 10 and stored start 12: a current start
            // of 0 or of 10 and above gives 10, while a current start of 4 gives 0.
            if (selectionStart < parent.ScriptView.CurrentText.Length)
            {
                parent.ScriptView.SelectionStart = selectionStart;
            }
            else if (parent.ScriptView.SelectionStart == 0 || parent.ScriptView.SelectionStart >= parent.ScriptView.CurrentText.Length)
            {
                parent.ScriptView.SelectionStart = parent.ScriptView.CurrentText.Length;
            }
            else
            {
                parent.ScriptView.SelectionStart = 0;
            }
            // The stored length is kept only if it is no longer than the text and the caret just
            // set is not at the text end. Example with length 10: a caret of 10 forces length 0,
            // while a caret of 3 with stored length 5 keeps 5.
            if (selectionLength <= parent.ScriptView.CurrentText.Length && parent.ScriptView.CurrentText.Length - parent.ScriptView.CaretPos != 0)
                parent.ScriptView.SelectionLength = selectionLength;
            else
                parent.ScriptView.SelectionLength = 0;
            // Runs last, after the caret and selection are in place, on the editor's currently
            // selected text editor.
            parent.ScriptView.ValidateTabsScript(parent.ScriptView.SelectedTextEditor, true);

        }
    }
}
