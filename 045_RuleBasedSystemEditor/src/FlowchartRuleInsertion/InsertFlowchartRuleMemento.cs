/*
 * Undo/redo step that puts a stored flowchart rule back into one document's flowchart rule list.
 * It returns the removal memento for the same position, so restoring that memento takes the rule
 * out again.
 */
using Kernel.Collections;
using Memento;
using System;
using System.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using FlowchartRuleRemoval;

namespace FlowchartRuleInsertion
{
    internal class InsertFlowchartRuleMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        /// <summary>
        /// Position of the document in the target list passed to Restore.
        /// </summary>
        private int _index;
        /// <summary>
        /// Position within that document's flowchart rules where the rule is inserted.
        /// </summary>
        private int _loIndex;
        private Object _clipboard;

        public InsertFlowchartRuleMemento(int index, int loIndex, FlowchartRule clipboard)
        {
            this._index = index;
            this._loIndex = loIndex;
            this._clipboard = clipboard;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<FlowchartRule> items = ((RBSDocument)target[this._index]).RulesConfig.FlowchartRules;
            IMemento<ArrayList> memento = new RemoveFlowchartRuleMemento(this._index, this._loIndex);
            // A clone is inserted rather than the stored object, so this memento's copy stays
            // apart from the list item.
            items.Insert(this._loIndex, ((FlowchartRule)this._clipboard).Clone());
            return memento;
        }
    }
}
