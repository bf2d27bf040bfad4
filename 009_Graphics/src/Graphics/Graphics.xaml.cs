/*
 * Handles keys typed in the script control's text editors. F12 finds the @-prefixed tag at the
 * selection or caret and checks it against the kernel tag manager. Ctrl+PageUp and Ctrl+PageDown
 * step the selected tab and wrap at the bounds of filteredTabs, and Ctrl+Tab is swallowed.
 * HandleEditorKeyDown is the entry point: it calls searchTag and FocusActiveEditor, passes other
 * keys to keyPressedCallback, sets the dragActive flag read by CanStartTimer and clears
 * isInitialized on Enter.
 */
using Kernel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WPFHelpers;
using Editors;

namespace Graphics
{
    /// <summary>
    /// Logica di interazione per ScriptObject.xaml
    /// </summary>
    public partial class ScriptObject : UserControl, ITextEditor, INotifyPropertyChanged
    { 
        /// <summary>
        /// True after the last editor key was F12 or was seen with no keyPressedCallback set; false
        /// after any other key reached the callback.
        /// </summary>
        public bool CanStartTimer
        {
            get { return dragActive; }
        }

        /// <summary>
        /// The tag search changes SelectionStart and SelectionLength on the editor while it scans,
        /// so the caret is restored at the end of the no-selection branch.
        /// </summary>
        private void HandleEditorKeyDown(object sender, KeyEventArgs e)
        {
            bool HA_CTRL = false;
            int localCOnt;
            System.Text.RegularExpressions.Regex rx;

            if (e.Key == Key.F12)
            {
                var textEditor = sender as ICSharpCode.AvalonEdit.TextEditor;

                if (!string.IsNullOrEmpty(textEditor.Text.Trim()))
                {
                    if (textEditor.SelectedText.Trim() != "")
                    {
                        // Mi trovo davanti alla selezione di un tag.
                        if (textEditor.SelectedText.Trim().StartsWith("@"))
                        {
                            searchTag(textEditor.SelectedText, e);
                        }
                        else
                        {
                            // Checks the character just before the selection, so a selection of
                            // "AB" in "@AB" still counts as a tag. When the selection starts at
                            // index 0 there is no previous character, so the first selected
                            // character is tested instead.
                            int previousIndex = textEditor.SelectionStart > 0 ? textEditor.SelectionStart - 1 : textEditor.SelectionStart;
                            if (textEditor.Text[previousIndex] == '@')
                            {
                                searchTag(textEditor.SelectedText, e);
                            }
                        }
                    }
                    else
                    {
                        // Ricerca dinamica del TAG
                        int SelectionStart = textEditor.SelectionStart;
                        // Characters allowed inside a tag name, including '@', dots, commas and
                        // square brackets, so indexed and member names stay whole.
                        rx = new System.Text.RegularExpressions.Regex(@"[@_.,\[\]A-Za-z0-9]");

                        // Walks left one character at a time from the caret until it meets a
                        // character outside the set or reaches index 0. For example, in "x=@AB+1"
                        // with the caret at 5, it passes 'B' and 'A' and stops on '@' at index 2.
                        while (!HA_CTRL && textEditor.SelectionStart > 0)
                        {
                            textEditor.SelectionStart -= 1;
                            textEditor.SelectionLength = 1;
                            if (rx.Match(textEditor.SelectedText).Success)
                            {
                                if (textEditor.SelectedText == "@")
                                {
                                    int tagStart = textEditor.SelectionStart;
                                    localCOnt = 1;
                                    // From the '@', counts matching characters to the right until
                                    // one fails. In the example '@', 'A' and 'B' give a count of
                                    // 3, so "@AB" is searched. The scan stops short of the last
                                    // character of the text.
                                    while (!HA_CTRL && textEditor.SelectionStart < textEditor.Text.Length - 1)
                                    {
                                        textEditor.SelectionStart += 1;
                                        textEditor.SelectionLength = 1;
                                        if (rx.Match(textEditor.SelectedText).Success)
                                        {
                                            localCOnt++;
                                        }
                                        else
                                        {
                                            HA_CTRL = true;
                                        }
                                    }
                                    // HA_CTRL is set again after the search because the forward
                                    // scan may have ended at the end of the text without setting
                                    // it.
                                    searchTag(textEditor.Text.Substring(tagStart, localCOnt), e);
                                    HA_CTRL = true;
                                }
                                textEditor.Focus();
                            }
                            else
                            {
                                HA_CTRL = true;
                            }
                        }

                        // Puts the caret back where the user left it with nothing selected,
                        // undoing the one-character selections made by the scan.
                        textEditor.SelectionLength = 0;
                        textEditor.SelectionStart = SelectionStart;
                    }
                }
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.PageUp)
            {
                // Go to the previous tab
                if (tabControl1.SelectedIndex > tabControl1.Items.IndexOf(filteredTabs.First()))
                {
                    tabControl1.SelectedIndex -= 1;
                }
                else
                {
                    // At the first filtered tab, wraps around to the last one.
                    tabControl1.SelectedIndex = tabControl1.Items.IndexOf(filteredTabs.Last());
                }
                FocusActiveEditor();
                e.Handled = true;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.PageDown)
            {
                // Go to the next tab
                if (tabControl1.SelectedIndex < tabControl1.Items.IndexOf(filteredTabs.Last()))
                {
                    tabControl1.SelectedIndex += 1;
                }
                else
                {
                    // At the last filtered tab, wraps around to the first one.
                    tabControl1.SelectedIndex = tabControl1.Items.IndexOf(filteredTabs.First());
                }
                FocusActiveEditor();
                e.Handled = true;
            }

            // F12 is never forwarded to the callback, so it always sets dragActive to true.
            if (keyPressedCallback != null && e.Key != Key.F12)
            {
                dragActive = false;
                keyPressedCallback(((ICSharpCode.AvalonEdit.TextEditor)sender).Name, e);
            }
            else
            {
                dragActive = true;
            }

            if (e.Key == Key.Enter)
            {
                isInitialized = false;
            }
        }

