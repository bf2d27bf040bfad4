/*
 * Lets the user edit an alarm notification's subject and body, with autocompletion in the body
 * editor that is started by '#'. The constructor fills both editors from the item and hooks
 * handlers onto the body's text area. Typing takes the text from the last '#' before the caret up
 * to the caret, asks TextEditorAutoCompleteHelper for candidates, stores that fragment and its
 * offset on MyCompletionData, and opens a CompletionWindow. Key releases rerun the lookup after
 * Backspace or Delete, and close the popup when the caret moves or certain keys are released. OK
 * copies the edited values into Subject and Body for the caller.
 */
using System;
using System.Windows;
using System.Windows.Input;
using WPFHelpers;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.CodeCompletion;
using ICSharpCode.AvalonEdit.Editing;
using Kernel.Helpers;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace TagsGroupEditor.Dialogs
{
    public partial class MessageDlg : Window, ITextEditor
    {
        /// <summary>
        /// Set only by OK; the caller reads it after the dialog returns true.
        /// </summary>
        public string Subject;

        public string Body;

        /// <summary>
        /// The completion popup now open, or null; it is replaced when a new lookup finds
        /// candidates and cleared by its Closed handler.
        /// </summary>
        private CompletionWindow _autoCompleteWindow;

        /// <summary>
        /// Caret offset recorded when the popup opened; on a key release the popup closes once the
        /// caret is anywhere else. Reset to 0 when the popup closes.
        /// </summary>
        private int _oldCaretOffset = 0;

        /// <summary>
        /// After a lookup that finds a '#', the offset of that '#', which is where the fragment
        /// being completed starts.
        /// </summary>
        private int _oldCaretOffsetCompletion = 0;

        /// <summary>
        /// During a lookup this holds the fragment from '#' to the caret; at other times it holds
        /// the whole document text or the value passed to the completion callback.
        /// </summary>
        private string _currentText;

        private string _oldText;

        public string CurrentText
        {
            get
            {
                return _currentText;
            }
            set
            {
                _currentText = value;
            }
        }

        public string OldText
        {
            get
            {
                return _oldText;
            }
            set
            {
                _oldText = value;
            }
        }

        /// <summary>
        /// Callback registered with MyCompletionData in the constructor; it stores whatever string
        /// it is given as the current text.
        /// </summary>
        void CompleteMyCompletionData(string value)
        {
            _currentText = value;
        }

        public MessageDlg(AlarmNotificationItem item)
        {
            InitializeComponent();
            _currentText = "";
            _oldText = "";
            ConfigurationHelper.SetWindowImage(this, "TagsGroupEditor");
            this.tbSubject.Valor = item.Subject;
            this.tbBody.Text = item.Body;

            MyCompletionData.RegisterOnCompleteMyCompletionDataEvent(CompleteMyCompletionData);
            this.tbBody.TextArea.TextEntered += OnTextAreaTextEntered;
            // Key handling is attached to KeyUp, so it sees the caret and document after the key
            // has taken effect.
            this.tbBody.TextArea.KeyUp += OnTextAreaKeyDown;
        }

        void OnTextAreaTextEntered(object sender, TextCompositionEventArgs e)
        {
            TextArea dependencyObject = sender as TextArea;

            // When autocompletion is disabled, nothing is recorded and no popup opens.
            if (!Constants.CanUseAutocomplete)
                return;

            _oldCaretOffsetCompletion = dependencyObject.Caret.Offset;

            _currentText = dependencyObject.Document.Text;

            // Example: for the text "Alarm #Ta" with the caret at 9, aux is "Alarm #Ta", pos is 6,
            // and the fragment becomes "#Ta" with offset 6.
            string aux = _currentText.Substring(0, _oldCaretOffsetCompletion);
            int pos = aux.LastIndexOf('#');

            // With no '#' before the caret, no lookup runs and any open popup is left as it is.
            if (pos >= 0)
            {
                _oldCaretOffsetCompletion = pos;

                _currentText = aux.Substring(pos);

                ObservableCollection<ICompletionData> names = TextEditorAutoCompleteHelper.getCandidatesAlarmNotification(_currentText);

                int caretOffset = dependencyObject.Caret.Offset;
                // Clears any selection, then puts the caret back where it was.
                tbBody.Select(0, 0);
                dependencyObject.Caret.Offset = caretOffset;

                // Stored before the candidates are checked, so these values are updated even when
                // no popup opens.
                MyCompletionData.CurrentString = _currentText;
                MyCompletionData.CurrentStringOffset = _oldCaretOffsetCompletion;

                MyCompletionData.ObjectInstance = this;

                if (names != null)
                {
                    if (names.Count > 0)
                    {
                        if (_autoCompleteWindow != null)
                        {
                            // Any earlier popup is closed first, so only one popup is tracked at a
                            // time.
                            _autoCompleteWindow.Close();
                        }

                        _autoCompleteWindow = new CompletionWindow(dependencyObject);

                        _autoCompleteWindow.Width = 250;
                        _autoCompleteWindow.MaxWidth = 500;

                        LocationChanged += OnLocationChanged;

                        foreach (MyCompletionData data in names)
                        {
                            _autoCompleteWindow.CompletionList.CompletionData.Add(data);
                        }

                        if (_autoCompleteWindow.CompletionList.ListBox != null &&
                            _autoCompleteWindow.CompletionList.ListBox.Items.Count > 0)
                        {
                            _autoCompleteWindow.CompletionList.SelectedItem = _autoCompleteWindow.CompletionList.ListBox.Items[0] as ICompletionData;
                        }

                        _autoCompleteWindow.CompletionList.ListBox.PreviewMouseUp += OnListDoubleClick;

                        _autoCompleteWindow.Show();
                        // Captured so the Closed handler clears state only if this popup is still
                        // the current one. Without this check, closing an older popup after a
                        // newer one replaced it would null the newer one.
                        CompletionWindow shownWindow = _autoCompleteWindow;
                        _autoCompleteWindow.Closed += delegate
                        {
                            if (_autoCompleteWindow == shownWindow)
                            {
                                _autoCompleteWindow = null;
                                _oldCaretOffset = 0;
                            }
                        };

                        _oldCaretOffset = caretOffset;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on PreviewMouseUp, so releasing the mouse over an item's text inserts that item;
        /// releases over other parts of the list are ignored.
        /// </summary>
        void OnListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (_autoCompleteWindow != null)
            {
                if (e.MouseDevice.DirectlyOver is TextBlock)
                {
                    _autoCompleteWindow.CompletionList.RequestInsertion(e);
                }
            }
        }

        /// <summary>
        /// Closes the popup whenever the dialog window moves.
        /// </summary>
        void OnLocationChanged(object sender, EventArgs e)
        {
            if (_autoCompleteWindow != null)
            {
                _autoCompleteWindow.Close();
            }
        }

        void OnTextAreaKeyDown(object sender, KeyEventArgs e)
        {
            TextArea dependencyObject = sender as TextArea;

            if (e.Key == System.Windows.Input.Key.Back ||
                e.Key == System.Windows.Input.Key.Delete)
            {
                // Reruns the lookup with null event args, which OnTextAreaTextEntered never reads.
                // It is skipped when the document is empty.
                if (dependencyObject.Document.Text.Length > 0)
                {
                    OnTextAreaTextEntered(sender, null);
                }
            }

            if ((e.Key == System.Windows.Input.Key.V || e.Key == System.Windows.Input.Key.X) &&
                System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
            {
                // After a paste or cut with Ctrl, refreshes the cached text from the document.
                _currentText = dependencyObject.Document.Text;
            }

            if (_autoCompleteWindow != null)
            {
                // Moving the caret away from where the popup opened ends the completion.
                if (dependencyObject.Caret.Offset != _oldCaretOffset)
                {
                    _autoCompleteWindow.Close();
                }
            }

            // Releasing a dead key, a quote, an open bracket, or Shift+6 also closes the popup.
            if (e.Key == System.Windows.Input.Key.DeadCharProcessed ||
                e.Key == System.Windows.Input.Key.OemQuotes ||
                e.Key == System.Windows.Input.Key.OemOpenBrackets ||
                (e.Key == System.Windows.Input.Key.D6 &&
                 System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Shift))
            {
                if (_autoCompleteWindow != null)
                {
                    _autoCompleteWindow.Close();
                }
            }
        }

        void OnOKClicked(object sender, RoutedEventArgs e)
        {
            // Copies the edited values out before DialogResult closes the dialog.
            Subject = this.tbSubject.Valor;
            Body = this.tbBody.Text;
            DialogResult = true;
        }

        void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            // Subject and Body stay unset on cancel.
            DialogResult = false;
        }
    }
}
