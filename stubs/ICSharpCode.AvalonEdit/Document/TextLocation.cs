// Stands in for AvalonEdit (ICSharpCode.AvalonEdit.Document): a line and column in a document,
// both counted from 1.
using System;
using System.Globalization;

namespace ICSharpCode.AvalonEdit.Document
{
    public struct TextLocation : IEquatable<TextLocation>, IComparable<TextLocation>
    {
        public static readonly TextLocation Empty = new TextLocation(0, 0);

        public TextLocation(int line, int column)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; }

        public int Column { get; }

        public bool IsEmpty
        {
            get { return Line <= 0 && Column <= 0; }
        }

        public bool Equals(TextLocation other)
        {
            return Line == other.Line && Column == other.Column;
        }

        public override bool Equals(object obj)
        {
            return obj is TextLocation other && Equals(other);
        }

        public override int GetHashCode()
        {
            return unchecked(Line * 397 ^ Column);
        }

        public int CompareTo(TextLocation other)
        {
            return Line != other.Line ? Line.CompareTo(other.Line) : Column.CompareTo(other.Column);
        }

        /// <summary>
        /// Only == and != are defined here. AvalonEdit's TextLocation also has &lt;, &gt;, &lt;=
        /// and &gt;=, so code here must call CompareTo to order locations.
        /// </summary>
        public static bool operator ==(TextLocation left, TextLocation right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(TextLocation left, TextLocation right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "(Line {0} Col {1})", Line, Column);
        }
    }
}
