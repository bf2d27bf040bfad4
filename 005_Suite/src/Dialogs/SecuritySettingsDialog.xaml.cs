/*
 * Shows the project's security settings in a WPF dialog, checks its numeric text boxes, and writes
 * the edited values back when OK is pressed. The constructor reads the settings object from
 * ProjectSettingsHandler, and initializeUISecuritySettings copies every flag and number into the
 * controls. Leaving a text box marks it red unless it holds a positive integer, and
 * ValidateInputFields then enables OK only when no enabled text box is red. On OK, Save writes the
 * controls back into the same securitySettings field and hands it to ProjectSettingsHandler.
 */
using System;
using System.Windows;
using WPFHelpers;

namespace Suite.Dialogs
{
    public partial class SecuritySettingsDialog : IDisposable
    {
        /// <summary>
        /// Holds the settings being edited from construction until Save. It is set to null on
        /// Dispose.
        /// </summary>
        private ConfigSuite.Security.SecuritySettings securitySettings;

        private bool disposed = false;

        public SecuritySettingsDialog()
        {
            InitializeComponent();

            // InitializeComponent must run first, because initializeUISecuritySettings writes to
            // the named controls that it creates.
            securitySettings = ConfigSuite.ProjectSettings.ProjectSettingsHandler.SecuritySettings;

            initializeUISecuritySettings();
        }

