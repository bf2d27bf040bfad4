/*
 * Reinserts a saved expression at a stored position inside one rule of a document taken from the
 * target list. It returns a remove memento for that same document, rule and position, which
 * reverses the insertion.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using RemoveRuleExpressionMementos;
using System.Collections;

namespace InsertRuleExpressionMementos
{
    internal class InsertRuleExpressionMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _rbsIndex;
        private int _ruleIndex;
        private int _expIndex;
        private RuleExpression _value;

        public InsertRuleExpressionMemento(int index, int ruleIndex, int expIndex, RuleExpression value)
        {
            _rbsIndex = index;
            _ruleIndex = ruleIndex;
            _expIndex = expIndex;
            _value = value;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            var rule = document.RulesConfig.Rules[_ruleIndex];
            // The inverse needs only the indices: after this insert, removing at _expIndex takes
            // out exactly the expression added here.
            var memento = new RemoveRuleExpressionMemento(_rbsIndex, _ruleIndex, _expIndex) as IMemento<ArrayList>;
            //Core process
            rule.Expressions.Insert(_expIndex, _value);
            return memento;
        }
    }
}
