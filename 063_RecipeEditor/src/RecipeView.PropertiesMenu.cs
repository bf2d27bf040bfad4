/*
 * Holds the part of the recipe view that exposes properties for data binding and carries out menu
 * commands. MenuCommand is the entry point: each save command first checks SmartDuplicated, then
 * UpdateData copies the file timestamp and the rich text editor's content into
 * settings.SmartConfig, and only then does Document write the recipe and savedHandler get
 * notified. The selection properties keep their values in the fields lastSelectedRecipeItem and
 * lastSelectedRecipeItemCell. ExportRecipe writes the recipe settings and its tag names to a CSV
 * file chosen by the user.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Helpers;
using Kernel.Messages;
using Memento;
using Microsoft.Win32;
using RecipeEditor.Mementos;
using RecipeEditor.Objects.Properties;
using ConfigSuite.Security;
using Editors;
using Editors.Controls;

namespace RecipeEditor
{
    /// <summary>
    /// Interaction logic for RecipeView.xaml
    /// </summary>
    public partial class RecipeView : IView
    {
        #region Public Properties
        /// <summary>
        /// True only when a smart item of type "Sputter_CathHandle" exists and the Anchor of its
        /// entry at index 1 in Anchors is non-empty.
        /// </summary>
        public bool AddThirdAnchorIsEnabled
        {
            get
            {
                SmartItem si = Settings.SmartConfig.SmartItems.FirstOrDefault(x => x.Type == "Sputter_CathHandle");

                if (si == null)
                    return false;

                return !String.IsNullOrEmpty(si.Anchors[1].Anchor);
            }
        }

        /// <summary>
        /// True whenever at least one smart item of type "Status" exists, whatever its content.
        /// </summary>
        public bool ValueAnchorIsEnabled
        {
            get
            {
                if (Settings.SmartConfig.SmartItems.FirstOrDefault(x => x.Type == "Status") == null)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Returns Settings.RecipeViewItems itself rather than a copy, so ExportRecipe and bindings
        /// see the same items.
        /// </summary>
        public ObservableCollection<RcpItem> RecipeItems
        {
            get { return Settings.RecipeViewItems; }
        }

        /// <summary>
        /// The setter raises the change notification on every assignment, even when the value is
        /// the same.
        /// </summary>
        public RcpItem SelectedTag
        {
            set
            {
                lastSelectedRecipeItem = value;
                RaisePropertyChanged("SelectedTag");
            }
            get
            {
                return lastSelectedRecipeItem;
            }
        }

        /// <summary>
        /// Backed by its own field, so setting it leaves SelectedTag unchanged.
        /// </summary>
        public RcpItem SelectedTagCopy
        {
            set
            {
                lastSelectedRecipeItemCell = value;
                RaisePropertyChanged("SelectedTagCopy");
            }
            get
            {
                return lastSelectedRecipeItemCell;
            }
        }

        
        #endregion

        #region Public Methods
        /// <summary>
        /// Copies editor state into settings so that a following Document save writes the current
        /// text and timestamp. The editor document is serialized as XAML into
        /// SmartConfig.SmartContent.
        /// </summary>
        public void UpdateData()
        {
            Keyboard.Focus(this);

            // Reads the recipe path from settings; a relative path is resolved against its
            // Folder so the file timestamp is read from the real location.
            string currentPath = settings.RecipePath;

            if (settings.IsRelativePath)
                currentPath = Paths.GetPathAbsolutFromProjectPath(settings.RecipePath, settings.Folder);

            // ModifiedDate is updated only when a path is set and the file exists; for a recipe not
            // yet written to disk it keeps its last value.
            if (!String.IsNullOrEmpty(currentPath) && Paths.Exists(currentPath))
                settings.SmartConfig.ModifiedDate = File.GetLastWriteTime(currentPath);

            MemoryStream ms = null;

            TextRange textRange = new TextRange(
                 // TextPointer to the start of content in the RichTextBox.
                 rtbSmartEditor.Document.ContentStart,
                 // TextPointer to the end of content in the RichTextBox.
                 rtbSmartEditor.Document.ContentEnd
                 );

            ms = new MemoryStream();

            // Save the content of the RichTextBox into the memory stream
            // in XAML format.
            textRange.Save(ms, DataFormats.Xaml);

            // Copy the content of the memory stream into a string.
            settings.SmartConfig.SmartContent = Encoding.Default.GetString(ms.ToArray());

            ms.Close();
            ms.Dispose();
            ms = null;
        }

        /// <summary>
        /// Commands are matched by exact, case-sensitive string comparison, and any other command
        /// does nothing.
        /// </summary>
        public void MenuCommand(string cmd)
        {
            if (cmd == "Save")
            {
                // Saving is refused when SmartDuplicated fails (two smart items of one tag), so neither the recipe nor its smart
                // content is written.
                if (!SmartDuplicated())
                    return;

                // UpdateData runs before Document.Save so the saved recipe carries the editor's
                // current smart content.
                UpdateData();
                Document.Save();

                // Subscribers are notified only after the save call has returned.
                if (savedHandler != null)
                    savedHandler(this, new EventArgs());

                // Undo history is cleared after Save and SaveAll, but SaveAs keeps it, so edits
                // can still be undone after SaveAs.
                history.Clear();
            }
            else if (cmd == "SaveAs")
            {
                if (!SmartDuplicated())
                    return;

                UpdateData();
                Document.SaveAs();

                if (savedHandler != null)
                    savedHandler(this, new EventArgs());
            }
            else if (cmd == "SaveAll")
            {
                if (!SmartDuplicated())
                    return;

                UpdateData();
                Document.Save();
                
                if (savedHandler != null)
                    savedHandler(this, new EventArgs());

                history.Clear();
            }
            else if (cmd == "Undo")
            {
                Undo();
            }
            else if (cmd == "Redo")
            {
                Redo();
            }
            else if (cmd == "ExportRecipe")
            {
                ExportRecipe();
            }
            else if (cmd == "ImportRecipe")
            {
                unit_import_Handler();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Writes the CSV file in this order: a version row, a header row, a row of setting values,
        /// a blank line, a "Tag Name" row, and then one row per tag. For example, with separator
        /// ";" the third row reads "path;type;mode;triggerSaveTag;triggerLoadTag".
        /// </summary>
        private void ExportRecipe()
        {
            SaveFileDialog saveFileDlg;
            bool? result;

            StreamWriter sw = null;

            try
            {
                string separator = ProjectSettingsHandler.ExportSeparator;
                saveFileDlg = new SaveFileDialog();

                // The file dialog filter needs the form "description|pattern", so the localized
                // description is joined with "|*.csv".
                saveFileDlg.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");
                saveFileDlg.InitialDirectory = Paths.RecipePath;

                result = saveFileDlg.ShowDialog();

                // ShowDialog returns a nullable bool, and cancelling or closing the dialog writes
                // nothing.
                if (result == true)
                {
                    // FileMode.Create replaces any existing file of that name.
                    sw =
                        new StreamWriter(new FileStream(saveFileDlg.FileName, FileMode.Create, FileAccess.Write));

                    sw.WriteLine("Quamelin Smartview version" + separator + ConfigSuite.Configuration.Version.JalleTixVersion);
                    sw.WriteLine("Recipe Path" + separator + "Type" + separator + "Recipe Save Mode" + separator +
                                 "Trigger Save" + separator + "Trigger Load");
                    // The appended "\r\n" together with the line break from WriteLine leaves an
                    // empty line between the settings block and the tag list.
                    sw.WriteLine(settings.RecipePath +
                                 separator +
                                 cbType.SelectedItem +
                                 separator +
                                 ((ContentControl)cBoxSaveMode.SelectedItem).Content +
                                 separator +
                                 tpTriggerSave.NameTag +
                                 separator +
                                 tpTriggerLoad.NameTag + "\r\n");
                    sw.WriteLine("Tag Name");

                    using (IEnumerator<RcpItem> iEnumerator = RecipeItems.GetEnumerator())
                        while (iEnumerator.MoveNext())
                        {
                            RcpItem rcpItem = iEnumerator.Current;
                            // Items with a null or empty TagName are skipped, so there can be
                            // fewer tag rows than items in RecipeItems.
                            if (!String.IsNullOrEmpty(rcpItem.TagName))
                                sw.WriteLine(rcpItem.TagName);
                        }

                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                // Every error raised by the dialog or while writing ends up here and is logged
                // with the document name and the exception. Nothing is rethrown to the menu
                // caller.
                var msgData = new MessageData(String.Format(StringTable.Import_ErrorMessage, ex.Message),
                 this.Document.Name, ex);

                Logger.Log(LogLevel.MessageSeverity.Error, msgData);
            }
        }
        #endregion
    }
}
