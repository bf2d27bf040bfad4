/*
 * Undo/redo step for one tag name, located by group and item position. Restore writes the stored
 * name back and returns a memento holding the name it replaced.
 */
using System.Collections;
using System.Collections.Generic;
using Memento;
using TagsGroupEditor;
using TagsGroupEditor.Mementos;

namespace TagNameMementos;

internal class TagNameMemento : TagsGroupMemento
{
	private string tagName;

	private int groupIndex;

	private int itemIndex;

	public TagNameMemento(int groupIndex, int itemIndex, string tagName)
	{
		this.groupIndex = groupIndex;
		this.tagName = tagName;
		this.itemIndex = itemIndex;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		IMemento<ArrayList> result = null;
		// A negative item index changes nothing and returns null.
		if (this.itemIndex >= 0)
		{
			IList<TagsGroupItem> list = target[this.groupIndex] as IList<TagsGroupItem>;
			TagsGroupItem tagsGroupItem = list[this.itemIndex];
			// The current name is captured before being overwritten, so the returned memento can
			// reverse this step.
			result = new TagNameMemento(this.groupIndex, this.itemIndex, tagsGroupItem.TagName);
			tagsGroupItem.TagName = this.tagName;
		}
		return result;
	}
}
