//
// Name:        RbsRuleExpressionMemento.cs
//
// Description: RBS Rule Expression Memento
//

using System.Collections;

using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// RBS Rule Expression Memento class
    /// </summary>
    public class RbsRuleExpressionMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private RuleExpression _ruleExpression;
        private int _index;
        private int _ruleIndex;
        private int _ruleExpressionIndex;

        ///////////////////////////////////////////////////////////////////
        // Purpose: Initializes a new instance of the RbsRuleExpressionMemento class
        // Entry:   index = index into target (documents) array
        //          ruleIndex = index into Rules array
        //          ruleExpressionIndex = index into Expressions array
        //          ruleExpression = copy of rule expression to store
        ///////////////////////////////////////////////////////////////////
        public RbsRuleExpressionMemento(int index, int ruleIndex, int ruleExpressionIndex, RuleExpression ruleExpression)
        {
            this._index = index;
            this._ruleIndex = ruleIndex;
            this._ruleExpressionIndex = ruleExpressionIndex;
            this._ruleExpression = ruleExpression;
        }

        #region RuleBasedSystemMemento Members

        ///////////////////////////////////////////////////////////////////
        // Purpose: Restores a rule expression to a target from the saved rule expression
        // Entry:   target = ArrayList (documents) containing RbsRule item
        // Exit:    RbsRuleExpressionMemento is a copy of the RbsRuleExpression in target
        //          before the rule expression is replaced by this rule expression data
        ///////////////////////////////////////////////////////////////////
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
			// Indexes are resolved at restore time, not at capture time, so they must still point
			// at the same rule and expression when this runs; an earlier undo that shifts the
			// Rules or Expressions lists would make this address a different item.
			RuleExpression re = ((RBSDocument)target[this._index]).RulesConfig.Rules[this._ruleIndex].Expressions[this._ruleExpressionIndex];
			// The opposite snapshot is taken before the copy below; reversing these two steps
			// would make the returned memento hold the new state instead of the state being
			// replaced.
			RbsRuleExpressionMemento memento = new RbsRuleExpressionMemento(this._index, this._ruleIndex, this._ruleExpressionIndex, re.Clone());
			// logically replace the rule expression
			re.Copy(this._ruleExpression);
			return memento;
        }

        #endregion
    }
}
