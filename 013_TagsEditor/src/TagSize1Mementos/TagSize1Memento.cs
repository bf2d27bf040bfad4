/*
 * Undo/redo snapshot for a row's first size. Restore resolves the tag through the stored
 * dot-separated path and uses its AtomicName as the path for the inverse memento. It then captures
 * the current Size1 and writes the stored value.
 */
using System.Linq;
using Memento;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagSize1Mementos;

internal class TagSize1Memento : TagMemento
{
	private int _index;

	private int _size1;

	private object _actingTagPath = "";

	public TagSize1Memento(int index, int size1, string actingTagName)
	{
		_index = index;
		_size1 = size1;
		_actingTagPath = actingTagName;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		Kernel.Tag.ITypeString typeString = data.GetTagFromTagObject(data.TagObject, ((string)_actingTagPath).Split('.').ToList());
		IMemento<VirtualizingCollection<TagWrapper>> result = new TagSize1Memento(_index, data.Size1, typeString.AtomicName);
		data.Index = _index;
		data.Size1 = _size1;
		// If the setter did not keep the value, it returns null with no inverse memento and leaves
		// the selection untouched. Undo recording is never switched off here.
		if (data.Size1 != _size1)
		{
			return null;
		}
		data.View.SetSelectedProperty(data, _select: false);
		data.View.SetSelectedItem(data, _select: false);
		return result;
	}
}
