/*
 * Removes one action by index from a document's action list. It returns an insert memento carrying
 * that index and the removed action, so the removal can be undone.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using System.Collections;

namespace RemoveActionMementos
{
    internal class RemoveActionMemento : RuleBasedSystemMemento, IRbsActionRefreshViewMemento
    {
        private int _rbsIndex;
        private int _actionIndex;

        public RemoveActionMemento(int index, int actionIndex)
        {
            _rbsIndex = index;
            _actionIndex = actionIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            var actions = document.RulesConfig.Actions;
            // If the index is past the end, nothing is removed below and the returned memento
            // carries null as its action.
            var oldAction = actions.Count > _actionIndex ? actions[_actionIndex] : null;
            var memento = new ActionInsertMemento(_rbsIndex, _actionIndex, oldAction);
            //Core process
            if (actions.Count > _actionIndex)
                actions.RemoveAt(_actionIndex);
            return memento;
        }
    }
}
