using System;
using Memento;

namespace Graphics.Mementos
{
    /// <summary>
    /// Represents an history of undo and redo mementos for a specific subject or class type.
    /// </summary>
    /// <typeparam name="T">Type related to the memento stored in the stack of undo and redo operations.</typeparam>
    public class GraphicsUndoRedoHistory<T> : UndoRedoHistory<T>
    {
        /// <summary>
        /// When false, EndCompoundDo keeps the compound memento open without recording it, so later
        /// edits join the same step.
        /// </summary>
        public bool CanCleanTempMemento = true;

        public GraphicsUndoRedoHistory(T subject) : base(subject)
        {

        }

        public override void BeginCompoundDo()
        {
            // A compound already open stays in use, so nested begin calls add to the same step.
            if (tempMemento != null)
                return;
            tempMemento = new GraphicsCompoundMemento<T>();
        }

        public override void EndCompoundDo()
        {
            if (tempMemento == null)
                return;
            // An empty compound is not recorded, so no blank undo step appears.
            if (CanCleanTempMemento && tempMemento.Size > 0) base._Do(tempMemento);
            if (CanCleanTempMemento) tempMemento = null;
        }


    }
}
