using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    public class GAlarmItemComparer : IEqualityComparer<GAlarmItem>
    {
        public bool Equals(GAlarmItem? x, GAlarmItem? y)
        {
            // String equality is ordinal and case-sensitive.
            return x.TagName == y.TagName;
        }

        public int GetHashCode(GAlarmItem obj)
        {
            // Items without a linked Tag hash by their own identity; others hash by TagName.
            return (obj.Tag == null) ? obj.GetHashCode() : obj.TagName.GetHashCode();
        }
    }
}
