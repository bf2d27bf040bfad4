/*
 * Removes the last tag of the virtualized list and returns an InsertTagMemento holding that item
 * and its index, so it can be reinserted at the end.
 */
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using InsertTagMementos;

namespace RemoveLastTagMementos
{
    class RemoveLastTagMemento : TagMemento
    {

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            int idx = target.Count - 1;
            InsertTagMemento ret = new InsertTagMemento(idx, target[idx]);
            target.RemoveAt(target.Count - 1);
            return ret;
        }
        #endregion IMomento Methods
    }

}
