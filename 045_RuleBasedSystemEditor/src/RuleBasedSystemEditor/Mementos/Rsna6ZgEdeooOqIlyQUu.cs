namespace RuleBasedSystemEditor.Mementos
{
	/// <summary>
	/// The undo of an action's removal (RemoveActionMemento.Restore) under the name it calls: it puts
	/// the action back where it was, as ActionInsertMemento does.
	/// </summary>
	internal class Rsna6ZgEdeooOqIlyQUu : ActionInsertMemento
	{
		public Rsna6ZgEdeooOqIlyQUu(int docIdx, int actionIndex, object initialObject)
			: base(docIdx, actionIndex, initialObject)
		{
		}
	}
}
