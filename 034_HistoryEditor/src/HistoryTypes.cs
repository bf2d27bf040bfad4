namespace HistoryEditor
{
    /// <summary>
    /// The values of HistoryItem.HistoryType: the program's own history files, or a database.
    /// </summary>
    public static class HistoryType
    {
        public const int Proprietary = 0;
        public const int Database = 1;
    }

    /// <summary>
    /// The values of HistoryDocument.TableType: one database table a tag, or one table for the document.
    /// </summary>
    public static class TableType
    {
        public const int OneTablePerTag = 0;
        public const int SingleTable = 1;
    }
}
