namespace DataTreeViewer
{
    /// <summary>
    /// The order of the last column sort of the DataWatcher's grid (OnColumnHeaderClick).
    /// </summary>
    public enum SortState
    {
        Ascending,
        Descending
    }
}
