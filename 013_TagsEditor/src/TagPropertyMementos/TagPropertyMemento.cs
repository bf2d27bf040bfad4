/*
 * Reapplies a saved dimension, sizes and dynamic flag to one tag and returns a TagPropertyMemento
 * holding the values the tag had before. The name is captured and passed along but never applied
 * here.
 */
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

namespace TagPropertyMementos
{
    class TagPropertyMemento : TagMemento
    {
        #region Fields

        int index, dimension,size1, size2, size3;
        bool dynamic;
        string name;

        #endregion Fields

        #region Constructors and Destructor

        public TagPropertyMemento(int idx, int dimSize,int s1, int s2, int s3,string nn, bool dyn)
        {
            index = idx;
            dimension = dimSize;
                size1 = s1;
                size2 = s2;
                size3 = s3;
                name = nn;
                dynamic = dyn;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            TagWrapper tw = target[index].Data;
            IMemento<VirtualizingCollection<TagWrapper>> ret = new TagPropertyMemento(index,tw.Dimension, tw.Size1, tw.Size2, tw.Size3, tw.Name,tw.Dynamic);
            // Both switches stay off while the setters run and are turned back on at each exit,
            // the early one included.
            TView.allowUndoRedo = false;
            tw.m_sMessageEnabled = false;
            tw.Index = index;
            tw.Dimension = dimension;
            // The setter may leave Dimension unchanged. In that case the sizes and dynamic flag
            // are skipped and null is returned, so no inverse memento results.
            if (tw.Dimension != dimension)
            {
                TView.allowUndoRedo = true;
                tw.m_sMessageEnabled = true;
                return null;
            }
            tw.Size1 = size1;
            tw.Size2 = size2;
            tw.Size3 = size3;
            tw.Dynamic = dynamic;
            // Once the values are in place, the view re-selects this tag as both property and
            // item, passing false each time.
            tw.View.SetSelectedProperty(tw, false);
            tw.View.SetSelectedItem(tw, false);
            TView.allowUndoRedo = true;
            tw.m_sMessageEnabled = true;
            return ret;
        }

        #endregion IMomento Methods
    }
}
