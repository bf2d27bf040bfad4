// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): the text of an editor, with its
// lines, offsets and locations, changes and undo history.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace ICSharpCode.AvalonEdit.Document
{
    /// <summary>
    /// Any thread may call this document. AvalonEdit's TextDocument belongs to the thread that
    /// created it and throws InvalidOperationException when another thread uses it.
    /// </summary>
    public sealed class TextDocument
    {
        private readonly StringBuilder text = new StringBuilder();
        private List<DocumentLine> lines;

        public TextDocument()
        {
            UndoStack = new UndoStack();
            UndoStack.Attach(this);
        }

        public TextDocument(string initialText) : this()
        {
            text.Append(initialText ?? string.Empty);
        }

        /// <summary>
        /// Raised after each change, with what was replaced.
        /// </summary>
        public event EventHandler<DocumentChangeEventArgs> Changed;

        public event EventHandler TextChanged;

        public UndoStack UndoStack { get; }

        /// <summary>
        /// The whole text; setting it replaces all of it in one change.
        /// </summary>
        public string Text
        {
            get { return text.ToString(); }
            set { Replace(0, text.Length, value ?? string.Empty); }
        }

        public int TextLength
        {
            get { return text.Length; }
        }

        /// <summary>
        /// The lines, the first at index 0. A text always has at least one (maybe empty) line.
        /// </summary>
        public IList<DocumentLine> Lines
        {
            get { return new ReadOnlyCollection<DocumentLine>(GetLines()); }
        }

        public int LineCount
        {
            get { return GetLines().Count; }
        }

        public char GetCharAt(int offset)
        {
            return text[offset];
        }

        public string GetText(int offset, int length)
        {
            CheckRange(offset, length);
            return text.ToString(offset, length);
        }

        public string GetText(ISegment segment)
        {
            if (segment == null)
                throw new ArgumentNullException(nameof(segment));
            return GetText(segment.Offset, segment.Length);
        }

        /// <summary>
        /// The line with the given number, counted from 1.
        /// </summary>
        public DocumentLine GetLineByNumber(int number)
        {
            List<DocumentLine> all = GetLines();
            if (number < 1 || number > all.Count)
                throw new ArgumentOutOfRangeException(nameof(number), number, "Value must be between 1 and " + all.Count);
            return all[number - 1];
        }

        /// <summary>
        /// The line that holds the offset; an offset in a line break belongs to the line it ends.
        /// </summary>
        public DocumentLine GetLineByOffset(int offset)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "Value must be between 0 and " + text.Length);
            List<DocumentLine> all = GetLines();
            int low = 0;
            int high = all.Count - 1;
            while (low < high)
            {
                int middle = (low + high + 1) / 2;
                if (all[middle].Offset <= offset)
                    low = middle;
                else
                    high = middle - 1;
            }
            return all[low];
        }

        public int GetOffset(int line, int column)
        {
            DocumentLine documentLine = GetLineByNumber(line);
            if (column <= 0)
                return documentLine.Offset;
            if (column > documentLine.Length)
                return documentLine.EndOffset;
            return documentLine.Offset + column - 1;
        }

        public int GetOffset(TextLocation location)
        {
            return GetOffset(location.Line, location.Column);
        }

        public TextLocation GetLocation(int offset)
        {
            DocumentLine line = GetLineByOffset(offset);
            return new TextLocation(line.LineNumber, offset - line.Offset + 1);
        }

        public void Insert(int offset, string insertedText)
        {
            Replace(offset, 0, insertedText);
        }

        public void Remove(int offset, int length)
        {
            Replace(offset, length, string.Empty);
        }

        public void Replace(int offset, int length, string newText)
        {
            CheckRange(offset, length);
            newText = newText ?? string.Empty;
            string removed = text.ToString(offset, length);
            if (removed.Length == 0 && newText.Length == 0)
                return;

            text.Remove(offset, length);
            text.Insert(offset, newText);
            // After each change, the next read of the lines builds new DocumentLine objects, so a
            // line taken before a change is not the one returned after it. AvalonEdit instead
            // keeps its line objects and updates them as the text changes.
            lines = null;

            // Only Changed and TextChanged are raised, after the text is altered. AvalonEdit also
            // raises a Changing event before the change is made.
            DocumentChangeEventArgs change = new DocumentChangeEventArgs(offset, removed, newText);
            UndoStack.Push(change);
            Changed?.Invoke(this, change);
            TextChanged?.Invoke(this, EventArgs.Empty);
        }

        private void CheckRange(int offset, int length)
        {
            if (offset < 0 || offset > text.Length)
                throw new ArgumentOutOfRangeException(nameof(offset), offset, "Value must be between 0 and " + text.Length);
            if (length < 0 || offset + length > text.Length)
                throw new ArgumentOutOfRangeException(nameof(length), length, "Value must be between 0 and " + (text.Length - offset));
        }

        /// <summary>
        /// Splits the text at "\r\n", "\r" and "\n", once after each change.
        /// </summary>
        private List<DocumentLine> GetLines()
        {
            if (lines != null)
                return lines;

            List<DocumentLine> result = new List<DocumentLine>();
            int start = 0;
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (c == '\r' || c == '\n')
                {
                    int delimiter = c == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
                    result.Add(new DocumentLine(this, result.Count + 1, start, i - start, delimiter));
                    i += delimiter;
                    start = i;
                }
                else
                {
                    i++;
                }
            }
            result.Add(new DocumentLine(this, result.Count + 1, start, text.Length - start, 0));
            lines = result;
            return lines;
        }
    }
}
