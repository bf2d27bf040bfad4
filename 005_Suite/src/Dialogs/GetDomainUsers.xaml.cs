/*
 * Shows the members of one directory group as a sortable list of display names and logins. The
 * constructor shows the domain and group and binds the list it is handed. The add button fills
 * that same list by searching the domain over LDAP and keeping entries whose memberof names the
 * group. SortGrid then reorders the list in place by name.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Windows;
using System.Windows.Documents;
using ConfigSuite.Internationalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Logica di interazione per GetDomainUsers.xaml
    /// </summary>
    public partial class GetDomainUsers : Window, IDisposable
    {
        private List<DomainUser> users = new List<DomainUser>();
        private string domain = "";
        private string group = "";

        private bool disposed = false;

        /// <summary>
        /// The users list is kept by reference, so when the search fills it and sorting reorders
        /// it, the caller's list changes too.
        /// </summary>
        public GetDomainUsers(string domain, string group, List<DomainUser> users)
        {
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
            this.tbDomain.Text = this.domain = domain;
            // Anything from the first brace onward is cut off, so a group text of "Sales {x}" is
            // stored and shown as "Sales".
            if (group.IndexOf("{") >= 0)
                group = group.Substring(0, group.IndexOf("{"));
            this.tbGroup.Text = this.group = group.Trim();
            this.users = users;
            this.lvUsers.ItemsSource = this.users;
            this.lvUsers.Items.Refresh();
            this.SortGrid("Name");
            // With an empty list the grid is disabled and the no-users notice is shown instead.
            if (this.users.Count == 0)
            {
                this.lvUsers.IsEnabled = false;
                this.tbNoUsers.Visibility = Visibility.Visible;
            }
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // The list is cleared before the check, so an empty domain also leaves the grid empty.
            users.Clear();
            this.tbError.Text = "";
            if (string.IsNullOrWhiteSpace(this.tbDomain.Text))
                this.tbError.Text = StringTable.UserList_DomainUsers_EmptyDomain;
            else
                try
                {
                    // The search root is built from the domain stored by the constructor, not from
                    // the text box.
                    DirectorySearcher search = new DirectorySearcher(new DirectoryEntry("LDAP://" + this.domain));
                    search.PageSize = 1000;
                    SearchResultCollection results = search.FindAll();
                    if (results != null)
                        for (int x = 0; x < results.Count; x++)
                        {
                            SearchResult result = results[x];
                            // Only entries that have all three attributes are considered, because
                            // the displayname and samaccountname values are read unchecked at
                            // index 0.
                            if (result.Properties.Contains("memberof") && result.Properties.Contains("displayname") && result.Properties.Contains("samaccountname"))
                            {
                                for (int k = 0; k < result.Properties["memberof"].Count; k++)
                                {
                                    string s = result.Properties["memberof"][k].ToString();
                                    if (s.IndexOf(",") >= 0)
                                        s = s.Substring(3, s.IndexOf(",") - 3);
                                    if (s.IndexOf("{") >= 0)
                                        s = s.Substring(0, s.IndexOf("{"));
                                    // The stored group is already trimmed, so both sides compare
                                    // trimmed and lower-cased.
                                    if (s.ToLower().Trim().Equals(this.group.ToLower()))
                                    {
                                        users.Add(new DomainUser()
                                        {
                                            Name = (string)result.Properties["displayname"][0],
                                            Login = (string)result.Properties["samaccountname"][0]
                                        });
                                        // Stopping at the first matching group adds each directory
                                        // entry at most once.
                                        break;
                                    }
                                } 
                            }
                        }
                }
                catch (Exception ex)
                {
                    // Any failure during the search empties the list, so no partial results stay
                    // bound.
                    users.Clear();
                    this.tbError.Text = StringTable.UserList_DomainUsers_DomainNotFound;
                }
            this.lvUsers.ItemsSource = this.users;
            this.lvUsers.Items.Refresh();
            this.SortGrid("Name");
        }

        /// <summary>
        /// Sorting works on the key text only, with null keys treated as empty strings, and only
        /// "Name" or "Login" yield keys.
        /// </summary>
        private void SortGrid(string sortBy)
        {
            if (users.Count > 0 && !string.IsNullOrEmpty(sortBy))
            {
                // pulizia campi
                List<string> tempNames = new List<string>();
                foreach (DomainUser user in users)
                    if (sortBy.Equals("Name"))
                        tempNames.Add(user.Name != null ? user.Name : "");
                    else if (sortBy.Equals("Login"))
                        tempNames.Add(user.Login != null ? user.Login : "");
                //ordinamento
                tempNames.Sort();
                //elenco datagrid finale
                List<DomainUser> ordAssigned = new List<DomainUser>();
                // Each sorted key takes the first remaining user with that key. For Bob, Ann, Bob,
                // the sorted keys Ann, Bob, Bob pick Ann, then the first Bob, then the second Bob.
                foreach (string name in tempNames)
                    foreach (DomainUser user in users)
                        if ((sortBy.Equals("Name") && (user.Name != null ? user.Name : "").Equals(name))
                            || (sortBy.Equals("Login") && (user.Login != null ? user.Login : "").Equals(name)))
                        {
                            ordAssigned.Add(user);
                            // Removing the match lets a duplicate key pick the next user, and the
                            // break stops the enumeration before it sees the changed list.
                            users.Remove(user);
                            break;
                        }
                // The sorted entries are put back into the bound list.
                users.Clear();
                // Refilling the same list object keeps the caller's reference pointing at the
                // sorted entries.
                users.AddRange(ordAssigned);
                this.lvUsers.ItemsSource = this.users;
                this.lvUsers.Items.Refresh();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        #region Dispose
        ~GetDomainUsers()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The flag makes repeated calls do nothing; nothing is released beyond setting it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            disposed = true;
        }
        #endregion
    }

    /// <summary>
    /// Data holder for one listed user; this dialog sets only Name and Login.
    /// </summary>
    public class DomainUser
    {
        private string name;
        private string login;
        private string profile;
        private string linkedProfile;
        private bool isUsed;
        private List<string> profileList;

        public string Name { get { return name; } set { name = value; } }
        public string Login { get { return login; } set { login = value; } }
        public string Profile { get { return profile; } set { profile = value; } }
        public string LinkedProfile { get { return linkedProfile; } set { linkedProfile = value; } }
        public bool IsUsed { get { return isUsed; } set { isUsed = value; } }
        public List<string> ProfileList { get { return profileList; } set { profileList = value; } }
    }
}
