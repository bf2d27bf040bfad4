/*
 * Provides a WPF control that edits a numeric "between" condition of a rule: a property, a lower
 * operator and value, and an upper operator and value. InitTemplate loads a rule's existing
 * between-condition (or a new empty one) into the text boxes and combo boxes, and ResetTemplate
 * clears them. FinilizeTemplate writes the edited values back and attaches the working expression
 * to the rule. Either InitTemplate with a non-null rule or ResetTemplate must run first, so that
 * the working-expression field is set before FinilizeTemplate uses it. Placeholder overlays over
 * the three text boxes are hidden on focus or when text exists, and clicking one moves focus to
 * its box.
 */
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Controls;
using ConfigSuite.Internationalization;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    /// <summary>
    /// Interaktionslogik für NumericBetweenCondition.xaml
    /// </summary>
    public partial class NumericBetweenCondition : UserControl
    {

        #region Fields

        #region Private Fields

        /// <summary>
        /// The condition being edited: InitTemplate or ResetTemplate replace it, and
        /// FinilizeTemplate hands it to the rule.
        /// </summary>
        private NumericBetweenConditionExpression _numericBetweenExpression;
        /// <summary>
        /// Both combo boxes share this list, which offers only strict and non-strict less-than.
        /// </summary>
        private List<string> _operatorPossibilities;

        #endregion Private Fields

        #endregion Fields

        #region Constructors

        public NumericBetweenCondition()
        {
            this._operatorPossibilities = new List<string>() { "<", "<=" };
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        #region Public Properties

        public double ControlWidth
        {
            get { return 800; }
        }

        #endregion Public Properties

        #endregion Properties

        #region Methods

        #region Public Methods

        /// <summary>
        /// Shows the control and fills it from the rule; with a null rule it only becomes visible,
        /// leaving the fields and the working expression unchanged.
        /// </summary>
        public void InitTemplate(RuleExpression expression)
        {
            this.Visibility = Visibility.Visible;

            if (expression != null)
            {
                // A rule whose condition is of another kind (or null) is edited on a fresh empty
                // between-condition.
                if (!(expression.ConditionExpression is NumericBetweenConditionExpression))
                {
                    this._numericBetweenExpression = new NumericBetweenConditionExpression();
                }
                else
                {
                    // The clone, not the rule's own condition object, is edited; the rule receives
                    // it only in FinilizeTemplate.
                    this._numericBetweenExpression = (NumericBetweenConditionExpression)expression.ConditionExpression.Clone();
                }

                ptbProperty.Valor = expression.Property;

                // Init Operator ComboBoxes
                this.cbOperatorBefore.ItemsSource = _operatorPossibilities;
                this.cbOperatorAfter.ItemsSource = _operatorPossibilities;

                // An empty operator shows the localized prompt text instead; FinilizeTemplate
                // recognises that text and turns it back into an empty string.
                if (!String.IsNullOrEmpty(this._numericBetweenExpression.OperatorBefore))
                {
                    this.cbOperatorBefore.Text = this._numericBetweenExpression.OperatorBefore;
                }
                else
                {
                    this.cbOperatorBefore.Text = StringTable.Rbs_Rules_Condition_Operator;
                }

                ptbValueBefore.Valor = this._numericBetweenExpression.ValueBefore;

                if (!String.IsNullOrEmpty(this._numericBetweenExpression.OperatorAfter))
                {
                    this.cbOperatorAfter.Text = this._numericBetweenExpression.OperatorAfter;
                }
                else
                {
                    this.cbOperatorAfter.Text = StringTable.Rbs_Rules_Condition_Operator;
                }

                ptbValueAfter.Valor = this._numericBetweenExpression.ValueAfter;

                // Runs after all three values are set, so each placeholder reflects the loaded
                // text.
                CheckPlaceholderVisibility();
            }
        }

        /// <summary>
        /// Same setup as InitTemplate but with blank fields and a new expression; it needs no rule.
        /// </summary>
        public void ResetTemplate()
        {
            this.Visibility = Visibility.Visible;

            // Init Operator ComboBoxes
            this.cbOperatorBefore.ItemsSource = _operatorPossibilities;
            this.cbOperatorAfter.ItemsSource = _operatorPossibilities;

            ptbProperty.Valor = "";

            this._numericBetweenExpression = new NumericBetweenConditionExpression();

            this.cbOperatorBefore.Text = StringTable.Rbs_Rules_Condition_Operator;

            ptbValueBefore.Valor = "";

            this.cbOperatorAfter.Text = StringTable.Rbs_Rules_Condition_Operator;

            ptbValueAfter.Valor = "";

            CheckPlaceholderVisibility();
        }

        /// <summary>
        /// Copies the edits into the rule; a null rule is ignored. Example: lower "&lt;=" with "10"
        /// and upper "&lt;" with "20" give OperatorBefore "&lt;=", ValueBefore "10", OperatorAfter
        /// "&lt;", ValueAfter "20", and set the rule's Operator to "&lt;" and Value to "20".
        /// </summary>
        public void FinilizeTemplate(RuleExpression expression)
        {
            if (expression != null)
            {
                expression.Property = ptbProperty.Valor;

                // The prompt text means no operator was picked, so it is stored as an empty
                // string, never as the prompt itself.
                if (this.cbOperatorBefore.Text != StringTable.Rbs_Rules_Condition_Operator)
                {
                    this._numericBetweenExpression.OperatorBefore = this.cbOperatorBefore.Text;
                }
                else
                {
                    this._numericBetweenExpression.OperatorBefore = "";
                }

                this._numericBetweenExpression.ValueBefore = ptbValueBefore.Valor;

                if (this.cbOperatorAfter.Text != StringTable.Rbs_Rules_Condition_Operator)
                {
                    this._numericBetweenExpression.OperatorAfter = this.cbOperatorAfter.Text;
                    // The rule's own Operator and Value mirror only the upper bound; the lower
                    // bound is kept solely in the condition expression.
                    expression.Operator = this.cbOperatorAfter.Text;
                }
                else
                {
                    this._numericBetweenExpression.OperatorAfter = "";
                    expression.Operator = "";
                }

                this._numericBetweenExpression.ValueAfter = ptbValueAfter.Valor;
                expression.Value = ptbValueAfter.Valor;

                // After this the rule and the control refer to the same object until InitTemplate
                // or ResetTemplate replaces the field, so a later FinilizeTemplate call changes it
                // in place.
                expression.ConditionExpression = this._numericBetweenExpression;
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Clicking a placeholder moves focus to the text box beneath it; any other sender is
        /// ignored.
        /// </summary>
        private void gCondition_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (sender == placeholderProperty)
            {
                ptbProperty.Focus();
            }
            else if (sender == placeholderValueBefore)
            {
                ptbValueBefore.Focus();
            }
            else if (sender == placeholderValueAfter)
            {
                ptbValueAfter.Focus();
            }
        }

        /// <summary>
        /// Identifies the box by its Tag string rather than by reference; a box with no tag or
        /// another tag changes nothing. The placeholder hides on focus even while the box is still
        /// empty.
        /// </summary>
        private void Phi_GotFocus(object sender, RoutedEventArgs e)
        {
            PhiTextBox ptb = sender as PhiTextBox;
            if (ptb != null)
            {
                string name = ptb.Tag as string;
                if (name != null)
                {
                    if (name == "Property")
                    {
                        placeholderProperty.Visibility = Visibility.Hidden;
                    }
                    else if (name == "ValueBefore")
                    {
                        placeholderValueBefore.Visibility = Visibility.Hidden;
                    }
                    else if (name == "ValueAfter")
                    {
                        placeholderValueAfter.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        /// <summary>
        /// All three placeholders are recomputed from their text, so an empty box shows its prompt
        /// again when focus changes.
        /// </summary>
        private void ptbValor_Focus_Changed(object sender, RoutedEventArgs e)
        {
            CheckPlaceholderVisibility();
        }

        /// <summary>
        /// A placeholder is visible only when its box's value is null or empty; whitespace counts
        /// as content.
        /// </summary>
        private void CheckPlaceholderVisibility()
        {
            if (String.IsNullOrEmpty(ptbProperty.Valor))
            {
                this.placeholderProperty.Visibility = Visibility.Visible;
            }
            else
            {
                this.placeholderProperty.Visibility = Visibility.Hidden;
            }

            if (String.IsNullOrEmpty(ptbValueBefore.Valor))
            {
                this.placeholderValueBefore.Visibility = Visibility.Visible;
            }
            else
            {
                this.placeholderValueBefore.Visibility = Visibility.Hidden;
            }

            if (String.IsNullOrEmpty(ptbValueAfter.Valor))
            {
                this.placeholderValueAfter.Visibility = Visibility.Visible;
            }
            else
            {
                this.placeholderValueAfter.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Each value change passes the box to RbsHelper.CheckNewTag; senders that are not a
        /// PhiTextBox are skipped.
        /// </summary>
        private void ptbValor_ValorChanged(object sender)
        {
            PhiTextBox ptb = sender as PhiTextBox;
            if (ptb != null)
            {
                RbsHelper.CheckNewTag(ptb);
            }
        }

        #endregion Private Methods

        #endregion Methods
    }
}
