/*
 * Dialog that collects a name and a target folder for a new project, and creates that folder when
 * the user confirms. The constructor builds a default folder under the user's documents and
 * appends the default project name. Afterwards, ProjName edits rewrite the last path segment
 * through ConcatenatePath, while browsing replaces Path outright. Path changes raise
 * PropertyChanged. create_Click closes with true only if the folder could be created and has no
 * subfolders.
 */
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for NewProject.xaml
    /// </summary>
    public partial class NewProject : Window, INotifyPropertyChanged
    {
        #region Fields
        private string _projName;
        private string _path;
        private bool _createSubfolder;
        #endregion
        #region Constructor
        public NewProject()
        {
            _createSubfolder = true;
            _path = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            InitializeComponent();
            //set window image
            ConfigurationHelper.SetWindowImage(this, "Suite");
            //make default path
            _path = Paths.FormPath(_path, "QUAMELIN SmartView");

            //make sure path ends with a separator
            if (_path[_path.Length - 1] != '\\')
            {
                // The trailing backslash makes ConcatenatePath keep the whole default folder.
                // C:\Docs\App\ is cut after its last backslash and the name is appended, giving
                // C:\Docs\App\<name>.
                _path += "\\";
            }
            _projName = StringTable.NewProject_NewProject;
            //concatenate default project name to path
            ConcatenatePath();
        }
        #endregion
        #region	Overrided props
        #endregion
        #region	Virtual props
        #endregion
        #region	Props
        //project name
        public string ProjName
        {
            get { return _projName; }
            set
            {
                _projName = value;
                //contatenate file name with path
                if (CreateSubfolder)
                {
                    // This runs only when CreateSubfolder is on. Otherwise a typed name leaves
                    // Path unchanged.
                    ConcatenatePath();
                }
            }
        }
        //create path from above props
        private void ConcatenatePath()
        {
            //find last \ in path
            int idx = _path.LastIndexOf('\\');
            //shorten path
            if (idx >= 0)
            {
                // Keeps everything up to and including the last backslash and drops the previous
                // name, so C:\Docs\App\Old renamed to Demo becomes C:\Docs\App\Demo. If there is
                // no backslash, the name is appended to the whole path.
                _path = _path.Substring(0, idx+1);
            }
            //append project name
            _path += _projName;
            NotifyPropertyChanged("Path");
        }

        //full path to project including file name
        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                NotifyPropertyChanged("Path");
            }
        }
        public bool CreateSubfolder
        {
            get { return _createSubfolder; }
            set { _createSubfolder = value; }
        }
        #endregion
        #region	Event handlers
        private void create_Click(object sender, RoutedEventArgs e)
        {
            string path = _path;

            try
            {
                // CreateDirectory also makes missing parent folders and succeeds if the folder
                // already exists, so an existing folder moves on to the subfolder check.
                Directory.CreateDirectory(path);
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(this, StringTable.NewProject_Create_Exception + ex.Message);
                return;
            }
            //no project files in new folder
            if (Directory.Exists(path))
            {
                //folder exist, check for already existing projects
                string[] pfiles = Directory.GetDirectories(path);
                // Only subfolders are counted. A folder that holds only files still passes, and
                // the dialog closes.
                if (pfiles == null || pfiles.Length == 0)
                {
                    //no files exist -> ok
                }
                else
                {
                    //files exist
                    CustomMessageBox.Show(this, StringTable.NewProject_Create_NotEmpty);
                    // Returning without setting DialogResult keeps the dialog open, so the user
                    // can choose another name or folder.
                    return;
                }
            }
            //close dialog
            DialogResult = true;
            this.Close();
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
        #endregion
        #region	INPC
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        private void browsebutton_Click(object sender, RoutedEventArgs e)
        {
            // If the Vista-style folder dialog is not supported, the button does nothing.
            if (Ookii.Dialogs.Wpf.VistaFolderBrowserDialog.IsVistaFolderDialogSupported)
            { 
                var dlg = new Ookii.Dialogs.Wpf.VistaFolderBrowserDialog();
                dlg.SelectedPath = Path;
                // ShowDialog returns a nullable bool, and only an explicit true takes the chosen
                // folder.
                var x = dlg.ShowDialog();
                if (x != null && x == true)
                {
                    // The chosen folder replaces Path as a whole. A later ProjName edit then swaps
                    // its last segment: picking C:\Data\Proj and typing Demo gives C:\Data\Demo.
                    Path = dlg.SelectedPath;
                }
            }
        }
    }
}
