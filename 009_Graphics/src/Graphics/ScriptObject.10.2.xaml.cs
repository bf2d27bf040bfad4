using System.Text.RegularExpressions;
using System.Windows.Input;
using WPFHelpers;
using Kernel.Tag;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;


namespace Graphics
{
    /// <summary>
    /// Classe para suportar a programação por script
    /// </summary>
    public partial class ScriptObject : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged, ITextEditor, System.IDisposable
    {

        /// <summary>
        /// F12 looks up the '@' tag reference at the caret or in the selection;
        /// Ctrl+PageUp/PageDown cycle through the filtered tabs, wrapping at either end. Every key
        /// then updates isFocusPending or goes to keyPressedHandler.
        /// </summary>
        private void OnEditorKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            int caretStart;
            bool found;
            System.Text.RegularExpressions.Regex tagPattern;
            ICSharpCode.AvalonEdit.TextEditor editor;
            if (args.Key == Key.F12)
            {
                editor = sender as ICSharpCode.AvalonEdit.TextEditor;
                string text = editor.Text;
                if (!string.IsNullOrEmpty(text.Trim()))
                {
                    if (string.IsNullOrEmpty(editor.SelectedText.Trim()))
                    {
                        caretStart = editor.SelectionStart;
                        found = false;
                        tagPattern = new System.Text.RegularExpressions.Regex("[@_.,\\[\\]A-Za-z0-9]");
                        // Scans left one character at a time using one-character selections; stops
                        // at the first character outside the tag pattern or at the start of the
                        // text.
                        while (!found && editor.SelectionStart > 0)
                        {
                            editor.SelectionStart--;
                            editor.SelectionLength = 1;
                            if (!tagPattern.Match(editor.SelectedText).Success)
                            {
                                found = true;
                                continue;
                            }
                            // Only a '@' reached through tag characters starts a reference; the
                            // forward scan then counts tag characters until the first non-matching
                            // one.
                            if (editor.SelectedText == '@'.ToString())
                            {
                                int tagStart = editor.SelectionStart;
                                int tagLength = 1;
                                // Stops one short of the end, so a tag at the very end of the text
                                // still counts its last character because each step tests the
                                // character after the previous one.
                                while (!found && editor.SelectionStart < editor.Text.Length - 1)
                                {
                                    editor.SelectionStart++;
                                    editor.SelectionLength = 1;
                                    if (tagPattern.Match(editor.SelectedText).Success)
                                        tagLength++;
                                    else
                                        found = true;
                                }
                                // Example: in "x=@Tank1.Level;" the scan reads "@Tank1.Level"
                                // (length 12).
                                this.searchTag(editor.Text.Substring(tagStart, tagLength), args);
                                found = true;
                            }
                            editor.Focus();
                        }
                        // The scan moved the selection, so the original caret is restored with
                        // nothing selected.
                        editor.SelectionLength = 0;
                        editor.SelectionStart = caretStart;
                    }
                    else
                    {
                        string str = editor.SelectedText.Trim();
                        // Accepts a selection that starts with '@' or sits right after one; at the
                        // start of the text the first selected character is tested instead.
                        if (str.StartsWith('@'.ToString()) || editor.Text[(editor.SelectionStart > 0) ? (editor.SelectionStart - 1) : editor.SelectionStart] == '@')
                            searchTag(editor.SelectedText, args);
                    }
                }
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && args.Key == Key.PageUp)
            {
                // At or before the first filtered tab, PageUp wraps to the last filtered tab.
                // Throws if filteredTabs is empty.
                if (this.tabControl1.SelectedIndex <= this.tabControl1.Items.IndexOf(this.filteredTabs.First()))
                    this.tabControl1.SelectedIndex = this.tabControl1.Items.IndexOf(this.filteredTabs.Last());
                else
                    this.tabControl1.SelectedIndex = this.tabControl1.SelectedIndex - 1;
                FocusSelectedEditor();
                args.Handled = true;
            }
            else if (System.Windows.Input.Keyboard.Modifiers == ModifierKeys.Control && args.Key == Key.PageDown)
            {
                // At or past the last filtered tab, PageDown wraps to the first filtered tab.
                if (this.tabControl1.SelectedIndex >= this.tabControl1.Items.IndexOf(this.filteredTabs.Last()))
                    this.tabControl1.SelectedIndex = this.tabControl1.Items.IndexOf(this.filteredTabs.First());
                else
                    this.tabControl1.SelectedIndex = this.tabControl1.SelectedIndex + 1;
                FocusSelectedEditor();
                args.Handled = true;
            }

