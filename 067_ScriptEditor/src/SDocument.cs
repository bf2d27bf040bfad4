/*
 * Holds one service script: its logic code, an enable expression, and either a condition
 * expression or a trigger tag. These are persisted as data-contract members and edited through
 * setters that call SetChanging only outside undo/redo and SetChanged after each write. Save
 * rebuilds the enable expression, saves through the base class, and then BuildDll compiles every
 * service document into one Service library; any logic that fails to compile on its own is
 * replaced by a warning log call. Validate compiles this document alone and follows the chain of
 * services it calls, looking for any that call back into it. GetTagReferences and SearchTags find
 * tag and function references in Enable, Expression, Tag and Logic, and can rename them.
 */
using ConfigSuite;
using WPFHelpers;
using Editors;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System;
using Microsoft.Win32;
using System.IO;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.Serialization;
using System.Windows.Threading;
using ConfigSuite.ProjectSettings;
using WPFHelpers.MockHelper;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;
using System.Runtime.CompilerServices;

namespace ScriptEditor
{
    /// <summary>
    /// Only the DataMember fields are serialized. Data-contract deserialization runs no constructor
    /// or field initializer, so the other collections are rebuilt in ImplementCrossReference.
    /// KnownType lets the serializer accept a LogicalExpr stored behind the ILogicalExpr field.
    /// </summary>
    [DataContract(Name = "SDocument", Namespace = "ScriptEditor")]
    [KnownType(typeof(LogicalExpr))]
    public class SDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Condition documents carry an Expression and Trigger documents carry a Tag. STypeIndex
        /// maps Condition to 0 and Trigger to 1.
        /// </summary>
        public enum ExprType { Trigger, Condition }

        /// <summary>
        /// Body of the service; Validate and BuildDll compile it as a logic unit named after the
        /// document.
        /// </summary>
        [DataMember(Name = "Logic")]
        private String _logic = "";
        [DataMember(Name = "Type")]
        private ExprType _type = ExprType.Condition;
        /// <summary>
        /// Used only when the type is Condition. Validate and BuildDll add a "_Condition" unit from
        /// it just in that case.
        /// </summary>
        [DataMember(Name = "Expression")]
        private String _expression = "true";

        [DataMember(Name = "Interval")]
        private int _interval = 1000;
        /// <summary>
        /// Written by BuildDll from the result of compiling the logic alone; its setter raises no
        /// change notification.
        /// </summary>
        [DataMember(Name = "HasError")]
        private bool _hasError;

        [DataMember(Name = "Description")]
        private String _description = "";

        /// <summary>
        /// Either a boolean literal or an expression. The Enable getter turns null or empty into
        /// "TRUE".
        /// </summary>
        [DataMember(Name = "Enable")]
        private String _enable = "TRUE";

        /// <summary>
        /// Compiled form of Enable, created on demand by UpdateEnableLogic and rebuilt on every
        /// Save.
        /// </summary>
        [DataMember(Name = "EnableLogic")]
        private ILogicalExpr _enableLogic;
        /// <summary>
        /// For Trigger documents, the Tag setter makes sure this starts with '@'.
        /// </summary>
        [DataMember(Name = "Tag")]
        private String _tagString = "";

        /// <summary>
        /// Shared by every document; UpdateEnableLogic builds the enable expression with it.
        /// </summary>
        static LogicalFactory _lfactory = new LogicalFactory();
        ILogicalCompiler _Service;
        Boolean _bInUndoRedo;
        /// <summary>
        /// Null until checked. BuildDll compiles the logic only while this is null, then keeps the
        /// result.
        /// </summary>
        Boolean? _bValidationResult;
        /// <summary>
        /// Names of the service scripts, in the same order as _listFilesPath. A callee's path is
        /// looked up at the index of its name, so the two lists must stay aligned.
        /// </summary>
        List<String> _listFilesName = new List<String>();
        List<String> _listFilesPath = new List<String>();
        /// <summary>
        /// Matches an identifier immediately followed by empty parentheses, e.g. "Pump()" but not
        /// "Pump(1)". The cross-reference check reads service calls this way.
        /// </summary>
        Regex _rexFunctions = new Regex(@"[_A-Za-z][_A-Za-z0-9]*\(\)");
        /// <summary>
        /// Service name to loaded document, filled lazily while the call chain is walked; this
        /// document is registered under its own name.
        /// </summary>
        Dictionary<String, SDocument> _conditionsDocuments = new Dictionary<String, SDocument>();
        /// <summary>
        /// The Dictionary[key] value represents if there is not a cross-reference between the 
        /// key service and the editor document 
        /// </summary>
        Dictionary<String, bool?> _conditionsResults = new Dictionary<String, bool?>();
        /// <summary>
        /// Static and shared by all documents; BuildDll sets it before the final compile, whatever
        /// the outcome.
        /// </summary>
        public static bool DocumentsCompiled = false;
        private bool disposed = false;

        /// <summary>
        /// Text form of the enable expression. Reads never return null or empty, and writes raise
        /// SetChanged only on a real change, without SetChanging.
        /// </summary>
        public String Enable
        {
            get
            {
                if (String.IsNullOrEmpty(_enable))
                    return "TRUE";
                else
                    return _enable;
            }
            set
            {
                if (_enable != value)
                {
                    _enable = value;
                    this.SetChanged("Enable");
                }
            }
        }


        public ILogicalExpr EnableLogic
        {
            get { return this._enableLogic; }
        }

        /// <summary>
        /// Builds the compiled enable expression when none exists or when forceCreate is set, then
        /// loads the current Enable text into it as source.
        /// </summary>
        public void UpdateEnableLogic(bool forceCreate = false)
        {
            if (this._enableLogic == null || forceCreate)
            {
                // The expression is named from the compiled group name of this document's full
                // name under the editor's document folder, followed by "_Enable".
                this._enableLogic = _lfactory.CreateExpr(Paths.ReturnCompiledGroupName(this.FullName, Editor.DocDirectory) + "_Enable", false);
            }
            try
            {

                // The empty body only reads ParsedCode; if that read throws, the catch below sets
                // the source to "false".
                if (this._enableLogic.ParsedCode != null) { }

                //for backward compatibility with boolean Enable
                if (Boolean.TryParse(this.Enable, out _))
                {
                    // A literal such as "TRUE" parses as a boolean and is stored lower-cased as
                    // "true"; any other text is taken as an expression unchanged.
                    this._enableLogic.SourceCode = this.Enable.ToLower();
                }
                else
                {
                    this._enableLogic.SourceCode = this.Enable;
                }
            }
            catch
            {
                // Any failure leaves the expression disabled rather than holding partial source.
                this._enableLogic.SourceCode = "false";
            }
        }

