/*
 * Dialog that lets the user pick an initial user and writes that choice to the project settings
 * when OK is clicked. Users builds the selectable names from the project's user list.
 * okButton_Click copies InitialUser into ProjectSettingsHandler.InitialUser before closing with a
 * true DialogResult.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using ConfigSuite.Security;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for InitialUserDeleteDlg.xaml
    /// </summary>
    public partial class InitialUserDeleteDlg : Window
    {
        #region Fields
        private string _initialUser;
        #endregion
        #region	Constructor
        public InitialUserDeleteDlg()
        {
            InitializeComponent();
            // InitializeComponent must run first so that cbUsers exists; index 0 then selects the
            // first entry.
            cbUsers.SelectedIndex = 0;
        }
        #endregion
        #region	Overrided props
        #endregion
        #region	Virtual props
        #endregion
        #region	Props
        public string InitialUser
        {
            get { return _initialUser; }
            set { _initialUser = value; }
        }
        public List<string> Users
        {
            get
            {
                List<string> urs = new List<string>();
                // The empty entry always comes first. When the project has no user list, the
                // result is just the blank entry plus Guest, for example ["", "Guest"].
                urs.Add("");
                if (ProjectSettingsHandler.Users != null)
                {
                    foreach (User user in ProjectSettingsHandler.Users)
                    {
                        urs.Add(user.Name);
                    }
                }
                else urs.Add("Guest");
                return urs;
            }
        }
        #endregion
        #region	Event handlers
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            //set initial user
           
            ProjectSettingsHandler.InitialUser = InitialUser;

            //close dialog
            DialogResult = true;
            this.Close();
        }
        #endregion
    }
}
