using ConfigSuite.Configuration;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using DatabaseEditor;
using DriverEditor;
using DriverEditor.Util;
using Editors;
using Editors.Controls;
using FunctionLibrary;
using Graphics;
using Graphics.Helpers;
using HistoryEditor;
using ImagesEditor;
using Kernel;
using Kernel.Exceptions;
using Kernel.Helpers;
using Kernel.Models;
using Kernel.Security;
using Kernel.Tag;
using OPCDAClientEditor;
using OPCHDAClientEditor;
using OPCUAClientEditor;
using OutputTabs;
using RecipeEditor;
using ReportEditor;
using RuleBasedSystemEditor;
using ScriptEditor;
using Suite.Properties;
using ZentaDex.Libs;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using TagsEditor;
using TagsGroupEditor;
using TunnelingEditor;
using WPFHelpers;
using WPFHelpers.Dialogs;

namespace Suite.Controls
{
    public partial class StudioTreeNode : System.Windows.Controls.TreeViewItem, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        private EventHandler currentPopUpEvent;

        private BitmapImage nodeIcon;
        private string nodeName;
        private Editors.IEditor nodeEditor;
        private bool isEditor;
        private bool isFolder;
        private bool isSystem;
        private bool isLocked;
        private bool isRbsFact;
        private bool isRbsAssertions;
        private bool isRbsRuleSet;
        private bool isAdvancedRuleSets;
        private int ruleSetDataType;
        private bool isDriverDevice;
        private Editors.IDocument doc;
        private Editors.IView view;
        private List<string> _driverSubFolders;
        private bool isInvalidName;
        private bool isSameName;

        public static char[] _invalidFolderChars = new char[] {
            ' ',
            '<',
            '>',
            '?',
            '/',
            '\'',
            '"',
            ';',
            '.',
            '\\',
            '{',
            '}',
            '(',
            ')',
            ':',
            '-',
            '+',
            '=',
            '*',
            '$',
            '@',
            '^',
            '!',
            '#',
            '%',
            '¨',
            '&',
            '[',
            ']',
            ':',
            '~',
            '´',
            '`'};

        private bool oldInvalidName;

        /// <summary>
        /// The list is built once per node on first read and then cached: three fixed names plus
        /// the file name, without extension, of each driver JSON. Drivers added after that first
        /// read are not seen by this node. Only folders whose NodeName matches an entry exactly
        /// count.
        /// </summary>
        public bool IsDriversSubFolder
        {
            get
            {
                if (IsFolder)
                {
                    if (_driverSubFolders == null)
                    {
                        _driverSubFolders = new List<string>()
                    {
                        "OPC DA Client",
                        "OPC UA Client",
                        "Database"
                    };

                        List<string> driversJsonFileName = Kernel.Helpers.Drivers.JsonHelper.GetAllDriversJson();

                        foreach (var json in driversJsonFileName)
                        {
                            var driverName = System.IO.Path.GetFileNameWithoutExtension(json);
                            _driverSubFolders.Add(driverName);
                        }
                    }
                    if (_driverSubFolders.Contains(NodeName))
                        return true;
                }
                return false;
            }
        }
        public bool IsDriveViewFolder
        {
            get
            {
                if (IsFolder)
                {
                    string deviceViewCommPath = Paths.ProjectPath + "Driver\\OPC DA Client";
                    string ndeviceViewCommPath = Paths.ProjectPath + "Driver\\OPC UA Client";
                    string hdeviceViewCommPath = Paths.ProjectPath + "Driver\\OPC HDA Client";
                    string piderviceViewCommPath = Paths.ProjectPath + "Driver\\PI";
                    string ddeviceViewCommPath = Paths.ProjectPath + "Driver\\Database";
                    // Exact match, so only the driver folders themselves count, not folders below
                    // them.
                    if (this.Path == deviceViewCommPath || this.Path == ndeviceViewCommPath || this.Path == hdeviceViewCommPath || this.Path == piderviceViewCommPath || Path == ddeviceViewCommPath)
                        return true;
                }
                return false;
            }
        }

