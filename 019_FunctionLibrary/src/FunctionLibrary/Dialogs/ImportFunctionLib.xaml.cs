/*
 * Implements a WPF dialog that imports the classes of an exported function library file (*.efl)
 * into the project as function library documents. Choosing a file raises a change notification for
 * SelectedFileName. Each read of that property re-reads the file: ParseFileCode splits it into
 * top-level brace blocks, and ParseClassesCode turns each block into a class view model with one
 * child per method, flagging classes and methods that clash with existing documents. Pressing
 * Import passes each class to oImportItem, which either merges it into the existing document or
 * writes a new one, compiles it, and finally raises the static UpdateViewsEvent. The parse and
 * import steps share _fileAssemblyName, _fileCode and the two directive lists, so importing relies
 * on a parse having run first.
 */
using ConfigSuite.Internationalization;
using Kernel.Logic;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace FunctionLibrary.Dialogs
{
    /// <summary>
    /// Interaction logic for ImportFunctionLib.xaml
    /// </summary>
    public partial class ImportFunctionLib : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives the names of the imported classes that conflicted with existing documents.
        /// </summary>
        public delegate void UpdateViews(List<string> names);
        /// <summary>
        /// Raised once per successful import, after every class has been written. Because the event
        /// is static, handlers stay attached beyond the life of any one dialog instance.
        /// </summary>
        public static event UpdateViews UpdateViewsEvent;
        /// <summary>
        /// Holds the raw text of each top-level block found by ParseFileCode, including the header
        /// text before the block's opening brace. ParseClassesCode reads these entries in order.
        /// </summary>
        private List<string> _fileAssemblyName;
        /// <summary>
        /// Lazily filled cache of existing .flb document names used by DocumentExists. Import and
        /// Cancel set it back to null.
        /// </summary>
        private List<string> _existingDocuments;
        private string _SelectedFileName = "";
        /// <summary>
        /// Holds one view model per parsed class, each with child view models for its methods. It
        /// serves as the DataContext of oComboView.
        /// </summary>
        private ObservableCollection<ImportClassViewModel> _fileCode;
        /// <summary>
        /// Rebuilt for every class in oImportItem, so after an import CodeToImport returns the
        /// source of the last class written. It stays null until Import runs with at least one
        /// class.
        /// </summary>
        private StringBuilder _importCode;
        /// <summary>
        /// Backs the DialogResult property below. It is true only after Import has handled at least
        /// one class.
        /// </summary>
        private bool _dialogResult = false;
        /// <summary>
        /// Directives that FixToPublicStatic reports for the existing project code. It is cleared
        /// for every conflicting class in ParseClassesCode and is also passed to FixToPublicStatic
        /// by ReplaceFunction.
        /// </summary>
        private List<string> myImportDirectives;
        /// <summary>
        /// Directives that FixToPublicStatic reports for the imported class code. New documents
        /// receive all of them; merged documents receive only those also found in
        /// myImportDirectives.
        /// </summary>
        private List<string> defaultImportDirectives;
        private bool _keepProjectFunctions;
        /// <summary>
        /// Folder in which oImportItem creates documents. It must be set before Import, because it
        /// is passed to Path.Combine together with the class name.
        /// </summary>
        private string _selectedPathNode;

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        public  void SetChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion INotifyPropertyChanged Members

        /// <summary>
        /// This getter has side effects: every read re-parses the selected file and rebuilds the
        /// class view models.
        /// </summary>
        public string SelectedFileName
        {
            get
            {
                if (File.Exists(_SelectedFileName))
                {
                    StreamReader reader = new StreamReader(_SelectedFileName);
                    // Cleared first so that blocks from an earlier read do not pile up;
                    // ParseClassesCode clears _fileCode on its own. When the path does not exist,
                    // including the initial empty string, nothing is parsed and the current view
                    // is kept.
                    _fileAssemblyName.Clear();
                    ParseFileCode(reader.ReadToEnd());
                    reader.Close();
                    reader.Dispose();
                    ParseClassesCode();
                }
                return _SelectedFileName ?? "";
            }
        }

        public string CodeToImport
        {
            get
            {
                return _importCode.ToString();
            }
        }

        /// <summary>
        /// Hides Window.DialogResult with the dialog's own flag. Code that reads the property
        /// through a Window reference still gets the base value, not this one.
        /// </summary>
        public new bool DialogResult
        {
            get
            {
                return _dialogResult;
            }
        }

        public bool KeepProjectFunctions
        {
            get
            {
                return _keepProjectFunctions;
            }
            set
            {
                _keepProjectFunctions = value;
                SetChanged("KeepProjectFunctions");
            }
        }

        public string SelectedPathNode
        {
            get
            {
                return _selectedPathNode;
            }
            set
            {
                _selectedPathNode = value;
            }
        }

        public ImportFunctionLib()
        {
            // Defaults to keeping the project's own version of conflicting functions.
            _keepProjectFunctions = true;
            _fileCode = new ObservableCollection<ImportClassViewModel>();
            _fileAssemblyName = new List<string>();
            defaultImportDirectives = new List<string>();
            myImportDirectives = new List<string>();

            InitializeComponent();
            this.PropertyChanged += ImportFunctionLib_PropertyChanged;
            ConfigurationHelper.SetWindowImage(this, "Suite");
        }

        private void ImportFunctionLib_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Opens a Windows Forms file picker in the function library folder, limited to .efl files.
        /// The string comparison with "OK" tests for DialogResult.OK. On success the view is
        /// enabled, the path is stored, and the notification is raised so that SelectedFileName is
        /// read and the file parsed.
        /// </summary>
        private void oButtonSearchFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog oDialog = new OpenFileDialog();
            oDialog.InitialDirectory = Kernel.Helpers.Paths.FunctionLibraryPath;
            oDialog.Filter = "Exported FunctionLibrary (*.efl)|*.efl";

            if (oDialog.ShowDialog().ToString() == "OK")
            {
                oComboView.IsEnabled = true;
                _SelectedFileName = oDialog.FileName;
                SetChanged("SelectedFileName");
            }
        }

        private void oButtonImport_Click(object sender, RoutedEventArgs e)
        {
            // This is a deferred query, so it is evaluated again each time it is counted or
            // enumerated.
            IEnumerable<ImportClassViewModel> classes = _fileCode.Cast<ImportClassViewModel>().Where(oClass => oClass.IsClass);
            if (classes.Count() > 0)
            {
                List<string> classesToIgnore = new List<string>();
                _importCode = new StringBuilder();

                // The warning lists every class name, plus all method names of each conflicting
                // class, not only the conflicting ones. For example, conflicting class A with
                // methods f and g and a clean class B give " -> A", "   - f", "   - g", " -> B".
                if (_fileCode.Cast<ImportClassViewModel>().Where(oClass => oClass.HasConflict && oClass.IsClass).Count() > 0)
                {
                    StringBuilder ignoreClasses = new StringBuilder();
                    for (int i = 0; i < _fileCode.Count; i++)
                    {
                        ignoreClasses.AppendLine(" -> " + _fileCode[i].Name);
                        for (int j = 0; j < _fileCode[i].Children.Count; j++)
                        {
                            if (_fileCode[i].HasConflict)
                            {
                                ignoreClasses.AppendLine($"   - {_fileCode[i].Children.ElementAt(j).Name}");
                            }
                        }
                    }

                    string warningMessage = "";
                    MessageBoxResult Ansver;
                    // The message matches the mode: conflicting functions are either ignored,
                    // keeping the project's versions, or replaced by the imported ones.
                    if (KeepProjectFunctions)
                    {
                        warningMessage = StringTable.ImportFunctionLibrary_ConflictClasses_MessageIgnore;
                        warningMessage += "\n" + ignoreClasses.ToString();
                    }
                    else
                    {
                        warningMessage = StringTable.ImportFunctionLibrary_ConflictClasses_MessageReplace;
                        warningMessage += "\n" + ignoreClasses.ToString();
                    }
                    Ansver = CustomMessageBox.Show(this, warningMessage, StringTable.ImportFunctionLibrary_ConflictClasses_Title, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                    // Cancel returns without closing, so the user can change the options and press
                    // Import again.
                    if (Ansver.ToString() == "Cancel")
                    {
                        return;
                    }
                }

                // Conflicting class names are collected only for UpdateViewsEvent; those classes
                // are still merged by oImportItem.
                foreach (ImportClassViewModel oClass in classes)
                {
                    oImportItem(oClass);
                    if (oClass.HasConflict)
                    {
                        classesToIgnore.Add(oClass.Name);
                    }
                }

                _existingDocuments = null;
                _dialogResult = true;
                if (UpdateViewsEvent != null)
                {
                    UpdateViewsEvent(classesToIgnore);
                }
            }
            else
            {
                _dialogResult = false;
            }
            // The window closes both after an import and when no classes were parsed; in the
            // second case the dialog result is false.
            this.Close();
        }

        private void oButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            _existingDocuments = null;
            _dialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Writes one class. A conflicting class is merged into the source its document already
        /// holds and saved in place. A non-conflicting class is built from its functions and saved
        /// as a new document. In both cases the document is compiled after saving.
        /// </summary>
        private void oImportItem(ImportClassViewModel oClass)
        {
            if (oClass == null)
            {
                return;
            }

            // HasConflict comes from an exact, case-sensitive name match in ParseClassesCode,
            // while DocumentExists ignores case. A class whose name differs from an existing
            // document only in letter case is therefore logged as an error and skipped.
            if (!oClass.HasConflict && DocumentExists(oClass.Name))
            {
                string message = string.Format(StringTable.FunctionLibrary_Import_DocumentAlreadyExist, oClass.Name);
                Kernel.Helpers.Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Error, message);
                return;
            }

            FunctionLibraryEditor editor = new FunctionLibraryEditor();
            FunctionLibraryDocument doc = editor.CreateDocument(Path.Combine(_selectedPathNode, oClass.Name + "." + editor.Extention)) as FunctionLibraryDocument;
            doc.Name = oClass.Name;

            if (oClass.HasConflict)
            {
                // The merge starts from the document's current source plus a blank line.
                // Conflicting functions are either left alone or rewritten in place by
                // ReplaceFunction. Every other function is appended after them.
                _importCode = new StringBuilder(doc.SourceCode);
                _importCode.AppendLine("");
                foreach (ImportClassViewModel oFunction in oClass.Children)
                {
                    if (oFunction.HasConflict)
                    {
                        if (!KeepProjectFunctions)
                        {
                            _importCode = new StringBuilder(ReplaceFunction(_importCode.ToString(), oFunction));
                        }
                        continue;
                    }
                    if (oFunction.IsImported)
                    {
                        _importCode.AppendLine(oFunction.ImportDiretive);
                        // Writes the import attribute, then the declaration with exactly one
                        // trailing semicolon: "F(int a)" becomes "F(int a);", while "F(int a);" is
                        // left unchanged.
                        if (oFunction.Name.EndsWith(";"))
                        {
                            _importCode.AppendLine(oFunction.Name);
                        }
                        else
                        {
                            _importCode.AppendLine(oFunction.Name + ";");
                        }
                    }
                    else
                    {
                        _importCode.AppendLine(oFunction.FunctionCode);
                    }
                    _importCode.AppendLine("");
                }
                // Intersect yields each directive once, and only directives found both in the
                // imported class and in the existing document.
                foreach (string directive in defaultImportDirectives.Intersect(myImportDirectives))
                {
                    _importCode.AppendLine(directive);
                }

                doc.SourceCode = _importCode.ToString();
                doc.Save();

                // HasError is captured before compiling, so the document is saved a second time
                // only when CompileAll changed its error state.
                bool action = doc.HasError;
                // The static docHashCode holds this document's hash code only while CompileAll
                // runs and is reset to 0 afterwards.
                FunctionLibraryManager.docHashCode = doc.GetHashCode();
                FunctionLibraryManager.CompileAll(ref doc, (FunctionLibraryEditor)doc.Editor);
                FunctionLibraryManager.docHashCode = 0;

                if (action != doc.HasError)
                {
                    doc.Save();
                }
            }
            else
            {
                // For a new class, each function's summary text is written directly before it.
                // Insert at the current length has the same effect as Append and adds no line
                // break.
                _importCode = new StringBuilder();
                foreach (ImportClassViewModel oFunction in oClass.Children)
                {
                    if (oFunction.Summary != "")
                    {
                        _importCode.Insert(_importCode.Length, oFunction.Summary);
                    }
                    if (oFunction.IsImported)
                    {
                        _importCode.AppendLine(oFunction.ImportDiretive);
                        if (oFunction.Name.EndsWith(";"))
                        {
                            _importCode.AppendLine(oFunction.Name);
                        }
                        else
                        {
                            _importCode.AppendLine(oFunction.Name + ";");
                        }
                    }
                    else
                    {
                        _importCode.AppendLine(oFunction.FunctionCode);
                    }
                    _importCode.AppendLine("");
                }
                // Every directive collected from the imported classes is appended to the end of
                // the new document.
                foreach (string directive in defaultImportDirectives)
                {
                    _importCode.AppendLine(directive);
                }

                doc.SourceCode = _importCode.ToString();
                // The path is set again from the selected folder before SaveAs writes the document
                // under its class name.
                doc.Path = Path.Combine(_selectedPathNode, doc.Name + "." + editor.Extention);
                doc.SaveAs(doc.Name);

                bool action = doc.HasError;
                FunctionLibraryManager.docHashCode = doc.GetHashCode();
                FunctionLibraryManager.CompileAll(ref doc, (FunctionLibraryEditor)doc.Editor);
                FunctionLibraryManager.docHashCode = 0;

                if (action != doc.HasError)
                {
                    doc.Save();
                }
            }
        }

        /// <summary>
        /// Compares names case-insensitively: a length check first, then an upper-case comparison,
        /// so "Math" matches "MATH". The document list is read from disk once and cached until
        /// Import or Cancel clears it.
        /// </summary>
        private bool DocumentExists(string name)
        {
            if (_existingDocuments == null)
            {
                _existingDocuments = new List<string>();
                Kernel.Helpers.Paths.GetDocuments(Kernel.Helpers.Paths.FunctionLibraryPath, _existingDocuments, "*.flb");
            }
            foreach (string document in _existingDocuments)
            {
                if (document.Length == name.Length && document.ToUpper().CompareTo(name.ToUpper()) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rewrites one conflicting function inside existing source code and returns the new code.
        /// A DllImport declaration is replaced as a whole, from its attribute through its
        /// semicolon. A normal function is located by name and parameter types, and its body is
        /// found by brace matching.
        /// </summary>
        private string ReplaceFunction(string code, ImportClassViewModel oFunction)
        {
            if (oFunction.IsImported)
            {
                // Starts at the first occurrence of the name and walks backwards to the nearest
                // preceding text that begins with "[DLLIMPORT", ignoring case. The end is the
                // first semicolon at or after the name.
                int begin = code.IndexOf(oFunction.Name);
                int end = begin;
                while (!code.ToUpper().Substring(begin).StartsWith("[DLLIMPORT"))
                {
                    begin--;
                }
                end = code.IndexOf(";", end);
                // The substring stops before the semicolon, so the semicolon is added back;
                // otherwise the replacement would leave the old one in place. Replace changes
                // every occurrence of that text.
                string oldCode = code.Substring(begin, end - begin);
                if (!oldCode.EndsWith(";"))
                {
                    oldCode += ";";
                }
                code = code.Replace(oldCode, oFunction.ImportDiretive + "\r\n" + oFunction.Name + (oFunction.Name.EndsWith(";") ? "" : ";"));
                return code;
            }

            new FunctionLibraryEditor();
            LogicalLibraryFactory factory = new LogicalLibraryFactory();
            LogicalLibraryCompiler compiler = factory.CreateLogicalLibraryCompiler() as LogicalLibraryCompiler;
            ILogicalUnit unit = factory.CreateUnit("tmp", true);
            // A temporary unit is built from the directives plus the normalized code, so that
            // positions are searched in the same form of the text that ParseClassesCode compared
            // against.
            string fixedCode = LogicalLibraryCompiler.FixToPublicStatic(code, ref myImportDirectives);
            foreach (string directive in myImportDirectives)
            {
                unit.SourceCode = unit.SourceCode + directive + "\r\n";
            }
            unit.SourceCode += fixedCode;
            compiler.Units.Add(unit);

            // Splits a name such as "Add(int a, int b)" into "Add" and "int a, int b". The
            // parameter length is 17 - 3 - 2 = 12, which drops the closing parenthesis.
            string name = oFunction.Name.Substring(0, oFunction.Name.IndexOf('('));
            string parameters = oFunction.Name.Substring(oFunction.Name.IndexOf('(') + 1, oFunction.Name.Length - oFunction.Name.IndexOf('(') - 2);
            int start = FindFunction(name, parameters, unit.SourceCode);
            if (start >= 0)
            {
                int finish = unit.SourceCode.IndexOf('{', start);
                // Counts nesting from the first opening brace after the match until the depth
                // returns to zero, so that finish lands on the closing brace of the body.
                int level = 1;
                while (level > 0)
                {
                    finish++;
                    if (unit.SourceCode[finish] == '{')
                    {
                        level++;
                    }
                    else if (unit.SourceCode[finish] == '}')
                    {
                        level--;
                    }
                }
                string oldCode = unit.SourceCode.Substring(start, finish + 1 - start);
                if (oldCode.StartsWith("public static "))
                {
                    // The 14 characters removed are exactly "public static ". Both the search text
                    // and the replacement then start after those modifiers, so any modifiers
                    // already present in code are kept.
                    oldCode = oldCode.Remove(0, 14);
                }
                string newCode = oFunction.FunctionCode;
                if (newCode.StartsWith("public static "))
                {
                    newCode = newCode.Remove(0, 14);
                }
                code = code.Replace(oldCode, newCode);
            }
            else
            {
                // When no matching declaration is found, the imported function is appended to the
                // end of the code.
                code = code + "\r\n" + oFunction.FunctionCode;
            }
            return code;
        }

        /// <summary>
        /// Returns the index of the first occurrence of name whose following parenthesized list has
        /// the same parameter types, or -1. After each mismatch the search resumes from that
        /// occurrence's opening parenthesis.
        /// </summary>
        private int FindFunction(string name, string parameters, string source)
        {
            int index = source.IndexOf(name);
            if (index < 0)
            {
                return index;
            }
            int open = source.IndexOf('(', index);
            string found = source.Substring(open + 1, source.IndexOf(')', open) - open - 1);
            while (!SameParameters(found, parameters))
            {
                index = source.IndexOf(name, open);
                if (index < 0)
                {
                    break;
                }
                open = source.IndexOf('(', index);
                found = source.Substring(open + 1, source.IndexOf(')', open) - open - 1);
            }
            return index;
        }

        /// <summary>
        /// Compares only the first word of each comma-separated parameter, which is the type. "int
        /// a, string b" therefore matches "int x, string y". Two empty lists each split into one
        /// empty entry and match.
        /// </summary>
        private bool SameParameters(string first, string second)
        {
            string[] firstParameters = first.Split(',');
            string[] secondParameters = second.Split(',');
            if (firstParameters.Length != secondParameters.Length)
            {
                return false;
            }
            for (int i = 0; i < firstParameters.Length; i++)
            {
                if (firstParameters[i].Trim().Split(' ')[0] != secondParameters[i].Trim().Split(' ')[0])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Splits file text into top-level blocks, each running from its first letter to the
        /// closing brace that matches its first opening brace. For example, "class A { }\r\n class
        /// B { }" yields "class A { }" and "class B { }". Non-letter text between blocks is
        /// skipped.
        /// </summary>
        public void ParseFileCode(string code)
        {
            int start = 0;
            int index = code.IndexOf('{', start);
            if (string.IsNullOrWhiteSpace(code) || index < 0)
            {
                return;
            }

            // If the braces are unbalanced, the scan runs past the end of the text and throws. The
            // exception is swallowed, so the blocks found up to that point are kept.
            try
            {
                while (true)
                {
                    index = code.IndexOf('{', start);
                    int level = 1;
                    while (level > 0)
                    {
                        index++;
                        if (code[index] == '{')
                        {
                            level++;
                        }
                        else if (code[index] == '}')
                        {
                            level--;
                        }
                    }
                    _fileAssemblyName.Add(code.Substring(start, index + 1 - start));
                    index++;
                    while (index != code.Length && !char.IsLetter(code[index]))
                    {
                        index++;
                    }
                    if (index == code.Length)
                    {
                        break;
                    }
                    start = index;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns each parsed block into a class view model with one child per method. It marks the
        /// class as conflicting when a library document has the same name, and marks a method as
        /// conflicting when its name or signature matches one in that document.
        /// </summary>
        public void ParseClassesCode()
        {
            _fileCode.Clear();
            IList<string> documents = new List<string>();
            // Names of the .flb documents in the library folder and its subfolders. Contains is an
            // exact, case-sensitive match on the class name.
            Kernel.Helpers.Paths.GetDocumentsWithSubFolders(Kernel.Helpers.Paths.FunctionLibraryPath, documents, "*.flb", "");

            foreach (string classCode in _fileAssemblyName)
            {
                string[] words = classCode.Replace("\n", "").Replace("\r", "").Replace("\t", "").Split(' ');
                int wordIndex = 0;
                // The class name is the word after the first "class" token. Trailing characters
                // are then removed until it is a valid identifier, so "Utils{" becomes "Utils".
                while (words[wordIndex] != "class")
                {
                    wordIndex++;
                }
                string className = words[wordIndex + 1];
                while (!CodeGenerator.IsValidLanguageIndependentIdentifier(className))
                {
                    className = className.Substring(0, className.Length - 1);
                }

                int classStart = classCode.IndexOf(className);
                int classEnd = classCode.IndexOf('{', classStart);
                int level = 1;
                while (level > 0)
                {
                    classEnd++;
                    if (classCode[classEnd] == '{')
                    {
                        level++;
                    }
                    else if (classCode[classEnd] == '}')
                    {
                        level--;
                    }
                }

                ImportClassViewModel oClass = new ImportClassViewModel(className, true, documents.Contains(className));
                FunctionLibraryEditor editor = new FunctionLibraryEditor();
                FunctionLibraryDocument doc = editor.CreateDocument(Kernel.Helpers.Paths.FunctionLibraryPath + className + "." + editor.Extention) as FunctionLibraryDocument;
                List<string> documentSignatures = new List<string>();

                LogicalLibraryFactory factory = new LogicalLibraryFactory();
                LogicalLibraryCompiler compiler = factory.CreateLogicalLibraryCompiler() as LogicalLibraryCompiler;
                ILogicalUnit unit = factory.CreateUnit(className, true);
                // The unit gets the class body between the block's first opening brace and the
                // matching closing brace, with leading line breaks removed.
                unit.SourceCode = classCode.Substring(classCode.IndexOf('{') + 1, classEnd - (classCode.IndexOf('{') + 1));
                while (unit.SourceCode.IndexOf("\r\n") == 0)
                {
                    unit.SourceCode = unit.SourceCode.Remove(0, 2);
                }
                compiler.Units.Add(unit);
                // The first pass reads method texts and summaries from the unmodified body. The
                // second pass, after FixToPublicStatic, reads method names in the same form used
                // for the project document, so the two name lists can be compared.
                IList<string> methods = compiler.ParseMethodsText();
                Dictionary<string, string> summaries = compiler.FindSummary(unit.SourceCode);
                compiler.Units.Clear();

                string fixedCode = LogicalLibraryCompiler.FixToPublicStatic(unit.SourceCode, ref defaultImportDirectives);
                unit.SourceCode = "";
                foreach (string directive in defaultImportDirectives)
                {
                    unit.SourceCode = unit.SourceCode + directive + "\r\n";
                }
                unit.SourceCode += fixedCode;
                compiler.Units.Add(unit);
                IList<string> methodNames = compiler.ParseMethods();
                List<string> documentMethods = new List<string>();

                // For a conflicting class, the signatures of the existing document's elements are
                // collected in lower case, and the document's source is parsed for method names
                // with its own directive list.
                if (oClass.HasConflict)
                {
                    doc.LoadFunctionLibraryElements();
                    foreach (FunctionLibraryElement element in doc.FunctionLibraryElements)
                    {
                        documentSignatures.Add(element.Signature.ToLower().Trim());
                    }
                    myImportDirectives.Clear();

                    FunctionLibraryDocument projectDoc = editor.CreateDocument(Kernel.Helpers.Paths.FunctionLibraryPath + className + "." + editor.Extention) as FunctionLibraryDocument;
                    new LogicalLibraryFactory();
                    LogicalLibraryCompiler projectCompiler = factory.CreateLogicalLibraryCompiler() as LogicalLibraryCompiler;
                    ILogicalUnit projectUnit = factory.CreateUnit(className, true);
                    string projectCode = LogicalLibraryCompiler.FixToPublicStatic(projectDoc.SourceCode, ref myImportDirectives);
                    foreach (string directive in myImportDirectives)
                    {
                        projectUnit.SourceCode = projectUnit.SourceCode + directive + "\r\n";
                    }
                    projectUnit.SourceCode += projectCode;
                    projectCompiler.Units.Add(projectUnit);
                    documentMethods = projectCompiler.ParseMethods();
                }

                int summaryIndex = 0;
                int methodIndex = 0;
                int nameIndex = 0;
                // methodIndex advances twice for a DllImport pair but nameIndex only once per
                // child, keeping it aligned with the list of method names. For a non-conflicting
                // class, documentSignatures and documentMethods are empty, so no method is
                // flagged.
                while (methodIndex < methods.Count)
                {
                    string method = methods[methodIndex];
                    // Summaries are used in order. The next one is assigned only when its key
                    // equals the current method text; otherwise the method gets an empty summary.
                    string summary = summaryIndex < summaries.Count ? summaries.Keys.ToList()[summaryIndex] : "";
                    bool hasConflict = false;
                    if (oClass.HasConflict && methodNames.Count > nameIndex && documentMethods.Contains(methodNames[nameIndex]))
                    {
                        hasConflict = true;
                    }
                    if (!hasConflict)
                    {
                        if (documentSignatures.Contains(methods[methodIndex].ToLower().Trim()))
                        {
                            hasConflict = true;
                        }
                        else
                        {
                            foreach (string signature in documentSignatures)
                            {
                                // A suffix match also counts as a conflict: "public static int
                                // add(int a)" ends with the stored "int add(int a)".
                                if (methods[methodIndex].ToLower().Trim().EndsWith(signature))
                                {
                                    hasConflict = true;
                                    break;
                                }
                            }
                        }
                    }

                    string importDirective = "";
                    // An attribute entry is taken as the import directive, and the entry after it
                    // is taken as the declaration it applies to; both entries are consumed here.
                    if (method.ToUpper().StartsWith("[DLLIMPORT"))
                    {
                        importDirective = method;
                        methodIndex++;
                        method = methods[methodIndex];
                        if (method == summary)
                        {
                            summary = summaries.Values.ToList()[summaryIndex];
                            summaryIndex++;
                        }
                        else
                        {
                            summary = "";
                        }
                        oClass.Children.Add(new ImportClassViewModel(method, importDirective, false, oClass, hasConflict, "", summary));
                    }
                    else
                    {
                        if (method == summary)
                        {
                            summary = summaries.Values.ToList()[summaryIndex];
                            summaryIndex++;
                        }
                        else
                        {
                            summary = "";
                        }
                        // The function's full text is copied from its first occurrence in the
                        // class block through the brace that closes its body.
                        int begin = classCode.IndexOf(method);
                        int end = classCode.IndexOf('{', begin);
                        level = 1;
                        while (level > 0)
                        {
                            end++;
                            if (classCode[end] == '{')
                            {
                                level++;
                            }
                            else if (classCode[end] == '}')
                            {
                                level--;
                            }
                        }
                        string functionCode = classCode.Substring(begin, end + 1 - begin);
                        oClass.Children.Add(new ImportClassViewModel(method, false, oClass, hasConflict, functionCode, summary));
                    }
                    methodIndex++;
                    nameIndex++;
                }
                _fileCode.Add(oClass);
            }

            oComboView.DataContext = _fileCode;
        }
    }
}
