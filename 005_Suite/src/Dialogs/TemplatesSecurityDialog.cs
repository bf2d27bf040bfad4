using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using ConfigSuite.Security;
using Editors;
using Graphics;
using Graphics.Objects.Properties;
using Kernel;
using Kernel.Helpers;
using ProjectInfo = Kernel.ProjectInfo;
using Microsoft.Win32;
using WPFHelpers.Dialogs;

namespace Suite.Dialogs
{
    /// <summary>
    ///     Interaction logic for TemplatesSecurityDialog.xaml
    /// </summary>
    public partial class TemplatesSecurityDialog : Window, IDisposable
    {
        #region Private Fields
        #region Values
        #region (bool) m_loading
        /// <summary>
        ///     The value if the user is loading something in this dialog instance.
        /// </summary>
        private bool m_loading;
        #endregion (bool) m_loading
        #region (bool) m_disposed
        /// <summary>
        ///     The value if the object was disposed by calling the <see cref="Dispose()" />-method.
        /// </summary>
        private bool m_disposed;
        #endregion (bool) m_disposed
        #region (IList&lt;IDocument>) m_documents
        /// <summary>
        ///     The list of documents that are able to have template-files.
        /// </summary>
        private IList<IDocument> m_documents;
        #endregion (IList&lt;IDocument>) m_documents
        #region (ObservableCollection&lt;TemplatesSecurityItem>) m_templatesSecurityItems
        /// <summary>
        ///     The list of <see cref="TemplatesSecurityItem" />-objects that are representing the <see cref="m_documents" />-list.
        /// </summary>
        private ObservableCollection<TemplatesSecurityItem> m_templatesSecurityItems;
        #endregion (ObservableCollection&lt;TemplatesSecurityItem>) m_templatesSecurityItems
        #endregion Values
        #endregion Private Fields
        #region Public Constructors
        #region TemplatesSecurityDialog()
        /// <summary>
        ///     CONSTRUCTOR
        ///     Initializes a new instance of <see cref="TemplatesSecurityDialog" />.
        /// </summary>
        public TemplatesSecurityDialog()
        {
            InitializeComponent();

            // Initialize the controls
            if (string.IsNullOrEmpty(ProjectInfo.LicenseInfo.LicenseSerialNumber))
                spButtons.IsEnabled = false;

            // Load the documents
            GEditor _documentEditor = new GEditor(true);
            m_documents = _documentEditor.LoadAllDocuments();
            m_templatesSecurityItems = new ObservableCollection<TemplatesSecurityItem>();
            foreach (IDocument _document in m_documents)
            {
                // Every loaded document is cast to GDocument. Only templates for which this user
                // may create licences are listed at the start.
                if (!((GDocument) _document).CanCreateLicenseTemplate())
                    continue;
                m_templatesSecurityItems.Add(new TemplatesSecurityItem(_document.Name, _document as GDocument));
            }

            // Initialize the lists
            lbTemplates.ItemsSource = m_templatesSecurityItems;
            // The templates list must be filled before this call, because Initialize compares
            // against it to avoid duplicates.
            Initialize(true);
            ManageButtons();
        }
        #endregion TemplatesSecurityDialog()
        #endregion Public Constructors
        #region Public Methods
        #region Dispose()
        /// <summary>
        ///     Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Dispose()
        #endregion Public Methods
        #region Private Methods
        #region Dispose(bool)
        /// <summary>
        ///     Disposes the object.
        /// </summary>
        /// <param name="disposing">Is the object also disposing all the sub-objects?</param>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released here. The flag only records that Dispose was called.
            if (!m_disposed)
            {
                m_disposed = true;
            }
        }
        #endregion Dispose(bool)
        #region Initialize(bool)
        /// <summary>
        ///     Loads the imported template licenses and adds the unlocked templates.
        /// </summary>
        /// <param name="firstTime">Is the method called for the first time?</param>
        private void Initialize(bool firstTime)
        {
            // Create the license file if it does not exist
            string _licensesPath = Paths.TemplateLicensesPath;
            // An empty licence file is created so that the read below does not fail on first use.
            // If it still does not exist, there is nothing to load.
            if (!File.Exists(_licensesPath))
                File.Create(_licensesPath).Close();
            if (!File.Exists(_licensesPath))
                return;

            // Read and parse all files and pass it to lbTemplatesImported
            List<GDocument> _documents = new List<GDocument>();
            using (FileStream _fileStream = File.Open(_licensesPath, FileMode.Open))
            {
                // The imported list is cleared only once the file has opened, so an open failure
                // leaves the old entries in place.
                lbTemplatesImported.Items.Clear();
                using (StreamReader _streamReader = new StreamReader(_fileStream))
                {
                    string _line;
                    while ((_line = _streamReader.ReadLine()) != null)
                    {
                        // Lines that fail to decrypt or parse are skipped silently, so one damaged
                        // line does not stop the rest of the file from loading.
                        if (!IsValidLicense(_line, out Guid _guid, out _, out _, out _) || m_documents == null)
                            continue;
                        // Several documents can share a GUID. Each match adds its own imported
                        // entry.
                        foreach (IDocument _document in m_documents)
                        {
                            GDocument _gDocument = _document as GDocument;
                            if (_gDocument == null || _gDocument.Guid != _guid)
                                continue;
                            // The entry keeps the encrypted line unchanged, because deleting it
                            // compares the file's lines against this exact text.
                            lbTemplatesImported.Items.Add(new GTemplateImported(_document.Name, _line));
                            // On the first call the list already holds every template this user
                            // may license, so only the imported list is filled. Later calls also
                            // collect templates that a newly imported licence unlocks.
                            if (!firstTime && !m_templatesSecurityItems.Any(t => t.Template == _gDocument))
                                _documents.Add(_gDocument);
                        }
                    }
                }
            }

            // Add the templates to the list
            foreach (GDocument _document in _documents)
                if (_document.CanOpenTemplate() && !m_templatesSecurityItems.Any(t => t.Template == _document))
                    m_templatesSecurityItems.Add(new TemplatesSecurityItem(_document.Name, _document));
        }
        #endregion Initialize(bool)
        #region IsValidLicense(string, out Guid, out string, out bool, out bool)
        /// <summary>
        ///     Is the given license string valid?
        /// </summary>
        /// <param name="license">The license string to check.</param>
        /// <param name="templateGuid">The GUID of the license.</param>
        /// <param name="templateName">The name of the template.</param>
        /// <param name="canEdit">Can the document be edited by the user?</param>
        /// <param name="canCreateLicense">Can the user create new licenses for the template?</param>
        /// <returns>Is the license a valid license value?</returns>
        private static bool IsValidLicense(string license, out Guid templateGuid, out string templateName, out bool canEdit, out bool canCreateLicense)
        {
            templateGuid = Guid.Empty;
            templateName = null;
            canEdit = false;
            canCreateLicense = false;
            if (string.IsNullOrWhiteSpace(license))
                return false;
            try
            {
                string _line = new Crypt().Decrypt(license);
                if (string.IsNullOrWhiteSpace(_line))
                    return false;
                string[] _lineItems = _line.Split('&');
                // The decrypted text must be "GUID&name&canEdit&canCreateLicense" with exactly
                // four fields, e.g. "<guid>&Invoice&True&False". A name that contains '&' adds a
                // field, so the licence is rejected.
                if (_lineItems.Length != 4 || !Guid.TryParse(_lineItems[0], out templateGuid) || templateGuid == Guid.Empty)
                    return false;
                if (string.IsNullOrWhiteSpace(_lineItems[1]))
                    return false;
                // bool.TryParse accepts "True" or "false" in any case, but not "1" or "yes".
                if (!bool.TryParse(_lineItems[2], out canEdit))
                    return false;
                if (!bool.TryParse(_lineItems[3], out canCreateLicense))
                    return false;
                templateName = _lineItems[1];
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion IsValidLicense(string, out Guid, out string, out bool, out bool)

        #region lbTemplates_SelectionChanged(object, SelectionChangedEventArgs)
        /// <summary>
        ///     Called if the value inside the <see cref="System.Windows.Controls.ListBox" /> of the templates have changed.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void lbTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TemplatesSecurityItem _templateSecurity = lbTemplates.SelectedItem as TemplatesSecurityItem;
            // With no selection, the checkbox and the user list keep showing the previous
            // template.
            if (_templateSecurity?.Template == null)
                return;

            // m_loading stops ckLocked_CheckedChanged from treating this display update as a user
            // change.
            m_loading = true;
            ckLocked.IsChecked = _templateSecurity.Template.Locked;
            m_loading = false;

            // Insert the users inside the list
            lbUsers.Items.Clear();
            foreach (GTemplateSecurityItem _securityItem in _templateSecurity.Template.TemplateSecurityItems)
                lbUsers.Items.Add(_securityItem);

            ManageButtons();
        }
        #endregion lbTemplates_SelectionChanged(object, SelectionChangedEventArgs)
        #region List_SelectionChanged(object, SelectionChangedEventArgs)
        /// <summary>
        ///     Called if the selection of the users or the imported templates has changed.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ManageButtons();
        }
        #endregion List_SelectionChanged(object, SelectionChangedEventArgs)
        #region ManageButtons()
        /// <summary>
        ///     Manages the buttons in relation to the current selection.
        /// </summary>
        private void ManageButtons()
        {
            // Change the enabling and disabling of the buttons
            if (lbTemplates.SelectedItem != null)
            {
                ckLocked.IsEnabled = true;
                bool? _locked = ckLocked.IsChecked;
                // ckLocked is not three-state and is only set from a bool, so IsChecked holds a
                // value here.
                if (_locked.Value)
                {
                    imgAdd.IsEnabled = true;
                    // Exporting needs a user, but adding does not. Both need the template to be
                    // locked.
                    imgDownload.IsEnabled = lbUsers.SelectedItem != null;
                    imgAdd.Opacity = 1;
                    imgDownload.Opacity = lbUsers.SelectedItem != null ? 1 : 0.4;
                }
                else
                {
                    imgAdd.IsEnabled = false;
                    imgDownload.IsEnabled = false;
                    // An opacity of 0.4 shows a disabled icon, and 1 shows an enabled one.
                    imgAdd.Opacity = 0.4;
                    imgDownload.Opacity = 0.4;
                }
            }
            else
            {
                ckLocked.IsEnabled = false;
                imgAdd.IsEnabled = false;
                imgDownload.IsEnabled = false;
                imgAdd.Opacity = 0.4;
                imgDownload.Opacity = 0.4;
            }
        }
        #endregion ManageButtons()