            // F12 never reaches keyPressedHandler; then isFocusPending stays true, which
            // CanStartTimer reports.
            if (this.keyPressedHandler == null || args.Key == Key.F12)
            {
                this.isFocusPending = true;
            }
            else
            {
                this.isFocusPending = false;
                this.keyPressedHandler((sender as ICSharpCode.AvalonEdit.TextEditor).Name, args);
            }
            if (args.Key == Key.Enter)
                this.isDisposed = false;
        }

        private void FocusSelectedEditor()
        {
            ICSharpCode.AvalonEdit.TextEditor textEditor = WPFHelper.FindVisualChild<ICSharpCode.AvalonEdit.TextEditor>((this.tabControl1.SelectedItem as System.Windows.Controls.TabItem).Content as System.Windows.Media.Visual);
            if (textEditor == null)
                return;
            // Layout is updated before focusing so the editor of the newly selected tab can take
            // focus.
            this.tabControl1.UpdateLayout();
            textEditor.TextArea.Focus();
        }

#if false // repeat of Graphics.xaml.cs
        private void HandleControlKeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            // Marks Ctrl+Tab as handled; other keys pass through.
            if (Keyboard.Modifiers != ModifierKeys.Control || args.Key != Key.Tab)
                return;
            args.Handled = true;
        }

        public void searchTag(string tagComposition, System.EventArgs e)
        {
            VectorGeneralTagEnumerator tagEnum = null;
            try
            {
                // Names without '@' are first formatted by TagManager.FormatName.
                if (!tagComposition.StartsWith('@'.ToString()))
                {
                    tagComposition = TagManager.FormatName(tagComposition);
                }

                tagEnum = new VectorGeneralTagEnumerator(tagComposition, null);
                if (tagEnum.MoveNext())
                {
                    KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> tagStringReturn = tagEnum.Current.ErrorCode;

                    // Continues only when the name parses without error and its main tag,
                    // upper-cased, is in TagsMap.
                    if (tagStringReturn.Key == EnumTagStringErrors.NoError && TagManager.TagsMap.ContainsKey(tagEnum.Current.MainTag.ToUpper()))
                    {
                        if (TagManager.GetManagerFromTagName(tagEnum.Current.MainTag) == null)
                        {
                            return;
                        }

                        ITypeString tag = TagManager.GetRuntimeTagFromTagName(tagComposition);
                        if (tag != null)
                        {
                            // UDT and dummy tags return without marking the event handled.
                            if (TagManager.IsUDT(tag) || TagManager.IsDummyTag(tag))
                            {
                                return;
                            }

                            // Mouse events are marked handled and return; anything else is cast as
                            // a KeyEventArgs.
                            if (e is System.Windows.Input.MouseButtonEventArgs)
                            {
                                ((System.Windows.Input.MouseButtonEventArgs)e).Handled = true;
                                return;
                            }

                            ((System.Windows.Input.KeyEventArgs)e).Handled = true;
                        }
                    }
                }
                // Skipped on the early returns and on exceptions, which are swallowed.
                tagEnum.Dispose();
                tagEnum = null;
            }
            catch (Exception)
            {
                return;
            }
        }

        public bool CanStartTimer => this.isFocusPending;
#endif
    }
}
