using System.Windows.Controls;
using System.Collections;
using System.Collections.ObjectModel;
using Memento;

namespace RecipeEditor.Mementos
{
    public class RecipeEditingTagMemento : RecipeMemento
    {
        #region Ctor
        public RecipeEditingTagMemento(int index, string editingTag, int itemIndex)
        {
            m_indexItemCollection = index;
            m_nameEditingTag = editingTag;
            m_indexItem = itemIndex;
        }

        #endregion

        #region IMemento<ArrayList> Members
        /// <summary>
        /// Swaps the tag name at m_indexItem with the stored one and returns a step holding the
        /// name it replaced.
        /// </summary>
        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            // The collection must be non-empty; the trailing-item check reads its last element.
            ObservableCollection<RcpItem> tagCollection = (ObservableCollection<RcpItem>)target[m_indexItemCollection];
            RcpItem item = tagCollection[m_indexItem];

            RecipeEditingTagMemento returnMem = new RecipeEditingTagMemento(m_indexItemCollection, item.TagName, m_indexItem);
            returnMem.RecipeDocumentIndex = m_iRecipeDocumentIndex;

            RecipeDocument doc = null;
            if (m_iRecipeDocumentIndex > -1)
            {
                doc = target[m_iRecipeDocumentIndex] as RecipeDocument;
                if (doc != null)
                {
                    doc.InUndoRedo = true;
                }
            }

            // inform control to not add a new item. Will be set back to true afterwards.
            item.CanPop = false;

            // set the editing tag.
            item.TagName = m_nameEditingTag;

            // restore 'popping' behavoir
            item.CanPop = true;

            // check if an empty item hase been added and if the code is already there remove the new one.
            // make sure that there is always an empty item at the end of the collection if the recipe is in editing mode.
            if (tagCollection[tagCollection.Count - 1].TagName != "")
            {
                // add a new item 
                tagCollection.Add(new RcpItem());
            }
            // the moment we have two empty fields, remove one.
            else if ((tagCollection.Count - 2 > -1) && (tagCollection[tagCollection.Count - 2].TagName == ""))
            {
                tagCollection.RemoveAt(tagCollection.Count - 1);
            }

            if (doc != null)
            {
                doc.InUndoRedo = false;
            }
            return returnMem;
        }
        #endregion

        #region Properties
        public int ItemIndex
        {
            get { return m_indexItem; }
        }
        #endregion

        #region Data
        private readonly int m_indexItemCollection;
        private readonly string m_nameEditingTag;
        private readonly int m_indexItem;
        #endregion
    }
}