        public bool IsDriveViewDoc
        {
            get
            {
                if (!IsFolder)
                {
                    string deviceViewCommPath = Paths.ProjectPath + "Driver\\OPC DA Client\\";
                    string ndeviceViewCommPath = Paths.ProjectPath + "Driver\\OPC UA Client\\";
                    string hdeviceViewCommPath = Paths.ProjectPath + "Driver\\OPC HDA Client\\";
                    string pideviceViewCommPath = Paths.ProjectPath + "Driver\\PI\\";
                    string ddeviceViewCommPath = Paths.ProjectPath + "Driver\\Database\\";
                    // The trailing backslash matches documents anywhere below these folders, but
                    // never the folder itself.
                    if (this.Path.Contains(deviceViewCommPath) || this.Path.Contains(ndeviceViewCommPath) || this.Path.Contains(hdeviceViewCommPath) || this.Path.Contains(pideviceViewCommPath) || Path.Contains(ddeviceViewCommPath))
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Dispara evento que fecha arquivo de projeto para reload
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnCloseProject(object sender, EventArgs e)
        {
            if (this.currentPopUpEvent != null)
                this.currentPopUpEvent(sender, e);
        }

        /// <summary>
        /// Registra handler com evento para fechar projeto
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnCloseProject(EventHandler handler)
        {
            // Removing before adding keeps a handler registered once even when Register is called
            // twice. The other Register methods follow the same rule.
            if (this.currentPopUpEvent == null)
            {
                this.currentPopUpEvent += handler;
            }
            else
            {
                UnregisterOnCloseProject(handler);
                this.currentPopUpEvent += handler;
            }
        }

        /// <summary>
        /// Remove handler com evento para fechar projeto
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnCloseProject(EventHandler handler)
        {
            if (this.currentPopUpEvent != null)
            {
                foreach (EventHandler subscriber in handler.GetInvocationList())
                {
                    this.currentPopUpEvent -= handler;
                }
            }
        }


        private EventHandler eventHandler;

        /// <summary>
        /// Dispara evento que inicializa splash
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnInitSplash(object sender, EventArgs e)
        {
            if (this.eventHandler != null)
                this.eventHandler(sender, e);
        }

        /// <summary>
        /// Registra handler com evento para iniciar splash
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnInitSplash(EventHandler handler)
        {
            if (this.eventHandler == null)
            {
                this.eventHandler += handler;
            }
            else
            {
                UnregisterOnInitSplash(handler);
                this.eventHandler += handler;
            }
        }

        /// <summary>
        /// Remove handler com evento para iniciar splash
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnInitSplash(EventHandler handler)
        {
            if (this.eventHandler != null)
            {
                foreach (EventHandler subscriber in handler.GetInvocationList())
                {
                    this.eventHandler -= handler;
                }
            }
        }

        private EventHandler projectEventHandler;

        /// <summary>
        /// Dispara evento que inicia projeto, salvando o nome do arquivo aberto atraves do TreeView
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnInitProject(object sender, EventArgs e)
        {
            if (this.projectEventHandler != null)
                this.projectEventHandler(sender, e);
        }

        /// <summary>
        /// Registra handler com evento para iniciar projeto
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnInitProject(EventHandler handler)
        {
            if (this.projectEventHandler == null)
            {
                this.projectEventHandler += handler;
            }
            else
            {
                UnregisterOnInitProject(handler);
                this.projectEventHandler += handler;
            }
        }

        /// <summary>
        /// Remove handler com evento para iniciar projeto
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnInitProject(EventHandler handler)
        {
            if (this.projectEventHandler != null)
            {
                foreach (EventHandler subscriber in handler.GetInvocationList())
                {
                    this.projectEventHandler -= handler;
                }
            }
        }

        private EventHandler stopSplashEventHandler;

        /// <summary>
        /// Dispara evento que encerra splash
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnStopSplash(object sender, EventArgs e)
        {
            if (this.stopSplashEventHandler != null)
                this.stopSplashEventHandler(sender, e);
        }

        /// <summary>
        /// Registra handler com evento para encerrar splash
        /// </summary>
        /// <param name="handler"></param>
        public void RegisterOnStopSplash(EventHandler handler)
        {
            if (this.stopSplashEventHandler == null)
            {
                this.stopSplashEventHandler += handler;
            }
            else
            {
                UnregisterOnStopSplash(handler);
                this.stopSplashEventHandler += handler;
            }
        }

        /// <summary>
        /// Remove handler com evento para encerrar splash
        /// </summary>
        /// <param name="handler"></param>
        public void UnregisterOnStopSplash(EventHandler handler)
        {
            if (this.stopSplashEventHandler != null)
            {
                foreach (EventHandler subscriber in handler.GetInvocationList())
                {
                    this.stopSplashEventHandler -= handler;
                }
            }
        }

#if false // another version of the delegates of StudioTreeNode.Delegates.cs (Main's handlers and RenameNode fit those) and of the events of StudioTreeNode.StaticEvents.cs
        public delegate void CheckOpenGraphicsBeforeRename(StudioTreeNode node);
        public static event CheckOpenGraphicsBeforeRename CheckOpenGraphicsBeforeRenameEvent;

        public delegate void RenameTitleView(StudioTreeNode node, String documentName);

        public static event RenameTitleView RenameTitleViewEvent;

        public delegate void TurnName(StudioTreeNode node, String documentName);

        public static event TurnName TurnNameEvent;

        public delegate void UpdateSplash(string documentPath, string documentName);

        public static event UpdateSplash updateSplashDelegate;

        public delegate void UpdateGraphicsControls(GDocument doc);

        public static event UpdateGraphicsControls UpdateGraphicsControlsEvent;
#endif

        private bool IsUserObjectInstance()
        {
            var graphicEditor = this.nodeEditor as GEditor;
            return graphicEditor != null ? graphicEditor.IsUserObject : false;
        }

        /// <summary>
        /// Init all children
        /// </summary>
        public void Init()
        {
            bool is_user_object = IsUserObjectInstance();
            bool is_user_object_folder = is_user_object && this.Path == Paths.SystemTemplatesPath;

            // The directory is created when missing, except for the PHI function library, whose
            // documents come from the editor, and for system templates, which are read from the
            // install tree.
            if (!System.IO.Directory.Exists(Path))
                if (!(nodeEditor is ZentaDex.PHIFunctionLibraryEditor) && !IsSystemTemplate)
                    System.IO.Directory.CreateDirectory(Path);

            // Children are read from initPath, which can differ from Path. The user-object system
            // templates folder reads from SystemTemplatesInstallPath. A system template reads from
            // the install tree by replacing TemplatesPath with InstallPath + "\\", so
            // TemplatesPath + "A\\B" becomes InstallPath + "\\A\\B". Everything else reads from
            // Path.
            var initPath = is_user_object_folder ? Paths.SystemTemplatesInstallPath : this.IsSystemTemplate ? this.Path.Replace(Paths.TemplatesPath, Paths.InstallPath + "\\") : Path;
            if (!(nodeEditor is ZentaDex.PHIFunctionLibraryEditor))
            {
                this.nodeEditor.InitializeFolder(Path);
                var localDocNames = new List<string>();

                if (this.nodeEditor is ReportEditor.RepEditor)
                {
                    var docs = ((ReportEditor.RepEditor)this.nodeEditor).LoadAllDocuments();
                    foreach (var doc in docs)
                    {
                        ReportDocument repDoc = (ReportDocument)doc;
                        if (!String.IsNullOrEmpty(repDoc.FileName))
                        {
                            localDocNames.Add(repDoc.FileName);
                        }
                    }
                }

                string[] dirs = System.IO.Directory.Exists(initPath) ? System.IO.Directory.GetDirectories(initPath) : new string[] { };
                var driversJSONFileNameList = new List<string>();

                if (System.IO.Directory.Exists(Paths.DriverConfigPath) && this.nodeEditor is DriverEditor.DriverEditor)
                {
                    var driversJSONFilePath = System.IO.Directory.GetFiles(Paths.DriverConfigPath, "*.json");
                    foreach (var driverJSONFilePath in driversJSONFilePath)
                    {
                        driversJSONFileNameList.Add(System.IO.Path.GetFileNameWithoutExtension(driverJSONFilePath));
                    }
                }

                for (int i = 0; i < dirs.Length; i++)
                {
                    // In the tag editor, folders ending in TAGS GROUP or TUNNELING (any case) are
                    // never listed here. The third folder name is skipped only when the editor is
                    // not DTE, and it is matched case-sensitively.
                    if ((this.nodeEditor is TagsEditor.TEditor && dirs[i].ToUpper().EndsWith("TAGS GROUP"))
                        || (this.nodeEditor is TagsEditor.TEditor && dirs[i].ToUpper().EndsWith("TUNNELING"))
                        || (this.nodeEditor is TagsEditor.TEditor && !((TagsEditor.TEditor)this.nodeEditor).IsDTE && dirs[i].EndsWith("QuamelinSVDataTypesExported")))
                        continue;


                    if (this.nodeEditor is GEditor)
                    {
                        ReservedWords reservedWords = new ReservedWords();
                        var dirName = new System.IO.DirectoryInfo(dirs[i]).Name;

                        // For graphics, a folder enters this block when it ends with "Imported
                        // .Net Controls" or when its name fails ReservedWords.IsValid. Valid names
                        // and reserved folder names are skipped quietly. Any other invalid name is
                        // skipped with a warning in the log. Either way the folder gets no node.
                        if (dirs[i].ToUpper().EndsWith("Imported .Net Controls".ToUpper()) || !reservedWords.IsValid(dirName, false))
                        {
                            if (reservedWords.IsValid(dirName, false) || reservedWords.ReservedFolderNames.Any(s => s.Equals(dirName, StringComparison.OrdinalIgnoreCase)))
                                continue;

                            Logger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.withWarning, String.Format(StringTable.TreeView_NodeWithReservedWords, dirs[i].Replace(Paths.ProjectPath, "")));
                            continue;
                        }
                    }

                    //Tratamento para ReportEditor.
                    //Retira as pastas correspondentes a cada documento de reportes ja que serao carregadas automatica em HTMLEditor
                    if (this.nodeEditor is ReportEditor.RepEditor && localDocNames != null && localDocNames.Count > 0)
                    {
                        // A report's "<name>_files" folder is hidden for every report document
                        // found. The backslash in the match keeps "Xreport_files" visible when the
                        // report is called "report".
                        bool IsExportFilesDir = false;
                        foreach (string doc in localDocNames)
                        {
                            //Caso a pasta termine com '_files' e carregada automaticamente
                            if (dirs[i].EndsWith("\\" + System.IO.Path.GetFileNameWithoutExtension(doc) + "_files"))
                            {
                                IsExportFilesDir = true;
                            }
                        }
                        if (IsExportFilesDir)
                        {
                            continue;
                        }
                    }

                    // At the driver root only folders named in Constants.SupportedDrivers or
                    // matching a driver JSON file name appear. driversJSONFileNameList is filled
                    // only for the driver editor, and only when DriverConfigPath exists.
                    if (this.nodeEditor is DriverEditor.DriverEditor && Paths.FormPath(this.Path, "").Equals(Paths.DriverPath) && !Constants.SupportedDrivers.Contains(System.IO.Path.GetFileName(dirs[i])) && !driversJSONFileNameList.Contains(System.IO.Path.GetFileName(dirs[i])))
                            continue;

                    StudioTreeNode node = new StudioTreeNode(Paths.GetNameFromPath(dirs[i]), this.nodeEditor, false);
                    //Marca a pasta system do tema do object
                    if (is_user_object)
                    {
                        // The SystemTemplatesPath folder gets the system flag and its own icon.
                        // When this node is itself that folder, every child folder is flagged
                        // system too.
                        if (dirs[i] == Paths.SystemTemplatesPath)
                        {
                            node.IsSystem = true;
                            node.Icon = Res.LoadBmpPackedImage("/Icons/SystemTemplates.png");
                        }
                        else if (is_user_object_folder)
                            node.IsSystem = true;
                    }
                    else if (this.nodeEditor is ImagesEditor.ImagesEditor && dirs[i].Equals(Paths.SystemImagesPath))
                    {
                        node.IsSystem = true;
                        node.Icon = Res.LoadBmpPackedImage("/Icons/SystemImages.ico");
                    }
                    else if (this.nodeEditor is ImagesEditor.ImagesEditor && !dirs[i].Equals(Paths.SystemImagesPath))
                    {
                        node.Icon = Res.LoadBmpPackedImage("/Icons/ImagesFolder.png");
                    }
                    else if ((this.nodeEditor is DriverEditor.DriverEditor && IsDriversSubFolder) || IsDriveViewFolder)
                    {
                        // IsDriversSubFolder is read on this node, not on the child. Every folder
                        // inside a driver subfolder, or inside the Database, OPC DA and OPC UA
                        // folders (their editors' own nodes), therefore becomes a device node with
                        // the server icon.
                        node.Icon = Res.LoadBmpPackedImage("/images/server.png", "Suite");
                        node.IsDriverDevice = true;
                    }

                    node.SortItems();
                    // The child is added before its own Init runs because Path is built by walking
                    // Parent. A node not yet in Items has no StudioTreeNode parent and would
                    // resolve to the project root instead of its own folder.
                    this.Items.Add(node);

                    //Inits child nodes
                    node.Init();
                }

            }
            string[] dirs1;

            if (this.nodeEditor is ZentaDex.PHIFunctionLibraryEditor)
            {
                dirs1 = this.nodeEditor.GetAllDocuments().ToArray();
            }
            else
            {
                dirs1 = System.IO.Directory.Exists(initPath) ? System.IO.Directory.GetFiles(initPath, "*." + this.nodeEditor.Extention) : new string[] { };
            }
            //Load Tree service node, case is a service.
            if (this.nodeEditor is ScriptEditor.SEditor)
                this.LoadServiceTree(dirs1);
            else
            {

                for (int i = 0; i < dirs1.Length; i++)
                {

                    //DateTime hasn't actual file in Temp folder
                    if (this.nodeEditor is TagsEditor.TEditor)
                    {
                        // The part before the first '.' is compared case-insensitively, so both
                        // "Integer.y" and "Integer.x.y" are skipped. Built-in type files never get
                        // nodes.
                        string filename = System.IO.Path.GetFileName(dirs1[i]).Split('.')[0];
                        if (filename.ToUpper().Equals("Boolean".ToUpper()) || filename.ToUpper().Equals("Integer".ToUpper()) || filename.ToUpper().Equals("Float".ToUpper()) || filename.ToUpper().Equals("String".ToUpper()) || filename.ToUpper().Equals("DateTime".ToUpper()))
                            continue;
                    }
                    else if (this.nodeEditor is RuleBasedSystemEditor.RBSEditor)
                    {
                        FileInfo rbsFileInfo = new FileInfo(dirs1[i]);
                        string rbsFileName = System.IO.Path.GetFileNameWithoutExtension(dirs1[i]);
                        // A rule-set file named after its own folder, e.g. "Pump\\Pump.rbs", gets
                        // no document node. The folder node already represents it: the folder
                        // constructor loads that file.
                        if (rbsFileInfo != null && System.IO.Path.GetFileName(rbsFileInfo.DirectoryName) == rbsFileName) // found rbs file outside rbs folder
                            continue;
                    }

                    // Files whose path contains this marker, in any case, are never shown.
                    // LoadServiceTree applies the same filter.
                    if (!dirs1[i].ToUpper().Contains("TUN___F381D1D201A24018B6CD792B2A344A37".ToUpper()))
                    {
                        // The node name is everything up to the last '.', so "a.b.ext" becomes
                        // "a.b". Paths with no '.' at all are skipped.
                        int pos = dirs1[i].LastIndexOf('.');


                        //Check if posistion isn't minus that 1, after put in treenodem, a folder and a file can't have te same name.
                        if (pos >= 0)
                        {
                            StudioTreeNode node = new StudioTreeNode(Paths.GetNameFromPath(dirs1[i].Substring(0, pos)), this.nodeEditor.DocumentIcon, this.nodeEditor);
                            //Init folder with Image....
                            if (is_user_object)
                            {
                                // For user objects, each file is loaded here only to read its
                                // system and lock flags.
                                GDocument doc = this.nodeEditor.CreateDocument(dirs1[i]) as GDocument;
                                if (doc != null)
                                {
                                    if (doc.IsSystemTemplate)
                                    {
                                        node.IsSystem = true;
                                    }
                                    if (!doc.CanEditTemplate())
                                    {
                                        node.IsLocked = true;
                                    }
                                }

                            }
                            else if (this.nodeEditor is RuleBasedSystemEditor.RBSEditor)
                            {
                                try
                                {
                                    // UpdateRbsIcon throws RbsInvalidFactException for fact
                                    // documents marked to be ignored. The catch drops that file
                                    // without adding a node.
                                    node.UpdateRbsIcon(dirs1[i]);
                                }
                                catch (RbsInvalidFactException)
                                {
                                    // ignore Fact rbs files
                                    continue;
                                }
                            }
                            this.Items.Add(node);

                            // this will update the splash screen string
                            if (updateSplash != null)
                            {
                                // The splash is updated after each added document. It receives the
                                // editor's DocDirectory and the node name, not the file path.
                                updateSplash(node.Editor.DocDirectory, node.nodeName);
                            }
                        }
                    }
                }
            }
            this.Selected += new System.Windows.RoutedEventHandler(this.OnItemSelected);
            // Sorting runs last so the sort descriptions apply to every child added above.
            this.SortItems();
        }

        /// <summary>
        /// Loads the RBS document to pick the icon, and throws RbsInvalidFactException when the
        /// document is to be ignored. Advanced-facts documents take their status from RulesConfig
        /// and subscribe this node to the static RbsUpdateStatusEvent. That event then keeps the
        /// node referenced.
        /// </summary>
        public void UpdateRbsIcon(string nodePath)
        {
            if (this.nodeEditor != null)
            {
                string docPath = System.IO.Path.Combine(new string[] { nodePath });
                RBSDocument doc = this.nodeEditor.CreateDocument(docPath) as RBSDocument;
                if (doc != null)
                {
                    if (doc.IgnoreFactDocument)
                    {
                        throw new RbsInvalidFactException();
                    }

                    RbsStatus icon = (RbsStatus)doc.Status;
                    if (doc.Type == (int)RbsDocumentType.AdvancedFacts)
                    {
                        icon = (RbsStatus)doc.RulesConfig.RuleStatus;
                        RBSDocument.RbsUpdateStatusEvent += new RuleBasedSystemEditor.RBSDocument.RbsUpdateStatusHandler(this.OnRbsMainDocumentsUpdateStatus);
                    }

                    this.UpdateRbsConditionRuleIcon(icon);
                }
            }
        }

        private void UpdateRbsConditionRuleIcon(RbsStatus rbsStatus)
        {
            // Only Solved, Facts and Assertion set a classification flag, and those flags are
            // never reset here. A status not listed leaves the icon unchanged.
            switch (rbsStatus)
            {
                case RbsStatus.Solved:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconBlue.png", "RuleBasedSystemEditor");
                    this.IsRbsRuleSets = true;
                    break;
                case RbsStatus.Facts:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\Facts.png", "RuleBasedSystemEditor");
                    this.IsRbsFact = true;
                    break;
                case RbsStatus.Assertion:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\Assertions.png", "RuleBasedSystemEditor");
                    this.IsRbsAssertion = true;
                    break;
                case RbsStatus.FlowchartEnabled:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\Flowchart.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.FlowchartDisabled:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\FlowchartDisabled.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.Stopped:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconGray.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.Error:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconRed.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.Running:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconYellow.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.Success:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconGreen.png", "RuleBasedSystemEditor");
                    break;
                case RbsStatus.Disabled:
                    this.Icon = Res.LoadBmpPackedImage("\\images\\RbsIconDisabled.png", "RuleBasedSystemEditor");
                    break;
            }
        }

        private void OnRbsMainDocumentsUpdateStatus(string filePath, int rbsStatusInt)
        {
            // The update event is static and reaches every subscribed node, so only the node whose
            // Path equals filePath reacts. Icon is raised by hand because its setter does not
            // notify.
            if (!String.IsNullOrEmpty(filePath) && filePath == Path)
            {
                var rbsStatus = (RbsStatus)rbsStatusInt;
                this.UpdateRbsConditionRuleIcon(rbsStatus);
                if (this.PropertyChanged != null)
                {
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs("Icon");
                    this.PropertyChanged(this, e);
                }
            }
        }

        /// <summary>
        /// Sort children of node by document name, put service node order after documents
        /// </summary>
        public void SortItems()
        {
            // Sort keys are property names given as strings, so renaming one of these properties
            // breaks sorting without a compile error. Order: system nodes first, Tags Group nodes
            // after the rest (false sorts before true), folders before documents. For rule sets,
            // assertions and facts go after other documents. Names come last.
            this.Items.SortDescriptions.Clear();
            this.Items.SortDescriptions.Add(new SortDescription("IsSystem", ListSortDirection.Descending));
            this.Items.SortDescriptions.Add(new SortDescription("IsTagsGroup", ListSortDirection.Ascending));
            this.Items.SortDescriptions.Add(new SortDescription("IsFolder", ListSortDirection.Descending));

            if (this.nodeEditor is RuleBasedSystemEditor.RBSEditor)
            {
                this.Items.SortDescriptions.Add(new SortDescription("IsRbsAssertion", ListSortDirection.Ascending));
                this.Items.SortDescriptions.Add(new SortDescription("IsRbsFact", ListSortDirection.Ascending));
            }

            this.Items.SortDescriptions.Add(new SortDescription("NodeName", ListSortDirection.Ascending));
        }

        /// <summary>
        /// Init child nodes, case editor is script editor.
        /// </summary>
        /// <param name="files">files names with path</param>
        public void LoadServiceTree(string[] files)
        {
            // The scan runs from the end, so the last "Startup" wins, and typePos keeps the '.'
            // position of that match after the break. Startup is added first, and the second pass
            // skips it by exact name, so it appears only once.
            int pos = -1;

            int typePos = 0;
            for (int i = files.Length - 1; i >= 0; i--)
            {
                typePos = files[i].LastIndexOf('.');

                if (typePos >= 0 && Paths.GetNameFromPath(files[i].Substring(0, typePos)).CompareTo("Startup") == 0)
                {
                    pos = i;
                    break;
                }
            }

            //Startup node, break alphabeth order
            if (pos != -1)
            {
                StudioTreeNode node = new StudioTreeNode(Paths.GetNameFromPath(files[pos].Substring(0, typePos)), this.nodeEditor.DocumentIcon, this.nodeEditor);
                this.Items.Add(node);
            }
            for (int i = 0; i < files.Length; i++)
            {
                if (!files[i].ToUpper().Contains("TUN___F381D1D201A24018B6CD792B2A344A37".ToUpper()))
                {
                    int pos2 = files[i].LastIndexOf('.');
                    if (pos2 >= 0)
                    {
                        StudioTreeNode node = new StudioTreeNode(Paths.GetNameFromPath(files[i].Substring(0, pos2)), this.nodeEditor.DocumentIcon, this.nodeEditor);
                        if (node.NodeName.CompareTo("Startup") != 0)
                            this.Items.Add(node);
                    }
                }
            }
        }

        private string oldName = "";

        /// <summary>
        /// If is editor or file, init with TreeNodeIcon and TreeNodeName, difference is only Editor
        /// </summary>
        public StudioTreeNode(string name, Editors.IEditor editor, bool isEditor)
        {
            // Nodes from this constructor are always folders. editor must not be null, since
            // EditorIcon is read first.
            this.nodeEditor = editor;
            this.nodeName = name;
            this.Icon = editor.EditorIcon;
            this.isEditor = isEditor;
            this.isFolder = true;
            // For rule-set folders other than the editor root, this constructor touches the disk.
            // It opens "<RuleBasedSystemPath>\\<name>\\<name>.rbs". When missing, it creates
            // Assertions.rbs for advanced data-type rule sets, or Fact.rbs for default ones.
            if (!this.IsEditor || this.Icon == null)
            {
                RBSEditor rbsEditor = this.nodeEditor as RBSEditor;
                if (rbsEditor != null)
                {
                    this.Icon = Res.LoadBmpPackedImage("/images/RbsIconBlue.png", "RuleBasedSystemEditor");
                    if (!isEditor)
                    {
                        string rulesetPath = System.IO.Path.Combine(System.IO.Path.Combine(Paths.RuleBasedSystemPath, name), name + ".rbs");
                        if (System.IO.File.Exists(rulesetPath))
                        {
                            RBSDocument doc = this.nodeEditor.CreateDocument(rulesetPath) as RBSDocument;
                            if (doc != null)
                            {
                                if (doc.IsAdvancedRuleSet)
                                {
                                    this.Icon = Res.LoadBmpPackedImage("/images/AddAdvancedRuleSets.png", "RuleBasedSystemEditor");
                                    this.IsRbsAdvancedRuleSet = true;
                                    this.RbsRulesetDataType = doc.RuleSetDataType;

                                    if (doc.RuleSetDataType == (int)RuleSetDataType.Advanced)
                                    {
                                        string assertionFilePath = System.IO.Path.Combine(doc.Folder, "Assertions.rbs");

                                        if (!System.IO.File.Exists(assertionFilePath))
                                            rbsEditor.CreateRbsDocument(assertionFilePath, (int)RbsDocumentType.Assertions,
                                                                        (int)RbsStatus.Assertion, (int)SolverEvaluationOption.First,
                                                                        true, (int)RuleSetDataType.Advanced);
                                    }
                                }

                                if (doc.RuleSetDataType == (int)RuleSetDataType.Default)
                                {
                                    string factFilePath = System.IO.Path.Combine(doc.Folder, "Fact.rbs");
                                    if (!System.IO.File.Exists(factFilePath))
                                        rbsEditor.CreateRbsDocument(factFilePath, (int)RbsDocumentType.Facts,
                                                                    (int)RbsStatus.Facts, (int)SolverEvaluationOption.First,
                                                                    false, (int)RuleSetDataType.Default);
                                }
                            }
                        }
                    }

                    // Every RBS node from this constructor, the editor root included, is flagged
                    // as a rule set.
                    this.IsRbsRuleSets = true;
                }
                else
                {
                    this.Icon = Res.LoadBmpPackedImage("/Icons/Folder.ico");
                }
            }
        }

        /// <summary>
        /// If is editor or file, init with TreeNodeIcon and TreeNodeName, difference is only Icon
        /// </summary>
        public StudioTreeNode(string name, BitmapImage icon, Editors.IEditor editor)
        {
            // Document node: isFolder stays false, so Path gets the editor extension.
            this.nodeEditor = editor;
            this.nodeName = name;
            this.Icon = icon;
        }

        /// <summary>
        /// Gets the node's editor
        /// </summary>
        public Editors.IEditor Editor
        {
            get { return this.nodeEditor; }
        }

        /// <summary>
        /// Gets the parent path. If node don't have a parent it's return a empty string.
        /// </summary>
        public string ParentPath
        {
            get { return this.Parent != null && this.Parent is StudioTreeNode ? ((StudioTreeNode)this.Parent).Path : ""; }
        }

        // Gets the child with specified name
        public StudioTreeNode FindChildByName(string name, bool isFolder, bool ignoreCase = false)
        {
            // Returns the first child whose name and folder flag both match, so a folder and a
            // document with the same name are told apart. Returns null when none matches.
            if (ignoreCase)
            {
                foreach (StudioTreeNode child in this.Items)
                {
                    if (String.Equals(child.NodeName, name, StringComparison.OrdinalIgnoreCase) && child.IsFolder == isFolder)
                        return child;
                }
            }
            else
            {
                foreach (StudioTreeNode child in this.Items)
                {
                    if (String.Equals(child.NodeName, name) && child.IsFolder == isFolder)
                        return child;
                }
            }
            return null;
        }

        // Gets the child with specified document directory
        public StudioTreeNode FindChildByDocDirectory(string dir)
        {
            foreach (StudioTreeNode child in this.Items)
            {
                // Matches on the child's editor DocDirectory; the first match wins, and null is
                // returned if none matches.
                if (child.Editor.DocDirectory == dir)
                    return child;
            }
            return null;
        }

        /// <summary>
        /// Clearing both turns IsOpen false, and the next OpenDocument or OpenView creates new
        /// instances.
        /// </summary>
        private void OnDocumentClosed(object sender, EventArgs e)
        {
            this.doc = null;
            this.view = null;
        }

        #region Rename

        private static StudioTreeNode renamingNode = null;

        /// <summary>
        /// Enable rename or disable rename, acticate IsRenaming at true. Case IsRenaming is true, parameter renamig is false.
        /// </summary>
        public bool IsRenaming
        {
            // renamingNode is static, so at most one node in the whole tree is renaming at a time.
            // Setting true on another node takes over silently, and the previous node raises no
            // change. Setting false on any node that passes the checks below clears whichever node
            // was renaming.
            get { return renamingNode == this; }
            set
            {
                // Editor root nodes, locked nodes and folders the editor refuses to rename ignore
                // the assignment entirely, including a request to stop renaming.
                if (this.isEditor || this.isLocked || (this.IsFolder && this.Editor != null && !this.Editor.CanRenameFolder(this.nodeName, ParentPath)))
                    return;

                var oldRename = renamingNode;
                renamingNode = value ? this : null;
                if (renamingNode != oldRename)
                    if (this.PropertyChanged != null)
                    {
                        PropertyChangedEventArgs e = new PropertyChangedEventArgs("IsRenaming");
                        this.PropertyChanged(this, e);
                    }
            }
        }

        public bool HasPIInstalled
        {
            get { return ConfigHelper.HasPIInstalled; }
        }

        public bool HasAscommInstalled
        {
            get
            {
                return File.Exists(Paths.AppendInstallPath("AutomatedSolutions.ASComm.dll"));
            }
        }

        private void OnItemSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                // These properties have no change notification of their own, so selection is where
                // bindings refresh them.
                PropertyChangedEventArgs e1 = new PropertyChangedEventArgs("CanDeleteDocument");
                this.PropertyChanged(this, e1);

                e1 = new PropertyChangedEventArgs("CanCreateDocument");
                this.PropertyChanged(this, e1);

                e1 = new PropertyChangedEventArgs("IsFolder");
                this.PropertyChanged(this, e1);
            }
        }

