using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Collections.Generic;
using System.Windows.Threading;
using Graphics.Objects;
using System.Threading;
using System.Printing;
using System.Linq;
using System.Windows.Media.Animation;
using System.ComponentModel;
using System.Windows.Media.Effects;
using System.IO;
using System.Windows.Input.StylusPlugIns;
using System.Windows.Interop;
using Path = System.IO.Path;
using Kernel.Messages;
using Editors;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;

namespace Graphics
{
    /// <summary>
    /// Логика взаимодействия для GView.xaml
    /// </summary>
    public partial class GView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        #region IView

        public event MouseButtonEventHandler Selected {
            add {
                var eventHandler = selectionHandler;
                MouseButtonEventHandler compared;
                do {
                    compared = eventHandler;
                    var value2 = (MouseButtonEventHandler)Delegate.Combine(compared, value);
                    // Lock-free add. If another thread replaced the handler list between the read
                    // and the exchange, CompareExchange returns that newer list and the loop
                    // combines again on top of it, so no subscription is lost.
                    eventHandler = Interlocked.CompareExchange(ref selectionHandler, value2, compared);
                } while (eventHandler != compared);
            }
            remove {
                var eventHandler = selectionHandler;
                MouseButtonEventHandler compared;
                do {
                    compared = eventHandler;
                    // Same retry loop as add. Removing a handler that was never added leaves the
                    // list unchanged, and the loop ends on the first pass.
                    var value2 = (MouseButtonEventHandler)Delegate.Remove(compared, value);
                    eventHandler = Interlocked.CompareExchange(ref selectionHandler, value2, compared);
                } while (eventHandler != compared);
            }
        }

#if false // repeat of GView.24.2.xaml.cs
        // highlight script
        private void HighlightScript(ScriptGraphicEditorReference reference) {
            if (reference == null) return;

            // Only references whose function name passes ReferenceIsScript open the script editor.
            if (!ReferenceIsScript(((GraphicEditorReference)reference).FunctionName)) return;

            ScriptView.isHighLighting = true;

            // initialize scrips text editor
            ScriptView.InitializeEditor(Document.getLogicalObjects(), m_oSelectedObjects.Count == 1 ? m_oSelectedObjects[0] : null);

            // This stays true only when the name exactly matches one of the screen events below.
            // In that case the object-event handling is skipped and the tab is stored as the last
            // screen tab.
            bool isEmpty = true; // highlight event text editor (isEmpty == true)

            // select event script text editor
            switch (((GraphicEditorReference)reference).FunctionName) {
                case "OnOpen":
                    ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnOpen);
                    SelectScriptText(ScriptView.textBoxtabItemSCR_OnOpen, reference);
                    break;

                case "OnClose":
                    ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnClose);
                    SelectScriptText(ScriptView.textBoxtabItemSCR_OnClose, reference);
                    break;
                case "OnWhile":
                    ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemSCR_OnWhile);
                    SelectScriptText(ScriptView.textBoxtabItemSCR_OnWhile, reference);
                    break;
                default:
                    isEmpty = false;
                    break;
            }

            if (isEmpty) {
                ScriptView.LastGrapTabItem = ScriptView.tabControl1.SelectedItem as TabItem;
                return;
            }

            // Object events are named with an underscore, and only the segment after the first one
            // is matched. For example, "Button1_MouseUp" gives "MouseUp", but "a_b_MouseUp" gives
            // "b" and no tab is switched.
            if (!string.IsNullOrEmpty(((GraphicEditorReference)reference).FunctionName) && ((GraphicEditorReference)reference).FunctionName.Contains("_")) {
                string end = ((GraphicEditorReference)reference).FunctionName.Split('_')[1];

                if (end != null) {
                    switch (end) {
                        case "MouseUp":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseUp);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseUp, reference);
                            break;

                        case "MouseDown":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseDown);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseDown, reference);
                            break;

                        case "MouseWhile":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseWhile);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseWhile, reference);
                            break;

                        case "MouseRightUp":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseRightUp);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseRightUp, reference);
                            break;

                        case "MouseRightDown":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseRightDown);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseRightDown, reference);
                            break;

                        case "MouseDoubleClick":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_MouseDblClick);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_MouseDoubleClick, reference);
                            break;

                        case "SelectionChanged":
                            ScriptView.tabControl1.SelectedIndex = ScriptView.tabControl1.Items.IndexOf(ScriptView.tabItemOBJ_SelectionChanged);
                            SelectScriptText(ScriptView.textBoxtabItemOBJ_SelectionChanged, reference);
                            break;
                    }
                }
            }

            // This records whatever tab is selected now, even when no object event matched above.
            ScriptView.LastObjTabItem = ScriptView.tabControl1.SelectedItem as TabItem;
        }

        private void SelectScriptText(TextEditor editor, ScriptGraphicEditorReference reference) {
            if (reference == null) return;

            // Any exception here is swallowed, so a bad span never escapes the highlight. The
            // caret may already have moved to the line start by then.
            try {
                DocumentLine line;

                // select
                if (editor.Document.LineCount >= ((GraphicEditorReference)reference).Line && ((GraphicEditorReference)reference).Line > 0) {
                    // Line numbers are 1-based. A reference outside 1..LineCount selects nothing.
                    line = editor.Document.GetLineByNumber(((GraphicEditorReference)reference).Line);

                    // set focus editor caret
                    editor.CaretOffset = line.Offset;

                    // A Column and Length of -1 mean the whole line is selected. Otherwise the
                    // span is relative to the line start. For example, a line at offset 120 with
                    // Column 4 and Length 6 selects offsets 124 to 130.
                    if (reference.Column != -1 && reference.Length != -1)
                        editor.Select(line.Offset + reference.Column, reference.Length);
                    else
                        editor.Select(line.Offset, line.Length);
                }

            } catch { }
        }
#endif


        #endregion

#if false // repeat of GView.24.2.xaml.cs
        /// <summary>
        /// Nothing is raised while there are no subscribers.
        /// </summary>
        private void SetChanged(string prop) {
            if (propertyChangedHandler != null) {
                propertyChangedHandler(this, new PropertyChangedEventArgs(prop));
            }
        }
#endif

        #region INotifyPropertyChanged support

#if false // repeat of GView.24.2.xaml.cs
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                var eventHandler = propertyChangedHandler;
                PropertyChangedEventHandler compared;
                do {
                    compared = eventHandler;
                    var value2 = (PropertyChangedEventHandler)Delegate.Combine(compared, value);
                    // Same compare-and-retry pattern as the Selected event.
                    eventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, compared);
                } while (eventHandler != compared);
            }
            remove {
                var eventHandler = propertyChangedHandler;
                PropertyChangedEventHandler compared;
                do {
                    compared = eventHandler;
                    var value2 = (PropertyChangedEventHandler)Delegate.Remove(compared, value);
                    eventHandler = Interlocked.CompareExchange(ref propertyChangedHandler, value2, compared);
                } while (eventHandler != compared);
            }
        }
#endif

        #endregion
    }
}
