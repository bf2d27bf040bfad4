/*
 * A modal dialog that lets the user edit a query in an AvalonEdit editor and hands it back through
 * Query only when OK is pressed. While the user types, the text-entered and key-up handlers pass
 * the whole document text and caret offset to the TextEditorAutoCompleteHelper routines. They
 * publish the word being completed in static MyCompletionData fields and open a CompletionWindow
 * when there are candidates. The fields currentWord, oldText and completeSquare carry state from
 * one handler call to the next. completionCaretOffset records where the open window belongs, so
 * key-up can close it once the caret moves.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers;
using Kernel.Helpers;


namespace Editors.Dialogs
{
    /// <summary>
    /// Interaktionslogik für DataGridQueryDlg.xaml
    /// </summary>
    public partial class DataGridQueryDlg : Window, ITextEditor
    {
        /// <summary>
        /// Set only by OkButton_Click, so Query stays null after Cancel or closing the window.
        /// </summary>
        private string q;
        private CompletionWindow completionWindow = null;

        /// <summary>
        /// Caret offset at the moment the completion window opened; reset to 0 when it closes.
        /// </summary>
        int completionCaretOffset = 0;
        /// <summary>
        /// Passed by ref to GenerateCompletionList, which may change it, then published to
        /// MyCompletionData.
        /// </summary>
        int currentStringOffset = 0;
        /// <summary>
        /// Despite its name, holds the full document text after each text-entered event, or the
        /// string a chosen completion reports through OnComplete.
        /// </summary>
        string currentWord = "";
        /// <summary>
        /// Document text from the previous run, used as the comparison base for FindCompleteString;
        /// starts empty, and an empty value is replaced by the current text.
        /// </summary>
        string oldText = "";

        /// <summary>
        /// Separator characters; when one of them (or ']') directly follows the caret, the caret
        /// counts as being at a word boundary.
        /// </summary>
        char[] charArray = new char[] { ' ', '+', '-', '*', '/', '(', ')', ';', '\r', '\n', '\t', '!' };

        /// <summary>
        /// Set to true only by key-up after Backspace or Delete, so the next FindCompleteString
        /// call knows text was removed; cleared at the end of each text-entered run.
        /// </summary>
        bool completeSquare = false;
        bool useExtendedControls = false;

        public DataGridQueryDlg(string query)
        {
            InitializeComponent();

            txbScript.Text = query;

            this.Loaded += new RoutedEventHandler(DataGridQueryDlg_Loaded);

            txbScript.TextArea.TextEntering += new TextCompositionEventHandler(textEditor_TextArea_TextEntering);

            this.txbScript.TextArea.TextEntered += textEditor_TextArea_TextEntered;

            ((UIElement)txbScript.TextArea).KeyUp += new KeyEventHandler(textEditor_TextArea_KeyUp);

            useExtendedControls = true;

            // Registers OnComplete with MyCompletionData so that an accepted completion can write
            // its text back into currentWord.
            MyCompletionData.RegisterOnCompleteMyCompletionDataEvent(new MyCompletionData.CompleteMyCompletionDataHandler(OnComplete));
        }

        private void DataGridQueryDlg_Loaded(object sender, RoutedEventArgs e)
        {
            ((UIElement)txbScript).Focus();
        }

        public string Query
        {
            get
            {
                return q;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            q = txbScript.Text;

            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        public string CurrentText
        {
            get
            {
                return currentWord;
            }
            set
            {
                currentWord = value;
            }
        }

        public string OldText
        {
            get
            {
                return oldText;
            }
            set
            {
                oldText = value;
            }
        }

        /// <summary>
        /// Callback run by MyCompletionData when a completion is applied.
        /// </summary>
        private void OnComplete(string sText)
        {
            currentWord = sText;
        }

        void textEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
        {
            
            // A global switch turns off all completion, including re-runs triggered from key-up.
            if (!Kernel.Helpers.Constants.CanUseAutocomplete)
                return;

            TextArea ta = sender as TextArea;
            string curr = null;

            System.Collections.Generic.List<ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData> cdlist = null;

            // Shifts the last known text into oldText before reading the new text, so the two can
            // be compared; on the first run both end up equal.
            oldText = currentWord;
            currentStringOffset = ta.Caret.Offset;
            currentWord = ta.Document.Text;

            if (oldText == "")
            {
                oldText = currentWord;
            }

            string tag;

            tag = WPFHelpers.TextEditorAutoCompleteHelper.FindTag(ta, useExtendedControls);

            // With no tag nothing can be completed, so the delete flag is cleared and no window
            // opens.
            if (string.IsNullOrEmpty(tag))
            {
                completeSquare = false;
                return;
            }

            cdlist = WPFHelpers.TextEditorAutoCompleteHelper.GenerateCompletionList(ta, useExtendedControls, ref currentStringOffset, false, false, false);

            // A single candidate equal to what is already typed would offer nothing new, so the
            // list is dropped.
            if (cdlist.Count == 1 && cdlist[0].Text == tag)
                cdlist = null;

            int caretOffset = ta.Caret.Offset;
            // Clearing the selection can move the caret, so the offset is saved first and restored
            // afterwards.
            txbScript.Select(0, 0);
            ta.Caret.Offset = caretOffset;

            // Example: text "abc+d" with the caret at 3 gives Substring(3) = "+d", IndexOfAny
            // returns 0, so the caret is at a boundary and oldText is synced to the current text.
            if (caretOffset == currentWord.Length
                || currentWord.Substring(caretOffset).IndexOfAny(charArray) == 0
                || currentWord.Substring(caretOffset).IndexOf(']') == 0)
            {
                oldText = currentWord;
            }

            // A tag made only of whitespace is replaced by a string derived from the old and new
            // text; if that is empty, a second call with false is tried.
            if (string.IsNullOrWhiteSpace(tag))
            {
                curr = WPFHelpers.TextEditorAutoCompleteHelper.FindCompleteString(currentStringOffset, true, oldText, currentWord, completeSquare);
            }
            else
                curr = tag;

            if (curr.Length == 0)
            {
                curr = WPFHelpers.TextEditorAutoCompleteHelper.FindCompleteString(currentStringOffset, false, oldText, currentWord, completeSquare);
            }

            WPFHelpers.MyCompletionData.CurrentString = curr;
            
            WPFHelpers.MyCompletionData.CurrentStringOffset = currentStringOffset;
            // Publishes the word, its offset and this ITextEditor in static fields that completion
            // items read when they are applied.
            WPFHelpers.MyCompletionData.ObjectInstance = this;

            if (cdlist == null || cdlist.Count <= 0)
            {
                completeSquare = false;
                return;
            }

            completionWindow = new CompletionWindow(ta);
            
            completionWindow.Width = 250;
            completionWindow.MaxWidth = 500;
            
            // Moving the dialog closes the popup, because the popup would otherwise stay at its
            // old screen position.
            this.LocationChanged += new EventHandler(completionWindow_LocationChanged);
            
            foreach (MyCompletionData cd in cdlist)
            {
                completionWindow.CompletionList.CompletionData.Add(cd);
            }
            
            if (completionWindow.CompletionList.ListBox != null)
            {
                if (completionWindow.CompletionList.ListBox.Items.Count > 0)
                {
                    // Preselects the first item so that Enter inserts it without a click.
                    completionWindow.CompletionList.SelectedItem = completionWindow.CompletionList.ListBox.Items[0] as ICSharpCode.AvalonEdit.CodeCompletion.ICompletionData;
                }
            }

            // A mouse-up on an item's TextBlock inserts that item, as opposed to a click on blank
            // list space.
            completionWindow.CompletionList.ListBox.PreviewMouseUp += new MouseButtonEventHandler(completionListBox_PreviewMouseUp);

            completionWindow.Show();
            
            completionWindow.Closed += new EventHandler(completionWindow_Closed);
            // Saved after Show so that key-up can detect when the caret leaves this position.
            completionCaretOffset = caretOffset;
            completeSquare = false;
        }

        void completionListBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (completionWindow != null)
            {
                if (e.MouseDevice.DirectlyOver is TextBlock)
                    completionWindow.CompletionList.RequestInsertion(e);
            }
        }

        /// <summary>
        /// Clears the reference so the handlers know that no window is open.
        /// </summary>
        void completionWindow_Closed(object sender, EventArgs e)
        {
            completionWindow = null;
            completionCaretOffset = 0;
        }

        #region codecompletion
        /// <summary>
        /// Maps the caret offset to its document line and returns the line number, which starts at
        /// 1.
        /// </summary>
        int GetLineNumber(TextEditor textEditor)
        {
            var curOffset = textEditor.CaretOffset;
            var curLineNr = textEditor.Document.GetLineByOffset(curOffset).LineNumber;
            return curLineNr;
        }

        void completionWindow_LocationChanged(object sender, EventArgs e)
        {
            if( completionWindow != null)
            {
                completionWindow.Close();
            }
        }

        void textEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
        {

        }

        /// <summary>
        /// Handles keys that raise no TextEntered, and closes a stale completion window.
        /// </summary>
        void textEditor_TextArea_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Back || e.Key == Key.Delete)
            {
                if((sender as TextArea).Document.Text.Length > 0)
                {
                    completeSquare = true;
                    // TextEntered never reads its event argument, so passing null works.
                    textEditor_TextArea_TextEntered(sender, null);
                }
            }

            // A paste or cut changes the text without TextEntered firing, so the stored text is
            // refreshed here.
            if(e.Key == Key.V || e.Key == Key.X)
            {
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    currentWord = (sender as TextArea).Document.Text;
                }
            }

            if (this.completionWindow == null)
                return;

            // Any caret movement away from where the window opened makes its candidates stale.
            if ((sender as TextArea).Caret.Offset != completionCaretOffset)
            {
                this.completionWindow.Close();
            }

            // Dead keys, quotes, opening brackets and Shift+6 also close the window.
            if (e.Key == Key.DeadCharProcessed
                || e.Key == Key.OemQuotes
                || e.Key == Key.OemOpenBrackets
                || (e.Key == Key.D6 && Keyboard.Modifiers == ModifierKeys.Shift))
            {
                if (this.completionWindow != null)
                {
                    this.completionWindow.Close();
                }
            }
        }
        #endregion
    }
}
