/*
 * These are three undo/redo mementos for a list of graphic objects, and each one finds its object
 * by index in the list passed to Restore. Each Restore first reads the object's current state and
 * packs it into a new memento of the same kind. It then writes the stored value back and returns
 * that new memento, so the returned memento reverses the restore. ScriptMemento handles an event
 * script's text and the caret and selection of the script editor in the enclosing GView.
 * FontMemento handles a button's font, and SliderExpressionMemento handles a slider's expression.
 */
using System.Collections.Generic;
using Graphics;
using Graphics.Mementos;
using Graphics.Objects;
using Graphics.Objects.Properties;
using Memento;

namespace ScriptMementos
{
    /// <summary>
    /// changement du script d'un événement (souris, ouverture, fermeture)
    /// </summary>
    class ScriptMemento : GraphicsMemento
    {
        /// <summary>
        /// Position of the target element in the list given to Restore; Restore casts
        /// objects[IndexOfFObject] directly, so the index must still point at the same element.
        /// </summary>
        int IndexOfFObject;
        /// <summary>
        /// Matched as an exact, case-sensitive string against the event property names in Restore;
        /// a name matching no case leaves the script untouched and records an empty current text.
        /// </summary>
        string mousePropertyName;
        /// <summary>
        /// Script text that Restore writes back into the chosen event property.
        /// </summary>
        string oldText;
        /// <summary>
        /// Editor caret and selection saved with the text; RestoreEditorSelection clamps them to
        /// the current editor text, because the text may now be shorter than when they were saved.
        /// </summary>
        int CaretPosition;
        int SelectionStart;
        int SelectionLenght;

        /// <summary>
        /// Only stores the values; nothing is checked until Restore runs.
        /// </summary>
        public ScriptMemento(int index, string mouseEventName, string oldtext, int caretPos, int SelStart, int SelLen)
        {
            this.IndexOfFObject = index;
            this.mousePropertyName = mouseEventName;
            this.oldText = oldtext;
            this.CaretPosition = caretPos;
            this.SelectionStart = SelStart;
            this.SelectionLenght = SelLen;
        }

