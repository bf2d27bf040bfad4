/*
 * Undo/redo step that inserts a stored logical operator at a position in one document's operator
 * list. It returns the removal memento that undoes that insertion.
 */
using Kernel.Collections;
using Memento;
using System;
using System.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using LogicalOperatorRemoval;

namespace LogicalOperatorInsertion
{
    internal class InsertLogicalOperatorMemento : RuleBasedSystemMemento, IRbsActionRefreshViewMemento
    {
        private int _index;
        private int _loIndex;
        /// <summary>
        /// Held as Object; Restore reads it through an as-cast to LogicalOperator.
        /// </summary>
        private Object _clipboard;

        public InsertLogicalOperatorMemento(int index, int loIndex, Object clipboard)
        {
            this._index = index;
            this._loIndex = loIndex;
            this._clipboard = clipboard;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            PHIObservableCollection<LogicalOperator> items = ((RBSDocument)target[this._index]).RulesConfig.LogicalOperators;
            IMemento<ArrayList> memento = new RemoveLogicalOperatorMemento(this._index, this._loIndex);
            // Unlike the flowchart insertion, the stored object itself is inserted, not a clone.
            // Because of the as-cast, a value that is not a LogicalOperator goes in as null.
            items.Insert(this._loIndex, this._clipboard as LogicalOperator);
            return memento;
        }
    }
}
