/*
 * Records undo entries for edits to the current document's rules, rule expressions, logical
 * operators and flowchart rules. Each method reads the current selection through predicates cached
 * on SelectionPredicates and turns it into a position: the document's index in documentList plus
 * indexes within its RulesConfig. It wraps that position in an insert or remove memento and passes
 * it to AddUndoEntry. Every method returns without recording anything when the document or the
 * collection it reads is null, or when nothing usable is selected. Insert mementos also carry the
 * selected item, while remove mementos carry only a position.
 */
using System.Linq;
using FlowchartRuleInsertion;
using LogicalOperatorInsertion;
using LogicalOperatorRemoval;
using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor
{
	public partial class RBSView : System.Windows.Controls.Grid, Editors.IView, Editors.ISelectable, System.IDisposable, System.ComponentModel.INotifyPropertyChanged, System.Windows.Markup.IComponentConnector
	{
		/// <summary>
		/// Finds the first selected expression, searching rules in order, and stores it with its
		/// rule and expression indexes in an insert memento.
		/// </summary>
		private void CaptureRuleExpressionState()
		{
			if (document == null || document.RulesConfig == null || document.RulesConfig.Rules == null)
			{
				return;
			}
			RuleExpression selectedExpression = null;
			int ruleIndex = 0;
			int expressionIndex = -1;
			// ruleIndex counts the rules passed over, so a selected expression at index 1 of the
			// third rule gives ruleIndex 2 and expressionIndex 1.
			foreach (Rule rule in document.RulesConfig.Rules)
			{
				// The ?? assignment builds the predicate delegate on first use and keeps it in a
				// static field for later calls.
				selectedExpression = rule.Expressions.FirstOrDefault(SelectionPredicates.SelectedExpressionFilter ?? (SelectionPredicates.SelectedExpressionFilter = SelectionPredicates.Instance.IsExpressionSelected));
				if (selectedExpression != null)
				{
					expressionIndex = rule.Expressions.IndexOf(selectedExpression);
					break;
				}
				ruleIndex++;
			}
			// With no selection the loop ends with ruleIndex equal to the rule count, which is not
			// a valid position, so nothing is recorded.
			if (selectedExpression == null)
			{
				return;
			}
			InsertRuleExpressionMementos.InsertRuleExpressionMemento memento = new InsertRuleExpressionMementos.InsertRuleExpressionMemento(documentList.IndexOf(document), ruleIndex, expressionIndex, selectedExpression.Clone());
			AddUndoEntry(memento);
		}

		/// <summary>
		/// Uses a second selection predicate and stores only a position, in a remove memento.
		/// </summary>
		private void CaptureExpressionRuleState()
		{
			if (document == null || document.RulesConfig == null || document.RulesConfig.Rules == null)
			{
				return;
			}
			RuleExpression selectedExpression = null;
			int ruleIndex = 0;
			int expressionIndex = -1;
			foreach (Rule rule in document.RulesConfig.Rules)
			{
				selectedExpression = rule.Expressions.FirstOrDefault(SelectionPredicates.SelectedExpressionFilterAlt ?? (SelectionPredicates.SelectedExpressionFilterAlt = SelectionPredicates.Instance.IsExpressionSelectedAlt));
				if (selectedExpression != null)
				{
					expressionIndex = rule.Expressions.IndexOf(selectedExpression);
					break;
				}
				ruleIndex++;
			}
			// When no expression is selected, the slot after the last expression of the selected
			// rule is used; a selected rule with 3 expressions gives expressionIndex 3.
			if (expressionIndex < 0)
			{
				Rule selectedRule = document.RulesConfig.Rules.FirstOrDefault(SelectionPredicates.SelectedRuleFilterAltThree ?? (SelectionPredicates.SelectedRuleFilterAltThree = SelectionPredicates.Instance.IsRuleSelectedAltThree));
				if (selectedRule != null)
				{
					ruleIndex = document.RulesConfig.Rules.IndexOf(selectedRule);
					expressionIndex = selectedRule.Expressions.Count;
				}
			}
			// A value still negative means neither an expression nor a rule was selected.
			if (expressionIndex < 0)
			{
				return;
			}
			RemoveRuleExpressionMementos.RemoveRuleExpressionMemento memento = new RemoveRuleExpressionMementos.RemoveRuleExpressionMemento(documentList.IndexOf(document), ruleIndex, expressionIndex);
			AddUndoEntry(memento);
		}

		private void CaptureLogicalOperatorState()
		{
			if (document == null || document.RulesConfig == null || document.RulesConfig.LogicalOperators == null)
			{
				return;
			}
			// Only the first selected operator is captured, together with its index.
			LogicalOperator selectedOperator = document.RulesConfig.LogicalOperators.FirstOrDefault(SelectionPredicates.SelectedOperatorFilter ?? (SelectionPredicates.SelectedOperatorFilter = SelectionPredicates.Instance.IsLogicalOperatorSelected));
			if (selectedOperator == null)
			{
				return;
			}
			int operatorIndex = document.RulesConfig.LogicalOperators.IndexOf(selectedOperator);
			InsertLogicalOperatorMemento memento = new InsertLogicalOperatorMemento(documentList.IndexOf(document), operatorIndex, selectedOperator);
			AddUndoEntry(memento);
		}

		private void RecordLogicalOperatorPosition()
		{
			if (document == null || document.RulesConfig == null || document.RulesConfig.LogicalOperators == null)
			{
				return;
			}
			LogicalOperator selectedOperator = document.RulesConfig.LogicalOperators.FirstOrDefault(SelectionPredicates.SelectedOperatorFilterAlt ?? (SelectionPredicates.SelectedOperatorFilterAlt = SelectionPredicates.Instance.IsLogicalOperatorSelectedChecked));
			// With no selected operator the position is Count, one past the last operator; 4
			// operators give position 4.
			int position = selectedOperator != null
				? document.RulesConfig.LogicalOperators.IndexOf(selectedOperator)
				: document.RulesConfig.LogicalOperators.Count;
			// Stops here if IndexOf returns -1.
			if (position < 0)
			{
				return;
			}
			RemoveLogicalOperatorMemento memento = new RemoveLogicalOperatorMemento(documentList.IndexOf(document), position);
			AddUndoEntry(memento);
		}

		/// <summary>
		/// Follows the same steps as CaptureLogicalOperatorState, but for FlowchartRules.
		/// </summary>
		private void CaptureFlowchartRuleState()
		{
			if (document == null || document.RulesConfig == null || document.RulesConfig.FlowchartRules == null)
			{
				return;
			}
			FlowchartRule selectedRule = document.RulesConfig.FlowchartRules.FirstOrDefault(SelectionPredicates.SelectedFlowchartRuleFilter ?? (SelectionPredicates.SelectedFlowchartRuleFilter = SelectionPredicates.Instance.IsFlowchartRuleSelected));
			if (selectedRule == null)
			{
				return;
			}
			int ruleIndex = document.RulesConfig.FlowchartRules.IndexOf(selectedRule);
			InsertFlowchartRuleMemento memento = new InsertFlowchartRuleMemento(documentList.IndexOf(document), ruleIndex, selectedRule);
			AddUndoEntry(memento);
		}
	}
}
