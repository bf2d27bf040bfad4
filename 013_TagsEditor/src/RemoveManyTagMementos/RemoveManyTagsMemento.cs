/*
 * Removes the tags at a set of positions from the virtualized list in one call, after copying out
 * their data. It returns an InsertManyTagsMemento that puts them back.
 */
using System.Collections.Generic;
using System.Linq;
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using InsertManyTagMementos;

namespace RemoveManyTagMementos
{
    class RemoveManyTagsMemento : TagMemento
    {
        #region Fields

        List<int> index;

        #endregion Fields

        #region Constructors and Destructor

        public RemoveManyTagsMemento(List<int> idx)
        {
            index = idx;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            List<TagWrapper> data = new List<TagWrapper>();
            // Sorting descending, e.g. {2, 7, 5} to {7, 5, 2}, sets the order shared by the index
            // list and the collected data. The returned memento reverses both to ascending.
            index = index.OrderByDescending(idx => idx).ToList();
            foreach (int idx in index)
            {
                DataWrapper<TagWrapper> item = target[idx];
                // Slots whose wrapper is null add nothing, so data can end up shorter than index.
                if (item != null)
                    data.Add(item.Data);
            }
            InsertManyTagsMemento memento = new InsertManyTagsMemento(index, data);
            if (target.Count > 1000)
                WPFHelpers.Dialogs.ProgressBarPopup.Start(ConfigSuite.Internationalization.StringTable.ProgressBar_RemovingTags, 0, 0, true);
            target.RemoveMany(index, data);
            WPFHelpers.Dialogs.ProgressBarPopup.Close();
            return memento;
        }

        #endregion IMomento Methods
    }

    
}
