namespace AlarmsEditor
{
    /// <summary>
    /// One tag's alarm while old alarm documents are migrated (AEditor.MigrateFromOldDatabase): the
    /// alarm and the storage of the document it came from.
    /// </summary>
    internal class AlarmItemConvertion
    {
        public AlarmItem AlarmItem { get; set; }

        public int AlarmType { get; set; }

        public string DatabaseConnection { get; set; }
    }
}
