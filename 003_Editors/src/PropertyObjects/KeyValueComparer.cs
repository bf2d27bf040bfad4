using System.Collections.Generic;

namespace Editors.PropertyObjects
{
    /// <summary>
    /// Compares two key/value pairs of strings by both key and value
    /// </summary>
    internal class KeyValueComparer : IEqualityComparer<KeyValuePair<string, string>>
    {
        public bool Equals(KeyValuePair<string, string> x, KeyValuePair<string, string> y)
        {
            // Strings are compared with ordinal, case-sensitive equality.
            if (x.Key == y.Key && x.Value == y.Value)
                return true;

            return false;
        }

        public int GetHashCode(KeyValuePair<string, string> pair)
        {
            // Throws when a key or value is null.
            return pair.Key.GetHashCode() + pair.Value.GetHashCode();
        }
    }
}
