/*
 * Edits a date condition with two bounds, each an operator and a value, plus the property they
 * apply to. InitTemplate copies the rule's DateTwoConditionExpression, or a blank one, into the
 * combo boxes and text boxes. ResetTemplate clears them, and FinilizeTemplate writes the edits
 * back into the rule. Bound values are picked through a DateTimeConditionConfig dialog opened by
 * InsertDate_Click, which stores the chosen type and value in the shared working expression.
 * InitTemplate or ResetTemplate must run first, since they create that expression and the other
 * methods read it.
 */
namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    #region Using Directives

    using ConfigSuite.Internationalization;
    using ConfigSuite.ProjectSettings;
    using RuleBasedSystemEditor.Dialogs.Conditions;
    using RuleBasedSystemEditor.Helpers;
    using RuleBasedSystemEditor.Properties;
    using RuleBasedSystemEditor.Properties.ConditionExpression;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using WPFHelpers.Controls;

    #endregion

    /// <summary>
    /// Provides the condition template for <see cref="DateTwoConditionExpression"/> rules.
    /// </summary>
    public partial class DateTwoCondition
    {
        #region private members


        /// <summary>
        /// Working copy that the control edits. InitTemplate clones the rule's expression, so
        /// changes reach the rule only in FinilizeTemplate. It is null until InitTemplate or
        /// ResetTemplate runs.
        /// </summary>
        private DateTwoConditionExpression curExpression;

        private List<string> operators;

        #endregion

        #region ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="DateTwoCondition"/> class.
        /// </summary>
        public DateTwoCondition()
        {
            // Both operator combo boxes use this one list as their items source.
            this.operators = new List<string>
            {
                "<",
                "<="
            };

            this.InitializeComponent();
        }

        #endregion

        #region public properties

        /// <summary>
        /// Gets the width that the control (this <see cref="UserControl"/>) should have.
        /// </summary>
        public double ControlWidth => 800;
        #endregion

        #region public methods

        /// <summary>
        /// Initializes the template and loads the condition information into it.
        /// </summary>
        /// <param name="expression">The rule-expression that contains the information to load.</param>
        public void InitTemplate(RuleExpression expression)
        {
            this.Visibility = Visibility.Visible;

            // If the rule holds another condition type or none, the cast yields null and a blank
            // expression is used instead.
            var c_parsedCondition = expression.ConditionExpression as DateTwoConditionExpression;
            if (c_parsedCondition != null)
                this.curExpression = c_parsedCondition.Clone() as DateTwoConditionExpression;
            else
                this.curExpression = new DateTwoConditionExpression();

            this.ptbProperty.Valor = expression.Property;

            this.cbOperatorBefore.ItemsSource = this.operators;
            this.cbOperatorAfter.ItemsSource = this.operators;

            // An empty operator is shown as the localized operator prompt text, which
            // FinilizeTemplate turns back into an empty string.
            if (string.IsNullOrEmpty(this.curExpression.OperatorBefore))
                this.cbOperatorBefore.Text = StringTable.Rbs_Rules_Condition_Operator;
            else
                this.cbOperatorBefore.Text = this.curExpression.OperatorBefore;

            this.ptbValueBefore.Valor = this.curExpression.ValueBefore;

            if (string.IsNullOrEmpty(this.curExpression.OperatorAfter))
                this.cbOperatorAfter.Text = StringTable.Rbs_Rules_Condition_Operator;
            else
                this.cbOperatorAfter.Text = this.curExpression.OperatorAfter;

            this.ptbValueAfter.Valor = this.curExpression.ValueAfter;

            this.CheckPlaceholder();
        }

        /// <summary>
        /// Resets the template.
        /// </summary>
        public void ResetTemplate()
        {
            // A new expression also drops any TypeBefore or TypeAfter chosen earlier through the
            // dialog.
            this.curExpression = new DateTwoConditionExpression();

            this.cbOperatorBefore.ItemsSource = this.operators;
            this.cbOperatorAfter.ItemsSource = this.operators;

            this.ptbProperty.Valor = "";

            this.cbOperatorBefore.Text = StringTable.Rbs_Rules_Condition_Operator;
            this.cbOperatorAfter.Text = StringTable.Rbs_Rules_Condition_Operator;

            this.Visibility = Visibility.Visible;
            this.ptbValueAfter.Valor = "";
            this.ptbValueBefore.Valor = "";

            this.CheckPlaceholder();
        }

        /// <summary>
        /// Applies custom data to the template.
        /// </summary>
        /// <param name="expression">The expression to finilize.</param>
        public void FinilizeTemplate(RuleExpression expression)
        {
            if (expression != null)
            {
                expression.Property = this.ptbProperty.Valor;

                // The prompt text means no operator was chosen, so it is stored as an empty
                // string.
                this.curExpression.OperatorBefore = this.cbOperatorBefore.Text != StringTable.Rbs_Rules_Condition_Operator ? this.cbOperatorBefore.Text : "";

                this.curExpression.ValueBefore = this.ptbValueBefore.Valor;

                // Only the after bound is also copied onto the rule's own Operator and Value
                // fields. The before bound is kept only in the condition expression.
                if (this.cbOperatorAfter.Text != StringTable.Rbs_Rules_Condition_Operator)
                {
                    this.curExpression.OperatorAfter = this.cbOperatorAfter.Text;
                    expression.Operator = this.cbOperatorAfter.Text;
                }
                else
                {
                    expression.Operator = "";
                    this.curExpression.OperatorAfter = "";
                }

                expression.Value = this.ptbValueAfter.Valor;

                this.curExpression.ValueAfter = this.ptbValueAfter.Valor;

                // The working copy itself is assigned, not a clone, so dialog edits made before
                // the next InitTemplate or ResetTemplate change the object now held by the rule.
                expression.ConditionExpression = this.curExpression;
            }
        }

        #endregion

        #region events

        private void Placeholder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking a placeholder hint moves focus to the text box it covers.
            if (sender == this.placeholderProperty)
                this.ptbProperty.Focus();
            else if (sender == this.placeholderValueBefore)
                this.ptbValueBefore.Focus();
            else if (sender == this.placeholderValueAfter)
                this.ptbValueAfter.Focus();
        }

        /// <summary>
        /// The clicked PhiTextBox's Tag selects the field. "Property" only hides its hint.
        /// "ValueBefore" and "ValueAfter" open the date dialog for that bound.
        /// </summary>
        private void InsertDate_Click(object o, RoutedEventArgs routedEventArgs)
        {
            var sender = o as PhiTextBox;
            var tag = sender?.Tag as string;

            if (tag == null) return;

            if (tag == "Property")
            {
                this.placeholderProperty.Visibility = Visibility.Collapsed;
                return;
            }

            // For any other tag, type and config stay null and the dialog is opened with them.
            string type = null;
            string config = null;
            if (tag == "ValueBefore")
            {
                this.placeholderValueBefore.Visibility = Visibility.Collapsed;
                type = this.curExpression.TypeBefore;
                // For example, a non-"Tag" type with an empty ValueBefore preloads the dialog with
                // the current time in the project's date format. A "Tag" type or an existing value
                // passes the stored value unchanged.
                config = type != "Tag" && string.IsNullOrEmpty(this.curExpression.ValueBefore)
                    ? DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator)
                    : this.curExpression.ValueBefore;
            }
            else if (tag == "ValueAfter")
            {
                this.placeholderValueAfter.Visibility = Visibility.Collapsed;
                type = this.curExpression.TypeAfter;
                config = type != "Tag" && string.IsNullOrEmpty(this.curExpression.ValueAfter)
                    ? DateTime.Now.ToString(ProjectSettingsHandler.DateTimeFormatWithSeparator)
                    : this.curExpression.ValueAfter;
            }

            var dialog = new DateTimeConditionConfig(type, config);
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only true stores the selection. On cancel,
            // both the expression and the text box keep their old values.
            if (result.HasValue && result.Value)
            {
                if (tag == "ValueBefore")
                {
                    this.curExpression.TypeBefore = dialog.SelectedType;
                    this.curExpression.ValueBefore = dialog.SelectedValue;
                }
                else if (tag == "ValueAfter")
                {
                    this.curExpression.TypeAfter = dialog.SelectedType;
                    this.curExpression.ValueAfter = dialog.SelectedValue;
                }

                // sender cannot be null here, because a null sender would have given a null tag
                // and an early return.
                sender.Valor = dialog.SelectedValue;
            }

            // Focus moves to the condition grid. CheckPlaceholder then re-shows the hint of any
            // box left empty, for example after cancelling the dialog on an empty field.
            Keyboard.ClearFocus();
            Keyboard.Focus(this.gCondition);
            this.CheckPlaceholder();
        }

        private void PhiTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            this.CheckPlaceholder();
        }

        /// <summary>
        /// Each of the three hints is visible exactly when its text box value is null or empty.
        /// </summary>
        private void CheckPlaceholder()
        {
            if (!string.IsNullOrEmpty(this.ptbProperty.Valor))
            {
                this.placeholderProperty.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.placeholderProperty.Visibility = Visibility.Visible;
            }

            if (!string.IsNullOrEmpty(this.ptbValueBefore.Valor))
            {
                this.placeholderValueBefore.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.placeholderValueBefore.Visibility = Visibility.Visible;
            }

            if (!string.IsNullOrEmpty(this.ptbValueAfter.Valor))
            {
                this.placeholderValueAfter.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.placeholderValueAfter.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Whenever a value changes, the edited text box is passed to RbsHelper.CheckNewTag.
        /// Senders that are not a PhiTextBox are ignored.
        /// </summary>
        private void PTbDate_ValorChanged(object sender)
        {
            if (sender is PhiTextBox editor) RbsHelper.CheckNewTag(editor);
        }

        #endregion
    }
}
