/*
 * Collects a new project's name and target folder, exposing both as bindable properties that raise
 * PropertyChanged for "Path". The path is kept as a base folder ending in a backslash followed by
 * the project name, starting under a fixed subfolder of My Documents. While CreateSubfolder is
 * set, each ProjName change replaces the path's last segment. OK creates the folder if needed and
 * refuses one that already holds subdirectories; the browse button can replace the whole path.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.IO;
using Ookii.Dialogs.Wpf;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;
using Kernel.Helpers;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for NewProject.xaml
    /// </summary>
    public partial class NewProject : Window, INotifyPropertyChanged
    {
        #region Campos

        string innerProjName;
        string innerPath;
        bool createSubfolder;
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Campos
        public NewProject()
        {
            string p = string.Empty;
            p = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            innerPath = Paths.FormPath(p, "QUAMELIN SmartView");
            // Guarantees a trailing backslash so the first UpdatePath cut keeps the whole base
            // folder and only appends the name.
            if (innerPath[innerPath.Length - 1] != '\\')
            {
                innerPath += "\\";
            }
            createSubfolder = true;
            innerProjName = StringTable.NewProject_NewProject;
            // Runs before InitializeComponent, so the initial notification has no bindings
            // listening yet; the bindings later read Path directly.
            UpdatePath();
            InitializeComponent();
            WPFHelpers.ConfigurationHelper.SetWindowImage(this, "Suite");
        }
        public string ProjName
        {
            get => innerProjName;
            set
            {
                innerProjName = value;
                if (CreateSubfolder)
                {
                    UpdatePath();
                }
            }
        }
        /// <summary>
        /// Cuts the path after its last backslash and appends the name; e.g. "C:\Docs\X\New" with
        /// name "Proj2" becomes "C:\Docs\X\Proj2".
        /// </summary>
        private void UpdatePath()
        {
            int i = innerPath.LastIndexOf('\\');
            if (i >= 0)
            {
                innerPath = innerPath.Substring(0, i + 1);
            }
            innerPath += innerProjName;
            OnPropertyChanged("Path");
        }
        public string Path
        {
            get => innerPath;
            set
            {
                innerPath = value;
                OnPropertyChanged("Path");
            }
        }
        public bool CreateSubfolder
        {
            get => createSubfolder;
            set
            {
                createSubfolder = value;
            }
        }
        private void buttonOk_Click(object sender, RoutedEventArgs e)
        {
            string path = innerPath;
            // A creation failure shows the exception message and leaves the dialog open.
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Show(this, StringTable.NewProject_Create_Exception + ex.Message);
                    return;
                }
            }
            // Only subdirectories block the choice; files already in the folder are accepted.
            string[] ds = Directory.GetDirectories(path);
            if (ds != null && ds.Length > 0)
            {
                CustomMessageBox.Show(this, StringTable.NewProject_Create_NotEmpty);
                return;
            }
            DialogResult = true;
            Close();
        }
        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
        protected void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        private void BrowseFolder_Click(object sender, RoutedEventArgs e)
            {
            // Without the Vista folder dialog, the browse button does nothing.
            if (!VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            {
                return;
            }

            VistaFolderBrowserDialog folderDlg = new VistaFolderBrowserDialog()
            {
                SelectedPath = Path,
            };
              bool?  result = folderDlg.ShowDialog();
            if (result is not null && result == true)
            {
                // Replaces the whole path, including any project-name segment.
                Path = folderDlg.SelectedPath;
            }
        }
    }
}
