/*
 * A WPF editing panel for a rule condition made of a property, a comparison operator and a value.
 * InitTemplate or ResetTemplate fill the three inputs, either from a RuleExpression or as empty
 * ones. FinilizeTemplate writes the inputs back into an expression. An empty operator appears in
 * the combo box as a localized prompt text and is stored back as an empty string. Each empty text
 * box shows a placeholder overlay, which is hidden while that box has focus.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
	public partial class StringLengthCondition : UserControl
	{
		public double ControlWidth { get { return 600; } }

		private readonly List<string> opsList;

		public StringLengthCondition()
		{
			// The six operator labels. They are created before InitializeComponent and set as the
			// combo box's items source on every init and reset.
			opsList = new List<string>() { "Different Than", "Equals To", "Greater Than", "Greater or Equals To", "Less Than", "Less or Equals To" };
			InitializeComponent();
		}

		public void InitTemplate(RuleExpression expression)
		{
			Visibility = Visibility.Visible;
			if (expression != null)
			{
				ptbProperty.Valor = expression.Property;
				((ItemsControl)cbOperator).ItemsSource = opsList;
				// A null or empty operator shows the prompt text. For example, Operator ""
				// displays the prompt, and FinilizeTemplate maps it back to "".
				cbOperator.Text = (string.IsNullOrEmpty(expression.Operator) ? ConfigSuite.Internationalization.StringTable.Rbs_Rules_Condition_Operator : expression.Operator);
				ptbValue.Valor = expression.Value;
			}
			// Syncs the placeholder overlays with the values. It runs even when expression is
			// null, and then the fields keep their previous contents.
			OnLostFocus(null, null);
		}

		public void ResetTemplate()
		{
			Visibility = Visibility.Visible;
			ptbProperty.Valor = "";
			((ItemsControl)cbOperator).ItemsSource = opsList;
			cbOperator.Text = ConfigSuite.Internationalization.StringTable.Rbs_Rules_Condition_Operator;
			ptbValue.Valor = "";
			OnLostFocus(null, null);
		}

		public void FinilizeTemplate(RuleExpression expression)
		{
			if (expression != null)
			{
				expression.Property = ptbProperty.Valor;
				// The prompt text means no operator was chosen, so an empty string is stored.
				expression.Operator = (cbOperator.Text == ConfigSuite.Internationalization.StringTable.Rbs_Rules_Condition_Operator ? "" : cbOperator.Text);
				expression.Value = ptbValue.Valor;
				// Always cleared, so any ConditionExpression set earlier is discarded.
				expression.ConditionExpression = null;
			}
		}

		/// <summary>
		/// Clicking a placeholder overlay moves focus to the text box under it.
		/// </summary>
		private void Placeholder_Click(object sender, MouseButtonEventArgs e)
		{
			if (sender == placeholderProperty) { ptbProperty.Focus(); return; }
			if (sender == placeholderValue) { ptbValue.Focus(); }
		}

		private void PhiTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			WPFHelpers.Controls.PhiTextBox ptb = sender as WPFHelpers.Controls.PhiTextBox;
			if (ptb == null) { return; }

			object tag = ptb.Tag;
			string tagString = (tag != null ? tag.ToString() : null);
			// Tag "Property" or "Value" picks the overlay to hide. Any other tag, or no tag, hides
			// nothing.
			if (tagString == "Property") { placeholderProperty.Visibility = Visibility.Collapsed; return; }

			tag = ptb.Tag;
			tagString = (tag != null ? tag.ToString() : null);
			if (tagString == "Value") { placeholderValue.Visibility = Visibility.Collapsed; }
		}

		private void PhiTextBox_LostFocus(object sender, RoutedEventArgs e)
		{
			OnLostFocus(null, null);
		}

		private void OnLostFocus(object sender, RoutedEventArgs e)
		{
			// An overlay shows only when its Valor is null or empty.
			if (string.IsNullOrEmpty(ptbProperty.Valor)) { placeholderProperty.Visibility = Visibility.Visible; }
			else { placeholderProperty.Visibility = Visibility.Collapsed; }

			if (string.IsNullOrEmpty(ptbValue.Valor)) { placeholderValue.Visibility = Visibility.Visible; }
			else { placeholderValue.Visibility = Visibility.Collapsed; }
		}

		private void OnTextChanged(object sender)
		{
			WPFHelpers.Controls.PhiTextBox ptb = sender as WPFHelpers.Controls.PhiTextBox;
			// Senders that are not a PhiTextBox are ignored.
			if (ptb == null) { return; }
			RbsHelper.CheckNewTag(ptb);
		}
	}
}
