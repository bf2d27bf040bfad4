/*
 * Wires the rule editor's UI events and applies operators picked in a shared operator dialog to
 * rules and expressions. Each dialog callback checks the view's isBusy flag, reads
 * editOperatorDialog.SelectedOperator, updates the model and a label or row, then calls
 * UpdateRuleStatus. Small nested classes carry the rule, expression, label or panel that a
 * callback needs, so one handler method can serve many rows. Except for ActionContext's callback,
 * each one releases the dialog through DetachDialogHandlers even when nothing was chosen.
 */
using RuleBasedSystemEditor.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace RuleBasedSystemEditor.Controls
{
	/// <summary>
	/// Interaction logic for RulesView.xaml
	/// </summary>
	public partial class RulesView : UserControl
	{
		#region DependencyProperties

		static RulesView()
		{
			// The default metadata holds one RulesConfig instance, which every RulesView that
			// never sets its own configuration shares as its default value.
			RulesConfigProperty =
				DependencyProperty.Register(
					"RulesConfiguration",
					typeof(RuleBasedSystemEditor.Properties.RulesConfig),
					typeof(RuleBasedSystemEditor.Controls.RulesView),
					new PropertyMetadata(new RuleBasedSystemEditor.Properties.RulesConfig()));
		}

		#endregion DependencyProperties

		/// <summary>
		/// Hooks up the handlers of the layout elements
		/// </summary>
		private void ConnectLayoutHandlers(Button applyButton)
		{
			applyButton.Click += OnApplyClicked;

			gThen.Drop += HandleActionDrop;

			wpAllActions.PreviewMouseLeftButtonDown += OnActionsPreviewMouseLeftButtonDown;
			wpAllActions.PreviewMouseMove += OnActionsPreviewMouseMove;

			btBlocks.Click += OnViewSwitchClick;
			btBlocks.MouseEnter += ToggleButtonHighlight;
			btBlocks.MouseLeave += HighlightButton;

			btStructure.Click += OnViewSwitchClick;
			btStructure.MouseEnter += ToggleButtonHighlight;
			btStructure.MouseLeave += HighlightButton;
		}

		private void OnOperatorSelectionChanged(object sender, EventArgs e)
		{
			if (!isBusy)
			{
				string op = editOperatorDialog.SelectedOperator;

				// Check if there are Rules yet
				if (!string.IsNullOrEmpty(op) &&
					RulesConfiguration.Rules?.Count > 0)
				{
					// set operator on this Rule
					Rule rule = RulesConfiguration.Rules[RulesConfiguration.Rules.Count - 1];

					rule.NextOperator = op;

					AddOperatorLabel(rule);
					AddNewRule();

					// Update rule status
					RulesConfiguration?.UpdateRuleStatus();
				}
			}

			DetachDialogHandlers();
		}

		private sealed class ExpressionHandler
		{
			public RulesView View;
			public RuleExpression Expression;
			public Label OperatorLabel;

			internal void OnExpressionSelected(object sender, EventArgs e)
			{
				if (!View.isBusy)
				{
					string op = View.editOperatorDialog.SelectedOperator;

					if (!string.IsNullOrEmpty(op))
					{
						// The operator is written while the expression is flagged as selected, and
						// the flag is cleared afterwards.
						Expression.IsSelected = true;
						Expression.NextOperator = op;
						Expression.IsSelected = false;

						OperatorLabel.Content = op.ToUpper();

						// Update rule status
						View.RulesConfiguration?.UpdateRuleStatus();
					}
				}

				View.DetachDialogHandlers();
			}
		}

		private sealed class ClickContext
		{
			public RulesView View;
			public Rule Rule;
			public StackPanel Panel;

			internal void OnOperatorChosen(object sender, EventArgs e)
			{
				if (!View.isBusy &&
					!string.IsNullOrEmpty(View.editOperatorDialog.SelectedOperator))
				{
					string op = View.editOperatorDialog.SelectedOperator;

					// Adds a new expression row to the panel, labelled with the upper-cased
					// operator, so "and" gives "AND".
					View.BuildExpressionRow(Rule, null, Panel, false, op.ToUpper());

					// Update rule status
					View.RulesConfiguration?.UpdateRuleStatus();
				}

				View.DetachDialogHandlers();
			}
		}

		private sealed class ActionContext
		{
			public RulesView View;
			public Rule Rule;
			public Label OperatorLabel;

			internal void OnOperatorCleared(object sender, EventArgs e)
			{
				if (!View.isBusy)
				{
					string op = View.editOperatorDialog.SelectedOperator;

					if (!string.IsNullOrEmpty(op))
					{
						Rule.IsSelected = true;
						Rule.NextOperator = op;
						Rule.IsSelected = false;

						OperatorLabel.Content = op.ToUpper();
					}
				}

				// Clears the view's dialog reference instead of calling DetachDialogHandlers.
				View.editOperatorDialog = null;
			}
		}
	}
}
