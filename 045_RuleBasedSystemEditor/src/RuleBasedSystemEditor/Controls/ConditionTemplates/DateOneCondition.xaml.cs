/*
 * A WPF user control that edits one date/time condition of a rule: a property text, an operator
 * from a list that depends on the condition kind, and a value picked through a dialog.
 * InitTemplate or ResetTemplate fills the controls and a private working
 * DateOneConditionExpression. FinilizeTemplate then copies the control values and that working
 * expression back onto a RuleExpression. Placeholder overlays cover empty text boxes, and
 * CheckPlaceholders refreshes them after each load, dialog and focus loss.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Dialogs.Conditions;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using WPFHelpers.Controls;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    /// <summary>
    /// Interaction logic for DateOneCondition.xaml
    /// </summary>
    public partial class DateOneCondition : UserControl
    {
        /// <summary>
        /// Working condition edited by the dialog; it is set by ResetTemplate or by InitTemplate
        /// when given a non-null expression.
        /// </summary>
        private DateOneConditionExpression _expression;
        private List<string> _greater;
        private List<string> _less;
        private List<string> _equal;

        public DateOneCondition()
        {
            // These strings become the cbOperator items, and through FinilizeTemplate the stored
            // Operator text.
            _greater = new List <string>() {"Greater Than", "Greater or Equals To" };
            _less = new List<string>() { "Less Than", "Less or Equals To"};
            _equal = new List<string>() { "Equals To"};
            InitializeComponent();
        }
        /// <summary>
        /// Fixed width of 600 reported for this template.
        /// </summary>
        public double ControlWidth { get {return 600; } }

        public void InitTemplate(RuleExpression expression, string condition)
        {
            this.Visibility = Visibility.Visible;

            if (expression == null)
                return;

            // Cloning keeps dialog edits off the caller's condition until FinilizeTemplate assigns
            // the copy; a missing or different condition type starts a fresh one.
            var tmp = expression.ConditionExpression as DateOneConditionExpression;
            if (tmp != null)
                _expression = tmp.Clone() as DateOneConditionExpression;
            else
                _expression = new DateOneConditionExpression();

            ptbProperty.Valor = expression.Property;

            // Any condition name other than these three leaves ItemsSource as it was.
            switch (condition)
            {
                case "DateTime After":
                    cbOperator.ItemsSource = _greater;
                    break;
                case "DateTime Before":
                    cbOperator.ItemsSource = _less;
                    break;
                case "DateTime Equal":
                    cbOperator.ItemsSource = _equal;
                    break;
                default:
                    break;
            }

            // An empty operator shows the localized prompt text, which FinilizeTemplate turns back
            // into an empty string.
            if (!string.IsNullOrEmpty(expression.Operator))
                cbOperator.Text = expression.Operator;
            else
                cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
            ptbValue.Valor = expression.Value;

            CheckPlaceholders();
        }

        /// <summary>
        /// Clears every field and starts a new working condition, whatever was shown before.
        /// </summary>
        public void ResetTemplate(string condition)
        {
            this.Visibility = Visibility.Visible;
            switch (condition)
            {
                case "DateTime After":
                    cbOperator.ItemsSource = _greater;
                    break;
                case "DateTime Before":
                    cbOperator.ItemsSource = _less;
                    break;
                case "DateTime Equal":
                    cbOperator.ItemsSource = _equal;
                    break;
                default:
                    break;
            }
            ptbProperty.Valor = "";
            cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
            ptbValue.Valor = "";
            _expression = new DateOneConditionExpression();
            CheckPlaceholders();
        }

        public void FinilizeTemplate(RuleExpression expression)
        {
            /// Update expression for custom components
            if (expression != null)
            {
                expression.Property = ptbProperty.Valor;
                // The prompt text counts as no choice, so an untouched combo box stores Operator
                // as "".
                if (cbOperator.Text != StringTable.Rbs_Rules_Condition_Operator)
                    expression.Operator = cbOperator.Text;
                else
                    expression.Operator = "";
                expression.Value = ptbValue.Valor;

                // The working object itself is assigned, so later edits through this control
                // change the same instance.
                expression.ConditionExpression = _expression;
            }
        }

        /// <summary>
        /// Clicking an overlay focuses its box, which then raises ptb_GotFocus.
        /// </summary>
        private void placeholder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if(sender == placeholderProperty)
                ptbProperty.Focus();
            else
                if (sender == placeholderValue)
                    ptbValue.Focus();
        }

        private void ptb_GotFocus(object sender, RoutedEventArgs e)
        {
            PhiTextBox p = sender as PhiTextBox;
            if (p != null)
            {
                string mode = null;
                if (p.Tag != null)
                    mode = p.Tag.ToString();

                // Only the box tagged "Value" opens the dialog; the Property box just hides its
                // overlay, and an untagged box does nothing.
                if (mode == "Property")
                {
                    placeholderProperty.Visibility = Visibility.Hidden;
                    return;
                }
                else if (mode == "Value")
                    placeholderValue.Visibility = Visibility.Hidden;
                else return;

                // The dialog starts from the current type and value; only an OK result stores both
                // and shows the value, while cancel or close changes nothing.
                var dlg = new DateTimeConditionConfig(_expression.Type, _expression.Value);
                bool? result = dlg.ShowDialog();
                if (result.HasValue)
                {
                    if (result.Value)
                    {
                        _expression.Type = dlg.SelectedType;
                        _expression.Value = dlg.SelectedValue;
                        p.Valor = dlg.SelectedValue;
                    }
                }

                // Moving focus to gCondition means a later click on the value box raises GotFocus
                // again and reopens the dialog.
                Keyboard.ClearFocus();
                Keyboard.Focus(gCondition);

                CheckPlaceholders();
            }
        }

        private void ptb_LostFocus(object sender, RoutedEventArgs e)
        {
            CheckPlaceholders();
        }

        /// <summary>
        /// Each overlay is visible only while its box is null or empty.
        /// </summary>
        private void CheckPlaceholders()
        {
            if (string.IsNullOrEmpty(ptbProperty.Valor))
                placeholderProperty.Visibility = Visibility.Visible;
            else
                placeholderProperty.Visibility = Visibility.Hidden;

            if (string.IsNullOrEmpty(ptbValue.Valor))
                placeholderValue.Visibility = Visibility.Visible;
            else
                placeholderValue.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Runs on each value change of either box; senders that are not PhiTextBox are ignored.
        /// </summary>
        private void ptb_ValorChanged(object sender)
        {
            PhiTextBox p = sender as PhiTextBox;
            if (p == null) return;

            // To check for a new TAG
            RbsHelper.CheckNewTag(p);
        }
    }
}
