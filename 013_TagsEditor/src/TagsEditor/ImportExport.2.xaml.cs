/*
 * Exports the tag manager's tags to a CSV file, or imports them from one, together with the
 * user-defined data types those tags depend on. Each type travels in a companion CSV inside a
 * "QuamelinSVDataTypesExported" folder next to the main file, named from the parent file's base
 * name plus "__" and the escaped type name. Export walks nested types recursively to write these
 * files. Import walks them the same way and loads each type into its own tag manager before the
 * type or main file that needs it, then imports the main file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace TagsEditor
{
    public partial class ImportExport : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// When exporting, the window keeps its original title; only import replaces it.
        /// </summary>
        public ImportExport(TagManager tm, bool exporting)
        {
            _tagsHolder = tm;
            _exporting = exporting;
            this._file = Paths.FormPath(Paths.ProjectPath, "tags.csv");
            InitializeComponent();
            if (!_exporting)
            {
                Title = StringTable.ImportExport_ImportTitle;
            }
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        /// <summary>
        /// Setting FileName directly raises no PropertyChanged; only the browse handler notifies
        /// bindings.
        /// </summary>
        public string FileName
        {
            get => this._file;
            set => this._file = value;
        }

        /// <summary>
        /// Field-backed flag: inside this class, assignments to DialogResult go to this property,
        /// not to the base Window one.
        /// </summary>
        public bool DialogResult
        {
            get => this._dialogResult;
            set => this._dialogResult = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private TagManager _tagsHolder;
        private bool _exporting = false;
        private bool _dialogResult = false;
        public string _file;

        /// <summary>
        /// Uses a save dialog when exporting and an open dialog when importing, both limited to
        /// *.csv and starting in the project folder; cancelling leaves the current file unchanged.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FileDialog fileDialog;

            if (this._exporting)
            {
                fileDialog = new System.Windows.Forms.SaveFileDialog();
            }
            else
            {
                fileDialog = new System.Windows.Forms.OpenFileDialog();
            }

            fileDialog.Filter = string.Format($"{StringTable.ImportExport_BrowseFilter}|*.csv");
            fileDialog.InitialDirectory = Paths.ProjectPath;
            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }
            this._file = fileDialog.FileName;

            // Raised so anything bound to FileName shows the newly chosen path.
            PropertyChangedEventHandler propertyChangedEvent = this.PropertyChanged;
            propertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs("FileName"));
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Static, so it keeps its value across dialog instances; it holds the user's Yes/No answer
        /// after a successful import.
        /// </summary>
        public static bool toOverWrite = false;

        /// <summary>
        /// The missing-file, empty-extension and failed version-check cases return with the window
        /// still open; the wrong-format and completed cases close it.
        /// </summary>
        public void ImportClick(string tagDocName, string tagDocPath, ref IList<string> tagsImported)
        {
            if (!File.Exists(_file))
            {
                CustomMessageBox.Show(this, StringTable.ImportExport_FileAlertText, StringTable.ImportExport_FileAlertCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            var fileExtension = Path.GetExtension(_file);
            if (string.IsNullOrEmpty(fileExtension))
            {
                return;
            }

            // The comparison is case-sensitive, so ".CSV" is rejected here.
            if (fileExtension != ".csv")
            {
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, StringTable.Import_Error_InvalidFormat);
                DialogResult = true;
                Close();
                return;
            }

            TagImporter ti = new TagImporter(_file, _tagsHolder);

            if (!ti.CheckVersion())
            {
                return;
            }

            // DoEvents lets the progress popup render before the type checks start.
            ProgressBarPopup.Start(1);
            WPFHelper.DoEvents();
            // Progress updates from the importer are switched off while types are checked, because
            // CheckUdtTypes advances the bar itself.
            ti.UpdateProgress = false;

            IList<string> alreadyImported = new List<string>();
            bool typesAvailable = CheckUdtTypes(ti, "", _file, _file, ref alreadyImported);
            ti.UpdateProgress = true;
            if (typesAvailable)
            {
                // Import runs only if every needed type was found and imported, so the main tags
                // never refer to a type that is absent.
                if (ti.CanImport() && ti.Import(ref tagsImported))
                {
                    toOverWrite = CustomMessageBox.Show(StringTable.ImportExport_OkImportMessage,
                        Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                }
            }
            else
            {
                // The invalid type names are shown to the user and also logged against this tag
                // manager.
                var message = string.Format(StringTable.Import_Error_InvalidType, ti.getInvalidTypesNames());
                CustomMessageBox.Show(message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, new MessageData(message, _tagsHolder.Name));
            }
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Returns true when no types are needed. alreadyImported is shared across the whole
        /// recursion, so a type used in several places is imported only once. The first failure
        /// stops the remaining types at the next pass of the loop.
        /// </summary>
        public bool CheckUdtTypes(TagImporter tiParent, string parentName, string mainFile, string file, ref IList<string> alreadyImported)
        {
            var success = true;

            IList<string> listTypes = tiParent.CheckTypesNeeded();
            if (listTypes.Count > 0)
            {
                // Each nested call adds its type count to the bar's maximum, so the total grows as
                // deeper levels are found.
                ProgressBarPopup.SetMaximum(ProgressBarPopup.GetMaximum() + listTypes.Count);
                foreach (var type in listTypes)
                {
                    ProgressBarPopup.SimpleIteration();
                    // The bar advances before this check, so the entry that triggers the break
                    // still counts as one step.
                    if (!success)
                    {
                        break;
                    }

                    if (alreadyImported.Contains(type))
                    {
                        continue;
                    }

                    // The folder is always taken from the main file's location, not from the
                    // nested file's, because every level is stored in the same folder.
                    string udtFolder = Paths.FormPath(Path.GetDirectoryName(mainFile), "QuamelinSVDataTypesExported");
                    if (!Directory.Exists(udtFolder))
                    {
                        success = false;
                        WPFHelper.DoEvents();
                        continue;
                    }

                    string udtParentFolder;
                    // For a nested file the parent part is the current file's base name minus the
                    // main base name, e.g. "tags__Lib&&folder&&Valve.csv" with main "tags.csv"
                    // gives "__Lib&&folder&&Valve".
                    if (!string.IsNullOrEmpty(parentName))
                    {
                        udtParentFolder = Path.GetFileNameWithoutExtension(file).Substring(Path.GetFileNameWithoutExtension(mainFile).Length);
                    }
                    else
                    {
                        udtParentFolder = "";
                    }
                    
                    // The companion file name is the main file's base name, then "__" plus each
                    // enclosing type when nested, then "__" plus the type, with backslashes in type
                    // names escaped as "&&folder&&". For main "tags.csv", parent "Motor" and type
                    // "Lib\Valve" this gives "tags__Motor__Lib&&folder&&Valve.csv", which must match
                    // the names ExportUdts writes.
                    string udtFileName = Path.GetFileNameWithoutExtension(mainFile) + udtParentFolder + "__" + type.Replace("\\", "&&folder&&") + Path.GetExtension(file);
                    string udtPath = Paths.FormPath(udtFolder, udtFileName);
                    if (!File.Exists(udtPath))
                    {
                        success = false;
                        WPFHelper.DoEvents();
                        continue;
                    }

                    // Replace the escaped folder seperators with the actual seperator
                    string udtName = udtPath.Replace("&&folder&&", "\\").Replace("__", ";").Split(';').Last().Replace(".csv", "").Trim();
                    // udtName is the text after the last "__" with escapes undone, e.g.
                    // "tags__Motor__Lib&&folder&&Valve.csv" yields "Lib\Valve"; an existing
                    // manager with that name is reused, otherwise one is created.
                    TagManager tm = TagManager.GetManager(udtName, true); 

                    if (tm == null)
                    {
                        tm = TagManager.CreateManager(udtName, true);
                    }

                    if (tm != null)
                    {
                        // The type's own nested types are checked and imported before it, depth
                        // first.
                        TagImporter tiUdt = new TagImporter(udtPath, tm);
                        if (!tiUdt.CheckVersion())
                        {
                            success = false;
                        }
                        else if (!CheckUdtTypes(tiUdt, type, mainFile, udtPath, ref alreadyImported))
                        {
                            success = false;
                        }
                        else if (tiUdt.CanImport())
                        {
                            if (tiUdt.Import(ref alreadyImported))
                            {
                                // The manager is saved and its name recorded only after a
                                // successful import, so later entries skip it.
                                tm.Save(true);
                                alreadyImported.Add(tm.Name);
                            }
                            else
                            {
                                success = false;
                            }
                        }
                        else
                        {
                            success = false;
                        }
                    }
                    WPFHelper.DoEvents();
                }
            }

            return success;
        }

        /// <summary>
        /// A failed main export closes the window without the success message.
        /// </summary>
        public void ExportClick()
        {
            TagExporter teParent = new TagExporter(_file, _tagsHolder);

            List<string> exportedTags = new List<string>();
            if (!teParent.Export(ref exportedTags))
            {
                DialogResult = true;
                Close();
                return;
            }

            // Set by any failed type export, and then the success message is not shown.
            var newAlert = false;
            if (teParent.udtsToExport.Count > 0)
            {
                var udtFolder = Paths.FormPath(Path.GetDirectoryName(_file), "QuamelinSVDataTypesExported");
                if (!Directory.Exists(udtFolder))
                {
                    Directory.CreateDirectory(udtFolder);
                }
                // The base path becomes the folder plus the main file name, e.g. "tags.csv"
                // becomes "QuamelinSVDataTypesExported\tags.csv", from which the "__" names are
                // built.
                udtFolder = Paths.FormPath(udtFolder, Path.GetFileName(_file));
                ExportUdts(teParent.udtsToExport, udtFolder, ref exportedTags, ref newAlert);
            }

            if (!newAlert)
            {
                CustomMessageBox.Show(this, StringTable.ImportExport_OkExportMessage);
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Export failures do not stop the loop; they only set newAlert. exportedTags is shared
        /// across every level.
        /// </summary>
        private void ExportUdts(List<string> udtsToExport, string csvPath, ref List<string> exportedTags, ref bool newAlert)
        {
            foreach (var udtPath in udtsToExport)
            {
                var newPath = csvPath;
                // Cuts at the first ".csv", so "...\tags.csv" becomes "...\tags" before the type
                // suffix is added.
                if (newPath.Contains(".csv"))
                {
                    newPath = newPath.Substring(0, newPath.IndexOf(".csv"));
                }

                var tmExport = TagManager.LoadFromFile(udtPath, true);
                // Backslashes in type names become "&&folder&&", e.g. "Lib\Valve" gives
                // "tags__Lib&&folder&&Valve.csv", which is the name CheckUdtTypes rebuilds on
                // import.
                newPath = newPath + "__" + tmExport.Name.Replace("\\", "&&folder&&") + ".csv";

                TagExporter teUdt = new TagExporter(newPath, tmExport);
                if (!teUdt.Export(ref exportedTags))
                {
                    newAlert = true;
                }

                // Nested types are named from this file's path, e.g. "Pipe" inside Valve gives
                // "tags__Lib&&folder&&Valve__Pipe.csv".
                if (teUdt.udtsToExport.Count > 0)
                {
                    ExportUdts(teUdt.udtsToExport, newPath, ref exportedTags, ref newAlert);
                }
            }
        }
    }
}
