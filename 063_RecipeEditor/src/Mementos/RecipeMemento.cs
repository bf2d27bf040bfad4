using Memento;
using System.Collections;

namespace RecipeEditor.Mementos
{
    // Derived classes must add an instance field of the
    // type contained in the generic type arguemnt to be 
    // able to restore the target.

    public abstract class RecipeMemento : IMemento<ArrayList>
    {
        #region Ctor
        /// <summary>
        /// -1 means no document is linked, so Restore skips the undoing flag.
        /// </summary>
        protected RecipeMemento()
        {
            m_iRecipeDocumentIndex = -1;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Set by RecipeCompoundMemento before Restore; false for the last step of a compound.
        /// </summary>
        public bool MoreObjectsToSelect 
        { 
            get { return m_bMoreObjectsToSelect; } 
            set { m_bMoreObjectsToSelect = value; } 
        }
        protected bool m_bMoreObjectsToSelect;

        public bool IsFirstObjectInCompound 
        { 
            get { return m_bIsFirstObjectInCompound; } 
            set { m_bIsFirstObjectInCompound = value; } 
        }
        protected bool m_bIsFirstObjectInCompound;

        /// <summary>
        /// Position of the RecipeDocument in the target list whose InUndoRedo flag is raised while
        /// the step runs.
        /// </summary>
        public int RecipeDocumentIndex 
        { 
            get { return m_iRecipeDocumentIndex; } 
            set { m_iRecipeDocumentIndex = value; } 
        }
        protected int m_iRecipeDocumentIndex;
        #endregion

        public abstract IMemento<ArrayList> Restore(ArrayList target);
    }
}
