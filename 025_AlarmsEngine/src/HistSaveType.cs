using AlarmsEditor.Util;

namespace AlarmsEngine
{
    /// <summary>
    /// Where an alarm document keeps its history (ADocument.AlarmType): the editor's EventSaveType numbers, and
    /// none, the last number the document's AlarmType takes (0 to 2).
    /// </summary>
    public enum AlarmHistSaveType
    {
        file = EventSaveType.Proprietary,
        database = EventSaveType.Database,
        none = 2,
    }

    /// <summary>
    /// Where the events history is kept (ProjectSettingsHandler.SaveType): the editor's EventSaveType numbers.
    /// </summary>
    public enum EventHistSaveType
    {
        file = EventSaveType.Proprietary,
        database = EventSaveType.Database,
    }
}
