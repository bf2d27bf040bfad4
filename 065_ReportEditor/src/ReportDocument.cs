/*
 * Holds one report's settings (trigger, enable condition, output, page layout, stored document
 * bytes, charts, images, data grids and printer settings) so they can be saved with the
 * DataContract serializer. Its setters raise SetChanging and SetChanged only when a value really
 * changes. Some skip the first call during undo/redo. The Enable text is compiled into a logical
 * expression, created lazily from a static factory shared by all instances. GetTagReferences
 * searches the Enable text, the Trigger text and the rich text box content for a tag, and collects
 * the matches into one list in that order. When replacing, it rewrites those matches in place and
 * then saves through HandleSave while forceXamlSave is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Runtime.Serialization;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Markup;
using WPFHelpers;
using WPFHelpers.Collections;
using System.Xml.XPath;
using Kernel.Logic;
using System.Windows.Shapes;
using System.Text.RegularExpressions;
using Kernel.Messages;
using Kernel.Tag;
using System.Windows.Threading;
using Editors;
using Kernel.Helpers;

namespace ReportEditor
{
    [DataContract(Name = "ReportDocument", Namespace = "ReportEditor", IsReference = true)]
    [KnownType(typeof(MatrixTransform))]
    [KnownType(typeof(Kernel.Logic.LogicalExpr))]
    public partial class ReportDocument : AbstractDocument, IReferencedObject
    {
        /// <summary>
        /// Each DataMember field is stored under its Name value, not its field name, so renaming a
        /// field keeps saved files readable but changing a Name does not.
        /// </summary>
        [DataMember(Name = "Trigger")]
        string triggerValue;
        [DataMember(Name = "Output")]
        eReportOutput outputValue;
        [DataMember(Name = "FileName")]
        string fileName;
        [DataMember(Name = "Orientation")]
        eReportOrientation orientationValue;
        [DataMember(Name = "PageSize")]
        eReportPageSize pageSizeValue;
        [DataMember(Name = "Enable")]
        string enableValue;
        [DataMember(Name = "EnableLogic")]
        Kernel.Logic.ILogicalExpr enableExpr;
        /// <summary>
        /// The FDocument setter compares array references, so changing bytes inside the same array
        /// raises no change notification.
        /// </summary>
        [DataMember(Name = "FDocument")]
        byte[] documentBytes = null;
        [DataMember(Name = "Charts")]
        PHIObservableCollectionWpf<Objects.RChart> charts;
        [DataMember(Name = "Images")]
        PHIObservableCollectionWpf<Objects.RImage> images;
        [DataMember(Name = "DataGrids")]
        PHIObservableCollectionWpf<Objects.RDataGrid> dataGrids;
        [DataMember(Name = "PrinterSettings")]
        ReportPrinterSettings printerSettings;
        [DataMember(Name = "IsRelativePath")]
        bool isRelativePath;

        /// <summary>
        /// Set to true only while GetTagReferences replaces, and reset to false before it returns,
        /// so it is true during the HandleSave call made there.
        /// </summary>
        bool forceXamlSave;


        /// <summary>
        /// These lookup tables carry no DataMember, so they are not serialized; the constructor
        /// creates them empty.
        /// </summary>
        private Dictionary<int, System.Windows.Documents.Table> tableDictionary;
        private Dictionary<int, System.Windows.Documents.Figure> tableVisualDictionary;
        private Dictionary<string, System.Windows.Documents.Table> dicDataGrids;
        Brush brush;
        /// <summary>
        /// GetTagReferences reads and edits the report through this box, taking a reference's block
        /// from Document.Blocks by its Line.
        /// </summary>
        public RichTextBox DocumentTextBox;

        /// <summary>
        /// The accessors are empty, so handlers added to Saved are dropped and never called.
        /// </summary>
        public override event System.EventHandler Saved
        {
            add { }
            remove { }
        }
        /// <summary>
        /// The enum fields keep their default values. enableExpr stays null until Enable is set to
        /// a different value, so EnableLogic returns null on a new document.
        /// </summary>
        public ReportDocument()
        {
            // Add Default values
            this.triggerValue = "";
            this.fileName = "";
            this.enableValue = "TRUE"; // Control if report should be enable, if not report isn't loaded

            this.isRelativePath = true;
            this.tableDictionary = new Dictionary<int, System.Windows.Documents.Table>();
            this.tableVisualDictionary = new Dictionary<int, System.Windows.Documents.Figure>();
            this.dicDataGrids = new Dictionary<string, System.Windows.Documents.Table>();
            this.retainedImageNames = new List<string>();

            InitializeFontColor(this);

            this.charts = new PHIObservableCollectionWpf<Objects.RChart>();
            this.images = new PHIObservableCollectionWpf<Objects.RImage>();
            this.dataGrids = new PHIObservableCollectionWpf<Objects.RDataGrid>();
            this.printerSettings = new ReportPrinterSettings();
        }

        /// <summary>
        /// Builds opaque black (alpha 0xFF, red, green and blue 0) and assigns it to the FontColor
        /// of the document passed in, which need not be this instance.
        /// </summary>
        private void InitializeFontColor(ReportDocument document)
        {
            Color clr = new Color();
            clr.A = 0xFF;
            clr.R = 0;
            clr.B = 0;
            clr.G = 0;
            document.FontColor = new SolidColorBrush(clr);
        }

        #region Properties
        /// <summary>
        /// While true, the FileName and IsRelativePath setters skip SetChanging but still call
        /// SetChanged.
        /// </summary>
        private bool inUndoRedo = false;

        public bool InUndoRedo
        {
            get { return inUndoRedo; }
            set { inUndoRedo = value; }
        }

        /// <summary>
        /// The getter maps null to "", but the setter compares the raw field, so assigning "" over
        /// a null field counts as a change.
        /// </summary>
        public string Trigger
        {
            get { return this.triggerValue ?? ""; }
            set
            {
                if (this.triggerValue != value)
                {
                    this.SetChanging("Trigger");
                    this.triggerValue = value;
                    this.SetChanged("Trigger");
                }
            }
        }


        public eReportOutput Output
        {
            get { return this.outputValue; }
            set
            {
                if (this.outputValue != value)
                {
                    this.SetChanging("Output");
                    this.outputValue = value;

                    this.SetChanged("Output");
                }
            }
        }
        public string FileName
        {
            get { return this.fileName; }
            set
            {
                if (this.fileName != value)
                {
                    if (!InUndoRedo)
                        this.SetChanging("FileName");
                    this.fileName = value;

                    this.SetChanged("FileName");
                }
            }
        }
        public eReportOrientation Orientation
        {
            get { return this.orientationValue; }
            set
            {
                if (this.orientationValue != value)
                {
                    this.SetChanging("Orientation");
                    this.orientationValue = value;

                    this.SetChanged("Orientation");
                }
            }
        }
        public eReportPageSize PageSize
        {
            get { return this.pageSizeValue; }
            set
            {
                if (this.pageSizeValue != value)
                {
                    this.SetChanging("PageSize");
                    this.pageSizeValue = value;

                    this.SetChanged("PageSize");
                }
            }
        }
        /// <summary>
        /// Unlike the other setters it never calls SetChanging, and it rebuilds the expression
        /// before SetChanged, so listeners already see the updated EnableLogic.
        /// </summary>
        public string Enable
        {
            get { return this.enableValue ?? ""; }
            set
            {
                if (this.enableValue != value)
                {
                    this.enableValue = value;

                    UpdateEnableLogic();
                    this.SetChanged("Enable");
                }
            }
        }
        /// <summary>
        /// Plain text kept apart from Enable; setting it touches no expression and raises no
        /// change.
        /// </summary>
        string enabledText;
        public string Enabled
        {
            get
            {
                return enabledText;
            }
            set
            {
                enabledText = value;
            }
        }

        /// <summary>
        /// Keeps enableExpr's source in step with the Enable text, creating the expression the
        /// first time it is needed.
        /// </summary>
        void UpdateEnableLogic()
        {
            if (this.enableExpr == null)
                this.enableExpr = expressionFactory.CreateExpr(Kernel.Helpers.Paths.ReturnCompiledGroupName(FullName, base.Editor.DocDirectory) + "_Enable", false);

            // bool.TryParse ignores case, so "TRUE" becomes "true" and "False" becomes "false"; a
            // condition such as "@Tag1 > 3" does not parse and is copied unchanged.
            if (bool.TryParse(Enable, out _))
                enableExpr.SourceCode = Enable.ToLower();// made this way so it can read capital true or false.
            else
                enableExpr.SourceCode = Enable;

        }

        /// <summary>
        /// Read-only; null until UpdateEnableLogic first runs.
        /// </summary>
        public Kernel.Logic.ILogicalExpr EnableLogic
        {
            get { return this.enableExpr; }
        }

        public byte[] FDocument
        {
            get
            {
                return this.documentBytes;
            }
            set
            {
                if (this.documentBytes != value)
                {
                    this.SetChanging("FDocument");
                    this.documentBytes = value;
                    this.SetChanged("FDocument");
                }
            }
        }

        /// <summary>
        /// The collection setters compare references. Swapping in another collection raises the
        /// change calls; adding items to the current one does not go through these setters.
        /// </summary>
        public PHIObservableCollectionWpf<Objects.RChart> Charts
        {
            get { return this.charts; }
            set
            {
                if (charts != value)
                {
                    this.SetChanging("Charts");
                    this.charts = value;
                    this.SetChanged("Charts");
                }
            }
        }
        public PHIObservableCollectionWpf<Objects.RDataGrid> DataGrids
        {
            get { return this.dataGrids; }
            set
            {
                if (dataGrids != value)
                {
                    this.SetChanging("DataGrids");
                    this.dataGrids = value;
                    this.SetChanged("DataGrids");
                }
            }

        }
        /// <summary>
        /// The change name passed is "DataGrid", not the property name; TableDictionary uses
        /// "Tables" and IsRelativePath uses "RelativePath".
        /// </summary>
        public Dictionary<string, System.Windows.Documents.Table> DicDataGrids
        {
            get { return this.dicDataGrids; }
            set
            {
                if (dicDataGrids != value)
                {
                    this.SetChanging("DataGrid");
                    this.dicDataGrids = value;
                    this.SetChanged("DataGrid");
                }
            }
        }

        public Dictionary<int, System.Windows.Documents.Table> TableDictionary
        {
            get { return this.tableDictionary; }
            set
            {
                if (tableDictionary != value)
                {
                    this.SetChanging("Tables");
                    this.tableDictionary = value;
                    this.SetChanged("Tables");
                }
            }
        }
        public PHIObservableCollectionWpf<Objects.RImage> Images
        {
            get { return this.images; }
            set
            {
                if (images != value)
                {
                    this.SetChanging("Images");
                    this.images = value;
                    this.SetChanged("Images");
                }
            }
        }

        public ReportPrinterSettings RPrinterSettings
        {
            get { return this.printerSettings; }
            set
            {
                // ReferenceEquals ignores any equality operators the type defines, so only a
                // different instance counts as a change.
                if (!ReferenceEquals(printerSettings, value))
                {
                    this.SetChanging("RPrinterSettings");
                    this.printerSettings = value;
                    this.SetChanged("RPrinterSettings");
                }
            }
        }

        public bool IsRelativePath
        {
            get { return this.isRelativePath; }
            set
            {
                if (this.isRelativePath != value)
                {
                    if (!InUndoRedo)
                        this.SetChanging("RelativePath");
                    this.isRelativePath = value;
                    this.SetChanged("RelativePath");

                }
            }
        } // Check if relative path should be use or absolute path


        #endregion

        //Dictionary Properties XML RichText & Visual
        public Dictionary<int, System.Windows.Documents.Figure> TableIDToTableVisual
        {
            get { return this.tableVisualDictionary; }
            set
            {
                if (tableVisualDictionary != value)
                {
                    this.SetChanging("TableIDToTableVisual");
                    this.tableVisualDictionary = value;
                    this.SetChanged("TableIDToTableVisual");
                }
            }
        }

        /// <summary>
        /// The start of the line of each match, in the order SearchTags reports the matches.
        /// </summary>
        private List<int> GetMatchLineOffsets(string searchEntry, string property, string info, bool isCaseSensitive,
                    bool isMatchWholeWord, bool toReplace)
        {
            int offset = 0;
            List<int> offsets = new List<int>();
            // Each line is searched alone into a fresh list, and one offset is added per match.
            // The result then lines up index by index with the whole-text search in
            // GetTagReferences, as long as both find the same matches in the same order.
            foreach (string line in property.Split('\n'))
            {
                List<MessageData> found = new List<MessageData>();
                SearchTags(searchEntry, line, found, GetEditorReference(info), isCaseSensitive, isMatchWholeWord, toReplace);
                foreach (MessageData match in found)
                    offsets.Add(offset);
                // The +1 counts the '\n' that Split removed. For example, "a @T\nb @T" gives the
                // first line (length 4) offset 0 and the second offset 5, so the result is [0, 5].
                offset += line.Length + 1;
            }

            return offsets;
        }

        /// <summary>
        /// Appends matches from Enable, Trigger and the document to one list. tempItemAmt marks
        /// where each source's matches begin, so replacement touches only that source's entries.
        /// Save runs at most once, after all three sources.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool IsCaseSensitive,
                    bool isMatchWholeWord, bool replace, string newName)
        {
            List<MessageData> totalAmtOfItems = new List<MessageData>();

            bool hasChange = false;
            int tempItemAmt = 0;

            // Enable is searched only when it holds an '@'.
            if (this.Enable.Contains('@'))
            {
                tempItemAmt = totalAmtOfItems.Count;
                SearchTags(searchEntry, Enable, totalAmtOfItems, GetEditorReference("Enable"),
                IsCaseSensitive, isMatchWholeWord, replace, -1, -1, -1, -1,
                -1, -1, -1);
                if (replace && totalAmtOfItems.Count > tempItemAmt)
                {
                    hasChange = true;
                    // Every reference added for Enable is rewritten, last first, so the columns of
                    // the earlier matches stay valid.
                    // Column points at the '@', so the text removed starts one character after it
                    // and keeps the '@'. Length - 1 drops only the old name. For example, with
                    // Enable "@Tag1" and newName "Tag2", Remove(1, 4) leaves "@" and Insert gives
                    // "@Tag2". Column counts within its line, so the start of that line is added.
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Enable, "Enable", IsCaseSensitive, isMatchWholeWord, replace);
                    // Each assignment goes through the Enable setter, so every single rewrite
                    // reruns UpdateEnableLogic and raises SetChanged.
                    for (int i = totalAmtOfItems.Count - 1; i >= tempItemAmt; i--)
                    {
                        ReportEditorReference reference = (ReportEditorReference)totalAmtOfItems[i].m_Reference;
                        // Subtracting tempItemAmt turns the list index into the index of this
                        // match within Enable's own matches.
                        int lineOffset = lineOffsets[i - tempItemAmt];
                        this.Enable = this.Enable.Remove(lineOffset + reference.Column + 1, reference.Length - 1);
                        this.Enable = this.Enable.Insert(lineOffset + reference.Column + 1, newName);
                    }
                }

            }

            // Reset before the '@' check, so it marks the start of Trigger's matches even when
            // Trigger is skipped.
            tempItemAmt = totalAmtOfItems.Count;
            if (this.Trigger.Contains('@'))
            {
                SearchTags(searchEntry, (Trigger.Contains('@') ? Trigger : "@" + Trigger), totalAmtOfItems, GetEditorReference("Trigger"),
                    IsCaseSensitive, isMatchWholeWord, replace, -1, -1, -1, -1,
                    -1, -1, -1);
                if (replace && totalAmtOfItems.Count > tempItemAmt)
                {
                    hasChange = true;
                    // Every reference added for Trigger is rewritten, last first, as for Enable.
                    // Column points at the '@' of the tag wherever it stands, so the offset is 1
                    // and the '@' is kept.
                    List<int> lineOffsets = GetMatchLineOffsets(searchEntry, Trigger, "Trigger", IsCaseSensitive, isMatchWholeWord, replace);
                    for (int i = totalAmtOfItems.Count - 1; i >= tempItemAmt; i--)
                    {
                        ReportEditorReference reference = (ReportEditorReference)totalAmtOfItems[i].m_Reference;
                        int lineOffset = lineOffsets[i - tempItemAmt];
                        // Each rewrite goes through the Trigger setter and raises SetChanging and
                        // SetChanged.
                        this.Trigger = this.Trigger.Remove(lineOffset + reference.Column + 1, reference.Length - 1);
                        this.Trigger = this.Trigger.Insert(lineOffset + reference.Column + 1, newName);
                    }
                }
            }

            tempItemAmt = totalAmtOfItems.Count;
            // LoadFlowDocumentContent runs before FindTags. FindTags gets the list so far, and its
            // return value replaces totalAmtOfItems.
            LoadFlowDocumentContent();
            totalAmtOfItems = FindTags(DocumentTextBox, searchEntry, totalAmtOfItems, IsCaseSensitive, isMatchWholeWord, replace);

            if (replace)
            {
                // Set on every replace, even when the document holds no match.
                this.forceXamlSave = true;
                if (totalAmtOfItems.Count > tempItemAmt)
                {
                    hasChange = true;
                    // IsDirty is set only when the document itself had matches.
                    this.IsDirty = true;

                    Regex Trigger_re = new Regex("@" + searchEntry + "([[\\] \\n\\W]|$)");
                    Regex notTrigger = new Regex(searchEntry);
                    // Both names gain a leading '@' if missing, so searchEntry "Tag1" and newName
                    // "Tag2" replace "@Tag1" with "@Tag2". The whole block is passed, so a block
                    // with several matches is handed to ReplaceAllInBlock once per match.
                    for (int i = tempItemAmt; i < totalAmtOfItems.Count; i++)
                    {
                        ReportEditorReference reference = (ReportEditorReference)totalAmtOfItems[i].m_Reference;

                        string ogSearch = searchEntry;
                        if (!ogSearch.StartsWith('@'.ToString()))
                            ogSearch = "@" + ogSearch;
                        string ogReplace = newName;
                        if (!ogReplace.StartsWith('@'.ToString()))
                            ogReplace = "@" + ogReplace;
                        // Line counts from 1 here, while ElementAt counts from 0.
                        ReplaceAllInBlock(DocumentTextBox.Document.Blocks.ElementAt<Block>(reference.Line - 1), ogSearch, ogReplace);

                    }
                }
            }

            // Dispatcher.CurrentDispatcher belongs to the calling thread, and Invoke on it runs
            // HandleSave synchronously, so forceXamlSave is still true while it saves.
            if (hasChange)
            {
                System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(
                    new Action(HandleSave));
            }
            this.forceXamlSave = false;
            // Returns the Enable matches first, then Trigger's, then the document's.
            return totalAmtOfItems;
        }
        /// <summary>
        /// retainedImageNames is created empty in the constructor; imageTextPointers is not created
        /// here.
        /// </summary>
        private List<string> retainedImageNames;
        public bool isCleaningParallelLists = false;
        private Dictionary<System.Windows.Controls.Image, TextPointer> imageTextPointers;

        #region Compiler
        /// <summary>
        /// Static, so one factory serves every ReportDocument. It is null here, yet
        /// UpdateEnableLogic calls it whenever enableExpr is still null.
        /// </summary>
        static private LogicalFactory expressionFactory = null;
        ILogicalCompiler logicalCompiler = null;
        bool hasPendingChange = false;

        #endregion
    }


}
