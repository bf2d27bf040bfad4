namespace Kernel.Tag
{
    public partial class TagManager
    {
        /// <summary>
        /// The name of a tag, structure or vector as the driver engine subscribes it (029): an element of a
        /// vector ("Level[3]", "Grid[1, 2]") gives the vector's name and its indexes, each index left at -1
        /// when the name has none.
        /// </summary>
        public static string GetTagName(ITypeString item, ref int index1, ref int index2, ref int index3)
        {
            string name;
            if (item is ITag tag)
                name = tag.Name.ValueString;
            else if (item is TagManager manager)
                name = manager.Name;
            else if (item != null && item.GetParent() != null && !string.IsNullOrEmpty(item.GetParent().Name))
                name = item.GetParent().Name + "." + item.AtomicName;
            else
                name = item?.AtomicName ?? "";

            int open = name.LastIndexOf('[');
            if (open < 0 || !name.EndsWith("]"))
                return name;
            string[] indexes = name.Substring(open + 1, name.Length - open - 2).Split(',');
            int[] values = new int[indexes.Length];
            for (int i = 0; i < indexes.Length; i++)
            {
                if (!int.TryParse(indexes[i].Trim(), out values[i]))
                    return name;
            }
            index1 = values.Length > 0 ? values[0] : -1;
            index2 = values.Length > 1 ? values[1] : -1;
            index3 = values.Length > 2 ? values[2] : -1;
            return name.Substring(0, open);
        }
    }
}
