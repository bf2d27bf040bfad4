using Kernel.Helpers;

namespace Kernel.Tag
{
    /// <summary>
    /// Lookups of the editors' property objects (the chart series, the data grid columns) and of
    /// the tags service: a tag's type name and the names a tag picker accepts.
    /// </summary>
    public partial class TagManager
    {
        /// <summary>
        /// The type name of a tag, vector or structure ("Integer", "Float", "Boolean", "String",
        /// "DateTime" or the structure's name); null if there is none. With withAt the name must
        /// carry its '@'.
        /// </summary>
        public static string GetTagType(string tagName, bool withAt)
        {
            if (tagName == null || (withAt && !tagName.Trim().StartsWith("@")))
                return null;
            ITypeString t = GetTypeString(tagName.Trim());
            return t == null ? null : t.StringType;
        }

        /// <summary>
        /// True if a tag picker accepts the name: the name of a tag, or a vector element whose
        /// indexes are numbers or tags ("@V[@I]", TagPickerWithTagInIndexSintax), every tag named
        /// existing. With withAt the name must carry its '@'.
        /// </summary>
        public static bool IsValidTagPickerTagName(string name, bool withAt)
        {
            if (name == null)
                return false;
            name = name.Trim();
            if (withAt && !name.StartsWith("@"))
                return false;
            if (IsValidTagName(name, withAt))
                return true;
            if (!RegularExpressions.TagPickerWithTagInIndexSintax.IsMatch(name))
                return false;
            int open = name.IndexOf('[');
            if (open < 0 || GetTypeString(name.Substring(0, open)) == null)
                return false;
            int close = name.IndexOf(']', open);
            foreach (string index in name.Substring(open + 1, close - open - 1).Split(','))
            {
                string i = index.Trim();
                if (i.StartsWith("@") && GetTypeString(i) == null)
                    return false;
            }
            return true;
        }
    }
}
