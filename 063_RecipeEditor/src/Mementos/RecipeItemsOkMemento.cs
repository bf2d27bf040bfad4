/*
 * Removes the RcpItem at a stored index from one collection in the target ArrayList, marking the
 * document as in undo/redo meanwhile, and returns a RecipeItemsRemoveMemento that reinserts it.
 */
using System.Collections.ObjectModel;
using System.Collections;

namespace RecipeEditor.Mementos
{
    public class RecipeItemsOkMemento : RecipeMemento
    {
        #region Ctor
        public RecipeItemsOkMemento(int index, int itemIndex)
        {
            m_icollectionIndex = index;
            m_indxOf = itemIndex;
        }
        #endregion

        #region IMemento<ArrayList> Members
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            ObservableCollection<RcpItem> items = (ObservableCollection<RcpItem>)target[m_icollectionIndex];
            // The item is captured before RemoveAt; for example, with items A, B, C and index 1, B
            // is removed and the returned memento puts B back at 1.
            RecipeItemsRemoveMemento mem = new RecipeItemsRemoveMemento(m_icollectionIndex, m_indxOf, items[m_indxOf]);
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

            items.RemoveAt(m_indxOf);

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
        #endregion
    }
}
