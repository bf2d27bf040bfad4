/*
 * Reapplies a saved name, dimension and sizes to one tag and returns a TagStateMemento with the
 * prior values. That memento also carries the address and comment of the tag found along oldpath.
 * Address and comment only come back through such a returned memento, since the constructor never
 * sets them.
 */
using System.Linq;
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

namespace TagStateMementos
{
    /// <summary>
    /// Restores a tag's name, dimension and sizes, and sets its address and comment when the tag at
    /// oldpath is found and they were recorded.
    /// </summary>
    class TagStateMemento : TagMemento
    {
        #region Fields

        int index, dimension, size1, size2, size3;
        string oldpath = "", oldaddress, oldcomment, name;

        #endregion Fields

        #region Constructors and Destructor

        public TagStateMemento(int idx, string nn, int dimSize, int s1, int s2, int s3, string path)
        {
            index = idx;
            dimension = dimSize;
            size1 = s1;
            size2 = s2;
            size3 = s3;
            oldpath = path;
            name = nn;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            TagWrapper tw = target[index].Data;
            // oldpath is split on dots into the segments GetTagFromTagObject walks from the
            // wrapper's tag object. A null result skips the address and comment steps.
            ITag tag = tw.GetTagFromTagObject(tw.TagObject,
                                              oldpath.Split('.').ToList()) as ITag;
            TagStateMemento memento = new TagStateMemento(index, tw.Name, tw.Dimension, tw.Size1, tw.Size2,  tw.Size3, oldpath);
            tw.Index = index;
            tw.Name = name;
            tw.Dimension = dimension;
            tw.Size1 = size1;
            tw.Size2 = size2;
            tw.Size3 = size3;
            if (tag != null)
            {
                // The current address and comment go onto the new memento, not this one, so the
                // next Restore in the chain can put them back.
                memento.oldaddress = System.Convert.ToString(tag.Comm.Value);
                memento.oldcomment = tag.Description.ValueString;
                // This holds only for a memento built by an earlier Restore, so a first restore
                // leaves the address and comment untouched.
                if (oldaddress != null)
                {
                    Kernel.Helpers.ICommURI cbr = new CommURI(oldaddress);
                    tag.Comm.Value = cbr.Uri;
                    tag.Description.ValueString = oldcomment;
                }
            }
            tw.View.SetSelectedProperty(tw, false);
            tw.View.SetSelectedItem(tw, false);
            return memento;
        }

        #endregion IMomento Methods
    }

}
