using System.Collections;
using Memento;

namespace Undo
{
    /// <summary>
    /// The base of the OPC UA client view's undo steps over a document's settings (ArrayBrowse,
    /// ReadSettings, Subscription): the state is the view's list of undo fields, in which each step
    /// finds its document by position. Shaped as Graphics' PropertyMemento, over that list.
    /// </summary>
    internal abstract class PropertyMemento : IMemento<ArrayList>
    {
        public abstract IMemento<ArrayList> Restore(ArrayList State);
    }
}
