/*
 * Matches GAlarmItem values by TagName alone, so hash-based collections treat items that share a
 * tag as duplicates.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Graphics.Objects.Properties
{
    public class GAlarmItemComparer : IEqualityComparer<GAlarmItem>
    {
        #region IEqualityComparer

        /// <summary>
        /// String == is ordinal and case-sensitive, and two null tag names count as equal.
        /// </summary>
        public bool Equals(GAlarmItem x, GAlarmItem y) => x.TagName == y.TagName;
        public int GetHashCode(GAlarmItem x)
        {
            // Entries without a tag name share one hash.
            if (x.TagName != null)
            {
                return x.TagName.GetHashCode();
            }
            else { return 0; }
        }

        #endregion
    }
}
