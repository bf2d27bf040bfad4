/*
 * Removes a rule from a document's rule list and returns an insert memento that can put it back.
 * Each rule's NextOperator links it to the following rule. So the removed rule's operator passes
 * to its predecessor, and the predecessor's earlier operator is saved in the returned memento.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using InsertRuleMementos;
using System.Collections;

namespace RemoveRuleMementos
{
    internal class RemoveRuleMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _rbsIndex;
        private int _ruleIndex;

        public RemoveRuleMemento(int index, int ruleIndex)
        {
            _rbsIndex = index;
            _ruleIndex = ruleIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            Rule deletedRule = document.RulesConfig.Rules.Count > _ruleIndex ? document.RulesConfig.Rules[_ruleIndex] : null;
            // Stays null if the index is past the end, in which case nothing changes and no
            // inverse is returned.
            IMemento<ArrayList> memento = null;
            if (document.RulesConfig.Rules.Count > _ruleIndex)
            {
                // Index 0 has no predecessor, so an empty string is stored; InsertRuleMemento
                // skips the operator step at index 0.
                var oldValue = _ruleIndex > 0 ? document.RulesConfig.Rules[_ruleIndex - 1].NextOperator : "";
                memento = new InsertRuleMemento(_rbsIndex, _ruleIndex, oldValue, deletedRule);
                // Example: removing rule 2 of [A, B, C, D] copies C's operator onto B, so B now
                // links onward to D just as C did.
                if (_ruleIndex > 0 && document.RulesConfig.Rules[_ruleIndex - 1] != null)
                {
                    var operatorValue = document.RulesConfig.Rules[_ruleIndex].NextOperator;
                    document.RulesConfig.Rules[_ruleIndex - 1].NextOperator = operatorValue;
                }
                //Core process
                document.RulesConfig.Rules.RemoveAt(_ruleIndex);
            }
            return memento;
        }
    }
}
