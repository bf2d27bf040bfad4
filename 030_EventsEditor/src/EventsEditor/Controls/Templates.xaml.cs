/*
 * Code-behind for a WPF control that links template fields to a logic editor dialog, expanders and
 * date pickers. Pressing the open-editor button finds the PhiTextBox beside the button and stores
 * it in a shared field. It then opens a modal LogicDlg seeded with that box's text. When the
 * dialog closes, its Closed handler writes the result back into the stored box and marks or clears
 * a validation error on its Valor binding.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Globalization;
using ConfigSuite.ProjectSettings;
using WPFHelpers.Controls;
using WPFHelpers;

namespace EventsEditor.Controls
{
    /// <summary>
    /// Interaction logic for Templates.xaml
    /// </summary>
    public partial class Templates
    {
        /// <summary>
        /// The text box the open dialog edits. It is set on each button press and read by
        /// frmLogic_Closed.
        /// </summary>
        PhiTextBox valorAnterior;

        public Templates()
        {
            InitializeComponent();
        }

        private void btnOpenEditor_PreviewMouseDown(object c, MouseButtonEventArgs e)
        {
            if (c is UIElement)
            {
                //cedemos el foco primero para que se lancen todos los eventos
                ((UIElement)c).Focus();
            }

            // The PhiTextBox is looked up from the parent of the pressed control, so the sender
            // must be a Control whose parent holds the box.
            valorAnterior = WPFHelpers.WPFHelper.FindVisualChild<PhiTextBox>((FrameworkElement)((Control)c).Parent);
            Editors.Dialogs.LogicDlg w = new Editors.Dialogs.LogicDlg("Trigger") { SourceCode = valorAnterior.Text };
            w.Owner = Application.Current.MainWindow;
            w.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            // ShowDialog blocks until the window closes, so the handler must be attached before
            // that call.
            w.Closed += new EventHandler(frmLogic_Closed);

            w.ShowDialog();

            // Todos los mouseDown hay que poner handled =true (si no al hacer drag and drop, o al hacer cualquier pulsación con el ratón, se lanza varias veces el evento)
            e.Handled = true;
        }

        private void expExpand_IsEnabledChanged(object c, DependencyPropertyChangedEventArgs e)
        {
            // This only expands the expander when it becomes enabled; disabling it leaves it
            // expanded.
            if (c is Expander)
            {
                if (((Expander)c).IsEnabled)
                {
                    if (!((Expander)c).IsExpanded)
                    {
                        ((Expander)c).IsExpanded = true;
                    }
                }
            }
        }

        private void frmLogic_Closed(object c, EventArgs e)
        {

            Editors.Dialogs.LogicDlg w = c as Editors.Dialogs.LogicDlg;

            // The text is written back only when the dialog reports acceptance, but the validation
            // state below is updated either way.
            if (w.m_bDialogResult)
            {
                if (valorAnterior != null)
                {
                    valorAnterior.Valor = w.SourceCode;
                }
            }

            if (valorAnterior != null)
            {
                BindingExpression anteriorExpression = BindingOperations.GetBindingExpression(valorAnterior, PhiTextBox.ValorProperty);
                BindingExpressionBase anteriorExpressionBase = BindingOperations.GetBindingExpressionBase(valorAnterior, PhiTextBox.ValorProperty);
                // The error is tied to the Valor binding so MarkInvalid can attach it;
                // resultVerify decides whether the error is set or cleared.
                ValidationError anteriorError = new ValidationError(new ExceptionValidationRule(), anteriorExpression);

                if (w.resultVerify)
                {
                    Validation.ClearInvalid(anteriorExpressionBase);
                }
                else
                {
                    Validation.MarkInvalid(anteriorExpressionBase, anteriorError);
                }
            }


        }

        private void txtValor_PreviewMouseDown(object c, RoutedEventArgs e)
        {
        }

        private void dtInitialDate_Loaded(object c, RoutedEventArgs e)
        {
            Microsoft.Windows.Controls.DateTimePicker dt = (Microsoft.Windows.Controls.DateTimePicker)c;

            // Passing false ignores user overrides, so the fixed en-US culture applies whatever
            // the machine settings are.
            dt.CultureInfo = new CultureInfo("en-US", false);
            dt.FormatString = ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator;
            dt.UpdateLayout();

            DateTime? valor = dt.Value;
            // Once the format is set, the text is rebuilt from Value in that same format; a null
            // value leaves the text unchanged.
            if (valor.HasValue)
            {
                dt.Text = valor.Value.ToString(ConfigSuite.ProjectSettings.ProjectSettingsHandler.DateTimeFormatWithSeparator);
            }
        }
    }
}
