/*
 * Undoes an item insertion by removing the RcpItem at a stored index of one collection in the
 * target ArrayList, and returns a RecipeItemsRemoveMemento so the same item can be put back.
 */
using System.Collections.ObjectModel;
using System.Collections;

namespace RecipeEditor.Mementos
{
    public class RecipeInsertMemento : RecipeMemento
    {
        #region Ctor
        public RecipeInsertMemento(int index, int tagIndex)
        {
            m_indexCollection = index;
            m_indexOf = tagIndex;
        }
        #endregion

        #region IMemento<ArrayList> Members
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            ObservableCollection<RcpItem> items = (ObservableCollection<RcpItem>)target[m_indexCollection];
            // The item is read before removal so the inverse memento can reinsert that same object
            // at the same index.
            RcpItem item = items[m_indexOf];
            RecipeItemsRemoveMemento mem = new RecipeItemsRemoveMemento(m_indexCollection, m_indexOf, item);
            mem.RecipeDocumentIndex = m_iRecipeDocumentIndex;
            RecipeDocument doc = null;
            // An index of -1 means no document is tracked; otherwise InUndoRedo is true only while
            // the collection is changed.
            if (m_iRecipeDocumentIndex > -1)
            {
                doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
                if (doc != null)
                {
                    doc.InUndoRedo = true;
                }
            }

            items.RemoveAt(m_indexOf);

            if (doc != null)
            {
                doc.InUndoRedo = false;
            }
            return mem;
        }
        #endregion

        #region Data
        private readonly int m_indexCollection;
        private readonly int m_indexOf;
        #endregion
    }
}
