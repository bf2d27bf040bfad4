//
// Name:        RbsLogicalOperatorMemento.cs
//
// Description: RBS Logical Operator Memento
//

using System.Collections;

using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// RBS Logical Operator Memento class
    /// </summary>
    public class RbsLogicalOperatorMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private LogicalOperator _logicalOperator;
        private int _index;
        private int _loIndex;

        ///////////////////////////////////////////////////////////////////
        // Purpose: Initializes a new instance of the RbsLogicalOperatorMemento class
        // Entry:   index = index into target (documents) array
        //          loIndex = index into Logical Operators array
        //          lo = copy of logical operator to store
        ///////////////////////////////////////////////////////////////////
        public RbsLogicalOperatorMemento(int index, int loIndex, LogicalOperator lo)
        {
            this._index = index;
            this._loIndex = loIndex;
            this._logicalOperator = lo;
        }

        #region RuleBasedSystemMemento Members

        ///////////////////////////////////////////////////////////////////
        // Purpose: Restores a logical operator to a target from the saved logical operator
        // Entry:   target = ArrayList (documents) containing RbsRule item
        // Exit:    RbsLogicalOperatorMemento is a copy of the RbsLogicalOperator in 
        //          target before the logical operator is replaced by this logical operator data
        ///////////////////////////////////////////////////////////////////
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
			// The logical operator is found by position each time, so the list order must match
			// the order it had when this memento was created.
			LogicalOperator crumb = ((RBSDocument)target[this._index]).RulesConfig.LogicalOperators[this._loIndex];
			// The current state is cloned first so that redo can put it back; the clone also keeps
			// the returned memento from sharing the object that the next line overwrites.
			RbsLogicalOperatorMemento memento = new RbsLogicalOperatorMemento(this._index, this._loIndex, crumb.Clone());
			// logically replace the logical operator
			crumb.Copy(this._logicalOperator);
			return memento;
        }

        #endregion
    }
}
