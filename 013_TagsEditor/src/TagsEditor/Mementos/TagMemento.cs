/*
 * Base for the tag mementos: Restore applies a saved change to the tag list and returns a memento
 * for undoing it, which some subclasses leave null.
 */
using TagsEditor.Controls.TagsList;
using WPFHelpers.DataVirtualization;

namespace TagsEditor.Mementos
{
    public abstract class TagMemento : Memento.IMemento<VirtualizingCollection<TagWrapper>>
    {
        #region IMomento Methods

        public abstract Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target);

        #endregion IMomento Methods
    }
}
