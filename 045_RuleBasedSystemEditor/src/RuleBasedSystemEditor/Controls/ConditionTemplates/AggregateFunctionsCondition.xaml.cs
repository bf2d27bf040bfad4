/*
 * Edits a rule condition whose value refers to an aggregate function, with fields for property,
 * operator and value. InitTemplate copies a RuleExpression into the fields and FinilizeTemplate
 * writes them back; mAggregateGuid carries the chosen function between them.
 * UpdateAggregateFunctions should run before InitTemplate so a stored function id can be shown by
 * its description; otherwise the stored Value text is shown. The select button opens a dialog that
 * sets both the displayed description and the id. Placeholder labels appear over the property and
 * value boxes while they are empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Dialogs.Conditions;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using WPFHelpers.Controls;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates;

public partial class AggregateFunctionsCondition
{
	/// <summary>
	/// Items for the operator combo box, set as ItemsSource on every init and reset.
	/// </summary>
	private readonly List<string> mOperators = new List<string> { "Contains", "Different Than", "Does not Contain", "Equals To", "Greater Than", "Greater or Equals To", "Less Than", "Less or Equals To" };

	/// <summary>
	/// Guid.Empty means no aggregate function is chosen; InitTemplate, ResetTemplate and the select
	/// dialog set it, and FinilizeTemplate copies it into the expression.
	/// </summary>
	private Guid mAggregateGuid = Guid.Empty;

	/// <summary>
	/// Stays null until UpdateAggregateFunctions runs; while null, function ids are not resolved
	/// and the dialog receives null.
	/// </summary>
	private RBSDocument mDocument;

	public AggregateFunctionsCondition()
	{
		InitializeComponent();
	}

	public double ControlWidth => 600.0;

	public void InitTemplate(RuleExpression expression)
	{
		base.Visibility = Visibility.Visible;
		if (expression != null)
		{
			ptbProperty.Valor = expression.Property;
			cbOperator.ItemsSource = mOperators;
			if (!string.IsNullOrEmpty(expression.Operator))
			{
				cbOperator.Text = expression.Operator;
			}
			else
			{
				// With no stored operator, the combo shows the placeholder text, which
				// FinilizeTemplate turns back into an empty operator.
				cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
			}
			mAggregateGuid = expression.AggregateFunctionId;
			// With a loaded document and a non-empty id, the value box shows the matching
			// function's description, or "" if no function has that id.
			if (mDocument != null && mDocument.RuleSetsConfig != null && mAggregateGuid != Guid.Empty)
			{
				AggregateFunction aggregateFunction = mDocument.RuleSetsConfig.AggregateFunctions.FirstOrDefault((AggregateFunction a) => a.Id == mAggregateGuid);
				if (aggregateFunction != null)
				{
					ptbValue.Valor = aggregateFunction.Description;
				}
				else
				{
					ptbValue.Valor = "";
				}
			}
			else
			{
				ptbValue.Valor = expression.Value;
			}
		}
		ConfigPlaceholders();
	}

	public void ResetTemplate()
	{
		base.Visibility = Visibility.Visible;
		ptbProperty.Valor = "";
		cbOperator.ItemsSource = mOperators;
		cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
		ptbValue.Valor = "";
		mAggregateGuid = Guid.Empty;
		ConfigPlaceholders();
	}

	public void FinilizeTemplate(RuleExpression expression)
	{
		if (expression != null)
		{
			expression.Property = ptbProperty.Valor;
			// Keeps the placeholder text from being saved as a real operator.
			if (cbOperator.Text != StringTable.Rbs_Rules_Condition_Operator)
			{
				expression.Operator = cbOperator.Text;
			}
			else
			{
				expression.Operator = "";
			}
			expression.Value = ptbValue.Valor;
			// Every save from this template clears ConditionExpression, and Value receives the
			// displayed text, which may be a function description.
			expression.ConditionExpression = null;
			expression.AggregateFunctionId = mAggregateGuid;
		}
	}

	public void UpdateAggregateFunctions(string docPath)
	{
		mDocument = RbsHelper.GetRuleSetDocument(docPath);
	}

	private void uci_ClickEvent(object sender, MouseButtonEventArgs e)
	{
		if (sender == placeholderProperty)
		{
			ptbProperty.Focus();
		}
		else if (sender == placeholderValue)
		{
			ptbValue.Focus();
		}
	}

	private void phit_GotFocus(object sender, RoutedEventArgs e)
	{
		// The Tag, "Property" or "Value", picks which placeholder to hide while that box has
		// focus.
		if (!(sender is PhiTextBox text))
		{
			return;
		}
		object tag = text.Tag;
		string obj = ((tag != null) ? tag.ToString() : null);
		if (!(obj == "Property"))
		{
			if (obj == "Value")
			{
				placeholderValue.Visibility = Visibility.Hidden;
			}
		}
		else
		{
			placeholderProperty.Visibility = Visibility.Hidden;
		}
	}

	private void phit_LostFocus(object sender, RoutedEventArgs e)
	{
		ConfigPlaceholders();
	}

	/// <summary>
	/// Each placeholder is visible exactly when its box is empty.
	/// </summary>
	private void ConfigPlaceholders()
	{
		if (string.IsNullOrEmpty(ptbProperty.Valor))
		{
			placeholderProperty.Visibility = Visibility.Visible;
		}
		else
		{
			placeholderProperty.Visibility = Visibility.Hidden;
		}
		if (string.IsNullOrEmpty(ptbValue.Valor))
		{
			placeholderValue.Visibility = Visibility.Visible;
		}
		else
		{
			placeholderValue.Visibility = Visibility.Hidden;
		}
	}

	private void phit_ValorChangedEvent(object sender)
	{
		if (sender is PhiTextBox phiTextBox)
		{
			RbsHelper.CheckNewTag(phiTextBox);
		}
	}

	private void btAggregateSelect_Click(object sender, RoutedEventArgs e)
	{
		AggregateFunctionsConditionConfig aggregateFunctionsConditionConfig = new AggregateFunctionsConditionConfig(mDocument, mAggregateGuid);
		bool? flag = aggregateFunctionsConditionConfig.ShowDialog();
		// A confirmed dialog with no selection keeps the previous id and value, and it still
		// refreshes the placeholders.
		if (flag.Value)
		{
			if (aggregateFunctionsConditionConfig.SelectedAggregateFunction != null)
			{
				ptbValue.Valor = aggregateFunctionsConditionConfig.SelectedAggregateFunction.Description;
				mAggregateGuid = aggregateFunctionsConditionConfig.SelectedAggregateFunction.Id;
			}
			ConfigPlaceholders();
		}
	}
}
