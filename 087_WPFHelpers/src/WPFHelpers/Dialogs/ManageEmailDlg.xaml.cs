/*
 * Edits one EmailSetting in a WPF dialog. The constructor copies the setting's fields into the
 * controls. OK writes them back into the same object and closes with DialogResult true, while
 * Cancel closes without writing. Three checks gate the OK button: the alias must be non-empty and
 * absent from the supplied list, the email must contain "@", and the port must parse as an int.
 * The handler of the field being edited runs its own check with force true, so only that field
 * gets marked, and it skips the remaining checks as soon as one fails.
 */
namespace WPFHelpers.Dialogs;

using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.Notifications;

public partial class ManageEmailDlg : IDisposable
{
    public ManageEmailDlg(
        string project,
        EmailSetting email,
        List<string> listAlias)
    {
        InitializeComponent();

        ConfigurationHelper.SetWindowImage(this, project);

        this.email = email;
        aliasList = listAlias;

        FillUI();

        // A blank alias means a new entry, so OK starts disabled and stays that way until one of
        // the validation handlers runs and all checks pass.
        if (string.IsNullOrEmpty(email.Alias))
        {
            btnOk.IsEnabled = false;
            tbAlias.Focus();
        }

        // Kept so a field that was marked red can get its normal border back once its check passes
        // again.
        DefaultBorderColor =
            new BrushConverter().ConvertFrom("#FFABADB3") as SolidColorBrush;
    }

    private void FillUI()
    {
        tbAlias.Text = email.Alias;
        tbEmail.Text = email.Email;
        tbUserName.Text = email.UserName;
        pbPassword.Password = email.Password;
        tbDisplayName.Text = email.DisplayName;

        tbSmtpHost.Text = email.SmtpClientHost;
        tbSmtpPort.Text = email.SmtpClientPort.ToString();
    }

    private void FillData()
    {
        email.Alias = tbAlias.Text;
        email.Email = tbEmail.Text;
        email.UserName = tbUserName.Text;
        email.Password = pbPassword.Password;
        email.DisplayName = tbDisplayName.Text;

        email.SmtpClientHost = tbSmtpHost.Text;

        // A port that does not parse leaves the existing SmtpClientPort untouched, e.g. "abc"
        // keeps whatever number was loaded.
        if (int.TryParse(tbSmtpPort.Text, out var port))
        {
            email.SmtpClientPort = port;
        }
    }

    private void OnOkClicked(object sender, RoutedEventArgs e)
    {
        FillData();

        DialogResult = true;

        Close();
    }

    private void OnCancelClicked(object sender, RoutedEventArgs e)
    {
        DialogResult = false;

        Close();
    }

    private void OnPbPasswordMouseButtonDown(
        object sender,
        MouseButtonEventArgs e)
    {
        // Shows the password as plain text only while the mouse button is held, and
        // OnTbPasswordMouseButtonUp swaps back on release.
        tbPassword.Text = pbPassword.Password;
        tbPassword.Visibility = Visibility.Visible;
        pbPassword.Visibility = Visibility.Collapsed;
    }

    private void OnTbPasswordMouseButtonUp(
        object sender,
        MouseButtonEventArgs e)
    {
        tbPassword.Visibility = Visibility.Collapsed;
        pbPassword.Visibility = Visibility.Visible;
    }

    private void OnSmtpPortTextChanged(
        object sender,
        TextChangedEventArgs e)
    {
        // The port check is forced so that only the field being edited shows an error, while the
        // other two checks run silently.
        var isOk = CheckSmtpPort(true);

        if (isOk)
        {
            isOk = CheckEmailValidity(false);

            if (isOk)
            {
                isOk = CheckAliasValidity(false);
            }
        }

        btnOk.IsEnabled = isOk;
    }

    private void OnEmailLostFocus(object sender, RoutedEventArgs e)
    {
        var isOk = CheckEmailValidity(true);

        if (isOk)
        {
            isOk = CheckAliasValidity(false);

            if (isOk)
            {
                isOk = CheckSmtpPort(false);
            }
        }

        btnOk.IsEnabled = isOk;
    }

    private void OnAliasLostFocus(object sender, RoutedEventArgs e)
    {
        var isOk = CheckAliasValidity(true);

        if (isOk)
        {
            isOk = CheckEmailValidity(false);

            if (isOk)
            {
                isOk = CheckSmtpPort(false);
            }
        }

        btnOk.IsEnabled = isOk;
    }

    /// <summary>
    /// With force true, a failure sets a red border and an error tooltip, and a pass clears an
    /// existing red mark. With force false, it only reports the result and never touches the UI.
    /// </summary>
    private bool CheckAliasValidity(bool force)
    {
        var alias = tbAlias.Text;

        if (!string.IsNullOrEmpty(alias) &&
            IsAliasUnique(alias))
        {
            // This compares by reference to Brushes.Red, so only a border set by this check is
            // reset.
            if (force &&
                tbAlias.BorderBrush == Brushes.Red)
            {
                tbAlias.BorderBrush = DefaultBorderColor;
                tbAlias.ToolTip = null;
            }

            return true;
        }

        if (force)
        {
            tbAlias.BorderBrush =
                Brushes.Red;
            tbAlias.ToolTip =
                StringTable.Email_Error_Alias;
        }

        return false;
    }

    private bool CheckEmailValidity(bool force)
    {
        var textEmail = tbEmail.Text;

        // Any "@" passes the check, so "a@" is accepted.
        if (!string.IsNullOrEmpty(textEmail) &&
            textEmail.Contains("@"))
        {
            if (force &&
                tbEmail.BorderBrush == Brushes.Red)
            {
                tbEmail.BorderBrush = DefaultBorderColor;
                tbEmail.ToolTip = null;
            }

            return true;
        }

        if (force)
        {
            tbEmail.BorderBrush = Brushes.Red;
            tbEmail.ToolTip = StringTable.Email_Error_Email;
        }

        return false;
    }

    private bool CheckSmtpPort(bool force)
    {
        // Any int is accepted, including 0 or negative values such as "-1".
        if (int.TryParse(tbSmtpPort.Text, out _))
        {
            if (force &&
                tbSmtpPort.BorderBrush == Brushes.Red)
            {
                tbSmtpPort.BorderBrush = DefaultBorderColor;
                tbSmtpPort.ToolTip = null;
            }

            return true;
        }

        if (force)
        {
            tbSmtpPort.BorderBrush = Brushes.Red;
            tbSmtpPort.ToolTip = StringTable.Email_Error_SmtpPort;
        }

        return false;
    }

    private bool IsAliasUnique(string alias)
    {
        if (string.IsNullOrEmpty(alias))
        {
            return false;
        }

        // The alias is upper-cased but compared with List.Contains, which uses exact string
        // equality. For example, with a list of ["WORK"], "work" becomes "WORK" and is rejected,
        // but a list entry stored as "Work" would not match.
        return !aliasList.Contains(alias.ToUpper());
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // This makes repeated Dispose calls do nothing after the first one.
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            DefaultBorderColor = null;
            email = null;

            if (aliasList != null)
            {
                aliasList = null;
            }
        }

        disposed = true;
    }

    /// <summary>
    /// This is the caller's own object, so OK changes it in place.
    /// </summary>
    private EmailSetting email;
    /// <summary>
    /// The list of aliases that count as taken when checking for uniqueness.
    /// </summary>
    private List<string> aliasList;
    private SolidColorBrush DefaultBorderColor;
    private bool disposed;
}
