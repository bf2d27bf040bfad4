/*
 * Lets the user list, inspect, add, modify, rename, remove, import and export named database
 * connections, working on dbcItems, a dictionary filled from
 * ProjectSettingsHandler.DataBaseConnections in the constructor and written back only by
 * B_Ok_Click or by a Yes answer when closing with changesMade set. Each value is a list of
 * strings: connection string, data source name, provider name, relative-path flag, table suffix,
 * default-suffix flag and the project-relative Data Source path; some paths also accept older
 * four-element lists holding just the first four. After a change, the handlers rebuild items from
 * the keys as the list box source and call lbItens_SelectionChanged so the property grid matches
 * the selection. Renames are tracked in toRename from the first name to the latest one, and
 * itemsInUse is checked against those first names before a removal. Import and export share a
 * separator-delimited file layout whose last column carries the separator in hex.
 */
#pragma warning disable CA1416 // Validar a compatibilidade da plataforma
using ConfigSuite;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Microsoft.Data.ConnectionUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFHelpers.Dialogs;
using System.Text;
using ConfigSuite.ProjectSettings;
using WPFHelpers.MockHelper;
using Strings = ConfigSuite.Internationalization.StringTable;

namespace Suite.Dialogs
{
    /// <summary>
    /// Lógica interna para DataBaseConnectionsDlg.xaml
    /// </summary>
    public partial class DataBaseConnectionsDlg : System.Windows.Window, IDisposable
    {
        #region Private Fields

        /// <summary>
        /// Set by each successful add, modify, rename, remove or import; Window_Closing asks
        /// whether to save only when it is true, and B_Ok_Click clears it before closing so the
        /// save is not asked about again.
        /// </summary>
        private bool changesMade = false;

        /// <summary>
        /// List box source; it is replaced with a new collection built from dbcItems.Keys after
        /// every change rather than edited in place, so it only follows dbcItems when that rebuild
        /// runs.
        /// </summary>
        private ObservableCollection<string> items;

        /// <summary>
        /// Working copy of the connections keyed by name, with the seven positions described above
        /// in each list. Sort and CheckRelativePath can replace the dictionary object, so code must
        /// read the field again rather than hold on to an earlier reference.
        /// </summary>
        private Dictionary<string, List<string>> dbcItems = new Dictionary<string, List<string>>();

        /// <summary>
        /// Maps the name a connection had when first renamed in this dialog to its current name;
        /// B_Edit_Click keeps one entry per chain of renames and B_Remove_Click reads it backwards.
        /// </summary>
        public Dictionary<string, string> toRename = new Dictionary<string, string>();

        /// <summary>
        /// Names checked by B_Remove_Click to choose the stronger confirmation text; they are
        /// compared with a connection's pre-rename name taken from toRename.
        /// </summary>
        public List<string> itemsInUse = new List<string>();
        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// project selects the window image. The settings are copied key by key into dbcItems,
        /// relative Data Source paths are expanded by CheckRelativePath, and only then is the
        /// dictionary sorted and bound, so the list box shows the expanded, ordered state.
        /// </summary>
        public DataBaseConnectionsDlg(string project = "Suite")
        {
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, project);
            // Hooked here so every close, including the one triggered by setting DialogResult,
            // passes through the unsaved-changes prompt.
            Closing += Window_Closing;

            // Each list object is added as it is, without copying its elements, so in-place edits
            // made later to a record act on that same list.
            foreach (var item in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                List<string> d;
                if (ProjectSettingsHandler.DataBaseConnections.TryGetValue(item, out d))
                {
                    dbcItems.Add(item, d);
                }
            }

            // Runs before Sort because CheckRelativePath may swap dbcItems for a dictionary built
            // in enumeration order.
            CheckRelativePath();

            dbcItems = Sort();
            items = new ObservableCollection<string>(dbcItems.Keys);
            lbItens.ItemsSource = items;

            Loaded += MainWindow_Loaded;
        }
        #endregion Public Constructors

        #region Private Methods

