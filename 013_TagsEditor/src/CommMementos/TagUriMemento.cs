/*
 * Undo/redo snapshot for a tag's communication URI. Restore finds the row by index and resolves
 * the tag through its dot-separated path. It records the tag's current name segment and URI as the
 * inverse memento, writes the stored URI after passing it through CommURI, and then moves the
 * selection to the row.
 */
using System.Linq;
using Kernel.Helpers;
using Memento;
using TagsEditor.Controls.TagsList;
using TagsEditor.Mementos;
using WPFHelpers.DataVirtualization;

namespace CommMementos;

internal class TagUriMemento : TagMemento
{
	private int _index;

	private object _actingTagName = "";

	private object _newUri = "";

	public TagUriMemento(int index, string actingTagName, string newUri)
	{
		_index = index;
		_actingTagName = actingTagName;
		_newUri = newUri;
	}

	public override IMemento<VirtualizingCollection<TagWrapper>> Restore(VirtualizingCollection<TagWrapper> tags)
	{
		TagWrapper data = tags[_index].Data;
		Kernel.Tag.ITag tag = data.GetTagFromTagObject(data.TagObject, ((string)_actingTagName).Split('.').ToList()) as Kernel.Tag.ITag;
		// Built before any change, so it holds the pre-restore URI. The name must contain a '/',
		// because segment [1] is taken.
		TagUriMemento result = new TagUriMemento(_index, tag.Name.ValueString.Split('/')[1], tag.Comm.ValueString);
		data.Index = _index;
		Kernel.Helpers.ICommURI iCommURI = new CommURI((string)_newUri);
		tag.Comm.ValueString = iCommURI.Uri;
		bool flag = false;
		// The old selection is cleared only when reselection is allowed and a different row is
		// selected.
		if (data.View.CanReselectInUndoRedo && data.View.TagList.SelectedItem is DataWrapper<TagWrapper> selected && (object)selected.Data != data)
		{
			flag = true;
		}
		if (flag)
		{
			data.View.SetSelectedProperty(data, _select: false);
		}
		data.View.SetSelectedItem(data, _select: true);
		return result;
	}
}
