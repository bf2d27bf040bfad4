// Stands in for AvalonEdit (ICSharpCode.AvalonEdit): the text editor control. It holds a
// TextArea (the editing box over a TextDocument) and, when ShowLineNumbers is set, a line-number
// margin. The syntax definition is kept but the text is shown plain.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Editing;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : Control
    {
        public static readonly DependencyProperty SyntaxHighlightingProperty = DependencyProperty.Register(
            "SyntaxHighlighting", typeof(IHighlightingDefinition), typeof(TextEditor));

        public static readonly DependencyProperty ShowLineNumbersProperty = DependencyProperty.Register(
            "ShowLineNumbers", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).lineNumbers.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed));

        public static readonly DependencyProperty WordWrapProperty = DependencyProperty.Register(
            "WordWrap", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.TextWrapping = (bool)e.NewValue ? TextWrapping.Wrap : TextWrapping.NoWrap));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(TextEditor),
            new FrameworkPropertyMetadata(false, (d, e) => ((TextEditor)d).TextArea.IsReadOnly = (bool)e.NewValue));

        private readonly DockPanel root;
        private readonly LineNumberMargin lineNumbers;
        private TextDocument document;

        public TextEditor()
        {
            TextArea = new TextArea();
            lineNumbers = new LineNumberMargin { TextArea = TextArea, Visibility = Visibility.Collapsed };
            DockPanel.SetDock(lineNumbers, Dock.Left);
            root = new DockPanel();
            root.Children.Add(lineNumbers);
            root.Children.Add(TextArea);
            // The tree is built in code and the control has no template here; AvalonEdit's
            // TextEditor takes its look, a scroll viewer round the text area, from its control
            // template.
            AddVisualChild(root);
            AddLogicalChild(root);

            IsTabStop = false;
            TextArea.DocumentChanged += (s, e) => AttachDocument(TextArea.Document);
            AttachDocument(TextArea.Document);
        }

        /// <summary>
        /// Raised after each change of the text.
        /// </summary>
        public event EventHandler TextChanged;

        public TextArea TextArea { get; }

        /// <summary>
        /// A plain property here; in AvalonEdit Document is a dependency property, so it can be
        /// bound.
        /// </summary>
        public TextDocument Document
        {
            get { return TextArea.Document; }
            set { TextArea.Document = value; }
        }

        /// <summary>
        /// The whole text. Setting it puts the caret at the start and forgets the undo history.
        /// </summary>
        public string Text
        {
            get { return document == null ? string.Empty : document.Text; }
            set
            {
                // With no document, one is made here; AvalonEdit throws instead.
                if (document == null)
                    Document = new TextDocument();
                document.Text = value ?? string.Empty;
                CaretOffset = 0;
                document.UndoStack.ClearAll();
            }
        }

        public IHighlightingDefinition SyntaxHighlighting
        {
            get { return (IHighlightingDefinition)GetValue(SyntaxHighlightingProperty); }
            set { SetValue(SyntaxHighlightingProperty, value); }
        }

        public bool ShowLineNumbers
        {
            get { return (bool)GetValue(ShowLineNumbersProperty); }
            set { SetValue(ShowLineNumbersProperty, value); }
        }

        public bool WordWrap
        {
            get { return (bool)GetValue(WordWrapProperty); }
            set { SetValue(WordWrapProperty, value); }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public int CaretOffset
        {
            get { return TextArea.Caret.Offset; }
            set { TextArea.Caret.Offset = value; }
        }

        public int SelectionStart
        {
            get { return TextArea.SelectionStart; }
            set { TextArea.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return TextArea.SelectionLength; }
            set { TextArea.SelectionLength = value; }
        }

        public string SelectedText
        {
            get { return TextArea.SelectedText; }
            set { TextArea.SelectedText = value; }
        }

        public int LineCount
        {
            get { return document == null ? 0 : document.LineCount; }
        }

        public bool CanUndo
        {
            get { return document != null && document.UndoStack.CanUndo; }
        }

        public bool CanRedo
        {
            get { return document != null && document.UndoStack.CanRedo; }
        }

        public bool Undo()
        {
            return document != null && document.UndoStack.Undo();
        }

        public bool Redo()
        {
            return document != null && document.UndoStack.Redo();
        }

        public void Copy()
        {
            TextArea.Copy();
        }

        public void Cut()
        {
            TextArea.Cut();
        }

        public void Paste()
        {
            TextArea.Paste();
        }

        public void Select(int start, int length)
        {
            TextArea.Select(start, length);
        }

        /// <summary>
        /// Scrolls so that the line (counted from 1) is seen.
        /// </summary>
        public void ScrollToLine(int line)
        {
            if (document == null || line < 1 || line > document.LineCount)
                return;
            TextArea.BringOffsetIntoView(document.GetLineByNumber(line).Offset);
        }

        /// <summary>
        /// The text position under a point given relative to the editor, or null where there is
        /// no text.
        /// </summary>
        public TextViewPosition? GetPositionFromPoint(Point point)
        {
            if (document == null)
                return null;
            Point inArea = TranslatePoint(point, TextArea);
            int offset = TextArea.GetCharacterIndexFromPoint(inArea, false);
            if (offset < 0)
                return null;
            return new TextViewPosition(document.GetLocation(Math.Min(offset, document.TextLength)));
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index != 0)
                throw new ArgumentOutOfRangeException(nameof(index));
            return root;
        }

        protected override IEnumerator LogicalChildren
        {
            get { return new object[] { root }.GetEnumerator(); }
        }

        protected override Size MeasureOverride(Size constraint)
        {
            root.Measure(constraint);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            root.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Focus given to the editor goes on to its text area.
            if (e.NewFocus == this)
                TextArea.Focus();
        }

        private void AttachDocument(TextDocument newDocument)
        {
            if (document != null)
                document.TextChanged -= OnDocumentTextChanged;
            document = newDocument;
            if (document != null)
                document.TextChanged += OnDocumentTextChanged;
        }

        private void OnDocumentTextChanged(object sender, EventArgs e)
        {
            TextChanged?.Invoke(this, e);
        }
    }
}
