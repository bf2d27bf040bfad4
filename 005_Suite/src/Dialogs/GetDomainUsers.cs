/*
 * Shows the members of one domain group in a sortable list and lets the user reload them from the
 * directory. The constructor keeps the caller's list and binds it to the list view, so Update's
 * reload and every Sort rearrange that same list object in place. Group names are compared only up
 * to any "{", both for the group passed in and for each directory membership. Column header clicks
 * pass a header Grid's Tag to Sort, which acts only on "Name" and "Login".
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using WPFHelpers;
using ConfigSuite.Internationalization;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interação lógica para GetDomainUsers.xaml
    /// </summary>
    public partial class GetDomainUsers : Window, IDisposable
    {
        List<DomainUser> _users = new List<DomainUser>();
        string _domain = "";
        string _group = "";
        bool _disposed;

        //Constructors
        public GetDomainUsers(string domain, string group, List<DomainUser> users)
        {
            InitializeComponent();
            ConfigurationHelper.SetWindowImage(this, "Suite");

            // Update builds its LDAP path from _domain, while its empty-domain check reads the
            // text box.
            tbDomain.Text = _domain = domain;

            // Anything from the first "{" on is dropped, so "Sales {x}" becomes "Sales", the same
            // trimming Update applies to membership names.
            if (group.IndexOf("{") >= 0)
                group = group.Substring(0, group.IndexOf("{"));
            tbGroup.Text = _group = group.Trim();
            // The caller's list itself is kept, not a copy, so later clearing and sorting change
            // the caller's list too.
            _users = users;
            lvUsers.ItemsSource = _users;
            lvUsers.Items.Refresh();

            Sort("Name");

            // An empty list disables the view and shows the no-users notice; Update does not
            // reverse this.
            if (_users.Count == 0)
            {
                lvUsers.IsEnabled = false;
                tbNoUsers.Visibility = Visibility.Visible;
            }
        }

        ////Private Methods
        void Update(object sender, RoutedEventArgs e)
        {
            // Clearing first means a failed or empty search leaves an empty list rather than stale
            // rows.
            _users.Clear();
            tbError.Text = "";
            if (!string.IsNullOrWhiteSpace(tbDomain.Text))
            {
                try
                {
                    // The searcher starts at the domain root with no filter set, so FindAll walks
                    // every entry; PageSize makes the search paged.
                    System.DirectoryServices.DirectoryEntry myLDAPConnection = new System.DirectoryServices.DirectoryEntry(("LDAP://" + _domain));
                    System.DirectoryServices.DirectorySearcher searcher = new System.DirectoryServices.DirectorySearcher(myLDAPConnection);
                    searcher.PageSize = 1000;

                    System.DirectoryServices.SearchResultCollection results = searcher.FindAll();
                    string str;
                    int x;
                    int i;
                    System.DirectoryServices.SearchResult result;
                    for (i = 0; i < results.Count; i++)
                    {
                        result = results[i];
                        // Entries lacking a display name, an account name or any group membership
                        // are skipped.
                        if (result.Properties.Contains("memberof") && result.Properties.Contains("displayname") && result.Properties.Contains("samaccountname") && result.Properties["memberof"].Count > 0)
                        {
                            for (x = 0; x < result.Properties["memberof"].Count; x++)
                            {
                                str = result.Properties["memberof"][x].ToString();
                                // Keeps the text between the first three characters and the first
                                // comma, so "CN=Sales,OU=Groups,DC=x" gives "Sales".
                                if (str.IndexOf(",") >= 0)
                                    str = str.Substring(3, str.IndexOf(",") - 3);
                                if (str.IndexOf("{") >= 0)
                                    str = str.Substring(0, str.IndexOf("{"));
                                // The candidate is lowercased and trimmed and _group is
                                // lowercased, so the match ignores case.
                                if (str.ToLower().Trim().Equals(_group.ToLower()))
                                {
                                    _users.Add(new DomainUser() { Name = (string)result.Properties["displayname"][0], Login = (string)result.Properties["samaccountname"][0] });
                                    // Stopping at the first matching group adds each user at most
                                    // once.
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any failure, including an unreachable domain or a membership string too
                    // short to cut, empties the list and shows the domain-not-found message.
                    _users.Clear();
                    tbError.Text = StringTable.UserList_DomainUsers_DomainNotFound;
                }
            }
            else
                tbError.Text = StringTable.UserList_DomainUsers_EmptyDomain;

            // Rebinding and Refresh are needed because List<T> raises no change notifications.
            lvUsers.ItemsSource = _users;
            lvUsers.Items.Refresh();
            Sort("Name");
        }
        void ListViewHeaderClick(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is GridViewColumnHeader && ((GridViewColumnHeader)e.OriginalSource).Content is Grid && !String.IsNullOrEmpty(((Grid)((GridViewColumnHeader)e.OriginalSource).Content).Tag.ToString()))
                Sort(((Grid)((GridViewColumnHeader)e.OriginalSource).Content).Tag.ToString());
        }
        /// <summary>
        /// Sorts _users in place by Name or Login with default string comparison, treating null as
        /// an empty string; any other field name leaves the order unchanged.
        /// </summary>
        void Sort(string fieldName)
        {
            if (_users.Count > 0)
            {
                List<string> values = new List<string>();
                List<DomainUser> newlist = new List<DomainUser>();
                if (!string.IsNullOrEmpty(fieldName))
                {
                    foreach (DomainUser user in _users)
                    {
                        if (fieldName.Equals("Name"))
                            values.Add(user.Name ?? "");
                        else if (fieldName.Equals("Login"))
                            values.Add(user.Login ?? "");
                    }
                    values.Sort();
                    // For each sorted value, the first user still in _users with that value moves
                    // to newlist, so duplicates are taken one by one: Bob, Ann, Bob give values
                    // Ann, Bob, Bob and take Ann, then the first Bob, then the second.
                    foreach (string val in values)
                    {
                        foreach (DomainUser user in _users)
                        {
                            if (fieldName.Equals("Name"))
                            {
                                if ((user.Name ?? "").Equals(val))
                                {
                                    newlist.Add(user);
                                    // Removing inside the foreach works only because break leaves
                                    // the enumeration at once.
                                    _users.Remove(user);
                                    break;
                                }

                            }
                            else if (fieldName.Equals("Login"))
                            {
                                if ((user.Login ?? "").Equals(val))
                                {
                                    newlist.Add(user);
                                    _users.Remove(user);
                                    break;
                                }

                            }
                        }
                    }

                    // Put the sorted users back into the bound list and rebind so the view shows the new order.
                    _users.AddRange(newlist);
                    lvUsers.ItemsSource = _users;
                    lvUsers.Items.Refresh();
                }
            }
        }
        void Okay(object sender, RoutedEventArgs e)
        {
            // Tells the caller of ShowDialog that the user accepted the list.
            DialogResult = true;
            this.Close();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only marks the dialog disposed; nothing is released here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
    }
}
