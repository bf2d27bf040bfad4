/*
 * Swaps the Comm URI of a dynamic vector tag during undo and redo. Restore casts the raw tag
 * object at the saved index to DynamicVector and keeps its current CommUri.Uri in the inverse
 * memento. It then assigns the Uri of a CommURI built from the saved string.
 */
using System;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagDynamicMementos
{
    class TagDynamicMemento : TagMemento
    {
        private int _index;
        private string _oldValue;
        public TagDynamicMemento(int index, string oldValue)
        {
            _oldValue = "";
            _index = index;
            _oldValue = oldValue;
        }
        public override Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            var lTagObject = tagList[_index].Data;
            var tagCurr = lTagObject.GetTagObjectRaw() as Kernel.Tag.DynamicVector;
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagDynamicMemento(_index, tagCurr.CommUri.Uri);
            lTagObject.Index = _index;
            Kernel.Helpers.ICommURI lNewUri = new Kernel.Helpers.CommURI(_oldValue);
            tagCurr.Comm = lNewUri.Uri;
            // No CanReselectInUndoRedo check is made here; both selection calls always run.
            lTagObject.View.SetSelectedProperty(lTagObject, false);
            lTagObject.View.SetSelectedItem(lTagObject, false);
            return res;
        }
    }
}
