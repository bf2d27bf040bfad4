/*
 * Removes one expression from a rule of a document in the target list. It returns an insert
 * memento holding the removed expression and its position, which pairs with that memento's own
 * remove inverse.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using InsertRuleExpressionMementos;
using System.Collections;

namespace RemoveRuleExpressionMementos
{
    internal class RemoveRuleExpressionMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _rbsIndex;
        private int _ruleIndex;
        private int _expIndex;

        public RemoveRuleExpressionMemento(int index, int ruleIndex, int expIndex)
        {
            _rbsIndex = index;
            _ruleIndex = ruleIndex;
            _expIndex = expIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            Rule rule = document.RulesConfig.Rules[_ruleIndex];
            // The expression is captured before removal so the returned memento can put it back at
            // the same index.
            var expRuleIexibleGridView = rule.Expressions[_expIndex];
            var memento = new InsertRuleExpressionMemento(_rbsIndex, _ruleIndex, _expIndex, expRuleIexibleGridView) as IMemento<ArrayList>;
            //Core process
            if (rule.Expressions.Count > _expIndex)
                rule.Expressions.RemoveAt(_expIndex);
            return memento;
        }
    }
}
