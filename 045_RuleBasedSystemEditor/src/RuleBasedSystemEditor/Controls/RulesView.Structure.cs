using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Kernel.Helpers;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using WPFHelpers;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// The members of the structure view (the rules' rows and the actions) that the other pieces
    /// call and none declares, written from those calls: the rules built from the configuration,
    /// a new rule, the expression rows' events (the facts a row may use, the document's name, the
    /// operator label, the delete), the actions restored, edited and dragged in their order.
    /// </summary>
    public partial class RulesView
    {
        private Point? actionDragStart;

        /// <summary>The thin bar left of a rule's rows.</summary>
        private GridSplitter CreateSplitter()
        {
            return new GridSplitter
            {
                Width = 3,
                Margin = new Thickness(0, 0, 3, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = labelBrush
            };
        }

        /// <summary>Each rule a section of its expressions' rows, the rules joined by their operator labels.</summary>
        private void BuildRulesView()
        {
            for (int i = 0; i < RulesConfiguration.Rules.Count; i++)
            {
                Rule rule = RulesConfiguration.Rules[i];
                StackPanel panel = CreateRuleSection();
                panel.Tag = rule;
                bool first = true;
                foreach (RuleExpression expression in rule.Expressions)
                {
                    expression.RegisterGetRuleFacts(Expression_GetRuleFactsEvent);
                    expression.RegisterGetDocName(Expression_GetDocNameEvent);
                    BuildExpressionRow(rule, expression, panel, first, (expression.NextOperator ?? "").ToUpper());
                    first = false;
                }
                if (i < RulesConfiguration.Rules.Count - 1)
                    AddOperatorLabel(rule);
            }
        }

        /// <summary>A new rule, with its first (empty) expression row.</summary>
        private void AddNewRule()
        {
            Rule rule = new Rule();
            rule.IsSelected = true;
            RulesConfiguration.Rules.Add(rule);
            rule.IsSelected = false;

            StackPanel panel = CreateRuleSection();
            panel.Tag = rule;
            BuildExpressionRow(rule, null, panel, true, "");
        }

        public void RestoreActions()
        {
            if (RulesConfiguration == null)
                return;

            wpAllActions.Children.Clear();
            DisplayRuleConditions();
        }

        /// <summary>The facts document was saved: the facts are read again when a row next asks for them.</summary>
        public void CleanRuleFacts()
        {
            factCache = null;
        }

        /// <summary>The facts a row may name: those of the rule set's facts document (and the project's).</summary>
        private Dictionary<string, IFact> Expression_GetRuleFactsEvent()
        {
            if (factCache == null && RulesConfiguration != null)
                factCache = RbsHelper.FillAutoCompleteFacts(RulesConfiguration.GetRuleDocPath());
            return factCache;
        }

        private string Expression_GetDocNameEvent()
        {
            return ((DataContext as RBSView)?.Document as RBSDocument)?.FullNameDocument ?? "";
        }

        /// <summary>An expression's operator label: the operator chosen joins the expression to the one before it.</summary>
        private void OnOperatorLabelClick(object sender, MouseButtonEventArgs e)
        {
            Label label = sender as Label;
            RuleExpression expression = label?.Tag as RuleExpression;
            if (expression == null)
                return;

            ExpressionHandler handler = new ExpressionHandler { View = this, Expression = expression, OperatorLabel = label };
            ShowOperatorDialog(true, false, expression.NextOperator);
            if (editOperatorDialog != null)
                editOperatorDialog.Closed += handler.OnExpressionSelected;
        }

        /// <summary>A row's delete: the expression leaves its rule, and an emptied rule leaves the document.</summary>
        private void SyncExpressionPanels(RuleExpression expression)
        {
            Rule rule = RulesConfiguration?.Rules.FirstOrDefault(r => r.Expressions.Contains(expression));
            if (rule == null)
                return;

            RaiseCompoundDo(true);
            rule.IsSelected = true;
            expression.IsSelected = true;
            rule.Expressions.Remove(expression);
            expression.IsSelected = false;
            if (rule.Expressions.Count == 0)
                RulesConfiguration.Rules.Remove(rule);
            rule.IsSelected = false;
            RaiseCompoundDo(false);

            expression.UnregisterGetRuleFacts(Expression_GetRuleFactsEvent);
            RestoreRules();
            RulesConfiguration.UpdateRuleStatus();
        }

        /// <summary>An action's edit button: the action dialog, its result copied into the action.</summary>
        private void Image_Edit_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Properties.Action action = (sender as Image)?.Tag as Properties.Action;
            RBSDocument document = (DataContext as RBSView)?.Document as RBSDocument;
            if (action == null || document == null)
                return;

            string sectionName = document.FullNameDocument.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_");
            NewActionDlg dialog = new NewActionDlg(action, sectionName, document.Path, null, false);
            dialog.RegisterValidateActionEvent(IsActionNameFree);
            dialog.ShowDialog();
            dialog.UnregisterValidateActionEvent(IsActionNameFree);
            if (dialog.DialogResult != true || dialog.NewAction == null)
                return;

            RaiseCompoundDo(true);
            action.IsSelected = true;
            action.Copy(dialog.NewAction);
            action.IsSelected = false;
            RaiseCompoundDo(false);
            RestoreActions();
            RulesConfiguration.UpdateRuleStatus();
        }

        /// <summary>As RulesConfig's check: the name is the old one or no other action's (case-sensitive).</summary>
        private bool IsActionNameFree(string newName, string oldName)
        {
            return newName == oldName || RulesConfiguration.Actions.All(a => a.Name != newName);
        }

        private void OnActionsPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            actionDragStart = e.GetPosition(wpAllActions);
        }

        /// <summary>An action dragged in the "Then" panel: HandleActionDrop moves it where it is dropped.</summary>
        private void OnActionsPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (actionDragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                actionDragStart = null;
                return;
            }

            Vector moved = e.GetPosition(wpAllActions) - actionDragStart.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            actionDragStart = null;
            Grid action = e.OriginalSource is Label label ? WPFHelper.GetVisualParent<Grid>(label) : null;
            if (action != null && wpAllActions.Children.Contains(action))
                DragDrop.DoDragDrop(wpAllActions, new DataObject("ActionFormat", action), DragDropEffects.Move);
        }
    }
}
