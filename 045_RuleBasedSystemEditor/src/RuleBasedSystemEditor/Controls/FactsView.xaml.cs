/*
 * Shows a rule-based system's fact list in a data grid, lets the user copy, re-edit and delete
 * facts, and moves the list to and from a separator-delimited text file. FillDataGrid wraps
 * FactsConfiguration.Facts in a ListCollectionView; the column-header menus then change that
 * view's filter and sort and refresh their icons to match. The header menus are found by walking
 * up from the clicked element to a TextBlock whose text is the localized column name, and
 * NormalizeProperty turns that text into a Fact property name. Every change that touches several
 * facts is wrapped in CompoundDoEvent(true) and CompoundDoEvent(false), so subscribers see the
 * start and end of one batch.
 */
using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.Collections;
using Kernel.Helpers;
using Kernel.RuleBasedSystem;
using RuleBasedSystemEditor.Dialogs;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using WPFHelpers;
using WPFHelpers.Controls;
using WPFHelpers.Dialogs;

namespace RuleBasedSystemEditor.Controls
{
    /// <summary>
    /// Interaction logic for FactsView.xaml
    /// </summary>
    public partial class FactsView
    {
        /// <summary>
        /// Set by Dispose(bool) so that a second call returns at once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Called with true before a batch of changes to the facts and with false after it.
        /// </summary>
        public delegate void CompoundDoHandler(bool start);
        /// <summary>
        /// Registered under the name "FactsConfiguration"; the default value in the metadata is a
        /// single FactsConfig object, so every FactsView that never sets the property reads that
        /// same instance.
        /// </summary>
        public static readonly DependencyProperty FactsConfigProperty = DependencyProperty.Register("FactsConfiguration",
            typeof (FactsConfig), typeof (FactsView),
            new PropertyMetadata(new FactsConfig()));
        /// <summary>
        /// Raised by Import, gNew_Click and Delete(List) around their changes; RegisterCompoundDo
        /// and UnregisterCompoundDo manage its subscribers.
        /// </summary>
        public event CompoundDoHandler CompoundDoEvent;
        /// <summary>
        /// Maps localized column-header text to the filter pattern typed for that column; created
        /// the first time a filter is applied, and a header is removed when its filter is cleared.
        /// </summary>
        private Dictionary<string, string> _headersFilters;
        /// <summary>
        /// Header menu items registered by CM_OnLoaded, each with its header text in Tag;
        /// UpdateHeaderIcons walks this set. Being a HashSet, a menu item that loads more than once
        /// is stored once.
        /// </summary>
        private HashSet<MenuItem> _contextMenu;
        /// <summary>
        /// The view the grid shows; filter and sort are applied here and not to the underlying
        /// collection.
        /// </summary>
        private ListCollectionView _listCollection;

        /// <summary>
        /// Filling the grid waits until Loaded, because FactsConfiguration is usually set after
        /// construction by binding or by the caller.
        /// </summary>
        public FactsView()
        {
            InitializeComponent();

            _contextMenu = new HashSet<MenuItem>();
            // Handles only the first Loaded; see Facts_View_Loaded.
            Loaded += Facts_View_Loaded;
        }

        /// <summary>
        /// Fills the grid once, from whatever FactsConfiguration holds at the first load.
        /// </summary>
        private void Facts_View_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes at once, so a view that is unloaded and loaded again does not rebuild
            // the ListCollectionView and lose its filter and sort.
            Loaded -= Facts_View_Loaded;

            // With no configuration the grid is left without items.
            if (FactsConfiguration == null)
                return;

            FillDataGrid(FactsConfiguration.Facts);
        }


        public FactsConfig FactsConfiguration
        {
            get { return (FactsConfig) GetValue(FactsConfigProperty); }
            set { SetValue(FactsConfigProperty, value); }
        } //end Property FactsConfiguration

        /// <summary>
        /// Ensures a handler is subscribed no more than once: if any subscribers exist, entries
        /// whose method matches are removed before the handler is added.
        /// </summary>
        public void RegisterCompoundDo(CompoundDoHandler handler)
        {
            if (CompoundDoEvent is null)
            {
                CompoundDoEvent += handler;
            }
            else
            {
                // Clears earlier subscriptions of the same method before adding it again.
                this.UnregisterCompoundDo(handler);
                CompoundDoEvent += handler;
            }
            
        }

        /// <summary>
        /// Removes handler each time an entry in the invocation list has the same method as
        /// handler; nothing happens when there are no subscribers.
        /// </summary>
        public void UnregisterCompoundDo(CompoundDoHandler handler)
        {
            if (CompoundDoEvent is null)
            {
                return;
            }

            // The invocation list is copied before the loop, so removing from the event inside the
            // loop does not change the array being walked.
            Delegate[] delegates = this.CompoundDoEvent.GetInvocationList();
            for (int i = 0; i < delegates.Length; i++)
            {
                // Compares only the method, not the target object.
                if (delegates[i].Method == handler.Method)
                {
                    this.CompoundDoEvent -= handler;
                }
            }
        }


        #region Export

