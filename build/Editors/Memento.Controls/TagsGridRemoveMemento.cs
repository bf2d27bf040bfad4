using System.Collections;
using System.Collections.Generic;
using Editors.Controls;

namespace Memento.Controls
{
    /// <summary>
    /// Undo step of a row removed from a tags grid: the row itemOldValue stood at selectedIndex.
    /// Restore puts it back there; the returned step takes it out again.
    /// </summary>
    public class TagsGridRemoveMemento : IMemento<ArrayList>
    {
        private readonly int _listIndex;
        private readonly int _updatedIndex;
        private readonly int _selectedIndex;
        private readonly TagsListItem _itemOldValue;
        private readonly bool _refresh;

        public TagsGridRemoveMemento(int listIndex, int updatedIndex, int selectedIndex, TagsListItem itemOldValue, bool refresh)
        {
            _listIndex = listIndex;
            _updatedIndex = updatedIndex;
            _selectedIndex = selectedIndex;
            _itemOldValue = itemOldValue;
            _refresh = refresh;
        }

        public IMemento<ArrayList> Restore(ArrayList target)
        {
            IList list = (IList)target[_listIndex];
            int index = _selectedIndex < 0 || _selectedIndex > list.Count ? list.Count : _selectedIndex;
            list.Insert(index, _itemOldValue);
            if (_updatedIndex >= 0 && target[_updatedIndex] is List<TagsListItem> updated && !updated.Contains(_itemOldValue))
                updated.Add(_itemOldValue);
            return new TagsGridInsertMemento(_listIndex, _updatedIndex, index, _refresh);
        }
    }
}