        /// <summary>
        /// Reads the live script text and editor selection into the returned memento, then writes
        /// oldText back into the same event property and places the saved selection.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> objects)
        {
            // An index outside the list, or an element that is not an IGraphicObject, throws here
            // before anything is changed.
            IGraphicObject firstElem = (IGraphicObject)objects[this.IndexOfFObject];
            // Stays empty when the element type or the property name matches no case below.
            string currentText = "";
            // GViewElement is tested first, so an element of that type only offers OnOpen, OnWhile
            // and OnClose.
            if (firstElem is GViewElement)
            {
                switch (mousePropertyName)
                {
                    case "OnOpen":
                        currentText = ((GViewElement)firstElem).OnOpen.Code;
                        break;
                    case "OnWhile":
                        currentText = ((GViewElement)firstElem).OnWhile.Code;
                        break;
                    case "OnClose":
                        currentText = ((GViewElement)firstElem).OnClose.Code;
                        break;
                }
            }
            else if (firstElem is AbstractGObjectWithAction)
            {
                switch (mousePropertyName)
                {
                    case "MouseUp":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseUp.Code;
                        break;
                    case "MouseDown":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseDown.Code;
                        break;
                    case "MouseWhile":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseWhile.Code;
                        break;
                    case "MouseRightUp":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseRightUp.Code;
                        break;
                    case "MouseRightDown":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseRightDown.Code;
                        break;
                    case "MouseDoubleClick":
                        currentText = ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.Code;
                        break;
                    // Only GComboBox and GListBox expose SelectionChanged; any other action object
                    // leaves currentText empty.
                    case "SelectionChanged":
                        if (firstElem is GComboBox)
                        {
                            currentText = ((GComboBox)firstElem).SelectionChanged.Code;
                        }
                        if (firstElem is GListBox)
                        {
                            currentText = ((GListBox)firstElem).SelectionChanged.Code;
                        }
                        break;
                }
            }
            IMemento<List<object>> memento;

            // The editor's live caret and selection can only be read when the element sits under a
            // GView in the visual tree; otherwise the inverse memento reuses this memento's saved
            // positions.
            var gView = WPFHelpers.WPFHelper.GetVisualParent<GView>(firstElem.Component);
            if (gView is not null)
            {
                // Capturing the editor state before oldText is written lets the returned memento
                // put back both the text and the cursor the user had.
                memento = new ScriptMemento(this.IndexOfFObject, this.mousePropertyName, currentText,
                 gView.ScriptView.CaretPos,
                 gView.ScriptView.SelectionStart,
                 gView.ScriptView.SelectionLength);
            }
            else
            {
                memento = new ScriptMemento(this.IndexOfFObject, this.mousePropertyName, currentText, this.CaretPosition, this.SelectionStart, this.SelectionLenght);
            }
            // The write-back uses the same type and name dispatch as the read above, so text is
            // restored to the same property it was captured from.
            if (firstElem is GViewElement)
            {
                switch (mousePropertyName)
                {
                    // Each case sets CanCompile false and InUndoRedo true before assigning Code,
                    // then places the selection, then clears the flags in reverse order; code
                    // reading these flags during the assignment and the selection restore sees an
                    // undo/redo in progress with compilation off.
                    case "OnOpen":
                        ((GViewElement)firstElem).OnOpen.CanCompile = false;
                        ((GViewElement)firstElem).OnOpen.InUndoRedo = true;
                        ((GViewElement)firstElem).OnOpen.Code = oldText;
                        // Called after Code is assigned, so the clamping in RestoreEditorSelection
                        // compares against the editor text as it stands after the write.
                        this.RestoreEditorSelection(firstElem);
                        ((GViewElement)firstElem).OnOpen.InUndoRedo = false;
                        ((GViewElement)firstElem).OnOpen.CanCompile = true;
                        break;
                    case "OnWhile":
                        ((GViewElement)firstElem).OnWhile.CanCompile = false;
                        ((GViewElement)firstElem).OnWhile.InUndoRedo = true;
                        ((GViewElement)firstElem).OnWhile.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((GViewElement)firstElem).OnWhile.InUndoRedo = false;
                        ((GViewElement)firstElem).OnWhile.CanCompile = true;
                        break;
                    case "OnClose":
                        ((GViewElement)firstElem).OnClose.CanCompile = false;
                        ((GViewElement)firstElem).OnClose.InUndoRedo = true;
                        ((GViewElement)firstElem).OnClose.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((GViewElement)firstElem).OnClose.InUndoRedo = false;
                        ((GViewElement)firstElem).OnClose.CanCompile = true;
                        break;
                }
            }
            else
            {
                // This branch casts to AbstractGObjectWithAction without a type test; it relies on
                // the element being an action object whenever it is not a GViewElement.
                switch (mousePropertyName)
                {
                    case "MouseUp":
                        ((AbstractGObjectWithAction)firstElem).MouseUp.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseUp.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseUp.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseUp.CanCompile = true;
                        break;
                    case "MouseDown":
                        ((AbstractGObjectWithAction)firstElem).MouseDown.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseDown.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseDown.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseDown.CanCompile = true;
                        break;
                    case "MouseWhile":
                        ((AbstractGObjectWithAction)firstElem).MouseWhile.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseWhile.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseWhile.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseWhile.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseWhile.CanCompile = true;
                        break;
                    case "MouseRightUp":
                        ((AbstractGObjectWithAction)firstElem).MouseRightUp.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseRightUp.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseRightUp.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseRightUp.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseRightUp.CanCompile = true;
                        break;
                    case "MouseRightDown":
                        ((AbstractGObjectWithAction)firstElem).MouseRightDown.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseRightDown.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseRightDown.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseRightDown.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseRightDown.CanCompile = true;
                        break;
                    case "MouseDoubleClick":
                        ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.CanCompile = false;
                        ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.InUndoRedo = true;
                        ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.Code = oldText;
                        this.RestoreEditorSelection(firstElem);
                        ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.InUndoRedo = false;
                        ((AbstractGObjectWithAction)firstElem).MouseDoubleClick.CanCompile = true;
                        break;
                    // The combo box and list box tests are separate ifs rather than else-if,
                    // mirroring the read branch.
                    case "SelectionChanged":
                        if (firstElem is GComboBox)
                        {
                            ((GComboBox)firstElem).SelectionChanged.CanCompile = false;
                            ((GComboBox)firstElem).SelectionChanged.InUndoRedo = true;
                            ((GComboBox)firstElem).SelectionChanged.Code = oldText;
                            this.RestoreEditorSelection(firstElem);
                            ((GComboBox)firstElem).SelectionChanged.InUndoRedo = false;
                            ((GComboBox)firstElem).SelectionChanged.CanCompile = true;
                        }
                        if (firstElem is GListBox)
                        {
                            ((GListBox)firstElem).SelectionChanged.CanCompile = false;
                            ((GListBox)firstElem).SelectionChanged.InUndoRedo = true;
                            ((GListBox)firstElem).SelectionChanged.Code = oldText;
                            this.RestoreEditorSelection(firstElem);
                            ((GListBox)firstElem).SelectionChanged.InUndoRedo = false;
                            ((GListBox)firstElem).SelectionChanged.CanCompile = true;
                        }
                        break;
                }
            }

            // The caller keeps this memento to redo, or re-undo, the change just reverted.
            return memento;
        }

