using System.Collections.Generic;
using Kernel.Helpers;
using ServiceCommonTypes.Tags;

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
            if (GetTypeString(name) != null)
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

        /// <summary>
        /// Every tag in a tag, vector, manager or tag name.
        /// </summary>
        public static List<ITag> GetAllITags(object tag)
        {
            return GetAllITags(tag, null);
        }

        /// <summary>
        /// The size property of a dynamic vector (its Size1), the one the viewer subscribes to
        /// follow the vector's length; null if the name is no dynamic vector.
        /// </summary>
        public static ITagProperty GetDynamicVectorSize(string name)
        {
            DynamicVector vector = GetRuntimeTagFromTagName(name) as DynamicVector;
            return vector == null ? null : vector.Size1;
        }

        /// <summary>
        /// The value property of every tag a name stands for (a tag, each tag of a vector or
        /// structure), keyed by the tag's name, as ViewerTagManager gives them from the server.
        /// </summary>
        public static Dictionary<TagKey, ITagProperty> GetTagsPropertiesFromTagName(string tagName)
        {
            Dictionary<TagKey, ITagProperty> properties = new Dictionary<TagKey, ITagProperty>();
            ITypeString found = GetRuntimeTagFromTagName(tagName);
            List<ITag> tags = GetAllITags(found);
            for (int i = 0; i < tags.Count; i++)
            {
                // The elements of a vector carry no name of their own: they are named by their
                // position in the vector ("Document/Vector[i]").
                string name = tags[i].Name == null ? null : tags[i].Name.ValueString;
                if (string.IsNullOrEmpty(name) && found is AbstractVector)
                    name = GetVectorFullName(found) + "[" + i + "]";
                if (string.IsNullOrEmpty(name))
                    continue;
                TagKey key = new TagKey(name);
                if (!properties.ContainsKey(key))
                    properties.Add(key, tags[i].Value);
            }
            return properties;
        }

        /// <summary>
        /// A data grid's filter, order or query with each tag reference ("@Name", "@Name.Prop")
        /// replaced by the value it names; references that name no tag stay as they are. With
        /// quoteText (and not isOrderBy, whose values are column names) the value of a text or date
        /// tag goes in as an SQL literal ('text', its quotes doubled).
        /// </summary>
        public static string UpdateTagsFromDataGridFilter(string text, bool isOrderBy = false, bool quoteText = false)
        {
            if (string.IsNullOrEmpty(text) || !text.Contains("@"))
                return text;
            // The values are read while the enumerator is open: disposing it disposes its current
            // (last) item.
            List<KeyValuePair<int, KeyValuePair<int, string>>> found = new List<KeyValuePair<int, KeyValuePair<int, string>>>();
            using (TagEnumerator en = new TagEnumerator(text))
            {
                while (en.MoveNext())
                {
                    ITagItem item = en.Current;
                    ITag tag = GetITag(item.TagFull);
                    ITagProperty prop = item.IsValid && item.Prop != null ? item.Prop : tag == null ? null : tag.Value;
                    if (prop == null)
                        continue;
                    string value = prop.ValueString;
                    if (quoteText && !isOrderBy && (prop.Type == EnumTagType.String || prop.Type == EnumTagType.DateTime))
                        value = "'" + (value ?? "").Replace("'", "''") + "'";
                    found.Add(new KeyValuePair<int, KeyValuePair<int, string>>(item.Position, new KeyValuePair<int, string>(item.TagFull.Length, value)));
                }
            }
            for (int i = found.Count - 1; i >= 0; i--)
                text = text.Substring(0, found[i].Key) + found[i].Value.Value + text.Substring(found[i].Key + found[i].Value.Key);
            return text;
        }
    }
}
