using Kernel.Tag;

namespace Kernel.Helpers
{
    /// <summary>
    /// A data watcher row as the DataWatcher (028) builds its tree from a listed DataWatcherItem: the
    /// item's fields with the tag properties the row subscribes to (value, quality, timestamp, or the
    /// size of a dynamic vector), null where the runtime gave none.
    /// </summary>
    public class DataWatcherItemRT : DataWatcherItem
    {
        public DataWatcherItemRT(DataWatcherItem item)
            : base(item.TagName, item.RowType, item.Type, item.Index)
        {
        }

        public ITagProperty TagValue { get; set; }

        public ITagProperty TagQuality { get; set; }

        public ITagProperty TagTimestamp { get; set; }

        public ITagProperty TagSize1 { get; set; }
    }
}
