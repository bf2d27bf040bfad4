using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using Kernel.Helpers;
using System.ComponentModel;
using CompletionWindow = ICSharpCode.AvalonEdit.CodeCompletion.CompletionWindow;

namespace Graphics
{
    public partial class ScriptObject : UserControl, WPFHelpers.ITextEditor, INotifyPropertyChanged, IDisposable
    {
#if false // repeat of ScriptRuleEditor.xaml.cs
        /// <summary>
        /// Builds and shows the completion popup for the word at the caret. Also called with null
        /// args from the Backspace/Delete handler, so args must never be read here.
        /// </summary>
        void OnTextEntered(object sender, TextCompositionEventArgs args)
        {
            if (!Constants.CanUseAutocomplete)
                return;

            try
            {
                TextArea textArea = sender as TextArea;
                lastSearchText = completionText;
                caretOffset = textArea.Caret.Offset;
                completionText = textArea.Document.Text;
                if (lastSearchText == "")
                    lastSearchText = completionText;

                // Caret.Line is 1-based while Lines is 0-based, hence the minus one.
                DocumentLine line = textArea.Document.Lines[textArea.Caret.Line - 1];
                string lineText = completionText.Substring(line.Offset, line.Length);
                // A caret that falls inside a token gets no popup, and complete-string mode is
                // reset so the next keystroke starts fresh.
                if (EndsInsideToken(lineText, caretOffset - line.Offset))
                {
                    isCompleteStringMode = false;
                    return;
                }

                string tag = TextEditorAutoCompleteHelper.FindTag(textArea, isTabSwitching);
                string lib = TextEditorAutoCompleteHelper.FindLib(textArea);
                string objectName = TextEditorAutoCompleteHelper.FindObject(textArea);
                string graphic = TextEditorAutoCompleteHelper.FindGraphic(textArea);
                if (string.IsNullOrEmpty(tag) && string.IsNullOrEmpty(lib) && string.IsNullOrEmpty(objectName) && string.IsNullOrEmpty(graphic))
                {
                    isCompleteStringMode = false;
                    return;
                }

                List<ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData> list = TextEditorAutoCompleteHelper.GenerateCompletionList(textArea, isTabSwitching, ref caretOffset, true, true, false);
                if (list.Count == 1)
                {
                    // A single suggestion equal to the tag or library already typed would only
                    // repeat the text, so no popup is shown.
                    if ((tag != null && list[0].Text == tag) || (lib != null && list[0].Text == lib))
                        list = null;
                }

                // Clearing the selection may move the caret, so the offset is saved first and then
                // put back.
                int offset = textArea.Caret.Offset;
                SelectedTextEditor?.Select(0, 0);
                textArea.Caret.Offset = offset;

                // Resets the search base when the caret is at the end of the text, when it sits on
                // a delimiter or ']', or when the text length changed since the last search. For
                // example, typing one character makes 10 become 11, which forces the reset.
                if (offset == completionText.Length
                    || completionText.Substring(offset).IndexOfAny(wordDelimiters) == 0
                    || completionText.Substring(offset).IndexOf(']') == 0
                    || lastSearchText.Length != completionText.Length)
                {
                    lastSearchText = completionText;
                }

                string strCurrent = string.IsNullOrWhiteSpace(tag)
                    ? TextEditorAutoCompleteHelper.FindCompleteString(caretOffset, true, lastSearchText, completionText, isCompleteStringMode)
                    : tag;
                // If nothing is found with the first flag, it tries again with false before giving
                // up.
                if (strCurrent.Length == 0)
                    strCurrent = TextEditorAutoCompleteHelper.FindCompleteString(caretOffset, false, lastSearchText, completionText, isCompleteStringMode);

                // These static fields are shared by every MyCompletionData item, so the last
                // editor to open a popup owns them.
                MyCompletionData.CurrentString = strCurrent;
                MyCompletionData.CurrentStringOffset = caretOffset;
                MyCompletionData.ObjectInstance = this;

                if (list != null && list.Count > 0)
                {
                    // Moving the main window would leave the popup floating in the wrong place, so
                    // it is closed when the window moves.
                    if (Application.Current != null && Application.Current.MainWindow != null)
                        Application.Current.MainWindow.LocationChanged += this.OnMainWindowLocationChanged;

                    completionWindow = new CompletionWindow(textArea);
                    completionWindow.Width = 250d;
                    completionWindow.MaxWidth = 500d;
                    foreach (MyCompletionData item in list)
                        completionWindow.CompletionList.CompletionData.Add(item);

                    var CompletionList = this.completionWindow.CompletionList;
                    if (CompletionList.ListBox != null && CompletionList.ListBox.Items.Count > 0)
                        CompletionList.SelectedItem = CompletionList.ListBox.Items[0] as ICompletionData;
                    this.completionWindow.CompletionList.ListBox.PreviewMouseUp += this.OnCompletionMouseDown;
                    ((Window)this.completionWindow).Show();
                    ((Window)this.completionWindow).Closed += this.OnCompletionWindowClosed;
                    // Stores the caret offset at the moment the popup opened. The key handler
                    // closes the popup once the caret leaves this offset.
                    pendingCount = offset;
                }

                isCompleteStringMode = false;
            }
            catch { }
        }

        private void OnMainWindowLocationChanged(object sender, EventArgs e)
        {
            if (completionWindow != null)
                completionWindow.Close();
        }
#endif

        private void OnTextEnteredIgnored(object sender, TextCompositionEventArgs args)
        {
        }

        private void OnEditorKeyDown2(object sender, KeyEventArgs a)
        {
            if (a.Key == Key.Back || a.Key == Key.Delete)
            {
                if ((sender as TextArea).Document.Text.Length > 0)
                {
                    isCompleteStringMode = true;

                    // Runs completion again after a deletion. Args are passed as null because no
                    // text was typed.
                    OnTextEntered(sender, null);
                }
            }

            if ((a.Key == Key.V || a.Key == Key.X) && Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Records the text before a paste or cut applies, so the next search compares
                // against it.
                completionText = (sender as TextArea).Document.Text;
            }

            if (a.Key == Key.Z && Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (SelectedTextEditor != null)
                {
                    // Validation is switched off during undo so the intermediate text is not
                    // validated. The previous value is restored afterwards rather than forced to
                    // true.
                    bool canValidade = CanValidade;
                    CanValidade = false;
                    SelectedTextEditor.Undo();
                    SelectedTextEditor.Select(0, 0);
                    CanValidade = canValidade;
                }
                completionWindow?.Close();
            }
            else if (a.Key == Key.Y && Keyboard.Modifiers == ModifierKeys.Control)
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

            if (completionWindow != null)
            {
                if ((sender as TextArea).Caret.Offset != pendingCount)
                {
                    completionWindow.Close();
                }
            }

            // Dead keys, quotes, an opening bracket and Shift+6 start sequences that the popup
            // must not intercept, so it is closed.
            if (a.Key == Key.DeadCharProcessed ||
                a.Key == Key.OemQuotes ||
                a.Key == Key.OemOpenBrackets ||
                (a.Key == Key.D6 && Keyboard.Modifiers == ModifierKeys.Shift))
            {
                completionWindow?.Close();
            }
        }

    }

}