        private void initializeUISecuritySettings()
        {
            // When the handler has no settings yet, a new SecuritySettings is filled in, so the
            // controls show its values and Save has an object to write to.
            if (securitySettings == null)
            {
                securitySettings = new ConfigSuite.Security.SecuritySettings();
            }

            cbLoginBlocked.IsChecked = securitySettings.HasLoginBlocked;
            cbLogoffIdle.IsChecked = securitySettings.HasLoggoffIdle;
            tbLogingBlockedTime.Text = securitySettings.LoginBlockedTime.ToString();
            tbLogingBlockedTries.Text = securitySettings.LoginBlockedTries.ToString();
            tbLogoffIdle.Text = securitySettings.LoggoffIdleTime.ToString();
            cbPasswordUpperCase.IsChecked = securitySettings.HasPasswordUpperCase;
            cbPasswordLowerCase.IsChecked = securitySettings.HasPasswordLowerCase;
            cbPasswordNumbers.IsChecked = securitySettings.HasPasswordNumbers;
            cbPasswordSpecialCharacters.IsChecked = securitySettings.HasPasswordSpecialCharacters;
            cbPasswordMinLength.IsChecked = securitySettings.HasPasswordMinLength;
            tbPasswordMinLength.Text = securitySettings.PasswordMinLength.ToString();
            cbExpirationPeriod.IsChecked = securitySettings.HasExpirationPeriod;
            tbExpirationPeriod.Text = securitySettings.ExpirationPeriodDays.ToString();
            cbFirstLoginChange.IsChecked = securitySettings.HasFirstLoginChanged;
            cbRepeatPasswordLast.IsChecked = securitySettings.HasRepeatPasswordLast;
            tbRepeatPasswordLast.Text = securitySettings.RepeatPasswordLast.ToString();
            cbLogoffWrongEsign.IsChecked = securitySettings.HasLoggoffWrongEsign;
            tbLogoffWrongEsign.Text = securitySettings.LoggofWrongEsignTries.ToString();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // Saves only while OK is enabled, meaning no enabled text box is marked red.
            if (btnOk.IsEnabled)
            {
                Save();
                DialogResult = true;
                Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Check box states are always written. A number is written only when its text parses as an
        /// int, so text like "abc" keeps the value that was loaded. For example, with
        /// HasLoggoffIdle checked and tbLogoffIdle "abc", the flag becomes true while
        /// LoggoffIdleTime stays unchanged. The shared value variable is safe to reuse because each
        /// assignment sits inside its own if.
        /// </summary>
        private void Save()
        {
            int value;
            int days;
            int repeatLast;
            //- Login
            securitySettings.HasLoggoffIdle = cbLogoffIdle.IsChecked.Value; if (int.TryParse(tbLogoffIdle.Text, out value)) securitySettings.LoggoffIdleTime = value;
            securitySettings.HasLoginBlocked = cbLoginBlocked.IsChecked.Value; if (int.TryParse(tbLogingBlockedTime.Text, out value)) securitySettings.LoginBlockedTime = value; if (int.TryParse(tbLogingBlockedTries.Text, out value)) securitySettings.LoginBlockedTries = value;
            securitySettings.HasLoggoffWrongEsign = cbLogoffWrongEsign.IsChecked.Value; if (int.TryParse(tbLogoffWrongEsign.Text, out value)) securitySettings.LoggofWrongEsignTries = value;
            //- Password
            securitySettings.HasPasswordUpperCase = cbPasswordUpperCase.IsChecked.Value;
            securitySettings.HasPasswordLowerCase = cbPasswordLowerCase.IsChecked.Value;
            securitySettings.HasPasswordNumbers = cbPasswordNumbers.IsChecked.Value;
            securitySettings.HasPasswordSpecialCharacters = cbPasswordSpecialCharacters.IsChecked.Value;
            securitySettings.HasPasswordMinLength = cbPasswordMinLength.IsChecked.Value; if (int.TryParse(tbPasswordMinLength.Text, out value)) securitySettings.PasswordMinLength = value;
            securitySettings.HasExpirationPeriod = cbExpirationPeriod.IsChecked.Value; if (int.TryParse(tbExpirationPeriod.Text, out days)) securitySettings.ExpirationPeriodDays = days;
            securitySettings.HasFirstLoginChanged = cbFirstLoginChange.IsChecked.Value;
            securitySettings.HasRepeatPasswordLast = cbRepeatPasswordLast.IsChecked.Value; if (int.TryParse(tbRepeatPasswordLast.Text, out repeatLast)) securitySettings.RepeatPasswordLast = repeatLast;
            
            // Assigns the edited object back to the handler, so other readers of
            // ProjectSettingsHandler see the new values.
            ConfigSuite.ProjectSettings.ProjectSettingsHandler.SecuritySettings = securitySettings;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// No unmanaged resources are held. Disposing only drops the settings reference, and the
        /// disposed flag makes repeated calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                securitySettings = null;
            }

            disposed = true;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is System.Windows.Controls.TextBox tb)
            {
                int val;
                // Zero and negative numbers count as invalid. "0" and "abc" both turn the border
                // red, while "15" clears the local brush so the style's default border returns.
                if (int.TryParse(tb.Text, out val) && val > 0)
                {
                    tb.ClearValue(System.Windows.Controls.Control.BorderBrushProperty);
                }
                else
                {
                    tb.BorderBrush = System.Windows.Media.Brushes.Red;
                }
            }

            ValidateInputFields();
        }

        private void ValidateInputFields()
        {
            // Before the window is loaded the visual tree may not hold the text boxes yet, so
            // validation is skipped.
            if (!IsLoaded)
                return;

            var inputs = WPFHelper.FindAllVisualChild<System.Windows.Controls.TextBox>(this);
            btnOk.IsEnabled = true;
            foreach (var input in inputs)
            {
                if (input.IsEnabled)
                {
                    // A reference comparison is enough here, because TextBox_LostFocus assigns
                    // this same shared Brushes.Red instance. Disabled boxes are ignored, so a red
                    // box stops blocking OK once it is disabled.
                    if (input.BorderBrush == System.Windows.Media.Brushes.Red)
                    {
                        btnOk.IsEnabled = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// This overload has the signature of a dependency-property-changed handler, so such an
        /// event can run the same OK-button check.
        /// </summary>
        private void ValidateInputFields(object sender, DependencyPropertyChangedEventArgs e)
        {
            ValidateInputFields();
        }
    }
}
