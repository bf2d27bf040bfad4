/*
 * Sets up the control's shared metadata cache and declares two small value types for cells
 * addressed by row and column. AlarmCell pairs a row and column position with a string value and
 * compares equal only when all three match. AlarmKey holds the inclusive row and column bounds of
 * a rectangular range, derives row, column and cell counts from them, and hashes over all four
 * bounds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Controls;

namespace TagsEditor.Controls
{
    /// <summary>
    /// Interaction logic for AlarmsObject.xaml
    /// </summary>
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Runs once before the type is first used, so every AlarmsObject instance shares one
        /// cache; the concurrent dictionary lets different threads read and add string-keyed
        /// metadata without extra locking.
        /// </summary>
        static AlarmsObject()
        {
            cache = new ConcurrentDictionary<string, AlarmPropertyMetadata>();
        }

        private struct AlarmCell : IEquatable<AlarmCell>
        {
            private int rowIndex;

            private int columnIndex;

            private string value;

            public AlarmCell(int rowIndex, int columnIndex, string value)
            {
                this.rowIndex = rowIndex;
                this.columnIndex = columnIndex;
                this.value = value;
            }

            public int GetRowIndex()
            {
                return rowIndex;
            }

            /// <summary>
            /// Being a struct, this setter changes only the copy it is called on, not a copy
            /// already stored in a collection.
            /// </summary>
            public void SetRowIndex(int a)
            {
                rowIndex = a;
            }

            public int GetColumnIndex()
            {
                return columnIndex;
            }

            public void SetColumnIndex(int a)
            {
                columnIndex = a;
            }

            public string Value
            {
                get
                {
                    return value;
                }
                // Init-only, so Value can be set by the constructor or an object initializer but
                // not changed later, unlike the row and column.
                init
                {
                    this.value = value;
                }
            }

            /// <summary>
            /// Produces text such as "AlarmCell { RowIndex = 1, ColumnIndex = 2, Value = On }"; a
            /// null Value appends nothing after "Value = ".
            /// </summary>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("AlarmCell");
                stringBuilder.Append(" { ");
                if (AppendMembers(stringBuilder))
                {
                    stringBuilder.Append(' ');
                }

                stringBuilder.Append('}');
                return stringBuilder.ToString();
            }

            private bool AppendMembers(StringBuilder sb)
            {
                sb.Append("RowIndex = ");
                sb.Append(GetRowIndex().ToString());
                sb.Append(", ColumnIndex = ");
                sb.Append(GetColumnIndex().ToString());
                sb.Append(", Value = ");
                sb.Append((object)Value);
                return true;
            }

            public static bool operator !=(AlarmCell left, AlarmCell right)
            {
                return !(left == right);
            }

            public static bool operator ==(AlarmCell left, AlarmCell right)
            {
                return left.Equals(right);
            }

            public override int GetHashCode()
            {
                // Multiply-and-add with a fixed constant makes field order matter, so swapping row
                // and column usually gives a different hash; overflow wraps in the default
                // unchecked context, and a null value contributes zero.
                return (EqualityComparer<int>.Default.GetHashCode(rowIndex) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(columnIndex)) * -1521134295 + EqualityComparer<string>.Default.GetHashCode(value);
            }

            public override bool Equals(object? obj)
            {
                return obj is AlarmCell alarmCell && Equals(alarmCell);
            }

            /// <summary>
            /// Uses the default string comparer, so values match ordinally and two null values
            /// count as equal.
            /// </summary>
            public bool Equals(AlarmCell other)
            {
                return EqualityComparer<int>.Default.Equals(rowIndex, other.rowIndex)
                    && EqualityComparer<int>.Default.Equals(columnIndex, other.columnIndex)
                    && EqualityComparer<string>.Default.Equals(value, other.value);
            }

            /// <summary>
            /// Lets callers unpack a cell with syntax such as var (row, column, text) = cell.
            /// </summary>
            public void Deconstruct(out int rowIndex, out int columnIndex, out string value)
            {
                rowIndex = GetRowIndex();
                columnIndex = GetColumnIndex();
                value = Value;
            }
        }

        private partial struct AlarmKey : IEquatable<AlarmKey>
        {
            /// <summary>
            /// The constructor fills these four fields in order with minRow, maxRow, minColumn and
            /// maxColumn, and the Get/Set pairs below map to them in that order.
            /// </summary>
            private int FirstValue;

            private int SecondValue;

            private int ThirdValue;

            private int FourthValue;

            public AlarmKey(int minRow, int maxRow, int minColumn, int maxColumn)
            {
                FirstValue = minRow;
                SecondValue = maxRow;
                ThirdValue = minColumn;
                FourthValue = maxColumn;
            }

            public int GetMinRow()
            {
                return FirstValue;
            }

            public void SetMinRow(int a)
            {
                FirstValue = a;
            }

            public int GetMaxRow()
            {
                return SecondValue;
            }

            public void SetMaxRow(int a)
            {
                SecondValue = a;
            }

            public int GetMinColumn()
            {
                return ThirdValue;
            }

            public void SetMinColumn(int a)
            {
                ThirdValue = a;
            }

            public int GetMaxColumn()
            {
                return FourthValue;
            }

            public void SetMaxColumn(int a)
            {
                FourthValue = a;
            }

            /// <summary>
            /// Bounds are inclusive: rows 2 to 4 give 4 - 2 + 1 = 3 rows, and with columns 1 to 3
            /// CellCount is 9, so HasCellCount(9) is true. If the minimum exceeds the maximum the
            /// count is zero or negative, for example rows 5 to 3 give -1.
            /// </summary>
            public int RowCount()
            {
                return GetMaxRow() - GetMinRow() + 1;
            }

            public int ColumnCount()
            {
                return GetMaxColumn() - GetMinColumn() + 1;
            }

            public int CellCount()
            {
                return RowCount() * ColumnCount();
            }

            public bool HasCellCount(int fieldCount)
            {
                return CellCount() == fieldCount;
            }

            /// <summary>
            /// True when the range spans a single row or a single column, with rows checked first:
            /// a 1-by-5 range and a 5-by-1 range both return true, while a 2-by-2 range returns
            /// false.
            /// </summary>
            public bool IsSingleCell()
            {
                if (GetMinRow() == GetMaxRow())
                {
                    return true;
                }

                return GetMinColumn() == GetMaxColumn();
            }

            /// <summary>
            /// Prints under the label "FieldSelectionBounds" and adds the derived counts, for
            /// example rows 2 to 4 and columns 1 to 3 print RowCount = 3, ColumnCount = 3,
            /// FieldCount = 9.
            /// </summary>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("FieldSelectionBounds");
                stringBuilder.Append(" { ");
                if (AppendBounds(stringBuilder))
                {
                    stringBuilder.Append(' ');
                }

                stringBuilder.Append('}');
                return stringBuilder.ToString();
            }

            private bool AppendBounds(StringBuilder sb)
            {
                sb.Append("MinRow = ");
                sb.Append(GetMinRow().ToString());
                sb.Append(", MaxRow = ");
                sb.Append(GetMaxRow().ToString());
                sb.Append(", MinColumn = ");
                sb.Append(GetMinColumn().ToString());
                sb.Append(", MaxColumn = ");
                sb.Append(GetMaxColumn().ToString());
                sb.Append(", RowCount = ");
                sb.Append(RowCount().ToString());
                sb.Append(", ColumnCount = ");
                sb.Append(ColumnCount().ToString());
                sb.Append(", FieldCount = ");
                sb.Append(CellCount().ToString());
                return true;
            }

            public static bool operator !=(AlarmKey left, AlarmKey right)
            {
                return !(left == right);
            }

            public static bool operator ==(AlarmKey left, AlarmKey right)
            {
                return left.Equals(right);
            }

            public override int GetHashCode()
            {
                // Combines the four bounds in constructor order with the same constant as
                // AlarmCell, so ranges that differ only by swapped bounds usually hash
                // differently.
                return ((EqualityComparer<int>.Default.GetHashCode(FirstValue) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(SecondValue)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(ThirdValue)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(FourthValue);
            }
        }
    }
}
