/*
 * Undo/redo step for the script code of one named event handler on a graphic object, together with
 * the caret and selection of the script editor. Restore reads the handler's present code and the
 * editor's present caret and selection into a new memento. It then writes the stored code back
 * into the handler and calls RestoreScriptView to restore caret and selection, clamped to the
 * editor's text length, and returns the new memento as the inverse. GViewElement objects carry
 * OnOpen, OnWhile and OnClose; other objects are handled as AbstractGObjectWithAction with mouse
 * handlers, plus SelectionChanged on combo and list boxes.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using System.Collections.Generic;
using MementoGV = System.Collections.ObjectModel.ObservableCollection<Graphics.Mementos.GraphicsMemento>;
using Memento;
using WPFHelpers;

namespace App.Undo.ScriptEvents
{
    internal class EventCodeMemento : GraphicsMemento
    {
        /// <summary>
        /// Idx is the object's position in the list passed to Restore. Attr is the event property
        /// name, matched against the nameof values and string literals in Restore's switches.
        /// </summary>
        readonly int Idx;
        readonly string Attr;
        readonly string oldString;
        /// <summary>
        /// Editor caret and selection at capture time; RestoreScriptView clamps them against the
        /// current text length.
        /// </summary>
        readonly int _caretPos;
        readonly int _selectionStart;
        readonly int _selectionLength;


        public EventCodeMemento(int id, string nameAttr, string oldVal, int cp, int selStart, int selLength)
        {
            Idx           = id;
            Attr          = nameAttr;
            oldString     = oldVal;
            _caretPos     = cp;
            _selectionStart = selStart;
            _selectionLength = selLength;
        }

        public override IMemento<List<object>> Restore(List<object> graphicObjects)
        {
            IGraphicObject g = (IGraphicObject) graphicObjects[Idx];

            // val stays empty when Attr matches no case for the object's type, so the inverse
            // memento then carries an empty string.
            string val = "";
            // GViewElement is tested first, so an object of that type only ever has OnOpen,
            // OnWhile or OnClose read here.
            if (g is GViewElement)
            {
                switch (Attr)
                {
                    case nameof(GViewElement.OnOpen):
                        val = ((GViewElement)g).OnOpen.Code;
                        break;
                    case nameof(GViewElement.OnWhile):
                        val = ((GViewElement)g).OnWhile.Code;
                        break;
                    case nameof(GViewElement.OnClose):
                        val = ((GViewElement)g).OnClose.Code;
                        break;
                }
            }
            else if (g is AbstractGObjectWithAction)
            {
                switch (Attr)
                {
                    case nameof(AbstractGObjectWithAction.MouseUp):
                        val = ((AbstractGObjectWithAction)g).MouseUp.Code;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseDown):
                        val = ((AbstractGObjectWithAction)g).MouseDown.Code;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseWhile):
                        val = ((AbstractGObjectWithAction)g).MouseWhile.Code;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseRightUp):
                        val = ((AbstractGObjectWithAction)g).MouseRightUp.Code;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseRightDown):
                        val = ((AbstractGObjectWithAction)g).MouseRightDown.Code;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseDoubleClick):
                        val = ((AbstractGObjectWithAction)g).MouseDoubleClick.Code;
                        break;
                    // GComboBox and GListBox share this name; each pattern test reads only when
                    // the object has that type, and an object of neither type leaves val empty.
                    case nameof(GComboBox.SelectionChanged):
                        if (g is GComboBox g1)
                            val = g1.SelectionChanged.Code;

                        if (g is GListBox g2)
                            val = g2.SelectionChanged.Code;

                        break;
                }
            }

            EventCodeMemento reto;
            // The editor state for the inverse memento comes from the GView that
            // WPFHelper.GetVisualParent returns for the object's component. When there is no such
            // view, this memento's own caret and selection are carried over unchanged.
            GView? gView = WPFHelper.GetVisualParent<GView>(g.Component);
            if (gView != null)
            {
                reto = new EventCodeMemento(Idx, Attr, val, gView.ScriptView.CaretPos, gView.ScriptView.SelectionStart, gView.ScriptView.SelectionLength);
            }
            else
            {
                reto = new EventCodeMemento(Idx, Attr, val, _caretPos, _selectionStart, _selectionLength);
            }

            // Every write follows one order: CanCompile off and InUndoRedo on, Code set to the
            // stored string, editor caret and selection restored, then InUndoRedo off and
            // CanCompile back on. Both flags are therefore raised across the Code assignment and
            // the RestoreScriptView call.
            if (g is GViewElement)
            {
                switch (Attr)
                {
                    case "OnOpen":
                        ((GViewElement)g).OnOpen.CanCompile  = false;
                        ((GViewElement)g).OnOpen.InUndoRedo  = true;
                        ((GViewElement)g).OnOpen.Code        = oldString;
                        RestoreScriptView(g);
                        ((GViewElement)g).OnOpen.InUndoRedo = false;
                        ((GViewElement)g).OnOpen.CanCompile =  true;
                        break;
                    case "OnWhile":
                        ((GViewElement)g).OnWhile.CanCompile = false;
                        ((GViewElement)g).OnWhile.InUndoRedo = true;
                        ((GViewElement)g).OnWhile.Code       = oldString;
                        RestoreScriptView(g);
                        ((GViewElement)g).OnWhile.InUndoRedo = false;
                        ((GViewElement)g).OnWhile.CanCompile = true;
                        break;
                    case "OnClose":
                        ((GViewElement)g).OnClose.CanCompile  = false;
                        ((GViewElement)g).OnClose.InUndoRedo  = true;
                        ((GViewElement)g).OnClose.Code        = oldString;
                        RestoreScriptView(g);
                        ((GViewElement)g).OnClose.InUndoRedo = false;
                        ((GViewElement)g).OnClose.CanCompile = true;
                        break;
                }
            }
            else
            {
                // This branch casts to AbstractGObjectWithAction without a type test, so the
                // object must be one whenever Attr names a mouse handler.
                switch (Attr)
                {
                    case nameof(AbstractGObjectWithAction.MouseUp):
                        ((AbstractGObjectWithAction)g).MouseUp.CanCompile     = false;
                        ((AbstractGObjectWithAction)g).MouseUp.InUndoRedo     = true;
                        ((AbstractGObjectWithAction)g).MouseUp.Code           = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseUp.CanCompile =  true;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseDown):
                        ((AbstractGObjectWithAction)g).MouseDown.CanCompile  = false;
                        ((AbstractGObjectWithAction)g).MouseDown.InUndoRedo  = true;
                        ((AbstractGObjectWithAction)g).MouseDown.Code        = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseDown.CanCompile = true;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseWhile):
                        ((AbstractGObjectWithAction)g).MouseWhile.CanCompile  = false;
                        ((AbstractGObjectWithAction)g).MouseWhile.InUndoRedo  = true;
                        ((AbstractGObjectWithAction)g).MouseWhile.Code        = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseWhile.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseWhile.CanCompile = true;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseRightUp):
                        ((AbstractGObjectWithAction)g).MouseRightUp.CanCompile  = false;
                        ((AbstractGObjectWithAction)g).MouseRightUp.InUndoRedo  = true;
                        ((AbstractGObjectWithAction)g).MouseRightUp.Code        = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseRightUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseRightUp.CanCompile = true;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseRightDown):
                        ((AbstractGObjectWithAction)g).MouseRightDown.CanCompile  = false;
                        ((AbstractGObjectWithAction)g).MouseRightDown.InUndoRedo  = true;
                        ((AbstractGObjectWithAction)g).MouseRightDown.Code        = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseRightDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseRightDown.CanCompile = true;
                        break;
                    case nameof(AbstractGObjectWithAction.MouseDoubleClick):
                        ((AbstractGObjectWithAction)g).MouseDoubleClick.CanCompile  = false;
                        ((AbstractGObjectWithAction)g).MouseDoubleClick.InUndoRedo  = true;
                        ((AbstractGObjectWithAction)g).MouseDoubleClick.Code        = oldString;
                        RestoreScriptView(g);
                        ((AbstractGObjectWithAction)g).MouseDoubleClick.InUndoRedo = false;
                        ((AbstractGObjectWithAction)g).MouseDoubleClick.CanCompile = true;
                        break;
                    // The same sequence runs for whichever box type matches. If the object is
                    // neither type, no code is written and RestoreScriptView is not called.
                    case nameof(GComboBox.SelectionChanged):
                        if ( g is GComboBox g1 ) {
                            g1.SelectionChanged.CanCompile = false;
                            g1.SelectionChanged.InUndoRedo = true;
                            g1.SelectionChanged.Code = oldString;
                            RestoreScriptView( g );
                            g1.SelectionChanged.InUndoRedo = false;
                            g1.SelectionChanged.CanCompile = true;
                        }
                        if ( g is GListBox g2) {
                            g2.SelectionChanged.CanCompile = false;
                            g2.SelectionChanged.InUndoRedo = true;
                            g2.SelectionChanged.Code = oldString;
                            RestoreScriptView( g );
                            g2.SelectionChanged.InUndoRedo = false;
                            g2.SelectionChanged.CanCompile = true;
                        }
                        break;
                }
            }
            return reto;
        }

        /// <summary>
        /// Focuses the script editor of the object's GView, then sets caret, selection start and
        /// selection length from the stored values, each kept within the current text length.
        /// Returns without changes when no GView is found.
        /// </summary>
        public void RestoreScriptView(IGraphicObject page )
        {
            GView gView = WPFHelper.GetVisualParent<GView>(page.Component);

            if ( gView == null )
                return;

            gView.ScriptView.FocusScript();

            // The caret is clamped to the end of the text. With 10 characters, a stored caret of 4
            // stays 4 and a stored caret of 25 becomes 10.
            if ( gView.ScriptView.CurrentText.Length > _caretPos )
            {
                gView.ScriptView.CaretPos = _caretPos;
            } else
            {
                gView.ScriptView.CaretPos = gView.ScriptView.CurrentText.Length;
            }

            // Selection start has three outcomes. With text length 10: a stored 6 gives 6; a
            // stored 12 while the editor's start is 3 resets the start to 0; a stored 12 while the
            // editor's start is 0 moves it to 10, the end of the text.
            if (gView.ScriptView.CurrentText.Length > _selectionStart)
            {
                gView.ScriptView.SelectionStart = _selectionStart;
            }
            else if (gView.ScriptView.SelectionStart != 0 && gView.ScriptView.SelectionStart < gView.ScriptView.CurrentText.Length)
            {
                gView.ScriptView.SelectionStart = 0;
            }
            else
            {
                gView.ScriptView.SelectionStart = gView.ScriptView.CurrentText.Length;
            }

            // The stored length is used only if it fits the text and the caret, set above, is not
            // at the end. For example, length 10 with the caret at 10 forces a selection length of
            // 0. Because the caret is set first, this test sees the restored position.
            if (gView.ScriptView.CurrentText.Length >= _selectionLength && gView.ScriptView.CurrentText.Length - gView.ScriptView.CaretPos != 0)
            {
                gView.ScriptView.SelectionLength = _selectionLength;
            }
            else
            {
                gView.ScriptView.SelectionLength = 0;
            }

            // Runs only after caret and selection are set, on the editor's selected text editor,
            // passing true.
            gView.ScriptView.ValidateTabsScript(gView.ScriptView.SelectedTextEditor, true);
        }
    }
}
