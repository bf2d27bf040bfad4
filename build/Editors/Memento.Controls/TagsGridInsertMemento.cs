using System.Collections;
using System.Collections.Generic;
using Editors.Controls;

namespace Memento.Controls
{
    /// <summary>
    /// Undo step of a row inserted in a tags grid. The target holds, at listIndex, the grid's rows
    /// (TagsGrid.oTagsList) and, at updatedIndex, its changed rows (TagsGrid.UpdatedItems).
    /// Restore takes the row out again; the returned step puts it back.
    /// </summary>
    public class TagsGridInsertMemento : IMemento<ArrayList>
    {
        private readonly int _listIndex;
        private readonly int _updatedIndex;
        private readonly int _editingIndex;
        private readonly bool _refresh;

        public TagsGridInsertMemento(int listIndex, int updatedIndex, int editingIndex, bool refresh)
        {
            _listIndex = listIndex;
            _updatedIndex = updatedIndex;
            _editingIndex = editingIndex;
            _refresh = refresh;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            IList list = (IList)target[_listIndex];
            TagsListItem item = (TagsListItem)list[_editingIndex];
            list.RemoveAt(_editingIndex);
            if (_updatedIndex >= 0 && target[_updatedIndex] is List<TagsListItem> updated)
                updated.Remove(item);
            return new TagsGridRemoveMemento(_listIndex, _updatedIndex, _editingIndex, item, _refresh);
        }
    }
}
