// Stands in for AvalonEdit (ICSharpCode.AvalonEdit): a caret position, as line and column counted
// from 1.
using System;
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit
{
    public struct TextViewPosition : IEquatable<TextViewPosition>
    {
        public TextViewPosition(int line, int column)
        {
            Line = line;
            Column = column;
            // Set to the column less one here; AvalonEdit's constructors without a visual column
            // give -1, meaning not yet computed.
            VisualColumn = column - 1;
            IsAtEndOfLine = false;
        }

        public TextViewPosition(TextLocation location) : this(location.Line, location.Column)
        {
        }

        public int Line { get; set; }

        public int Column { get; set; }

        /// <summary>
        /// The column on screen, counted from 0; the editor shows every character in one column.
        /// </summary>
        public int VisualColumn { get; set; }

        public bool IsAtEndOfLine { get; set; }

        public TextLocation Location
        {
            get { return new TextLocation(Line, Column); }
            set
            {
                Line = value.Line;
                Column = value.Column;
                // AvalonEdit's setter leaves VisualColumn as it was.
                VisualColumn = value.Column - 1;
            }
        }

        public bool Equals(TextViewPosition other)
        {
            return Line == other.Line && Column == other.Column && VisualColumn == other.VisualColumn && IsAtEndOfLine == other.IsAtEndOfLine;
        }

        public override bool Equals(object obj)
        {
            return obj is TextViewPosition other && Equals(other);
        }

        public override int GetHashCode()
        {
            return unchecked(Line * 397 ^ Column);
        }

        public static bool operator ==(TextViewPosition left, TextViewPosition right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TextViewPosition left, TextViewPosition right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return "[TextViewPosition Line=" + Line + " Column=" + Column + " VisualColumn=" + VisualColumn + "]";
        }
    }
}