        #region imgAdd_PreviewMouseDown(object, MouseButtonEventArgs)
        /// <summary>
        ///     Called if the add user-icon was clicked.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void imgAdd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Take the selected template
            if (!(lbTemplates.SelectedItem is TemplatesSecurityItem _templateSecurity) || _templateSecurity.Template == null)
                return;

            // Show the add-dialog
            TemplateSecurityAdd _dialog = new TemplateSecurityAdd
            {
                Owner = this
            };
            bool? _result = _dialog.ShowDialog();
            if (!_result.HasValue || !_result.Value)
                return;
            // Users are matched by serial number, so adding an existing one updates its rights in
            // place instead of adding a second entry.
            GTemplateSecurityItem _tempSecItem =
                lbUsers.Items.Cast<GTemplateSecurityItem>().Where(tempSecItem => tempSecItem.SerialNumber.Equals(_dialog.SerialNumber)).FirstOrDefault();
            if (_tempSecItem != null)
            {
                _tempSecItem.CanEdit = _dialog.CanEdit;
                _tempSecItem.CanCreateLicense = _dialog.CanCreateLicense;
            }
            else
            {
                _tempSecItem = new GTemplateSecurityItem(_dialog.SerialNumber, _dialog.CanEdit, _dialog.CanCreateLicense);
                lbUsers.Items.Add(_tempSecItem);
                // A new entry is added to both the visible list and the template's own collection,
                // which is what gets saved.
                _templateSecurity.Template.TemplateSecurityItems.Add(_tempSecItem);
            }

