/*
 * Undo/redo step that removes the logical operator at a stored position in one document. It
 * returns an insertion memento carrying that same operator object for reversal.
 */
using Kernel.Collections;
using Memento;
using System.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using LogicalOperatorInsertion;

namespace LogicalOperatorRemoval
{
    internal class RemoveLogicalOperatorMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _index;
        private int _loIndex;

        public RemoveLogicalOperatorMemento(int index, int loIndex)
        {
            this._index = index;
            this._loIndex = loIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<LogicalOperator> items = ((RBSDocument)target[this._index]).RulesConfig.LogicalOperators;
            // Captured before removal; null when loIndex is not below Count, as with loIndex 2 on
            // a two-item list.
            LogicalOperator lo = items.Count > this._loIndex ? items[this._loIndex] : null;
            IMemento<ArrayList> memento = new InsertLogicalOperatorMemento(this._index, this._loIndex, lo);
            // The guard keeps RemoveAt from throwing on an out-of-range position. In that case
            // nothing is removed, but the returned memento is still produced.
            if (items.Count > this._loIndex)
            {
                items.RemoveAt(this._loIndex);
            }
            return memento;
        }
    }
}
