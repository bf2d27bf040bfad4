using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel.Helpers;
using ConfigSuite.Security;
using Suite.Controls;

// The dialogs and helpers that Main opens and that no file declared, written in their plainest working form from Main's
// calls (Main.HighlightAndWatch.cs, Main.Constructor.cs, Main.InitializeProject.cs, Main.SettingsDialogs.cs, Main.SettingsBindings.cs, SuiteMainWindow.xaml.cs): a code-built
// window each, with the members the calls name. DemoDownloader and LicenseRegister.MainWindow are stand-ins for the
// maker's download and registration services: they download and register nothing.
namespace Suite
{
    /// <summary>A code-built dialog: a content above an OK and a Cancel button; OK runs Accept and closes with true.</summary>
    public class ShellDialog : Window, IDisposable
    {
        protected readonly StackPanel Body = new StackPanel { Margin = new Thickness(10) };

        public ShellDialog(string title)
        {
            Title = title;
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            Button ok = new Button { Content = "OK", IsDefault = true, MinWidth = 75, Margin = new Thickness(4) };
            ok.Click += (s, e) => { if (Accept()) DialogResult = true; };
            buttons.Children.Add(ok);
            buttons.Children.Add(new Button { Content = StringTable.Cancel, IsCancel = true, MinWidth = 75, Margin = new Thickness(4) });
            DockPanel root = new DockPanel();
            DockPanel.SetDock(buttons, Dock.Bottom);
            root.Children.Add(buttons);
            root.Children.Add(Body);
            Content = root;
        }

        /// <summary>Keeps what the dialog edits; false keeps it open.</summary>
        protected virtual bool Accept() { return true; }

        protected TextBox AddField(string label, string value)
        {
            Body.Children.Add(new TextBlock { Text = label });
            TextBox box = new TextBox { Text = value ?? "", MinWidth = 300, Margin = new Thickness(0, 2, 0, 8) };
            Body.Children.Add(box);
            return box;
        }

        public void Dispose() { }
    }

    /// <summary>
    /// The project's users (ProjectSettingsHandler.Users): a user is added (name, login, password, profile) or removed
    /// through SecurityHandler, which saves the settings, or given the chosen profile.
    /// </summary>
    public class UsersList : ShellDialog
    {
        private readonly ListBox users = new ListBox { MinWidth = 300, MinHeight = 150, DisplayMemberPath = "Name" };
        private readonly TextBox name, login;
        private readonly PasswordBox password = new PasswordBox { Margin = new Thickness(0, 2, 0, 8) };
        private readonly ComboBox profile = new ComboBox { Margin = new Thickness(0, 2, 0, 8), DisplayMemberPath = "Name" };

        public UsersList() : base("Users")
        {
            Body.Children.Add(users);
            name = AddField("Name", "");
            login = AddField("Login", "");
            Body.Children.Add(new TextBlock { Text = "Password" });
            Body.Children.Add(password);
            Body.Children.Add(new TextBlock { Text = "Profile" });
            Body.Children.Add(profile);
            profile.ItemsSource = ProjectSettingsHandler.UserProfiles;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal };
            AddButton(buttons, "Add", () => Kernel.Security.SecurityHandler.addUser(name.Text, login.Text, password.Password, (profile.SelectedItem as Profile)?.Name));
            AddButton(buttons, "Remove", () => users.SelectedItem is User user && Kernel.Security.SecurityHandler.removeUser(user.Name));
            AddButton(buttons, "Change profile", () => users.SelectedItem is User user && profile.SelectedItem is Profile chosen
                && Kernel.Security.SecurityHandler.ChangeUserProfile(user.Name, chosen.Name));
            Body.Children.Add(buttons);
            users.SelectionChanged += (s, e) => profile.SelectedItem = (users.SelectedItem as User)?.UserProfile;
            users.ItemsSource = ProjectSettingsHandler.Users;
        }

