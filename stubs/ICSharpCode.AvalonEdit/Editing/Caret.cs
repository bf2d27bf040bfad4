// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Editing): the caret of a text area, as offset
// or as line and column.
using System;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Editing
{
    public sealed class Caret
    {
        private readonly TextArea textArea;
        private int lastOffset;

        internal Caret(TextArea textArea)
        {
            this.textArea = textArea;
        }

        /// <summary>
        /// Raised when the caret moves, with the caret as sender.
        /// </summary>
        public event EventHandler PositionChanged;

        public int Offset
        {
            get { return textArea.CaretIndex; }
            set
            {
                int length = textArea.Document.TextLength;
                textArea.CaretIndex = Math.Max(0, Math.Min(value, length));
            }
        }

        public int Line
        {
            get { return Location.Line; }
        }

        public int Column
        {
            get { return Location.Column; }
        }

        public TextLocation Location
        {
            get { return textArea.Document.GetLocation(Math.Min(Offset, textArea.Document.TextLength)); }
            set { Offset = textArea.Document.GetOffset(value); }
        }

        public TextViewPosition Position
        {
            get { return new TextViewPosition(Location); }
            set { Offset = textArea.Document.GetOffset(value.Line, value.Column); }
        }

        /// <summary>
        /// Scrolls the text area so that the caret's line is seen.
        /// </summary>
        public void BringCaretToView()
        {
            textArea.BringOffsetIntoView(Offset);
        }

        internal void CheckPositionChanged()
        {
            int offset = Offset;
            if (offset == lastOffset)
                return;
            lastOffset = offset;
            PositionChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
