/*
 * Undoes or redoes a group of recipe edits as one step: Restore pops each stored RecipeMemento,
 * restores it against the target ArrayList, and collects the inverse mementos into a new compound
 * that replays the group the other way.
 */
using Memento;
using System.Collections;
using RecipeEditor;

namespace RecipeEditor.Mementos
{
    public class RecipeCompoundMemento<T> : CompoundMemento<T>
    {
        public override CompoundMemento<T> Restore(T target)
        {
            RecipeCompoundMemento<T> returnMemento = new RecipeCompoundMemento<T>();
            if (Size > 0)
            {
                (mementos.Peek() as RecipeMemento).IsFirstObjectInCompound = true;
                while (mementos.Count > 0)
                {
                    var mem = mementos.Pop() as RecipeMemento;
                    if (mem != null)
                    {
                        // Entries still left on the stack mean more selections follow, so only the
                        // last popped memento gets false.
                        if (Size > 0)
                        {
                            mem.MoreObjectsToSelect = true;
                        }
                        else
                        {
                            mem.MoreObjectsToSelect = false;
                        }
                    }
                    returnMemento.Add(mem.Restore(target as ArrayList) as IMemento<T>);
                }
            }
            return returnMemento;
        }

        /// <summary>
        /// True only for a non-empty compound whose every entry is a RecipeSmartItemsMemento; the
        /// first entry of any other type returns false.
        /// </summary>
        public bool IsSmartRecipesMementos()
        {
            bool retVal = false;

            if (0 != mementos.Count)
            {
                foreach (var memento in mementos)
                {
                    if (memento is RecipeSmartItemsMemento)
                    {
                        retVal = true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }

            return retVal;
        }
    }
}
