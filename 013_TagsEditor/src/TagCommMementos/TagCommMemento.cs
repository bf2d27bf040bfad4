/*
 * Swaps a tag's communication string during undo and redo. Restore finds the tag object at the
 * saved list index and resolves the sub-tag from the dot-separated name. It records that tag's
 * current Comm value in a new memento, writes the saved value back and reselects the row, so
 * restoring the returned memento reverses this call.
 */
using Kernel.Helpers;
using System.Linq;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagCommMementos
{
    class TagCommMemento : TagMemento
    {
        private int _index;
        private string _name;
        private string _oldValue;
        public TagCommMemento(int index, string name, string oldValue)
        {
            _oldValue = "";
            _name = "";
            _index = index;
            _name = name;
            _oldValue = oldValue;
        }
        public override Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            var lTagObject = tagList[_index].Data;
            var tagCurr = lTagObject.GetTagFromTagObject(lTagObject.TagObject, _name.Split('.').ToList()) as Kernel.Tag.ITag;
            // Built before the write so it holds the value being replaced. The name is the second
            // '/'-separated segment of the tag name, so "Root/A.B" gives "A.B", which later splits
            // into ["A","B"].
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagCommMemento(_index, tagCurr.Name.ValueString.Split('/')[1], tagCurr.Comm.ValueString);
            lTagObject.Index = _index;
            // The saved string is not written raw; it goes through a CommURI and its Uri is
            // stored.
            ICommURI lNewUri = new CommURI(_oldValue);
            tagCurr.Comm.ValueString = lNewUri.Uri;
            bool lSkipReselect = false;
            // If the list's selected item is a DataWrapper holding a different tag object,
            // SetSelectedProperty(false) runs for this one first. Any other selection, such as one
            // that is not a DataWrapper, skips that call.
            if (lTagObject.View.CanReselectInUndoRedo)
            {
                if (lTagObject.View.TagList.SelectedItem is DataWrapper<TagWrapper> lItem)
                {
                    if (lItem.Data != lTagObject)
                        lSkipReselect =  true;
                }
                if(lSkipReselect)
                    lTagObject.View.SetSelectedProperty(lTagObject, false);
            }
            lTagObject.View.SetSelectedItem(lTagObject, true);
            return res;
        }
    }
}
