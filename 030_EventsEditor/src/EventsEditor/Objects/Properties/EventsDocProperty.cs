using AvalonDock;

namespace EventsEditor.Objects.Properties
{
    /// <summary>
    /// The events document in the property grid: its name, path and editor (GenericDocProperty).
    /// </summary>
    public class EventsDocProperty : GenericDocProperty
    {
        public EventsDocProperty(EventsDocument doc) : base(doc)
        {
        }
    }
}