            // The template is saved in both cases, so updated rights are stored too.
            _templateSecurity.Template.Save();
        }
        #endregion imgAdd_PreviewMouseDown(object, MouseButtonEventArgs)
        #region imgDownload_PreviewMouseDown(object, MouseButtonEventArgs)
        /// <summary>
        ///     Called if the export user-icon was clicked.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void imgDownload_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Take the selected item to export
            TemplatesSecurityItem _templateSecurity = lbTemplates.SelectedItem as TemplatesSecurityItem;
            if (_templateSecurity == null)
                return;
            if (_templateSecurity.Template == null)
                return;
            if (lbUsers.SelectedItem == null)
                return;

            SaveFileDialog _dialog = new SaveFileDialog
            {
                Filter = "License|*.lic;",
                InitialDirectory = Paths.TemplatesPath,
                FileName = "TemplateLicense"
            };
            bool? _result = _dialog.ShowDialog();
            if (!_result.HasValue || !_result.Value)
                return;
            try
            {
                // Adjust the GUID if not exist
                if (_templateSecurity.Template.Guid == Guid.Empty)
                {
                    _templateSecurity.Template.Guid = Guid.NewGuid();
                    _templateSecurity.Template.Save();
                }

                if (lbUsers.SelectedItem is GTemplateSecurityItem _securityItem)
                {
                    Guid _definedGuid = _templateSecurity.Template.Guid;
                    // The GUID is placed in front of the item's licence format. The result must
                    // split on '&' into the four fields that IsValidLicense expects, or the
                    // exported file cannot be imported.
                    string _license = _definedGuid.ToString() + _securityItem.GetLicenseFormat();
                    _license = new Crypt().Encrypt(_license);
                    using (StreamWriter _writer = File.CreateText(_dialog.FileName))
                    {
                        _writer.WriteLine(_license);
                    }
                }

                CustomMessageBox.Show(StringTable.TemplateSecurity_Export_Successfully,
                                      StringTable.Information,
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Information);
            }
            catch (Exception _e)
            {
                CustomMessageBox.Show(string.Format(StringTable.TemplateSecurity_Export_Error, _e.Message),
                                      StringTable.Error,
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Error);
            }
        }
        #endregion imgDownload_PreviewMouseDown(object, MouseButtonEventArgs)

        #region ckLocked_CheckedChanged(object, RoutedEventArgs)
        /// <summary>
        ///     Called if the <see cref="CheckBox" /> check state has changed.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void ckLocked_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!(lbTemplates.SelectedItem is TemplatesSecurityItem _templateSecurity) || _templateSecurity.Template == null)
                return;

            // Check if the locked state may be stored to the selected entry
            bool _checkLocked = false;
            // Setting the checkbox while a template is being shown must not be saved back to the
            // template.
            if (!m_loading)
            {
                // When locking, the template is saved if its state changes or if another serial
                // number owns it, which moves ownership to this serial. When unlocking, only the
                // owning serial number may save the change.
                if (ckLocked.IsChecked.Value)
                    _checkLocked = _templateSecurity.Template.Locked != ckLocked.IsChecked.Value ||
                                   _templateSecurity.Template.SerialNumber != ProjectInfo.LicenseInfo.LicenseSerialNumber;
                else
                    _checkLocked = _templateSecurity.Template.SerialNumber == ProjectInfo.LicenseInfo.LicenseSerialNumber;
            }

            if (_checkLocked)
            {
                _templateSecurity.Template.Locked = ckLocked.IsChecked.Value;
                if (_templateSecurity.Template.Locked)
                    _templateSecurity.Template.SerialNumber = ProjectInfo.LicenseInfo.LicenseSerialNumber;
                _templateSecurity.Template.Save();
            }

            ManageButtons();
        }
        #endregion ckLocked_CheckedChanged(object, RoutedEventArgs)

        #region imgImportTemplate_PreviewMouseDown(object, MouseButtonEventArgs)
        /// <summary>
        ///     Called if the user wants to import an user-file.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void imgImportTemplate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Open a new file dialog and configure it
            OpenFileDialog _dialog = new OpenFileDialog
            {
                Filter = "License|*.lic;",
                InitialDirectory = Paths.TemplatesPath,
                FileName = "TemplateLicense.lic"
            };
            bool? _result = _dialog.ShowDialog();
            if (!_result.HasValue || !_result.Value)
                return;
            try
            {
                if (File.Exists(_dialog.FileName))
                {
                    string[] _lines = File.ReadAllLines(_dialog.FileName);
                    // Only a file holding exactly one line is accepted. A multi-line file is
                    // reported as invalid.
                    if (_lines.Length == 1 && IsValidLicense(_lines[0], out Guid _guid, out string _tempName, out bool _tempCanEdit, out bool _tempCanCreateLicense))
                    {
                        // Create or add to file
                        string _fileName = Paths.TemplateLicensesPath;
                        if (!File.Exists(_fileName))
                            File.Create(_fileName).Close();
                        // The line is appended without a duplicate check, so importing the same
                        // licence twice gives two lines and two entries.
                        using (StreamWriter _streamWriter = File.AppendText(_fileName))
                        {
                            _streamWriter.WriteLine(_lines[0]);
                        }

                        // This rebuilds the imported list from the file and adds any templates the
                        // new licence unlocks.
                        Initialize(false);
                    }
                    else
                    {
                        // License invalid
                        string _message = StringTable.ResourceManager.GetString("TemplateSecurity_InvalidLicense") ??
                            StringTable.License_WrongLicense;
                        CustomMessageBox.Show(_message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                CustomMessageBox.Show(StringTable.TemplateSecurity_Import_Successfully,
                                      StringTable.Information,
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Information);
            }
            catch (Exception _exc)
            {
                CustomMessageBox.Show(string.Format(StringTable.TemplateSecurity_Import_Error, _exc.Message),
                                      StringTable.Error,
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Error);
            }
        }
        #endregion imgImportTemplate_PreviewMouseDown(object, MouseButtonEventArgs)

        #region btnDelete_Click(object, RoutedEventArgs)
        /// <summary>
        ///     Called if the user wants to delete an imported template license.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // Ask if the user really wants to delete the license
            if (CustomMessageBox.Show(StringTable.TemplateSecurity_SureDelete, StringTable.Question,
                                      MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;
            // The delete button sits in each row's template, and its Tag is bound to that row's
            // imported entry.
            if (!(sender is Button _button))
                return;
            GTemplateImported _templateImported = _button.Tag as GTemplateImported;
            if (_templateImported == null)
                return;
            try
            {
                var _licenseTemplatePath = Paths.TemplateLicensesPath;
                var _tempFile = System.IO.Path.GetTempFileName();
                // Every line equal to this entry's text is dropped, so a licence imported twice
                // loses all of its copies.
                var _linesToKeep =
                    File.ReadLines(_licenseTemplatePath).Where(l => l != _templateImported.Information);

                // File.ReadLines is lazy. The licence file is read while the temporary file is
                // written, so the delete and move must come after this call.
                File.WriteAllLines(_tempFile, _linesToKeep);
                File.Delete(_licenseTemplatePath);
                File.Move(_tempFile, _licenseTemplatePath);

                lbTemplatesImported.Items.Remove(_templateImported);
            }
            catch
            {
                // Ignore
            }
        }
        #endregion btnDelete_Click(object, RoutedEventArgs)

        #region btnOk_Click(object, RoutedEventArgs)
        /// <summary>
        ///     Called if the OK-button was pressed.
        /// </summary>
        /// <param name="sender">The object that requests the event.</param>
        /// <param name="e">The arguments from the event.</param>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult to true makes ShowDialog return true. Changes were already
            // saved as they were made.
            DialogResult = true;
            Close();
        }
        #endregion btnOk_Click(object, RoutedEventArgs)
        #endregion Private Methods
    }
}