        /// <summary>
        /// Does nothing when the element has no GView ancestor; otherwise it focuses the script
        /// editor and clamps each saved position to the length of ScriptView.CurrentText.
        /// </summary>
        public void RestoreEditorSelection(IGraphicObject gElt)
        {
            GView gViewParent = WPFHelpers.WPFHelper.GetVisualParent<GView>(gElt.Component);
            if (gViewParent != null)
            {
                // Focus is set before the caret and selection, so the positions apply to the
                // active editor.
                gViewParent.ScriptView.FocusScript();
                // The caret is kept only if it lies strictly inside the text, otherwise it moves
                // to the end; with a 10-character text, a saved caret of 4 stays 4, and a saved
                // caret of 15 (or exactly 10) becomes 10.
                if (gViewParent.ScriptView.CurrentText.Length > CaretPosition)
                {
                    gViewParent.ScriptView.CaretPos = CaretPosition;
                }
                else
                {
                    gViewParent.ScriptView.CaretPos = gViewParent.ScriptView.CurrentText.Length;
                }
                // The saved start is used if it lies inside the text. Otherwise a current start
                // that is nonzero and inside the text resets to 0, and any other start goes to the
                // end. With a length of 10 and a saved start of 12, a current start of 5 becomes 0
                // and a current start of 0 becomes 10.
                if (gViewParent.ScriptView.CurrentText.Length > SelectionStart)
                {
                    gViewParent.ScriptView.SelectionStart = this.SelectionStart;
                }
                else if (gViewParent.ScriptView.SelectionStart != 0 && gViewParent.ScriptView.SelectionStart < gViewParent.ScriptView.CurrentText.Length)
                {
                    gViewParent.ScriptView.SelectionStart = 0;
                }
                else
                {
                    gViewParent.ScriptView.SelectionStart = gViewParent.ScriptView.CurrentText.Length;
                }
                // The length is zeroed when the saved length exceeds the whole text, or when the
                // caret set above sits at the end of the text. Example: text 10, caret 3, saved
                // length 4 gives 4; caret 10 gives 0.
                if (gViewParent.ScriptView.CurrentText.Length < SelectionLenght)
                {
                    gViewParent.ScriptView.SelectionLength = 0;
                }
                else if (gViewParent.ScriptView.CurrentText.Length - gViewParent.ScriptView.CaretPos == 0)
                {
                    gViewParent.ScriptView.SelectionLength = 0;
                }
                else
                {
                    gViewParent.ScriptView.SelectionLength = SelectionLenght;
                }
                // Runs after all positions are set, on the currently selected text editor, with
                // true as the second argument.
                gViewParent.ScriptView.ValidateTabsScript(gViewParent.ScriptView.SelectedTextEditor, true);
            }
        }
    }
}

namespace FontMementos
{
    /// <summary>
    /// changement de la police d'un bouton
    /// </summary>
    class FontMemento : GraphicsMemento
    {
        /// <summary>
        /// Index of the top-level element in the list; when name is set, the button is a child of
        /// the GGrouping found at this index.
        /// </summary>
        int IndexOfGObject;
        /// <summary>
        /// Null when the six-argument constructor is used, which makes Restore target the top-level
        /// element itself.
        /// </summary>
        string name;
        string family;
        double size;
        string style;
        int weight;
        string textDecorations;

        /// <summary>
        /// Builds a memento that targets the element at index directly, with no child lookup.
        /// </summary>
        public FontMemento(int index, string family, double size, string style, int weight, string textDecorations)
        {
            this.IndexOfGObject = index;
            this.family = family;
            this.size = size;
            this.style = style;
            this.weight = weight;
            this.textDecorations = textDecorations;
        }

        /// <summary>
        /// Builds a memento that targets the child named name inside a GGrouping at index.
        /// </summary>
        public FontMemento(int index, string name, string family, double size, string style, int weight, string textDecorations)
        {
            this.IndexOfGObject = index;
            this.name = name;
            this.family = family;
            this.size = size;
            this.style = style;
            this.weight = weight;
            this.textDecorations = textDecorations;
        }

