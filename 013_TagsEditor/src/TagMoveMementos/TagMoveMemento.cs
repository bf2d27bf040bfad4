/*
 * Undoes and redoes a change to the tag object's Size3 value. Restore resolves a sub-tag from the
 * stored dot path just to take its AtomicName. It pairs that name with the current Size3 in the
 * inverse memento, then assigns the saved size.
 */
using System.Linq;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagMoveMementos
{
    class TagMoveMemento : TagMemento
    {
        private int _index;
        private int _size;
        private string _oldValue;
        public TagMoveMemento(int index, int size, string oldValue)
        {
            _oldValue = "";
            _index = index;
            _size = size;
            _oldValue = oldValue;
        }
        public override Memento.IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tagList)
        {
            var lTagObject = tagList[_index].Data;
            var tagCurr = lTagObject.GetTagFromTagObject(lTagObject.TagObject, _oldValue.Split('.').ToList());
            Memento.IMemento<VirtualizingCollection<TagWrapper>> res = new TagMoveMemento(_index, lTagObject.Size3, tagCurr.AtomicName);
            lTagObject.Index = _index;
            lTagObject.Size3 = _size;
            // If the setter rejects or alters the value, null is returned and the selection stays
            // as it was.
            if (lTagObject.Size3 != _size)
            {
                return null;
            }
            lTagObject.View.SetSelectedProperty(lTagObject, false);
            lTagObject.View.SetSelectedItem(lTagObject, false);
            return res;
        }
    }
}
