/*
 * Undo/redo snapshot for a row's second size. It works the same way as the Size1 memento: resolve
 * the tag by path, capture the current Size2 and AtomicName as the inverse, then write the stored
 * value.
 */
using System.Linq;
using Memento;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagSize2Mementos;

internal class TagSize2Memento : TagMemento
{
	private int _index;

	private int _size2;

	private object _actingTagName = "";

	public TagSize2Memento(int index, int size2, string actingTagName)
	{
		_index = index;
		_size2 = size2;
		_actingTagName = actingTagName;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		Kernel.Tag.ITypeString typeString = data.GetTagFromTagObject(data.TagObject, ((string)_actingTagName).Split('.').ToList());
		IMemento<VirtualizingCollection<TagWrapper>> result = new TagSize2Memento(_index, data.Size2, typeString.AtomicName);
		data.Index = _index;
		data.Size2 = _size2;
		// A rejected value gives null and skips the selection update. For example, stored 5 and
		// setter result 3 mean no redo snapshot.
		if (data.Size2 != _size2)
		{
			return null;
		}
		data.View.SetSelectedProperty(data, _select: false);
		data.View.SetSelectedItem(data, _select: false);
		return result;
	}
}
