/*
 * Part of GView that keeps PropertyChanged subscribers and moves the script editor to a referenced
 * location in a script. Subscribers are held in propertyChangedHandler, updated through
 * compare-and-swap loops, and SetChanged raises them with a property name. HighlightScript maps a
 * reference's FunctionName to one tab of ScriptView and selects that tab. It then calls
 * SelectScriptText to place the caret and select text. The chosen tab is stored as LastGrapTabItem
 * for OnOpen, OnWhile and OnClose, or as LastObjTabItem for object events.
 */
using Kernel;
using Kernel.Messages;
using ScottPlot.Plottables;
using SYROZA.SymbolFactory.API;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Graphics
{
    public partial class GView : Grid, Editors.IView, Editors.ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Add and remove update the delegate without a lock, so concurrent subscriptions cannot
        /// overwrite each other's result.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    // CompareExchange stores the combined delegate only if the field still holds
                    // previous, and it returns the value it found; a different value means another
                    // thread changed the field first, so the loop retries from that value.
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, combined, previous);
                }
                while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChangedHandler;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    // If value is not subscribed, Delegate.Remove returns previous unchanged, and
                    // the swap then succeeds without any effect.
                    PropertyChangedEventHandler reduced = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChangedHandler, reduced, previous);
                }
                while (current != previous);
            }
        }

        private void HighlightScript(ScriptGraphicEditorReference reference)
        {
            if (reference == null) return;
            if (!ReferenceIsScript(reference.FunctionName)) return;

            ScriptView.isHighLighting = true;
            // The editor is reinitialised with the logical objects and the selected object, which
            // is passed only when exactly one object is selected, otherwise null.
            ScriptView.InitializeEditor(Document.getLogicalObjects(), (m_oSelectedObjects.Count == 1) ? m_oSelectedObjects[0] : null, false);

            // Stays true only for the three document-level names, which end the method early; any
            // other name falls through to the object-event parsing below.
            bool isFinding = true;
            string ScriptMeth = reference.FunctionName;
            if (ScriptMeth == "OnOpen")
            {
                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnOpen);
                SelectScriptText(ScriptView.textBoxtabItemSCR_OnOpen, reference);
            }
            else if (ScriptMeth == "OnWhile")
            {
                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnWhile);
                SelectScriptText(ScriptView.textBoxtabItemSCR_OnWhile, reference);
            }
            else if (ScriptMeth == "OnClose")
            {
                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnClose);
                SelectScriptText(ScriptView.textBoxtabItemSCR_OnClose, reference);
            }
            else
            {
                isFinding = false;
            }

            if (isFinding)
            {
                // Returning here leaves LastObjTabItem untouched, so the two "last tab" fields
                // track document scripts and object scripts separately.
                ScriptView.LastGrapTabItem = this.ScriptView.tabControl1.SelectedItem as TabItem;
                return;
            }

            if (!string.IsNullOrEmpty(reference.FunctionName) && reference.FunctionName.Contains("_"))
            {
                // Takes the segment after the first underscore, e.g. "Button1_MouseUp" gives
                // "MouseUp"; with "A_B_MouseUp" it gives "B", which matches no case.
                string refType = reference.FunctionName.Split('_')[1];
                if (refType != null)
                {
                    int FucnNameSize = refType.Length;
                    // The switch is on length first and on the exact string second. Names of other
                    // lengths, or of a listed length with different text, change no tab.
                    switch (FucnNameSize)
                    {
                        case 7:
                            if (refType == "MouseUp")
                            {
                                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseUp);
                                SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseUp, reference);
                            }

                            break;

                        case 9:
                            if (refType == "MouseDown")
                            {
                                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseDown);
                                SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseDown, reference);
                            }

                            break;

                        case 10:
                            if (refType == "MouseWhile")
                            {
                                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseWhile);
                                SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseWhile, reference);
                            }

                            break;

                        case 12:
                            if (refType == "MouseRightUp")
                            {
                                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseRightUp);
                                SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseRightUp, reference);
                            }

                            break;

                        case 14:
                            if (refType == "MouseRightDown")
                            {
                                ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseRightDown);
                                SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseRightDown, reference);
                            }

                            break;

                        case 16:
                            // Length 16 is shared by MouseDoubleClick and SelectionChanged, so the
                            // first character chooses which string to compare.
                            char FucnNameSizeChar = refType[0];
                            if (FucnNameSizeChar == 'M')
                            {
                                if (refType == "MouseDoubleClick")
                                {
                                    ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseDblClick);
                                    SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseDoubleClick, reference);
                                }
                            }
                            else if (FucnNameSizeChar == 'S')
                            {
                                if (refType == "SelectionChanged")
                                {
                                    ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_SelectionChanged);
                                    SelectScriptText(ScriptView.textBoxtabItemOBJ_SelectionChanged, reference);
                                }
                            }

                            break;
                    }
                }
            }

            // Runs even when no object event matched, so it records whichever tab is currently
            // selected.
            ScriptView.LastObjTabItem = this.ScriptView.tabControl1.SelectedItem as TabItem;
        }

        /// <summary>
        /// reference.Line is 1-based, as AvalonEdit's GetLineByNumber expects; lines at or below
        /// zero, or past LineCount, leave the caret and selection as they are.
        /// </summary>
        private void SelectScriptText(ICSharpCode.AvalonEdit.TextEditor editor, ScriptGraphicEditorReference reference)
        {
            if (reference == null) return;
            try
            {
                if (editor.Document.LineCount >= reference.Line)
                {
                    if (reference.Line > 0)
                    {
                        ICSharpCode.AvalonEdit.Document.DocumentLine offset = editor.Document.GetLineByNumber(reference.Line);
                        // The caret is moved to the line start before selecting, so the line stays
                        // the caret position even when the selection starts further along the
                        // line.
                        editor.CaretOffset = offset.Offset;
                        if (reference.Column != -1 && reference.Length != -1)
                        {
                            // Column is an offset from the line start; for a line starting at
                            // offset 40 with Column 5 and Length 4, offsets 45 to 48 are selected.
                            editor.Select(offset.Offset + reference.Column, reference.Length);
                        }
                        else
                        {
                            // A Column or Length of -1 selects the whole line, excluding its line
                            // break.
                            editor.Select(offset.Offset, offset.Length);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Raises PropertyChanged for prop synchronously on the calling thread and does nothing
        /// when there are no subscribers.
        /// </summary>
        private void SetChanged(string prop)
        {
            if (propertyChangedHandler == null) return;
            this.propertyChangedHandler(this, new PropertyChangedEventArgs(prop));
        }
    }
}
