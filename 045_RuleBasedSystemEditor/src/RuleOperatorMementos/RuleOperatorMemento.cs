/*
 * Replaces the NextOperator of one rule in a document with a stored value. It returns a memento of
 * the same kind holding the value it replaced, so repeated Restore calls switch back and forth
 * between the two operators.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using System.Collections;

namespace RuleOperatorMementos
{
    internal class RuleOperatorMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _rbsIndex;
        private int _ruleIndex;
        private string _oldValue;

        public RuleOperatorMemento(int index, int ruleIndex, string value)
        {
            _rbsIndex = index;
            _ruleIndex = ruleIndex;
            _oldValue = value;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            var rule = document.RulesConfig.Rules[_ruleIndex];
            // The current operator is read before the write below; doing these in the other order
            // would save the new value and make the inverse change nothing.
            var memento = new RuleOperatorMemento(_rbsIndex, _ruleIndex,
                                                                        rule.NextOperator) as IMemento<ArrayList>;
            //Core process
            document.RulesConfig.Rules[_ruleIndex].NextOperator = _oldValue;
            
            return memento;
        }
    }
}
