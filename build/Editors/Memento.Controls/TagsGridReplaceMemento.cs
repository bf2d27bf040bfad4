using System.Collections;
using System.Collections.Generic;
using Editors.Controls;

namespace Memento.Controls
{
    /// <summary>
    /// Undo step of a row edited in a tags grid: before the edit, the row at editingIndex held tag
    /// and item. Restore writes them back; the returned step writes the edited values again.
    /// </summary>
    public class TagsGridReplaceMemento : IMemento<ArrayList>
    {
        private readonly int _listIndex;
        private readonly int _updatedIndex;
        private readonly int _editingIndex;
        private readonly string _tag;
        private readonly string _item;

        public TagsGridReplaceMemento(int listIndex, int updatedIndex, int editingIndex, string tag, string item)
        {
            _listIndex = listIndex;
            _updatedIndex = updatedIndex;
            _editingIndex = editingIndex;
            _tag = tag;
            _item = item;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            IList list = (IList)target[_listIndex];
            TagsListItem row = (TagsListItem)list[_editingIndex];
            TagsGridReplaceMemento redo = new TagsGridReplaceMemento(_listIndex, _updatedIndex, _editingIndex, row.Tag, row.Item);
            row.Tag = _tag;
            row.Item = _item;
            if (_updatedIndex >= 0 && target[_updatedIndex] is List<TagsListItem> updated && !updated.Contains(row))
                updated.Add(row);
            return redo;
        }
    }
}
