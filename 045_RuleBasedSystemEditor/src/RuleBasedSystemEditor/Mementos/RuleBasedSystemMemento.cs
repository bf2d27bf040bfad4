/*
 * Abstract base type that fixes every editor memento's target to an ArrayList of documents.
 */
namespace RuleBasedSystemEditor.Mementos
{
	using Memento;
	using RuleBasedSystemEditor.Properties;
    using System.Collections;

	public abstract class RuleBasedSystemMemento : IMemento<ArrayList>
	{
		public abstract IMemento<ArrayList> Restore(ArrayList target);
	}
}
