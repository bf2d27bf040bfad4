using System.Collections;
using System.Collections.Generic;
using Memento;
using TagsGroupEditor;
using TagsGroupEditor.Mementos;

namespace TagRemovalMementos;

/// <summary>
/// A tag row removed from the group (taken before the removal): restoring puts the row back at
/// its place, and the returned memento removes it again.
/// </summary>
internal class TagRemovalMemento : TagsGroupMemento
{
	private int groupIndex;

	private int itemIndex;

	private TagsGroupItem item;

	public TagRemovalMemento(int groupIndex, int itemIndex, TagsGroupItem item)
	{
		this.groupIndex = groupIndex;
		this.itemIndex = itemIndex;
		this.item = item;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		IList<TagsGroupItem> list = target[this.groupIndex] as IList<TagsGroupItem>;
		list.Insert(this.itemIndex, this.item);
		return new TagInsertionMemento(this.groupIndex, this.itemIndex);
	}
}

/// <summary>
/// A tag row put back by undo: restoring removes it again, and the returned memento puts it back.
/// </summary>
internal class TagInsertionMemento : TagsGroupMemento
{
	private int groupIndex;

	private int itemIndex;

	public TagInsertionMemento(int groupIndex, int itemIndex)
	{
		this.groupIndex = groupIndex;
		this.itemIndex = itemIndex;
	}

	public override IMemento<ArrayList> Restore(ArrayList target)
	{
		IList<TagsGroupItem> list = target[this.groupIndex] as IList<TagsGroupItem>;
		TagsGroupItem item = list[this.itemIndex];
		list.RemoveAt(this.itemIndex);
		return new TagRemovalMemento(this.groupIndex, this.itemIndex, item);
	}
}
