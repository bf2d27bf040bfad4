/*
 * Modal WPF dialog that prefills a user name and asks for a password. The caller reads User and
 * Password after ShowDialog returns true; Cancel leaves both empty.
 */
using System.Windows;

namespace WPFHelpers.Dialogs
{
  public partial class PasswordDlg : Window
  {
    public string User;
    public string Password;

    public PasswordDlg(string title, string user)
    {
      InitializeComponent();
      Title = title;

      // Borrows the main window's icon only when an application with a main window exists.
      if (Application.Current?.MainWindow != null)
        Icon = Application.Current.MainWindow.Icon;

      tbUser.Text = user;
    }

    private void BtnOK_Click(object sender, RoutedEventArgs e)
    {
      User = tbUser.Text;
      Password = pbPassword.Password;
      // Setting DialogResult is valid only when the window was opened with ShowDialog.
      DialogResult = true;
      Close();
    }

    private void BtnCancel_Click(object sender, RoutedEventArgs e)
    {
      User = "";
      Password = "";
      DialogResult = false;
      Close();
    }
  }
}
