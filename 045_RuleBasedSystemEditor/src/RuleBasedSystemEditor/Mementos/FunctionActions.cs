/*
 * ActionInsertMemento inserts a stored action into a document's RulesConfig.Actions at a fixed
 * index. Its Restore returns a RemoveActionMemento for the same document and position, so repeated
 * undo and redo alternate between the two. The class also implements IRbsActionRefreshViewMemento.
 * That interface declares no members, so it only marks the memento by type.
 */
namespace RuleBasedSystemEditor.Mementos
{
	using Kernel.Collections;
	using Memento;
	using RemoveActionMementos;
	using RuleBasedSystemEditor;
	using RuleBasedSystemEditor.Mementos;
	using RuleBasedSystemEditor.Properties;
	using System.Collections;

	internal class ActionInsertMemento : RuleBasedSystemMemento, IRbsActionRefreshViewMemento
	{
        private int m_docIdx;
        private int m_index;
        private object m_action;

        public ActionInsertMemento(int docIdx, int actionIndex, object initialObject)
        {
            m_docIdx = docIdx;
            m_index = actionIndex;
            m_action = initialObject;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<Action> actionList = ((RBSDocument)target[m_docIdx]).RulesConfig.Actions;
            IMemento<ArrayList> newMemento = new RemoveActionMemento(m_docIdx, m_index);
            // The returned remove memento depends on the action landing exactly at m_index.
            actionList.Insert(m_index, m_action as Action);
            return newMemento;
        }
    }
}


namespace RuleBasedSystemEditor.Mementos
{
	using RuleBasedSystemEditor;
	using RuleBasedSystemEditor.Properties;

	public interface IRbsActionRefreshViewMemento
	{
	}
}
