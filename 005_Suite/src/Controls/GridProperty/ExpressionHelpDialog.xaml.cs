/*
 * Closes with a true dialog result when OK is clicked, and closes without setting a result when
 * Escape is pressed.
 */
using Kernel.Helpers;
using System.Windows;

namespace Suite.Controls.GridProperty
{
    /// <summary>
    ///     Interaction logic for ExpressionHelpDialog.xaml
    /// </summary>
    public partial class ExpressionHelpDialog : Window
    {
        #region Constructors

        public ExpressionHelpDialog()
        {
            this.InitializeDialog();

            InitializeComponent();
        }

        #endregion //Constructors

        #region Events

        private void OutlookOptions_OK_CloseDialog(object sender, RoutedEventArgs e)
        {
            //User clicked OK

            DialogResult = true;
            // Because DialogResult is set first, a caller that used ShowDialog reads true once the
            // window closes.
            Close();
        }

        private void OutlookOptions_Cancel_CloseDialog(object sender, System.Windows.Input.KeyEventArgs eKeyEventArgs)
        {
            // Other keys are ignored; closing here leaves DialogResult unset, so ShowDialog
            // returns false.
            if (eKeyEventArgs.Key == System.Windows.Input.Key.Escape)
                Close();
        }

        #endregion //Events
    }
}
