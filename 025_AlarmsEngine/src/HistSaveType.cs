using AlarmsEditor.Util;

namespace AlarmsEngine
{
    /// <summary>
    /// Where an alarm document keeps its history (ADocument.AlarmType, the index of the alarm view's box):
    /// the editor's EventSaveType numbers; none is the box with no selection.
    /// </summary>
    public enum AlarmHistSaveType
    {
        none = -1,
        file = EventSaveType.Proprietary,
        database = EventSaveType.Database,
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
