/*
 * Undoes a multi-tag removal by putting saved wrappers back at saved positions in the virtualized
 * tag list. It returns a RemoveManyTagsMemento over the same positions, so this insert can itself
 * be undone.
 */
using System.Collections.Generic;
using System.Linq;
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using RemoveManyTagMementos;

namespace InsertManyTagMementos
{

    class InsertManyTagsMemento : TagMemento
    {
        #region Fields

        List<int> index;
        List<TagWrapper> data;

        #endregion Fields

        #region Constructors and Destructor

        public InsertManyTagsMemento(List<int> indexes, List<TagWrapper> dataW)
        {
            index = indexes;
            data = dataW;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            // The inverse memento holds this same list object, so the in-place reverse below
            // changes it too. Its own Restore sorts a descending copy, so it does not rely on that
            // order.
            RemoveManyTagsMemento memento = new RemoveManyTagsMemento(index);
            index.Reverse();
            data.Reverse();
            if (target.Count > 1000 || index.Count > 1000)
                WPFHelpers.Dialogs.ProgressBarPopup.Start(ConfigSuite.Internationalization.StringTable.ProgressBar_AddingTags, 0, 0, true);
            target.InsertMany(index, data);
            WPFHelpers.Dialogs.ProgressBarPopup.Close();
            return memento;
        }

        #endregion IMomento Methods
    }

}
