/*
 * Reinserts a saved rule into a document's rule list and gives the preceding rule back the
 * NextOperator it held before. It returns a remove memento for the same position as the inverse.
 */
using Memento;
using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using RemoveRuleMementos;
using System.Collections;

namespace InsertRuleMementos
{
    internal class InsertRuleMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _rbsIndex;
        private int _ruleIndex;
        private Rule _value;
        private string _oldOperatorValue;

        public InsertRuleMemento(int index, int ruleIndex, string operatorValue, Rule value)
        {
            _rbsIndex = index;
            _ruleIndex = ruleIndex;
            _oldOperatorValue = operatorValue;
            _value = value;
        }

        public override IMemento<ArrayList> Restore(ArrayList target)
        {
            var document = (RBSDocument)target[_rbsIndex];
            var memento = new RemoveRuleMemento(_rbsIndex, _ruleIndex) as IMemento<ArrayList>;
            //Core process
            if (_ruleIndex > 0)
                document.RulesConfig.Rules[_ruleIndex - 1].NextOperator = _oldOperatorValue;
            document.RulesConfig.Rules.Insert(_ruleIndex, _value);
            return memento;
        }
    }
}
