/*
 * A WPF user control edits one rule condition made of a tag property, a comparison operator and a
 * quality value. The value list holds the numeric values of TagQuality as strings. InitTemplate or
 * ResetTemplate fill the three inputs, using localized placeholder text wherever a part is empty.
 * FinilizeTemplate later writes them back into a RuleExpression, turning placeholder text into
 * empty strings. A separate overlay covers the property box while it is empty and unfocused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Tag;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using WPFHelpers.Controls;
using TextBox = WPFHelpers.Controls.PhiTextBox;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    /// <summary>
    /// Interaction logic for TagQualityCondition.xaml
    /// </summary>
    public partial class TagQualityCondition : UserControl
    {
        #region Initialization

        /// <summary>
        /// Condition operators
        /// </summary>
        private List<string> _operators = new List<string>
        {
            "Equals To",
            "Different Than",
            "Greater Than",
            "Greater or Equals To",
            "Less Than",
            "Less or Equals To"
        };

        /// <summary>
        /// Tag qualities
        /// </summary>
        private List<string> _qualities = new List<string>();

        /// <summary>
        /// Constructor
        /// </summary>
        public TagQualityCondition()
        {
            // Must run first, since every later step reads the named XAML elements such as
            // ptbProperty and cbValue.
            InitializeComponent();

            // Each enum member is listed by its integer value rather than its name, so a member
            // whose underlying value is 3 appears as "3", and that digit string is what ends up in
            // expression.Value.
            _qualities = Enum.GetValues(typeof(TagQuality)).Cast<TagQuality>().Select(q => ((int)q).ToString())
                .ToList();
        }

        public double ControlWidth
        {
            // The width is fixed and does not depend on the content.
            get { return 600; }
        }

        /// <summary>
        /// Initialize template based on the expression data
        /// </summary>
        /// <param name="expression">Expression data</param>
        public void InitTemplate(RuleExpression expression)
        {
            Visibility = Visibility.Visible;

            // With a null expression the inputs keep whatever they held before; only visibility
            // and the overlay are refreshed.
            if (expression != null)
            {
                ptbProperty.Valor = expression.Property;

                cbOperator.ItemsSource = _operators;
                // An empty operator shows the localized placeholder text in the combo, and
                // FinilizeTemplate maps that text back to "".
                if (string.IsNullOrEmpty(expression.Operator))
                    cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;
                else
                    cbOperator.Text = expression.Operator;
                cbValue.ItemsSource = _qualities;

                if (string.IsNullOrEmpty(expression.Value))
                    cbValue.Text = StringTable.Rbs_Rules_Condition_Value;
                else
                    cbValue.Text = expression.Value;
            }

            CheckPlaceholders();
        }

        /// <summary>
        /// Reset template
        /// </summary>
        public void ResetTemplate()
        {
            Visibility = Visibility.Visible;
            // Clearing the property makes CheckPlaceholders below show the overlay again.
            ptbProperty.Valor = "";

            cbOperator.ItemsSource = _operators;
            cbOperator.Text = StringTable.Rbs_Rules_Condition_Operator;

            cbValue.ItemsSource = _qualities;
            cbValue.Text = StringTable.Rbs_Rules_Condition_Value;

            CheckPlaceholders();
        }

        #endregion

        /// <summary>
        /// Fills a rule with the data from the template
        /// </summary>
        /// <param name="expression">Rule's condition expression</param>
        public void FinilizeTemplate(RuleExpression expression)
        {
            if (expression == null)
                return;

            expression.Property = ptbProperty.Valor;
            // The placeholder is recognized by exact text match, so any other text, even one typed
            // freely, is stored as the operator.
            if (cbOperator.Text == StringTable.Rbs_Rules_Condition_Operator)
                expression.Operator = "";
            else
                expression.Operator = cbOperator.Text;

            if (cbValue.Text == StringTable.Rbs_Rules_Condition_Value)
                expression.Value = "";
            else
                expression.Value = cbValue.Text;

            // Cleared on every write-back, so after this the condition is described only by
            // Property, Operator and Value.
            expression.ConditionExpression = null;
        }

        /// <summary>
        /// Focus whenever we click on a placeholder.
        /// 
        /// Why don't they do this automatically? Cuz its WPF
        /// </summary>
        private void placeholder_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the property overlay is handled here; a click from any other sender does
            // nothing.
            if (sender == placeholderProperty)
            {
                ptbProperty.Focus();
            }
        }

        /// <summary>
        /// Got focus
        /// </summary>
        private void txt_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                // The Tag value "Property" marks the property box; focus on any other box leaves
                // the overlay as it is.
                if (textBox.Tag != null && textBox.Tag.ToString() == "Property")
                {
                    placeholderProperty.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Lost focus
        /// </summary>
        private void txt_LostFocus(object sender, RoutedEventArgs e)
        {
            // On leaving focus the overlay comes back only if the property is still empty.
            CheckPlaceholders();
        }

        /// <summary>
        /// Checks which placeholders are visible and which should be
        /// </summary>
        private void CheckPlaceholders()
        {
            if (string.IsNullOrEmpty(ptbProperty.Valor))
                placeholderProperty.Visibility = Visibility.Visible;
            else
                placeholderProperty.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// On tag change, check if tag exists
        /// </summary>
        private void TxtTag_OnValorChangedEvent(object sender)
        {
            TextBox textBox = sender as TextBox;

            if (textBox == null) return;
            // The changed box itself is handed to the helper, which receives its current text.
            RbsHelper.CheckNewTag(textBox);
        }
    }
}
