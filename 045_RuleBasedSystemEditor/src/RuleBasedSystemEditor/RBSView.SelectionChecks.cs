/*
 * Answers whether an editor element is currently selected by reading its IsSelected flag, with one
 * predicate per element type: logical operators, flowchart rules, goals, actions and rule
 * expressions. The plain and Checked variants treat null as not selected. The Direct variants and
 * the rule-expression predicate read the flag with no null check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RuleBasedSystemEditor.DockableWindows;
using RuleBasedSystemEditor.Properties;
using Editors;

namespace RuleBasedSystemEditor
{
    /// <summary>
    /// Interaction logic for RBSView.xaml
    /// </summary>
    public partial class RBSView : Grid, IView, ISelectable
    {
        private sealed partial class SelectionPredicates
        {
            /// <summary>
            /// A null operator yields false; otherwise the operator's own IsSelected flag decides.
            /// </summary>
            internal bool IsLogicalOperatorSelected(
              LogicalOperator lo)
            {
                return lo != null && lo.IsSelected;
            }

            /// <summary>
            /// Same body as IsLogicalOperatorSelected, so both give identical results.
            /// </summary>
            internal bool IsLogicalOperatorSelectedChecked(
              LogicalOperator lo)
            {
                return lo != null && lo.IsSelected;
            }

            internal bool IsFlowchartRuleSelected(
              FlowchartRule fr)
            {
                return fr != null && fr.IsSelected;
            }

            internal bool IsFlowchartRuleSelectedChecked(
              FlowchartRule fr)
            {
                return fr != null && fr.IsSelected;
            }

            internal bool IsGoalSelected(Goal goal)
            {
                return goal != null && goal.IsSelected;
            }

            internal bool IsGoalSelectedChecked(Goal goal)
            {
                return goal != null && goal.IsSelected;
            }

            /// <summary>
            /// The full name is needed because System.Action is also in scope through the using
            /// directives.
            /// </summary>
            internal bool IsActionSelected(
              RuleBasedSystemEditor.Properties.Action a)
            {
                return a != null && a.IsSelected;
            }

            /// <summary>
            /// A null expression throws NullReferenceException, so callers must pass a non-null
            /// element.
            /// </summary>
            internal bool IsRuleExpressionSelected(RuleExpression e)
            {
                return e.IsSelected;
            }

            /// <summary>
            /// Unlike IsLogicalOperatorSelected, a null argument throws here instead of returning
            /// false.
            /// </summary>
            internal bool IsLogicalOperatorSelectedDirect(LogicalOperator i)
            {
                return i.IsSelected;
            }

            internal bool IsFlowchartRuleSelectedDirect(FlowchartRule i)
            {
                return i.IsSelected;
            }

            internal bool IsGoalSelectedDirect(Goal i)
            {
                return i.IsSelected;
            }
        }
    }
}