        /// <summary>A button that runs the change, saves the settings and lists the users anew; a refused change is told.</summary>
        private void AddButton(Panel panel, string text, Func<bool> change)
        {
            Button button = new Button { Content = text, MinWidth = 75, Margin = new Thickness(0, 0, 4, 8) };
            button.Click += (s, e) =>
            {
                if (!change())
                {
                    MessageBox.Show(this, StringTable.Error, text, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
                ProjectSettingsHandler.saveProjectSettings();
                users.ItemsSource = ProjectSettingsHandler.Users;
            };
            panel.Children.Add(button);
        }
    }

    /// <summary>
    /// The project's profiles and their rights: copies edited in a grid (a new row is a new profile), kept on OK
    /// (ProjectSettings.AddNewProfile for the new ones) and saved. The dialog renames no user: InitialUserNewName stays empty.
    /// </summary>
    public class UserProfile : ShellDialog
    {
        private readonly List<Profile> profiles = ProjectSettingsHandler.CopyProfiles;

        public UserProfile() : base("Profiles")
        {
            Body.Children.Add(new DataGrid { ItemsSource = profiles, MinWidth = 500, MinHeight = 200, CanUserAddRows = true, CanUserDeleteRows = false });
        }

        public string InitialUserNewName { get; private set; }

        protected override bool Accept()
        {
            foreach (Profile edited in profiles.Where(p => !string.IsNullOrEmpty(p.Name)))
            {
                Profile stored = ProjectSettingsHandler.UserProfiles.FirstOrDefault(p => p.Id == edited.Id);
                if (stored != null)
                    stored.copyData(edited);
                else
                    ProjectSettingsHandler.CurrentProjectSetting.AddNewProfile(edited);
            }
            ProjectSettingsHandler.saveProjectSettings();
            return true;
        }
    }

    /// <summary>
    /// Saves the documents that took the new engineering password (their open views through MenuCommand "Save", the
    /// others directly) and closes.
    /// </summary>
    public class ApplyingEngineeringPassword : Window
    {
        public ApplyingEngineeringPassword(List<IDocument> documents, List<IView> views)
        {
            Title = StringTable.Password;
            Width = 300;
            Height = 80;
            Content = new ProgressBar { IsIndeterminate = true, Margin = new Thickness(10) };
            Loaded += (s, e) =>
            {
                foreach (IView view in views)
                    view.MenuCommand("Save");
                foreach (IDocument document in documents.Where(d => !views.Any(v => v.Document == d)))
                    document.Save();
                Close();
            };
        }
    }

    /// <summary>
    /// The references of the project's scripts (ProjectSettingsHandler.ScriptReferences: the DLL's path → the alias the
    /// scripts give its namespace, "" for none): one a line, "path" or "alias = path".
    /// </summary>
    public class AddRefScriptDlg : ShellDialog
    {
        private readonly TextBox refs;

        public AddRefScriptDlg() : base("Script references")
        {
            refs = AddField("Script references (one a line: path, or alias = path)", string.Join(Environment.NewLine,
                (ProjectSettingsHandler.ScriptReferences ?? new Dictionary<string, string>()).Select(r => string.IsNullOrEmpty(r.Value) ? r.Key : r.Value + " = " + r.Key)));
            refs.AcceptsReturn = true;
            refs.MinHeight = 150;
        }

        public Dictionary<string, string> AddedRefs { get; private set; }

        protected override bool Accept()
        {
            AddedRefs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in refs.Text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = line.IndexOf('=');
                string path = line.Substring(equals + 1).Trim();
                if (path.Length > 0)
                    AddedRefs[path] = equals < 0 ? "" : line.Substring(0, equals).Trim();
            }
            return true;
        }
    }

    /// <summary>
    /// Stand-in for the demo project's download: the demo comes from the maker's server, which the code does not
    /// name, so nothing is downloaded; the progress shows nothing and the demo folder is only created. It is no window:
    /// the studio gives it its owner before the main window is shown.
    /// </summary>
    public class DemoDownloader
    {
        public Window Owner { get; set; }

        public string DemoDirectory { get; set; }

        public string ProjectDirectory { get; set; }

        public void ShowDownloadProgress() { }

        public void DownloadAndExtractDemo()
        {
            if (!string.IsNullOrEmpty(DemoDirectory))
                System.IO.Directory.CreateDirectory(DemoDirectory);
        }
    }

