using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Editors.Controls.Validation;

namespace Editors.Controls
{
    /// <summary>
    /// A tag expression box: a PhiTextBox whose committed text is Text. Text is bound by default to
    /// the Expression of the DataContext (the expression object a caller gives as DataContext); a
    /// binding set on Text replaces that one. Every new text is checked by the handler registered
    /// for all boxes (RegisterOnValidateTagExpression) and then by the box's own handlers
    /// (RegisterOnAditionalValidateExpression); the border marks the result and the messages they
    /// gathered are the tool tip.
    /// </summary>
    public partial class ExpressionBox : UserControl
    {
        /// <summary>
        /// Checks expression, typed in expressionBox, and appends each fault found to errors.
        /// </summary>
        public delegate void ValidateExpressionHandler(ExpressionBox expressionBox, string expression, ref StringBuilder errors);

        private static event ValidateExpressionHandler OnValidateTagExpression;

        private event ValidateExpressionHandler OnAditionalValidateExpression;

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                "Text",
                typeof(string),
                typeof(ExpressionBox),
                new FrameworkPropertyMetadata(null, TextPropertyChanged)
                {
                    BindsTwoWayByDefault = true
                });

        public ExpressionBox()
        {
            InitializeComponent();
            // Focus() on the box goes on to its text; Tab stops on the text only.
            Focusable = true;
            KeyboardNavigation.SetIsTabStop(this, false);
            SetBinding(TextProperty, new Binding("Expression"));
            ptbExpression.ValorChangedEvent += PtbExpression_ValorChanged;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Sets the check that every expression box runs first (one handler: registering it again
        /// does not add it twice).
        /// </summary>
        public static void RegisterOnValidateTagExpression(ValidateExpressionHandler handler)
        {
            OnValidateTagExpression -= handler;
            OnValidateTagExpression += handler;
        }

        /// <summary>
        /// Adds a check that this box runs after the common one.
        /// </summary>
        public void RegisterOnAditionalValidateExpression(ValidateExpressionHandler handler)
        {
            OnAditionalValidateExpression -= handler;
            OnAditionalValidateExpression += handler;
        }

        /// <summary>
        /// Focuses the text and selects length characters from start (a reference found in the
        /// expression).
        /// </summary>
        public void SelectText(int start, int length)
        {
            TextBox textBox = ptbExpression.TextBox;
            if (textBox == null)
                return;
            textBox.Focus();
            textBox.Select(start, length);
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            if (e.NewFocus == this && ptbExpression.TextBox != null)
                ptbExpression.TextBox.Focus();
        }

        private static void TextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (ExpressionBox)d;
            var text = (string)e.NewValue;
            if (box.ptbExpression.Valor != text)
                box.ptbExpression.Valor = text;
            box.ValidateExpression(text);
        }

        private void PtbExpression_ValorChanged(object sender)
        {
            if (Text != ptbExpression.Valor)
                Text = ptbExpression.Valor;
        }

        private void ValidateExpression(string expression)
        {
            var errors = new StringBuilder();
            OnValidateTagExpression?.Invoke(this, expression, ref errors);
            OnAditionalValidateExpression?.Invoke(this, expression, ref errors);
            TagsValidationRules.ValidateBorderScript(brdExpression, errors.Length == 0);
            brdExpression.ToolTip = errors.Length == 0 ? null : errors.ToString();
        }
    }
}
