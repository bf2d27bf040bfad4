/*
 * Runs autocomplete for a script editor control built on AvalonEdit. Key handlers call
 * PopulateCompletion, which snapshots the document text and leaves when the caret is inside a
 * string literal or when no tag, lib, object or graphic is found. Otherwise it builds the
 * candidate list and opens a CompletionWindow. The fields oldText, completionText and caretAnchor
 * carry text snapshots between calls. isTextChanging is set by Back/Delete just before the call
 * and cleared on each normal exit. completionIndex records where the popup opened, so later keys
 * can close it when the caret leaves that point.
 */
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Kernel.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;

namespace Graphics
{
    public partial class ScriptObject : UserControl, ITextEditor
    {
        private void PopulateCompletion(object sender, TextCompositionEventArgs e)
        {
            if (!Constants.CanUseAutocomplete)
                return;

            // Any exception, including a failed cast in the loop below, is swallowed and leaves
            // isTextChanging unchanged.
            try
            {
                TextArea textArea = sender as TextArea;

                // The previous snapshot becomes the baseline before completionText is refreshed.
                // On the first call the baseline is empty, so both snapshots are made equal.
                oldText = completionText;
                caretAnchor = textArea.Caret.Offset;
                completionText = textArea.Document.Text;
                if (oldText == "")
                    oldText = completionText;

                int lineNumber = textArea.Caret.Line;
                // Caret.Line is one-based and Lines is zero-based. The caret's column is its
                // offset minus the line start, e.g. offset 47 on a line starting at 40 gives
                // column 7.
                DocumentLine line = textArea.Document.Lines[lineNumber - 1];
                string lineText = completionText.Substring(line.Offset, line.Length);
                if (IsInsideStringLiteral(lineText, caretAnchor - line.Offset))
                {
                    isTextChanging = false;
                    return;
                }

                string tag = TextEditorAutoCompleteHelper.FindTag(textArea, isEditable);
                string lib = TextEditorAutoCompleteHelper.FindLib(textArea);
                string obj = TextEditorAutoCompleteHelper.FindObject(textArea);
                string graphic = TextEditorAutoCompleteHelper.FindGraphic(textArea);
                // There is nothing to complete here. The flag is cleared so the next call is not
                // treated as a deletion.
                if (string.IsNullOrEmpty(tag) && string.IsNullOrEmpty(lib) && string.IsNullOrEmpty(obj) && string.IsNullOrEmpty(graphic))
                {
                    isTextChanging = false;
                    return;
                }

                // caretAnchor is passed by ref, so the helper may move it. The adjusted value is
                // later published as CurrentStringOffset.
                List<ICompletionData> data = TextEditorAutoCompleteHelper.GenerateCompletionList(textArea, isEditable, ref caretAnchor, true, true, false);
                // A single suggestion equal to the tag or lib already present would change
                // nothing, so no popup is shown.
                if (data.Count == 1 && ((tag != null && data[0].Text == tag) || (lib != null && data[0].Text == lib)))
                    data = null;

                // Clearing the selection can move the caret, so its offset is saved first and
                // written back afterwards.
                int offset = textArea.Caret.Offset;
                if (SelectedTextEditor != null)
                    SelectedTextEditor.Select(0, 0);
                textArea.Caret.Offset = offset;

                // The baseline is resynced when the caret is at the end of the text, sits just
                // before a delimiter or ']', or when the text length has changed since the last
                // snapshot.
                if (offset == completionText.Length
                    || completionText.Substring(offset).IndexOfAny(delimiters) == 0
                    || completionText.Substring(offset).IndexOf(']') == 0
                    || oldText.Length != completionText.Length)
                {
                    oldText = completionText;
                }

                // A found tag takes precedence over the searched string. If the first search
                // returns an empty string, it is retried with false as its second argument.
                string completion = string.IsNullOrWhiteSpace(tag)
                    ? TextEditorAutoCompleteHelper.FindCompleteString(caretAnchor, true, oldText, completionText, isTextChanging)
                    : tag;
                if (completion.Length == 0)
                    completion = TextEditorAutoCompleteHelper.FindCompleteString(caretAnchor, false, oldText, completionText, isTextChanging);

                // These fields are static, so every completion item reads the same current string,
                // offset and owning control.
                MyCompletionData.CurrentString = completion;
                MyCompletionData.CurrentStringOffset = caretAnchor;
                MyCompletionData.ObjectInstance = this;

                if (data != null && data.Count > 0)
                {
                    // This handler is added each time a popup opens, so moving the main window
                    // closes the popup.
                    if (Application.Current != null && Application.Current.MainWindow != null)
                        Application.Current.MainWindow.LocationChanged += OnMainWindowLocationChanged;

                    completionWindow = new CompletionWindow(textArea);
                    completionWindow.Width = 250;
                    completionWindow.MaxWidth = 500;

                    foreach (MyCompletionData item in data)
                        completionWindow.CompletionList.CompletionData.Add(item);

                    // The first item is preselected so the list opens with a selection.
                    if (completionWindow.CompletionList.ListBox != null && completionWindow.CompletionList.ListBox.Items.Count > 0)
                        completionWindow.CompletionList.SelectedItem = completionWindow.CompletionList.ListBox.Items[0] as ICompletionData;

                    completionWindow.CompletionList.ListBox.PreviewMouseUp += HandleCompletionMouseDown;
                    completionWindow.Show();
                    completionWindow.Closed += OnCompletionWindowClosed;
                    // This is the caret offset at opening. OnPreviewKeyDown compares against it to
                    // decide whether to close the popup.
                    completionIndex = offset;
                }

                isTextChanging = false;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Subscribed in PopulateCompletion whenever a popup is shown.
        /// </summary>
        private void OnMainWindowLocationChanged(object sender, EventArgs e)
        {
            if (completionWindow != null)
                completionWindow.Close();
        }

        private void OnTextEntered(object sender, TextCompositionEventArgs e)
        {
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            ///Back and Delete refresh the autocomplete
            if (e.Key == Key.Back || e.Key == Key.Delete)
            {
                // Preview events fire before the key takes effect, so PopulateCompletion sees the
                // text as it was before the deletion, with isTextChanging set.
                if ((sender as TextArea).Document.Text.Length > 0)
                {
                    isTextChanging = true;
                    PopulateCompletion(sender, null);
                }
            }

            ///Ctrl+V Paste, Ctrl+X Cut
            if ((e.Key == Key.V || e.Key == Key.X) && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // The snapshot is refreshed before the paste or cut changes the document.
                completionText = (sender as TextArea).Document.Text;
            }

            ///CtrlZ Undo
            if (e.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (SelectedTextEditor != null)
                {
                    // Validation is switched off during undo and then restored to its prior value,
                    // not forced back on.
                    bool canValidade = CanValidade;
                    CanValidade = false;
                    SelectedTextEditor.Undo();
                    SelectedTextEditor.Select(0, 0);
                    CanValidade = canValidade;
                }
                if (completionWindow != null)
                    completionWindow.Close();
            }

            ///CtrlY Redo
            if (e.Key == Key.Y && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (SelectedTextEditor != null)
                {
                    bool canValidade = CanValidade;
                    CanValidade = false;
                    SelectedTextEditor.Redo();
                    SelectedTextEditor.Select(0, 0);
                    CanValidade = canValidade;
                }
            }

            ///caret moved away from the completion point
            if (completionWindow != null && (sender as TextArea).Caret.Offset != completionIndex)
            {
                completionWindow.Close();
            }

            ///dead keys and quotes close the autocomplete
            if (e.Key == Key.DeadCharProcessed || e.Key == Key.OemQuotes || e.Key == Key.OemOpenBrackets
                || (e.Key == Key.D6 && Keyboard.Modifiers == ModifierKeys.Shift))
            {
                if (completionWindow != null)
                {
                    completionWindow.Close();
                }
            }
        }
    }
}