    /// <summary>The window shown while the documents of a project load (Main.HighlightAndWatch.cs repaints and closes it).</summary>
    public class LoadingView : Window
    {
        public void Refresh()
        {
            UIExtensions.Refresh(this);
        }
    }

    /// <summary>The loading window in use, if any (Main.HighlightAndWatch.cs reads it before looking among Main's own windows).</summary>
    public static class OutputHandler
    {
        public static LoadingView LoadingView { get; set; }
    }

    /// <summary>
    /// The migration of a project made by an older version: the project's settings take the current version (and are
    /// saved) so that the version checks of the next opening pass.
    /// </summary>
    public class Migrator
    {
        private readonly SuiteSplashScreen splash;

        public Migrator(SuiteSplashScreen splash)
        {
            this.splash = splash;
        }

        public void CheckVersions()
        {
            if (ProjectSettingsHandler.CurrentProjectSetting == null || string.IsNullOrEmpty(ProjectSettingsHandler.JalleTixVersion))
                return;
            if (ConfigSuite.Configuration.Version.CompareProjectVersion(ConfigSuite.Configuration.Version.treatBetaVersion(ProjectSettingsHandler.JalleTixVersion)) > 0)
            {
                ProjectSettingsHandler.CurrentProjectSetting.UpdateVersion(ConfigSuite.Configuration.Version.JalleTixVersion);
                ProjectSettingsHandler.saveProjectSettings();
            }
        }
    }
}

namespace Suite.Dialogs
{
    /// <summary>The date format of the project (ProjectSettingsHandler.DateFormat).</summary>
    public class DateTimeSettings : ShellDialog
    {
        private readonly TextBox date;

        public DateTimeSettings() : base("Date format")
        {
            date = AddField("Date format", ProjectSettingsHandler.DateFormat);
        }

        protected override bool Accept()
        {
            ProjectSettingsHandler.DateFormat = date.Text;
            ProjectSettingsHandler.saveProjectSettings();
            return true;
        }
    }

    /// <summary>The folder the web pages of the project are published to (ProjectSettingsHandler.DefaultWebFolder).</summary>
    public class WebPath : ShellDialog
    {
        private readonly TextBox path;

        public WebPath() : base("Web folder")
        {
            path = AddField("Web folder", "");
        }

        public string CompleteFileName
        {
            get { return path.Text; }
            set { path.Text = value; }
        }

        protected override bool Accept()
        {
            ProjectSettingsHandler.DefaultWebFolder = CompleteFileName;
            return true;
        }
    }
}

namespace LicenseRegister
{
    /// <summary>
    /// Stand-in for the licence registration program's window: registering goes to the maker's licence service,
    /// which is not here, so the window only says so and registers nothing (no licence check is passed).
    /// </summary>
    public class MainWindow : Window
    {
        public MainWindow()
        {
            Title = "License";
            SizeToContent = SizeToContent.WidthAndHeight;
            Content = new TextBlock { Text = "Registration is not available in this build.", Margin = new Thickness(20) };
        }
    }
}

namespace Suite.Dialogs
{
    /// <summary>
    /// The engineering access password: a new one for the project (ProjectSettingsHandler.EngineeringAccessPassword), or
    /// with isLogin the one a document is protected with (GetPasswordHash); either in the form the project keeps it in.
    /// </summary>
    public class AccessEngineeringConfigDlg : ShellDialog
    {
        private readonly PasswordBox password = new PasswordBox { MinWidth = 300 };
        private readonly bool isLogin;

        public AccessEngineeringConfigDlg(bool isLogin) : base(StringTable.Password)
        {
            this.isLogin = isLogin;
            Body.Children.Add(password);
        }

        public string GetPasswordHash()
        {
            return PermissionConfig._crypt.Encrypt(password.Password);
        }

        protected override bool Accept()
        {
            if (!isLogin)
            {
                ProjectSettingsHandler.EngineeringAccessPassword = PermissionConfig._crypt.Encrypt("ADISRASV" + password.Password);
                // A password turns the engineering access on; an empty one turns it off.
                ProjectSettingsHandler.HasEngineeringAccess = password.Password.Length > 0;
            }
            return true;
        }
    }
}