        /// <summary>
        /// Writes every fact to a file the user picks. The first line holds a version label and the
        /// version, the second line holds ten column names, and each later line holds one fact in
        /// the same ten columns. Errors are logged and not thrown, and the writer is closed in
        /// finally.
        /// </summary>
        public void Export()
        {
            StreamWriter sw = null;

            try
            {
                // Opens in the project folder and shows only .csv files.
                var saveAsDlg = new Microsoft.Win32.SaveFileDialog();
                saveAsDlg.InitialDirectory = Paths.ProjectPath;

                // The format call has no arguments, so the filter text passes through unchanged as
                // long as it holds no braces.
                saveAsDlg.Filter = string.Format(
                    StringTable.ImportExport_BrowseFilter + "|*.csv",
                    System.Array.Empty<object>());
                // Nothing is written unless the user confirms with OK; cancelling leaves no file
                // and no log entry.
                bool? result = saveAsDlg.ShowDialog();

                if (result == true)
                {
                    // FileMode.Create replaces any file that already exists at that path.
                    sw =
                        new StreamWriter(new FileStream(saveAsDlg.FileName,
                            FileMode.Create,
                            FileAccess.Write));


                    // Only the first character of the configured export separator is used, both
                    // here and in Import.
                    char separator = ProjectSettingsHandler.ExportSeparator[0];

                    StringLine s = new StringLine(separator);

                    // Import reads element 1 of this line and checks it with
                    // Version.CanImportFile, so the version must stay the second field.
                    sw.WriteLine("Quamelin Smartview version" + separator +
                                 ConfigSuite.Configuration.Version.JalleTixVersion);

                    // Header row; Import skips it (count 1) and reads columns only by position, so
                    // this order must match the switch in Import.
                    s.Add("Name");
                    s.Add("Enabled");
                    s.Add("Description");
                    s.Add("Type");
                    s.Add("ConnectionItem");
                    s.Add("Table");
                    s.Add("Path");
                    s.Add("Separator");
                    s.Add("Tag");
                    s.Add("ColumnsInfo");
                    sw.WriteLine(s.ToString());

                    // Each row holds Name, Enabled, Description and Type, then five type-specific
                    // columns, then ColumnsInfo at index 9.
                    foreach (Fact f in FactsConfiguration.Facts)
                    {
                        s = new StringLine(separator);
                        s.Add(f.Name);
                        s.Add(f.Enabled.ToString());
                        s.Add(f.Description);

                        // Only "Database", "CSV" and "Tag" add the five type-specific cells; any
                        // other type writes ColumnsInfo right after Type, at index 4.
                        var type = f.Type;

                        s.Add(type);

                        // Database facts fill ConnectionItem and Table and leave Path, Separator
                        // and Tag empty.
                        if (type == "Database")
                        {
                            s.Add(f.DbConnectionItem);
                            s.Add(f.DbTable);
                            s.Add("");
                            s.Add("");
                            s.Add("");
                        }
                        else if (type == "CSV")
                        {
                            s.Add("");
                            s.Add("");
                            s.Add(f.CsvPath);

                            // The three separators ",", "." and ";" are written as the words
                            // comma, point and semicolon, which Import maps back; any other
                            // separator is written as is.
                            string csvSeparator = f.CsvSeparator;

                            if (csvSeparator == ",")
                            {
                                s.Add("comma");
                            }
                            else if (csvSeparator == ".")
                            {
                                s.Add("point");
                            }
                            else if (csvSeparator == ";")
                            {
                                s.Add("semicolon");
                            }
                            else
                            {
                                s.Add(csvSeparator);
                            }

                            s.Add("");
                        }
                        else if (type == "Tag")
                        {
                            // Tag facts leave the four database and CSV columns empty and write
                            // only Tag.
                            s.Add("");
                            s.Add("");
                            s.Add("");
                            s.Add("");
                            s.Add(f.Tag);
                        }

                        // Each column is written as Name&Type followed by '|'; columns (Id, int)
                        // and (Val, string) give "Id&int|Val&string|".
                        string columnsInfo = "";

                        // A null column list exports as an empty cell.
                        if (f.ColumnInfos != null)
                        {
                            foreach (ColumnInfo col in f.ColumnInfos)
                            {
                                columnsInfo = columnsInfo + col.Name + "&" +
                                              col.Type + "|";
                            }
                        }

                        s.Add(columnsInfo);

                        sw.WriteLine(s.ToString());
                    }

                    // Success is logged with the chosen file name.
                    Logger.Log(LogLevel.MessageSeverity.Success,
                        string.Format(
                            StringTable.Rbs_Export_Fact_Success,
                             saveAsDlg.FileName));
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the stream or a fact property is logged with its
                // message and is not rethrown.
                Logger.Log(LogLevel.MessageSeverity.Error,
                    string.Format(
                        StringTable.Rbs_Export_Fact_Error,
                         ex.Message));
            }
            finally
            {
                // Closing in finally releases the file whether the export finished or failed.
                if (sw != null)
                    sw.Close();
            }
        }

        #endregion //Export

        #region Import

        /// <summary>
        /// Reads a file in Export's layout and merges its facts into FactsConfiguration.Facts. The
        /// first line is checked for a version that can be imported, the second is skipped, and
        /// each later row becomes a Fact. Only rows whose Type is Database, CSV or Tag are kept.
        /// Kept facts get generated class code and then either replace a fact with the same name,
        /// ignoring case, or are appended.
        /// </summary>
        public void Import()
        {
            StreamReader sr = null;

            try
            {
                var openAsDlg = new Microsoft.Win32.OpenFileDialog();
                openAsDlg.InitialDirectory = Paths.ProjectPath;

                openAsDlg.Filter = string.Format(
                    StringTable.ImportExport_BrowseFilter + "|*.csv",
                    System.Array.Empty<object>());
                bool? result = openAsDlg.ShowDialog();
                // A null dialog result ends the method; a false result falls through the next
                // check and does nothing.
                if (!result.HasValue)
                {
                    return;
                }

                if (result == true)
                {
                    sr =
                        new StreamReader(new FileStream(openAsDlg.FileName,
                            FileMode.Open,
                            FileAccess.Read));

                    var s = sr.ReadLine();
                    var count = 0;

                    var facts2Import = new List<Fact>();

                    while (s != null)
                    {
                        // The version line is split with the same separator as the rest of the
                        // file, and element 1 holds the version string written by Export.
                        if (count == 0)
                        {
                            StringLine sLine = new StringLine(s,
                                ProjectSettingsHandler.ExportSeparator[0]);

                            // An unsupported version shows an error and returns before any fact is
                            // read, so the configuration is untouched.
                            if (
                                !new ConfigSuite.Configuration.Version().CanImportFile(
                                    sLine.GetElement(1)))
                            {
                                s = null;

                                CustomMessageBox.Show(
                                    StringTable.ImportFailed_Version,
                                    StringTable.Error, MessageBoxButton.OK,
                                    MessageBoxImage.Error);

                                return;
                            }
                        }
                        else if (count > 1)
                        {
                            // Each row builds a new Fact; cells past index 9 are ignored, and
                            // missing cells leave the Fact's own values.
                            StringLine line =
                                new StringLine(s,
                                    ProjectSettingsHandler.ExportSeparator[0]);

                            var entry = new Fact();

                            // Cells are assigned by position only; the header row is never
                            // consulted.
                            for (int i = 0; i < line.Count; i++)
                            {
                                string element = line.GetElement(i);

                                switch (i)
                                {
                                    case 0:
                                        entry.Name = element;
                                        break;
                                    case 1:
                                        // An Enabled cell that is not a valid bool leaves the
                                        // Fact's own Enabled value.
                                        if (bool.TryParse(element, out var enabled))
                                        {
                                            entry.Enabled = enabled;
                                        }

                                        break;
                                    case 2:
                                        entry.Description = element;
                                        break;
                                    case 3:
                                        entry.Type = element;
                                        break;
                                    case 4:
                                        entry.DbConnectionItem = element;
                                        break;
                                    case 5:
                                        entry.DbTable = element;
                                        break;
                                    case 6:
                                        entry.CsvPath = element;
                                        break;
                                    // Turns the words written by Export back into the separator
                                    // characters, e.g. "semicolon" becomes ";"; any other text is
                                    // used unchanged.
                                    case 7:
                                    {
                                        string separator = "";

                                        if (element == "semicolon")
                                        {
                                            separator = ";";
                                        }
                                        else if (element == "comma")
                                        {
                                            separator = ",";
                                        }
                                        else if (element == "point")
                                        {
                                            separator = ".";
                                        }
                                        else
                                        {
                                            separator = element;
                                        }

                                        entry.CsvSeparator = separator;
                                        break;
                                    }
                                    case 8:
                                        entry.Tag = element;
                                        break;
                                    // Splitting "Id&int|Val&string|" on '|' gives "Id&int",
                                    // "Val&string" and an empty last piece; the empty piece does
                                    // not split into two parts and is skipped.
                                    case 9:
                                    {
                                        string[] cols = element.Split(new char[] {'|'});

                                        foreach (var col in cols)
                                        {
                                            string[] nameAndType = col.Split(new char[] {'&'});
                                            // Pieces without exactly one '&' are dropped without
                                            // notice.
                                            if (nameAndType.Length != 2)
                                                continue;

                                            string columnName = nameAndType[0];
                                            string columnType = nameAndType[1];
                                            ColumnInfo cInfo =
                                                new ColumnInfo(columnName, columnType);
                                            entry.ColumnInfos.Add(cInfo);
                                        }

                                        break;
                                    }
                                }
                            }

                            // Rows of any other type are read but not imported.
                            if (entry.Type == "Database" ||
                                entry.Type == "CSV" ||
                                entry.Type == "Tag")
                            {
                                facts2Import.Add(entry);
                            }
                        }

                        s = sr.ReadLine();
                        count++;
                    }

                    // Changes are applied, and CompoundDoEvent raised, only when at least one row
                    // qualifies, so an empty file raises no event.
                    if (facts2Import.Count > 0)
                    {
                        CompoundDoEvent?.Invoke(true);
                        foreach (Fact f in facts2Import)
                        {
                            // Tag facts get their class code from CreateClassTag using name, tag
                            // and columns; the others get it from CreateClass.
                            if (f.Type == "Tag")
                            {
                                f.ClassCode = RbsHelper.CreateClassTag(f.Name, f.Tag,
                                    f.ColumnInfos, null);
                            }
                            else
                            {
                                // Database facts use the table name as the class name and CSV
                                // facts use the file name without its extension, so
                                // "data\Orders.csv" gives "Orders"; a CSV fact with no path gets
                                // an empty name.
                                string valorClass = "";

                                if (f.Type == "Database")
                                {
                                    valorClass = f.DbTable;
                                }
                                else if (!string.IsNullOrEmpty(f.CsvPath))
                                {
                                    valorClass = Path.GetFileNameWithoutExtension(f.CsvPath);
                                }

                                f.ClassCode = RbsHelper.CreateClass(valorClass,
                                    f.ColumnInfos);
                            }

                            // Names are compared in upper case, so an imported "Pump" replaces an
                            // existing "PUMP".
                            var fact = FactsConfiguration.Facts.FirstOrDefault(
                                x =>
                                    x.Name.ToUpper() ==
                                    f.Name.ToUpper());

                            if (fact == null)
                                FactsConfiguration.Facts.Add(f);
                            else
                            {
                                // Removing and inserting at the same index keeps the replaced
                                // fact's place in the list.
                                int index = FactsConfiguration.Facts.IndexOf(fact);
                                FactsConfiguration.Facts.Remove(fact);
                                FactsConfiguration.Facts.Insert(index, f);
                            }
                        }

                        CompoundDoEvent?.Invoke(false);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.MessageSeverity.Error,
                    string.Format(
                        StringTable.Rbs_Import_Fact_Error,
                         ex.Message));
            }
            finally
            {
                if (sr != null)
                    sr.Close();
            }
        }

        #endregion //Import

        #region Grid Item Edıt

        #region Grid Item Copy

        /// <summary>
        /// Builds a name not used by any fact by adding 1, 2, 3... to the trimmed name; "Fact"
        /// becomes "Fact1", or "Fact2" if "Fact1" exists, and copying "Fact1" gives "Fact11".
        /// </summary>
        private string UniqueItemClone(string name)
        {
            int i = 0;
            string newName = string.Empty;

            // A null name returns an empty string without searching.
            if (name == null)
                return newName;

            name = name.Trim();
            // The loop ends only when no fact's name matches the candidate, ignoring case.
            do
            {
                i = i + 1;

                newName = name + (i).ToString();
            } while (FactsConfiguration.Facts.FirstOrDefault(
                x =>
                    x.Name.ToUpper() ==
                    newName.ToUpper()) !=
                     null);

            return newName;
        }

        /// <summary>
        /// Adds a clone of the fact bound to the button's Tag under a unique name; this change does
        /// not raise CompoundDoEvent.
        /// </summary>
        private void CopyClick(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button fromSender))
                return;

            if (!(fromSender.Tag is Fact old))
                return;

            // The clone's name is replaced before it is added, so the list never holds two facts
            // with equal names from a copy.
            var newFact = old.Clone();

            newFact.Name = UniqueItemClone(newFact.Name);
            FactsConfiguration.Facts.Add(newFact);
        }

