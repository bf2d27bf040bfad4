/*
 * Lets the user choose the splash image shown at runtime and writes the chosen file name into the
 * project settings. Browsing copies the picked file into the images folder and keeps only its bare
 * file name in CompleteFileName, which the UI can observe through PropertyChanged. The default
 * button sets both CompleteFileName and SelectedImage to the built-in default name. Each confirm
 * handler writes the setting, records the outcome in the local result flag and closes the window.
 * A second click target opens the folder that holds the current file.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.ProjectSettings;
using WPFHelpers;
using Kernel.Helpers;
using System.Diagnostics;
using System.ComponentModel;

namespace Suite.Dialogs
{
    public partial class RuntimeSplashImage : Window, INotifyPropertyChanged, IDisposable
    {

        /// <summary>
        /// Set only by the default button, so Ok_Click writes a value only after that button was
        /// used.
        /// </summary>
        private string _selectedImage;
        private string _fileName;
        /// <summary>
        /// Holds a bare file name rather than a full path once a file is browsed, and is resolved
        /// against Paths.ImagesPath when the folder is opened.
        /// </summary>
        private string _completeFileName;
        private bool _dialogResult;
        private bool _disposed;

        private string SelectedImage
        {
            get { return _selectedImage; }
            set { _selectedImage = value; }
        }

        public string CompleteFileName
        {
            get { return _completeFileName; }
            set
            {
                _completeFileName = value;
                SetChanged("CompleteFileName");
            }
        }

        public RuntimeSplashImage()
        {
            // Falls back to the default name when the stored setting is null or empty.
            _fileName = string.IsNullOrEmpty(ProjectSettingsHandler.RuntimeSplashImage) ? "QuamelinLogoSplash.png" : ProjectSettingsHandler.RuntimeSplashImage;

            _completeFileName = "";
            InitializeComponent();
            // With this empty handler attached, PropertyChanged is not null after construction, so
            // SetChanged always raises the event.
            PropertyChanged += OnPropertyChanged;
            ConfigurationHelper.SetWindowImage(this, this.GetType().Assembly.GetName().Name);
        }

        private void OnPropertyChanged(object obj, PropertyChangedEventArgs args)
        {
        }

        /// <summary>
        /// Declares a new bool property under the name Window already uses, and returns only the
        /// local flag, which is true only when the setting was written.
        /// </summary>
        public bool DialogResult
        {
            get { return _dialogResult; }
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(SelectedImage))
            {
                // With nothing selected, the settings are left unchanged and the result is false.
                _dialogResult = false;
                Close();
                return;
            }

            try
            {
                ProjectSettingsHandler.RuntimeSplashImage = SelectedImage;
                _dialogResult = true;
                Close();
            }
            catch
            {
                _dialogResult = false;
                Close();
            }
        }

        private void Btn_Click(object sender, RoutedEventArgs e)
        {
            // Reports false when the browsed name already matches the setting, so an unchanged
            // choice is not counted as a change.
            if (ProjectSettingsHandler.RuntimeSplashImage == _completeFileName)
            {
                _dialogResult = false;
                Close();
                return;
            }

            ProjectSettingsHandler.RuntimeSplashImage = _completeFileName;
            _dialogResult = true;
            Close();
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        public void SetChanged(string property)
        {
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs(property));
        }

        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {

            // The flag makes repeated Dispose calls do nothing after the first.
            if (_disposed)
                return;

            if (disposing)
            {
                _fileName = null;
                _completeFileName = null;
            }
            _disposed = true;
        }

        #endregion //IDisposable Implementation

        #region Cursor

        private void TextBlock_MouseLeftButtonDown_1(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

            // The ?? "" passes a non-null path to File.Exists, so an absolute stored path opens
            // the dialog in that file's folder, and otherwise a name found under the images folder
            // opens the dialog there.
            if (File.Exists(ProjectSettingsHandler.RuntimeSplashImage ?? ""))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(ProjectSettingsHandler.RuntimeSplashImage);
            }
            else if (File.Exists(Paths.ImagesPath + ProjectSettingsHandler.RuntimeSplashImage))
            {
                dialog.InitialDirectory = Paths.ImagesPath;
            }

            if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            try
            {
                // Paths.ImagesPath is joined by plain concatenation, so no separator is added
                // between folder and name.
                string destination = Paths.ImagesPath + Path.GetFileName(dialog.FileName);

                // Slashes are normalised and case is ignored so that picking the file already in
                // the images folder does not delete it. For example, picking C:\pics\a.png while
                // the images folder already holds a.png deletes the old copy, and the copy step
                // below replaces it.
                if (File.Exists(destination) && !string.Equals(destination, dialog.FileName.Replace("/", "\\"), StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(destination);
                }

                if (!File.Exists(destination))
                {
                    File.Copy(dialog.FileName, destination);
                }
            }
            catch
            {
                // A failed delete or copy leaves CompleteFileName unchanged.
                return;
            }

            // Only the bare name is kept, since the file now lives in the images folder.
            CompleteFileName = Path.GetFileName(dialog.FileName);
        }

        private void Rect_MouseEnter(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }

        private void Rect_MouseLeave(object sender, MouseEventArgs e)
        {
            this.Cursor = Cursors.Arrow;
        }

        private void Btn_Click_1(object sender, RoutedEventArgs e)
        {
            // The default file name is stored when OK is clicked.
            try
            {
                SelectedImage = "QuamelinLogoSplash.png";
            }
            catch { }

            // Assigning through the property raises PropertyChanged.
            CompleteFileName = "QuamelinLogoSplash.png";
        }

        private void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            if (string.IsNullOrEmpty(CompleteFileName))
            {
                return;
            }

            string directoryName = null;

            // Handles a full path first, and otherwise a name relative to the images folder; if
            // neither file exists, nothing opens.
            if (File.Exists(CompleteFileName))
            {
                directoryName = Path.GetDirectoryName(CompleteFileName);
            }
            else if (File.Exists(Paths.ImagesPath + CompleteFileName))
            {
                directoryName = Paths.ImagesPath;
            }

            if (directoryName != null)
            {
                Process.Start("explorer.exe", directoryName);
            }
        }
        #endregion //Cursor

        
    }
}