        /// <summary>
        /// Runs the compiled enable expression with no argument. bool.ToString gives "True" or
        /// "False", which parses as a literal the next time UpdateEnableLogic runs.
        /// </summary>
        public void EnableChanged()
        {
            this.Enable = this._enableLogic.Execute<bool>(null).ToString();
        }

        /// <summary>
        /// Creates the enable expression on first use, then subscribes it to the engine, passing
        /// null and this document as its object array.
        /// </summary>
        public override void Subscribe(IEngine eng, bool activate)
        {
            if (this._enableLogic == null)
                UpdateEnableLogic();
            this._enableLogic.Subscribe(eng, new Object[] { null, this }, 2, activate);
        }


        public String Tag
        {
            get
            {
                return this._tagString;
            }
            set
            {
                // The prefix is added before the equality check, so setting "Tank1" when "@Tank1"
                // is already stored changes nothing and raises no event.
                if (this.SType == ExprType.Trigger && !string.IsNullOrEmpty(value))
                {
                    if (value.StartsWith('@'.ToString()) == false)
                        value = $"@{value}";
                }

                //If the value was not changed, there is no need to do anything.
                if (this._tagString == value)
                    return;

                // During undo/redo only SetChanged runs; otherwise SetChanging is called before
                // the write.
                if (!this.InUndoRedo)
                    this.SetChanging("Tag");
                this._tagString = value;
                this.SetChanged("Tag");
            }
        }

        /// <summary>
        /// While true, the setters of Tag, STypeIndex, Expression, Description, Interval and Logic
        /// skip SetChanging.
        /// </summary>
        public bool InUndoRedo
        {
            get { return _bInUndoRedo; }
            set
            {
                if (this._bInUndoRedo == value)
                    return;
                _bInUndoRedo = value;
            }
        }

