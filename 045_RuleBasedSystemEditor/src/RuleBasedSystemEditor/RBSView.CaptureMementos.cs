/*
 * Records undo entries for edits to the active document's assertions, actions and rules. Each
 * method checks that the current document and the relevant configuration exist, finds the selected
 * item or a position, and builds a memento. The memento holds the document's index in
 * documentList, the item's index, and sometimes the item or an operator string, and is handed to
 * AddUndoEntry. If any check fails, the method returns without adding an entry.
 */
using System;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Linq;
using Editors;
using RuleBasedSystemEditor.Controls;
using RuleBasedSystemEditor.Mementos;
using RuleBasedSystemEditor.Properties;
using WPFHelpers;
using Kernel;
using AssertionInsertion;
using AssertionRemoval;
using Action = RuleBasedSystemEditor.Properties.Action;


namespace RuleBasedSystemEditor
{
    public partial class RBSView
    {
        private void CaptureAssertionMemento()
        {
            if (this.document == null)
                return;
            if (this.document.AssertionsConfig == null)
                return;
            // The selection comes from the grid, so the index below is a position in the grid's
            // Items collection, not a direct lookup in AssertionsConfig.
            Assertion selectedAssertion = this.AssertionsView.gridAssertions.SelectedItem as Assertion;
            if (selectedAssertion == null)
                return;
            int index = this.AssertionsView.gridAssertions.Items.IndexOf(selectedAssertion);
            // The memento receives the result of Clone, unlike the insert memento below, which
            // receives the selected assertion object itself.
            RbsAssertionMemento memento = new RbsAssertionMemento(this.documentList.IndexOf(document), index, selectedAssertion.Clone());
            this.AddUndoEntry(memento);
        }

        private void CaptureSelectedAssertionIndex()
        {
            if (this.document == null)
                return;
            if (this.document.AssertionsConfig == null)
                return;
            Assertion assertion = this.AssertionsView.gridAssertions.SelectedItem as Assertion;
            if (assertion == null)
                return;
            int index = this.AssertionsView.gridAssertions.Items.IndexOf(assertion);
            // A selected assertion is required, so nothing is recorded when the grid has no
            // selection.
            AssertionInsertMemento memento = new AssertionInsertMemento(this.documentList.IndexOf(document), index, assertion);
            this.AddUndoEntry(memento);
        }

        private void CaptureAssertionCount()
        {
            if (this.document == null)
                return;
            if (this.document.AssertionsConfig == null)
                return;
            // Only the row count is stored and no selection is needed; an empty grid records a
            // count of 0.
            int count = this.AssertionsView.gridAssertions.Items.Count;
            AssertionRemoveMemento memento = new AssertionRemoveMemento(this.documentList.IndexOf(document), count);
            this.AddUndoEntry(memento);
        }

        private void CaptureActionMemento()
        {
            if (this.document == null)
                return;
            if (this.document.RulesConfig == null)
                return;
            // Only the first action that matches IsActionSelected2 is used; any later matches are
            // ignored.
            Action action = this.document.RulesConfig.Actions.FirstOrDefault<Action>(SelectionPredicates.Instance.IsActionSelected2);
            if (action == null)
                return;
            int actionIndex = this.document.RulesConfig.Actions.IndexOf(action);
            ActionInsertMemento memento = new ActionInsertMemento(this.documentList.IndexOf(document), actionIndex, action);
            this.AddUndoEntry(memento);
        }

        private void CaptureActionIndexMemento()
        {
            if (this.document == null)
                return;
            if (this.document.RulesConfig == null)
                return;
            Action action = this.document.RulesConfig.Actions.FirstOrDefault<Action>(SelectionPredicates.Instance.IsActionSelectedAlt);
            // With no matching action, the index falls back to Actions.Count, one past the last
            // action. For example, with 3 actions and none matching, the index is 3.
            int actionIndex = action != null ? this.document.RulesConfig.Actions.IndexOf(action) : this.document.RulesConfig.Actions.Count;
            // Skips the entry if the computed index is negative.
            if (actionIndex < 0)
                return;
            RemoveActionMementos.RemoveActionMemento memento = new RemoveActionMementos.RemoveActionMemento(this.documentList.IndexOf(document), actionIndex);
            this.AddUndoEntry(memento);
        }

        private void CaptureRuleMemento()
        {
            if (this.document == null)
                return;
            if (this.document.RulesConfig == null)
                return;
            if (this.document.RulesConfig.Rules == null)
                return;
            Rule rule = this.document.RulesConfig.Rules.FirstOrDefault<Rule>(SelectionPredicates.Instance.IsRuleSelected);
            if (rule == null)
                return;
            int DocumentIndex = this.documentList.IndexOf(document);
            int RuleIndex = this.document.RulesConfig.Rules.IndexOf(rule);
            // Stores the selected rule's NextOperator along with its position.
            RuleOperatorMementos.RuleOperatorMemento memento = new RuleOperatorMementos.RuleOperatorMemento(DocumentIndex, RuleIndex, rule.NextOperator);
            this.AddUndoEntry(memento);
        }

        private void CapturePreviousRuleMemento()
        {
            if (this.document == null)
                return;
            if (this.document.RulesConfig == null)
                return;
            if (this.document.RulesConfig.Rules == null)
                return;
            // Selection uses the IsRuleSelectedAlt predicate, which is separate from the one
            // CaptureRuleMemento uses.
            Rule rule = this.document.RulesConfig.Rules.FirstOrDefault<Rule>(SelectionPredicates.Instance.IsRuleSelectedAlt);
            if (rule == null)
                return;
            int documentIndex = this.documentList.IndexOf(document);
            int ruleIndex = this.document.RulesConfig.Rules.IndexOf(rule);
            // Stores the NextOperator of the preceding rule. For ruleIndex 2 it reads
            // Rules[1].NextOperator. For the first rule (ruleIndex 0) there is no predecessor, so
            // an empty string is stored.
            string previousOperator = ruleIndex > 0 ? this.document.RulesConfig.Rules[ruleIndex - 1].NextOperator : "";
            // The memento takes a Clone of the rule, together with its index and the preceding
            // operator.
            InsertRuleMementos.InsertRuleMemento memento = new InsertRuleMementos.InsertRuleMemento(documentIndex, ruleIndex, previousOperator, rule.Clone());
            this.AddUndoEntry(memento);
        }

        private void CaptureRuleIndexMemento()
        {
            if (this.document == null)
                return;
            if (this.document.RulesConfig == null)
                return;
            if (this.document.RulesConfig.Rules == null)
                return;
            Rule rule = this.document.RulesConfig.Rules.FirstOrDefault<Rule>(SelectionPredicates.Instance.IsRuleSelectedAltTwo);
            // Same fallback as for actions: with no matching rule, Rules.Count is used. For
            // example, 5 rules with none matching gives index 5.
            int ruleIndex = rule != null ? this.document.RulesConfig.Rules.IndexOf(rule) : this.document.RulesConfig.Rules.Count;
            if (ruleIndex < 0)
                return;
            // Only the document index and the rule position are recorded.
            RemoveRuleMementos.RemoveRuleMemento memento = new RemoveRuleMementos.RemoveRuleMemento(this.documentList.IndexOf(document), ruleIndex);
            this.AddUndoEntry(memento);
        }
    }
}
