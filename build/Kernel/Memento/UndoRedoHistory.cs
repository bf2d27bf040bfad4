using System.Collections.Generic;
using System.Linq;

namespace Memento
{
    /// <summary>
    /// Undo and redo history over one subject. Do records a step that holds the state before a
    /// change; Undo restores it and keeps the reverse step for Redo, and the other way round.
    /// Between BeginCompoundDo and EndCompoundDo the steps are gathered into one compound step.
    /// </summary>
    /// <typeparam name="T">Type of the subject the steps are applied to.</typeparam>
    public class UndoRedoHistory<T>
    {
        protected T subject;
        protected Stack<IMemento<T>> undoStack = new Stack<IMemento<T>>();
        protected Stack<IMemento<T>> redoStack = new Stack<IMemento<T>>();

        /// <summary>
        /// The compound step being gathered; null outside BeginCompoundDo/EndCompoundDo.
        /// </summary>
        protected CompoundMemento<T> tempMemento;

        /// <summary>
        /// Most undo steps kept; 0 keeps all. The oldest step is dropped first.
        /// </summary>
        protected int capacity;

        public UndoRedoHistory()
        {
        }

        public UndoRedoHistory(T subject)
        {
            this.subject = subject;
        }

        public UndoRedoHistory(int capacity)
        {
            this.capacity = capacity;
        }

        /// <summary>
        /// True while a step is being restored, or while the owner says so: Do records nothing then.
        /// </summary>
        public bool InUndoRedo { get; set; }

        public bool CanUndo
        {
            get { return undoStack.Count > 0; }
        }

        public bool CanRedo
        {
            get { return redoStack.Count > 0; }
        }

        public int UndoCount
        {
            get { return undoStack.Count; }
        }

        public int RedoCount
        {
            get { return redoStack.Count; }
        }

        /// <summary>
        /// True between BeginCompoundDo and EndCompoundDo.
        /// </summary>
        public bool IsCompoundindDo
        {
            get { return tempMemento != null; }
        }

        /// <summary>
        /// Records a step: into the open compound step if there is one, else as a new undo step.
        /// Nothing is recorded while InUndoRedo is set.
        /// </summary>
        public virtual void Do(IMemento<T> m)
        {
            if (InUndoRedo)
                return;
            if (tempMemento != null)
                tempMemento.Add(m);
            else
                _Do(m);
        }

        /// <summary>
        /// Pushes a step on the undo side; a new step makes the redo side obsolete.
        /// </summary>
        protected void _Do(IMemento<T> m)
        {
            redoStack.Clear();
            undoStack.Push(m);
            if (capacity > 0 && undoStack.Count > capacity)
            {
                // ToArray lists the top first; the newest steps are pushed back oldest first.
                IMemento<T>[] kept = undoStack.ToArray().Take(capacity).Reverse().ToArray();
                undoStack.Clear();
                foreach (IMemento<T> memento in kept)
                    undoStack.Push(memento);
            }
        }

        /// <summary>
        /// Opens a compound step; the steps done until EndCompoundDo are undone together.
        /// </summary>
        public virtual void BeginCompoundDo()
        {
            if (tempMemento == null)
                tempMemento = new CompoundMemento<T>();
        }

        /// <summary>
        /// Closes the compound step and records it if it holds any step.
        /// </summary>
        public virtual void EndCompoundDo()
        {
            if (tempMemento == null)
                return;
            CompoundMemento<T> compound = tempMemento;
            tempMemento = null;
            if (compound.Size > 0)
                _Do(compound);
        }

        public void Undo()
        {
            if (undoStack.Count == 0)
                return;
            bool wasInUndoRedo = InUndoRedo;
            InUndoRedo = true;
            try
            {
                IMemento<T> memento = undoStack.Pop();
                redoStack.Push(memento.Restore(subject));
            }
            finally
            {
                InUndoRedo = wasInUndoRedo;
            }
        }

        public void Redo()
        {
            if (redoStack.Count == 0)
                return;
            bool wasInUndoRedo = InUndoRedo;
            InUndoRedo = true;
            try
            {
                IMemento<T> memento = redoStack.Pop();
                undoStack.Push(memento.Restore(subject));
            }
            finally
            {
                InUndoRedo = wasInUndoRedo;
            }
        }

        /// <summary>
        /// The step Undo would restore next, or null.
        /// </summary>
        public IMemento<T> PeekUndo()
        {
            return undoStack.Count > 0 ? undoStack.Peek() : null;
        }

        /// <summary>
        /// The step Redo would restore next, or null.
        /// </summary>
        public IMemento<T> PeekRedo()
        {
            return redoStack.Count > 0 ? redoStack.Peek() : null;
        }

        /// <summary>
        /// Forgets every undo and redo step; the editors call it once the document is saved, so the
        /// empty history marks the saved state.
        /// </summary>
        public void Clear()
        {
            undoStack.Clear();
            redoStack.Clear();
        }

        /// <summary>
        /// Hook for histories that drop some kinds of steps; the plain history keeps them all.
        /// </summary>
        public virtual void Clean()
        {
        }

        /// <summary>
        /// Marks the document clean when the history is back at the saved state, that is when no
        /// undo step is left. The document is an Editors IDocument; it is taken as object and its
        /// IsDirty property is set through reflection because this library sits below Editors.
        /// </summary>
        public void ClearIsDirty(object document)
        {
            if (undoStack.Count == 0)
                document.GetType().GetProperty("IsDirty").SetValue(document, false);
        }

        /// <summary>
        /// After a save: forgets the history, so the saved state is the clean one, and marks the
        /// document clean.
        /// </summary>
        public void ClearAfterSave(object document)
        {
            Clear();
            ClearIsDirty(document);
        }
    }
}
