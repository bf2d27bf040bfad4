/*
 * A dialog for choosing the project's initial user. On OK it writes InitialUser into
 * ProjectSettingsHandler.InitialUser and closes with a true result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for InitialUserDeleteDlg.xaml
    /// </summary>
    public partial class InitialUserDeleteDlg : Window
    {
        string _InitialUser;
        public string InitialUser
        {
            get { return _InitialUser; }
            set { _InitialUser = value; }
        }

        public List<string> Users
        {
            get
            {
                // The list always starts with an empty entry; when no users are configured it
                // holds only that entry and "Guest".
                List<string> users = new List<string>();
                users.Add("");
                if (ProjectSettingsHandler.Users != null)
                {
                    foreach (User user in ProjectSettingsHandler.Users)
                        users.Add(user.Name);
                }
                else
                    users.Add("Guest");
                return users;
            }
        }

        public InitialUserDeleteDlg()
        {
            InitializeComponent();
            // Index 0 selects the leading empty entry.
            this.cbUsers.SelectedIndex = 0;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // Whatever InitialUser holds is stored, including null if it was never set.
            ProjectSettingsHandler.InitialUser = InitialUser;
            DialogResult = true;
            Close();
        }
    }
}
