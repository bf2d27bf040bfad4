/*
 * Window where a user sets a new password. OK checks the old password only while its box is
 * enabled, which the constructor turns off. It then checks that both new entries match and passes
 * the new one to the user object. An empty result closes the dialog as accepted; any other text is
 * shown as a warning and the dialog stays open.
 */
using System.Windows;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;

namespace WPFHelpers.Dialogs;

public partial class ChangePassword : Window
{
    private readonly User? _oUser;

    public ChangePassword(User oUser, string? title)
    {
        InitializeComponent();
        Title = title;
        _oUser = oUser;
        oldPassword.IsEnabled = false;
        ConfigurationHelper.SetWindowImage(this, "WPFHelpers");
        Loaded += ChangePassword_Loaded;
    }

    private void ChangePassword_Loaded(object? sender, RoutedEventArgs e)
    {
        newPassword.Focus();

        Loaded -= ChangePassword_Loaded;
    }

    private void btnOk_Click(object sender, RoutedEventArgs e)
    {
        // The constructor disables the box, so this check is skipped while it stays disabled.
        if (oldPassword.IsEnabled && !_oUser.IsPasswordCorrect(oldPassword.Password))
        {
            CustomMessageBox.Show(this, StringTable.ChangePassword_OldPasswordError, StringTable.Warning);
            return;
        }

        if (newPassword.Password != newPassword2.Password)
        {
            CustomMessageBox.Show(this, StringTable.ChangePassword_NewPasswordError, StringTable.Warning);
            return;
        }

        // A non-empty result is a message for the user, not a success.
        string? text = _oUser.setNewPassword(newPassword.Password);
        if (string.IsNullOrEmpty(text))
        {
            DialogResult = true;
        }
        else
        {
            CustomMessageBox.Show(this, text, StringTable.Warning);
        }
    }

    /// <summary>
    /// Returns the typed new password only if its encoded form equals the given string, otherwise
    /// an empty string.
    /// </summary>
    public string GetPassword(string passwordEncrypt)
    {
        if (passwordEncrypt == _oUser.EncodePassword(newPassword.Password))
        {
            return newPassword.Password;
        }

        return "";
    }
}
