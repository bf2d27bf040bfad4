namespace HistoryEditor
{
    public partial class HistoryView
    {
        /// <summary>
        /// A row without a tag (RemoveFilteredItems takes these out of the grid).
        /// </summary>
        private static bool HasNoTag(HistoryItem item)
        {
            return string.IsNullOrEmpty(item.TagName);
        }
    }
}
