/*
 * Reinserts one tag at a remembered position in the virtualized list and returns a
 * RemoveAtTagMemento for that position, so the insert can be undone.
 */
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using RemoveAtTagMementos;

namespace InsertTagMementos
{
    class InsertTagMemento : TagMemento
    {
        #region Fields

        /// <summary>
        /// Held as object and cast with as to DataWrapper&lt;TagWrapper&gt; on restore, so anything
        /// of another type is inserted as null.
        /// </summary>
        object data;
        int index;

        #endregion Fields

        #region Constructors and Destructor

        public InsertTagMemento(int idx, object dataW)
        {
            index = idx;
            data = dataW;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            RemoveAtTagMemento memento = new RemoveAtTagMemento(index);
            target.Insert(index, data as DataWrapper<TagWrapper>);
            return memento;
        }

        #endregion IMomento Methods
    }

}