        /// <summary>
        /// Finds the TextEditor inside the selected tab's content and forces a layout pass before
        /// giving keyboard focus to its TextArea. Nothing happens if the content has no editor.
        /// </summary>
        void FocusActiveEditor()
        {
            var s1 = WPFHelper.FindVisualChild<ICSharpCode.AvalonEdit.TextEditor>(((TabItem)tabControl1.SelectedItem).Content as Visual);
            if (s1 != null)
            {
                tabControl1.UpdateLayout();
                s1.TextArea.Focus();
            }
        }

        /// <summary>
        /// Parses the composition and takes its first tag. If the tag has no parse error, is in
        /// TagsMap under its upper-case name, has a manager and resolves to a runtime tag that is
        /// neither a UDT nor a dummy, the event is marked handled. Marking the event handled is the
        /// only visible result.
        /// </summary>
        public void searchTag(string tagComposition, EventArgs e)
        {
            Kernel.Tag.VectorGeneralTagEnumerator enumerator;
            Kernel.Tag.ITypeString rtag;

            try
            {
                // Names given without '@' are normalised by TagManager.FormatName before parsing.
                if (!tagComposition.StartsWith("@"))
                {
                    // Formatting
                    tagComposition = Kernel.Tag.TagManager.FormatName(tagComposition);
                }

                // Parsing and validation of tags
                enumerator = new Kernel.Tag.VectorGeneralTagEnumerator(tagComposition, null);

                if (enumerator.MoveNext())
                {
                    KeyValuePair<Kernel.Tag.EnumTagStringErrors, string> errors = enumerator.Current.ErrorCode;
                    if (errors.Key == Kernel.Tag.EnumTagStringErrors.NoError
                        && Kernel.Tag.TagManager.TagsMap.ContainsKey(enumerator.Current.MainTag.ToUpper()))
                    {
                        if (Kernel.Tag.TagManager.GetManagerFromTagName(enumerator.Current.MainTag) == null)
                            return;

                        rtag = Kernel.Tag.TagManager.GetRuntimeTagFromTagName(tagComposition);

                        if (rtag != null)
                        {
                            if (Kernel.Tag.TagManager.IsUDT(rtag))
                            {
                                return;
                            }

                            if (Kernel.Tag.TagManager.IsDummyTag(rtag))
                                return;

                            // Any argument that is not a MouseButtonEventArgs is cast to
                            // KeyEventArgs.
                            if (e is MouseButtonEventArgs)
                            {
                                ((MouseButtonEventArgs)e).Handled = true;
                            }
                            else
                            {
                                ((KeyEventArgs)e).Handled = true;
                            }
                        }
                    }
                }

                // Any exception from parsing or lookup is swallowed, and the event is left
                // unhandled.
                enumerator.Dispose();
                enumerator = null;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Marks Ctrl+Tab as handled so later handlers on the route do not act on it.
        /// </summary>
        private void HandleControlKeyDown(object sender, KeyEventArgs e)
        {
            if (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.Tab)
            {
                e.Handled = true;
            }
        }
    }



}
