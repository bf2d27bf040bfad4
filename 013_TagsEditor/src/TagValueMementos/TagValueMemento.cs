/*
 * Swaps a tag's integer OPCAccess value during undo and redo. Restore finds the tag object at the
 * saved index and resolves the sub-tag from the dot path. It stores the current OPCAccess in an
 * inverse memento, writes the saved integer and reselects the row.
 */
using System;
using System.Linq;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagValueMementos
{
    class TagValueMemento : TagMemento
    {
        private int _index;
        private string _name;
        private int _oldValue;
        public TagValueMemento(int index, string name, int oldValue)
        {
            _name = "";
            _index = index;
            _name = name;
            _oldValue = oldValue;
        }
        public override Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            var lTagObject = tagList[_index].Data;
            var tagCurr = lTagObject.GetTagFromTagObject(lTagObject.TagObject, _name.Split('.').ToList()) as Kernel.Tag.ITag;
            // Taken before the overwrite. The name is the second '/'-separated segment, so
            // "Root/A.B" gives "A.B".
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagValueMemento(_index, tagCurr.Name.ValueString.Split('/')[1], tagCurr.OPCAccess.ValueInt);
            lTagObject.Index = _index;
            tagCurr.OPCAccess.ValueInt = _oldValue;
            bool lSkipReselect = false;
            // The property selection is cleared only when reselection is allowed and the selected
            // DataWrapper holds a different tag object. The item is reselected either way.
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