        /// <summary>
        /// Snapshots the button's current font into the returned memento, then writes the stored
        /// font fields back with Format.InUndoRedo raised around the writes.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> objects)
        {
            IGraphicObject firstElem = (IGraphicObject)objects[this.IndexOfGObject];
            // The lookup into the group's children happens only when the element is a GGrouping
            // and a name was stored; otherwise the indexed element is used as is.
            if (firstElem is GGrouping && !string.IsNullOrEmpty(this.name))
            {
                firstElem = ((GGrouping)firstElem).FindChildByName(this.name);
            }

            // The current values are copied into a separate GFont before they are overwritten, so
            // the inverse memento holds the pre-restore font.
            GFont font = new GFont();
            // The target is cast to GButton, so a name lookup or index that yields any other type
            // throws here.
            font.Family = ((GButton)firstElem).Format.Family;
            font.Size = ((GButton)firstElem).Format.Size;
            font.Style = ((GButton)firstElem).Format.Style;
            font.Weight = ((GButton)firstElem).Format.Weight;
            font.TextDecorations = ((GButton)firstElem).Format.TextDecorations;

            IMemento<List<object>> memento;
            // The new memento keeps the same addressing form as this one, named or unnamed, so it
            // resolves to the same button when it is restored.
            if (string.IsNullOrEmpty(this.name))
            {
                memento = new FontMemento(this.IndexOfGObject, font.Family, font.Size, font.Style, font.Weight, font.TextDecorations);
            }
            else
            {
                memento = new FontMemento(this.IndexOfGObject, this.name, font.Family, font.Size, font.Style, font.Weight, font.TextDecorations);
            }

            ((GButton)firstElem).Format.InUndoRedo = true;
            ((GButton)firstElem).Format.Family = this.family;
            ((GButton)firstElem).Format.Size = this.size;
            ((GButton)firstElem).Format.Style = this.style;
            ((GButton)firstElem).Format.Weight = this.weight;
            ((GButton)firstElem).Format.TextDecorations = this.textDecorations;
            ((GButton)firstElem).Format.InUndoRedo = false;

            // Returns the memento holding the font that was in place before this restore.
            return memento;
        }
    }
}

namespace SliderMementos
{
    /// <summary>
    /// changer la valeur d'expression d'une slider
    /// </summary>
    class SliderExpressionMemento : GraphicsMemento
    {
        /// <summary>
        /// Index of the slider, or of the GGrouping that contains it when name is set.
        /// </summary>
        int IndexOfGObject;
        /// <summary>
        /// Expression string that Restore writes back.
        /// </summary>
        string text;
        /// <summary>
        /// Optional child name; null when the two-argument constructor is used, in which case the
        /// indexed element itself must be the GSlider.
        /// </summary>
        string name;

        /// <summary>
        /// Builds a memento that targets the named child of a GGrouping.
        /// </summary>
        public SliderExpressionMemento(int index, string name, string text)
        {
            this.IndexOfGObject = index;
            this.name = name;
            this.text = text;
        }

        /// <summary>
        /// Builds a memento that targets the top-level element directly.
        /// </summary>
        public SliderExpressionMemento(int index, string text)
        {
            this.IndexOfGObject = index;
            this.text = text;
        }

        /// <summary>
        /// Captures the slider's current expression into an inverse memento, then assigns the
        /// stored text with Value.InUndoRedo set for the duration of the assignment.
        /// </summary>
        public override IMemento<List<object>> Restore(List<object> objects)
        {
            IGraphicObject firstElem = (IGraphicObject)objects[this.IndexOfGObject];
            // Follows the same grouping lookup rule as FontMemento: it descends only for a
            // GGrouping with a non-empty stored name.
            if (firstElem is GGrouping && !string.IsNullOrEmpty(this.name))
            {
                firstElem = ((GGrouping)firstElem).FindChildByName(this.name);
            }

            // expr.Expression is read below before the new text is assigned, so the inverse
            // memento receives the pre-restore expression.
            GExpr expr = ((GSlider)firstElem).Value;
            IMemento<List<object>> mementoName;
            // Keeps the addressing form of this memento so the inverse targets the same slider.
            if (string.IsNullOrEmpty(this.name))
            {
                mementoName = new SliderExpressionMemento(this.IndexOfGObject, expr.Expression);
            }
            else
            {
                mementoName = new SliderExpressionMemento(this.IndexOfGObject, this.name, expr.Expression);
            }
            ((GSlider)firstElem).Value.InUndoRedo = true;
            ((GSlider)firstElem).Value.Expression = this.text;
            ((GSlider)firstElem).Value.InUndoRedo = false;

            // Returns the memento that puts back the expression replaced here.
            return mementoName;
        }
    }
}
