/*
 * Shows a language document as an editable table and writes every table edit back into the
 * document's language dictionaries. FillView rebuilds the whole table from the document and runs
 * again after any change to the set of languages or keys, which discards grid state such as the
 * current cell. Column headers come from the column captions. The language to remove comes from
 * the current grid column, and new language names arrive through the name dialog's notification.
 * Every change sets the document's IsDirty flag; saving is left to the document.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ConfigSuite.Internationalization;
using WPFHelpers.Dialogs;
using WPFHelpers.MockHelper;

namespace LanguageEditor
{
    /// <summary>
    /// The language document's texts: one row a key, one column a language. Column c0 of the table
    /// holds the key, column c(i+1) the texts of Languages[i]; every edit is written back to the
    /// document.
    /// </summary>
    public partial class LanguageView : UserControl
    {
        private LanguageDocument document;
        private DataTable texts;
        /// <summary>
        /// True while FillView runs, so the application-language handler ignores the selection
        /// changes that FillView itself causes.
        /// </summary>
        private bool filling;

        public LanguageView(LanguageDocument document)
        {
            InitializeComponent();
            Document = document;
        }

        public LanguageDocument Document
        {
            get { return document; }
            set
            {
                document = value;
                FillView();
            }
        }

        private void FillView()
        {
            filling = true;
            cbEnabled.IsChecked = document.IsLanguageEnabled;
            cbApplicationLanguage.ItemsSource = document.LanguagesNames;
            cbApplicationLanguage.SelectedItem = document.ApplicationLanguage;

            List<Language> languages = document.Languages;
            texts = new DataTable();
            // Columns are named c0, c1 and so on, never after the languages; the headers come from
            // the captions through OnAutoGeneratingColumn.
            texts.Columns.Add("c0").Caption = StringTable.DisplayName_Text;
            for (int i = 0; i < languages.Count; i++)
            {
                texts.Columns.Add("c" + (i + 1)).Caption = languages[i].Name;
            }
            // One row per key found in any language, in first-seen order. For example, English {a,
            // b} and German {b, c} give rows a, b and c, with German's text for a shown as empty.
            foreach (string key in languages.SelectMany(language => language.Dictionary.Keys).Distinct().ToList())
            {
                DataRow row = texts.NewRow();
                row[0] = key;
                for (int i = 0; i < languages.Count; i++)
                {
                    string text;
                    languages[i].Dictionary.TryGetValue(key, out text);
                    row[i + 1] = text ?? "";
                }
                texts.Rows.Add(row);
            }
            // Rows are accepted and the handlers attached only after filling, so building the
            // table writes nothing back to the document.
            texts.AcceptChanges();
            texts.RowChanged += OnTextsChanged;
            texts.RowDeleted += OnTextsChanged;
            dgTexts.ItemsSource = texts.DefaultView;
            filling = false;
        }

        private void OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = texts.Columns[e.PropertyName].Caption;
        }

        private void OnTextsChanged(object sender, DataRowChangeEventArgs e)
        {
            // Each language's dictionary is rebuilt from the whole table, not just from the row
            // that changed.
            for (int i = 0; i < document.Languages.Count; i++)
            {
                Dictionary<string, string> dictionary = document.Languages[i].Dictionary;
                dictionary.Clear();
                foreach (DataRow row in texts.Rows)
                {
                    // A deleted row's values cannot be read, so the row is skipped. Empty keys are
                    // dropped, and when a key appears in several rows the first row's text wins.
                    string key = row.RowState == DataRowState.Deleted ? null : row[0] as string;
                    if (!string.IsNullOrEmpty(key) && !dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, row[i + 1] as string ?? "");
                    }
                }
            }
            document.IsDirty = true;
        }

        private void OnEnabledClick(object sender, RoutedEventArgs e)
        {
            document.IsLanguageEnabled = cbEnabled.IsChecked == true;
            document.IsDirty = true;
        }

        private void OnApplicationLanguageChanged(object sender, SelectionChangedEventArgs e)
        {
            if (filling || cbApplicationLanguage.SelectedItem == null)
            {
                return;
            }
            document.ApplicationLanguage = (string)cbApplicationLanguage.SelectedItem;
            document.IsDirty = true;
        }

        /// <summary>A key already written to the document's file is shown, untranslated.</summary>
        public void AddKey(string key)
        {
            // The view is rebuilt only when the document actually added the key.
            if (!string.IsNullOrEmpty(key) && document.AddKey(key))
            {
                FillView();
            }
        }

        public void MenuCommand(string command)
        {
            switch (command)
            {
                case "InsertLanguage":
                    InsertLanguage();
                    break;
                case "RemoveLanguage":
                    RemoveLanguage();
                    break;
                // Save and SaveAll both save only this document; other commands are ignored.
                case "Save":
                case "SaveAll":
                    document.Save();
                    break;
            }
        }

        private void InsertLanguage()
        {
            NameDialog dialog = new NameDialog();
            Mock.notification.genericWindow = dialog;
            Mock.notification.genericWOwner = Mock.MainWindow;
            // The window and its owner are placed on the shared notification before asking; if
            // AskName returns false nothing changes.
            if (!dialog.AskName())
            {
                return;
            }

            // Filled by Notification.GenericDialogClosed from the NameDialog's ReturnedName.
            string name = Mock.notification.nameDlgReturnedName;
            // A false result from AddLanguage is reported as a duplicate name, and the language is
            // not added.
            if (!document.AddLanguage(name))
            {
                CustomMessageBox.Show(Window.GetWindow(this), string.Format(StringTable.Duplicate_Name, name), StringTable.Language);
                return;
            }
            document.IsDirty = true;
            FillView();
        }

        /// <summary>Removes the language whose column holds the current cell.</summary>
        private void RemoveLanguage()
        {
            // Minus one because grid column 0 holds the keys. With no current column, IndexOf
            // gives -1, the index becomes -2 and nothing is removed.
            int index = dgTexts.Columns.IndexOf(dgTexts.CurrentColumn) - 1;
            if (index < 0 || index >= document.Languages.Count)
            {
                return;
            }
            document.RemoveLanguage(document.Languages[index]);
            document.IsDirty = true;
            FillView();
        }
    }
}