        /// <summary>
        /// Shows the data connection dialog and, on OK, adds one seven-element record to the given
        /// dictionary and returns true; otherwise it leaves the dictionary unchanged and returns
        /// false. The name is a base chosen from the selected source plus a three-digit counter,
        /// then offered in DBConnRenameDlg, which also supplies the relative-path flag and suffix.
        /// Cancelling the rename dialog still adds the record under the generated name, with
        /// relative path off and the default suffix Paths.ProjectFile.
        /// </summary>
        public static bool Insert(System.Windows.Window owner, Dictionary<string, List<string>> dbcItems)
        {
            DataConnectionDialog dcd = new DataConnectionDialog();

            DataConnectionConfiguration dcs = new DataConnectionConfiguration(null);
            dcs.LoadConfiguration(dcd);
            if (Mock.notification.DataConnectionDialogShow(dcd) == System.Windows.Forms.DialogResult.OK)
            {
                // Counter for the generated name; it starts at 1 so the first connection of a kind
                // gets the ending 001.
                int i = 1;
                string name = "";
                // Source names not listed here fall back to the generic base name.
                switch (Mock.notification.dcdSelectedDataSource.Name)
                {
                    case "MicrosoftSqlServer":
                        name = "SQLServer";
                        break;

                    case "MicrosoftSqlServerFile":
                        name = "SQLServerFile";
                        break;

                    case "Oracle":
                        name = "OracleDB";
                        break;

                    case "MicrosoftAccess":
                        name = "AccessFile";
                        break;

                    case "OdbcDsn":
                        name = "ODBC";
                        break;

                    case "PostgresSQL":
                        name = "PostgresSQL";
                        break;

                    case "MySQL":
                        name = "MySQL";
                        break;

                    default:
                        name = "DataBaseConnection";
                        break;
                }
                // Positions 0 to 2 are the connection string, source name and provider name;
                // positions 3 to 6 are appended below once the rename dialog has answered.
                List<string> d = new List<string>();
                d.Add(dcd.ConnectionString);
                d.Add(Mock.notification.dcdSelectedDataSource.Name);
                d.Add(Mock.notification.dcdSelectedDataProvider.Name);
                // Passed to DBConnRenameDlg; the same two sources are the ones
                // lbItens_SelectionChanged shows a RelativePath line for.
                bool IsAcessOrSqlFile = d[1].Equals("MicrosoftAccess") || d[1].Equals("MicrosoftSqlServerFile");
                // Finds the first free counter: with SQLServer001 and SQLServer002 taken, i climbs
                // to 3 and the name becomes SQLServer003. PadLeft only pads, so from 1000 on the
                // counter has four digits.
                while (dbcItems.Keys.Contains(name + i.ToString().PadLeft(3, '0')))
                {
                    i++;
                }
                name = name + i.ToString().PadLeft(3, '0');
                string suffix = Kernel.Helpers.Paths.ProjectFile;
                DBConnRenameDlg rename = new DBConnRenameDlg(name, IsAcessOrSqlFile, false, false, dbcItems.Keys.ToList(), true, suffix);
                rename.Owner = owner;
                rename.Topmost = true;
                rename.ShowDialog();

                // Values used when the rename dialog is cancelled; the flags are stored as
                // lower-case true or false text, matching the string comparisons made elsewhere.
                string RelativePath = "false", isDefaultSuffix = "true";
                if (rename.DialogResult.GetValueOrDefault())
                {
                    name = rename.connName;
                    RelativePath = rename.isRelativePath.ToString().ToLower();
                    isDefaultSuffix = rename.isDefaultSuffix.ToString().ToLower();
                    // A custom suffix from the dialog replaces Paths.ProjectFile only when the
                    // default-suffix option is off.
                    if(!rename.isDefaultSuffix)
                        suffix = rename.suffix;
                }
                d.Add(RelativePath);
                d.Add(suffix);
                d.Add(isDefaultSuffix);
                // Position 6 holds the Data Source made relative to the project path, or an empty
                // string when the relative flag is off.
                if (RelativePath == "true")
                {
                    d.Add(Paths.GetPathRelativeFromProjectPath(GetDataSourcePath(dcd.ConnectionString), true, Paths.ProjectPath));
                }
                else
                {
                    d.Add("");
                }
                dbcItems.Add(name, d);
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns a new dictionary filled in the key order produced by List.Sort with the default
        /// string comparer, holding the same list objects as records. Any exception returns the
        /// current dbcItems unchanged instead.
        /// </summary>
        public Dictionary<string, List<string>> Sort()
        {
            try
            {
                List<string> keylist = new List<string>();
                foreach (string item in dbcItems.Keys)
                {
                    keylist.Add(item);
                }
                keylist.Sort();

                Dictionary<string, List<string>> newDictionary = new Dictionary<string, List<string>>();

                for (int i = 0; i < keylist.Count; i++)
                {
                    List<string> listOfString = new List<string>();
                    if (dbcItems.TryGetValue(keylist[i], out listOfString))
                    {
                        newDictionary.Add(keylist[i], listOfString);
                    }
                    else
                    {
                        return dbcItems;
                    }
                }

                return newDictionary;
            }
            catch (Exception)
            {
                return dbcItems;
            }

        }

        /// <summary>
        /// Expands the relative Data Source of each flagged record to an absolute path through
        /// Paths.GetPathAbsolutFromProjectPath, writing the new connection string back into the
        /// record's own list. A record is skipped when it is missing, has neither 4 nor 7 elements,
        /// or its position 3 is not true in any case; a skip sets exit, which keeps the old
        /// dictionary object, but lists already rewritten stay rewritten.
        /// </summary>
        public void CheckRelativePath()
        {
            bool exit = false;

            Dictionary<string, List<string>> newDictionary = new Dictionary<string, List<string>>();
            foreach (string item in dbcItems.Keys)
            {
                List<string> listOfString = new List<string>();
                // Short-circuiting matters here: position 3 is only read once the count is known
                // to be 4 or 7.
                if (!dbcItems.TryGetValue(item, out listOfString)
                    || (listOfString.Count != 4 && listOfString.Count != 7)
                    || !listOfString[3].ToLower().Equals("true"))
                {
                    exit = true;
                    continue;
                }

                string path = "";
                // Segments are split on ';'; the last one starting with Data Source= wins, with
                // its quotes removed.
                string[] substrings = listOfString[0].Split(';');
                for (int j = 0; j < substrings.Length; j++)
                {
                    if (substrings[j].StartsWith("Data Source="))
                    {
                        path = substrings[j].Replace("Data Source=", "").Replace("\"", "");
                    }
                }
                path = Paths.GetPathAbsolutFromProjectPath(path, "");
                // An empty result leaves the connection string as it was; otherwise each Data
                // Source segment is set to the absolute path and the segments are joined again
                // with ';'.
                if (!string.IsNullOrEmpty(path))
                {
                    for (int j = 0; j < substrings.Length; j++)
                    {
                        if (substrings[j].StartsWith("Data Source="))
                        {
                            substrings[j] = "Data Source=" + path;
                        }
                    }
                    listOfString[0] = string.Join(";", substrings);
                }

                newDictionary.Add(item, listOfString);
            }
            if (exit)
                return;
            dbcItems = newDictionary;
        }

        /// <summary>
        /// Returns the value of the last segment that starts exactly with Data Source=, quotes
        /// stripped, or an empty string when none does. For Provider=X;Data Source="C:\db.mdb" it
        /// returns C:\db.mdb, while a segment written data source= or with a space after the ';'
        /// does not match. The argument must be a string for the cast to succeed.
        /// </summary>
        private static string GetDataSourcePath(object connectionString)
        {
            string path = "";
            string[] substrings = ((string) connectionString).Split(';');
            for (int j = 0; j < substrings.Length; j++)
            {
                if (substrings[j].StartsWith("Data Source="))
                {
                    path = substrings[j].Replace("Data Source=", "").Replace("\"", "");
                }
            }
            return path;
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Brings the dialog to the front once; the handler removes itself so later Loaded events
        /// do not activate it again.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Activate();
            Loaded -= MainWindow_Loaded;
        }

        /// <summary>
        /// Rebuilds the two-column property grid for the selected record, and leaves it empty when
        /// nothing is selected or the record does not have seven elements. The event arguments are
        /// never read, which is why other handlers call this with null to refresh the panel.
        /// </summary>
        private void lbItens_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            gPropGrid.Children.Clear();
            gPropGrid.RowDefinitions.Clear();
            if (lbItens.SelectedItem != null)
            {
                List<string> d = new List<string>();
                dbcItems.TryGetValue(lbItens.SelectedItem.ToString(), out d);
                if (d != null && d.Count == 7)
                {
                    // k holds one display line per row: the source type, each ';' segment of the
                    // connection string, then RelativePath for file sources only, TableSuffix and
                    // DefaultSuffix.
                    List<string> k = new List<string>();
                    k.Add(Strings.DataBaseConnDlg_Type + d[1]);
                    string[] i = d[0].Split(';');
                    foreach (string item in i)
                    {
                        k.Add(item);
                    }
                    if (d[1].Equals("MicrosoftAccess") || d[1].Equals("MicrosoftSqlServerFile"))
                    {
                        k.Add((d[3] == "true") ? "RelativePath=True" : "RelativePath=False");
                    }
                    k.Add("TableSuffix=" + d[4]);
                    k.Add((d[5] == "true") ? "DefaultSuffix=True" : "DefaultSuffix=False");
                    // Index 2 is the second connection-string segment; for relative records it is
                    // overwritten to show Data Source with the stored relative path from position
                    // 6.
                    if (d[3] == "true")
                    {
                        k[2] = "Data Source=" + d[6];
                    }

                    for (int j = 0; j < k.Count; j++)
                    {
                        // Each line is split at its first '=': Initial Catalog=Sales gives the
                        // label Initial Catalog and the value Sales, while a line without '='
                        // becomes a label with no value and no colon.
                        string p = k[j].Contains("=") ? k[j].Remove(k[j].IndexOf("=")) : k[j];

                        string c = k[j].Contains("=") ? k[j].Remove(0, k[j].IndexOf("=") + 1) : "";

                        TextBlock textBlock = new TextBlock();
                        textBlock.Text = FormatPropertyName(p) + (c == "" ? "" : ": ");
                        textBlock.HorizontalAlignment = HorizontalAlignment.Left;
                        Grid.SetRow(textBlock, j);
                        Grid.SetColumn(textBlock, 1);
                        if (j == 0)
                        {
                            Grid.SetColumnSpan(textBlock, 1);
                        }

                        TextBlock tx = new TextBlock();
                        // Passwords are masked by label, compared after trimming and upper-casing,
                        // so Pwd and PASSWORD are both hidden.
                        string upper = p.Trim().ToUpper();
                        if (upper == "PASSWORD" || upper == "PWD" || upper == "JET OLEDB:DATABASE PASSWORD")
                        {
                            tx.Text = "*****";
                        }
                        else if (!string.IsNullOrWhiteSpace(c))
                        {
                            tx.Text = c.Trim();
                            tx.ToolTip = c.Trim();
                        }
                        tx.HorizontalAlignment = HorizontalAlignment.Left;
                        Grid.SetRow(tx, j);
                        Grid.SetColumn(tx, 3);

                        // One row per line, at least 20 units high, so that row j exists for the
                        // Grid.SetRow calls made with j above.
                        RowDefinition row = new RowDefinition();
                        row.MinHeight = 20;
                        gPropGrid.RowDefinitions.Add(row);

                        gPropGrid.Children.Add(textBlock);
                        gPropGrid.Children.Add(tx);
                    }
                    gPropGrid.UpdateLayout();
                }
            }
        }

        /// <summary>
        /// Splits on '_' and spaces, dropping empty parts, upper-cases the first character of each
        /// part and joins them with single spaces: initial_catalog gives Initial Catalog, and user
        /// id gives User Id.
        /// </summary>
        private string FormatPropertyName(string a)
        {
            string[] parts = a.Trim().Split(new string[] { "_", " " }, StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < parts.Length; i++)
            {
                if (!string.IsNullOrEmpty(parts[i]))
                    parts[i] = parts[i][0].ToString().ToUpper() + parts[i].Substring(1);
            }

            return String.Join(' ', parts);
        }

        /// <summary>
        /// Turns a hex string into bytes, two digits per byte, after removing '-' and spaces: 4A-4B
        /// gives the bytes 0x4A and 0x4B. With an odd digit count the last digit is ignored, and a
        /// pair that is not hex throws FormatException.
        /// </summary>
        public static byte[] FromHex(string hex)
        {
            hex = hex.Replace("-", "").Replace(" ", "");
            byte[] raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        /// <summary>
        /// Setting DialogResult closes the window, which runs Window_Closing and may still offer to
        /// save.
        /// </summary>
        private void B_Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void B_Ok_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first so the Closing handler that runs when DialogResult is set does not ask
            // again about changes that are being saved.
            changesMade = false;
            ProjectSettingsHandler.DataBaseConnections = dbcItems;
            DialogResult = true;
        }

        private void B_New_Click(object sender, RoutedEventArgs e)
        {
            // Insert adds straight into dbcItems; the dictionary is then re-sorted and rebound
            // only when a record was added.
            if (Insert(this, dbcItems))
            {
                dbcItems = Sort();
                items = new ObservableCollection<string>(dbcItems.Keys);
                lbItens.ItemsSource = items;
                lbItens.Items.Refresh();
                changesMade = true;
            }
            // Refreshes the property grid in both outcomes.
            lbItens_SelectionChanged(sender, null);
        }

        /// <summary>
        /// F2 opens the rename and settings dialog and Delete removes the selected connection,
        /// through the same handlers as the buttons.
        /// </summary>
        private void lbItens_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
                B_Edit_Click(sender, new RoutedEventArgs());
            else if (e.Key == Key.Delete)
                B_Remove_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Double-click reopens the data connection dialog for the selected record.
        /// </summary>
        private void lbItens_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            B_Modify_Click(sender, new RoutedEventArgs());
        }

