using System;
using RuleBasedSystemEditor.Properties;
using Action = RuleBasedSystemEditor.Properties.Action;

namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        /// <summary>
        /// The instance, the cached filters and the selection tests the undo captures of RBSView.CaptureMementos
        /// and RBSView.CaptureStates call, beside those of RBSView.SelectionChecks: each element the views are about to change
        /// is marked IsSelected first, and the captures take the first selected one.
        /// </summary>
        private sealed partial class SelectionPredicates
        {
            internal static readonly SelectionPredicates Instance = new SelectionPredicates();

            internal static Func<RuleExpression, bool> SelectedExpressionFilter;
            internal static Func<RuleExpression, bool> SelectedExpressionFilterAlt;
            internal static Func<Rule, bool> SelectedRuleFilterAltThree;
            internal static Func<LogicalOperator, bool> SelectedOperatorFilter;
            internal static Func<LogicalOperator, bool> SelectedOperatorFilterAlt;
            internal static Func<FlowchartRule, bool> SelectedFlowchartRuleFilter;

            internal bool IsExpressionSelected(RuleExpression expression) => expression != null && expression.IsSelected;

            internal bool IsExpressionSelectedAlt(RuleExpression expression) => expression != null && expression.IsSelected;

            internal bool IsRuleSelected(Rule rule) => rule != null && rule.IsSelected;

            internal bool IsRuleSelectedAlt(Rule rule) => rule != null && rule.IsSelected;

            internal bool IsRuleSelectedAltTwo(Rule rule) => rule != null && rule.IsSelected;

            internal bool IsRuleSelectedAltThree(Rule rule) => rule != null && rule.IsSelected;

            internal bool IsActionSelected2(Action action) => action != null && action.IsSelected;

            internal bool IsActionSelectedAlt(Action action) => action != null && action.IsSelected;
        }
    }
}
