/*
 * Undo/redo step that removes the flowchart rule at a stored position in one document. It returns
 * an insertion memento holding that rule, so the removal and insertion classes reverse each other.
 */
using Kernel.Collections;
using Memento;
using System.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using FlowchartRuleInsertion;

namespace FlowchartRuleRemoval
{
    internal class RemoveFlowchartRuleMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _index;
        private int _loIndex;

        public RemoveFlowchartRuleMemento(int index, int loIndex)
        {
            this._index = index;
            this._loIndex = loIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<FlowchartRule> items = ((RBSDocument)target[this._index]).RulesConfig.FlowchartRules;
            // The rule is read before RemoveAt so the returned memento can put it back. For a
            // position past the end, such as loIndex 3 with 3 rules, it is null.
            FlowchartRule lo = items.Count > this._loIndex ? items[this._loIndex] : null;
            IMemento<ArrayList> memento = new InsertFlowchartRuleMemento(this._index, this._loIndex, lo);
            // An out-of-range position removes nothing and leaves the list unchanged.
            if (items.Count > this._loIndex)
            {
                items.RemoveAt(this._loIndex);
            }
            return memento;
        }
    }
}
