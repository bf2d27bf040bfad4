/*
 * Nested helpers for AlarmsObject: a four-value key struct compared by value and split into row
 * and column bounds, a record pairing a TagAlarmItem property with its attribute, a comparer that
 * orders cells by column index, and small predicate classes. Each predicate class holds one public
 * field that the caller must set before calling its match method.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using ConfigSuite.AttributeHelper;

namespace TagsEditor.Controls
{
    public partial class AlarmsObject : UserControl, INotifyPropertyChanged
    {
        public delegate void UndoRedoPasteHandler(bool isStarting);

        private partial struct AlarmKey : IEquatable<AlarmKey>
        {
            /// <summary>
            /// Returns false for null or for any object that is not an AlarmKey; otherwise uses the
            /// typed overload.
            /// </summary>
            public override bool Equals(object? obj)
            {
                return obj is AlarmKey other && Equals(other);
            }

            public bool Equals(AlarmKey other)
            {
                return FirstValue == other.FirstValue
                    && SecondValue == other.SecondValue
                    && ThirdValue == other.ThirdValue
                    && FourthValue == other.FourthValue;
            }

            /// <summary>
            /// Supports var (minRow, maxRow, minColumn, maxColumn) = key; each part comes from its
            /// getter method rather than straight from the four stored values.
            /// </summary>
            public void Deconstruct(out int minRow, out int maxRow, out int minColumn, out int maxColumn)
            {
                minRow = GetMinRow();
                maxRow = GetMaxRow();
                minColumn = GetMinColumn();
                maxColumn = GetMaxColumn();
            }
        }

        /// <summary>
        /// PropertyAttribute is null when the property has no AlarmPropertyAttribute.
        /// </summary>
        private record AlarmPropertyMetadata(PropertyInfo PropertyInfo, AlarmPropertyAttribute PropertyAttribute);

        [Serializable]
        private sealed class AlarmSortComparer
        {
            public static readonly AlarmSortComparer Instance;
            public static Comparison<AlarmCell> SortComparison;

            static AlarmSortComparer()
            {
                Instance = new AlarmSortComparer();
            }

            /// <summary>
            /// Orders by ascending column index only, so two cells in the same column compare as
            /// equal.
            /// </summary>
            internal int Compare(AlarmCell x, AlarmCell y)
            {
                return x.GetColumnIndex().CompareTo(y.GetColumnIndex());
            }
        }

        private sealed class MetadataLocator
        {
            public string PropertyName;

            /// <summary>
            /// Looks up PropertyName on TagAlarmItem by reflection and returns null when no such
            /// public property exists.
            /// </summary>
            internal AlarmPropertyMetadata? FindMetadata(string propertyMetadata)
            {
                PropertyInfo property = typeof(TagAlarmItem).GetProperty(PropertyName);
                AlarmPropertyAttribute attribute = property == null ? null : property.GetCustomAttribute<AlarmPropertyAttribute>();
                return property != null ? new AlarmPropertyMetadata(property, attribute) : null;
            }
        }

        private sealed class HysteresisValues
        {
            public TagAlarmItem Target;

            internal bool MatchesTagName(TagAlarmItem i)
            {
                // Exact, case-sensitive comparison, unlike the other tag matchers.
                return i.TagName == Target.TagName;
            }
        }

        private sealed class TagFilter
        {
            public string Pattern;

            internal bool Matches(TagAlarmItem item)
            {
                // The matching rule lives entirely in TagNamesEqual.
                return AlarmsObject.TagNamesEqual(item.TagName, Pattern);
            }
        }

        private sealed class AlarmItemContext
        {
            public TagAlarmItem Target;

            internal bool MatchesAlarmTag(AlarmsEditor.AlarmItem a)
            {
                // Items with a null Tag never match; otherwise the match ignores case, so "tank1"
                // matches "TANK1".
                return a.Tag != null && a.Tag.ToUpper() == Target.TagName.ToUpper();
            }
        }

        private sealed class CellMatcher
        {
            public DataGridCellInfo ReferenceCell;

            internal bool MatchesCell(DataGridCellInfo cell)
            {
                // Both the row item and the column must be the same objects as in ReferenceCell.
                return cell.Item == ReferenceCell.Item && cell.Column == ReferenceCell.Column;
            }
        }

        private sealed class NormalizedTagMatcher
        {
            public string NormalizedTag;

            internal bool MatchesNormalizedTag(TagAlarmItem i)
            {
                // Strips spaces and lowercases both sides, so "Tank 1" matches "tank1".
                return i.TagName.Replace(" ", "").ToLower() == NormalizedTag.Replace(" ", "").ToLower();
            }
        }
    }
}
