/*
 * Abstract base for mementos that restore state into an ArrayList of groups.
 */
using System.Collections;
using Memento;

namespace TagsGroupEditor.Mementos;

public abstract class TagsGroupMemento : IMemento<ArrayList>
{
	public abstract IMemento<ArrayList> Restore(ArrayList target);

	protected TagsGroupMemento()
	{
	}
}
