/*
 * Filters typed text for numeric boxes in the main ribbon window, and adds a menu command that
 * toggles running as administrator. The three Validate handlers cast the sender to
 * TagAutoCompleteBox and read the number already in its inner TextBox. They set e.Handled to drop
 * the incoming text when it is not all digits or when the existing value has reached a limit. The
 * RejectNonDigit handlers do only the digit check. The toggle command flips a menu check mark and,
 * if RunAsAdminConfig reports a change, offers to restart the current executable.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using Editors;
using Microsoft.Windows.Controls.Ribbon;
using System.Windows.Controls.Ribbon;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace Suite
{
    /// <summary>
    /// Interaction logic for Main.xaml
    /// </summary>
    public partial class Main : RibbonWindow, INotifyPropertyChanged, IViewContainer
    {
        #region OPC Server

        /// <summary>
        /// The limit is tested on the value already in the box, not on that value with e.Text
        /// added: with "65534" in the box any further digit is dropped.
        /// </summary>
        private void ValidateUShortInput(object sender, TextCompositionEventArgs e)
        {
            var handled = false;
            var textBox = ((TagAutoCompleteBox)sender).TextBox;
            // If the box text does not parse, for example when it is empty, and e.Text is all
            // digits, neither branch sets handled, so the digits are accepted. An empty e.Text
            // counts as all digits because All returns true on an empty sequence.
            if (int.TryParse(textBox.Text, out var value) &&
                e.Text.All(c => char.IsDigit(c)))
            {
                if (value >= 65534)
                {
                    handled = true;
                }

                // This is reached only when a negative number is already in the box, such as "-5".
                // The text becomes "0" and the caret moves to its end, but handled stays false, so
                // the new digits still go through.
                if (value < -1)
                {
                    textBox.Text = "0";
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            else if (!e.Text.All(c => char.IsDigit(c)))
            {
                handled = true;
            }

            e.Handled = handled;
        }

        /// <summary>
        /// Same rules as ValidateUShortInput, passing char.IsDigit as a method group in the first
        /// test.
        /// </summary>
        private void ValidateUShortText(object sender, TextCompositionEventArgs e)
        {
            var handled = false;
            var textBox = ((TagAutoCompleteBox)sender).TextBox;
            if (int.TryParse(textBox.Text, out var value) &&
                e.Text.All(char.IsDigit))
            {
                if (value >= 65534)
                {
                    handled = true;
                }

                if (value < -1)
                {
                    textBox.Text = "0";
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            else if (!e.Text.All(c => char.IsDigit(c)))
            {
                handled = true;
            }

            e.Handled = handled;
        }

        /// <summary>
        /// Same shape with a limit of 10000: "10000" in the box blocks further digits, and a value
        /// below -1 is replaced with "15" rather than "0".
        /// </summary>
        private void ValidateTenThousandInput(object sender, TextCompositionEventArgs e)
        {
            var handled = false;
            var textBox = ((TagAutoCompleteBox)sender).TextBox;
            if (int.TryParse(textBox.Text, out var value) &&
                e.Text.All(char.IsDigit))
            {
                if (value >= 10000)
                {
                    handled = true;
                }

                if (value < -1)
                {
                    textBox.Text = "15";
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            else if (!e.Text.All(c => char.IsDigit(c)))
            {
                handled = true;
            }

            e.Handled = handled;
        }

        /// <summary>
        /// Ignores the current value, so digits are accepted at any length. The five handlers that
        /// follow are identical.
        /// </summary>
        private void RejectNonDigitInput(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        private void RejectNonDigitEntry(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        private void RejectNonDigitTyping(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        private void RejectNonDigitKeystroke(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        private void RejectNonDigitText(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        private void RejectNonDigitChars(object sender, TextCompositionEventArgs e)
        {
            //Disallow user input other than integers
            e.Handled = !e.Text.All(c => char.IsDigit(c));
        }

        #endregion // OPC Server

        private void ToggleAlwaysRunAsAdmin(object sender, ExecutedRoutedEventArgs e)
        {
            // The check mark is flipped first, and RunAsAdminConfig.Changed is read only after
            // that flip.
            AlwaysRunAsAdminMenuItem.IsChecked = !AlwaysRunAsAdminMenuItem.IsChecked;
            if (!RunAsAdminConfig.Changed)
                return;
            var result = CustomMessageBox.Show(StringTable.Main_AlwaysRunAsAdmin_RestartPopupMessage,
                StringTable.Main_AlwaysRunAsAdmin_RestartPopupTitle,
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
                return;
            // Any answer other than No starts a new copy of the executable from the main module's
            // path. The new process is started before Shutdown closes this application.
            Process.Start(Process.GetCurrentProcess().MainModule.FileName);
            Application.Current.Shutdown();
        }
    }
}
