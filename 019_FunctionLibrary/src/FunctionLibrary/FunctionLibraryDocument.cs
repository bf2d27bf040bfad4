/*
 * Holds the source text of a function library as a serializable editor document and turns it into
 * a shared list of function entries, each with a signature and a name. Three routines rebuild that
 * list: LoadFunctionLibraryElements, LoadCompilerObjectsInternal (run through LoadCompilerObjects
 * on activation and before serialization) and getLogicalObjects. Each one cleans the source with
 * FixToPublicStatic, puts it in a fresh unit from the factory and asks a LogicalLibraryCompiler
 * for method texts. Function names, reserved words and tag searches read from that list, and
 * SearchTags fills it when it is empty. Saving under a new name is checked against service,
 * graphics and same-editor documents, and validation and DLL building go to
 * FunctionLibraryManager.
 */
using Editors.Controls.Validation;
using Kernel.Engine;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace FunctionLibrary
{
    /// <summary>
    /// Only the three DataMember fields are written: source, logical unit and error flag. The
    /// element list and compiler are rebuilt from the source, and DataContractSerializer does not
    /// run constructors, so after loading the list starts out null; that is why every reader of it
    /// checks for null.
    /// </summary>
    [DataContract(Name = "FunctionLibraryDocument", Namespace = "FunctionLibrary")]
    [KnownType(typeof(LogicalLibraryUnit))]
    public class FunctionLibraryDocument : Editors.AbstractDocument
    {
        /// <summary>
        /// Shared by all documents and built once in the static constructor; the loaders take their
        /// units and compilers from it, while the SourceCode setter and Validate create their own
        /// factories.
        /// </summary>
        static LogicalLibraryFactory Factory;
        /// <summary>
        /// Holds the compiler from the latest LoadCompilerObjectsInternal or getLogicalObjects
        /// call; each call replaces it, and Dispose releases the last one.
        /// </summary>
        private ILogicalCompiler _compiler;

        [DataMember(Name = "SourceCode")]
        private string _sourceCode;
        
        [DataMember(Name = "LogicalUnit")]
        private LogicalLibraryUnit _logicalUnit;

        [DataMember(Name = "HasError")]
        private bool _hasError;

        /// <summary>
        /// Rebuilt from the source by the loaders; not serialized, so it is null after
        /// deserialization until a loader or the FunctionLibraryElements getter recreates it.
        /// </summary>
        private List<FunctionLibraryElement> _functionLibraryElements;

        /// <summary>
        /// Static across all documents: BuildDll sets it while
        /// LogicalCompiler.ValidatingApplication is true, and nothing here resets it.
        /// </summary>
        public static bool DocumentsCompiled;
        private bool _disposed = false;

        static FunctionLibraryDocument()
        {
            Factory = new LogicalLibraryFactory();
            DocumentsCompiled = false;
        }

        public FunctionLibraryDocument()
        {
            _sourceCode = "";
            _functionLibraryElements = new List<FunctionLibraryElement>();
        }
        public string SourceCode
        {
            get
            {
                return _sourceCode;
            }
            set
            {
                // Equal values return early, so no change notification is raised for them.
                if (this._sourceCode == value)
                    return;

                this._sourceCode = value;

                // Empty or null source disposes and drops the logical unit; non-empty source
                // creates a unit named after the document only when none exists. An existing unit
                // is kept as is when the text changes between two non-empty values.
                if (string.IsNullOrEmpty(_sourceCode))
                {
                    if (_logicalUnit != null)
                    {
                        _logicalUnit.Dispose();
                        _logicalUnit = null;
                    }
                }
                else if (_logicalUnit == null)
                {
                    var fac = new LogicalLibraryFactory();
                    _logicalUnit = fac.CreateUnit(this.Name, true) as LogicalLibraryUnit;
                }
                // Raised for every real change, including a change to empty text.
                base.SetChanged("SourceCode");
            }
        }
        public LogicalLibraryUnit LogicalUnit
        {
            get
            {
                return _logicalUnit;
            }
            set
            {
                // Assigns without disposing the previous unit and without a change notification.
                this._logicalUnit = value;
            }
        }

        public bool HasError
        {
            get
            {
                return this._hasError;
            }
            set
            {
                if (this._hasError == value)
                    return;

                this._hasError = value;
                base.SetChanged("HasError");
            }
        }

      
        /// <summary>
        /// Reads the current list without reloading it, so the result is empty until a loader has
        /// run, and duplicate names are kept.
        /// </summary>
        public override List<String> GetUserFunctionName()
        {
            List<String> lst = new List<string>();
            foreach (FunctionLibraryElement function in FunctionLibraryElements)
            {
                lst.Add(function.FunctionName);
            }
            return lst;
        }

        public List<FunctionLibraryElement> FunctionLibraryElements
        {
            get
            {
                // Recreates the list when deserialization left it null.
                if (_functionLibraryElements == null)
                {
                    _functionLibraryElements = new List<FunctionLibraryElement>();
                }
                    
                return _functionLibraryElements;
            }
        }

        /// <summary>
        /// Unlike the other loaders, this one removes comments before parsing and builds a local
        /// compiler that is not kept in _compiler.
        /// </summary>
        public void LoadFunctionLibraryElements()
        {
            List<String> methods = null;
            FunctionLibraryElement functionLibraryElement = null;
            string method = null;
            List<string> cleanString = null;

            // A UserFunctionParseException is swallowed, leaving the list holding only the entries
            // added before it; other exceptions reach the caller.
            try
            {
                if (_functionLibraryElements != null)
                {
                    _functionLibraryElements.Clear();
                }
                else
                {
                    _functionLibraryElements = new List<FunctionLibraryElement>();
                }

                LogicalLibraryCompiler compiler = new LogicalLibraryCompiler();
                ILogicalUnit unit = Factory.CreateUnit(this.Name, true);

                cleanString = new List<string>();
                // Null source is parsed as empty text; comments are stripped before
                // FixToPublicStatic sees the code.
                string sourceCode = _sourceCode != null ? TagsValidationRules.TakeCommentsOut(_sourceCode) : "";
                // cleanString receives the lines FixToPublicStatic sets aside; here they are
                // dropped rather than put back in front of the code.
                sourceCode = LogicalLibraryCompiler.FixToPublicStatic(sourceCode, ref cleanString);
                unit.SourceCode = sourceCode;
                compiler.Units.Add(unit);
                methods = compiler.ParseMethodsText();

                if (methods != null)
                {
                    foreach (string m in methods)
                    {
                        functionLibraryElement = new FunctionLibraryElement();
                        //We must remove the keywords that must not be in the Signature : Public and Static
                        method = m.Replace("public", "").Replace("static", "").Trim();
                        // The signature is set before the DllImport test, but such elements are
                        // never added to the list.
                        functionLibraryElement.Signature = method;
                        if (!method.Contains("DllImport")) //We do not want to consider the functions Dll as signatures
                                                           //since it is less practical and that they are considered like
                                                           //declarations.
                        {
                            //The name of the method is between the first space and the '('.
                            functionLibraryElement.FunctionName = method;
                            // Worked example: "int Add(int a, int b)" has its first space at 3 and
                            // '(' at 7, so Substring(3, 4) gives " Add", trimmed to "Add". For
                            // "Foo(int a)" the space comes after '(', the difference is negative,
                            // and the name stays the whole signature.
                            if (method.Contains(" ") && method.Contains("("))
                            {
                                if (method.IndexOf("(") - method.IndexOf(" ") >= 0)
                                    functionLibraryElement.FunctionName = method.Substring(method.IndexOf(" "), method.IndexOf("(") - method.IndexOf(" ")).Trim();
                            }
                            else if (method.Contains("("))
                                functionLibraryElement.FunctionName = method.Substring(0, method.IndexOf("(")).Trim();

                            _functionLibraryElements.Add(functionLibraryElement);
                        }
                    }
                }
            }
            catch (UserFunctionParseException)
            {
            }
            finally
            {
                // Temporary lists are emptied whether parsing succeeded or failed.
                if (cleanString != null)
                {
                    cleanString.Clear();
                    cleanString = null;
                }
                if (methods != null)
                {
                    methods.Clear();
                    methods = null;
                }
            }

        }

        /// <summary>
        /// In unit tests the load runs directly; otherwise it runs through AuxDispatcher.Invoke,
        /// and when that dispatcher is null nothing happens and the list keeps its old contents.
        /// </summary>
        public void LoadCompilerObjects()
        {
            /* If it's unit test we don't invoke the dispatcher */
            if (ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest)
            {
                LoadCompilerObjectsInternal();
                return;
            }

            if (WPFHelpers.Utils.UIHelper.AuxDispatcher == null)
                return;

            WPFHelpers.Utils.UIHelper.AuxDispatcher.Invoke(() => {
                LoadCompilerObjectsInternal();
            });
        }

        /// <summary>
        /// Unlike the other loaders, this keeps comments, puts the set-aside lines back, calls
        /// ParseMethods instead of ParseMethodsText, and stores signatures as returned, with no
        /// keyword stripping and no DllImport filter. It also logs parse errors instead of
        /// swallowing them.
        /// </summary>
        private void LoadCompilerObjectsInternal()
        {
            List<string> cleanedTag = null;
            List<String> methods = null;

            try
            {
                if (_functionLibraryElements == null)
                {
                    _functionLibraryElements = new List<FunctionLibraryElement>();
                }
                else
                {
                    _functionLibraryElements.Clear();
                }

                _compiler = Factory.CreateLogicalLibraryCompiler();

                ILogicalUnit unit = Factory.CreateUnit(this.Name, true);

                cleanedTag = new List<string>();

                // Null source becomes empty text before cleaning.
                string sourceCode = LogicalLibraryCompiler.FixToPublicStatic(_sourceCode != null ? _sourceCode : "", ref cleanedTag);

                // Walking from the last entry to the first makes the prepended lines keep their
                // order: with ["A","B"], i=1 gives "B\r\n"+code and i=0 then gives
                // "A\r\nB\r\n"+code.
                for (int i = cleanedTag.Count - 1; i >= 0; i--)
                {
                    sourceCode = cleanedTag[i] + "\r\n" + sourceCode;
                }

                unit.SourceCode = sourceCode;

                _compiler.Units.Add(unit);
                // The compiler is named after the document and pointed at its folder.
                _compiler.Name = this.Name;
                _compiler.Path = this.Folder;

                // The cast requires the factory to return a LogicalLibraryCompiler.
                methods = ((LogicalLibraryCompiler)_compiler).ParseMethods();

                if (methods != null)
                {
                    foreach (string method in methods)
                    {
                        FunctionLibraryElement functionLibraryElement = new FunctionLibraryElement();

                        functionLibraryElement.Signature = method;

                        //The name of the method is between the first space and the '('.
                        functionLibraryElement.FunctionName = method.Substring(method.IndexOf(" "), method.IndexOf("(") - method.IndexOf(" ")).Trim();
                        
                        _functionLibraryElements.Add(functionLibraryElement);
                    }
                }
            }
            catch (UserFunctionParseException ufpe)
            {
                // The reference points the editor at the offending word (wrongWord), with -1 as
                // its position and isLast passed through.
                Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.ERROR,
                        new MessageData(ufpe.Message, this.Name, ufpe,
                        new FunctionLibraryEditorReference(ufpe.wrongWord, FullNameDocument, -1, ufpe.isLast)));

            }
            finally
            {
                if (methods != null)
                {
                    methods.Clear();
                    methods = null;
                }
                if (cleanedTag != null)
                {
                    cleanedTag.Clear();
                    cleanedTag = null;
                }
            }
        }

        /// <summary>
        /// Runs before the document is written; the element list is not serialized itself, but this
        /// refreshes it and _compiler from the current source.
        /// </summary>
        [OnSerializing()]
        void OnSerializing(StreamingContext s)
        {
            _functionLibraryElements = new List<FunctionLibraryElement>();
            LoadCompilerObjects();
        }


        /// <summary>
        /// Base subscription happens first; the element list is reloaded only when activating.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            base.Subscribe(eng, activate);
            if (activate)
            {
                LoadCompilerObjects();
            }
        }

        /// <summary>
        /// SaveFileDialog_FileOk rejects clashing names before the dialog closes; after OK the
        /// chosen path is assigned, saved and announced through OnRenameDocument.
        /// </summary>
        public override void SaveAs()
        {
            SaveFileDialog dlg = null;
            try
            {
                dlg = new SaveFileDialog();
                // Produces a filter such as "Name document (*.ext) | *.ext" from the editor's name
                // and extension.
                dlg.Filter = this.Editor.Name + " document (*." + this.Editor.Extention + ") | *." + this.Editor.Extention;
                dlg.InitialDirectory = Paths.GetFolderFromPath(this.Path);
                dlg.DefaultExt = "." + this.Editor.Extention;
                dlg.FileName = this.Name;
                dlg.FilterIndex = 0;
                dlg.FileOk += SaveFileDialog_FileOk;
                // This inner catch takes any exception from showing the dialog or saving, so the
                // outer PathTooLongException handler only sees errors raised while the dialog is
                // being set up.
                try
                {
                    bool? result = dlg.ShowDialog();
                    if (result != null && result.Value == true)
                    {
                        // On a clash with a service-folder name an error is shown, _hasError is
                        // set directly without a change notification, and nothing is saved.
                        if (dlg.DefaultExt == "flb" && ExistDocument(dlg))
                        {
                            WPFHelpers.MockHelper.Mock.notification.Show(ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest ? null : Application.Current.MainWindow, string.Format(ConfigSuite.Internationalization.StringTable.Invalid_DocumentName_Text, Paths.GetNameFromPath(dlg.FileName)),
                                ConfigSuite.Internationalization.StringTable.Invalid_DocumentName,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
                            _hasError = true;
                            return;
                        }

                        // Path is assigned before CannotSave runs, so the check sees the new path;
                        // if it refuses, Path keeps the new value but HasFile is not set.
                        Path = dlg.FileName;
                        if (CannotSave())
                            return;
                        HasFile = true;
                        Save();
                        // Announced only after Save, with the new path.
                        OnRenameDocument(this.Path, null);
                    }
                    else
                    {
                        // Reached when the dialog returns false or null, marking the save as
                        // cancelled.
                        saveCancel = true;
                    }
                }
                catch
                {
                    // Not possible to save
                }
            }
            catch (System.IO.PathTooLongException)
            {
                // Both the owner window and message lookup skip the main window in unit tests.
                WPFHelpers.MockHelper.Mock.notification.Show(ConfigSuite.ProjectSettings.ProjectSettingsHandler.IsUnitTest ? null : Application.Current.MainWindow, ConfigSuite.Internationalization.StringTable.SaveFile_PathTooLong, ConfigSuite.Internationalization.StringTable.SaveFile_InvalidDirectory_Caption); return;
            }

        }

        /// <summary>
        /// Returns false outright unless the editor's extension is exactly "flb". Otherwise it
        /// compares the text before the first dot of each service-folder file, ignoring case, with
        /// the chosen name: "calc.x.y" matches "Calc". The folder listing is read again for the
        /// bound and for each index.
        /// </summary>
        public bool ExistDocument(SaveFileDialog dlg)
        {
            bool existDoc = false;
            string nameDoc = Paths.GetNameFromPath(dlg.FileName);
            if(Editor.Extention != "flb")
                return false;
            for (int i = 0; i < Paths.GetFiles(Paths.ServicePath, "*").Length; i++)
            {
                FileInfo file = new FileInfo(Paths.GetFiles(Paths.ServicePath, "*")[i]);
                if (file.Name.Split('.')[0].ToUpper() == nameDoc.ToUpper())
                {
                    existDoc = true;
                    break;
                }
            }
            return existDoc;
        }
        /// <summary>
        /// Setting e.Cancel keeps the dialog open. The base checks run first and end this handler
        /// if they cancel; then graphics files and this editor's documents are searched for the
        /// same name.
        /// </summary>
        override public void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            SaveFileDialog _dlg = sender as SaveFileDialog;

            if (_dlg == null)
                return;

            base.SaveFileDialog_FileOk(sender, e);
            if (e.Cancel)
                return;

            var documentName = Paths.GetNameFromPath(_dlg.FileName);
            var messageArray= Paths.GetFiles(Paths.GraphicsPath, "*gra");
            if (messageArray != null)
            {
                for (int i = 0; i < messageArray.Length; i++)
                {
                    // Graphics names must match exactly, including case.
                    if (Paths.GetNameFromPath(messageArray[i]) == documentName)
                    {
                        WPFHelpers.Dialogs.CustomMessageBox.Show(Application.Current.MainWindow, string.Format(ConfigSuite.Internationalization.StringTable.Invalid_DocumentName_Text, documentName), ConfigSuite.Internationalization.StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Cancel = true;
                        return;
                    }
                }
            }

            IList<string> names = new List<string>();
            Paths.GetDocuments(Paths.FunctionLibraryPath, names, "*." + this.Editor.Extention);
            if (names != null && names.Count > 0)
            {
                foreach (var name in names)
                {
                    if (name == null || documentName == null)
                        continue;

                    // Equal length plus an upper-cased comparison: "Math" and "MATH" count as the
                    // same document.
                    if (name.Length == documentName.Length && name.ToUpper().CompareTo(documentName.ToUpper()) == 0)
                    {
                        // The message goes through AuxDispatcher when one exists, otherwise it is
                        // shown on the current thread.
                        if (WPFHelpers.Utils.UIHelper.AuxDispatcher != null)
                        {
                            WPFHelpers.Utils.UIHelper.AuxDispatcher.Invoke(() =>
                            {
                                WPFHelpers.Dialogs.CustomMessageBox.Show(Application.Current.MainWindow, string.Format(ConfigSuite.Internationalization.StringTable.Duplicate_Name, documentName), ConfigSuite.Internationalization.StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                        }
                        else
                        {
                            WPFHelpers.Dialogs.CustomMessageBox.Show(Application.Current.MainWindow, string.Format(ConfigSuite.Internationalization.StringTable.Duplicate_Name, documentName), ConfigSuite.Internationalization.StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        e.Cancel = true;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns one key, functionLibraryName, with the names from the current list, deduplicated
        /// case-sensitively; the list is not reloaded, so it may be empty.
        /// </summary>
        override public Dictionary<ReservedWordsErrors, List<string>> UpdateReservedWords()
        {
            //Reserved words array
            Dictionary<ReservedWordsErrors, List<string>> res = new Dictionary<ReservedWordsErrors, List<string>>();
            res.Add(ReservedWordsErrors.functionLibraryName, new List<string>());
            foreach (FunctionLibraryElement fle in FunctionLibraryElements)
            {
                if (!res[ReservedWordsErrors.functionLibraryName].Contains(fle.FunctionName))
                {
                    res[ReservedWordsErrors.functionLibraryName].Add(fle.FunctionName);
                }
            }
            return res;
        }
        /// <summary>
        /// The element list is cleared and refilled on each call. On a parse error, whatever the
        /// list holds at that point is returned.
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            List<string> cleanString = null;
            List<string> methodsString = null;


            List<Object> lstllElements = new List<object>();
            try
            {
                if (_functionLibraryElements == null)
                {
                    _functionLibraryElements = new List<FunctionLibraryElement>();
                }
                else
                {
                    _functionLibraryElements.Clear();
                }

                // Replaces _compiler on every call, so it always holds the compiler of the most
                // recent run.
                _compiler = Factory.CreateLogicalLibraryCompiler();
                ILogicalUnit unit = Factory.CreateUnit(this.Name, true);
                cleanString = new List<string>();

                // With null source the unit keeps whatever source the factory gave it; comments
                // are not removed and the set-aside lines are dropped.
                if (SourceCode != null)
                {
                    string sourceCode = LogicalLibraryCompiler.FixToPublicStatic(SourceCode, ref cleanString);
                    unit.SourceCode = sourceCode;
                }
                _compiler.Units.Add(unit);
                _compiler.Name = this.Name;
                _compiler.Path = this.Folder;

                methodsString = ((LogicalLibraryCompiler)_compiler).ParseMethodsText();

                if (methodsString != null)
                {
                    foreach (string method in methodsString)
                    {
                        FunctionLibraryElement functionLibraryElement = new FunctionLibraryElement();

                        //We must remove the keywords that must not be in the Signature : Public and Static
                        string m = method.Replace("public", "").Replace("static", "").Trim();

                        functionLibraryElement.Signature = m;

                        // Name rule here: if a space comes before '(', take the text between them;
                        // otherwise take the text before '(', so "Foo(int a)" gives "Foo". A text
                        // with no '(' makes Substring(0, -1) throw, which the parse-error catch
                        // does not handle.
                        if (!m.Contains("DllImport"))
                        {
                            //The name of the method is between the first space and the '('.

                            if (m.Contains(" ") && m.IndexOf("(") - m.IndexOf(" ") >= 0)
                                functionLibraryElement.FunctionName = m.Substring(m.IndexOf(" "), m.IndexOf("(") - m.IndexOf(" ")).Trim();
                            else
                                functionLibraryElement.FunctionName = m.Substring(0, m.IndexOf("(")).Trim();
                            _functionLibraryElements.Add(functionLibraryElement);
                        }
                    }
                }

                // Elements are copied into an object list so the base API can hand them out.
                if (_functionLibraryElements != null)
                {
                    foreach (FunctionLibraryElement function in _functionLibraryElements)
                    {
                        lstllElements.Add(function);
                    }
                }

                return lstllElements;
            }
            catch (UserFunctionParseException)
            {
                
                return lstllElements;
            }
            finally
            {
                // Runs after the return value is fixed, so clearing these temporaries does not
                // affect the result.
                if (methodsString != null)
                {
                    methodsString.Clear();
                    methodsString = null;
                }
                if (cleanString != null)
                {
                    cleanString.Clear();
                    cleanString = null;
                }
            }
        }

        /// <summary>
        /// Elements are described by their stripped signature; anything else by its ToString.
        /// </summary>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            FunctionLibraryElement funcLibraryElement = logicalObject as FunctionLibraryElement;
            if (funcLibraryElement != null)
                return funcLibraryElement.Signature;

            return logicalObject.ToString();
        }

        public override System.Windows.Media.Imaging.BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            // The same packed icon is used whatever object is passed.
            return WPFHelpers.Res.LoadBmpPackedImage("/FLib.ico", "FunctionLibrary");
        }

        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            return WPFHelpers.Res.GetBmpPackedImageUri("/FLib.ico", "FunctionLibrary");
        }
            
        /// <summary>
        /// The compiler is set not to generate a DLL. The shared static LogMessages is cleared
        /// first, so only messages from this run are copied into errors. Arguments are evaluated
        /// left to right, so Compile runs before Validate and its result is passed in.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            var isValid = true;
            LogicalLibraryFactory factory = new LogicalLibraryFactory();
            LogicalLibraryCompiler library = (LogicalLibraryCompiler)factory.CreateLogicalLibraryCompiler();
            library.GenerateDll = false;

            //Get current FunctionLibraryDocument
            var document = new List<Editors.IDocument>();
            document.Add(this);
            // Grouping a one-item list by name always yields exactly one group holding this
            // document.
            var functionLibraryDocuments = document.GroupBy(l => l.Name, l => l).ToList();

            //Get All FunctionLibraryDocuments
            var allDocuments = this.Editor.LoadAllDocuments();
            // Every document of this editor, grouped by name, so Validate can compare against the
            // whole set.
            var allFunctionLibraryDocuments = allDocuments.GroupBy(l => l.Name, l => l).ToList();

            FunctionLibraryManager.LogMessages.Clear();

            if (functionLibraryDocuments != null && functionLibraryDocuments.Count > 0)
            {
                var _this = this;

                isValid = FunctionLibraryManager.Validate(
                      ref _this
                    , functionLibraryDocuments[0].ElementAt(0).Name
                    , library
                    , FunctionLibraryManager.Compile(ref _this, functionLibraryDocuments[0], false, library)
                    , false
                    , functionLibraryDocuments[0].ElementAt(0).Name, allFunctionLibraryDocuments);
            }

            errors.AddRange(FunctionLibraryManager.LogMessages);

            return isValid;
        }

        public override bool BuildDll(bool isRuntime = false)
        {
            var doc = this;
            // The manager sees this document's hash code only while CompileAll runs; it is reset
            // to 0 afterwards.
            FunctionLibraryManager.docHashCode = doc.GetHashCode();
            FunctionLibraryManager.CompileAll(ref doc,(FunctionLibraryEditor)this.Editor);
            FunctionLibraryManager.docHashCode = 0;

            if (LogicalCompiler.ValidatingApplication)
            {
                DocumentsCompiled = true;
            }
            // Returns true whatever CompileAll did.
            return true;
        }

        public override EditorReference GetEditorReference()
        {
            // Points at the whole document: empty word, position 1, isLast false.
            return new FunctionLibraryEditorReference("", this.FullNameDocument, 1, false);
        }

        /// <summary>
        /// Null or empty entries, decorators ('@') and dotted names that do not contain
        /// FullNameDocument give no results: with FullNameDocument "MyLib", "MyLib.Add" is searched
        /// but "Other.Add" returns an empty list.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> list = new List<MessageData>();
            // no match for decrators or . format(i.e. module1.decoratorName) 
            if (String.IsNullOrEmpty(searchEntry) || ( searchEntry.Contains('@') || (searchEntry.Contains('.') && !searchEntry.Contains(FullNameDocument))))
            {
                return list;
            }
            SearchTags(searchEntry, "", list, this.GetEditorReference(), isCaseSensitive, isMatchWholeWord);
            
            return list;
    }

        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            // Loads the list on demand; if the source holds no usable function, the search ends
            // with nothing added.
            if (_functionLibraryElements == null || _functionLibraryElements.Count == 0)
            {
                LoadFunctionLibraryElements();

                if (_functionLibraryElements.Count == 0)
                    return;
            }
            
            foreach (FunctionLibraryElement functionLib in _functionLibraryElements)
            {
                // Without a '.', the entry matches when it equals the document name (trimmed,
                // ignoring case) or starts the second space-separated word of a signature. The
                // first match adds one reference under the document name and stops the loop.
                // Signatures must contain a space, or Split(' ')[1] throws.
                bool useCallTagName = true;

                //a '.' in the search entry means the call tag name is not used
                if (searchEntry.Contains('.'))
                    useCallTagName = false;

                if (useCallTagName)
                    if (!(searchEntry.Trim().ToLower() == Name.ToLower()) && !functionLib.Signature.ToLower().Split(' ')[1].StartsWith(searchEntry.ToLower()))
                        continue;

                if (!useCallTagName)
                {
                    // Worked example: "MyLib.Add(1,2)" loses everything from '(' to give
                    // "MyLib.Add", then everything up to the first '.' to give "Add". A signature
                    // "int Add(int a, int b)" has second word "Add(int", which starts with "add"
                    // and adds a reference carrying that signature.
                    var strTag = searchEntry.Trim();

                    if (strTag.Contains("("))
                        strTag = strTag.Remove(strTag.IndexOf("("));

                    if (strTag.Contains('.'))
                        strTag = strTag.Substring(strTag.IndexOf(".") + 1);

                    if (functionLib.Signature.ToLower().Split(' ')[1].StartsWith(strTag.ToLower()))
                    {
                        list.Add(CreateTagReference(functionLib.Signature, functionLib.GetEditorReference()));
                    }
                }
                else
                {
                    // Only reached in the no-dot case, where one hit is enough.
                    list.Add(CreateTagReference(this.Name, new FunctionLibraryEditorReference(functionLib.Signature)));
                    break;
                }
            }
        }
        /// <summary>
        /// Repeat calls return at once. Managed cleanup drops the source, disposes the compiler and
        /// each element, then empties the list. The base class is disposed whether or not disposing
        /// is true, before the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }
            if (disposing)
            {
                //DISPOSE OF MANAGED RESOURCES HERE
                _sourceCode = null;

                if (_compiler != null)
                {
                    _compiler.Dispose();
                    _compiler = null;
                }

                if (_functionLibraryElements != null)
                {
                    for (int i = 0; i < _functionLibraryElements.Count; i++)
                    {
                        _functionLibraryElements[i].Dispose();
                        _functionLibraryElements[i] = null;
                    }
                    _functionLibraryElements.Clear();
                    _functionLibraryElements = null;
                }
            }

            base.Dispose(disposing);
            _disposed = true;
        }
    }
}
