/*
 * Reverses a removal by inserting the kept RcpItem back at its old index in one collection of the
 * target ArrayList, and returns a RecipeInsertMemento that removes it again.
 */
using System.Collections.ObjectModel;
using System.Collections;

namespace RecipeEditor.Mementos
{
    public class RecipeItemsRemoveMemento : RecipeMemento
    {
        #region Ctor
        public RecipeItemsRemoveMemento(int index, int tagIndex, RcpItem item)
        {
            m_icollectionIndex = index;
            m_indxOf = tagIndex;
            m_removedItem = item;
        }
        #endregion

        #region IMemento<ArrayList> Members
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            ObservableCollection<RcpItem> items = (ObservableCollection<RcpItem>)target[m_icollectionIndex];
            // The inverse only needs the indices, because it reads the item from the collection
            // when it runs.
            RecipeInsertMemento mem = new RecipeInsertMemento(m_icollectionIndex, m_indxOf);
            mem.RecipeDocumentIndex = m_iRecipeDocumentIndex;
            RecipeDocument doc = null;
            if (m_iRecipeDocumentIndex > -1)
            {
                doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
                if (doc != null)
                {
                    doc.InUndoRedo = true;
                }
            }

            // Insert shifts later items up by one; for example, reinserting X at 1 into A, C gives
            // A, X, C, and the returned memento removes index 1 again.
            items.Insert(m_indxOf, m_removedItem);

            if (doc != null)
            {
                doc.InUndoRedo = false;
            }
            return mem;
        }
        #endregion

        #region Data
        private readonly int m_icollectionIndex;
        private readonly int m_indxOf;
        private readonly RcpItem m_removedItem;
        #endregion
    }
}
