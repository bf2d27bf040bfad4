/*
 * A WPF control for editing the list of assertion conditionals in a rule expression. InitTemplate
 * gives it a working copy: a clone of the expression's assertion condition, or a new one. It then
 * draws each assertion into the wpAssertion panel through RbsHelper. Insert, double-click edit and
 * right-click removal change only that copy. FinilizeTemplate writes the copy back. InitTemplate
 * or ResetTemplate must run first, because _expression starts null.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using RuleBasedSystemEditor.Properties;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Helpers;
using System.Windows.Input;
using RuleBasedSystemEditor.Properties.ConditionExpression;
using WPFHelpers;
using Kernel.Helpers;
using System.Windows;

namespace RuleBasedSystemEditor.Controls.ConditionTemplates
{
    /// <summary>
    /// Interaction logic for AssertionCondition.xaml
    /// </summary>
    public partial class AssertionCondition : UserControl
    {
        /// <summary>
        /// Working copy that the user edits; the caller's expression stays unchanged until
        /// FinilizeTemplate.
        /// </summary>
        AssertionConditionalExpression _expression;

        public AssertionCondition()
        {
            this.InitializeComponent();
        }

        public double ControlWidth => 600;
        public double ControlHeight => 250;

        public void InitTemplate(RuleExpression expression)
        {
            Visibility = Visibility.Visible;

            // A null expression leaves the previous working copy and panel contents in place.
            if (expression == null)
                return;

            wpAssertion.Children.Clear();

            var condition = expression.ConditionExpression as AssertionConditionalExpression;
            if (condition == null)
            {
                _expression = new AssertionConditionalExpression();
            }
            else
                _expression = condition.Clone() as AssertionConditionalExpression;

            if (_expression == null)
                return;

            foreach (var assertion in _expression.AssertionConditionals)
                RbsHelper.InsertAssertion(assertion, wpAssertion, Assertion_MouseDoubleClick, Assertion_MouseRightButtonUp);
        }

        public void ResetTemplate()
        {
            Visibility = Visibility.Visible;
            wpAssertion.Children.Clear();
            _expression = new AssertionConditionalExpression();
        }

        public void FinilizeTemplate(RuleExpression expression)
        {
            // Assigns only when the working copy differs from the current condition, or when there
            // is none.
            if (expression != null && (expression.ConditionExpression == null || !expression.ConditionExpression.Equals(_expression)))
                expression.ConditionExpression = _expression;
        }

        void Insert_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var isText = sender == insertText;
            InsertAssertion(isText);
        }

        private void InsertAssertion(bool isText)
        {
            AssertionConditional assertion = new AssertionConditional { Type = isText ? "Text" : "Variable" };
            //proceed when compulsory fields are present and user clicked "save"
            while (RbsHelper.CanInsertAssertion(wpAssertion, !isText) && new NewAssertionConditionalDlg(assertion).ShowDialog() == true)
            {
                _expression.AssertionConditionals.Add(assertion);
                RbsHelper.InsertAssertion(assertion, wpAssertion, Assertion_MouseDoubleClick, Assertion_MouseRightButtonUp);
                return;
            }
        }

        private void Assertion_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A right-click lands on a TextBlock whose parent Grid carries the assertion in its
            // Tag.
            var grid = ((sender as TextBlock)?.Parent as Grid);
            if (grid == null)
                return;

            var wrapPanel = grid.Parent as WrapPanel;
            var index = wrapPanel?.Children.IndexOf(grid) ?? -1;
            var assertion = grid.Tag as AssertionConditional;

            if (assertion == null || wrapPanel == null)
                return;

            _expression.AssertionConditionals.Remove(assertion);

            // Removes the child after the grid, then the grid itself. If the grid was last,
            // removes the child before it. For children [A, x, B], removing B at index 2 leaves
            // [A, x], then count 2 == index 2 removes x, leaving [A].
            if (index >= 0)
            {
                if (wrapPanel.Children.Count > index + 1) wrapPanel.Children.RemoveAt(index + 1);
                wrapPanel.Children.RemoveAt(index);
                if (wrapPanel.Children.Count == index && index > 0) wrapPanel.Children.RemoveAt(index - 1);
            }
            e.Handled = true;
        }

        private void Assertion_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var grid = sender as Grid;
            if (grid == null)
                return;

            var valueElement = grid.Tag as AssertionConditional;
            if (valueElement == null)
                return;

            // The dialog edits valueElement in place; on save, the shown text and tooltip are
            // refreshed from its Value.
            if (new NewAssertionConditionalDlg(valueElement).ShowDialog() == true)
            {
                var text = WPFHelper.FindVisualChild<TextBlock>(grid);
                if (text != null)
                    text.ToolTip = text.Text = valueElement.Value;
            }
        }
    }
}
