/*
 * Undo/redo step that removes the goal at a stored position in one rule base's goal list. Restore
 * reads the goal before removing it, so the insertion step it returns carries that goal back to
 * the same position.
 */
using System.Collections;

using Kernel;
using Memento;
using Kernel.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using GoalInsertionMementos;

namespace GoalRemovalMementos
{
    internal class GoalRemovalMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int ruleBaseIndex;
        private int goalIndex;

        public GoalRemovalMemento(int ruleBaseIndex, int goalIndex)
        {
            this.ruleBaseIndex = ruleBaseIndex;
            this.goalIndex = goalIndex;
        }

        public override IMemento<ArrayList> Restore(ArrayList docList)
        {
            PHIObservableCollection<Goal> goals = ((RBSDocument)docList[ruleBaseIndex]).RulesConfig.Goals;
            // An index past the end gives null here and leaves the list unchanged below; e.g. with
            // two goals and goalIndex 2, nothing is removed.
            Goal removedGoal = goals.Count > goalIndex ? goals[goalIndex] : null;
            IMemento<ArrayList> inverseMemento =
                new GoalInsertionMemento(ruleBaseIndex, goalIndex, removedGoal);

            if (goals.Count > goalIndex)
            {
                goals.RemoveAt(goalIndex);
            }

            return inverseMemento;
        }
    }
}
