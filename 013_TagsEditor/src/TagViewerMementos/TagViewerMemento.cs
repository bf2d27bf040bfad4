/*
 * Swaps a tag's IsViewerTag flag during undo and redo. Restore resolves the sub-tag at the saved
 * index by its dot path and saves the current flag in an inverse memento. It writes the old flag
 * and reselects the row, then also copies the flag into the selected property object.
 */
using System;
using System.Linq;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagViewerMementos
{
    class TagViewerMemento : TagMemento
    {
        private int _index;
        private string _name;
        private bool _oldValue;
        public TagViewerMemento(int index, string name, bool oldValue)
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
            // Captures the flag before it is replaced. The name is the second '/'-separated
            // segment, so "Root/A.B" becomes "A.B".
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagViewerMemento(_index, tagCurr.Name.ValueString.Split('/')[1], tagCurr.IsViewerTag);
            lTagObject.Index = _index;
            tagCurr.IsViewerTag = _oldValue;
            bool lSkipReselect = false;
            // SetSelectedProperty(false) runs only when reselection is allowed and a different tag
            // object is selected.
            if (lTagObject.View.CanReselectInUndoRedo)
            {
                if (lTagObject.View.TagList.SelectedItem is DataWrapper<TagWrapper> lItem)
                {
                    if (lItem.Data != lTagObject)
                        lSkipReselect = true;
                }
                if (lSkipReselect)
                    lTagObject.View.SetSelectedProperty(lTagObject, false);
            }
            lTagObject.View.SetSelectedItem(lTagObject, false);
            // This read comes after SetSelectedItem. If the selected property object is a
            // TPropertyTag, its IsViewerTag value is set to the restored flag so it matches the
            // tag. Otherwise it is left unchanged.
            var lPropIsViewer = lTagObject.View.SelectedTProperty as TagsEditor.PropertyObjects.TPropertyTag;
            if (lPropIsViewer != null)
                lPropIsViewer.IsViewerTag.Value = _oldValue;
            return res;
        }
    }
}
