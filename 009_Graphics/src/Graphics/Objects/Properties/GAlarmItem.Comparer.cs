/*
 * Lets hash-based collections treat two alarm items as equal when their TagName strings match,
 * ignoring all other properties.
 */
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    public class GAlarmItemComparer : IEqualityComparer<GAlarmItem>
    {
        public bool Equals(GAlarmItem? x, GAlarmItem? y)
        {
            // String == compares ordinally and case-sensitively, so "Tag1" and "tag1" are
            // different items.
            return x.TagName == y.TagName;
        }

        public int GetHashCode(GAlarmItem obj)
        {
            // All items hash by TagName, matching Equals.
            return obj.TagName?.GetHashCode() ?? 0;
        }
    }
}
