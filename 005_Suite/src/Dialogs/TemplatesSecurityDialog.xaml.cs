/*
 * Lists the templates that the current license may secure and lets the user lock a template to the
 * license serial number. It also lets the user grant per-user rights by serial number, export an
 * encrypted license line for one user, and import or delete such lines in a local licenses file.
 * The constructor loads every document once and fills the templates list from it.
 * UpdateLocalTemplatesListBox then decrypts each line of the licenses file and matches its first
 * '&'-separated field against document Guids. Changes to lock state and user rights are saved to
 * the template as soon as they are made. UpdateValues recomputes which controls are usable after
 * every selection or lock change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using Editors;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using Kernel;
using Graphics.Objects.Properties;
using System.IO;
using Graphics;
using ConfigSuite.Security;
using Microsoft.Win32;

namespace Suite.Dialogs
{
    /// <summary>
    /// Interaction logic for TemplatesSecurityDialog.xaml
    /// </summary>
    public partial class TemplatesSecurityDialog : Window, IDisposable
    {
        #region >--------------------------------------------------------> Members

        /// <summary>
        /// Loaded once in the constructor; both the templates list and the matching of license
        /// lines in UpdateLocalTemplatesListBox read from it.
        /// </summary>
        IList<IDocument> documents = null;
        /// <summary>
        /// Bound to lbTemplates; it starts with the licensable documents and can grow after an
        /// import.
        /// </summary>
        ObservableCollection<TemplatesSecurityItem> collectionTemplatesSecurityDialog = null;
        /// <summary>
        /// True only while LbTemplates_SelectionChanged copies a template's Locked value into the
        /// checkbox, so ckLocked_Checked does not treat that copy as a user change and save it.
        /// </summary>
        bool lockedFlag = false;

        #endregion
        #region >> Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TemplatesSecurityDialog()
        {
            InitializeComponent();

            // Without a license serial number the button panel is disabled, since locking a
            // template stamps this serial onto it.
            if (string.IsNullOrEmpty(ProjectInfo.LicenseInfo.LicenseSerialNumber))
                spButtons.IsEnabled = false;

            GEditor editor = new GEditor(true);
            documents = editor.LoadAllDocuments();

            collectionTemplatesSecurityDialog = new ObservableCollection<TemplatesSecurityItem>();

            foreach (IDocument doc in documents)
            {
                // The direct cast assumes each loaded document is a GDocument; only those for
                // which CanCreateLicenseTemplate returns true are offered at first.
                if (((GDocument)doc).CanCreateLicenseTemplate())
                {
                    collectionTemplatesSecurityDialog.Add(new TemplatesSecurityItem(doc.Name, doc as GDocument));
                }
            }

            lbTemplates.ItemsSource = collectionTemplatesSecurityDialog;

            // Passing true only fills the imported-licenses list; no templates are added to the
            // main list on this first pass.
            UpdateLocalTemplatesListBox(true);
            // Nothing is selected yet, so this disables the lock checkbox and both image buttons.
            UpdateValues();
        }

        #endregion
        #region >> Private Methods

        /// <summary>
        /// Marks the dialog as disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose only records the flag; repeated calls return early.
            if (disposed)
                return;

            disposed = true;
        }

        /// <summary>
        /// Updates the all document templates imported of the local directory.
        /// </summary>
        private void UpdateLocalTemplatesListBox(bool emptyList)
        {
            // The licenses file is created empty if missing, so the open below cannot fail for
            // lack of the file.
            string fileLicenses = Kernel.Helpers.Paths.TemplateLicensesPath;
            if (!File.Exists(fileLicenses))
                File.Create(fileLicenses).Close();

            if (File.Exists(fileLicenses))
            {
                // Documents named by license lines but not yet in the main list; they are gathered
                // while reading and added only after the file is closed.
                List<GDocument> templatesNotFound = new List<GDocument>();

                using (var fs = File.Open(fileLicenses, FileMode.Open))
                {
                    // The imported list is rebuilt from scratch on each call.
                    lbTemplatesImported.Items.Clear();

                    using (StreamReader reader = new StreamReader(fs))
                    {
                        string line = reader.ReadLine();
                        while (line != null)
                        {
                            // Each line is decrypted on its own; a line whose decryption or
                            // matching throws is skipped by the empty catch and reading goes on
                            // with the next line.
                            Crypt c = new Crypt();
                            try
                            {
                                string str = c.Decrypt(line);
                                // Lines without '&' are ignored; for decrypted text of the form
                                // X&Y, data[0] is X and must equal a document's Guid.ToString() to
                                // match.
                                if (str.Contains("&"))
                                {
                                    string[] data = str.Split('&');
                                    if (data.Length > 0)
                                    {
                                        if (documents != null)
                                        {
                                            foreach (IDocument d in documents)
                                            {
                                                GDocument dAux = d as GDocument;
                                                if (dAux != null)
                                                {
                                                    if (dAux.Guid.ToString() == data[0])
                                                    {
                                                        // The encrypted line is stored unchanged, because
                                                        // deletion later removes file lines by exact text
                                                        // comparison with it.
                                                        GTemplateImported tempImported = new GTemplateImported(d.Name, line);
                                                        lbTemplatesImported.Items.Add(tempImported);

                                                        // Only an import call (emptyList false) collects
                                                        // matched documents for the main list.
                                                        if (!emptyList)
                                                        {
                                                            // Items are compared by reference to the GDocument,
                                                            // so a document already listed is not collected
                                                            // again.
                                                            if (collectionTemplatesSecurityDialog.FirstOrDefault(t => t.Template == dAux) == null)
                                                            {
                                                                templatesNotFound.Add(dAux);
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            catch
                            {
                            }

                            line = reader.ReadLine();
                        }
                    }
                }

                foreach (var template in templatesNotFound)
                {
                    // A matched document joins the main list only if CanOpenTemplate allows it;
                    // the second lookup matters because several license lines can name the same
                    // document.
                    if (template.CanOpenTemplate())
                    {
                        if (collectionTemplatesSecurityDialog.FirstOrDefault(t => t.Template == template) == null)
                        {
                            collectionTemplatesSecurityDialog.Add(new TemplatesSecurityItem(template.Name, template));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Gets called when the selection of the templates list box is changed.
        /// </summary>
        private void LbTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TemplatesSecurityItem ti = lbTemplates.SelectedItem as TemplatesSecurityItem;
            if (ti != null)
            {
                if (ti.Template != null)
                {
                    // The flag brackets the assignment so that ckLocked_Checked, if raised by it,
                    // skips saving.
                    lockedFlag = true;
                    ckLocked.IsChecked = ti.Template.Locked;
                    lockedFlag = false;

                    // The user list mirrors the selected template's TemplateSecurityItems and is
                    // refilled on each selection.
                    lbUsers.Items.Clear();

                    foreach (var secUser in ti.Template.TemplateSecurityItems)
                    {
                        lbUsers.Items.Add(secUser);
                    }

                    UpdateValues();
                }
            }
        }

        /// <summary>
        /// Updates some values in the dialog based on the current settings.
        /// </summary>
        private void UpdateValues()
        {
            // The lock checkbox needs a selected template, adding users also needs the template
            // locked, and downloading further needs a selected user; disabled images are drawn at
            // 0.4 opacity.
            if (lbTemplates.SelectedItem != null)
            {
                ckLocked.IsEnabled = true;

                if (ckLocked.IsChecked.Value)
                {
                    imgAdd.IsEnabled = true;
                    imgDownload.IsEnabled = lbUsers.SelectedItem != null;

                    imgAdd.Opacity = 1;
                    imgDownload.Opacity = lbUsers.SelectedItem != null ? 1 : 0.4;
                }
                else
                {
                    imgAdd.IsEnabled = false;
                    imgDownload.IsEnabled = false;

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

        /// <summary>
        /// Creates a new security item user.
        /// </summary>
        private void imgAdd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TemplatesSecurityItem ti = lbTemplates.SelectedItem as TemplatesSecurityItem;
            if (ti != null)
            {
                if (ti.Template != null)
                {
                    TemplateSecurityAdd ts = new TemplateSecurityAdd();
                    ts.Owner = this;
                    if (ts.ShowDialog() == true)
                    {
                        // Looks for an existing entry with the same serial number in lbUsers,
                        // which mirrors the template's TemplateSecurityItems.
                        GTemplateSecurityItem gtempSec = (from tempSecItem in lbUsers.Items.Cast<GTemplateSecurityItem>()
                                                          where tempSecItem.SerialNumber.Equals(ts.SerialNumber) select tempSecItem ).FirstOrDefault();
                        // A new serial number is added to both lbUsers and the template so the two
                        // stay in step; a known one has its rights overwritten in place.
                        if (gtempSec == null)
                        {
                            gtempSec = new GTemplateSecurityItem(ts.SerialNumber, ts.CanEdit, ts.CanCreateLicense);
                            lbUsers.Items.Add(gtempSec);
                            ti.Template.TemplateSecurityItems.Add(gtempSec);
                        }
                        else
                        {
                            gtempSec.CanEdit = ts.CanEdit;
                            gtempSec.CanCreateLicense = ts.CanCreateLicense;
                        }
                        
                        // The template is saved in both cases.
                        ti.Template.Save();
                    }
                }
            }
        }
        /// <summary>
        /// Downloads a user license file.
        /// </summary>
        private void imgDownload_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TemplatesSecurityItem ti = lbTemplates.SelectedItem as TemplatesSecurityItem;
            if (ti != null)
            {
                if (ti.Template != null)
                {
                    if (lbUsers.SelectedItem != null)
                    {
                        SaveFileDialog saveFileDlg = new SaveFileDialog();
                        saveFileDlg.Filter = "License|*.lic;";
                        saveFileDlg.InitialDirectory = Kernel.Helpers.Paths.TemplatesPath;
                        saveFileDlg.FileName = "TemplateLicense";

                        if (saveFileDlg.ShowDialog() == true)
                        {
                            try
                            {
                                // A template with an empty Guid gets a new one and is saved before
                                // export, since the license text begins with the Guid and imports
                                // match on it.
                                if (ti.Template.Guid == Guid.Empty)
                                {
                                    ti.Template.Guid = Guid.NewGuid();
                                    ti.Template.Save();
                                }

                                GTemplateSecurityItem gtempSec = lbUsers.SelectedItem as GTemplateSecurityItem;
                                if (gtempSec != null)
                                {
                                    // The import side later takes the decrypted text before the
                                    // first '&' as the Guid.
                                    string licenseFormat = ti.Template.Guid.ToString() + gtempSec.GetLicenseFormat();

                                    licenseFormat = (new Crypt()).Encrypt(licenseFormat);

                                    using (StreamWriter outputFile = File.CreateText(saveFileDlg.FileName))
                                    {
                                        // One line is written; the import handler reads only the
                                        // first line of a chosen file.
                                        outputFile.WriteLine(licenseFormat);
                                    }
                                }

                                CustomMessageBox.Show(StringTable.TemplateSecurity_Export_Successfully, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);
                            }
                            catch (Exception ex)
                            {
                                CustomMessageBox.Show(string.Format(StringTable.TemplateSecurity_Export_Error, ex.Message), StringTable.Error,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Close the dialog.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Closes with a true result; lock and user changes were already saved as they were
            // made.
            DialogResult = true;
            Close();
        }
        /// <summary>
        /// Gets called when the selection of the items list box is changed.
        /// </summary>
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Recomputes the download button state when the user selection changes.
            UpdateValues();
        }
        /// <summary>
        /// Updates the locked flag of the template.
        /// </summary>
        private void ckLocked_Checked(object sender, RoutedEventArgs e)
        {
            TemplatesSecurityItem ti = lbTemplates.SelectedItem as TemplatesSecurityItem;
            if (ti != null)
            {
                if (ti.Template != null)
                {
                    bool save = false;

                    // While lockedFlag is set, save stays false and only the control states are
                    // refreshed.
                    if (!lockedFlag)
                    {
                        if (ckLocked.IsChecked.Value)
                        {
                            // Checking saves when the lock state changes or when the template
                            // carries a different serial number than the current license.
                            save = ti.Template.Locked != ckLocked.IsChecked.Value || ti.Template.SerialNumber != ProjectInfo.LicenseInfo.LicenseSerialNumber;
                        }
                        else
                        {
                            // Unchecking saves only if the template was locked under this
                            // license's serial number; otherwise the template keeps its saved
                            // Locked value.
                            save = ti.Template.SerialNumber == ProjectInfo.LicenseInfo.LicenseSerialNumber;
                        }
                    }

                    if (save)
                    {
                        // The serial number is stamped only when locking; unlocking leaves the
                        // stored SerialNumber as it was.
                        ti.Template.Locked = ckLocked.IsChecked.Value;
                        if (ti.Template.Locked)
                        {
                            ti.Template.SerialNumber = ProjectInfo.LicenseInfo.LicenseSerialNumber;
                        }

                        ti.Template.Save();
                    }

                    UpdateValues();
                }
            }
        }

        /// <summary>
        /// Imports the selected license file into the local templates document listbox.
        /// </summary>
        private void imgImportTemplate_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            OpenFileDialog openFileDlg = new OpenFileDialog();
            openFileDlg.Filter = "License|*.lic;";
            openFileDlg.InitialDirectory = Kernel.Helpers.Paths.TemplatesPath;
            openFileDlg.FileName = "TemplateLicense.lic";

            if (openFileDlg.ShowDialog() == true)
            {
                try
                {
                    if (File.Exists(openFileDlg.FileName))
                    {
                        string fileLicenses = Kernel.Helpers.Paths.TemplateLicensesPath;
                        if (!File.Exists(fileLicenses))
                            File.Create(fileLicenses).Close();

                        // Only the first line of the chosen file is appended, still encrypted, to
                        // the licenses file.
                        using (var inputStream = File.Open(openFileDlg.FileName, FileMode.Open))
                        {
                            using (StreamReader reader = new StreamReader(inputStream))
                            {
                                string line = reader.ReadLine();
                                
                                using (StreamWriter outputFile = File.AppendText(fileLicenses))
                                {
                                    outputFile.WriteLine(line);
                                }
                            }
                        }

                        // Passing false also adds the matched templates to the main list.
                        UpdateLocalTemplatesListBox(false);
                    }
  
                    CustomMessageBox.Show(StringTable.TemplateSecurity_Import_Successfully, StringTable.Information, MessageBoxButton.OK, MessageBoxImage.Information);  
                }
                catch (Exception ex)
                {
                    CustomMessageBox.Show(string.Format(StringTable.TemplateSecurity_Import_Error, ex.Message), StringTable.Error,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Invoked when deleting an item template imported.
        /// </summary>
        private void imgDeleteTemplate_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // Any answer other than No goes on with the deletion.
            if (CustomMessageBox.Show(StringTable.TemplateSecurity_SureDelete, StringTable.Question, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }

            Button btn = sender as Button;
            if (btn != null)
            {
                // The button's Tag carries the GTemplateImported entry of its row.
                GTemplateImported ti = btn.Tag as GTemplateImported;
                if (ti != null)
                {
                    try
                    {
                        string fileLicenses = Kernel.Helpers.Paths.TemplateLicensesPath;
                        string filePathTemp = System.IO.Path.GetTempFileName();

                        // Every line equal to the entry's encrypted text is dropped, so repeated
                        // imports of the same license all go at once; WriteAllLines reads the lazy
                        // sequence to its end before the original is deleted.
                        var lines = File.ReadLines(fileLicenses).Where(l => l != ti.Information);
                        File.WriteAllLines(filePathTemp, lines);

                        File.Delete(fileLicenses);
                        File.Move(filePathTemp, fileLicenses);
                    
                        // Only the clicked entry leaves the list box; any other entry with the
                        // same text remains until the next refresh.
                        lbTemplatesImported.Items.Remove(ti);
                    }
                    catch { }
                }
            }
        }

        #endregion

        #region >--------------------------------------------------------> Disposable Pattern

        /// <summary>
        /// Disposable pattern implementation.
        /// </summary>
        bool disposed = false;

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~TemplatesSecurityDialog()
        {
            // The finalizer passes false; the flag is set either way.
            Dispose(false);
        }

        /// <summary>
        /// Dispose method called by the user.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because Dispose already ran.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
