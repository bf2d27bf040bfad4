using System.Collections.Generic;
using Memento;

namespace Graphics.Mementos
{
    /// <summary>
    /// One undo step of the screen designer. The view's history (GraphicsUndoRedoHistory over the list of the
    /// screen's graphic objects) restores it on that list: the step finds its object by index (and, inside a
    /// group, by name), puts the remembered state back and returns the step that reverses it.
    /// </summary>
    public abstract class GraphicsMemento : IMemento<List<object>>
    {
        public abstract IMemento<List<object>> Restore(List<object> target);
    }

    /// <summary>
    /// The steps gathered between BeginCompoundDo and EndCompoundDo of a GraphicsUndoRedoHistory, undone and
    /// redone as one.
    /// </summary>
    public class GraphicsCompoundMemento<T> : CompoundMemento<T>
    {
    }
}
