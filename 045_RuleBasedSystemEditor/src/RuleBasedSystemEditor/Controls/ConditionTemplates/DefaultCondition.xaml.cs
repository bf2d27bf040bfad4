/*
 * A WPF user control that edits one rule condition as a property, an operator and a value.
 * InitTemplate loads a RuleExpression into the fields, ResetTemplate clears them, and
 * FinilizeTemplate writes them back onto a given expression. Placeholder labels over the two text
 * boxes hide while a box has focus and reappear when it loses focus empty. The operator combo
 * shows a StringTable prompt when no operator is chosen, and that prompt is stored as an empty
 * operator.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using RuleBasedSystemEditor.Properties;
using WPFHelpers.Controls;
using RuleBasedSystemEditor.Helpers;
using System.Collections.Generic;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    /// <summary>
    /// Interaction logic for DefaultCondition.xaml
    /// </summary>
    public partial class DefaultCondition : UserControl
    {
        /// <summary>
        /// Fixed operator choices, set as the combo's ItemsSource by both InitTemplate and
        /// ResetTemplate.
        /// </summary>
        List<string> operatorList;


        public DefaultCondition()
        {
            operatorList = new List<string>() { "Contains", "Different Than", "Does not Contain", "Equals To", "Greater Than", "Greater or Equals To", "Less Than", "Less or Equals To" };

            InitializeComponent();
        }

        /// <summary>
        /// Constant width; nothing in this class reads it.
        /// </summary>
        public double ControlWidth
        {
            get { return 600; }
        }

        /// <summary>
        /// With a null expression only visibility and placeholders change, and ItemsSource is not
        /// assigned, so the combo keeps its earlier items.
        /// </summary>
        public void InitTemplate(RuleExpression expression)
        {

            this.Visibility = Visibility.Visible;

            if (expression != null)
            {
                ptbProperty.Valor = expression.Property;
                cbOperator.ItemsSource = operatorList;
                if (!string.IsNullOrEmpty(expression.Operator))
                {
                    cbOperator.Text = expression.Operator;
                }
                else
                {
                    // A null or empty operator shows the prompt text instead of a blank combo.
                    cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
                }
                ptbValue.Valor = expression.Value;
            }
            
            HideOrShowPlaceholder();
        }

        public void ResetTemplate()
        {
            
            this.Visibility = Visibility.Visible;
            
            ptbProperty.Valor = "";
            cbOperator.ItemsSource = operatorList;
            cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
            ptbValue.Valor = "";

            HideOrShowPlaceholder();

        }

        public void FinilizeTemplate(RuleExpression expression)
        {
            if(expression != null)
            {
                expression.Property = ptbProperty.Valor;
                // The prompt is not a real operator, so it is saved as "", matching how
                // InitTemplate turns an empty operator back into the prompt.
                if(cbOperator.Text != StringTable.Rbs_Rules_Condition_Operator)
                {
                    expression.Operator = cbOperator.Text;
                } 
                else
                {
                    expression.Operator = "";
                }
                expression.Value = ptbValue.Valor;
                // Clearing ConditionExpression leaves the expression described only by the three
                // fields set above.
                expression.ConditionExpression = null;
            }
        }
        
        /// <summary>
        /// Clicking a placeholder label moves focus to the text box it covers.
        /// </summary>
        private void onClick_Focus(object sender, MouseButtonEventArgs e)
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

        /// <summary>
        /// The box's Tag, "Property" or "Value", picks which placeholder to hide; any other tag or
        /// none hides neither.
        /// </summary>
        private void onGotFocus(object sender, RoutedEventArgs e)
        {
            PhiTextBox txt = sender as PhiTextBox;

            if (txt == null)
                return;

            if (txt.Tag != null)
            {
                if (txt.Tag.ToString() == "Property")
                {
                    placeholderProperty.Visibility = Visibility.Hidden;
                    
                }
                else if (txt.Tag.ToString() == "Value")
                {
                    placeholderValue.Visibility = Visibility.Hidden;
                }
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
           
            HideOrShowPlaceholder();

        }

        /// <summary>
        /// Each placeholder is visible exactly when its box's Valor is null or empty, whichever box
        /// changed.
        /// </summary>
        private void HideOrShowPlaceholder()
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
        
        /// <summary>
        /// Senders that are not PhiTextBox are ignored; otherwise RbsHelper.CheckNewTag receives
        /// the changed box.
        /// </summary>
        private void onValorChanged(object sender)
        {
            PhiTextBox ptb = sender as PhiTextBox;

            if (ptb == null)
                return;

            RbsHelper.CheckNewTag(ptb);

        }
    }
}
