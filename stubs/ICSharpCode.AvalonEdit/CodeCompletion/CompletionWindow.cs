// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.CodeCompletion): the completion window shown
// under the caret of a text area. While it is open, Up, Down, Page Up and Page Down move through
// the list, Enter and Tab insert the selected entry, Escape closes; typing selects the first entry
// that starts with the text typed since it opened. It closes when the caret leaves that text or
// the text area loses the focus.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;

namespace ICSharpCode.AvalonEdit.CodeCompletion
{
    public class CompletionWindow : Window
    {
        private readonly TextDocument document;
        private bool closed;

        public CompletionWindow(TextArea textArea)
        {
            TextArea = textArea ?? throw new ArgumentNullException(nameof(textArea));
            document = textArea.Document;
            StartOffset = EndOffset = textArea.Caret.Offset;

            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            ShowActivated = false;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Width = 175;
            MaxHeight = 300;
            Window owner = GetWindow(textArea);
            if (owner != null && owner != this)
                Owner = owner;

            CompletionList = new CompletionList();
            Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = CompletionList };

            CompletionList.InsertionRequested += OnInsertionRequested;
            CompletionList.ListBox.MouseDoubleClick += OnListDoubleClick;
            textArea.PreviewKeyDown += OnTextAreaPreviewKeyDown;
            textArea.Caret.PositionChanged += OnCaretPositionChanged;
            textArea.LostKeyboardFocus += OnTextAreaLostKeyboardFocus;
            document.Changed += OnDocumentChanged;
        }

        public TextArea TextArea { get; }

        public CompletionList CompletionList { get; }

        /// <summary>
        /// Where the text that the chosen entry completes starts.
        /// </summary>
        public int StartOffset { get; set; }

        /// <summary>
        /// Where the text that the chosen entry completes ends; it follows what is typed.
        /// </summary>
        public int EndOffset { get; set; }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            PlaceUnderCaret();
        }

        protected override void OnClosed(EventArgs e)
        {
            closed = true;
            base.OnClosed(e);
            CompletionList.InsertionRequested -= OnInsertionRequested;
            CompletionList.ListBox.MouseDoubleClick -= OnListDoubleClick;
            TextArea.PreviewKeyDown -= OnTextAreaPreviewKeyDown;
            TextArea.Caret.PositionChanged -= OnCaretPositionChanged;
            TextArea.LostKeyboardFocus -= OnTextAreaLostKeyboardFocus;
            document.Changed -= OnDocumentChanged;
        }

        /// <summary>
        /// Puts the window under the start of the completed text, in screen units.
        /// </summary>
        private void PlaceUnderCaret()
        {
            PresentationSource source = PresentationSource.FromVisual(TextArea);
            if (source == null || source.CompositionTarget == null)
                return;
            Rect rect = TextArea.GetRectFromCharacterIndex(Math.Min(StartOffset, document.TextLength));
            Point bottomLeft = rect.IsEmpty ? new Point(0, TextArea.ActualHeight) : rect.BottomLeft;
            Point screen = source.CompositionTarget.TransformFromDevice.Transform(TextArea.PointToScreen(bottomLeft));
            Left = screen.X;
            Top = screen.Y;
        }

        private void OnInsertionRequested(object sender, EventArgs e)
        {
            if (closed)
                return;
            Close();
            ICompletionData item = CompletionList.SelectedItem;
            if (item != null)
                item.Complete(TextArea, new TextSegment(StartOffset, Math.Max(0, EndOffset - StartOffset)), e);
        }

        private void OnListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CompletionList.SelectedItem == null)
                return;
            CompletionList.RequestInsertion(e);
            TextArea.Focus();
        }

        private void OnTextAreaPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    if (!closed)
                        Close();
                    e.Handled = true;
                    break;
                case Key.Down:
                    CompletionList.MoveSelection(1);
                    e.Handled = true;
                    break;
                case Key.Up:
                    CompletionList.MoveSelection(-1);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    CompletionList.MoveSelection(8);
                    e.Handled = true;
                    break;
                case Key.PageUp:
                    CompletionList.MoveSelection(-8);
                    e.Handled = true;
                    break;
                case Key.Enter:
                case Key.Tab:
                    CompletionList.RequestInsertion(e);
                    e.Handled = true;
                    break;
            }
        }

        private void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            if (e.Offset < StartOffset)
                StartOffset = e.GetNewOffset(StartOffset);
            if (e.Offset <= EndOffset)
                EndOffset = Math.Max(StartOffset, e.GetNewOffset(EndOffset));
        }

        private void OnCaretPositionChanged(object sender, EventArgs e)
        {
            // The caret may move before the text change that moved it is seen here, so the check
            // waits until both are done.
            if (!closed)
                Dispatcher.BeginInvoke(new Action(CheckCaret), DispatcherPriority.Background);
        }

        private void CheckCaret()
        {
            if (closed)
                return;
            int caret = TextArea.Caret.Offset;
            if (caret < StartOffset || caret > EndOffset)
            {
                Close();
                return;
            }
            CompletionList.SelectItem(document.GetText(StartOffset, caret - StartOffset));
        }

        private void OnTextAreaLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (closed)
                return;
            // Focus that goes into this window (a click on the list) keeps it open.
            if (e.NewFocus is DependencyObject target && (target == this || IsAncestorOf(target)))
                return;
            Close();
        }
    }
}
