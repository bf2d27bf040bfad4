/*
 * Abstract base for mementos whose Restore acts on an ArrayList target.
 */
using Memento;
using System.Collections;

namespace TunnelingEditor.Mementos
{
    public abstract class TunnelingMemento : IMemento<ArrayList>
    {
        public abstract IMemento<ArrayList> Restore(ArrayList target);
    }
}
