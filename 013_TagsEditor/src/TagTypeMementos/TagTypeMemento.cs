/*
 * Reapplies a saved type, dimension and sizes to one tag and returns a TagTypeMemento holding the
 * values the tag had before. The inverse's path is taken from the name of whatever
 * GetTagFromTagObject finds along oldpath.
 */
using System;
using System.Linq;
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.DataVirtualization;
using TagsEditor;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;

namespace TagTypeMementos
{
    class TagTypeMemento : TagMemento
    {
        #region Fields

        int index, dimension, size1, size2, size3;
        string type = "", oldpath = "";

        #endregion Fields

        #region Constructors and Destructor

        public TagTypeMemento(int idx, string tp, int dimSize, int s1, int s2, int s3, string path)
        {
            index = idx;
            type = tp;
            dimension = dimSize;
            size1 = s1;
            size2 = s2;
            size3 = s3;
            oldpath = path;
        }

        #endregion Constructors and Destructor

        #region IMomento Methods

        public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> target)
        {
            TagWrapper tw = target[index].Data;
            ITypeString tag = tw.GetTagFromTagObject(tw.TagObject,
                    oldpath.Split('.').ToList());
            IMemento<VirtualizingCollection<TagWrapper>> ret =  null;
            // The found object may be an ITag or a TagManager, and their names are read
            // differently. In either case the second slash-separated segment becomes the path,
            // e.g. "a/b/c" gives "b". Any other result leaves ret null, yet the changes below are
            // still applied.
            if (tag is ITag)
            {
                ret = new TagTypeMemento(index, tw.Type, tw.Dimension, tw.Size1, tw.Size2, tw.Size3, (tag as ITag).Name.ValueString.Split('/')[1]);
            }
            else if (tag is TagManager)
            {
                ret = new TagTypeMemento(index, tw.Type, tw.Dimension, tw.Size1, tw.Size2, tw.Size3, (tag as TagManager).Name.Split('/')[1]);
            }
            // allowUndoRedo is off while the setters and the view selection run, and is turned on
            // again before returning.
            TView.allowUndoRedo = false;
            tw.Index = index;
            tw.Type = type;
            tw.Dimension = dimension;
            tw.Size1 = size1;
            tw.Size2 = size2;
            tw.Size3 = size3;
            tw.View.SetSelectedProperty(tw, false);
            tw.View.SetSelectedItem(tw, false);
            TView.allowUndoRedo = true;
            return ret;
        }

        #endregion IMomento Methods
    }

}
