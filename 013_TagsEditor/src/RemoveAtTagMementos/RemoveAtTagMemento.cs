/*
 * Removes the tag at one position from the virtualized list and returns an InsertTagMemento that
 * puts the same item back at that position.
 */
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using InsertTagMementos;

namespace RemoveAtTagMementos
{
    class RemoveAtTagMemento : TagMemento
    {
        #region Fields

        int index;

        #endregion Fields

        #region Constructors and Destructor

        public RemoveAtTagMemento(int idx)
        {
            index = idx;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            // The item is read before RemoveAt so the inverse memento still holds it after the
            // removal.
            object temp = target[index];
            InsertTagMemento ret = new InsertTagMemento(index, temp);
            target.RemoveAt(index);
            return ret;
        }
        #endregion IMomento Methods
    }

}
