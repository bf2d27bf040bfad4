//
// Name:        RbsGoalMemento.cs
//
// Description: RBS Goal Memento
//

using System.Collections;

using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Mementos
{
    /// <summary>
    /// RBS Goal Memento class
    /// </summary>
    public class RbsGoalMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private Goal _goal;
        private int _index;
        private int _loIndex;

        ///////////////////////////////////////////////////////////////////
        // Purpose: Initializes a new instance of the RbsGoalMemento class
        // Entry:   index = index into target (documents) array
        //          loIndex = index into Goals array
        //          goal = copy of goal to store
        ///////////////////////////////////////////////////////////////////
        public RbsGoalMemento(int index, int loIndex, Goal goal)
        {
            this._index = index;
            this._loIndex = loIndex;
            this._goal = goal;
        }

        #region RuleBasedSystemMemento Members

        ///////////////////////////////////////////////////////////////////
        // Purpose: Restores a goal to a target from the saved goal
        // Entry:   target = ArrayList (documents) containing RbsRule item
        // Exit:    RbsGoalMemento is a copy of the RbsGoal in target
        //          before the goal is replaced by this goal data
        ///////////////////////////////////////////////////////////////////
        public override Memento.IMemento<ArrayList> Restore(ArrayList target)
        {
			// The goal is located by document index and position in Goals, both taken when the
			// memento was created.
			Goal crumb = ((RBSDocument)target[this._index]).RulesConfig.Goals[this._loIndex];
			// The opposite snapshot captures a clone of the live goal before it is changed, so
			// undo and redo can alternate.
			RbsGoalMemento memento = new RbsGoalMemento(this._index, this._loIndex, crumb.Clone());
			// logically replace the goal
			crumb.Copy(this._goal);
			return memento;
        }

        #endregion
    }
}