        #endregion

        public bool CanCreateDocument
        {
            get
            {
                return this.nodeEditor.CanCreateDocument;
            }
        }

        public bool CanDeleteDocument
        {
            get
            {
                return this.nodeEditor.CanDeleteDocument;
            }
        }

        public bool CanCreateFolderDoc
        {
            get
            {
                return this.nodeEditor == null ? false : this.nodeEditor.CanCreateFolderDoc;
            }
        }

        public BitmapImage Icon
        {
            get { return this.nodeIcon; }
            set { this.nodeIcon = value; }
        }

        /// <summary>
        /// Raises both NodeName and IsRenaming so bindings to either refresh together after a
        /// rename.
        /// </summary>
        private void NotifyPropertyNameChanged()
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs("NodeName");
                this.PropertyChanged(this, e);

                e = new PropertyChangedEventArgs("IsRenaming");
                this.PropertyChanged(this, e);
            }
        }

        public bool ExistDocument(string NewName)
        {
            var exist = false;

            try
            {
                // For scripts, a name is taken when a function library file shares it (part before
                // the first '.', any case) or when the user function assembly exposes a member
                // with exactly that name. Otherwise the services folder is checked. Any exception
                // ends the search and returns what was found so far.
                if (this.Path.EndsWith(".script"))
                {
                    for (var i = 0; i < Paths.GetFiles(Paths.FunctionLibraryPath, "*").Length; i++)
                    {
                        var file = new System.IO.FileInfo(Paths.GetFiles(Paths.FunctionLibraryPath, "*")[i]);
                        if ((file.Name.IndexOf(".") < 0 ? file.Name : file.Name.Substring(0, file.Name.IndexOf("."))).ToUpper() == NewName.ToUpper())
                            exist = true;
                    }
                    foreach (string s in AssemblyHelper.GetAssemblyMembersName(Paths.FunctionLibraryPath + "SmartView.CustomLogic.UserFunction.dll"))
                    {
                        if (s == NewName)
                        {
                            exist = true;
                            break;
                        }
                    }
                }
                else
                {
                    for (var i = 0; i < Paths.GetFiles(Paths.ServicePath, "*").Length; i++)
                    {
                        var file2 = new System.IO.FileInfo(Paths.GetFiles(Paths.ServicePath, "*")[i]);
                        if ((file2.Name.IndexOf(".") < 0 ? file2.Name : file2.Name.Substring(0, file2.Name.IndexOf("."))).ToUpper() == NewName.ToUpper())
                            exist = true;
                    }
                }

                return exist;
            }
            catch
            {

                return exist;
            }
        }