        /// <summary>
        /// Reopens the data connection dialog preloaded with the selected record and, on OK,
        /// replaces the record under the same name, keeping its relative flag, suffix and
        /// default-suffix flag and recomputing the relative path. Records without seven elements
        /// are ignored.
        /// </summary>
        private void B_Modify_Click(object sender, RoutedEventArgs e)
        {
            if (lbItens.SelectedItem == null)
                return;
            string name = lbItens.SelectedItem.ToString();
            List<string> cd = new List<string>();
            dbcItems.TryGetValue(name, out cd);
            if (cd == null || cd.Count != 7)
                return;

            string isRelativePath = cd[3];
            string suffix = cd[4];
            string isDefaultSuffix = cd[5];
            string connectionString = cd[0];
            string path = GetDataSourcePath(connectionString);

            DataConnectionDialog dcd = new DataConnectionDialog();
            // Built first from the project path minus its last character, then replaced by one
            // built from the record's Data Source path when that constructor does not throw.
            DataConnectionConfiguration dcs = new DataConnectionConfiguration(Paths.ProjectPath.Remove(Paths.ProjectPath.Length - 1));
            try
            {
                dcs = new DataConnectionConfiguration(path);
            }
            catch
            {
            }
            dcs.LoadConfiguration(dcd);

            if (!string.IsNullOrEmpty(connectionString))
            {
                try
                {
                    // Both the names this dialog stores and shorter names are mapped back to the
                    // dialog's data sources; anything else becomes an unspecified source.
                    switch (cd[1])
                    {
                        case "MicrosoftSqlServer":
                        case "SqlServer":
                            dcd.SelectedDataSource = DataSource.SqlDataSource;
                            break;

                        case "MicrosoftSqlServerFile":
                        case "SqlServerFile":
                            dcd.SelectedDataSource = DataSource.SqlFileDataSource;
                            break;

                        case "MicrosoftAccess":
                        case "Access":
                            dcd.SelectedDataSource = DataSource.AccessDataSource;
                            break;

                        case "Oracle":
                            dcd.SelectedDataSource = DataSource.OracleDataSource;
                            break;

                        case "OdbcDsn":
                        case "Odbc":
                            dcd.SelectedDataSource = DataSource.OdbcDataSource;
                            break;

                        case "PostgresSQL":
                            dcd.SelectedDataSource = DataSource.PostgresDataSourceSQL;
                            break;

                        case "MySQL":
                            dcd.SelectedDataSource = DataSource.MySQLDataSource;
                            break;

                        default:
                            dcd.SelectedDataSource = DataSource.CreateUnspecified();
                            break;
                    }

                    // A provider is set only when the stored source is not the one named in its
                    // guard, so an Odbc provider with an OdbcDsn source is left as the dialog
                    // chose it; Oracle providers are always set, and unknown provider names leave
                    // the provider untouched.
                    switch (cd[2])
                    {
                        case "Odbc":
                        case "System.Data.Odbc":
                            if (cd[1] != "OdbcDsn")
                                dcd.SelectedDataProvider = DataProvider.OdbcDataProvider;
                            break;

                        case "MySQL":
                            if (cd[1] != "MySQL")
                                dcd.SelectedDataProvider = DataProvider.MySQLDataProvider;
                            break;

                        case "OleDB":
                        case "System.Data.OleDb":
                            if (cd[1] != "MicrosoftAccess")
                                dcd.SelectedDataProvider = DataProvider.OleDBDataProvider;
                            break;

                        case "SqlClient":
                        case "System.Data.SqlClient":
                            if (cd[1] != "MicrosoftSqlServerFile")
                                dcd.SelectedDataProvider = DataProvider.SqlDataProvider;
                            break;

                        case "PostgresSQL":
                            if (cd[1] != "PostgresSQL")
                                dcd.SelectedDataProvider = DataProvider.PostgresSQLDataProvider;
                            break;

                        case "OracleClient":
                        case "Oracle.ManagedDataAccess.Client":
                            dcd.SelectedDataProvider = DataProvider.OracleDataProvider;
                            break;
                    }

                    dcd.ConnectionString = connectionString;
                }
                catch (Exception)
                {
                    // Any failure while preloading falls back to an empty dialog, so the user
                    // builds a new connection string under the same name.
                    dcd = new DataConnectionDialog();
                    dcs.LoadConfiguration(dcd);
                }
            }

            if (Mock.notification.DataConnectionDialogShow(dcd) == System.Windows.Forms.DialogResult.OK)
            {
                // Positions 3 to 5 come from the old record; only the connection string, source
                // and provider come from the dialog.
                List<string> d = new List<string> { dcd.ConnectionString, Mock.notification.dcdSelectedDataSource.Name, Mock.notification.dcdSelectedDataProvider.Name, isRelativePath, suffix, isDefaultSuffix };
                string relativePath = "";
                if (isRelativePath == "true")
                {
                    relativePath = Paths.GetPathRelativeFromProjectPath(GetDataSourcePath(dcd.ConnectionString), true, Paths.ProjectPath);
                }
                d.Add(relativePath);
                // Remove then Add replaces the entry while keeping its name.
                dbcItems.Remove(name);
                dbcItems.Add(name, d);
                dbcItems = Sort();
                items = new ObservableCollection<string>(dbcItems.Keys);
                lbItens.ItemsSource = items;
                lbItens.Items.Refresh();
                changesMade = true;
            }
            lbItens_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Opens DBConnRenameDlg for the selected seven-element record to change its name,
        /// relative-path flag and suffix, then records the rename in toRename and stores a rebuilt
        /// record. bool.Parse needs positions 3 and 5 to read true or false in any case, otherwise
        /// it throws FormatException.
        /// </summary>
        private void B_Edit_Click(object sender, RoutedEventArgs e)
        {
            if (lbItens.SelectedItem == null)
                return;
            List<string> cd;
            string name = lbItens.SelectedItem.ToString();
            dbcItems.TryGetValue(name, out cd);
            if (cd == null || cd.Count != 7)
                return;

            string RelativePath = cd[3];
            string isDefaultSuffix = cd[5];
            string suffix = cd[4].ToString();
            bool IsAcessOrSqlFile = (cd[1].Equals("MicrosoftAccess") || cd[1].Equals("MicrosoftSqlServerFile")) ? true : false;
            DBConnRenameDlg rename = new DBConnRenameDlg(name, IsAcessOrSqlFile, bool.Parse(RelativePath), true, dbcItems.Keys.ToList(), bool.Parse(isDefaultSuffix), suffix);
            rename.Owner = this;
            rename.ShowDialog();

            if (!rename.DialogResult.GetValueOrDefault())
                return;

            string name2 = rename.connName;
            RelativePath = rename.isRelativePath.ToString().ToLower();
            isDefaultSuffix = rename.isDefaultSuffix.ToString().ToLower();
            // With the default-suffix option on, the suffix reverts to Paths.ProjectFile whatever
            // was stored before.
            suffix = Paths.ProjectFile;
            if (isDefaultSuffix == "false")
                suffix = rename.suffix;

            // toRename keeps first name to latest name: renaming A to B adds the pair A:B, and
            // renaming B to C then finds B among the values and changes the pair to A:C instead of
            // adding B:C.
            if (name2 != name)
            {
                if (toRename.Values.Contains(name))
                {
                    List<string> keys = toRename.Keys.ToList();
                    List<string> values = toRename.Values.ToList();
                    for (int i = 0; i < values.Count; i++)
                    {
                        if (values[i] == name)
                            toRename[keys[i]] = name2;
                    }
                }
                else
                {
                    toRename.Add(name, name2);
                }
            }

            // The connection string, source, provider and stored relative path carry over
            // unchanged; only B_Modify_Click and Insert compute position 6.
            List<string> current;
            if (dbcItems.TryGetValue(name, out current))
            {
                List<string> d = new List<string>();
                d.Add(current[0]);
                d.Add(current[1]);
                d.Add(current[2]);
                d.Add(RelativePath);
                d.Add(suffix);
                d.Add(isDefaultSuffix);
                d.Add(current.Count == 7 ? current[6] : "");
                dbcItems.Remove(name);
                dbcItems.Add(name2, d);
                dbcItems = Sort();
                items = new ObservableCollection<string>(dbcItems.Keys);
                lbItens.ItemsSource = items;
                lbItens.Items.Refresh();
                changesMade = true;
            }
            lbItens_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Runs for every close. Without unsaved changes the window closes as requested; otherwise
        /// Yes writes dbcItems to the settings and No discards them, each setting DialogResult
        /// before the close goes ahead.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!changesMade)
                return;
            if (WPFHelpers.MockHelper.Mock.notification.Show(this, Strings.SaveChanges_Dlg, Strings.Notification, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ProjectSettingsHandler.DataBaseConnections = dbcItems;
                DialogResult = true;
            }
            else
            {
                DialogResult = false;
            }
        }

        private void B_Remove_Click(object sender, RoutedEventArgs e)
        {
            // Null when the list box has no selection.
            string name = lbItens?.SelectedItem?.ToString();
            if (name == null)
            {
                lbItens_SelectionChanged(sender, null);
                return;
            }

            // itemsInUse is checked under the first name of a renamed connection, found by looking
            // for the current name among the toRename values; a connection never renamed keeps its
            // own name. The toRename entry itself stays in place.
            string nameTorename = "";
            List<string> keys = toRename.Keys.ToList();
            List<string> values = toRename.Values.ToList();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i] == name)
                    nameTorename = keys[i];
            }
            if (string.IsNullOrEmpty(nameTorename))
                nameTorename = name;

