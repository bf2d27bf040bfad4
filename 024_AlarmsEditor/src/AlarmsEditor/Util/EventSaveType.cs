namespace AlarmsEditor.Util
{
    /// <summary>
    /// Where alarm or event history is kept: the program's own files or a database connection
    /// (ADocument.AlarmType, ProjectSettingsHandler.SaveType).
    /// </summary>
    public enum EventSaveType
    {
        Proprietary = 0,
        Database = 1,
    }
}
