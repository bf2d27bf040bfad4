using System.Collections;
using Memento;

namespace AlarmsEditor.Mementos
{
    /// <summary>
    /// One undo step of the alarms view. The target is the view's record list: [0] the alarms
    /// collection, [1] the storage type box, [2] the connection box.
    /// </summary>
    public abstract class AlarmsMemento : IMemento<ArrayList>
    {
        public abstract IMemento<ArrayList> Restore(ArrayList target);
    }
}
