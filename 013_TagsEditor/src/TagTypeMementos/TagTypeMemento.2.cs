/*
 * Undo/redo snapshot for a row's type together with its dimension and three sizes. Restore
 * resolves the object at the stored path and builds the inverse memento from the row's current
 * values. The name segment comes from Name.ValueString for an ITag or from Name for a TagManager.
 * All stored values are then written with undo recording suspended, and there is no check that
 * they were kept.
 */
using System.Linq;
using Memento;
using TagsEditor;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagTypeMementos;

internal class TagTypeMemento : TagMemento
{
	private int _index;

	private string _type = "";

	private int _dimension;

	private int _size1;

	private int _size2;

	private int _size3;

	private object _actingTagPath = "";

	public TagTypeMemento(int index, string type, int dimension, int size1, int size2, int size3, string actingTagName)
	{
		_index = index;
		_type = type;
		_dimension = dimension;
		_size1 = size1;
		_size2 = size2;
		_size3 = size3;
		_actingTagPath = actingTagName;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		Kernel.Tag.ITypeString typeString = data.GetTagFromTagObject(data.TagObject, ((string)_actingTagPath).Split('.').ToList());
		// This stays null when the resolved object is neither an ITag nor a TagManager. The stored
		// values are still applied in that case.
		IMemento<VirtualizingCollection<TagWrapper>> result = null;
		if (typeString is Kernel.Tag.ITag)
		{
			result = new TagTypeMemento(_index, data.Type, data.Dimension, data.Size1, data.Size2, data.Size3, (typeString as Kernel.Tag.ITag).Name.ValueString.Split('/')[1]);
		}
		else if (typeString is Kernel.Tag.TagManager)
		{
			result = new TagTypeMemento(_index, data.Type, data.Dimension, data.Size1, data.Size2, data.Size3, (typeString as Kernel.Tag.TagManager).Name.Split('/')[1]);
		}
		// Undo recording is off across all six setters and is turned back on only after the
		// selection calls.
		TView.allowUndoRedo = false;
		data.Index = _index;
		data.Type = (string)_type;
		data.Dimension = _dimension;
		data.Size1 = _size1;
		data.Size2 = _size2;
		data.Size3 = _size3;
		data.View.SetSelectedProperty(data, _select: false);
		data.View.SetSelectedItem(data, _select: false);
		TView.allowUndoRedo = true;
		return result;
	}
}
