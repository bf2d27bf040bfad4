//
// Name:        RbsFlowchartRuleMemento.cs
//
// Description: RBS Flowchart Rule Memento
//

using System.Collections;

using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// RBS Flowchart Rule Memento class
    /// </summary>
    public class RbsFlowchartRuleMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private FlowchartRule _flowchartRule;
        private int _index;
        private int _loIndex;

        ///////////////////////////////////////////////////////////////////
        // Purpose: Initializes a new instance of the RbsFlowchartRuleMemento class
        // Entry:   index = index into target (documents) array
        //          loIndex = index into Flowchart Rules array
        //          flowchartRule = copy of flowchart rule to store
        ///////////////////////////////////////////////////////////////////
        public RbsFlowchartRuleMemento(int index, int loIndex, FlowchartRule flowchartRule)
        {
            this._index = index;
            this._loIndex = loIndex;
            this._flowchartRule = flowchartRule;
        }

        #region RuleBasedSystemMemento Members

        ///////////////////////////////////////////////////////////////////
        // Purpose: Restores a flowchart rule to a target from the saved flowchart rule
        // Entry:   target = ArrayList (documents) containing RbsRule item
        // Exit:    RbsFlowchartRuleMemento is a copy of the RbsFlowchartRule in target
        //          before the flowchart rule is replaced by this flowchart rule data
        ///////////////////////////////////////////////////////////////////
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
			// The index is only meaningful while FlowchartRules has the same order it had at
			// capture; an insert or remove undone out of sequence would shift it.
			FlowchartRule crumb = ((RBSDocument)target[this._index]).RulesConfig.FlowchartRules[this._loIndex];
			// Clone before copy: the returned memento must hold the state as it was before this
			// restore.
			RbsFlowchartRuleMemento memento = new RbsFlowchartRuleMemento(this._index, this._loIndex, crumb.Clone());
			// logically replace the flowchart rule
			crumb.Copy(this._flowchartRule);
			return memento;
        }

        #endregion
    }
}
