/*
 * Undo/redo step that puts a goal back into one rule base's goal list at a stored position.
 * Restore picks the document by its index in the list and returns a removal step for the same
 * position, so applying that step takes the goal out again.
 */
using System.Collections;

using Kernel;
using Memento;
using Kernel.Collections;

using RuleBasedSystemEditor;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using GoalRemovalMementos;

namespace GoalInsertionMementos
{
    internal class GoalInsertionMemento : RuleBasedSystemMemento, IRbsRuleRefreshViewMemento
    {
        private int ruleBaseIndex;
        private int goalIndex;
        private object goal;

        public GoalInsertionMemento(int ruleBaseIndex, int goalIndex, object goal)
        {
            this.ruleBaseIndex = ruleBaseIndex;
            this.goalIndex = goalIndex;
            this.goal = goal;
        }

        public override IMemento<ArrayList> Restore(ArrayList docList)
        {
            PHIObservableCollection<Goal> goals = ((RBSDocument)docList[ruleBaseIndex]).RulesConfig.Goals;
            IMemento<ArrayList> inverseMemento =
                new GoalRemovalMemento(ruleBaseIndex, goalIndex);

            // Goals at and after goalIndex move one place later; e.g. inserting at 1 into [A, B]
            // gives [A, goal, B].
            goals.Insert(goalIndex, goal as Goal);

            return inverseMemento;
        }
    }
}
