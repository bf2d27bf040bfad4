/*
 * Builds one editable expression row inside a rule's panel and routes the row editor's events back
 * to the view. BuildExpressionRow lays out a grid holding a disabled splitter, an operator label
 * and a RuleExpressionConfig editor. When no expression is passed, it creates one and adds it to
 * the rule. Compound-do requests go to compoundDoHandler, and expression changes refresh the rule
 * status through RulesConfiguration.
 */
using RuleBasedSystemEditor.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RuleBasedSystemEditor.Controls
{
    public partial class RulesView : UserControl
    {
        private void BuildExpressionRow(Rule rule, RuleExpression expression, StackPanel panel, bool hideOperator, string operatorText)
        {
            // A null expression is allowed and handled below, but a missing panel, rule or
            // expression list means nothing is built.
            if (panel == null || rule == null || rule.Expressions == null)
                return;

            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());

            // The splitter is disabled, so it only draws a divider in column 0 and spans both
            // rows.
            GridSplitter splitter = this.CreateSplitter();
            splitter.IsEnabled = false;
            grid.Children.Add(splitter);

            if (expression == null)
            {
                expression = new RuleExpression();
                expression.RegisterGetRuleFacts(Expression_GetRuleFactsEvent);
                expression.RegisterGetDocName(this.Expression_GetDocNameEvent);

                expression.NextOperator = operatorText;
                // The rule and expression are selected only around the Add and reset afterwards,
                // so both end unselected.
                rule.IsSelected = true;
                expression.IsSelected = true;
                rule.Expressions.Add(expression);

                expression.IsSelected = false;
                rule.IsSelected = false;
            }

            // The grid and the label both store the expression in Tag, linking each row element
            // back to its expression.
            grid.Tag = expression;

            Label content = new Label
            {
                Content = operatorText,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
            };

            content.Margin = new Thickness(5, 0, 0, 0);
            content.Width = 50;
            content.HorizontalAlignment = HorizontalAlignment.Left;

            content.Foreground = this.labelBrush;
            content.Background = Brushes.White;
            content.BorderBrush = this.labelBrush;
            content.BorderThickness = new Thickness(2);

            // Collapsed rather than Hidden, so the Auto-height first row shrinks to zero and the
            // editor moves up.
            content.Visibility = hideOperator
                ? Visibility.Collapsed
                : Visibility.Visible;
            content.Tag = expression;

            content.PreviewMouseDown += this.OnOperatorLabelClick;

            grid.Children.Add(content);

            string docPath = RulesConfiguration.GetRuleDocPath();
            RuleExpressionConfig expressionControl = new RuleExpressionConfig(expression, docPath);
            expressionControl.RegisterCompoundDo(this.RaiseCompoundDo);
            expressionControl.RegisterExpressionChanged(this.OnExpressionChanged);
            expressionControl.RegisterDeleteExpression(SyncExpressionPanels);

            grid.Children.Add((UIElement)expressionControl);

            // set each control in the correct grid location.
            Grid.SetColumn(splitter, 0);
            Grid.SetColumn(content, 1);
            Grid.SetColumn(expressionControl, 1);
            Grid.SetRow(splitter, 0);
            Grid.SetRow(content, 0);
            Grid.SetRow(expressionControl, 1);
            Grid.SetRowSpan(splitter, 2);

            // Inserting before the last child keeps that child at the end; with 3 children the row
            // goes in at index 2.
            panel.Children.Insert(panel.Children.Count - 1, (UIElement)grid);
        }

        private void RaiseCompoundDo(bool isCompound)
        {
            // A handler may not be registered, so the call is skipped when it is null.
            if (compoundDoHandler != null)
            {
                this.compoundDoHandler(isCompound);
            }
        }

        private void OnExpressionChanged(RuleExpression expression)
        {
            // The status is recomputed on every change to an expression.
            if (RulesConfiguration != null)
                RulesConfiguration.UpdateRuleStatus();
        }
    }
}
