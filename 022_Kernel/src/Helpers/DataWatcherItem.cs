using Kernel.Tag;

namespace Kernel.Helpers
{
    /// <summary>
    /// One row of the data watcher's tag tree as the server lists it (TagsClientEngine.LoadAllTagsDataWatcher):
    /// the tag's name, the kind of row, and for device rows the data type and the index text
    /// (empty when the row has none).
    /// </summary>
    public class DataWatcherItem
    {
        public DataWatcherItem(string tagName, RowStructType rowType, string type, string index)
        {
            TagName = tagName;
            RowType = rowType;
            Type = type;
            Index = index;
        }

        public string TagName { get; set; }

        public RowStructType RowType { get; set; }

        public string Type { get; set; }

        public string Index { get; set; }
    }
}
