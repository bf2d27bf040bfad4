/*
 * Swaps a tag's description text during undo and redo. Restore locates the tag object by the saved
 * index and resolves the sub-tag from the dot path. It captures the current description in an
 * inverse memento, then writes the saved text back unchanged and reselects the row.
 */
using System.Linq;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagDescriptionMementos
{
    class TagDescriptionMemento : TagMemento
    {
        private int _index;
        private string _name;
        private string _oldValue;
        public TagDescriptionMemento(int index, string name, string oldValue)
        {
            _name = "";
            _oldValue = "";
            _index = index;
            _name = name;
            _oldValue = oldValue;
        }
        public override Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            var lTagObject = tagList[_index].Data;
            var tagCurr = lTagObject.GetTagFromTagObject(lTagObject.TagObject, _name.Split('.').ToList()) as Kernel.Tag.ITag;
            // Captured before the overwrite. The name is the second '/'-separated segment, so
            // "Root/A.B" yields "A.B".
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagDescriptionMemento(_index, tagCurr.Name.ValueString.Split('/')[1], tagCurr.Description.ValueString);
            lTagObject.Index = _index;
            tagCurr.Description.ValueString = _oldValue;
            bool lSkipReselect = false;
            // The property selection is cleared only when reselection is allowed and a different
            // tag object is currently selected. SetSelectedItem then always runs.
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
            lTagObject.View.SetSelectedItem(lTagObject, false);
            return res;
        }
    }
}
