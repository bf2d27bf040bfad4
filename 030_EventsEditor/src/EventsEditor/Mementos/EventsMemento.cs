using System.Collections;
using Memento;

namespace EventsEditor.Mementos
{
    /// <summary>
    /// One undo step of the events view. The target is the view's list of controls (EnableControl,
    /// TriggersList, then the cached event lists); Restore applies the step and returns its reverse.
    /// </summary>
    public abstract class EventsMemento : IMemento<ArrayList>
    {
        public abstract IMemento<ArrayList> Restore(ArrayList target);
    }
}
