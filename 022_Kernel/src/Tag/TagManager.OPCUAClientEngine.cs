using System.Collections.Generic;
using System.Linq;

namespace Kernel.Tag
{
    /// <summary>
    /// The element tags the OPC UA client engine (042) reads a vector into.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The element tags of the dynamic vector a tag names (its name without an index), grown to
        /// size elements; null when it names none.
        /// </summary>
        public static List<ITag> GetVectorTags(ITag tag, int size)
        {
            string name = tag?.AtomicName;
            if (string.IsNullOrEmpty(name))
                return null;
            int bracket = name.IndexOf('[');
            DynamicVector vector = GetDynamicVector(bracket >= 0 ? name.Substring(0, bracket) : name);
            if (vector == null)
                return null;
            while (vector.Count < size)
                vector.Add();
            return vector.GetTags().OfType<ITag>().ToList();
        }
    }
}