        #endregion //Grid Item Copy

        #region Grid Item New

        /// <summary>
        /// Opens NewFactDlg for the fact bound to the button and, on OK, copies the dialog's result
        /// into that same Fact object, so the grid row keeps its identity.
        /// </summary>
        private void gNew_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button from))
                return;

            var f = from.Tag as Fact;
            if (f == null)
                return;

            NewFactDlg newFactDlg = new NewFactDlg(f);
            // The dialog calls ValidateFactName to check names; the callback is removed again
            // after the dialog closes.
            newFactDlg.RegisterValidateFactName(ValidateFactName);

            newFactDlg.ShowDialog();

            // Cancelling leaves the fact unchanged and raises no event.
            if (newFactDlg.DialogResult == true)
            {
                CompoundDoEvent?.Invoke(true);
                f.Copy(newFactDlg.NewFact);
                CompoundDoEvent?.Invoke(false);
            }

            newFactDlg.UnregisterValidateFactName(ValidateFactName);
        }

        #region ValidateName

        /// <summary>
        /// True when no fact has this name, comparing in upper case; null is rejected.
        /// </summary>
        private bool ValidateFactName(string name)
        {
            if (name == null)
            {
                return false;
            }

            // The search also covers the fact being edited, so the name it already has counts as
            // taken.
            return FactsConfiguration.Facts.FirstOrDefault(
                       x =>
                           x.Name.ToUpper() ==
                           name.ToUpper()) == null;
        }

        #endregion

        #endregion //Grid Item New

        #region Grid Item Edit

        /// <summary>
        /// Puts the fact bound to the clicked button in a one-item list and passes it to
        /// Delete(List), which asks for confirmation and removes it.
        /// </summary>
        private void gEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is Button from))
                return;

            // Goes through the list overload so the same confirmation and CompoundDoEvent bracket
            // apply.
            var toDelete = new List<Fact>();
            var f = from.Tag as Fact;
            if (f == null)
            {
                return;
            }

            toDelete.Add(f);
            Delete(toDelete);
        }

        #endregion //Grid Item Edit

        #region Grid Item Delete

        /// <summary>
        /// On the Delete key, removes every selected row that is a Fact after one confirmation;
        /// other keys do nothing.
        /// </summary>
        private void gFacts_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Delete)
                return;

            var toDelete = new List<Fact>();

            // Items are first copied into a list, because removing facts from the source while
            // walking SelectedItems would change that collection.
            foreach (var i in gridFacts.SelectedItems)
            {
                var f = i as Fact;

                if (f != null)
                    toDelete.Add(f);
            }

            Delete(toDelete);
        }

        /// <summary>
        /// Asks once for the whole list; if the answer is not Yes, nothing is removed and no event
        /// is raised. An empty list still shows the question.
        /// </summary>
        private void Delete(List<Fact> toDelete)
        {
            // Ask for confirmation
            MessageBoxResult result = CustomMessageBox.Show(
                StringTable.RBS_Facts_SureDelete,
                StringTable.RBS_Facts_Fact, MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
                return;

            // The bracket lets subscribers treat all removals in the list as one batch.
            CompoundDoEvent?.Invoke(true);
            foreach (var fact in toDelete)
                Delete(fact);
            CompoundDoEvent?.Invoke(false);
        }

        /// <summary>
        /// Removes one fact from the configuration; null is ignored.
        /// </summary>
        private void Delete(Fact fact)
        {
            if (fact == null)
                return;

            FactsConfiguration.Facts.Remove(fact);
        }

        #endregion //Grid Item Delete

        #endregion //Grid Item Edıt

        #region Data Grid Related

        /// <summary>
        /// Shows list through a ListCollectionView whose filter is OnFilterCSVData; a null list
        /// leaves the grid as it was.
        /// </summary>
        public void FillDataGrid(PHIObservableCollection<Fact> list)
        {
            if (list is null)
            {
                return;
            }

            // A new view starts with no sort, while _headersFilters is kept, so existing filters
            // still apply to the new view.
            this._listCollection = new ListCollectionView(list);
            this._listCollection.Filter =
              new Predicate<object>(this.OnFilterCSVData);

            gridFacts.ItemsSource = this._listCollection;
        }

        /// <summary>
        /// Enter applies the text in the header's filter box to that column; Escape moves focus
        /// back to the grid; other keys are not handled.
        /// </summary>
        private void HeaderFilter_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter is marked handled even when the sender is not a PhiTextBox, so it does not
            // reach the grid.
            if (e.Key == Key.Return)
            {
                var textBox = sender as PhiTextBox;

                if (textBox != null && textBox.TextBox != null)
                {
                    string header = FindColumnHeader(textBox);
                    HeaderFilter_UpdateFilter(header, textBox.TextBox.Text);
                }

                e.Handled = true;
                return;
            }

            if (e.Key != Key.Escape)
            {
                return;
            }

            // Escape only moves focus; the typed text stays and no filter changes.
            gridFacts.Focus();

            e.Handled = true;
        }

        /// <summary>
        /// Finds the column-header text for an element placed in a template, through its templated
        /// parent ContentPresenter; null when there is no such presenter.
        /// </summary>
        private string FindColumnHeader(FrameworkElement element)
        {
            if (element != null)
            {
                ContentPresenter contentPresenter =
                    element.TemplatedParent as ContentPresenter;
                if (contentPresenter != null)
                {
                    return ExtractHeaderName(contentPresenter);
                }
            }

            return null;
        }

        /// <summary>
        /// A presenter inside a MenuItem is resolved through the menu structure; one inside a
        /// DataGridColumnHeader uses the header's Content as text; anything else gives null.
        /// </summary>
        private string ExtractHeaderName(ContentPresenter presenter)
        {
            if (presenter == null)
            {
                return null;
            }

            if (presenter.TemplatedParent is MenuItem)
            {
                return ExtractHeaderName((MenuItem)presenter.TemplatedParent);
            }

            if (presenter.TemplatedParent is DataGridColumnHeader)
            {
                DataGridColumnHeader headerTemplate =
                    (DataGridColumnHeader)presenter.TemplatedParent;
                if (headerTemplate.Content != null)
                {
                    return headerTemplate.Content.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the Menu above the item (through one parent MenuItem, or directly), then expects a
        /// Grid above the menu whose first child is a TextBlock; that TextBlock's text is the
        /// header name, and any other layout gives null.
        /// </summary>
        private string ExtractHeaderName(MenuItem menuItem)
        {
            if (menuItem == null)
            {
                return null;
            }

            Menu menu;
            // Handles both a submenu entry (MenuItem → MenuItem → Menu) and a top-level item
            // (MenuItem → Menu).
            MenuItem parentItem = menuItem.Parent as MenuItem;

            if (parentItem != null)
            {
                menu = parentItem.Parent as Menu;
            }
            else
            {
                menu = menuItem.Parent as Menu;
            }

            if (menu != null)
            {
                if (menu.Parent is Grid)
                {
                    Grid grid = (Grid)menu.Parent;
                    if (grid.Children.Count > 0)
                    {
                        // Only the first child of the grid is checked; a TextBlock elsewhere in
                        // the grid is ignored.
                        var header = grid.Children[0] as TextBlock;

                        if (header != null)
                            return header.Text;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the PhiTextBox named "ptbFilter" in the template of the presenter holding element;
        /// null when element has no ContentPresenter parent.
        /// </summary>
        private PhiTextBox FindPhiTextBox(FrameworkElement element)
        {
            if (element != null)
            {
                ContentPresenter cp =
                    element.TemplatedParent as ContentPresenter;
                if (cp != null)
                {
                    return cp.ContentTemplate.FindName("ptbFilter",
                        cp) as PhiTextBox;
                }
            }

            return null;
        }

        /// <summary>
        /// Stores or clears the filter for one column, then refreshes the view, returns focus to
        /// the grid and updates the header icons. A non-empty filter adds or replaces the entry; an
        /// empty or null filter removes it.
        /// </summary>
        private void HeaderFilter_UpdateFilter(string header,
            string filter)
        {
            // A cell still being edited is committed first; refreshing a ListCollectionView during
            // an edit throws an InvalidOperationException.
            if (gridFacts != null && gridFacts.CurrentItem != null)
            {
                DataGridCell cell = DataGridHelper.GetCell(gridFacts,
                    gridFacts.Items.IndexOf(gridFacts.CurrentItem),
                    gridFacts.CurrentColumn.DisplayIndex);

                if (cell != null && cell.IsEditing)
                {
                    cell.IsEditing = false;
                    gridFacts.CommitEdit();
                }
            }

            if (this._headersFilters == null)
            {
                this._headersFilters = new Dictionary<string, string>();
            }

            if (this._headersFilters.ContainsKey(header))
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    this._headersFilters[header] = filter;
                }
                else
                {
                    this._headersFilters.Remove(header);
                }
            }
            else if (!string.IsNullOrEmpty(filter))
            {
                this._headersFilters.Add(header, filter);
            }

            // Refresh runs OnFilterCSVData again for every fact.
            _listCollection.Refresh();

            gridFacts.Focus();

            // Icons are updated after the dictionary changes, so they show the filter that was
            // just applied or cleared.
            UpdateHeaderIcons();
        }

        /// <summary>
        /// Filter for the view: a row is shown only if it matches every stored filter. Matching
        /// ignores case, and headers other than Name, Enabled, Description and Type are ignored.
        /// With no filters, or for an item that is not a Fact, the row is shown.
        /// </summary>
        private bool OnFilterCSVData(object o)
        {
            // Null until the first filter is applied; an emptied dictionary also shows every row.
            if (_headersFilters is null)
            {
                return true;
            }

            Fact row = o as Fact;

            // A placeholder row that is not a Fact is never hidden.
            if (row is null)
            {
                return true;
            }

            bool returnValue = true;

            // Once a filter fails, returnValue stays false and the later checks are skipped.
            foreach (var kvp in _headersFilters)
            {
                // Both the pattern and the cell are upper-cased, so "pump" matches "Pump".
                string value = kvp.Value.ToUpper();

                // Keys are the localized header texts, so they are compared with the same
                // StringTable entries the column headers use.
                if (kvp.Key == StringTable.RBS_Facts_Name)
                {
                    if (returnValue)
                    {
                        returnValue = Like(value,
                            row.Name.ToUpper());
                    }
                }
                else if (kvp.Key == StringTable.RBS_Facts_Enabled)
                {
                    var prop = row.Enabled.ToString();

                    if (returnValue)
                    {
                        returnValue = Like(value, prop.ToUpper());
                    }
                }
                else if (kvp.Key == StringTable.RBS_Facts_Description)
                {
                    if (returnValue)
                    {
                        // A null description gives null here, and Like returns false for null, so
                        // a row with no description is hidden while a Description filter is set.
                        returnValue = Like(value,
                            row.Description?.ToUpper());
                    }
                }
                else if (kvp.Key == StringTable.RBS_Facts_Type)
                {
                    if (returnValue)
                    {
                        returnValue = Like(value,
                            row.Type.ToUpper());
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Matches cell against a pattern where '?' stands for one character and '*' for any run. A
        /// pattern with neither is treated as "contains": "ORD" becomes "*ORD*", then
        /// "^.*[O][R][D].*$", which matches "ORDERS". A null pattern or cell gives false.
        /// </summary>
        private bool Like(string value,
            string cell)
        {
            string sExpr = null;
            var iC = 0;
            const char wildMark = '?';
            const char starMark = '*';

            // Returning false makes OnFilterCSVData hide the row.
            if (value is null || cell is null)
                return false;

            // Only patterns with no wildcard at all get stars added; "ORD?" stays anchored and
            // matches only four-character values starting with ORD.
            if (!value.Contains("?")
                && !value.Contains("*"))
            {
                value = starMark + value + starMark;
            }

            // The ^ and $ anchors make the whole cell match the pattern, not just part of it.
            sExpr = "^";
            for (iC = 0; iC < value.Length; iC++)
            {
                char oC = value[iC];
                switch (oC)
                {
                    case wildMark:
                        sExpr = sExpr + ".";
                        break;
                    case starMark:
                        sExpr = sExpr + ".*";
                        break;
                    default:
                        // Each other character is escaped and put in a one-character class, so
                        // regex symbols such as '.' or '+' typed by the user match only
                        // themselves.
                        sExpr = sExpr + "[" + Regex.Escape(oC.ToString()) + "]";
                        break;
                }
            }

            sExpr = sExpr + "$";

            // A new Regex is built for every row and every filter on each refresh.
            Regex rx = new Regex(sExpr);

            return rx.IsMatch(cell);
        }

        /// <summary>
        /// Empties the filter box of the header that holds the button; the stored filter does not
        /// change until ApplyFilter_Click or Enter.
        /// </summary>
        private void Clear_Click(object sender,
            RoutedEventArgs e)
        {
            if (!(sender is Button header))
            {
                return;
            }

            PhiTextBox ptbFilter = this.FindPhiTextBox(header);

            if (ptbFilter is null)
            {
                return;
            }

            // Only the text is cleared; the grid is not refreshed here.
            ptbFilter.Valor = "";
        }

        /// <summary>
        /// Applies the text in the header's filter box to its column and closes the header submenu.
        /// </summary>
        private void ApplyFilter_Click(object sender,
            RoutedEventArgs e)
        {
            if (!(sender is Button button))
            {
                return;
            }

            string header = this.FindColumnHeader(button);
            PhiTextBox ptbFilter = this.FindPhiTextBox(button);

            if (ptbFilter is null)
            {
                return;
            }

            // An empty box removes the column's filter, as described at HeaderFilter_UpdateFilter.
            this.HeaderFilter_UpdateFilter(header, ptbFilter.Valor);
            this.CloseFilterMenu(button);
        }

        /// <summary>
        /// Puts the text of the filter last applied to this column back into the box, or empties it
        /// when none is stored, then closes the submenu, so unapplied edits are dropped.
        /// </summary>
        private void CancelFilter_Click(object sender,
            RoutedEventArgs e)
        {
            if (!(sender is Button button))
            {
                return;
            }

            string header = this.FindColumnHeader(button);
            PhiTextBox ptbFilter = this.FindPhiTextBox(button);

            if (ptbFilter is null)
            {
                return;
            }

            // TryGetValue runs only when the dictionary exists; before any filter has been applied
            // the box is simply cleared.
            if (this._headersFilters != null &&
                this._headersFilters.TryGetValue(header, out string filter))
            {
                ptbFilter.Valor = filter;
            }
            else
            {
                ptbFilter.Valor = "";
            }

            this.CloseFilterMenu(button);
        }

        /// <summary>
        /// Closes the submenu that holds element by walking presenter → MenuItem → parent MenuItem;
        /// if any link is missing, nothing is closed.
        /// </summary>
        private void CloseFilterMenu(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            ContentPresenter presenter = element.TemplatedParent as ContentPresenter;
            if (presenter == null)
            {
                return;
            }

            MenuItem menuItem = presenter.TemplatedParent as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // Only a submenu is closed; for a top-level item nothing changes.
            MenuItem parentItem = menuItem.Parent as MenuItem;
            if (parentItem != null)
            {
                parentItem.IsSubmenuOpen = false;
            }
        }

        /// <summary>
        /// Sorts the view by the clicked column, ascending, replacing any earlier sort, then
        /// updates the header icons and scrolls to the first row.
        /// </summary>
        private void gSortAscending_Click(object sender,
            RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement header))
            {
                return;
            }

            string headerName = this.FindColumnHeader(header);

            if (string.IsNullOrEmpty(headerName))
            {
                return;
            }

            // Editing is cancelled and selection cleared before the sort; changing
            // SortDescriptions refreshes the view, which is not allowed during an open add or
            // edit.
            gridFacts.CancelEdit();
            gridFacts.UnselectAll();
            gridFacts.UnselectAllCells();

            // The view's own open add or edit transactions are committed for the same reason.
            if (this._listCollection.IsAddingNew)
            {
                this._listCollection.CommitNew();
            }

            if (this._listCollection.IsEditingItem)
            {
                this._listCollection.CommitEdit();
            }

            // Only one sort key is kept; UpdateHeaderIcons and UpdateSortMark read just
            // SortDescriptions[0].
            this._listCollection.SortDescriptions.Clear();
            this._listCollection.SortDescriptions.Add(
                new SortDescription(
                    this.NormalizeProperty(headerName),
                    ListSortDirection.Ascending)
            );

            // Icons are updated after the new sort description is in place so they show the new
            // state.
            this.UpdateHeaderIcons();

            // Scrolling is skipped when the filter leaves no rows.
            if (gridFacts.Items.Count > 0)
            {
                gridFacts.ScrollIntoView(gridFacts.Items[0]);
            }
        }

        /// <summary>
        /// Same steps as gSortAscending_Click with a descending sort.
        /// </summary>
        private void gSortDescending_Click(object sender,
            RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement header))
            {
                return;
            }

            string headerName = this.FindColumnHeader(header);

            if (string.IsNullOrEmpty(headerName))
            {
                return;
            }

            gridFacts.CancelEdit();
            gridFacts.UnselectAll();
            gridFacts.UnselectAllCells();

            if (this._listCollection.IsAddingNew)
            {
                this._listCollection.CommitNew();
            }

            if (this._listCollection.IsEditingItem)
            {
                this._listCollection.CommitEdit();
            }

            // Replaces any earlier sort with one descending key on the column's property.
            this._listCollection.SortDescriptions.Clear();
            this._listCollection.SortDescriptions.Add(
                new SortDescription(
                    this.NormalizeProperty(headerName),
                    ListSortDirection.Descending)
            );

            this.UpdateHeaderIcons();

            if (gridFacts.Items.Count > 0)
            {
                gridFacts.ScrollIntoView(gridFacts.Items[0]);
            }
        }

        /// <summary>
        /// Turns localized header text into the Fact property name used for sorting; any other
        /// text, null or empty is returned unchanged.
        /// </summary>
        private string NormalizeProperty(string property)
        {
            if (!string.IsNullOrEmpty(property))
            {
                if (property == StringTable.RBS_Facts_Name)
                {
                    property = "Name";
                }
                else if (property == StringTable.RBS_Facts_Enabled)
                {
                    property = "Enabled";
                }
                else if (property == StringTable.RBS_Facts_Description)
                {
                    property = "Description";
                }
                else if (property == StringTable.RBS_Facts_Type)
                {
                    property = "Type";
                }
            }

            return property;
        }

        /// <summary>
        /// Sets the image of each registered header menu item to show the column's state: filtered
        /// and sorted, filtered only, sorted ascending or descending, or neither (drop_down).
        /// </summary>
        private void UpdateHeaderIcons()
        {
            // Only the first sort description counts, matching the single key set by the sort
            // handlers.
            bool isSorted = this._listCollection != null &&
                            this._listCollection.SortDescriptions.Count > 0;

            // Items registered by CM_OnLoaded keep their header text in Tag; an item without a Tag
            // gets the drop_down icon.
            foreach (var menuItem in this._contextMenu)
            {
                bool ascending = false;
                bool descending = false;
                bool filtered = false;

                // Header text is turned into a property name for comparison with the sort, but the
                // filter check uses the raw header text, because _headersFilters is keyed by
                // header text.
                if (menuItem.Tag != null)
                {
                    string header = menuItem.Tag.ToString();

                    if (isSorted)
                    {
                        string propertyName = NormalizeProperty(header);
                        // The sort matches this column only when PropertyName equals the
                        // normalized header.
                        SortDescription sort = this._listCollection.SortDescriptions[0];

                        if (sort.PropertyName == propertyName)
                        {
                            ascending = sort.Direction == ListSortDirection.Ascending;
                            descending = sort.Direction == ListSortDirection.Descending;
                        }
                    }

                    if (this._headersFilters != null &&
                        this._headersFilters.ContainsKey(header))
                    {
                        filtered = true;
                    }
                }

                Image icon = menuItem.Header as Image;

                if (icon == null)
                {
                    continue;
                }

                // A filtered column uses the filter icons, which have ascending and descending
                // variants; otherwise the plain sort icons or drop_down are used.
                if (filtered)
                {
                    if (ascending)
                    {
                        // The image is reloaded only when the current source path does not already
                        // end in the wanted file, so unchanged headers keep their bitmap.
                        if (!icon.Source.ToString().Contains("/filter_sort_asc.png"))
                        {
                            icon.Source = Res.LoadBmpPackedImage(
                                "/Icons/filter_sort_asc.png", "TagsEditor");
                        }
                    }
                    else if (descending)
                    {
                        if (!icon.Source.ToString().Contains("/filter_sort_desc.png"))
                        {
                            icon.Source = Res.LoadBmpPackedImage(
                                "/Icons/filter_sort_desc.png", "TagsEditor");
                        }
                    }
                    else
                    {
                        if (!icon.Source.ToString().Contains("/filter.png"))
                        {
                            icon.Source = Res.LoadBmpPackedImage(
                                "/Icons/filter.png", "TagsEditor");
                        }
                    }
                }
                else if (ascending)
                {
                    if (!icon.Source.ToString().Contains("/sort_asc.png"))
                    {
                        icon.Source = Res.LoadBmpPackedImage(
                            "/Icons/sort_asc.png", "TagsEditor");
                    }
                }
                else if (descending)
                {
                    if (!icon.Source.ToString().Contains("/sort_desc.png"))
                    {
                        icon.Source = Res.LoadBmpPackedImage(
                            "/Icons/sort_desc.png", "TagsEditor");
                    }
                }
                else
                {
                    if (!icon.Source.ToString().Contains("/drop_down.png"))
                    {
                        icon.Source = Res.LoadBmpPackedImage(
                            "/Icons/drop_down.png", "TagsEditor");
                    }
                }
            }
        }

        /// <summary>
        /// Registers each loaded header menu item in _contextMenu with its header text in Tag, so
        /// UpdateHeaderIcons can find it; menus tagged Duplicate, Edit or Delete are hidden and not
        /// registered.
        /// </summary>
        private void CM_OnLoaded(object sender,
            RoutedEventArgs e)
        {
            MenuItem m = sender as MenuItem;

            if (m == null)
            {
                return;
            }

            Menu menu = m.Parent as Menu;

            if (menu == null)
            {
                return;
            }

            // Those three tags mark menus in the action columns, which carry no sort or filter.
            if (menu.Tag != null)
            {
                string tag = menu.Tag.ToString();

                // The tags are compared with the localized strings, so they must use the same
                // StringTable entries.
                if (tag == StringTable.RBS_Facts_Duplicate ||
                    tag == StringTable.RBS_Facts_Edit ||
                    tag == StringTable.RBS_Facts_Delete)
                {
                    menu.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            // An item whose header text cannot be found is not registered and keeps its icon
            // unchanged.
            string header = this.ExtractHeaderName(m);

            if (string.IsNullOrEmpty(header))
            {
                return;
            }

            // UpdateHeaderIcons later reads the header back from Tag.
            m.Tag = header;
            _contextMenu.Add(m);
        }

        /// <summary>
        /// Shows or hides the ascending check mark when the menu item loads.
        /// </summary>
        private void gSortAsc_OnLoad(object sender,
            RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi != null)
            {
                this.UpdateSortMark(mi, ListSortDirection.Ascending);
            }
        }

        /// <summary>
        /// Shows or hides the descending check mark when the menu item loads.
        /// </summary>
        private void gSortDes_OnLoad(object sender,
            RoutedEventArgs e)
        {
            var mi = sender as MenuItem;
            if (mi != null)
            {
                this.UpdateSortMark(mi, ListSortDirection.Descending);
            }
        }

        /// <summary>
        /// Makes the Rectangle in the item's icon Grid visible only when the view is sorted by this
        /// item's column in this direction, and hides it otherwise.
        /// </summary>
        private void UpdateSortMark(MenuItem menuItem,
            ListSortDirection direction)
        {
            if (menuItem == null)
            {
                return;
            }

            string header = this.ExtractHeaderName(menuItem);

            if (string.IsNullOrEmpty(header))
            {
                return;
            }

            // With no sort active the method returns without touching the mark, which keeps its
            // visibility from before.
            if (this._listCollection == null ||
                this._listCollection.SortDescriptions.Count <= 0)
            {
                return;
            }

            // The mark is the first Rectangle found in the visual tree below the icon Grid;
            // without a Grid icon or Rectangle nothing changes.
            Grid iconGrid = menuItem.Icon as Grid;

            if (iconGrid == null)
            {
                return;
            }

            System.Windows.Shapes.Rectangle mark =
                WPFHelper.FindVisualChild<System.Windows.Shapes.Rectangle>(iconGrid);

            if (mark == null)
            {
                return;
            }

            // Header text is normalized so it can be compared with SortDescription.PropertyName.
            string propertyName = this.NormalizeProperty(header);
            SortDescription sort = this._listCollection.SortDescriptions[0];

            // Both direction and column must match; the descending item of the sorted column is
            // hidden.
            if (sort.Direction == direction && sort.PropertyName == propertyName)
            {
                mark.Visibility = Visibility.Visible;
            }
            else
            {
                mark.Visibility = Visibility.Collapsed;
            }
        }

        #endregion ////Data Grid Related

        #region Dispose

        /// <summary>
        /// SuppressFinalize follows the standard dispose pattern; the cleanup itself is done in
        /// Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the filter dictionary, registered menu items and view; later calls return at
        /// once. Methods that use _listCollection or _contextMenu should not be called after
        /// disposing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Makes Dispose safe to call repeatedly.
            if (_disposed)
                return;

            // The fields are cleared only for an explicit Dispose call; when disposing is false
            // only the flag is set.
            if (disposing)
            {
                if (_headersFilters != null)
                {
                    _headersFilters.Clear();
                    _headersFilters = null;
                }

                if (_contextMenu != null)
                {
                    _contextMenu.Clear();
                    _contextMenu = null;
                }

                _listCollection = null;
            }

            // The flag is set in both cases so cleanup does not run a second time.
            _disposed = true;
        }

        #endregion //Dispose
    }
}