        /// <summary>
        /// Maps SType to a selector index: Condition is 0, and Trigger, the only other type, is 1.
        /// </summary>
        public int STypeIndex
        {
            get
            {
                if (this.SType == ExprType.Condition)
                    return 0;

                return 1;
            }
            set
            {
                if (STypeIndex == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("STypeIndex");

                // Zero selects Condition; any other value, such as 1 or 5, selects Trigger.
                this.SType = value == 0 ? ExprType.Condition : ExprType.Trigger;

                // Outside undo/redo, switching type resets the part the new type uses: Condition
                // gets Expression "true" and Trigger gets an empty Tag. During undo/redo the
                // fields are left as they are.
                if (!InUndoRedo)
                {
                    // The reset writes the fields directly and raises SetChanged for each one.
                    // InUndoRedo is held true around it and cleared again before STypeIndex
                    // reports its own change.
                    InUndoRedo = true;
                    if (SType == ExprType.Condition)
                    {
                        this._expression = "true";
                        SetChanged("Expression");
                    }
                    else
                    {
                        this._tagString = "";
                        SetChanged("Tag");
                    }
                    InUndoRedo = false;
                }

                SetChanged("STypeIndex");
            }
        }

        /// <summary>
        /// Unlike most setters, this one calls only SetChanged; the undo step for a type switch is
        /// recorded by STypeIndex.
        /// </summary>
        public ExprType SType
        {
            get { return _type; }
            set
            {
                if (_type != value)
                {
                    this._type = value;
                    this.SetChanged("SType");
                }
            }
        }

        public bool HasError
        {
            get { return _hasError; }
            set
            {
                if (value != _hasError)
                {
                    _hasError = value;
                }
            }
        }

        /// <summary>
        /// Outside undo/redo the change is announced with SetChanging before the write, and
        /// SetChanged always follows it.
        /// </summary>
        public String Expression
        {
            get { return _expression; }
            set
            {
                if (_expression == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Expression");

                _expression = value;
                SetChanged("Expression");
            }
        }

        public String Description
        {
            get { return _description; }
            set
            {
                if (_description == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Description");

                _description = value;
                SetChanged("Description");
            }
        }

        /// <summary>
        /// The setter raises SetChanged even when the same value is assigned again.
        /// </summary>
        public bool? ValidationResult
        {
            get 
            { 
                return _bValidationResult; 
            }

            set 
            { 
                _bValidationResult = value;
                this.SetChanged("ValidationResult");
            }
        }



        public int Interval
        {
            get { return _interval; }
            set
            {
                if (_interval == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Interval");

                this._interval = value;
                SetChanged("Interval");
            }
        }

        public String Logic
        {
            get { return _logic; }
            set
            {
                if (_logic == value)
                    return;

                if (!InUndoRedo)
                    SetChanging("Logic");

                _logic = value;
                SetChanged("Logic");
            }
        }

        /// <summary>
        /// The document itself is its only logical object.
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            return new List<object>() { this };
        }

        /// <summary>
        /// Documents are described by their Name; anything else falls back to ToString.
        /// </summary>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            if (logicalObject is SDocument)
                return ((SDocument)logicalObject).Name;

            return logicalObject.ToString();
        }


        /// <summary>
        /// Documents get the service icon from the ScriptEditor resources; any other object gets
        /// the UDT icon from TagsEditor.
        /// </summary>
        public override BitmapImage getLogicalObjectIcon(object logicalObject)
        {
            if (logicalObject is SDocument)
                return WPFHelpers.Res.LoadBmpPackedImage("/Icons/service.ico", "ScriptEditor");

            else
                return WPFHelpers.Res.LoadBmpPackedImage("/Icons/UDTs.ico", "TagsEditor");
        }

        /// <summary>
        /// Returns the URI of the same icon choice as getLogicalObjectIcon.
        /// </summary>
        public override Uri getLogicalObjectIconUri(object logicalObject)
        {
            if (logicalObject is SDocument)
                return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/service.ico", "ScriptEditor");

            else
                return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/UDTs.ico", "TagsEditor");
        }

        /// <summary>
        /// The conditional expression will not appear for the 'Startup' service document.
        /// </summary>
        public bool isStartupService
        {
            // Compares the name with CompareTo, so only the exact name "Startup" counts, case
            // included.
            get
            {
                if (this.Name.CompareTo("Startup") == 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Reading this has a side effect: for a non-Startup document with an empty Expression it
        /// assigns "true" through the setter, which raises change events.
        /// </summary>
        public Visibility isExpressionVisible
        {
            get
            {
                if (isStartupService)
                {
                    return Visibility.Collapsed;
                }
                else if (Expression == "")
                {
                    Expression = "true";
                }
                return Visibility.Visible;
            }
        }


        /// <summary>
        /// The trigger field is always collapsed here, whatever the type.
        /// </summary>
        public Visibility isTriggerVisible
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Shows a save dialog and, on a confirmed name, saves the document under the new path and
        /// reports the rename.
        /// </summary>
        public override void SaveAs()
        {
            bool? result = null;
            SaveFileDialog dlg = null;

            try
            {
                dlg = new Microsoft.Win32.SaveFileDialog();
                // For extension "script" the filter pattern becomes "*.script" and the default
                // extension ".script".
                dlg.Filter = this.Editor.Name + " document (*." + this.Editor.Extention + ") | *." + this.Editor.Extention;
                dlg.DefaultExt = "." + this.Editor.Extention;

                dlg.FilterIndex = 0;
                dlg.InitialDirectory = Paths.GetFolderFromPath(this.Path);
                // No overwrite prompt is shown; the FileOk handler below refuses names already
                // used in the service folder and keeps the dialog open.
                dlg.OverwritePrompt = false;
                dlg.FileName = this.Name;
                dlg.FileOk += new CancelEventHandler(this.SaveFileDialog_FileOk);

                result = dlg.ShowDialog();

                // A name that collides with a library function or user-function member shows an
                // error and returns before saveCancel is changed or anything is written.
                if (dlg.DefaultExt == "script" && ExistDocument(dlg))
                {
                    Mock.notification.Show(ProjectSettingsHandler.IsUnitTest ? null : Application.Current.MainWindow, String.Format(StringTable.Invalid_DocumentName_Text, Paths.GetNameFromPath(dlg.FileName)), StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // A cancelled or closed dialog returns null or false; saveCancel records that for
                // the caller and the document is left untouched.
                if (!result.HasValue || !result.Value)
                {
                    saveCancel = true;
                    return;
                }

                saveCancel = false;
                // The path is set before CannotSave runs, so that check sees the new path.
                this.Path = dlg.FileName;

                if (CannotSave())
                    return;

                // HasFile is set before base.Save so the base save treats the document as file
                // backed. Afterwards OnRenameDocument is raised with the new path.
                this.HasFile = true;
                base.Save();
                OnRenameDocument(this.Path, null);
            }
            catch (PathTooLongException)
            {
                // Paths past the system limit are reported in a message box instead of being
                // thrown.
                CustomMessageBox.Show(Mock.MainWindow, StringTable.SaveFile_PathTooLong, StringTable.SaveFile_InvalidDirectory_Caption);
            }
        }

        /// <summary>
        /// True when the chosen name clashes with a file in the function library folder or with a
        /// member of the user-function assembly.
        /// </summary>
        public bool ExistDocument(SaveFileDialog dlg)
        {
            string name;
            bool result = false;
            try
            {
                name = Paths.GetNameFromPath(dlg.FileName);

                string nameFull;
                // File names are compared up to their first dot and without regard to case, so
                // "Pump.cs" clashes with a chosen name "pump". This scan runs only for the
                // "script" extension.
                if (this.Editor.Extention == "script")
                {
                    foreach (string path in Paths.GetFiles(Paths.FunctionLibraryPath, "*"))
                    {
                        FileInfo file = new FileInfo(path);

                        if (file.Name.Contains("."))
                            nameFull = file.Name.Substring(0, file.Name.IndexOf("."));
                        else
                            nameFull = file.Name;

                        if (nameFull.ToUpper() == name.ToUpper())
                            result = true;
                    }
                }

                // Assembly member names are compared exactly, case included. The first match ends
                // the loop.
                foreach (string member in AssemblyHelper.GetAssemblyMembersName(Paths.FunctionLibraryPath + "SmartView.CustomLogic.UserFunction.dll"))
                {
                    if (member == name)
                    {
                        result = true;
                        break;
                    }
                }
            }
            catch
            {
            }
            // Any exception is swallowed, so the result is whatever was found before it occurred.
            return result;
        }

        /// <summary>
        /// Runs while the dialog is still open; setting e.Cancel keeps it open so another name can
        /// be chosen.
        /// </summary>
        public override void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            SaveFileDialog dlg = sender as SaveFileDialog;
            IList<String> allCustomLogic;
            String fileName;

            if (dlg == null)
                return;

            // The base handler runs first and may already cancel. In that case no further check is
            // made.
            base.SaveFileDialog_FileOk(sender, e);

            if (e.Cancel)
                return;

            allCustomLogic = new List<String>();
            // Collects the names of all documents with this editor's extension in the service
            // folder.
            Paths.GetDocuments(Paths.ServicePath, allCustomLogic, "*." + this.Editor.Extention);

            if (allCustomLogic == null)
                return;

            if (allCustomLogic.Count == 0)
                return;

            fileName = Paths.GetNameFromPath(dlg.FileName);

            foreach (String ident in allCustomLogic)
            {
                if (ident == null || fileName == null)
                    continue;

                // Names of a different length cannot match, so they are skipped before the
                // case-insensitive comparison.
                if (ident.Length != fileName.Length)
                    continue;

                if (ident.ToUpper().CompareTo(fileName.ToUpper()) != 0)
                    continue;

                //If the name is equal to any file in the service folder, the user will not be allowed to save the file
                CustomMessageBox.Show(Application.Current.MainWindow, String.Format(StringTable.Duplicate_Name, fileName), StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                // Only the first duplicate is reported; cancelling ends the check.
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Saves the document and then rebuilds the Service library from all documents; any
        /// exception is shown as a notification instead of being thrown.
        /// </summary>
        public override void Save()
        {
            try
            {
                // The Startup document is always treated as having a file, so the base save writes
                // it.
                if (Name.CompareTo("Startup") == 0)
                {
                    this.HasFile = true;
                }

                // forceCreate rebuilds the enable expression so it reflects the Enable text being
                // saved.
                UpdateEnableLogic(true);
                base.Save();
                // Rebuilding happens after every successful base save, so each save also
                // recompiles the shared library.
                this.BuildDll();
            }
            catch (Exception e)
            {
                Mock.notification.Show(String.Format(StringTable.AbstractDocument_Save_Exception_Alert, e.ToString()));
            }
        }

        public override EditorReference GetEditorReference()
        {
            return new ScriptEditorReference(Name);
        }

        public EditorReference GetEditorReference(string info)
        {
            return new ScriptEditorReference(Name, info);
        }

        /// <summary>
        /// References with a line, column and length let Validate point at the line of a
        /// compilation error.
        /// </summary>
        public EditorReference GetEditorReference(Int32 line, Int32 column, Int32 length)
        {
            return new ScriptEditorReference(Name, line, column, length);
        }

        /// <summary>
        /// The start of the line of each match, in the order SearchTags reports the matches.
        /// </summary>
        private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive, bool isMatchWholeWord)
        {
            // For "a\n@T" the lines start at offsets 0 and 2, since each line adds its length plus
            // 1 for the '\n'. Searching line by line keeps the matches in the same order
            // SearchTags gives for the whole text.
            int offset = 0;
            List<int> offsets = new List<int>();
            foreach (string line in property.Split('\n'))
            {
                List<MessageData> found = new List<MessageData>();
                SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord);
                foreach (MessageData match in found)
                    offsets.Add(offset);
                offset += line.Length + 1;
            }

            return offsets;
        }

        public override Dictionary<ReservedWordsErrors, List<string>> UpdateReservedWords()
        {
            return base.OnUpdateReservedWords();
        }

        /// <summary>
        /// Searches Enable, then Expression or Tag depending on the type, then Logic. Before each
        /// search the list count is saved, so entries from that count onward are the new matches of
        /// that property. With replace set, matched names are rewritten and the document is saved.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> list = new List<MessageData>();
            bool shouldRefresh = false;
            int count;

            // Enable is searched only when it holds a tag, that is, text containing '@'.
            if (Enable.Contains('@'))
            {
                count = list.Count;
                SearchTags(searchEntry, Enable, list, GetEditorReference("Enable"), isCaseSensitive, isMatchWholeWord);

                if (replace && list.Count > count)
                {
                    shouldRefresh = true;
                    // The match column points at the leading '@'. Removing from Column + 1 for
                    // Length - 1 characters keeps that '@' and swaps only the name after it. For
                    // example, "@Tank1" at column 4 with length 6 removes 5 characters from index
                    // 5. Every match is rewritten, last first, so the columns of the earlier ones
                    // stay valid. Column counts within its line, so the start of that line is added.
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, "Enable", isCaseSensitive, isMatchWholeWord);
                    for (int i = list.Count - 1; i >= count; i--)
                    {
                        ScriptEditorReference reference = (ScriptEditorReference)list[i].m_Reference;
                        int lineOffset = lineOffsets[i - count];
                        this.Enable = this.Enable.Remove(lineOffset + reference.Column + 1, reference.Length - 1);
                        this.Enable = this.Enable.Insert(lineOffset + reference.Column + 1, newName);
                    }
                }
            }

            if (_type == ExprType.Condition)
            {
                // The property is searched when it holds a tag or when the entry has no '@'. Such
                // entries can also match function names in the second pass of SearchTags.
                if (Expression.Contains('@') || !(searchEntry.Contains('@')))
                {
                    count = list.Count;
                    SearchTags(searchEntry, this.Expression, list, new ScriptEditorReference(Name, this.SType.ToString()), isCaseSensitive, isMatchWholeWord);

                    if (replace && list.Count > count)
                    {
                        shouldRefresh = true;
                        // This works the same way as the Enable replacement: the '@' stays and
                        // only the name after it is replaced, for every match, last first.
                        List<int> lineOffsets = GetMatchLineOffsets(searchEntry, this.Expression, this.SType.ToString(), isCaseSensitive, isMatchWholeWord);
                        for (int i = list.Count - 1; i >= count; i--)
                        {
                            ScriptEditorReference reference = (ScriptEditorReference)list[i].m_Reference;
                            int lineOffset = lineOffsets[i - count];
                            this.Expression = Expression.Remove(lineOffset + reference.Column + 1, reference.Length - 1);
                            this.Expression = Expression.Insert(lineOffset + reference.Column + 1, newName);
                        }
                    }
                }
            }

            if (_type == ExprType.Trigger)
            {
                // Tag follows the same rule as Expression: searched if it holds a tag or if the
                // entry has no '@'.
                if (Tag.Contains('@') || !(searchEntry.Contains('@')))
                {
                    count = list.Count;
                    SearchTags(searchEntry, this.Tag, list, new ScriptEditorReference(Name, "Trigger"), isCaseSensitive, isMatchWholeWord);

                    if (replace && list.Count > count)
                    {
                        shouldRefresh = true;
                        // Only the last match is rewritten, at its column. For "@Tank1" at column
                        // 0 with length 6, five characters are removed from index 1 and newName is
                        // inserted, giving "@" followed by newName.
                        ScriptEditorReference reference = (ScriptEditorReference)list[list.Count - 1].m_Reference;
                        this.Tag = Tag.Remove(reference.Column + 1, reference.Length - 1);
                        this.Tag = Tag.Insert(reference.Column + 1, newName);
                    }
                }
            }

            // Logic is searched under the same condition as Expression and Tag.
            if (this.Logic.Contains('@') || !(searchEntry.Contains('@')))
            {
                count = list.Count;
                //Searches each tag line wise
                if (replace)
                {
                    // For a rename the raw text is searched, so each reported line and column
                    // index directly into Logic.
                    SearchTags(searchEntry, this.Logic, list, GetEditorReference(), isCaseSensitive, isMatchWholeWord);
                }
                //Searches all tags in one go ignoring comments
                else
                {
                    string[] currentLine;
                    int total;
                    StringBuilder all;
                    bool commentLine;

                    // A listing reports no matches inside comments. ProcessLineComments strips
                    // them line by line, and commentLine carries the open-block state from one
                    // line to the next.
                    currentLine = this.Logic.Split('\n');
                    total = currentLine.Length;
                    all = new StringBuilder();
                    commentLine = false;
                    for (int i = 0; i < total; i++)
                    {
                        var text = LogicalUnit.ProcessLineComments(currentLine[i], ref commentLine);
                        all.Append(text + "\n");
                    }

                    SearchTags(searchEntry, all.ToString(), list, GetEditorReference(), isCaseSensitive, isMatchWholeWord);
                }

                if (replace && list.Count > count)
                {
                    shouldRefresh = true;
                    // Maps a 1-based line number to how far earlier replacements on that line have
                    // moved the text after them.
                    Dictionary<int, int> offsetPerLine = new();

                    // we store each line of the Logic property so that we may change the strings quickly and easily
                    List<String> logic = Logic.Split('\n').ToList<String>();

                    // Matches are applied first to last. For line "@A + @A" with newName "Bcd",
                    // the first match removes one character at column 1 and adds 2 to the line's
                    // offset; the second, at position 5, is applied at column 6 + 2 = 8.
                    for (int i = count; i < list.Count; i++)
                    {
                        ScriptEditorReference reference = (ScriptEditorReference)list[i].m_Reference;
                        int column = reference.Column + 1;

                        int lineToSearch = reference.Line;
                        if (!offsetPerLine.ContainsKey(lineToSearch))
                        {
                            offsetPerLine.Add(lineToSearch, 0);
                        }
                        else
                        {
                            column += offsetPerLine[lineToSearch];
                        }

                        int line = reference.Line - 1;
                        int length = reference.Length - 1;
                        // A match whose span would run past the end of its line is skipped,
                        // leaving that line unchanged.
                        if (column >= 0 && logic[line].Length >= (column + length))
                        {
                            logic[line] = logic[line].Remove(column, length);
                            logic[line] = logic[line].Insert(column, newName);
                            // The shift is the inserted length minus the removed length.
                            offsetPerLine[reference.Line] += (newName.Length - length);
                        }


                    }

                    //Update the logic with whatever was the replaced lines
                    StringBuilder newLogic = new();
                    foreach (string line in logic)
                    {
                        // AppendLine ends every line with the platform newline, so Logic is
                        // rejoined with "\r\n" line breaks after any stray '\r' is stripped.
                        newLogic.AppendLine(line.Replace("\n", "").Replace("\r", ""));
                    }

                    // Removing from the last "\r\n" drops the break after the final line, so no
                    // extra line is added. A Logic that ended in '\n' keeps one trailing break,
                    // because its last split part is empty.
                    Logic = newLogic.ToString().Remove(newLogic.ToString().LastIndexOf("\r\n"));

                }
            }

            if (shouldRefresh)
            {
                // Any rename triggers a Save, which also rebuilds the Service library.
                // CurrentDispatcher is the calling thread's dispatcher, and Invoke runs the save
                // before returning.
                Dispatcher.CurrentDispatcher.Invoke(new Action(() => { this.Save(); }));
            }

            return list;
        }

        /// <summary>
        /// Adds a MessageData to list for each match in property. The first pass covers tags, the
        /// second covers function names from the PHI function library and from the project search
        /// helper. Line numbers start at 1 within property.
        /// </summary>
        public override void SearchTags(String searchEntry, String property, List<MessageData> list, EditorReference ed,
          bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1,
          int tableColumn = -1, int Inline = -1, int TableCellInline = -1)
        {
            if (String.IsNullOrEmpty(property))
                return;

            // Split only on '\n'. A '\r' before it stays at the end of the line and is part of
            // that line's length.
            List<String> splitstrings = property.Split('\n').ToList<String>();
            int lineNumber = 0;
            foreach (String splitstring in splitstrings)
            {
                lineNumber++;
                // A new enumerator is created and disposed for each line.
                using (var tagEnumerator = new TagEnumerator(splitstring, null))
                {
                    while (tagEnumerator.MoveNext())
                    {
                        String current1, keyword1;
                        // Without case sensitivity, both sides are upper-cased before comparing.
                        if (isCaseSensitive)
                        {
                            current1 = tagEnumerator.Current.TagFull;
                            keyword1 = searchEntry;
                        }
                        else
                        {
                            current1 = tagEnumerator.Current.TagFull.ToUpper();
                            keyword1 = searchEntry.ToUpper();
                        }

                        //Gets rid of the @ so that we can compare the tag without the very first @
                        if (current1.StartsWith('@'.ToString()))
                            current1 = current1.Substring(1);

                        // The entry loses one '@', so "@Tank" and "Tank" search the same way.
                        if (keyword1.StartsWith('@'.ToString()))
                            keyword1 = keyword1.Substring(1);

                        // Whole-word mode needs exact equality, or the entry "*", which matches
                        // every tag. The reported length is that of the full tag text.
                        if (isMatchWholeWord)
                        {
                            if (current1.Equals(keyword1) || searchEntry == "*")
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, tagEnumerator.Current.TagFull.Length, ed.GetReferenceInfo())));
                        }
                        else if (keyword1.StartsWith('@'.ToString()))
                        {
                            // Reached only when the entry still starts with '@' after one was
                            // removed, as in "@@Tank". The rest is then matched as a prefix; the
                            // other modes report length current1.Length + 1, counting one '@'.
                            keyword1 = keyword1.Substring(1);
                            if (current1.StartsWith(keyword1) || searchEntry == "@*")
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, current1.Length + 1, ed.GetReferenceInfo())));
                        }
                        else if (keyword1.StartsWith("*") && keyword1.EndsWith("*"))
                        {
                            // "*ank*" matches any tag containing "ank"; every '*' is removed
                            // first.
                            keyword1 = keyword1.Replace("*", "");
                            if (current1.Contains(keyword1))
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, current1.Length + 1, ed.GetReferenceInfo())));
                        }
                        else if (keyword1.StartsWith("*"))
                        {
                            // "*1" matches tags ending in "1".
                            keyword1 = keyword1.Substring(1);
                            if (current1.EndsWith(keyword1))
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, current1.Length + 1, ed.GetReferenceInfo())));
                        }
                        else if (keyword1.EndsWith("*"))
                        {
                            // "Tank*" matches tags starting with "Tank".
                            keyword1 = keyword1.Replace("*", "");
                            if (current1.StartsWith(keyword1))
                                list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, current1.Length + 1, ed.GetReferenceInfo())));
                        }
                        else if (current1.Contains(keyword1) || searchEntry == "*")
                            list.Add(CreateTagReference(tagEnumerator.Current.TagFull, new ScriptEditorReference(Name, lineNumber, tagEnumerator.Current.Position, current1.Length + 1, ed.GetReferenceInfo())));
                    }
                }

                // An entry containing '.' is searched as "function.argument"; otherwise it is
                // searched as a plain function name.
                bool appendDotFlag = true;
                String str1 = searchEntry;
                if (str1.Contains("."))
                    appendDotFlag = false;

                str1 = str1.Trim();
                // Everything from the first '(' onward is cut off, so "Abs(x)" is searched as
                // "Abs".
                if (str1.Contains("("))
                    str1 = str1.Remove(str1.IndexOf("("));
                // Each occurrence of the cut entry in the line is checked, moving one character
                // past the previous hit each time.
                int count = splitstring.IndexOf(str1);

                // Entries containing '@' are tags and never go through the function search.
                while (count >= 0 && !str1.Contains('@'))
                {
                    string text = str1;

                    bool isFound = false;
                    //If appendDotFlag is TRUE, this means the input from the user does not contain a "."
                    if (appendDotFlag == true)
                    {
                        // The PHI library keys are tried first. A match there adds one reference
                        // at the occurrence's column and skips the search helper keys.
                        foreach (String function in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                        {
                            var currently = isCaseSensitive ? function : function.ToLower();
                            var searching = isCaseSensitive ? (isMatchWholeWord ? str1 : text) : (isMatchWholeWord ? str1 : text).ToLower();
                            if (currently == searching)
                            {
                                list.Add(CreateTagReference(function, new ScriptEditorReference(Name, lineNumber, count, str1.Length, ed.GetReferenceInfo())));
                                isFound = true;
                                break;
                            }
                        }

                        if (!isFound)
                        {
                            // The project's search helper keys are tried only when no PHI function
                            // matched.
                            foreach (String function in ProjectSettingsHandler.SearchHelper.Keys)
                            {
                                var currently = isCaseSensitive ? function : function.ToLower();
                                var searching = isCaseSensitive ? (isMatchWholeWord ? str1 : text) : (isMatchWholeWord ? str1 : text).ToLower();
                                if (currently == searching)
                                {
                                    list.Add(CreateTagReference(function, new ScriptEditorReference(Name, lineNumber, count, str1.Length, ed.GetReferenceInfo())));
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Only the first key the entry starts with is examined. Its arguments are
                        // tried as "key.argument", and the loop ends after that key, whether or
                        // not an argument matched.
                        foreach (string function in PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.Keys)
                        {
                            if (str1.StartsWith(function))
                            {
                                List<String> arguments = new List<String>();
                                PHIFunctionLibraryHelper.PHIFunctionLibraryDictionary.TryGetValue(function, out arguments);
                                foreach (String argument in arguments)
                                {
                                    if ((function + "." + argument).Equals(isMatchWholeWord ? str1 : text))
                                    {
                                        list.Add(CreateTagReference(function + "." + argument, new ScriptEditorReference(Name, lineNumber, count, str1.Length, ed.GetReferenceInfo())));
                                        isFound = true;
                                        break;
                                    }
                                }
                                // This break ends the key loop after the first prefix key, even if
                                // none of its arguments matched.
                                break;
                            }
                        }

                        if (!isFound)
                        {
                            foreach (string function in ProjectSettingsHandler.SearchHelper.Keys)
                            {
                                if (str1.StartsWith(function))
                                {
                                    List<String> arguments = new List<String>();
                                    ProjectSettingsHandler.SearchHelper.TryGetValue(function, out arguments);
                                    foreach (String argument in arguments)
                                    {
                                        if ((function + "." + argument).Equals(isMatchWholeWord ? str1 : text))
                                        {
                                            list.Add(CreateTagReference(function + "." + argument, new ScriptEditorReference(Name, lineNumber, count, str1.Length, ed.GetReferenceInfo())));
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }

                    // The next search starts one character after the current hit, so overlapping
                    // occurrences are also visited.
                    count = splitstring.IndexOf(str1, count + 1);
                }
            }
        }

        /// <summary>
        /// Runs after data-contract deserialization, which skips field initializers. It recreates
        /// the non-serialized collections and the regex.
        /// </summary>
        [OnDeserialized()]
        void ImplementCrossReference(StreamingContext e)
        {
            // When the data has no Tag value, the Tag takes the Expression text.
            if (this._tagString == null)
                this._tagString = Expression;

            if (this._conditionsDocuments == null)
                this._conditionsDocuments = new Dictionary<string, SDocument>();

            if (this._conditionsResults == null)
                this._conditionsResults = new Dictionary<string, bool?>();

            if (this._listFilesName == null)
                this._listFilesName = new List<String>();

            if (this._listFilesPath == null)
                this._listFilesPath = new List<String>();

            this._rexFunctions = new Regex(@"[_A-Za-z][_A-Za-z0-9]*\(\)");

            // Fills the name list with the service scripts in all subfolders, then drops this
            // document's own name.
            Paths.GetDocumentsWithSubFolders(Paths.ServicePath, this._listFilesName, "*.script", "");
            this._listFilesName.Remove(this.Name);
            // The document registers itself so the cross-reference walk can find it by name.
            this._conditionsDocuments.Add(this.Name, this);
        }

        /// <summary>
        /// Returns whether or not the parameter e is a cross reference for the service named m.Name
        /// </summary>
        /// <param name="e">Service name being validated</param>
        private bool? ValidateCrossReferenceForService(SDocument e, SDocument m)
        {
            //Failed cross-reference
            if (e == null)
                return true;

            //If a service is empty then there are no cross references
            if (string.IsNullOrEmpty(e.Logic))
            {
                // An empty service calls nothing, so its result is stored as true.
                _conditionsResults[e.Name] = true;
                return _conditionsResults[e.Name];
            }

            //Marks the service as visited so a loop between called services ends
            _conditionsResults[e.Name] = true;

            //Obtain all functions called by the service e
            MatchCollection mc = _rexFunctions.Matches(_conditionsDocuments[e.Name].Logic);
            // Each "name()" call in the service's logic is compared with the name of the service
            // being validated; a call back to it fails the check.
            foreach (var item in mc)
            {
                //If any of these functions is the same as the service's name that was passed, there is a cross reference error
                if (item.ToString().Replace("()", "") == m.Name)
                {
                    _conditionsResults[e.Name] = false;
                    return _conditionsResults[e.Name];
                }
            }

            //Go through all the functions
            foreach (Match match in mc)
            {
                //Finds the service in the list of services
                if (_listFilesName.Contains(match.ToString().Replace("()", "")))
                {
                    //Creates a new service document
                    if (!_conditionsDocuments.ContainsKey(match.ToString().Replace("()", "")))
                    {
                        // The path of a callee is found at the index of its name in the parallel
                        // path list. The callee is loaded only once and starts with an unknown
                        // result.
                        string name = _listFilesPath[_listFilesName.IndexOf(match.ToString().Replace("()", ""))];
                        string fileName = Paths.ServicePath + name + "." + this.Editor.Extention;

                        var doc = this.Editor.CreateDocument(fileName) as SDocument;
                        _conditionsDocuments.Add(match.ToString().Replace("()", ""), doc);
                        _conditionsResults.Add(match.ToString().Replace("()", ""), null);
                    }

                    //Searches inside this called service for any cross reference
                    _conditionsResults[e.Name] = _conditionsResults[match.ToString().Replace("()", "")] ?? ValidateCrossReferenceForService(_conditionsDocuments[match.ToString().Replace("()", "")], m);
                    // A cached result is reused; otherwise the walk goes into the callee. A false
                    // result anywhere ends the walk. Example: M calls A, A calls B and B calls M,
                    // so B, then A, then M's check all fail.
                    bool? isValidResult = _conditionsResults[e.Name];
                    if (isValidResult == false)
                        return _conditionsResults[e.Name];
                }
            }
            // Every callee came back without a cycle, so the service is recorded as free of cross
            // references.
            _conditionsResults[e.Name] = true;
            return _conditionsResults[e.Name];
        }

        /// <summary>
        /// Check if the service is calling no cross reference service;
        /// </summary>
        public bool ValidateCrossReference(ref MessageData errorMessage)
        {
            // All walk state is cleared, so each validation reloads the service files from disk.
            _conditionsDocuments.Clear();
            _conditionsResults.Clear();
            _listFilesName.Clear();
            _listFilesPath.Clear();

            // Names come from the service folder itself and paths from its subfolders. Callees are
            // resolved by looking up a name's index in the path list.
            Paths.GetDocuments(Paths.ServicePath, _listFilesName, "*.script");
            Paths.GetDocumentsWithSubFolders(Paths.ServicePath, _listFilesPath, "*.script", "");
            // This document is entered with an unknown result, and the others are compared against
            // it as the target of the walk.
            _conditionsDocuments.Add(Name, this);
            _conditionsResults.Add(Name, null);
            MatchCollection mc = _rexFunctions.Matches(_conditionsDocuments[Name].Logic);

            // A service that calls no "name()" function cannot form a cycle.
            if (mc.Count == 0)
                return true;

            bool? isValidResult;
            bool areValidReturn = true;
            foreach (Match match in mc)
            {
                //This next check is needed since service calls can actually call functions such as concat() so it would not match the regex
                if (_listFilesName.IndexOf(match.ToString().Replace("()", "")) < 0)
                    continue;

                //Creates a new service document if needed
                if (!_conditionsDocuments.ContainsKey(match.ToString().Replace("()", "")))
                {
                    //Get the service being called from the direct callee to the actual service that is being validated
                    string requiredServiceName = _listFilesPath[_listFilesName.IndexOf(match.ToString().Replace("()", ""))];
                    string requiredServicePath = Paths.ServicePath + requiredServiceName + "." + this.Editor.Extention;

                    var requiredServiceDocument = this.Editor.CreateDocument(requiredServicePath) as SDocument;
                    _conditionsDocuments.Add(match.ToString().Replace("()", ""), requiredServiceDocument);
                    _conditionsResults.Add(match.ToString().Replace("()", ""), null);
                }

                //If the result of the validation was already computed it is stored in the dictionary
                isValidResult = _conditionsResults[match.ToString().Replace("()", "")];

                //Otherwise gets the result of the validation for the called service 
                if (!isValidResult.HasValue)
                    isValidResult = ValidateCrossReferenceForService(_conditionsDocuments[match.ToString().Replace("()", "")], _conditionsDocuments[Name]);

                //If this called service is not cross-reference then the validation of cross references fails and report the error
                if (isValidResult == false)
                {
                    // Every failing callee sets the flag, but errorMessage keeps only the last one
                    // found.
                    errorMessage = new MessageData(string.Format(StringTable.ServicesCrossReference, match.ToString().Replace("()", ""), this.Name), this.Name, this.GetEditorReference());
                    areValidReturn = false;
                }
            }

            return areValidReturn;
        }

        /// <summary>
        /// Combines the base checks, the cross-reference check, an isolated compile of Logic,
        /// Enable and, for Condition documents, Expression, and a parse of the Tag. Any failure
        /// makes the result false and adds messages to errors.
        /// </summary>
        public override bool Validate(ref List<MessageData> errors, bool detailedValition)
        {
            bool isValid = base.Validate(ref errors, detailedValition);

            //Check for cross reference

            MessageData crossReferenceErrorMessage = null;

            // A failed cross-reference check always supplies its message, so a non-null entry is
            // added.
            if (!ValidateCrossReference(ref crossReferenceErrorMessage))
            {
                isValid = false;
                errors.Add(crossReferenceErrorMessage);
            }

            LogicalFactory factory = new LogicalFactory();

            // This local compiler hides the field of the same name; the field is not touched here.
            // GenerateDll is off, so only the compile check runs.
            ILogicalCompiler _Service = factory.CreateCompiler(true);
            _Service.GenerateDll = false;
            _Service.Path = this.Folder;
            _Service.Name = "Service";

            ILogicalUnit unit = factory.CreateUnit(this.Name, false);
            unit.IsServiceLogic = true;
            unit.SourceCode = this.Logic;
            _Service.Units.Add(unit);

            // The enable text is compiled as an expression, with a boolean literal lower-cased
            // just as UpdateEnableLogic does.
            ILogicalExpr expr = factory.CreateExpr(this.Name + "_Enable", false);
            expr.IsServiceLogic = true;

            //for backward compatibility with boolean Enable
            if (bool.TryParse(this.Enable, out _))
            {
                expr.SourceCode = this.Enable.ToLower();
            }
            else
                expr.SourceCode = this.Enable;

            _Service.Units.Add(expr);

            // A condition expression is compiled only for Condition documents, as in BuildDll.
            if (this.SType == ExprType.Condition)
            {
                ILogicalExpr condition = factory.CreateExpr(this.Name + "_Condition", false);
                condition.IsServiceLogic = true;
                condition.SourceCode = this.Expression;
                _Service.Units.Add(condition);
            }

            if (!_Service.Compile(true))
            {
                int reported = 0;
                foreach (ICompilationError error in _Service.AllErrors)
                {
                    // An error with the same text and line as the entry at index reported - 1 of
                    // AllErrors is not reported again.
                    if (reported > 0 && error.Error == _Service.AllErrors[reported - 1].Error && error.Line == _Service.AllErrors[reported - 1].Line)
                        continue;

                    string message = String.Format(StringTable.GeneralValidation_Error, error.Error, this.Name, "Code");

                    // Finds the length of the line the error points to: first from ParsedCode at
                    // index Line, then from SourceCode at index Line - 1. If both lookups fail,
                    // the length is 0.
                    int lineLength = 0;
                    try
                    {
                        lineLength = error.Unit.ParsedCode.Split('\n')[error.Line].Length;
                    }
                    catch
                    {
                        try
                        {
                            lineLength = error.Unit.SourceCode.Split('\n')[error.Line - 1].Length;
                        }
                        catch
                        {
                        }
                    }

                    // The line column holds Line - 1 as text, while the editor reference gets the
                    // line as reported, column 0 and the whole line's length.
                    errors.Add(new MessageData(message, this.FullNameDocument, (error.Line - 1).ToString(), GetEditorReference(error.Line, 0, lineLength)));
                    reported++;
                }

                isValid = false;
            }

            if (!string.IsNullOrEmpty(this.Tag))
            {
                try
                {
                    // All '@' are removed and one is put back at the front, so "Tank1" and
                    // "@@Tank1" are both parsed as "@Tank1". Only the first tag is checked, and
                    // parse exceptions are ignored.
                    var tEnum = new GeneralTagEnumerator(("@" + this.Tag.Replace("@", "")));
                    if (tEnum.MoveNext())
                    {
                        var error = tEnum.Current.ErrorCode;
                        if (error.Key != EnumTagStringErrors.NoError)
                        {
                            errors.Add(new MessageData($"Trigger - {tEnum.Current.ErrorCode.Key}", this.FullNameDocument, GetEditorReference()));
                            isValid = false;
                        }
                    }
                    tEnum.Dispose();
                }
                catch (Exception)
                {
                }
            }

            return isValid;
        }

        /// <summary>
        /// In runtime mode with an existing Service library, loads this document's enable and
        /// condition units into it. Otherwise it compiles all service documents into a new library
        /// and loads it.
        /// </summary>
        public override bool BuildDll(bool isRuntime = false)
        {
            if (isRuntime && System.IO.File.Exists(
                System.IO.Path.Combine(Paths.ServicePath, "SmartView.CustomLogic.Service") + ".dll"))
            {
                // The Startup document has nothing to load at runtime and reports success.
                if (Name == "Startup") return true;

                if (this._enableLogic == null)
                    UpdateEnableLogic();

                LogicalFactory runtimeFactory = new LogicalFactory();
                ILogicalCompiler runtimeService = runtimeFactory.CreateCompiler(true);
                runtimeService.Path = Paths.ServicePath;
                runtimeService.Name = "Service";
                // The existing enable expression object is reused here, while the condition
                // expression is built anew from Expression.
                runtimeService.Units.Add(this._enableLogic);

                if (this._type == ExprType.Condition)
                {
                    ILogicalExpr runtimeCondition = runtimeFactory.CreateExpr(Name + "_Condition", false);
                    runtimeCondition.IsServiceLogic = true;
                    runtimeCondition.SourceCode = this.Expression;
                    runtimeService.Units.Add(runtimeCondition);
                }

                // In this path the units are only loaded, without a compile.
                return runtimeService.Load();
            }

            // Every service document is loaded, so one save rebuilds the library for all services.
            var documents = this.Editor.LoadAllDocuments();

            LogicalFactory factory = new LogicalFactory();
            ILogicalCompiler _Service = factory.CreateCompiler(true);
            _Service.Name = "Service";
            _Service.Path = Paths.ServicePath;
            _Service.EditorType = "Service";

            // Compiles this document's logic by itself with no dll output. A failure here does not
            // stop the shared build.
            ILogicalCompiler _ClosingService = factory.CreateCompiler(true);
            ILogicalUnit closingUnit = factory.CreateUnit(Name, false);
            closingUnit.IsServiceLogic = true;
            closingUnit.SourceCode = this.Logic;
            _ClosingService.Units.Add(closingUnit);
            _ClosingService.GenerateDll = false;
            // The result is cached in ValidationResult, so later builds reuse it until it is reset
            // to null.
            if (!ValidationResult.HasValue)
            {
                ValidationResult = _ClosingService.Compile(true);
            }

            if (ValidationResult == false)
            {
                HasError = true;
                // Logic that fails to compile is replaced by a single call that logs a warning
                // naming the service. The shared library still builds, and the failure shows up at
                // runtime.
                closingUnit.SourceCode = $"Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Service, \"{string.Format(StringTable.Log_CompilationError_Service, this.Name)}\");";
            }
            else
            {
                HasError = false;
            }
            // This document's unit, original or replaced, goes into the shared build; the loop
            // below skips its logic for that reason.
            _Service.Units.Add(closingUnit);

            foreach (IDocument doc in documents)
            {
                SDocument s = doc as SDocument;

                if (s == null)
                    continue;

                try
                {
                    ILogicalExpr enableLogExpr = factory.CreateExpr(s.Name + "_Enable", false);
                    enableLogExpr.IsServiceLogic = true;
                    // Reading ParsedCode has no stored use; if the read throws, this document's
                    // units are skipped by the catch.
                    _ = enableLogExpr.ParsedCode;

                    //for backward compatibility with boolean Enable
                    if (bool.TryParse(s.Enable, out _))
                    {
                        enableLogExpr.SourceCode = s.Enable.ToLower();
                    }
                    else
                    {
                        enableLogExpr.SourceCode = s.Enable;
                    }

                    _Service.Units.Add(enableLogExpr);

                    if (s._type == ExprType.Condition)
                    {
                        ILogicalExpr condition = factory.CreateExpr(s.Name + "_Condition", false);
                        condition.IsServiceLogic = true;
                        condition.SourceCode = s.Expression;
                        _Service.Units.Add(condition);
                    }

                    // This document's enable and condition units are added like the others, but
                    // its logic was already added as closingUnit.
                    if (FullName == s.FullName)
                        continue;

                    // Each other document gets a fresh compiler, so one document's errors do not
                    // affect another's check.
                    _ClosingService = factory.CreateCompiler(true);
                    _ClosingService.GenerateDll = false;

                    //Error log variable
                    ILogicalUnit errorLogUnit = factory.CreateUnit(s.Name, false);
                    errorLogUnit.IsServiceLogic = true;
                    errorLogUnit.SourceCode = s.Logic;
                    _ClosingService.Units.Add(errorLogUnit);

                    // Same fallback as for this document: a failing logic is swapped for a warning
                    // log call and its HasError is set.
                    if (!_ClosingService.Compile(true))
                    {
                        s.HasError = true;
                        errorLogUnit.SourceCode = $"Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.Service, \"{string.Format(StringTable.Log_CompilationError_Service, s.Name)}\");";
                    }
                    else
                    {
                        s.HasError = false;
                    }
                    _Service.Units.Add(errorLogUnit);
                }
                catch
                {
                }
            }

            _Service.GenerateDll = true;
            // The flag is set before the compile, so it is true even when the compile below fails.
            DocumentsCompiled = true;
            // The shared library is compiled with dll output and then loaded; a failed compile
            // returns false without loading.
            if (!_Service.Compile(false))
                return false;

            return _Service.Load();
        }
        #region  DISPOSABLE

        /// <summary>
        /// Follows the dispose pattern. The disposed flag makes repeat calls return at once, and
        /// managed state is released only when disposing is true.
        /// </summary>
        protected override void Dispose(Boolean disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (this._conditionsDocuments != null)
                {
                    this._conditionsDocuments.Clear();
                    this._conditionsDocuments = null;
                }

                if (this._conditionsResults != null)
                {
                    this._conditionsResults.Clear();
                    this._conditionsResults = null;
                }

                if (this._listFilesName != null)
                {
                    this._listFilesName.Clear();
                    this._listFilesName = null;
                }

                if (this._listFilesPath != null)
                {
                    this._listFilesPath.Clear();
                    this._listFilesPath = null;
                }

                if (this._enableLogic != null)
                {
                    _enableLogic.Dispose();
                    this._enableLogic = null;
                }

                // The compiler field is disposed if present; Validate and BuildDll use local
                // compilers instead.
                if (this._Service != null)
                {
                    _Service.Dispose();
                    this._Service = null;
                }

                this._enable = null;
                this._description = null;
                this._expression = null;
                this._logic = null;
                this._tagString = null;
                this._rexFunctions = null;
            }

            base.Dispose(disposing);
            // The flag is set after the base dispose, so it marks the object done only once the
            // whole chain has run.
            disposed = true;
        }
        #endregion
    }
}
