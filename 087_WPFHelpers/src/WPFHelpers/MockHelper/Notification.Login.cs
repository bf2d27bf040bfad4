using ConfigSuite.Security;
using WPFHelpers.Dialogs;

namespace WPFHelpers.MockHelper
{
    public partial class Notification
    {
        public LoginDialog loginDlg;
        public LoginError loginResult;

        /// <summary>
        /// Shows loginDlg modally and keeps the outcome of its login in loginResult.
        /// </summary>
        public void LoginShowDialog()
        {
            loginDlg.ShowDialog();
            loginResult = loginDlg.LoginResult;
        }
    }
}