            if (WPFHelpers.MockHelper.Mock.notification.Show(this, itemsInUse.Contains(nameTorename) ? Strings.DataBaseConnDlg_InUsedRemoveConfirmMsg : Strings.DataBaseConnDlg_RemoveConfirmMsg, Strings.RemoveTag_Confirm_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Removal keeps key order, so no Sort is needed before rebinding.
                dbcItems.Remove(name);
                items = new ObservableCollection<string>(dbcItems.Keys);
                lbItens.ItemsSource = items;
                lbItens.Items.Refresh();
                changesMade = true;
            }
            lbItens_SelectionChanged(sender, null);
        }

        private void B_Import_Click(object sender, RoutedEventArgs e)
        {
            int c = 0;
            try
            {
                // Only the first character of the separator is used to split lines, so an empty
                // separator throws and is logged by the outer catch.
                string sep = ProjectSettingsHandler.ExportSeparator;

                System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
                fd.Filter = String.Format( Strings.ImportExport_BrowseFilter + "|*.csv");
                fd.InitialDirectory = Paths.ProjectPath;
                Mock.notification.fileDlgWF = fd;
                if (Mock.notification.FileWFShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                using System.IO.StreamReader streamReader = new System.IO.StreamReader(new System.IO.FileStream(Mock.notification.fileDlgWFFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read));
                string line = streamReader.ReadLine();
                string error = "";

                while (line != null)
                {
                    if (c == 0)
                    {
                        // A version that CanImportFile rejects logs a failure and stops the loop
                        // at once; the dictionary is still re-sorted and rebound below.
                        StringLine st_line = new StringLine(line, sep[0]);
                        if (!new ConfigSuite.Configuration.Version().CanImportFile(st_line.GetElement(1)))
                        {
                            error = ". " + Strings.ImportFailed_Version;
                            string fileName = fd.FileName.Split('\\').Last();
                            Logger.Log(LogLevel.MessageSeverity.Some, new MessageData(string.Format(Strings.DatabaseConnection_ImportFail, fileName) + error, "", null, ""));
                            break;
                        }
                    }
                    else if (c != 1)
                    {
                        if (string.IsNullOrEmpty(line))
                            break;

                        StringLine st_line = new StringLine(line, sep[0]);
                        // Older six-element lines: position 5 is taken out, then
                        // Paths.ProjectFile, TRUE, an empty element and the removed value are
                        // appended, giving the nine positions read below.
                        if (st_line.Count == 6)
                        {
                            string oldRelativePath = st_line.GetElement(5);
                            st_line.Remove(5);
                            st_line.Add(Paths.ProjectFile);
                            st_line.Add("TRUE");
                            st_line.Add("");
                            st_line.Add(oldRelativePath);
                        }
                        if (st_line.Count == 9)
                        {
                            try
                            {
                                // Position 8 is the separator in hex; its bytes read as ASCII give
                                // the character that export replaced with '@' or '#'. With ';' as
                                // separator, export writes Data Source=x@User Id=y and this turns
                                // it back into Data Source=x;User Id=y.
                                string s = Encoding.ASCII.GetString(FromHex(st_line.GetElement(8)));
                                var name = st_line.GetElement(0).Replace(sep[0].ToString(), "");
                                var connectionString = st_line.GetElement(1).Replace(sep[0].ToString(), "").Replace("@", s).Replace("#", s);
                                var dataSource = st_line.GetElement(2).Replace(sep[0].ToString(), "").Replace("@", s).Replace("#", s);
                                var dataProvider = st_line.GetElement(3).Replace(sep[0].ToString(), "").Replace("@", s).Replace("#", s);
                                var isRelativePath = st_line.GetElement(4).Replace(sep[0].ToString(), "");
                                var relativePath = st_line.GetElement(7).Replace(sep[0].ToString(), "");

                                // Relative records get their Data Source expanded to an absolute
                                // path, as CheckRelativePath does when the dialog opens.
                                if (isRelativePath.ToLower().Equals("true", StringComparison.Ordinal))
                                {
                                    string path1 = "";
                                    string[] substrings = connectionString.Split(';');
                                    for (int j = 0; j < substrings.Length; j++)
                                    {
                                        if (substrings[j].StartsWith("Data Source="))
                                        {
                                            path1 = substrings[j].Replace("Data Source=", "").Replace("\"", "");
                                        }
                                    }
                                    path1 = Paths.GetPathAbsolutFromProjectPath(path1, "");
                                    if (!string.IsNullOrEmpty(path1))
                                    {
                                        for (int j = 0; j < substrings.Length; j++)
                                        {
                                            if (substrings[j].StartsWith("Data Source="))
                                            {
                                                substrings[j] = "Data Source=" + path1;
                                            }
                                        }
                                        connectionString = string.Join(";", substrings);
                                    }
                                }

                                var suffix = st_line.GetElement(5).Replace(sep[0].ToString(), "");
                                var isDefaultSuffix = st_line.GetElement(6).Replace(sep[0].ToString(), "");

                                List<string> listOfString = new List<string> { connectionString, dataSource, dataProvider, isRelativePath, suffix, isDefaultSuffix, relativePath };

                                // An existing name is not overwritten, yet changesMade is still
                                // set.
                                if (dbcItems.ContainsKey(name))
                                {
                                    error = string.Format(Strings.DatabaseConnection_Import_ConnectionAlreadyExists, name);
                                    CustomMessageBox.Show(Window.GetWindow(this), error, Strings.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    Logger.Log(LogLevel.MessageSeverity.All, error);
                                }
                                else
                                {
                                    dbcItems.Add(name, listOfString);
                                }
                                changesMade = true;
                            }
                            catch (Exception ex)
                            {
                                Logger.Log(LogLevel.MessageSeverity.Some, new MessageData(string.Format(Strings.Import_LineErrorMessage, c, ex.Message), Strings.Main_ManageDBConnCommand_Label, ex));
                            }
                        }
                    }

                    line = streamReader.ReadLine();
                    c++;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Some, new MessageData(string.Format(Strings.Import_ErrorMessage, ex.Message), Strings.Main_ManageDBConnCommand_Label, ex));
            }

            // Runs after both normal completion and a logged failure.
            dbcItems = Sort();
            items = new ObservableCollection<string>(dbcItems.Keys);
            lbItens.ItemsSource = items;
            lbItens.Items.Refresh();

            lbItens_SelectionChanged(sender, null);
        }

        /// <summary>
        /// Writes a version line, a column header and one nine-column line per record of four or
        /// seven elements; other records are skipped. Inside the connection string, source and
        /// provider the separator is replaced by a substitute, '#' when the separator is '@' and
        /// '@' otherwise, so the two never coincide; the last column holds the separator's ASCII
        /// bytes as uppercase hex without padding, which import uses to undo the replacement.
        /// Failures are logged.
        /// </summary>
        private void B_Export_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sep = ProjectSettingsHandler.ExportSeparator;
                string s;
                if (sep == "@")
                    s = "#";
                else
                    s = "@";

                string sepHex = "";
                foreach (byte b in Encoding.ASCII.GetBytes(sep))
                {
                    sepHex += b.ToString("X");
                }

                System.Windows.Forms.SaveFileDialog fd = new System.Windows.Forms.SaveFileDialog();
                    fd.Filter = String.Format( Strings.ImportExport_BrowseFilter+"|*.csv");
                fd.InitialDirectory = Paths.ProjectPath;
                Mock.notification.fileDlgWF = fd;
                if (Mock.notification.FileWFShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    System.IO.StreamWriter file = new System.IO.StreamWriter(new System.IO.FileStream(Mock.notification.fileDlgWFFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write));
                    string line;
                    // Import reads element 1 of this first line as the version and skips the
                    // second line.
                    file.WriteLine("Quamelin Smartview version" + sep + ConfigSuite.Configuration.Version.JalleTixVersion);
                    file.WriteLine("Name" + sep + "ConnectionString" + sep + "DataSource" + sep + "DataProvider" + sep + "IsRelativePath" + sep + "TableSuffix" + sep + "IsDefaultSuffix" + sep + "RelativePath" + sep + "SeparatorASCII");
                    foreach (var item in dbcItems.Keys)
                    {
                        List<string> d = new List<string>();

                        dbcItems.TryGetValue(item, out d);

                        if (d == null)
                            continue;

                        // Relative-path entries are exported with a Data Source relative to the
                        // project. This writes into a copy of the record list, so the record in
                        // dbcItems is left as it was.
                        if ((d.Count == 4 || d.Count == 7) && d[3].ToLower().Equals("true"))
                        {
                            d = new List<string>(d);
                            string path = "";
                            string[] substrings = d[0].Split(';');
                            for (int j = 0; j < substrings.Length; j++)
                            {
                                if (substrings[j].StartsWith("Data Source="))
                                {
                                    path = substrings[j].Replace("Data Source=", "").Replace("\"", "");
                                }
                            }
                            path = Paths.GetPathRelativeFromProjectPath(path, true, Paths.ProjectPath);
                            if (!string.IsNullOrEmpty(path))
                            {
                                for (int j = 0; j < substrings.Length; j++)
                                {
                                    if (substrings[j].StartsWith("Data Source="))
                                    {
                                        substrings[j] = "Data Source=" + path;
                                    }
                                }
                                d[0] = string.Join(";", substrings);
                            }
                        }

                        // Four-element records are written with the same values a widened
                        // six-element import line gets: suffix Paths.ProjectFile, default-suffix
                        // TRUE and an empty relative path.
                        if (d.Count == 4)
                        {
                            line = item + sep + d[0].Replace(sep, s) + sep + d[1].Replace(sep, s) + sep + d[2].Replace(sep, s) + sep + d[3] + sep + Paths.ProjectFile + sep + "TRUE" + sep + sep + sepHex;
                            file.WriteLine(line);
                        }
                        else if (d.Count == 7)
                        {
                            line = item + sep + d[0].Replace(sep, s) + sep + d[1].Replace(sep, s) + sep + d[2].Replace(sep, s) + sep + d[3] + sep + d[4] + sep + d[5] + sep + d[6] + sep + sepHex;
                            file.WriteLine(line);
                        }
                    }
                    file.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Some, new MessageData(string.Format(Strings.Export_Message, ex.Message), Strings.Main_ManageDBConnCommand_Label, ex));
            }
        }

        #endregion Event Handlers

        #region Dispose

        /// <summary>
        /// Disposing only sets isDisposed; the window releases nothing else here, and finalization
        /// is suppressed as in the standard dispose pattern.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool isDisposed;
        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                isDisposed = true;
            }
        }
        #endregion Dispose
    }
}
#pragma warning restore CA1416 // Validar a compatibilidade da plataforma
