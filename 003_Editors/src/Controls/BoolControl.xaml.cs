using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConfigSuite.Internationalization;
using WPFHelpers.Controls;

namespace Editors.Controls
{
    /// <summary>
    /// The editor of a boolean setting (a document's Enable, Sync Write...): TRUE, FALSE or a tag
    /// expression, chosen in a combo box; the expression is typed in an ExpressionBox shown only
    /// for that choice. BCExpression holds "TRUE", "FALSE" or the expression.
    /// </summary>
    public partial class BoolControl : UserControl
    {
        private const int TrueIndex = 0;
        private const int FalseIndex = 1;
        private const int ExpressionIndex = 2;

        public static readonly DependencyProperty BCExpressionProperty =
            DependencyProperty.Register(
                "BCExpression",
                typeof(string),
                typeof(BoolControl),
                new FrameworkPropertyMetadata(null, BCExpressionPropertyChanged)
                {
                    BindsTwoWayByDefault = true
                });

        // Set while BCExpression is being shown, so showing it does not write it back.
        private bool showingValue;

        public BoolControl()
        {
            InitializeComponent();
            cbiExpression.Content = StringTable.Expression;
            // The box takes its text from BCExpression, not from the DataContext.
            BindingOperations.ClearBinding(ebExpression, ExpressionBox.TextProperty);
            cbValue.SelectionChanged += CbValue_SelectionChanged;
            ebExpression.ptbExpression.ValorChangedEvent += PtbExpression_ValorChanged;
            ShowValue();
        }

        public string BCExpression
        {
            get { return (string)GetValue(BCExpressionProperty); }
            set { SetValue(BCExpressionProperty, value); }
        }

        /// <summary>
        /// The text box of the expression.
        /// </summary>
        public PhiTextBox expContent()
        {
            return ebExpression.ptbExpression;
        }

        /// <summary>
        /// Focuses the expression when one is chosen, else the combo box.
        /// </summary>
        public void FocusTagExpression()
        {
            if (cbValue.SelectedIndex == ExpressionIndex)
                ebExpression.Focus();
            else
                cbValue.Focus();
        }

        public void FocusComboBox()
        {
            cbValue.Focus();
        }

        private static void BCExpressionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BoolControl)d).ShowValue();
        }

        /// <summary>
        /// TRUE and FALSE (in any case) select their item; any other text selects the expression
        /// and goes in the box; no value selects nothing.
        /// </summary>
        private void ShowValue()
        {
            showingValue = true;
            string value = BCExpression;
            if (string.Equals(value, "TRUE", StringComparison.OrdinalIgnoreCase))
                cbValue.SelectedIndex = TrueIndex;
            else if (string.Equals(value, "FALSE", StringComparison.OrdinalIgnoreCase))
                cbValue.SelectedIndex = FalseIndex;
            else if (string.IsNullOrEmpty(value))
                cbValue.SelectedIndex = -1;
            else
            {
                cbValue.SelectedIndex = ExpressionIndex;
                ebExpression.Text = value;
            }
            ebExpression.Visibility = cbValue.SelectedIndex == ExpressionIndex ? Visibility.Visible : Visibility.Collapsed;
            showingValue = false;
        }

        private void CbValue_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ebExpression.Visibility = cbValue.SelectedIndex == ExpressionIndex ? Visibility.Visible : Visibility.Collapsed;
            if (showingValue)
                return;
            switch (cbValue.SelectedIndex)
            {
                case TrueIndex:
                    BCExpression = "TRUE";
                    break;
                case FalseIndex:
                    BCExpression = "FALSE";
                    break;
                case ExpressionIndex:
                    // An expression kept in the box from before is the value again; an empty box
                    // leaves the value until an expression is typed.
                    if (!string.IsNullOrEmpty(ebExpression.Text))
                        BCExpression = ebExpression.Text;
                    ebExpression.Focus();
                    break;
            }
        }

        private void PtbExpression_ValorChanged(object sender)
        {
            if (showingValue || cbValue.SelectedIndex != ExpressionIndex)
                return;
            BCExpression = ((PhiTextBox)sender).Valor;
        }
    }
}
