/*
 * Edits the project's security settings in a modal window. The constructor takes the
 * SecuritySettings object from ProjectSettings.ProjectSettingsHandler, and Init copies its flags
 * and numbers into check boxes and text boxes. When OK is pressed, Save copies them back and
 * assigns the object to the handler again. Integer text boxes are checked when they lose focus or
 * when their enabled state changes. A red border marks bad input, and OK stays disabled until
 * every enabled box is valid.
 */
using System.Windows;
using System.Xml.Serialization;
using ConfigSuite;
using System;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Media;
using ConfigSuite.Security;
using WPFHelpers;

namespace Suite.Dialogs
{
    public partial class SecuritySettingsDialog : Window, IDisposable
    {
        /// <summary>
        /// Object read from the handler in the constructor, edited in place by Save, then assigned
        /// back to the handler; Dispose(true) clears it.
        /// </summary>
        SecuritySettings projectSettings;

        private bool disposed = false;

        public SecuritySettingsDialog()
        {
            InitializeComponent();

            // Must come before Init, which falls back to a fresh SecuritySettings when the handler
            // returned null.
            projectSettings = ProjectSettings.ProjectSettingsHandler.SecuritySettings;

            Init();
        }

        private void Init()
        {
            // With no stored settings the dialog shows the defaults of a new SecuritySettings, and
            // Save later stores that new object in the handler.
            if (projectSettings == null)
            {
                projectSettings = new SecuritySettings();
            }

            cbLogoffIdle.IsChecked = projectSettings.HasLoggoffIdle;
            tbLogoffIdle.Text = projectSettings.LoggoffIdleTime.ToString();
            cbLoginBlocked.IsChecked = projectSettings.HasLoginBlocked;
            tbLogingBlockedTime.Text = projectSettings.LoginBlockedTime.ToString();
            tbLogingBlockedTries.Text = projectSettings.LoginBlockedTries.ToString();
            cbLogoffWrongEsign.IsChecked = projectSettings.HasLoggoffWrongEsign;
            tbLogoffWrongEsign.Text = projectSettings.LoggofWrongEsignTries.ToString();
            cbPasswordUpperCase.IsChecked = projectSettings.HasPasswordUpperCase;
            cbPasswordLowerCase.IsChecked = projectSettings.HasPasswordLowerCase;
            cbPasswordNumbers.IsChecked = projectSettings.HasPasswordNumbers;
            cbPasswordSpecialCharacters.IsChecked = projectSettings.HasPasswordSpecialCharacters;
            cbPasswordMinLength.IsChecked = projectSettings.HasPasswordMinLength;
            tbPasswordMinLength.Text = projectSettings.PasswordMinLength.ToString();
            cbExpirationPeriod.IsChecked = projectSettings.HasExpirationPeriod;
            tbExpirationPeriod.Text = projectSettings.ExpirationPeriodDays.ToString();
            cbFirstLoginChange.IsChecked = projectSettings.HasFirstLoginChanged;
            cbRepeatPasswordLast.IsChecked = projectSettings.HasRepeatPasswordLast;
            tbRepeatPasswordLast.Text = projectSettings.RepeatPasswordLast.ToString();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Repeats the state ValidateAll keeps: OK is disabled while any enabled text box is
            // marked red, and the click is then ignored.
            if (btnOk.IsEnabled)
            {
                Save();
                DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void Save()
        {
            projectSettings.HasLoggoffIdle = cbLogoffIdle.IsChecked.Value;
            int logoffIdleTime;
            // Each number is stored only when its text parses as an int, so "abc" leaves the
            // previous LoggoffIdleTime in place; "0" or "-5" parse and are stored even though the
            // focus check marks them red.
            if (int.TryParse(tbLogoffIdle.Text, out logoffIdleTime))
            {
                projectSettings.LoggoffIdleTime = logoffIdleTime;
            }
            projectSettings.HasLoginBlocked = cbLoginBlocked.IsChecked.Value;
            int loginBlockedTime;
            if (int.TryParse(tbLogingBlockedTime.Text, out loginBlockedTime))
            {
                projectSettings.LoginBlockedTime = loginBlockedTime;
            }
            int loginBlockedTries;
            if (int.TryParse(tbLogingBlockedTries.Text, out loginBlockedTries))
            {
                projectSettings.LoginBlockedTries = loginBlockedTries;
            }
            projectSettings.HasLoggoffWrongEsign = cbLogoffWrongEsign.IsChecked.Value;
            int logoffWrongEsignTries;
            if (int.TryParse(tbLogoffWrongEsign.Text, out logoffWrongEsignTries))
            {
                projectSettings.LoggofWrongEsignTries = logoffWrongEsignTries;
            }
            projectSettings.HasPasswordUpperCase = cbPasswordUpperCase.IsChecked.Value;
            projectSettings.HasPasswordLowerCase = cbPasswordLowerCase.IsChecked.Value;
            projectSettings.HasPasswordNumbers = cbPasswordNumbers.IsChecked.Value;
            projectSettings.HasPasswordSpecialCharacters = cbPasswordSpecialCharacters.IsChecked.Value;
            projectSettings.HasPasswordMinLength = cbPasswordMinLength.IsChecked.Value;
            int passwordMinLength;
            if (int.TryParse(tbPasswordMinLength.Text, out passwordMinLength))
            {
                projectSettings.PasswordMinLength = passwordMinLength;
            }
            projectSettings.HasExpirationPeriod = cbExpirationPeriod.IsChecked.Value;
            int expirationPeriodDays;
            if (int.TryParse(tbExpirationPeriod.Text, out expirationPeriodDays))
            {
                projectSettings.ExpirationPeriodDays = expirationPeriodDays;
            }
            projectSettings.HasFirstLoginChanged = cbFirstLoginChange.IsChecked.Value;
            projectSettings.HasRepeatPasswordLast = cbRepeatPasswordLast.IsChecked.Value;
            int repeatPasswordLast;
            if (int.TryParse(tbRepeatPasswordLast.Text, out repeatPasswordLast))
            {
                projectSettings.RepeatPasswordLast = repeatPasswordLast;
            }
            // Assigning back registers the newly created object when the handler had none.
            ProjectSettings.ProjectSettingsHandler.SecuritySettings = projectSettings;
        }

        ~SecuritySettingsDialog()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do after an explicit dispose.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeat calls into no-ops; only the explicit path (disposing
        /// true) drops the settings reference, and the finalizer path just sets the flag.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                projectSettings = null;
            }

            disposed = true;
        }

        private void IntTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            if (txt != null)
            {
                int i;
                // Only positive integers count as valid: "15" resets the border to its style
                // default, while "0", "-2" or empty text turn it red.
                if (int.TryParse(txt.Text, out i) && i > 0)
                {
                    txt.ClearValue(Control.BorderBrushProperty);
                }
                else
                {
                    txt.BorderBrush = Brushes.Red;
                }
            }
            // Every box is rechecked, since fixing this field may have removed the last error
            // blocking OK.
            ValidateAll();
        }

        private void ValidateAll()
        {
            // The check is skipped until the window has loaded, leaving OK as it is.
            if (IsLoaded)
            {
                List<TextBox> textBoxes = WPFHelper.FindAllVisualChild<TextBox>(this);
                foreach (var item in textBoxes)
                {
                    // Compares by reference against Brushes.Red, the brush LostFocus assigns;
                    // disabled boxes are ignored, so a red value under an unchecked option does
                    // not block OK.
                    if (item.IsEnabled && item.BorderBrush == Brushes.Red)
                    {
                        btnOk.IsEnabled = false;
                        return;
                    }
                }
                btnOk.IsEnabled = true;
            }
        }

        /// <summary>
        /// Enabling or disabling a box changes whether its red border counts, so validation runs
        /// again.
        /// </summary>
        private void tb_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ValidateAll();
        }
    }
}
