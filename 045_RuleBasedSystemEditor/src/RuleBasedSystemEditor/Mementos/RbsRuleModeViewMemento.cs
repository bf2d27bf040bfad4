//
// Name:        RbsRuleModeViewMemento.cs
//
// Description: RBS Rule Mode View Memento - changed only by a change in Mode view.
//

using System.Collections;

namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// RBS Rule Mode View Memento class
    /// </summary>
    public class RbsRuleModeViewMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int _modeView;
        private int _index;

        ///////////////////////////////////////////////////////////////////
        // Purpose: Initializes a new instance of the RbsRuleModeViewMemento class
        // Entry:   index = index into target (documents) array
        //          modeView = mode view to store
        ///////////////////////////////////////////////////////////////////
        public RbsRuleModeViewMemento(int index, int modeView)
        {
            this._index = index;
            this._modeView = modeView;
        }

        #region RuleBasedSystemMemento Members

        ///////////////////////////////////////////////////////////////////
        // Purpose: Restores the Mode View to a target from the saved Mode View
        // Entry:   target = ArrayList (documents) containing RbsRule item
        // Exit:    RbsRuleModeViewMemento is a copy of the RbsModeView in target
        //          before the rule Mode View is replaced by this Mode View data
        ///////////////////////////////////////////////////////////////////
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
            // Only an int is stored here, so no clone is needed to keep the two snapshots apart.
            RBSDocument rbsDocument = (RBSDocument)target[this._index];
            // Reads the current mode view before it is overwritten; this value becomes the redo
            // state.
            RbsRuleModeViewMemento memento = new RbsRuleModeViewMemento(this._index, rbsDocument.RulesConfig.ModeView);
			// logically replace the rule mode view
			rbsDocument.RulesConfig.ModeView = this._modeView;
			return memento;
        }

        #endregion
    }
}
