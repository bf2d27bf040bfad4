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
        /// <summary>
        /// True unless the step is restored inside a compound after another step: the steps that select
        /// their object (the point steps) change the view's selection only when it is true, so a compound
        /// over several objects clears the selection once.
        /// </summary>
        protected internal bool IsFirstObjectInCompound = true;

        /// <summary>
        /// True while more steps of the same compound are still to be restored (passed on to the view when
        /// the step selects its object).
        /// </summary>
        protected internal bool m_bMoreObjectsToSelect;

        public abstract IMemento<List<object>> Restore(List<object> target);
    }

    /// <summary>
    /// The steps gathered between BeginCompoundDo and EndCompoundDo of a GraphicsUndoRedoHistory, undone and
    /// redone as one; it tells each graphics step whether it is the first one restored and whether more
    /// follow.
    /// </summary>
    public class GraphicsCompoundMemento<T> : CompoundMemento<T>
    {
        public override CompoundMemento<T> Restore(T target)
        {
            GraphicsCompoundMemento<T> inverse = new GraphicsCompoundMemento<T>();
            bool first = true;
            while (mementos.Count > 0)
            {
                IMemento<T> step = mementos.Pop();
                if (step is GraphicsMemento graphicsStep)
                {
                    graphicsStep.IsFirstObjectInCompound = first;
                    graphicsStep.m_bMoreObjectsToSelect = mementos.Count > 0;
                    first = false;
                }
                inverse.Add(step.Restore(target));
            }
            return inverse;
        }
    }
}
