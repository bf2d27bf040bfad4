/*
 * Runs a WPF dialog that creates or edits a Fact whose data comes from a database table, a CSV
 * file or a tag. The constructor either fills the controls from an existing fact and hides the
 * type choice, or prepares all three sources for a new fact. As the user picks a connection and
 * table, a CSV file or a tag, the shared _databaseColumns list and the generated _ClassName are
 * rebuilt through RbsHelper. On OK the name is checked, a new Fact is built from the common fields
 * plus the fields of the chosen type, the database manager is closed and DialogResult becomes
 * true, so callers read NewFact only after ShowDialog returns true.
 */
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Kernel.DataBaseHelper;
using Kernel.Helpers;
using Kernel.RuleBasedSystem;
using Microsoft.CodeAnalysis.CSharp;
using RuleBasedSystemEditor.Helpers;
using RuleBasedSystemEditor.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace RuleBasedSystemEditor.Dialogs
{
    /// <summary>
    /// Interaction logic for NewFactDlg.xaml
    /// </summary>
    public partial class NewFactDlg : Window
    {
        #region VARIABLES & PROPERTIES

        //****************************************
        public delegate bool ValidateFactNameHandler(string name);

        /// <summary>
        /// Optional duplicate-name check; while null no duplicate check runs, and
        /// IsGeneralDataValid calls it only after every local name rule has passed, treating false
        /// as a duplicate.
        /// </summary>
        private ValidateFactNameHandler _DelgValidateFactName; 
        /// <summary>
        /// Registra um metodo que valida o nome do fato
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterValidateFactName(ValidateFactNameHandler handler)
        {
            // When handlers already exist, any entry with the same method is removed before
            // adding, so registering the same method twice leaves a single entry instead of two.
            if (_DelgValidateFactName == null)
            {
                _DelgValidateFactName += handler;
            }
            else
            {
                UnregisterValidateFactName(handler);
                _DelgValidateFactName += handler;
            }
        }
        /// <summary>
        /// Remove o registro de um metodo que valida o nome do fato
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterValidateFactName(ValidateFactNameHandler handler)
        {
            if (_DelgValidateFactName != null)
            {
                var invocationList = _DelgValidateFactName.GetInvocationList();
                for (int i = 0; i < invocationList.Length; i++)
                {
                    // Entries are matched by Method only, and each match leads to one delegate
                    // subtraction of handler from the invocation list.
                    if (invocationList[i].Method == handler.Method)
                    {
                        _DelgValidateFactName -= handler;
                    }
                }
            }
        }

        //****************************************
        private Fact _newFact;
        /// <summary>
        /// Stays null until Btn_Ok_Click succeeds; it is always a freshly built Fact, never the one
        /// passed to the constructor.
        /// </summary>
        public Fact NewFact
        {
            get { return _newFact; }
            set { _newFact = value; }
        }

        //****************************************
        // DATA BASE
        private DatabaseManager _DbManager;
        /// <summary>
        /// Holds the connection keys bound to cbConnectionItems; CreateDatabaseSelection replaces
        /// it and btnNewDatabaseSelection_Click inserts into it.
        /// </summary>
        private ObservableCollection<string> _dataBaseKeys = new ObservableCollection<string>();
        /// <summary>
        /// Column list shared by all three source types: database, CSV and tag code each clear or
        /// replace it, the grids bind to it, and the class code and the saved Fact's ColumnInfos
        /// are built from it.
        /// </summary>
        private List<ColumnInfo> _databaseColumns = new List<ColumnInfo>();

        //****************************************
        private string _ClassName;

        //****************************************
        /// <summary>
        /// Nome do Fato. Caso esteja editando, esta propriedade serah diferente de vazia, caso esteja
        /// criando um Fato, o valor serah vazio
        /// </summary>
        private string _nameFact;

        #endregion

        #region CONSTRUTORES
        /// <summary>
        /// Events are attached before the data is loaded, so setting rbDatabase.IsChecked while
        /// loading also runs rbDatabase_Checked.
        /// </summary>
        public NewFactDlg(Fact fact)
        {
            InitializeComponent();

            rbDatabase.Checked += rbDatabase_Checked;
            tpTag.LostFocus += tpTag_LostFocus;

            // DATA
            if (fact != null) // Editando um fato
            {
                // Only set when editing; IsGeneralDataValid uses it to accept the unchanged name
                // without running the checks again.
                _nameFact = fact.Name;
                // The type cannot be changed while editing, so the radio group is hidden.
                gbTypes.Visibility = Visibility.Collapsed;

                // init selection type
                switch (fact.Type)
                {
                    // No radio button is set here because CreateDatabaseSelection checks
                    // rbDatabase itself.
                    case "Database":
                        CreateDatabaseSelection(fact);
                        break;
                    case "CSV":
                        rbCsv.IsChecked = true;
                        CreateCsvSelection(fact);
                        break;
                    case "Tag":
                        rbTag.IsChecked = true;
                        CreateTagSelection(fact);
                        break;
                }

                tbName.Text = fact.Name;
                tbDescription.Text = fact.Description;
                ckbEnabled.IsChecked = fact.Enabled;
                // Restoring the stored class code lets the class-code button show it before any
                // source is reloaded.
                _ClassName = fact.ClassCode;
            }
            else // Criando um novo fato
            {
                // All three sources are prepared; CreateDatabaseSelection checks rbDatabase,
                // making database the default type, CSV gets the culture separator and the tag is
                // cleared.
                CreateDatabaseSelection(null);
                CreateCsvSelection(null);
                CreateTagSelection(null);
            }

            // Settings
            cbTables.SelectionChanged += cbTables_SelectionChanged;
        }
        #endregion
        
        #region FUNÇÕES

        //*********************************************************
        private string GetType()
        {
            // Inside this class GetType() resolves to this method rather than Object.GetType; the
            // returned text is what Fact.Type stores and what the switches compare, and it is
            // empty when no radio button is checked.
            if (rbDatabase.IsChecked == true)
            {
                return "Database";
            }
            else if (rbCsv.IsChecked == true)
            {
                return "CSV";
            }
            else if (rbTag.IsChecked == true)
            {
                return "Tag";
            }
            
            return "";
        }
        
        //*********************************************************
        /// <summary>
        /// Verifica pendencias gerais
        /// </summary>
        /// <returns>true quando o nome do fato eh valido</returns>
        private bool IsGeneralDataValid()
        {
            string name = tbName.Text;
            string errorContent = "";
            ReservedWords keyWords = new ReservedWords();

            // Keeping the original name while editing is accepted at once, so a fact is never
            // reported as a duplicate of itself.
            if (name == _nameFact)
                return true;

            // Tag type names are rejected first; an empty name passes this test and is caught by
            // the empty-string check below.
            if (!IsAllowedFactName(name))
            {
                errorContent = string.Format(StringTable.NewFact_Error_ReservedName, name);
            }
            else
            {
                // The return value is not used; only keyWords.Error is read by the switch below.
                keyWords.IsValid(name, isExtensionGrid: false);

                if (string.IsNullOrWhiteSpace(name))
                {
                    errorContent = StringTable.StringValidationRules_EmptyorNullString;
                }
                else if (name.IndexOfAny(Constants.InvalidFolderChars) > -1)
                {
                    errorContent = string.Format(StringTable.StudioTreeNode_NodeName_InvalidChar, name);
                }
                else
                {
                    // Each reserved-word error maps to its own message; service errors add the
                    // service kind as a second format argument.
                    switch (keyWords.Error)
                    {
                        case ReservedWordsErrors.InvalidDigitAsInitialChar:
                            errorContent = StringTable.SaveFile_InvalidKeyWord_InvalidDigitAsInitialChar;
                            break;
                        case ReservedWordsErrors.CsvError:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord_ReservedFileName, name);
                            break;
                        case ReservedWordsErrors.RbsDefaultObject:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord_Object, name);
                            break;
                        case ReservedWordsErrors.ServiceAction:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_ServiceName);
                            break;
                        case ReservedWordsErrors.ServiceControl:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_GraphicName);
                            break;
                        case ReservedWordsErrors.ServiceEvent:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord_Service, name, StringTable.SaveFile_InvalidKeyWord_TriggerName);
                            break;
                        case ReservedWordsErrors.CSharpError:
                            errorContent = StringTable.SaveFile_InvalidKeyWord_CompilerReserved;
                            break;
                        case ReservedWordsErrors.InvalidName:
                        case ReservedWordsErrors.AlreadyExists:
                            errorContent = string.Format(StringTable.SaveFile_InvalidKeyWord, name);
                            break;
                        default:
                            // Reached only when no reserved-word error applies; Roslyn's
                            // identifier rule rejects names such as "a-b" that C# cannot use as a
                            // class name.
                            if (!Microsoft.CodeAnalysis.CSharp.SyntaxFacts.IsValidIdentifier(name))
                            {
                                errorContent = StringTable.Rbs_Fact_Error_InvalidIdentifier;
                            }
                            break;
                    }
                }

                if (string.IsNullOrEmpty(errorContent) && _DelgValidateFactName != null)
                {
                    if (!_DelgValidateFactName(name))
                    {
                        errorContent = string.Format(StringTable.Rbs_Fact_Error_DuplicateName, name);
                    }
                }
            }

            if (!string.IsNullOrEmpty(errorContent))
            {
                // All failures share one message box, and returning false keeps the dialog open
                // because Btn_Ok_Click stops.
                MessageBox.Show(string.Format(StringTable.Rbs_Fact_InvalidName, errorContent), StringTable.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Verifica se o nome nao eh reservado para os tipos de tag
        /// </summary>
        private bool IsAllowedFactName(string name)
        {
            // Empty names are allowed here so the caller can report them with the empty-string
            // message instead.
            if (string.IsNullOrEmpty(name))
                return true;

            // Both sides are upper-cased, so "svfacttag" or "TagString" are rejected just like the
            // listed spellings.
            if ("SvFactTag".ToUpper() == name.ToUpper())
                return false;

            switch (name.ToUpper())
            {
                case "TAG":
                case "TAGSTRING":
                case "TAGBOOLEAN":
                case "TAGINTEGER":
                case "TAGFLOAT":
                case "TAGDATETIME":
                case "SVACTION":
                    return false;
                default:
                    return true;
            }
        }

        private void Btn_Ok_Click(object sender, RoutedEventArgs e)
        {
            #region DATA VERIFICATION

            // Verifica condicoes gerais
            if (!IsGeneralDataValid()) return;

            #endregion

            #region CLASS CODE DATA

            Dictionary<string, string> tagDataTypeClass = null;

            if (rbDatabase.IsChecked == true)
            {
                // The class code is rebuilt with the current name because the name may have
                // changed after the columns were loaded.
                _ClassName = RbsHelper.CreateClass(tbName.Text, _databaseColumns);
            }
            else if (rbCsv.IsChecked == true)
            {
                // Without a CSV path the previous _ClassName is kept; the column-name check then
                // runs either way and stops the OK when a name fails.
                if (!string.IsNullOrEmpty(tbCsvPath.Text))
                {
                    _ClassName = RbsHelper.CreateClass(tbName.Text, _databaseColumns);
                }

                if (!CompareAndAddCsvColumn()) return;
            }
            else if (rbTag.IsChecked == true)
            {
                if (!string.IsNullOrEmpty(tpTag.TPNameTag))
                {
                    // CreateClassTag fills the cleared column list and tagDataTypeClass while
                    // building the class; with no tag chosen the dictionary stays null and
                    // _ClassName is kept.
                    _databaseColumns.Clear();
                    tagDataTypeClass = new Dictionary<string, string>();
                    _ClassName = RbsHelper.CreateClassTag(tbName.Text, tpTag.TPNameTag, _databaseColumns, tagDataTypeClass);
                }
            }

            #endregion

            #region COMMON DATA

            // Type-specific fields are filled afterwards by the switch; fields not set for a type
            // keep their default, e.g. CsvRelativePath is only set for CSV.
            NewFact = new Fact
            {
                Name = tbName.Text,
                Description = tbDescription.Text,
                Enabled = ckbEnabled.IsChecked.Value,
                Type = GetType(),
                ClassCode = _ClassName,
                TagDataTypeClass = tagDataTypeClass
            };

            #endregion

            #region TYPE DATA

            switch (NewFact.Type)
            {
                case "Database":
                    NewFact.DbConnectionItem = cbConnectionItems.SelectedValue?.ToString();
                    NewFact.DbTable = cbTables.SelectedValue?.ToString();
                    NewFact.CsvPath = "";
                    NewFact.CsvSeparator = "";
                    // A copy is stored so later changes to _databaseColumns while the dialog is
                    // open do not reach the saved fact.
                    NewFact.ColumnInfos = _databaseColumns != null ? new List<ColumnInfo>(_databaseColumns) : null;
                    NewFact.Tag = "";
                    break;
                case "CSV":
                    NewFact.DbConnectionItem = "";
                    NewFact.DbTable = "";
                    NewFact.CsvPath = tbCsvPath.Text;
                    NewFact.CsvSeparator = tbCsvSeparator.Text;
                    NewFact.CsvRelativePath = ckbCsvRelativePath.IsChecked.Value;
                    NewFact.ColumnInfos = _databaseColumns != null ? new List<ColumnInfo>(_databaseColumns) : null;
                    NewFact.Tag = "";
                    break;
                case "Tag":
                    NewFact.DbConnectionItem = "";
                    NewFact.DbTable = "";
                    NewFact.CsvPath = "";
                    NewFact.CsvSeparator = "";
                    NewFact.ColumnInfos = _databaseColumns != null ? new List<ColumnInfo>(_databaseColumns) : null;
                    NewFact.Tag = tpTag.TPNameTag;
                    break;
            }

            // The connection opened for browsing tables is closed before the dialog returns.
            if(_DbManager != null)
            {
                _DbManager.Close();
                _DbManager = null;
            }
            #endregion

            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return true.
            DialogResult = true;
        }

        private void Btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Recarrega as colunas conforme o tipo de fato selecionado
        /// </summary>
        private void btnReload_Click(object sender, RoutedEventArgs e)
        {
            if (rbDatabase.IsChecked == true)
            {
                // A database reload needs a selected table; with none nothing is reloaded.
                string tableName = cbTables.SelectedValue as string;

                if (tableName == null)
                    return;

                UpdateColumnInfos(tableName);
            }
            else if (rbCsv.IsChecked == true)
            {
                UpdateCsvColumnInfo();
            }
            else
            {
                // Any type other than database or CSV is treated as tag and rebuilds the tag
                // columns and class.
                LostFocusTpTag();
            }
        }

        private void btnClassCode_Click(object sender, RoutedEventArgs e)
        {
            // Shows whatever class code was last generated or restored; for a new fact with no
            // source loaded it may be empty.
            new ClassCodeDlg(_ClassName).ShowDialog();
        }

        private void CreateDatabaseSelection(Fact fact)
        {
            rbDatabase.IsChecked = true;

            // The key list is rebuilt from the project settings on every call, so connections
            // added elsewhere appear.
            _dataBaseKeys = new ObservableCollection<string>();

            foreach (var dbKey in ProjectSettingsHandler.DataBaseConnections)
            {
                _dataBaseKeys.Add(dbKey.Key);
            }

            cbConnectionItems.ItemsSource = _dataBaseKeys;

            // For a new fact only the connection list is prepared; table and columns are chosen
            // later by the user.
            if (fact == null)
                return;

            gbDbTableInfo.Visibility = Visibility.Visible;

            // A copy of the fact's columns is used so editing in the dialog does not change the
            // original fact.
            _databaseColumns = fact.ColumnInfos != null ? new List<ColumnInfo>(fact.ColumnInfos) : new List<ColumnInfo>();

            cbConnectionItems.SelectedValue = fact.DbConnectionItem;

            if (!string.IsNullOrEmpty(fact.DbTable))
            {
                cbTables.SelectedValue = fact.DbTable;
            }
            gridDbTableInfo.ItemsSource = _databaseColumns;
        }

        private void CreateCsvSelection(Fact fact)
        {
            if (fact == null)
            {
                // A new fact starts with the culture's list separator, for example "," in en-US
                // and ";" in many European cultures.
                tbCsvSeparator.Text = CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                return;
            }

            ckbCsvRelativePath.IsChecked = fact.CsvRelativePath;
            tbCsvPath.Text = fact.CsvPath;
            tbCsvSeparator.Text = fact.CsvSeparator;

            if (fact.ColumnInfos != null)
            {
                _databaseColumns = new List<ColumnInfo>(fact.ColumnInfos);
            }

            // The column grid is shown only when a path is stored; the columns are still loaded
            // into _databaseColumns.
            if (string.IsNullOrEmpty(tbCsvPath.Text))
                return;

            gridCsvInfo.ItemsSource = _databaseColumns;
            gbCsvTableInfo.Visibility = Visibility.Visible;
        }

        private void CreateTagSelection(Fact fact)
        {
            if (fact != null)
            {
                tpTag.TPNameTag = fact.Tag;
                _databaseColumns = fact.ColumnInfos != null ? new List<ColumnInfo>(fact.ColumnInfos) : new List<ColumnInfo>();
            }
            else
            {
                tpTag.TPNameTag = "";
            }
        }

        /// <summary>
        /// Prepara a selecao de DB quando o usuário seleciona DB no radiogroup
        /// </summary>
        private void rbDatabase_Checked(object sender, RoutedEventArgs e)
        {
            // Each time the database option becomes checked the connection list is rebuilt; the
            // current columns are not cleared.
            CreateDatabaseSelection(null);
        }

        /// <summary>
        /// Carrega as tabelas do banco de dados
        /// </summary>
        private void cbConnectionItems_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A non-string or missing selection yields null, and an empty key is also ignored, so
            // no manager is created for either.
            string key = cbConnectionItems.SelectedValue as string;

            if (key == null)
                return;

            if (string.IsNullOrEmpty(key))
                return;

            #region OTHERS
            // The previous connection is closed before a new manager is opened for the chosen key.
            if (_DbManager != null)
            {
                _DbManager.Close();
            }
            #endregion

            _DbManager = new DatabaseManager(key);
            string[] tables = _DbManager.GetTables();

            // Tables are listed in sorted order so they are easier to find in the combo box.
            Array.Sort(tables);

            cbTables.ItemsSource = tables;
            // Clearing the table selection forces the user to pick a table of the new connection.
            cbTables.SelectedIndex = -1;
        }

        /// <summary>
        /// Carrega as colunas da tabela selecionada
        /// </summary>
        private void cbTables_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cbConnectionItems.SelectedValue == null)
                return;

            // A manager is created on demand when a table is chosen before any connection change
            // has opened one.
            if (_DbManager == null)
            {
                _DbManager = new DatabaseManager(cbConnectionItems.SelectedValue.ToString());
            }

            string tableName = cbTables.SelectedValue as string;

            if (tableName == null)
            {
                // With no table selected the column grid is hidden and the current columns are
                // kept.
                gbDbTableInfo.Visibility = Visibility.Collapsed;
                return;
            }

            UpdateColumnInfos(tableName);
        }
        /// <summary>
        /// Requires _DbManager to be set; the returned dictionary maps each column name to its
        /// type, e.g. {Id: int} becomes ColumnInfo("Id", "int").
        /// </summary>
        private void UpdateColumnInfos(string tableName)
        {
            gbDbTableInfo.Visibility = Visibility.Visible;

            Dictionary<string, string> columnsName = _DbManager.GetColumnsName(tableName);

            // The grid source is detached while the List is cleared and refilled and then set
            // again, because a List raises no change events and the grid would not otherwise
            // refresh.
            gridDbTableInfo.ItemsSource = null;
            _databaseColumns.Clear();

            foreach (var item in columnsName)
            {
                _databaseColumns.Add(new ColumnInfo(item.Key, item.Value));
            }

            gridDbTableInfo.ItemsSource = _databaseColumns;

            // The class code follows each column reload, so it always matches the table currently
            // shown.
            _ClassName = RbsHelper.CreateClass(tbName.Text, _databaseColumns);
        }

        private void btnBrowseCsv_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = string.Format(StringTable.ImportExport_BrowseFilter + "|*.csv");

            if (!string.IsNullOrEmpty(tbCsvPath.Text))
            {
                // A relative path is turned into an absolute one first so its folder can open the
                // file dialog.
                var path = ckbCsvRelativePath.IsChecked.Value
                        ? Paths.GetPathAbsolutFromProjectPath(tbCsvPath.Text, Paths.RuleBasedSystemPath)
                        : tbCsvPath.Text;

                dlg.InitialDirectory = Path.GetDirectoryName(path);
            }
            else
            {
                dlg.InitialDirectory = Paths.ProjectPath;
            }

            var result = dlg.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The chosen file is stored as relative or absolute according to the checkbox,
                // then its columns are read.
                tbCsvPath.Text = ckbCsvRelativePath.IsChecked.Value ?
                        Paths.ChangePathMode(dlg.FileName, Paths.RuleBasedSystemPath, relative: true) :
                    dlg.FileName;

                UpdateCsvColumnInfo();
            }
        }

        /// <summary>
        /// Lógica para alterar a mudança de Absoluto para Relativo no caminho do arquivo CSV
        /// </summary>
        private void ckbCsvRelativePath_Checked(object sender, RoutedEventArgs e)
        {
            // Switching to relative mode rewrites the current path relative to the rule-based
            // system folder.
            tbCsvPath.Text = Paths.ChangePathMode(tbCsvPath.Text, Paths.RuleBasedSystemPath, relative: true);
        }

        /// <summary>
        /// Lógica para alterar a mudança de Relativo para Absoluto no caminho do arquivo CSV
        /// </summary>
        private void ckbCsvRelativePath_Unchecked(object sender, RoutedEventArgs e)
        {
            // Switching to absolute mode rewrites the current path back to a full path.
            tbCsvPath.Text = Paths.ChangePathMode(tbCsvPath.Text, Paths.RuleBasedSystemPath, relative: false);
        }

        private void btnNewDatabaseSelection_Click(object sender, RoutedEventArgs e)
        {
            // The connections are copied so the project settings change only if the connection
            // dialog reports success.
            Dictionary<string, List<string>> collectionDic = new Dictionary<string, List<string>>();

            foreach (string key in ProjectSettingsHandler.DataBaseConnections.Keys)
            {
                if (ProjectSettingsHandler.DataBaseConnections.TryGetValue(key, out List<string> value))
                {
                    collectionDic.Add(key, value);
                }
            }

            if (!Suite.Dialogs.DataBaseConnectionsDlg.Insert(this, collectionDic))
                return;

            ProjectSettingsHandler.DataBaseConnections = collectionDic;

            // The last dictionary entry is taken as the new connection; it is put at the top of
            // the list and selected.
            var tempNode = collectionDic.Last();
            string dicKey = tempNode.Key;
            _dataBaseKeys.Insert(0, dicKey);
            cbConnectionItems.SelectedValue = dicKey;
        }
        /// <summary>
        /// Reads the CSV header: the first row of the file gives one column per non-null cell, each
        /// typed "string"; for example "Id;Name" with ";" yields Id and Name.
        /// </summary>
        private List<ColumnInfo> GetCsvColumnsFromFile()
        {
            List<ColumnInfo> infos = new List<ColumnInfo>();
            string fullPath = tbCsvPath.Text;
            if (ckbCsvRelativePath.IsChecked.Value)
            {
                fullPath = Paths.ChangePathMode(fullPath, Paths.RuleBasedSystemPath, relative: false);
            }

            // A missing path or file yields an empty list rather than an error.
            if (!string.IsNullOrEmpty(fullPath) && File.Exists(fullPath))
            {
                string csvSeparator = tbCsvSeparator.Text;
                string csvText = "";
                var fileData = FileHelper.GetCsvValues(fullPath, csvSeparator, true, ref csvText);
                var firstLine = fileData.Count > 0 ? fileData[0] : new List<object>();
                // The shared list is cleared here, and the caller replaces it with the returned
                // list.
                _databaseColumns.Clear();
                foreach (var item in firstLine)
                {
                    if (item != null)
                    {
                        var columnName = item.ToString();
                        infos.Add(new ColumnInfo(columnName, "string"));
                    }
                }
            }
            
            return infos;
        }
        
        /// <summary>
        /// With a path the columns and class code are reloaded from the file; with an empty path
        /// the columns are emptied and the class code cleared.
        /// </summary>
        private void UpdateCsvColumnInfo()
        {
            if (!string.IsNullOrEmpty(tbCsvPath.Text))
            {
                gridCsvInfo.ItemsSource = null;
                _databaseColumns = GetCsvColumnsFromFile();
                gridCsvInfo.ItemsSource = _databaseColumns;

                gbCsvTableInfo.Visibility = Visibility.Visible;
                _ClassName = RbsHelper.CreateClass(tbName.Text, _databaseColumns);
                return;
            }

            _databaseColumns = new List<ColumnInfo>();
            gridCsvInfo.ItemsSource = null;
            _ClassName = "";
        }
        /// <summary>
        /// Returns true when the list is null or every column name matches RbsPropertyNaame;
        /// otherwise only the first failing name is reported and false is returned.
        /// </summary>
        private bool CompareAndAddCsvColumn()
        {
            if (_databaseColumns != null)
            {
                string unimplementedColumns = "";
                foreach (var item in _databaseColumns)
                {
                    // The emptiness test stops later names from overwriting the first failing one.
                    if (string.IsNullOrEmpty(unimplementedColumns) && 
                        !Kernel.Helpers.RegularExpressions.RbsPropertyNaame.IsMatch(item.Name))
                    {
                        unimplementedColumns = item.Name;
                    }
                }
                if (string.IsNullOrEmpty(unimplementedColumns))
                {
                    return true;
                }
                
                MessageBox.Show(string.Format(StringTable.Rbs_Fact_InvalidCsvColumn, unimplementedColumns));
                return false;
                
            }
            return true;
        }

        private void tpTag_LostFocus(object sender, RoutedEventArgs e)
        {
            LostFocusTpTag();
        }

        /// <summary>
        /// Used on tag focus loss and reload: the column list is reset and CreateClassTag refills
        /// it from the tag, passing null for the data type dictionary that only Btn_Ok_Click
        /// collects.
        /// </summary>
        private void LostFocusTpTag()
        {
            if (_databaseColumns == null)
            {
                _databaseColumns = new List<ColumnInfo>();
            }
            else
            {
                _databaseColumns.Clear();
            }

            _ClassName = RbsHelper.CreateClassTag(tbName.Text, tpTag.TPNameTag, _databaseColumns, null);
        }
        #endregion
    }
}
