/*
 * Imports a tag list from a CSV file into a TagManager, or exports one to it, depending on the
 * mode chosen at construction. Export writes the main file and then each user-defined type it
 * references into a side folder next to it, recursing into nested types and joining names with
 * "__". Import first walks that same side folder, depth-first, importing and saving every needed
 * type before the main file. A shared list of imported names lets repeated types be skipped. The
 * path lives in _file, set by the browse button or FileName.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WPFHelpers.Dialogs;
using WPFHelpers;
using ConfigSuite.Internationalization;
using Kernel.Helpers;
using System.ComponentModel;
using Kernel.Tag;
using Kernel.Messages;
using ConfigSuite.ProjectSettings;
using System.Diagnostics.CodeAnalysis;
using Forms = System.Windows.Forms;

namespace TagsEditor
{
    /// <summary>
    /// Interaction logic for ImportExport.xaml
    /// </summary>
    public partial class ImportExport : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Manager whose tags are written on export or filled on import.
        /// </summary>
        TagManager myTagManager;

        /// <summary>
        /// True selects the save dialog and export; false selects the open dialog and the import
        /// title.
        /// </summary>
        bool exportEnable;
		bool dialogResult;
		/// <summary>
		/// Defaults to tags.csv in the project folder until a file is browsed or FileName is set.
		/// </summary>
		public string _file;
        /// <summary>
        /// to overwite or not
        /// </summary>
        public static bool toOverWrite = false;
		public ImportExport(TagManager tm, bool exporting)
		{
			myTagManager = tm;
			exportEnable = exporting;
			_file = Paths.FormPath(Paths.ProjectPath, "tags.csv");
			InitializeComponent();
			// Only import changes the title; export keeps the one from XAML.
			if (!exportEnable)
			{
				Title = StringTable.ImportExport_ImportTitle;
			}
			ConfigurationHelper.SetWindowImage(this, "Suite");
		}

		public string FileName
        {
            get
            {
                return _file;
            }
            set
            {
                _file = value;
                return;
            }
        }
        /// <summary>
        /// Hides Window.DialogResult and only reads or writes the private field, so setting it does
        /// not close the window.
        /// </summary>
        public bool DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                dialogResult = value;
                return;
            }
        }
		[SuppressMessage("CodeQuality", "IDE0051:Remover membros privados não utilizados", Justification = "<Pendente>")]
		private void btnSearchDataTypes_Click(object a, RoutedEventArgs c)
		{
			Forms.FileDialog fileDialog;
			if (exportEnable)
			{
				fileDialog = new Forms.SaveFileDialog();
			}
			else
			{
				fileDialog = new Forms.OpenFileDialog();
			}
			// The localized description is followed by "|*.csv", so the dialog lists CSV files
			// only.
			fileDialog.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
			fileDialog.InitialDirectory = Paths.ProjectPath;
			if (fileDialog.ShowDialog() != Forms.DialogResult.OK)
			{
				return;
			}
			_file = fileDialog.FileName;
			// Reached only after the user confirms a file; cancelling the dialog leaves _file
			// unchanged.
			if (PropertyChanged == null)
			{
				return;
			}
			PropertyChanged(this, new PropertyChangedEventArgs("FileName"));
		}
		[SuppressMessage("CodeQuality", "IDE0051:Remover membros privados não utilizados", Justification = "<Pendente>")]
		private void btnCancel_Click(object a, RoutedEventArgs c)
		{
			dialogResult = false;
			Close();
		}
		/// <summary>
		/// tagDocName and tagDocPath are used only to build the logged error message; tagsImported
		/// receives the names from the main import.
		/// </summary>
		public void ImportClick(string tagDocName, string tagDocPath, ref IList<string> tagsImported)
		{
			if (!File.Exists(_file))
			{
				CustomMessageBox.Show(this, StringTable.ImportExport_FileAlertText, StringTable.ImportExport_FileAlertCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
				return;
			}
			string text = Path.GetExtension(_file);
			// A file without an extension returns without closing the window, while any other
			// non-CSV extension is logged and the window still closes.
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			if (text == ".csv")
			{
				TagImporter tagImporter = new TagImporter(_file, myTagManager);
				// A failed version check also returns with the window left open.
				if (!tagImporter.CheckVersion())
				{
					return;
				}
				ProgressBarPopup.Start(1.0);
				WPFHelper.DoEvents();
				IList<string> alreadyImported = new List<string>();
				// While types are checked, CheckUdtTypes advances the popup itself through
				// SetMaximum and SimpleIteration.
				tagImporter.UpdateProgress = false;
				bool flag = CheckUdtTypes(tagImporter, "", _file, _file, ref alreadyImported);
				tagImporter.UpdateProgress = true;
				if (!flag)
				{
					string message = string.Format(StringTable.Import_Error_InvalidType, tagImporter.getInvalidTypesNames());
					string docName = "";
					string docFolder = "";
					if (!string.IsNullOrWhiteSpace(tagDocPath))
					{
						string projectPath = Paths.ProjectPath;
						string extension = Path.GetExtension(tagDocPath);
						// With project path "C:\P\" and tagDocPath "C:\P\Docs\T.tag", docName
						// becomes "Docs\T" and docFolder becomes "C:\P\Docs\".
						docName = (tagDocPath.Contains(projectPath) ? tagDocPath.Replace(projectPath, "") : tagDocPath).Replace(extension, "");
						docFolder = Path.GetDirectoryName(tagDocPath);
						if (!docFolder.EndsWith(Path.DirectorySeparatorChar))
						{
							docFolder += Path.DirectorySeparatorChar;
						}
					}
					CustomMessageBox.Show(message, StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Hand);
					MessageData messageData = new MessageData(message, tagDocName, docName, docFolder);
					Logger.Log(LogLevel.MessageSeverity.INFORMATION, messageData);
				}
				else if (tagImporter.CanImport() && tagImporter.Import(ref tagsImported))
				{
					// Set only after a successful import; because it is static, the Yes/No answer
					// stays readable after this window closes.
					toOverWrite = (CustomMessageBox.Show(StringTable.ImportExport_OkImportMessage, Title, MessageBoxButton.YesNo) == MessageBoxResult.Yes);
				}
			}
			else
			{
				Logger.Log(LogLevel.MessageSeverity.INFORMATION, StringTable.Import_Error_InvalidFormat);
			}
			dialogResult = true;
			Close();
		}
		/// <summary>
		/// Returns false at the first missing folder, missing file or failed nested import, and
		/// skips the remaining types. alreadyImported is passed to every nested importer, so names
		/// accumulate across all levels.
		/// </summary>
		public bool CheckUdtTypes(TagImporter tiParent, string parentName, string mainFile, string file, ref IList<string> alreadyImported)
		{
			bool result = true;
			List<string> list = tiParent.CheckTypesNeeded();
			string mainName = Path.GetFileNameWithoutExtension(mainFile);
			if (list.Count > 0)
			{
				// Each recursion level widens the progress range by its own type count.
				ProgressBarPopup.SetMaximum(ProgressBarPopup.GetMaximum() + list.Count);
			}
			foreach (string typeName in list)
			{
				ProgressBarPopup.SimpleIteration();
				// The check follows the progress step, so the popup advances once more before the
				// loop stops.
				if (!result)
				{
					break;
				}
				if (alreadyImported.Contains(typeName))
				{
					continue;
				}
				string path = Paths.FormPath(Path.GetDirectoryName(mainFile), "QuamelinSVDataTypesExported");
				if (!Directory.Exists(path))
				{
					result = false;
				}
				else
				{
					// For a nested type, this takes the part of the current file name after the
					// main name. For example, "tags__Motor.csv" gives "__Motor", so a child type
					// "Valve" maps to "tags__Motor__Valve.csv", matching the export naming.
					string text2 = string.IsNullOrEmpty(parentName) ? "" : Path.GetFileNameWithoutExtension(file).Substring(mainName.Length);
					// The file name is built as main file name, then "__parent" for each enclosing
					// type, then "__type", with "\" in type names encoded as "&&folder&&". For main
					// "tags.csv" with no parent and type "Motor", this gives "tags__Motor.csv" in
					// the side folder.
					path = Paths.FormPath(path, mainName + text2 + "__" + typeName.Replace("\\", "&&folder&&") + Path.GetExtension(file));
					if (!File.Exists(path))
					{
						result = false;
					}
					else
					{
						// Recovers the type name from the last "__" segment, decoding the folder
						// marker first; "...\tags__Motor__Valve.csv" yields "Valve".
						string text = path.Replace("&&folder&&", "\\").Replace("__", ";").Split(';').Last().Replace(".csv", "").Trim();
						TagManager tagManager = TagManager.GetManager(text, true);
						if (tagManager == null)
						{
							tagManager = TagManager.CreateManager(text, true);
						}
						if (tagManager != null)
						{
							TagImporter tagImporter = new TagImporter(path, tagManager);
							// Evaluation short-circuits, so a type's own nested types are imported
							// before the type itself, and a failure stops its import.
							if (tagImporter.CheckVersion()
								&& CheckUdtTypes(tagImporter, typeName, mainFile, path, ref alreadyImported)
								&& tagImporter.CanImport()
								&& tagImporter.Import(ref alreadyImported))
							{
								tagManager.Save(true);
								// Recording the name makes later references to the same type skip
								// it.
								alreadyImported.Add(tagManager.Name);
							}
							else
							{
								result = false;
							}
						}
					}
				}
				// Lets the UI and the progress popup refresh between types.
				WPFHelper.DoEvents();
			}
			return result;
		}
		/// <summary>
		/// The success message appears only if the main export and every nested export succeed; the
		/// window closes in every case.
		/// </summary>
		public void ExportClick()
		{
			TagExporter tagExporter = new TagExporter(_file, myTagManager);
			List<string> tagsExported = new List<string>();
			if (tagExporter.Export(ref tagsExported))
			{
				bool exportError = false;
				if (tagExporter.udtsToExport.Count > 0)
				{
					string path = Paths.FormPath(Path.GetDirectoryName(_file), "QuamelinSVDataTypesExported");
					if (!Directory.Exists(path))
					{
						// Created here because import fails when this folder is missing.
						Directory.CreateDirectory(path);
					}
					// Side folder plus main file name, used as the base for nested type file
					// names.
					path = Paths.FormPath(path, Path.GetFileName(_file));
					ExportClick(tagExporter.udtsToExport, path, ref tagsExported, ref exportError);
				}
				if (!exportError)
				{
					CustomMessageBox.Show(this, StringTable.ImportExport_OkExportMessage);
				}
			}
			dialogResult = true;
			Close();
		}
		/// <summary>
		/// Unlike import, a failure only sets exportError and the loop continues. Each nested call
		/// receives the parent's file name as its base, giving names such as
		/// tags__Motor__Valve.csv.
		/// </summary>
		private void ExportClick(List<string> udts, string path, ref List<string> tagsExported, ref bool exportError)
		{
			foreach (string item in udts)
			{
				string path2 = path;
				if (path2.Contains(".csv"))
				{
					// Cuts at the first ".csv" so the type name is appended before the extension.
					path2 = path2.Substring(0, path2.IndexOf(".csv"));
				}
				TagManager tagManager = TagManager.LoadFromFile(item, true);
				path2 = path2 + "__" + tagManager.Name.Replace("\\", "&&folder&&") + ".csv";
				TagExporter tagExporter = new TagExporter(path2, tagManager);
				if (!tagExporter.Export(ref tagsExported))
				{
					exportError = true;
				}
				if (tagExporter.udtsToExport.Count > 0)
				{
					ExportClick(tagExporter.udtsToExport, path2, ref tagsExported, ref exportError);
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
