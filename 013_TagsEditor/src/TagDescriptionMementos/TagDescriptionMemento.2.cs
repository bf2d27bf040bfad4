/*
 * Undo/redo snapshot for a tag's description. Restore resolves the tag from the row at the stored
 * index by splitting the stored path on '.'. It builds the inverse memento from the current name
 * segment and description, writes the stored text directly, and then updates the selection. The
 * returned memento reverses this restore.
 */
using System.Linq;
using Memento;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace TagDescriptionMementos;

internal class TagDescriptionMemento : TagMemento
{
	private int _index;

	private object _actingTagPath = "";

	private object _newDescription = "";

	public TagDescriptionMemento(int index, string actingTagName, string newDescription)
	{
		_index = index;
		_actingTagPath = actingTagName;
		_newDescription = newDescription;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		Kernel.Tag.ITag tag = data.GetTagFromTagObject(data.TagObject, ((string)_actingTagPath).Split('.').ToList()) as Kernel.Tag.ITag;
		// Captured first, so it holds the old description. The name needs a '/' because segment
		// [1] is read.
		TagDescriptionMemento result = new TagDescriptionMemento(_index, tag.Name.ValueString.Split('/')[1], tag.Description.ValueString);
		data.Index = _index;
		tag.Description.ValueString = (string)_newDescription;
		bool flag = false;
		if (data.View.CanReselectInUndoRedo && data.View.TagList.SelectedItem is DataWrapper<TagWrapper> selected && (object)selected.Data != data)
		{
			flag = true;
		}
		if (flag)
		{
			data.View.SetSelectedProperty(data, _select: false);
		}
		// Unlike the URI memento, this passes _select false, so the row is not left selected.
		data.View.SetSelectedItem(data, _select: false);
		return result;
	}
}
