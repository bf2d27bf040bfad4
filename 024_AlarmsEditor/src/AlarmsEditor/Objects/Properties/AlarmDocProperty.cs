using AvalonDock;

namespace AlarmsEditor.Objects.Properties
{
    /// <summary>
    /// The alarms document in the property grid: its name, path and editor.
    /// </summary>
    public class AlarmDocProperty : GenericDocProperty
    {
        public AlarmDocProperty(ADocument doc) : base(doc)
        {
        }
    }
}
