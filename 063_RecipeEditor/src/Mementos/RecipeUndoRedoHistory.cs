/*
 * Extends the generic undo/redo history for recipe editing. Each recorded memento is stamped with
 * the owning recipe document's index. Nested compound operations merge into one undo step, and
 * tag-editing mementos can be purged from the undo stack.
 */
using System.Collections.Generic;
using System.Linq;
using Memento;
using ConfigSuite.Internationalization;

namespace RecipeEditor.Mementos
{
    public class RecipeUndoRedoHistory<T> : UndoRedoHistory<T>
    {
        protected int m_iRecipeDocumentIndex;
        private int m_iCompoundDepth;

        public RecipeUndoRedoHistory(T subject, int recipeDocumentIndex) : base(subject)
        {
            m_iRecipeDocumentIndex = recipeDocumentIndex;
        }

        public override void BeginCompoundDo()
        {
            if 
             (
	        tempMemento == null
	    )
            {
                tempMemento = new RecipeCompoundMemento<T>();
                m_iCompoundDepth = 0;
            }
            // Nesting count: Begin, Begin gives depth 2. The first End drops it to 1 and returns,
            // and the second reaches 0 and commits.
            m_iCompoundDepth++;
        }

        public override void EndCompoundDo()
        {
            if(tempMemento == null)
            {
                throw new System.InvalidOperationException(StringTable.EndCompoundDo_Exception);
            }

            if (--m_iCompoundDepth > 0)
                return;

            // A compound step that collected nothing is discarded rather than recorded.
            if(tempMemento.Size > 0)
                base._Do(tempMemento);

            tempMemento = null;
        }

        /// <summary>
        /// Callers must pass a RecipeMemento, or the cast throws InvalidCastException.
        /// </summary>
        public override void Do(IMemento<T> m)
        {
            ((RecipeMemento)(object)m).RecipeDocumentIndex = m_iRecipeDocumentIndex;
            base.Do(m);
        }

        public override void Clean()
        {

            // The snapshot is taken before Clear, so the loop pushes back every entry that is not
            // a RecipeEditingTagMemento.
            var iterator = new Stack<IMemento<T>>(undoStack.ToList()).GetEnumerator();
            undoStack.Clear();
            while (iterator.MoveNext())
            {
                var memento = iterator.Current;
                if ((memento is RecipeEditingTagMemento) == false)
                    undoStack.Push(memento);
            }
            iterator.Dispose();
        }

        public void Pop()
        {
            // Drops the top undo entry without applying it.
            undoStack.Pop();
        }
    }
}
