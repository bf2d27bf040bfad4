namespace HistoryEditor
{
    /// <summary>
    /// One row of an imported history file (HistoryView.ImportHistory): the item read from it, and the
    /// test that finds an item of the view for the same tag.
    /// </summary>
    internal class ImportRow
    {
        public HistoryItem ReferenceItem { get; set; }

        public bool MatchesTag(HistoryItem item)
        {
            return item != null && ReferenceItem != null && item.Tag == ReferenceItem.Tag;
        }
    }
}
