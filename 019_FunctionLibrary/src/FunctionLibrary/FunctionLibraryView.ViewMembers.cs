/*
 * Implements the view-facing members of the function library editor: event accessors, document
 * access, undo and redo, and the function combo that follows the caret. Key presses copy the
 * editor text into the document and set its dirty flags only when the text actually changed. Undo
 * and Redo also write the editor text back to the document and adjust the dirty flags. Arrow keys
 * and mouse movement over the combo rebuild a map from function names to text offsets, then select
 * the combo entry for the nearest function at or before the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Media.TextFormatting;
using ICSharpCode.AvalonEdit.Document;
using Editors;
using System.Collections.Generic;
using Kernel.Messages;
using ZentaDex.Objects.Properties;
using ICSharpCode.AvalonEdit.Folding;
using ICSharpCode.AvalonEdit.Highlighting;
using System.Linq;

namespace FunctionLibrary
{
    public partial class FunctionLibraryView : Grid, IView, ISelectable, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Each accessor reads the delegate, builds the combined list and swaps it in only if the
        /// field still holds what was read; otherwise it retries with the newer value, so
        /// concurrent subscribers are not lost.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, combined, previous);
                } while (current != previous);
            }
            remove
            {
                PropertyChangedEventHandler current = propertyChanged;
                PropertyChangedEventHandler previous;
                do
                {
                    previous = current;
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref propertyChanged, remaining, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Uses the same compare-exchange loop as PropertyChanged, on the selectedHandler field.
        /// </summary>
        public event MouseButtonEventHandler Selected
        {
            add
            {
                MouseButtonEventHandler current = selectedHandler;
                MouseButtonEventHandler previous;
                do
                {
                    previous = current;
                    MouseButtonEventHandler combined = (MouseButtonEventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref selectedHandler, combined, previous);
                } while (current != previous);
            }
            remove
            {
                MouseButtonEventHandler current = selectedHandler;
                MouseButtonEventHandler previous;
                do
                {
                    previous = current;
                    MouseButtonEventHandler remaining = (MouseButtonEventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref selectedHandler, remaining, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// A plain pass-through to lateHighlight; nothing here reads or acts on it.
        /// </summary>
        public Kernel.Messages.EditorReference LateHighlight
        {
            get
            {
                return lateHighlight;
            }
            set
            {
                lateHighlight = value;
            }
        }

        /// <summary>
        /// Uses the same compare-exchange loop, on the savedHandler field.
        /// </summary>
        public event EventHandler Saved
        {
            add
            {
                EventHandler current = savedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
                    current = Interlocked.CompareExchange(ref savedHandler, combined, previous);
                } while (current != previous);
            }
            remove
            {
                EventHandler current = savedHandler;
                EventHandler previous;
                do
                {
                    previous = current;
                    EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
                    current = Interlocked.CompareExchange(ref savedHandler, remaining, previous);
                } while (current != previous);
            }
        }

        /// <summary>
        /// Built once and cached, so later calls return the container made for whichever document
        /// was current at the first call.
        /// </summary>
        public Editors.IPropertyContainer getPropertyForDoc()
        {

            if (functionLibDocProperty == null)
            {
                functionLibDocProperty = new ZentaDex.Objects.Properties.FunctionLibDocProperty((FunctionLibraryDocument)Document);
            }
            return functionLibDocProperty;
        }

        /// <summary>
        /// Raises Selected with the property container as sender and null event args, so handlers
        /// must not rely on the args.
        /// </summary>
        public void OnSelected()
        {
            if (selectedHandler != null)
            {
                selectedHandler(getPropertyForDoc(), null);
            }
        }
        public void OnSelected(BoolEventArgs e)
        {
        }
        [HidePropertyAttribute]
        public Editors.IDocument Document
        {
            get
            {
                return currentDocument;
            }
            set
            {
                // The cast means assigning any document that is not a FunctionLibraryDocument
                // throws InvalidCastException.
                currentDocument = (FunctionLibraryDocument)value;
            }
        }
        public void UpdateData()
        {
            Keyboard.Focus(textEditor);
        }
        public FrameworkElement Container
        {
            get
            {
                return this;
            }
        }
        /// <summary>
        /// The document stays dirty while undo steps remain; both dirty flags are cleared only once
        /// the undo stack is empty.
        /// </summary>
        public void Undo()
        {
            textEditor.Undo();
            currentDocument.SourceCode = textEditor.Text;
            if (textEditor.CanUndo)
                return;

            documentDirty = false;
            Document.IsDirty = false;
        }

        /// <summary>
        /// Any redo marks the document dirty, whatever remains on the redo stack.
        /// </summary>
        public void Redo()
        {
            textEditor.Redo();
            currentDocument.SourceCode = textEditor.Text;
            documentDirty = true;
            currentDocument.IsDirty = true;
            if (textEditor.CanRedo)
                return;

            documentDirty = true;
        }
        private void OnEditorKeyDown(object b, KeyEventArgs e)
        {
            // Comparing texts keeps keys that edit nothing, such as caret moves, from marking the
            // document dirty.
            if(currentDocument.SourceCode != textEditor.Text)
            {
                documentDirty = true;
                currentDocument.SourceCode = textEditor.Text;
                currentDocument.IsDirty = true;
            }

            // Arrow keys move the caret without editing, so the combo is resynced here.
            if (e.Key == Key.Up || e.Key == Key.Right || e.Key == Key.Down || e.Key == Key.Left)
            {
                RebuildFunctionIndex();
            }
        }

        private void OnComboMouseMove(object b, MouseEventArgs e)
        {
            RebuildFunctionIndex();
        }

        /// <summary>
        /// Maps each function name to its first occurrence in the editor text, then picks the
        /// greatest offset not past the caret.
        /// </summary>
        private void RebuildFunctionIndex()
        {
            KeyValuePair<string, int> bestMatch = new KeyValuePair<string, int>("", -1);
            Dictionary<string, int> functionOffsets = new Dictionary<string, int>();
            foreach (FunctionLibraryElement element in (Document as FunctionLibraryDocument).FunctionLibraryElements)
            {
                // The name is the signature up to its first "(", so "Sum(a, b)" gives "Sum"; a
                // signature without "(" makes Substring throw. Duplicate names keep only the first
                // offset, and a name absent from the text gets -1.
                string functionName = element.Signature.Substring(0, element.Signature.IndexOf("("));
                if (!functionOffsets.ContainsKey(functionName))
                {
                    functionOffsets.Add(functionName, textEditor.Text.IndexOf(element.Signature.Substring(0, element.Signature.IndexOf("("))));
                }
            }

            int caretOffset = textEditor.CaretOffset;
            // With offsets Sum=10 and Avg=50 and the caret at 30, Sum wins; -1 entries never beat
            // the starting -1 because the comparison is strict, so if nothing precedes the caret
            // the key stays empty.
            foreach (KeyValuePair<string, int> entry in functionOffsets)
            {
                if (entry.Value <= caretOffset)
                {
                    if (entry.Value > bestMatch.Value)
                    {
                        bestMatch = entry;
                    }
                }
            }

            // Skips reselection when the combo already shows the matched name; combo text lacking
            // "(" would make Substring throw.
            if (!string.IsNullOrEmpty(m_oFunctionCombo.Text) && m_oFunctionCombo.Text.Substring(0, m_oFunctionCombo.Text.IndexOf("(")) == bestMatch.Key)
            {
                return;
            }

            // Set before the selection changes and left set even when no item matches.
            skipCaretSync = true;
            for (int i = 0; i < m_oFunctionCombo.Items.Count; i++)
            {
                // Matching is by substring, so an earlier item "CheckSum(x)" is chosen for key
                // "Sum", and an empty key selects the first item.
                if (m_oFunctionCombo.Items[i].ToString().Contains(bestMatch.Key))
                {
                    m_oFunctionCombo.SelectedItem = m_oFunctionCombo.Items[i];
                    return;
                }
            }
        }
    }
}
