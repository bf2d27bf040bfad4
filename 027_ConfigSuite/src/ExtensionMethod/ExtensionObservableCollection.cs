using System.Collections.Generic;
using System.Linq;

namespace ConfigSuite.ExtensionMethod
{
    /// <summary>
    /// Helpers for the observable collections of the views.
    /// </summary>
    public static class ExtensionObservableCollection
    {
        /// <summary>
        /// True when the collection holds an item equal to the given one (by the item's Equals).
        /// </summary>
        public static bool ContainsItem<T>(this IEnumerable<T> collection, T item)
        {
            return collection != null && collection.Any(element => Equals(element, item));
        }
    }
}