#if false // another version of NodeName in StudioTreeNode.Naming.cs, whose setter renames the node (RenameNode)
        public String NodeName
        {
            get { return this.nodeName; }
        }
#endif

        /// <summary>
        /// Picks the editor by the driver folder in Path and returns a new instance on each call.
        /// With an empty Path or any other folder, the node's own editor is returned.
        /// </summary>
        public Editors.IEditor GetDriverEditor(IViewContainer container)
        {
            var _editor = this.Editor;
            if (!string.IsNullOrEmpty(Path))
            {
                if (Path.Contains("Driver\\Database"))
                {
                    _editor = new DBEditor();
                }
                else if (Path.Contains("Driver\\OPC DA Client"))
                {
                    _editor = new OPCDAEditor();
                }
                else if (Path.Contains("Driver\\OPC HDA Client"))
                {
                    _editor = new OPCHDAEditor();
                }
                else if (Path.Contains("Driver\\OPC UA Client"))
                {
                    _editor = new OPCUAEditor();
                }
                // Container is assigned only when it is still missing.
                if (_editor.Container == null)
                    _editor.Container = container;
            }
            return _editor;
        }

        private void CopyOldProjectDocuments(DirectoryInfo oldPath, DirectoryInfo newPath, string oldSafetyName, string newSafetyName)
        {
            // Order matters: the old project is closed and moved before the new .prj is announced
            // and the splash is stopped.
            RenameProjectDocuments(oldPath, newPath, oldSafetyName, newSafetyName);

            this.OnInitProject(System.IO.Path.Combine(newPath.FullName, newSafetyName + ".prj"), null);

            this.OnStopSplash(newPath.FullName, null);
        }

        public string OldName
        {
            get { return this.oldName; }
            set { this.oldName = value; }
        }

        /// <summary>
        /// Moves a tree by copy then delete. CopyTo does not overwrite, so an existing file at the
        /// target throws. The final Delete is not recursive; it succeeds because every file and
        /// subfolder has already been moved out.
        /// </summary>
        private static void CopyFilesAndDirectories(string oldpath, string newPath)
        {
            //Creates a new folder
            CreateFolderIfNotExists(newPath);

            //Gets all files in old folder, set name fo new path and delete old file
            CopyFilesFromFolder(System.IO.Directory.GetFiles(oldpath), newPath);

            //List all directories in old path and create that directories
            var newDirs = System.IO.Directory.GetDirectories(oldpath);
            if (newDirs.Count() > 0)
            {
                foreach (string dir in newDirs)
                {
                    string newDir = newPath + "\\" + Paths.GetNameFromPath(dir);

                    CreateFolderIfNotExists(newDir);
                    CopyFilesAndDirectories(dir, newDir);
                }
            }

            //Delete old directory
            System.IO.Directory.Delete(oldpath);

        }

        private static void CopyFilesFromFolder(string[] files, string newPath)
        {
            foreach (string item in files)
            {
                System.IO.FileInfo file = new System.IO.FileInfo(item);
                file.CopyTo(newPath + "\\" + file.Name);
                file.Delete();
            }
        }

        private static void CreateFolderIfNotExists(string newPath)
        {
            if (!System.IO.Directory.Exists(newPath))
                System.IO.Directory.CreateDirectory(newPath);
        }

        /// <summary>
        /// Steps: close, move the .prj, copy the rest, leave the folder, delete the old tree.
        /// </summary>
        private void RenameProjectDocuments(DirectoryInfo oldPath, DirectoryInfo newPath, string oldSafetyName, string newSafetyName)
        {
            var eClose = new EventArgs();
            // Close is raised before any file is touched, so the project is closed before its .prj
            // file is moved.
            this.OnCloseProject(System.IO.Path.Combine(oldPath.FullName, oldSafetyName + ".prj"), eClose);

            var oldProjectFile = System.IO.Path.Combine(oldPath.ToString(), oldSafetyName + ".prj");
            var newProjectFile = System.IO.Path.Combine(newPath.ToString(), newSafetyName + ".prj");

            System.IO.Directory.CreateDirectory(newPath.ToString());
            System.IO.File.Move(oldProjectFile, newProjectFile);
            System.IO.File.Delete(oldProjectFile);

            CopyAll(oldPath, newPath);

            // The working directory is moved to the parent so that the old folder is no longer the
            // current directory when it is deleted below.
            System.IO.Directory.SetCurrentDirectory(oldPath.Parent.FullName);

            //Apaga todos os arquivos dentro da pasta e a propria pasta
            DeleteFilesInFolder(oldPath);
            System.IO.Directory.Delete(oldPath.ToString());
        }

        /// <summary>
        /// Empties the tree bottom-up. The top folder itself is left for the caller to delete.
        /// </summary>
        private void DeleteFilesInFolder(DirectoryInfo oldPath)
        {
            foreach (FileInfo file in oldPath.GetFiles())
            {
                file.Delete();
            }
            foreach (DirectoryInfo directory in oldPath.GetDirectories())
            {
                DeleteFilesInFolder(directory);
                System.IO.Directory.Delete(directory.FullName);
            }
        }

        /// <summary>
        /// Files of subfolders come before the folder's own files.
        /// </summary>
        private List<string> GetFolderFilesRecursive(string currFolder)
        {
            List<string> retList = new List<string>();
            foreach (string subfolder in System.IO.Directory.GetDirectories(currFolder))
            {
                retList.AddRange(GetFolderFilesRecursive(subfolder));
            }
            retList.AddRange(System.IO.Directory.GetFiles(currFolder));
            return retList;
        }

        /// <summary>
        /// Documents found while recursing are renamed with a null newName, which reaches
        /// TurnNameEvent as null.
        /// </summary>
        public void RenameSubFolders(StudioTreeNode node, string Path, string newPath)
        {
            if (node.IsFolder)
            {
                for (int i = 0; i < node.Items.Count; i++)
                {
                    object item = node.Items.GetItemAt(i);
                    if (((StudioTreeNode)item).IsFolder)
                        RenameSubFolders((StudioTreeNode)item, Path + "\\" + ((StudioTreeNode)item).NodeName, newPath + "\\" + ((StudioTreeNode)item).NodeName);
                    else
                        RenameDocument((StudioTreeNode)item, Path + "\\" + ((StudioTreeNode)item).NodeName, newPath + "\\" + ((StudioTreeNode)item).NodeName, null);
                }
            }
        }

        public void RenameDocument(StudioTreeNode node, string Path, string newPath, string newName)
        {
            // Keyed by the upper-cased root manager name, so each root is saved and reloaded once
            // however many of its tags changed.
            Dictionary<string, TagManager> tagManagers = new Dictionary<string, TagManager>();
            string fullPath = Paths.GetFullNameFromPath(Path);
            string fullNewPath = Paths.GetFullNameFromPath(newPath);

            if (this.nodeEditor is DriverEditor.DriverEditor)
            {

                // Without a main window the rename stops here, before any tag or file change.
                Main mw = null;
                if ((DataContext != null) && (DataContext is Main))
                {
                    mw = (Main)DataContext;
                }
                else if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow is Main)
                {
                    mw = (Main)Application.Current.MainWindow;
                }
                if (mw == null)
                    return;

                Editors.IEditor editor = GetDriverEditor(mw);
                if (editor is OPCDAEditor)
                {
                    // Replace swaps every "Driver" in the path for the server type name, so the
                    // path can be matched against tag comm strings.
                    fullPath = fullPath.Replace("Driver", ServerType.OPC_DA.ToString());
                }
                else if (editor is OPCUAEditor)
                {
                    fullPath = fullPath.Replace("Driver", ServerType.OPC_UA.ToString());
                }
                else if (editor is OPCHDAEditor)
                {
                    fullPath = fullPath.Replace("Driver", ServerType.OPC_HDA.ToString());
                }
                else if (editor is DBEditor)
                {
                    fullPath = fullPath.Replace("Driver", ServerType.Database.ToString());
                }

            }

            // Tag and data type documents are renamed only through their TagManager. The file move
            // below is skipped for both.
            if (node.Editor.Name == StringTable.Tags_Name)
            {
                TagManager tagManager = null;

                fullPath = Paths.GetNamePath(fullPath);
                fullNewPath = Paths.GetNamePath(fullNewPath);

                tagManager = TagManager.GetManager(fullPath);
                if (tagManager != null)
                {
                    TagManager.RenameManager(fullPath, fullNewPath);
                    TagPickerFeeder.Instance.UpdateTagsPickerFeederOnRenameDocument(tagManager, fullPath);
                }
            }
            else if (node.Editor.Name == StringTable.DataTypes_Name)
            {
                fullPath = Paths.GetNamePath(fullPath);
                fullNewPath = Paths.GetNamePath(fullNewPath);
                if (TagManager.GetManager(fullPath, isDTE: true) != null)
                {
                    TagManager.RenameManager(fullPath, fullNewPath, isUDT: true);
                    TagManager.OnUDTRenamed(fullPath, fullNewPath);
                    TagManager.OnUDTChanged(fullPath, fullNewPath);
                }
            }
            else
            {
                // For all other documents, every tag whose comm string names the old document (any
                // case) is repointed to the new document name. Server and item are kept.
                IList<ITag> tags = TagManager.RetrieveAllTags(true);
                IList<DynamicVector> dynaVectors = TagManager.RetrieveAllDynamicsTags();


                string docName;
                foreach (ITag tag in tags)
                {
                    docName = Paths.GetFullNameFromTagCommString(tag.Comm.ValueString);
                    if (fullPath.ToUpper() == docName.ToUpper())
                    {
                        string tagManagerName = Paths.GetDocumentFullNameFromPath(newPath, this.nodeEditor.Path, this.nodeEditor.Extention);
                        CommURI uri = new CommURI("");
                        uri.Server = tag.CommUri.Server;
                        uri.Group = tagManagerName;
                        uri.Item = tag.CommUri.Item;
                        tag.Comm.Value = uri.Uri;

                        // Walks up to the topmost manager, since that is the one saved below.
                        TagManager root = tag.GetParent();
                        while (root.GetParent() != null)
                            root = root.GetParent();

                        if (root != null && !tagManagers.ContainsKey(root.Name.ToUpper()))
                            tagManagers.Add(root.Name.ToUpper(), root);

                        uri.Dispose();
                        uri = null;
                    }
                }
                // Dynamic vectors are rewritten only for HDA documents. Their root is the direct
                // parent, not the topmost manager.
                if (node.Editor is OPCHDAClientEditor.OPCHDAEditor)
                {
                    foreach (DynamicVector tag in dynaVectors)
                    {
                        docName = Paths.GetFullNameFromTagCommString(tag.Comm);
                        if (fullPath.ToUpper() == docName.ToUpper())
                        {
                            string tagManagerName = Paths.GetDocumentFullNameFromPath(newPath, this.nodeEditor.Path, this.nodeEditor.Extention);
                            CommURI uri = new CommURI("");
                            uri.Server = tag.CommUri.Server;
                            uri.Group = tagManagerName;
                            uri.Item = tag.CommUri.Item;
                            tag.Comm = uri.Uri;

                            TagManager root = tag.GetParent();

                            if (root != null && !tagManagers.ContainsKey(root.Name.ToUpper()))
                                tagManagers.Add(root.Name.ToUpper(), root);
                            uri.Dispose();
                            uri = null;
                        }
                    }
                }
            }


            // The .rv file is moved only when RenameTitleViewEvent has subscribers.
            if (renameTitleView != null)
            {
                renameTitleView(node, newPath + "." + node.Editor.Extention);
                string basePath = Path.Remove(Path.Length - 3);
                if (System.IO.File.Exists(basePath + ".rv"))
                    System.IO.File.Move(basePath + ".rv", newPath + ".rv");
            }

            foreach (var tagManager in tagManagers)
            {
                // Each root is saved under its own lock, then reloaded from TagsPath + name +
                // ".tg" so the new comm strings are read back.
                lock (tagManager.Value)
                {
                    tagManager.Value.Save();
                    TagManager.ReloadPersistent(Paths.TagsPath + tagManager.Value.Name + ".tg", false);
                }
            }
            // Safety Rename used by Scripteditor, Service = Script, to rename Script or service script use this 
            if (nodeRenamedCallback != null)
            {
                nodeRenamedCallback(node, newName);
            }

            if (node.Editor.Name != StringTable.DataTypes_Name && node.Editor.Name != StringTable.Tags_Name && System.IO.File.Exists(Path))
            {
                //The rename function, content move and delete file in output extention.
                try
                {
                    // The file takes two moves: first to newPath, then to newPath plus "." and the
                    // editor extension. Only IOException is caught and shown; other exceptions
                    // propagate.
                    System.IO.File.Move(Path, newPath);
                    System.IO.File.Delete(Path);
                    System.IO.File.Move(newPath, newPath + "." + node.Editor.Extention);
                    System.IO.File.Delete(newPath);
                }
                catch (System.IO.IOException renameException)
                {
                    CustomMessageBox.Show(StringTable.RenameNode + "\n" + renameException.Message);
                }
            }

            //Rename the Image(s) in the Chache Folder(s)
            if (node.Editor is Graphics.GEditor)
            {
                //Passing the FULL path from the project!
                CacheWindowsHelper.RenameGraphicCache(fullPath, fullNewPath);
            }
        }

        /// <summary>
        /// Merges source into target recursively, overwriting existing files. A file that fails to
        /// copy stops the merge and its exception reaches the caller.
        /// </summary>
        public static void CopyAll(DirectoryInfo source, DirectoryInfo target)
        {
            //if target directory doesn't exists
            if (!System.IO.Directory.Exists(target.FullName))
                System.IO.Directory.CreateDirectory(target.FullName);

            foreach (FileInfo fi in source.GetFiles())
            {
                try
                {
                    fi.CopyTo(System.IO.Path.Combine(target.ToString(), fi.Name), true);
                }
                catch (Exception)
                {
                    throw;
                }
            }

            foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
            {
                DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);
                CopyAll(diSourceSubDir, nextTargetSubDir);
            }
        }

        /// <summary>
        /// Gets the node full path. If node it's without editor, the path finish with the folder. If not, the path is concatenate with editor extention.
        /// </summary>
        public string Path
        {
            // Path is derived on every read, not stored. A node under the TreeView or with no
            // parent returns ProjectPath with no extension. A node whose parent has no editor uses
            // its own editor's DocDirectory instead of its name. Documents get "." plus the editor
            // extension, e.g. FormPath(parent, "Main") followed by ".xyz".
            get
            {
                string result;
                if (this.Parent is StudioTreeNode)
                {
                    if (((StudioTreeNode)this.Parent).Editor == null)
                        result = Paths.FormPath(this.ParentPath, this.nodeEditor.DocDirectory);
                    else
                        result = Paths.FormPath(this.ParentPath, this.nodeName);
                }
                else if (this.Parent is System.Windows.Controls.TreeView || this.Parent == null)
                {
                    return Paths.ProjectPath;
                }
                else
                {
                    result = Paths.AppendProjectPath(this.nodeName);
                }

                if (!this.IsFolder && this.nodeEditor != null)
                {
                    result = result + "." + this.nodeEditor.Extention;
                }

                return result;
            }
        }

        /// <summary>
        /// Open a new document of the device (case deviceview or deviceviewcomm)
        /// </summary>
        public void OpenDeviceDriverDocument()
        {
            string fullPath = System.IO.Path.Combine(this.Path, this.NodeName + ".chnl");

            string folderName = string.Empty;

            //Driver Type
            Kernel.Helpers.ServerType driverType;

            string model;

            //Device itself need to know if the node it's a new one, to delete the database entry.
            bool isNew;

            #region Load Driver

            //Gets main window
            Main mw = null;
            if ((DataContext != null) && (DataContext is Main))
            {
                mw = (Main)DataContext;
            }
            else if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow is Main)
            {
                mw = (Main)Application.Current.MainWindow;
            }
            if (mw == null)
                return;

            Editors.IEditor editor = GetDriverEditor(mw);

            //Gets Driver Type
            if (editor is DBEditor)
            {
                driverType = ServerType.Database;
            }
            else if (editor is OPCDAEditor)
            {
                driverType = ServerType.OPCDaClient;
            }
            else if (editor is OPCUAEditor)
            {
                driverType = ServerType.OPCUaClient;
            }
            else if (editor is OPCHDAEditor)
            {
                driverType = ServerType.OPCHDA;
            }
            else
            {
                driverType = ServerType.Custom_Model;
                // Custom model drivers pass the name of the folder above this node: Path
                // "...\\Driver\\X\\Dev1" gives "X". Any editor other than DB, OPC DA, OPC UA and OPC HDA is
                // treated as a custom model.
                folderName = System.IO.Path.GetFileName(System.IO.Path.GetDirectoryName(this.Path));
            }

            //Default Model string.
            model = this.NodeName;

            //Always false, each device have a unique name. Database will throw exception in case of a already used name
            isNew = false;

            #endregion

            this.doc = DriverUtil.CreateChannelDocument(model, driverType, folderName, null, ref isNew);
            if (this.doc != null)
                this.doc.Closed += new System.EventHandler(this.OnDocumentClosed);
        }

        /// <summary>
        /// Gets the document
        /// </summary>
        public Editors.IDocument OpenDocument(bool reload = false)
        {
            // Folders yield a document only when they are driver devices, and then a new one on
            // each call, the one it replaces closed first. Documents are cached until closed. When
            // reload is true, the cached one is closed and replaced.
            if (this.isFolder)
            {
                if (this.isDriverDevice)
                {
                    if (this.doc != null)
                        this.doc.Close();
                    OpenDeviceDriverDocument();
                    return this.doc;
                }
                return null;
            }
            if (this.doc != null)
            {
                if (reload)
                {
                    this.doc.Close();
                    this.doc = null;
                }
                else
                {
                    return this.doc;
                }
            }
            if (this.nodeEditor == null)
                return null;

            this.doc = this.nodeEditor.CreateDocument(this.Path);
            if (this.doc != null)
                this.doc.Closed += new System.EventHandler(this.OnDocumentClosed);
            return this.doc;
        }

        /// <summary>
        /// Gets the view
        /// </summary>
        public Editors.IView OpenView()
        {
            if (this.isFolder)
                return null;

            // The view is cached. When the view has no document, doc becomes null and no Closed
            // handler is attached.
            if (this.view != null)
                return this.view;

            if (this.nodeEditor == null)
                return null;

            this.view = this.nodeEditor.CreateView(this.Path);
            this.doc = this.view.Document;
            if (this.view.Document != null)
                this.view.Document.Closed += new System.EventHandler(this.OnDocumentClosed);
            return this.view;
        }

        /// <summary>
        /// Sets the document
        /// </summary>
        /// <param name="document">The document</param>
        public void SetDocument(Editors.IDocument document)
        {
            if (this.isFolder)
                return;

            // Ignored when a document is already held, so these setters never replace an open
            // document.
            if (this.doc != null)
                return;

            if (this.nodeEditor == null)
                return;

            this.doc = document;
            this.view = this.nodeEditor.CreateView(this.doc);
            if (this.doc != null)
                this.doc.Closed += new System.EventHandler(this.OnDocumentClosed);
        }

        /// <summary>
        /// Sets the view
        /// </summary>
        /// <param name="view">The view</param>
        public void SetView(Editors.IView view)
        {
            if (this.isFolder)
                return;

            if (this.doc != null)
                return;

            if (this.nodeEditor == null)
                return;

            this.view = view;
            this.doc = view.Document;
            if (this.doc != null)
                this.doc.Closed += new System.EventHandler(this.OnDocumentClosed);
        }

        /// <summary>
        /// Return true if node it's Tags Group type of editor
        /// </summary>
        public bool IsTagsGroup
        {
            get { return this.nodeEditor is TagsGroupEditor.TGroupEditor; }
        }

        /// <summary>
        /// Gets the isFolder property, indicating if the tree node is a folder (any node without editor)
        /// </summary>
        public bool IsFolder
        {
            get { return this.isFolder; }
        }

        /// <summary>
        /// Gets or sets the isSystem property, indicating if the tree node is a system node
        /// </summary>
        public bool IsSystem
        {
            get { return this.isSystem; }
            set { this.isSystem = value; }
        }

        /// <summary>
        /// Gets the isRbsFact property, indicating if the RBS document is a fact document ("Fact.rbs")
        /// </summary>
        public bool IsRbsFact
        {
            get { return this.isRbsFact; }
            set { this.isRbsFact = value; }
        }

        /// <summary>
        /// Gets the isRbsAssertions property, indicating if the RBS document is an assertion document
        /// </summary>
        public bool IsRbsAssertion
        {
            get { return this.isRbsAssertions; }
            set { this.isRbsAssertions = value; }
        }

        /// <summary>
        /// Gets the isRbsRuleSet property, indicating if the node is a RBS rule set
        /// </summary>
        public bool IsRbsRuleSets
        {
            get { return this.isRbsRuleSet; }
            set { this.isRbsRuleSet = value; }
        }

        public bool IsRbsAdvancedRuleSet
        {
            get { return this.isAdvancedRuleSets; }
            set { this.isAdvancedRuleSets = value; }
        }

        public bool IsDriverDevice
        {
            get { return this.isDriverDevice; }
            set { this.isDriverDevice = value; }
        }

        public int RbsRulesetDataType
        {
            get { return this.ruleSetDataType; }
            set { this.ruleSetDataType = value; }
        }

        private bool ValidateRenameRbsRule(string newName, string validationName)
        {
            // Empty names are always refused, for any editor. Non-RBS editors accept everything
            // else.
            if (String.IsNullOrEmpty(newName) || String.IsNullOrEmpty(validationName))
                return false;

            var rbsEditor = this.Editor as RBSEditor;
            if (rbsEditor != null)
            {

                //Get Parent studio tree view
                StudioTreeView studioTreeView = null;
                // Climbs through StudioTreeNode parents only. Any other parent stops the walk, and
                // the rename is then allowed.
                DependencyObject o = this.Parent;
                while (o != null)
                {
                    if (o is StudioTreeView)
                        break;
                    else
                    {
                        StudioTreeNode node = o as StudioTreeNode;
                        if (node != null)
                            o = node.Parent;
                        else
                            o = null;
                    }
                }
                studioTreeView = o as StudioTreeView;

                // Invoke the module to validate whether the renaming should be allowed or not
                if (studioTreeView != null && !studioTreeView.CanRenameRule(rbsEditor, newName, validationName))
                    return false;

                return true;
            }

            return true;
        }

        public bool IsSystemTemplate
        {
            get
            {
                // The trailing backslash keeps the SystemTemplatesPath folder itself out; only
                // nodes below it count.
                return IsUserObjectInstance() && this.Path.StartsWith(Paths.SystemTemplatesPath + "\\");
            }
        }

        /// <summary>
        /// Gets the supportURI, indicating if item it's locked for edition
        /// </summary>
        public bool IsLocked
        {
            get { return this.isLocked; }
            set
            {
                // Raises only on a real change, while InvalidName and SameName raise on every set.
                if (this.isLocked != value)
                {
                    this.isLocked = value;
                    if (this.PropertyChanged != null)
                    {
                        PropertyChangedEventArgs e = new PropertyChangedEventArgs("IsLocked");
                        this.PropertyChanged(this, e);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item it's open
        /// </summary>
        public bool IsOpen
        {
            get { return this.doc != null && !this.isFolder; }
        }

        /// <summary>
        /// Gets the support URI, indicating if the item is a editor (crate new file function)
        /// </summary>
        public bool IsEditor
        {
            get { return this.isEditor; }
        }

        /// <summary>
        /// Gets the support URI, indicating if the item is a image
        /// </summary>
        public bool IsImages
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor.IsImages; }
        }

        /// <summary>
        /// Gets the support URI, indicating if the item is a language
        /// </summary>
        public bool IsLanguage
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor.IsLanguage; }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item is a symbol library
        /// </summary>
        public bool IsSymbolLibrary
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor.IsSymbolLibrary; }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item is a driver
        /// </summary>
        public bool IsDriver
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor.Name == StringTable.DriverEditor_Name; }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item is a function library editor
        /// </summary>
        public bool IsFunctionLibEditor
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor is FunctionLibrary.FunctionLibraryEditor; }
        }

        public bool IsFunctionLibDocument
        {
            get { return this.nodeEditor == null ? false : this.nodeEditor is FunctionLibrary.FunctionLibraryEditor; }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item is a graphics editor
        /// </summary>
        public bool IsGraphicsEditor
        {
            get { return this.nodeEditor == null ? false : (this.nodeEditor is GEditor && !((GEditor)this.nodeEditor).IsUserObject); }
        }

        /// <summary>
        /// Gets the supportURI, indicating if the item is a user object editor
        /// </summary>
        public bool IsUserObjectEditor
        {
            get { return this.nodeEditor == null ? false : (this.nodeEditor is GEditor && ((GEditor)this.nodeEditor).IsUserObject); }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public bool InvalidName
        {
            get { return this.isInvalidName; }
            set
            {
                this.isInvalidName = value;
                if (this.PropertyChanged != null)
                {
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs("InvalidName");
                    this.PropertyChanged(this, e);
                }
            }
        }

        public bool SameName
        {
            get { return this.isSameName; }
            set
            {
                this.isSameName = value;
                // Setting SameName also sets InvalidName, so a duplicate name shows the
                // invalid-name error.
                this.InvalidName = value;
                if (this.PropertyChanged != null)
                {
                    PropertyChangedEventArgs e = new PropertyChangedEventArgs("SameName");
                    this.PropertyChanged(this, e);
                }
            }
        }

        #region IDataErrorInfo

        public string Error { get { return null; } }

        public string this[string columnName]
        {
            get
            {
                string msg = null;
                // Only NodeName is validated. A failed resource lookup shows the exception message
                // instead.
                if (columnName == "NodeName" && InvalidName)
                {
                    try
                    {
                        msg = StringTable.StudioTreeNode_NodeName_InvalidName;
                    }
                    catch (Exception e)
                    {
                        msg = e.Message;

                    }
                }

                return msg;
            }
        }
        #endregion

        private bool FilterTagManagers(TagsEditor.DockableWindow.TDock window)
        {
            // True for tag windows whose document lies under this node's path, or which belong to
            // another editor.
            return window.Document.Path.StartsWith(this.Path) || window.Document.Editor.Name.CompareTo(this.Editor.Name) != 0;
        }
    }
}
