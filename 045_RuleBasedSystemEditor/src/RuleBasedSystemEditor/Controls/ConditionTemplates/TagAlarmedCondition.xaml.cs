/*
 * A WPF user control that edits a rule's tag-alarmed condition: a property text box and three
 * combo boxes for alarm type, operator and value. InitTemplate loads a RuleExpression into the
 * controls and works on a clone of its condition, ResetTemplate clears everything, and
 * FinilizeTemplate writes the control values back. Empty fields show localized prompt strings, and
 * FinilizeTemplate turns those prompts back into empty strings. FinilizeTemplate needs
 * ResetTemplate, or InitTemplate with a non-null expression, to have run first so that
 * TagAlarmedTemplate is set.
 */
namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    using ConfigSuite.Internationalization;
    using RuleBasedSystemEditor.Helpers;
    using RuleBasedSystemEditor.Properties;
    using RuleBasedSystemEditor.Properties.ConditionExpression;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFHelpers.Controls;

    public partial class TagAlarmedCondition : UserControl
    {
        /// <summary>
        /// Working copy of the condition. The rule's own condition changes only when
        /// FinilizeTemplate assigns this object to it.
        /// </summary>
        private TagAlarmedConditionExpression TagAlarmedTemplate;
        /// <summary>
        /// Fixed choices; the chosen text is stored exactly as shown in these lists.
        /// </summary>
        private List<string> _OperatorList;
        private List<string> _TypeList;
        private List<string> _ValueList;

        public TagAlarmedCondition()
        {
            this.InitializeComponent();
            this._OperatorList = new List<string>() { "Equals To", "Different Than" };
            // Only the type is stored on the condition object. Operator and value are stored on
            // the RuleExpression itself.
            this._TypeList = new List<string>() { "LoLo", "Lo", "Hi", "HiHi", "Deviation", "Freeze", "WatchDog", "True", "False" };
            this._ValueList = new List<string>();
            this._ValueList.Add("None");
            this._ValueList.Add("Active Unack");
            this._ValueList.Add("Returned Unack");
            this._ValueList.Add("Active Ack");
            this._ValueList.Add("Returned Ack");
        }

        /// <summary>
        /// Fixed at 600 whatever the content.
        /// </summary>
        public double ControlWidth
        {
            get
            {
                return 600.0;
            }
        }

        public void InitTemplate(RuleExpression expression)
        {
            // The control is made visible even for a null expression. In that case the fields keep
            // their earlier values and only the placeholder is refreshed.
            this.Visibility = Visibility.Visible;
            if (expression != null)
            {
                TagAlarmedConditionExpression conditionExpression = expression.ConditionExpression as TagAlarmedConditionExpression;
                if (conditionExpression != null)
                {
                    // Cloning keeps edits made in the control off the rule's condition until
                    // FinilizeTemplate runs.
                    this.TagAlarmedTemplate = conditionExpression.Clone() as TagAlarmedConditionExpression;
                }
                else
                {
                    // A rule holding some other condition kind keeps it until FinilizeTemplate
                    // assigns this fresh alarmed condition.
                    this.TagAlarmedTemplate = new TagAlarmedConditionExpression();
                }
                this.ptbProperty.Valor = expression.Property;
                this.cbType.ItemsSource = this._TypeList;
                // An empty type shows the prompt string. FinilizeTemplate compares the text
                // against this same string to recover the empty value.
                if (string.IsNullOrEmpty(this.TagAlarmedTemplate.Type))
                {
                    this.cbType.Text = StringTable.Rbs_Rules_Condition_Type;
                }
                else
                {
                    this.cbType.Text = this.TagAlarmedTemplate.Type;
                }
                this.cbOperator.ItemsSource = this._OperatorList;
                if (string.IsNullOrEmpty(expression.Operator))
                {
                    this.cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
                }
                else
                {
                    this.cbOperator.Text = expression.Operator;
                }
                this.cbValue.ItemsSource = this._ValueList;
                if (string.IsNullOrEmpty(expression.Value))
                {
                    this.cbValue.Text = StringTable.Rbs_Rules_Condition_Value;
                }
                else
                {
                    this.cbValue.Text = expression.Value;
                }
            }
            // Syncs the property placeholder with whatever value Valor now holds.
            this.UpdatePlaceholder();
        }

        private void PtbProperty_LostFocus(object sender, RoutedEventArgs e)
        {
            this.UpdatePlaceholder();
        }

        private void UpdatePlaceholder()
        {
            // The placeholder overlay is hidden whenever the property text box holds any text.
            if (!string.IsNullOrEmpty(this.ptbProperty.Valor))
            {
                this.placeholderProperty.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.placeholderProperty.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Unlike InitTemplate, this always installs a fresh condition, so a later FinilizeTemplate
        /// has an object to fill.
        /// </summary>
        public void ResetTemplate()
        {
            this.Visibility = Visibility.Visible;
            this.ptbProperty.Valor = "";
            this.cbType.ItemsSource = this._TypeList;
            this.cbType.Text = StringTable.Rbs_Rules_Condition_Type;
            this.cbOperator.ItemsSource = this._OperatorList;
            this.cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
            this.cbValue.ItemsSource = this._ValueList;
            this.cbValue.Text = StringTable.Rbs_Rules_Condition_Value;
            this.TagAlarmedTemplate = new TagAlarmedConditionExpression();
            this.UpdatePlaceholder();
        }

        /// <summary>
        /// Does nothing for a null expression. A combo box that still shows its prompt is written
        /// as "". For example, an untouched type box gives Type "" rather than the prompt text.
        /// Typed text that matches a prompt is also written as "".
        /// </summary>
        public void FinilizeTemplate(RuleExpression expression)
        {
            if (expression != null)
            {
                expression.Property = this.ptbProperty.Valor;
                if (this.cbType.Text != StringTable.Rbs_Rules_Condition_Type)
                {
                    this.TagAlarmedTemplate.Type = this.cbType.Text;
                }
                else
                {
                    this.TagAlarmedTemplate.Type = "";
                }
                if (this.cbOperator.Text != StringTable.Rbs_Rules_Condition_Operator)
                {
                    expression.Operator = this.cbOperator.Text;
                }
                else
                {
                    expression.Operator = "";
                }
                if (this.cbValue.Text != StringTable.Rbs_Rules_Condition_Value)
                {
                    expression.Value = this.cbValue.Text;
                }
                else
                {
                    expression.Value = "";
                }
                // Replaces whatever condition object the rule held before.
                expression.ConditionExpression = this.TagAlarmedTemplate;
            }
        }

        private void PlaceholderProperty_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the overlay sends focus to the text box. Its GotFocus handler then hides
            // the overlay.
            if (sender == this.placeholderProperty)
            {
                this.ptbProperty.Focus();
            }
        }

        private void PtbProperty_GotFocus(object sender, RoutedEventArgs e)
        {
            PhiTextBox textBox = sender as PhiTextBox;
            if (textBox != null)
            {
                string tag = textBox.Tag != null ? textBox.Tag.ToString() : null;
                // Only a text box tagged "Property" hides the placeholder on focus.
                if (tag == "Property")
                {
                    this.placeholderProperty.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void PtbProperty_ValorChanged(object sender)
        {
            PhiTextBox parameter = sender as PhiTextBox;
            if (parameter != null)
            {
                // Each change to the property value is passed to RbsHelper.CheckNewTag.
                RbsHelper.CheckNewTag(parameter);
            }
        }
    }
}
