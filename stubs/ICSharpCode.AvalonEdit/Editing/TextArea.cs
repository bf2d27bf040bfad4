// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Editing): the editing part of the editor. A WPF
// TextBox that shows and edits a TextDocument: typing changes the document, document changes
// show in the box; TextEntering is raised before typed text goes in (a handler that sets Handled
// keeps it out) and TextEntered after; Ctrl+Z and Ctrl+Y go to the document's undo history.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    /// <summary>
    /// AvalonEdit's TextArea is a Control that draws the document through its TextView. This stub
    /// is a WPF TextBox whose own text is kept equal to the document, so TextBox members such as
    /// Text, CaretIndex and Select work here but do not exist on AvalonEdit's TextArea.
    /// </summary>
    public class TextArea : TextBox
    {
        private static readonly ControlTemplate DefaultTemplate = CreateTemplate();

        private TextDocument document;
        private bool updatingBox;
        private bool updatingDocument;
        private TextCompositionEventArgs refusedInput;

        public TextArea()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            IsUndoEnabled = false;
            TextWrapping = TextWrapping.NoWrap;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            Caret = new Caret(this);

            Template = DefaultTemplate;
            ApplyTemplate();
            TextView = GetTemplateChild("PART_TextView") as TextView;

            AddHandler(TextCompositionManager.TextInputEvent, new TextCompositionEventHandler(OnTextInputDone), true);
            Document = new TextDocument();
        }

        /// <summary>
        /// Raised before typed text is put in; setting Handled keeps it out.
        /// </summary>
        public event TextCompositionEventHandler TextEntering;

        /// <summary>
        /// Raised after typed text was put in.
        /// </summary>
        public event TextCompositionEventHandler TextEntered;

        /// <summary>
        /// Raised when another document is set.
        /// </summary>
        public event EventHandler DocumentChanged;

        public Caret Caret { get; }

        public TextView TextView { get; }

        /// <summary>
        /// Document is a plain property here, so it cannot be the target of a binding. In
        /// AvalonEdit it is a dependency property (DocumentProperty).
        /// </summary>
        public TextDocument Document
        {
            get { return document; }
            set
            {
                if (document == value)
                    return;
                if (document != null)
                    document.Changed -= OnDocumentChanged;
                document = value;
                updatingBox = true;
                try
                {
                    base.Text = document == null ? string.Empty : document.Text;
                    CaretIndex = 0;
                }
                finally
                {
                    updatingBox = false;
                }
                if (document != null)
                    document.Changed += OnDocumentChanged;
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Scrolls so that the line of the offset is seen.
        /// </summary>
        internal void BringOffsetIntoView(int offset)
        {
            int line = GetLineIndexFromCharacterIndex(Math.Max(0, Math.Min(offset, base.Text.Length)));
            if (line >= 0)
                ScrollToLine(line);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            if (e.Handled || string.IsNullOrEmpty(e.Text))
                return;
            TextEntering?.Invoke(this, e);
            if (e.Handled)
                refusedInput = e;
        }

        private void OnTextInputDone(object sender, TextCompositionEventArgs e)
        {
            if (ReferenceEquals(e, refusedInput))
            {
                refusedInput = null;
                return;
            }
            if (string.IsNullOrEmpty(e.Text) || IsReadOnly)
                return;
            TextEntered?.Invoke(this, e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Handled || document == null || Keyboard.Modifiers != ModifierKeys.Control)
                return;
            if (e.Key == Key.Z)
            {
                if (!IsReadOnly)
                    document.UndoStack.Undo();
                e.Handled = true;
            }
            else if (e.Key == Key.Y)
            {
                if (!IsReadOnly)
                    document.UndoStack.Redo();
                e.Handled = true;
            }
        }

        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            base.OnSelectionChanged(e);
            Caret.CheckPositionChanged();
        }

        /// <summary>
        /// Takes what was typed into the document: the change the box reports, or, when it reports
        /// several, the one range where the texts differ.
        /// </summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            if (!updatingBox && document != null)
            {
                string boxText = base.Text;
                string documentText = document.Text;
                int offset;
                int removed;
                int added;
                TextChange single = null;
                foreach (TextChange change in e.Changes)
                    single = single == null ? change : null;
                if (e.Changes.Count == 1 && single.Offset + single.RemovedLength <= documentText.Length
                    && single.Offset + single.AddedLength <= boxText.Length
                    && documentText.Length - single.RemovedLength + single.AddedLength == boxText.Length)
                {
                    offset = single.Offset;
                    removed = single.RemovedLength;
                    added = single.AddedLength;
                }
                else
                {
                    int shorter = Math.Min(boxText.Length, documentText.Length);
                    offset = 0;
                    while (offset < shorter && boxText[offset] == documentText[offset])
                        offset++;
                    int suffix = 0;
                    while (suffix < shorter - offset && boxText[boxText.Length - 1 - suffix] == documentText[documentText.Length - 1 - suffix])
                        suffix++;
                    removed = documentText.Length - offset - suffix;
                    added = boxText.Length - offset - suffix;
                }

                updatingDocument = true;
                try
                {
                    document.Replace(offset, removed, boxText.Substring(offset, added));
                }
                finally
                {
                    updatingDocument = false;
                }
            }
            base.OnTextChanged(e);
        }

        /// <summary>
        /// Shows a change made to the document in the box; the caret keeps its place in the text.
        /// </summary>
        private void OnDocumentChanged(object sender, DocumentChangeEventArgs e)
        {
            if (updatingDocument)
                return;
            int caret = CaretIndex;
            updatingBox = true;
            try
            {
                if (e.Offset == 0 && e.RemovalLength == base.Text.Length)
                {
                    base.Text = e.InsertedText;
                }
                else
                {
                    Select(e.Offset, e.RemovalLength);
                    SelectedText = e.InsertedText;
                }
                CaretIndex = Math.Min(e.GetNewOffset(caret), base.Text.Length);
            }
            finally
            {
                updatingBox = false;
            }
            Caret.CheckPositionChanged();
        }

        /// <summary>
        /// Border, then the text view, then the scrolled text of the box.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));

            FrameworkElementFactory view = new FrameworkElementFactory(typeof(TextView), "PART_TextView");
            FrameworkElementFactory host = new FrameworkElementFactory(typeof(ScrollViewer), "PART_ContentHost");
            host.SetValue(FocusableProperty, false);
            host.SetValue(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBindingExtension(HorizontalScrollBarVisibilityProperty));
            host.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBindingExtension(VerticalScrollBarVisibilityProperty));
            view.AppendChild(host);
            border.AppendChild(view);

            ControlTemplate template = new ControlTemplate(typeof(TextArea)) { VisualTree = border };
            template.Seal();
            return template;
        }
    }
}
