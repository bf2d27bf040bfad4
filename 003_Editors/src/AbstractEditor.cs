/*
 * Serves as the shared base for document editors. It finds an editor's folder under the project
 * path, creates or opens documents through an injected document factory, wraps them in views from
 * a view factory, and scans folders for existing documents. CreateDocument works one of two ways:
 * in remote mode it checks for files through a file service client opened and closed around the
 * call; locally it locks the folder with a named mutex and, when no file exists, counts up a
 * shared static index until the default name is unused on disk and among documents reported by
 * GetOpenedDocumentsEvent. The Container setter hooks ActivateChanged so the toolbar follows the
 * active view. Static and instance event plumbing notifies handlers about tag updates and
 * migrating documents.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ComponentModel; // nedded for INotifyPropertyChanged
using Kernel;
using LibUA.Core;
using ICSharpCode.AvalonEdit;
using System.Diagnostics.Contracts;
using System.IO;
using Kernel.Security;

// for Linq
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Kernel.Clients;
using ConfigSuite.Internationalization;
using System.Threading;

namespace Editors
{
    /// <summary>
    /// Signature for migration notifications: the raising editor is passed as sender, along with
    /// the full name of the document being migrated.
    /// </summary>
    public delegate void UpdateMigratingDocument(object sender, string FullName);

    public abstract class AbstractEditor : IEditor
    {
        public delegate List<string> GetOpenedDocumentsHandler(string extension);
        public delegate void UpdatedTagsDocument();

        /// <summary>
        /// Non-null only in remote mode, between InitFileServiceClient and
        /// FinalizeFileServiceClient.
        /// </summary>
        protected FileServiceClients fileServiceClient;
        /// <summary>
        /// Closes any existing client first so at most one is held; in local mode the field is left
        /// null.
        /// </summary>
        protected void InitFileServiceClient()
        {
            FinalizeFileServiceClient();

            if (!ConfigSuite.RuntimeConfiguration.Program.IsRemote)
            {
                return;
            }

            fileServiceClient = new FileServiceClients();
        }
        /// <summary>
        /// Does nothing when no client exists, and nulls the field after closing, so repeated calls
        /// are no-ops.
        /// </summary>
        protected void FinalizeFileServiceClient()
        {
            if (fileServiceClient == null)
            {
                return;
            }

            fileServiceClient.Close();
            //delete client
            fileServiceClient = null;
        }

        /// <summary>
        /// Queried with Extention by OnGetOpenedDocuments; with several subscribers only the last
        /// handler's return value reaches the caller.
        /// </summary>
        public event GetOpenedDocumentsHandler GetOpenedDocumentsEvent;

        protected IDocumentFactory m_docFactory;
        public IDocumentFactory DocFactory
        {
            get
            {
                return m_docFactory;
            }
        }

        protected IViewFactory m_viewFactory;

        private IViewContainer m_container;

        public AbstractEditor(IDocumentFactory docFactory, IViewFactory viewFactory)
        {
            m_docFactory = docFactory;
            m_viewFactory = viewFactory;

            // The public docs list starts empty; the loading methods below use locals of the same
            // name and do not touch it.
            docs = new List<string>();

        }

        private ToolBar toolbar;

        public static IList<IEditor> SupportedServers = new List<IEditor>();

        /// <summary>
        /// Runs whenever the current container raises PropertyChanged. The toolbar is enabled only
        /// when the active view's runtime type equals the factory's ViewType exactly, so a subclass
        /// of that view type does not match. With no container or no active view, the toolbar keeps
        /// its previous state.
        /// </summary>
        public virtual void ActivateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Container == null || Container.ActiveView == null)
            {
                return;
            }

            if (toolbar != null)
            {
                toolbar.IsEnabled = m_viewFactory.ViewType.Equals(Container.ActiveView.GetType());
            }
        }

        /// <summary>
        /// Static, so every editor shares one counter. CreateDocument puts it back to 1 after
        /// opening an existing file or after choosing a new name, so each search starts again from
        /// 1.
        /// </summary>
        public static int _unnamedIndex = 1;
        public IList<string> docs;

        /// <summary>
        /// Returns null when nobody subscribes; otherwise returns the subscriber's list sorted with
        /// the default string comparer.
        /// </summary>
        public List<string> OnGetOpenedDocuments()
        {
            if (GetOpenedDocumentsEvent != null)
            {
                return GetOpenedDocumentsEvent(Extention).OrderBy(oDoc => oDoc.ToString()).ToList();
            }

            return null;

        }

        // Usage CreateDocument(path)
        public virtual IDocument CreateDocument(string path)
        {
            IDocument doc = null;

            // Case-insensitive test: when the editor folder does not appear anywhere in path, path
            // is treated as relative and combined with Path.
            if (!path.ToUpper().Contains(Path.ToUpper()))
            {
                path = Kernel.Helpers.Paths.FormPath(Path, path);
            }

            doc = m_docFactory.Create();
            doc.Editor = this;

            // In remote mode, existence is checked through the service, not the local disk, and no
            // new name is generated. The exact path is tried first, then path with the extension
            // appended; a missing document yields null, an exception yields the new unopened
            // document, and the client is closed on every exit.
            if (ConfigSuite.RuntimeConfiguration.Program.IsRemote)
            {
                InitFileServiceClient();

                try
                {
                    if (fileServiceClient.Exists(path))
                    {
                        // reset to 1 if the document has already been saved, and therefore in the correct format
                        _unnamedIndex = 1;
                        doc = doc.Open(path);
                        return doc;
                    }

                    else if (fileServiceClient.Exists(path + "."
                                                      + Extention))
                    {
                        doc = doc.Open(path + "." + Extention);
                        return doc;
                    }

                    return null;
                }

                catch { return doc; }
                finally
                {
                    FinalizeFileServiceClient();
                }
            }

            Mutex mtx = null;

            try
            {
                if (!path.ToUpper().Contains(Path.ToUpper()))
                {
                    path = Kernel.Helpers.Paths.FormPath(Path, path);
                }

                // A rooted path is used whole as the lock key; otherwise only its directory is
                // used.
                string directory = System.IO.Path.IsPathRooted(path) ? path : System.IO.Path.GetDirectoryName(path);
                //Begin of the mutex locked zone
                bool createdNew;
                // Separators are replaced because a named mutex's name may not contain backslashes
                // beyond its namespace prefix. When the mutex is new, this thread owns it at once.
                mtx = new Mutex(true, directory.Replace(System.IO.Path.DirectorySeparatorChar.ToString(), "_"), out createdNew);

                // If the mutex already existed, initial ownership is not granted, so the thread
                // waits here until the other holder releases it.
                if (!createdNew)
                {
                    mtx.WaitOne();
                }

                // Replaces the document created before the remote check with a fresh one for the
                // local path.
                doc = m_docFactory.Create();
                doc.Editor = this;

                // Same two-step lookup as the remote branch: exact path, then path plus "." and
                // Extention; for Extention "drv", "Main" becomes "Main.drv".
                if (File.Exists(path))
                {
                    _unnamedIndex = 1;
                    doc = doc.Open(path);
                    return doc;
                }
                else if (File.Exists(path + "." + Extention))
                {
                    doc = doc.Open(path + "." + Extention);
                    return doc;
                }

                // Editors that forbid creation return null when neither file exists.
                if (!CanCreateDocument)
                {
                    return null;
                }

                // Chooses the stem for a new default name: the four listed extensions share the
                // driver worksheet name, and every other editor derives it from Name with
                // diacritics removed.
                string docTypeean;
                switch (Extention)
                {
                    case "db":
                        {
                            docTypeean = ConfigSuite.Internationalization.StringTable.Driver_NewWorksheet_DefaultName;
                            break;
                        }
                    case "drv":
                        {
                            docTypeean = ConfigSuite.Internationalization.StringTable.Driver_NewWorksheet_DefaultName;
                            break;
                        }
                    case "opcuacl":
                        {
                            docTypeean = ConfigSuite.Internationalization.StringTable.Driver_NewWorksheet_DefaultName;
                            break;
                        }
                    case "opcdacl":
                        {
                            docTypeean = ConfigSuite.Internationalization.StringTable.Driver_NewWorksheet_DefaultName;
                            break;
                        }
                    default:
                        {
                            docTypeean = Kernel.Helpers.Paths.RemoveDiacritics(Kernel.Helpers.Paths.getValidEditorName(Name));
                            break;
                        }
                }

                var docsAlreadyOpened = OnGetOpenedDocuments();

                // No separator is inserted, so path must already end with one for the file to land
                // inside the folder; path "C:\P\D\", stem "Stem", index 1 and extension "drv" give
                // "C:\P\D\Stem1.drv".
                string fullName = path + docTypeean + _unnamedIndex + "." + Extention;

                // Counts up until the name is neither on disk nor among open documents;
                // List.Contains compares whole strings exactly. If Stem1 exists and Stem2 is open,
                // the result is Stem3.
                while (File.Exists(fullName) || (docsAlreadyOpened is not null && docsAlreadyOpened.Contains(fullName)))
                {
                    _unnamedIndex++;
                    fullName = path + docTypeean + _unnamedIndex + "." + Extention;
                }

                // Only the path is assigned; nothing is written to disk here.
                doc.Path = fullName;
                _unnamedIndex = 1;

                return doc;
            }
            catch (Exception)
            {
                // Any failure in the local branch makes the method return null.
                doc = null;
            }
            finally
            {
                // The mutex is released only if it was created; mtx stays null if construction
                // threw.
                if (mtx != null)
                {
                    mtx.ReleaseMutex();
                }
            }

            return doc;
        }

        /// <summary>
        /// Returns null when CreateDocument finds or makes nothing, without calling the view
        /// factory.
        /// </summary>
        public virtual IView CreateView(string path)
        {
            IDocument document = CreateDocument(path);
            // The document is passed by reference, so the factory can replace it.
            return document == null ? null : m_viewFactory.Create(ref document);
        }

        public virtual IView CreateView(IDocument doc)
        {
            return doc == null ? null : m_viewFactory.Create(ref doc);
        }

        /// <summary>
        /// Does not remove a file; it clears the communication settings of every tag whose
        /// communication string refers to this document.
        /// </summary>
        public virtual void DeleteDocument(string path)
        {
            string file = Kernel.Helpers.Paths.GetFullNameFromPath(path);

            // Only the first " Client" is cut out, so "Modbus Client" is compared as "Modbus".
            if (file.Contains(" Client"))
            {
                // The removal starts at the position where " Client" was found and spans its
                // length.
                file = file.Remove(file.IndexOf(" Client"), " Client".Length);
            }

            var tlist = Kernel.Tag.TagManager.RetrieveAllTags(true);

            // A single CommURI built from an empty string supplies the reset URI for every
            // matching tag.
            using var commUri = new Kernel.Helpers.CommURI("");
            foreach (var t in tlist)
            {
                string dr = Kernel.Helpers.Paths.GetFullNameFromTagCommString(t.Comm.ValueString);
                // Case-insensitive match; each match saves its parent, so a parent holding several
                // matching tags is saved once per tag.
                if (file.ToUpper() == dr.ToUpper())
                {
                    t.Comm.Value = "";
                    t.CommUri.Uri = commUri.Uri;
                    t.GetParent().Save();
                }
            }
        }

        public virtual BitmapImage EditorIcon { get { return null; } }

        /// <summary>
        /// Moves the ActivateChanged subscription from the old container to the new one, so only
        /// the current container drives the toolbar.
        /// </summary>
        public virtual IViewContainer Container
        {
            get
            {
                return m_container;
            }
            set
            {
                if (m_container is not null)
                {
                    m_container.UnregisterOnPropertyChanged(ActivateChanged);
                }

                m_container = value;

                if (m_container is not null)
                {
                    m_container.RegisterOnPropertyChanged(ActivateChanged);
                }
            }
        }

        /// <summary>
        /// A newly assigned toolbar starts disabled until ActivateChanged sees a matching active
        /// view.
        /// </summary>
        public virtual ToolBar EditorToolbar
        {
            get
            {
                return toolbar;
            }
            set
            {
                toolbar = value;
                if (toolbar is not null)
                {
                    toolbar.IsEnabled = false;
                }
            }
        }

        public virtual void InitializeFolder(string path)
        {

        }

        public virtual void RenameFolder(string oldPath, string newPath, List<string> filesToRename = null)
        {

        }


        /// <summary>
        /// The capability flags below default to permissive values; concrete editors override them.
        /// </summary>
        public virtual bool CanSaveAsDocument
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanCreateDocument
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanDeleteDocument
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanRenameDocument
        {
            get
            {
                return true;
            }
        }

        public virtual bool CanRenameFolder(string folderName, string parentPath)
        {
            return true;
        }

        public virtual bool CanCreateFolderDoc
        {
            get
            {
                return true;
            }
        }

        public virtual bool IsImages
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsLanguage
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsSymbolLibrary
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ignores sPath and simply mirrors CanDeleteDocument.
        /// </summary>
        public virtual bool IsDeletable(string sPath)
        {
            return CanDeleteDocument;
        }

        /// <summary>
        /// Depth-first and recursive: subfolders are loaded before the files in the current folder.
        /// Only files matching the editor's extension are opened, and documents for which Open
        /// returns null are skipped. A missing folder or a null list returns without change.
        /// </summary>
        protected virtual void LoadDocuments(string path, IList<IDocument> docs)
        {
            if (!Directory.Exists(path) || docs is null)
            {
                return;
            }

            if (Directory.Exists(path))
            {
                //search folders first
                string[] surl = Directory.GetDirectories(path);
                if (surl != null)
                {
                    foreach (var s in surl)
                    {
                        LoadDocuments(s, docs);
                    }
                }

                //search files
                var url = Directory.GetFiles(path, "*." + Extention);
                foreach (var fi in url)
                {
                    IDocument doc;
                    doc = m_docFactory.Create();
                    doc.Editor = this;
                    doc = doc.Open(fi);
                    if (doc is not null)
                    {
                        docs.Add(doc);
                    }
                }
            }
        }

        /// <summary>
        /// On Linux, backslashes in Path become forward slashes before scanning.
        /// </summary>
        public virtual IList<IDocument> LoadAllDocuments()
        {
            IList<IDocument> docs = new List<IDocument>();

            if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
            {
                LoadDocuments(Path.Replace("\\", "/"), docs);
            }
            else
            {
                LoadDocuments(Path, docs);
            }

            return docs;
        }

        public virtual string GetFilePath(string path, string filename)
        {
            //Gets the path of the file to load on the object browser when zoom is clicked
            if (!Directory.Exists(path))
            {
                return "";
            }

            // Searches every subfolder; the file name must equal filename plus ".gra" exactly,
            // case included.
            IEnumerable<string> files = Directory.EnumerateFiles(path, "*.*", SearchOption.AllDirectories).Where(s => s.EndsWith(".gra")).Where(t => (System.IO.Path.GetFileName(t).Equals(filename + ".gra"))).ToList();

            // A missing folder or no matching file returns an empty string.
            return files.FirstOrDefault() ?? "";
        }

        /// <summary>
        /// Collects names relative to the editor folder. Substring drops DocDirectory's length plus
        /// one separator, so a full name "Drv\Sub\A" with DocDirectory "Drv" gives "Sub\A"; a name
        /// shorter than that throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual void GetDocuments(string path, IList<string> docs)
        {
            if (Directory.Exists(path))
            {
                //search folders first
                string[] surl = Directory.GetDirectories(path);
                if (surl != null)
                {
                    foreach (var s in surl)
                    {
                        GetDocuments(s, docs);
                    }
                }

                //search files
                var url = Directory.GetFiles(path, "*." + Extention);
                foreach (var fi in url)
                {
                    docs.Add(Kernel.Helpers.Paths.GetFullNameFromPath(fi).Substring(DocDirectory.Length + 1));
                }
            }
        }

        public virtual IList<string> GetAllDocuments()
        {
            IList<string> docs = new List<string>();
            GetDocuments(Path, docs);
            return docs;
        }

        public abstract BitmapImage DocumentIcon { get; }

        /// <summary>
        /// Lists all document names except those starting with the fixed prefix below, compared
        /// case-insensitively through ToUpper.
        /// </summary>
        public virtual IList<string> Groups
        {
            get
            {
                IList<string> fnd = GetAllDocuments();
                IList<string> docs = new List<string>();
                foreach (var doc in fnd)
                {
                    if (!doc.ToUpper().StartsWith("TUN___F381D1D201A24018B6CD792B2A344A37"))
                    {
                        docs.Add(doc);
                    }
                }
                return docs;
            }
        }

        public abstract string Name
        {
            get;
        }

        /// <summary>
        /// Project path plus DocDirectory; if the DocDirectory getter throws
        /// NotImplementedException, Name is used instead. Other exceptions propagate. On Linux,
        /// backslashes become forward slashes in both cases.
        /// </summary>
        public virtual string Path
        {
            get
            {

                string path = "";

                try
                {
                    if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                    {
                        path = Kernel.Helpers.Paths.AppendProjectPath(DocDirectory).Replace("\\", "/");
                    }
                    else
                    {
                        path = Kernel.Helpers.Paths.AppendProjectPath(DocDirectory);
                    }
                    return path;
                }
                catch (NotImplementedException)
                {
                    if (System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux))
                    {
                        path = Kernel.Helpers.Paths.AppendProjectPath(Name).Replace("\\", "/");
                    }
                    else
                    {
                        path = Kernel.Helpers.Paths.AppendProjectPath(Name);
                    }
                    return path;
                }

            }
        }

        public abstract string Extention
        {
            get;
        }

        public abstract string DocDirectory
        {
            get;
        }

        /// <summary>
        /// Returns the enum member name of ServerType.CURRENT.
        /// </summary>
        public virtual string Server
        {
            get
            {
                Kernel.Helpers.ServerType serverType = Kernel.Helpers.ServerType.CURRENT;
                return serverType.ToString();
            }
        }

        #region Update Property Window

        /// <summary>
        /// Static backing delegate shared by every editor instance; accessed through the custom
        /// event accessors below.
        /// </summary>
        static UpdatedTagsDocument _updatedTagsDocument;

        /// <summary>
        /// Invokes every registered handler; it is an instance method, but the handler list is
        /// shared across all editors.
        /// </summary>
        public void UpdatePropertyWindow()
        {
            if (_updatedTagsDocument == null)
            {
                return;
            }

            _updatedTagsDocument();
        }

        /// <summary>
        /// Lock-free add and remove: each loop reads the field, builds the combined or reduced
        /// delegate, and retries if another thread changed the field before CompareExchange, so
        /// concurrent subscriptions are not lost.
        /// </summary>
        public static event UpdatedTagsDocument UpdatedTagsDocumentEvent
        {
            add
            {
                UpdatedTagsDocument updateTagDocEvent;
                UpdatedTagsDocument updateTagDocEvent2;
                do
                {
                    updateTagDocEvent = _updatedTagsDocument;
                    updateTagDocEvent2 = (UpdatedTagsDocument)Delegate.Combine(updateTagDocEvent, value);
                }
                while (Interlocked.CompareExchange(ref _updatedTagsDocument, updateTagDocEvent2, updateTagDocEvent) != updateTagDocEvent);
            }
            remove
            {
                UpdatedTagsDocument updateTagDocEvent;
                UpdatedTagsDocument updateTagDocEvent2;
                do
                {
                    updateTagDocEvent = _updatedTagsDocument;
                    updateTagDocEvent2 = (UpdatedTagsDocument)Delegate.Remove(updateTagDocEvent, value);
                }
                while (Interlocked.CompareExchange(ref _updatedTagsDocument, updateTagDocEvent2, updateTagDocEvent) != updateTagDocEvent);
            }
        }

        /// <summary>
        /// Removes any handler with the same target and method before adding, so repeated
        /// registration leaves a single entry.
        /// </summary>
        public static void RegisterUpdatedTagsDocument(UpdatedTagsDocument handler)
        {
            if (_updatedTagsDocument is not null)
            {
                UnregisterUpdatedTagsDocument(handler);
                UpdatedTagsDocumentEvent += handler;
                return;
            }

            UpdatedTagsDocumentEvent += handler;
        }

        /// <summary>
        /// Matches by Target and Method, so a new delegate instance for the same method is found.
        /// It iterates a snapshot of the invocation list taken before any removal.
        /// </summary>
        public static void UnregisterUpdatedTagsDocument(UpdatedTagsDocument handler)
        {
            if (_updatedTagsDocument is null)
            {
                return;
            }

            var invocationList = _updatedTagsDocument.GetInvocationList();
            for (int i = 0; i < invocationList.Length; ++i)
            {
                var eventItem = invocationList[i];
                if ((eventItem.Target == handler.Target)
                    && (eventItem.Method == handler.Method))
                {
                    UpdatedTagsDocumentEvent -= (UpdatedTagsDocument)eventItem;
                }
            }

            return;
        }

        #endregion

        #region Versionning

        /// <summary>
        /// Compares the configured version with the file version of the executing assembly; a
        /// negative result calls UpgradeVersionParent, and CheckVersion runs either way.
        /// </summary>
        public void CheckVersionParent()
        {
            if (ConfigSuite.Configuration.Version.CompareVersion(System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion) < 0)
            {
                UpgradeVersionParent();
            }

            CheckVersion();
        }

        /// <summary>
        /// Reports false by default; editors override it to run their own check.
        /// </summary>
        public virtual bool CheckVersion()
        {
            return false;
        }

        public void UpgradeVersionParent()
        {

        }

        public virtual void UpgradeVersion() { }

        #endregion

        public event UpdateMigratingDocument UpdateMigratingDocumentEvent;

        /// <summary>
        /// Same register-once pattern as RegisterUpdatedTagsDocument, but on this editor's own
        /// event.
        /// </summary>
        public void RegisterOnUpdateMigratingDocument(UpdateMigratingDocument handler)
        {
            if (UpdateMigratingDocumentEvent is not null)
            {
                UnregisterOnUpdateMigratingDocument(handler);
                UpdateMigratingDocumentEvent += handler;
                return;
            }

            UpdateMigratingDocumentEvent += handler;
        }

        /// <summary>
        /// Looks for an entry with the same target and method and, on a match, removes the handler.
        /// </summary>
        public void UnregisterOnUpdateMigratingDocument(UpdateMigratingDocument handler)
        {
            if (UpdateMigratingDocumentEvent is null)
            {
                return;
            }

            var invocationList = UpdateMigratingDocumentEvent.GetInvocationList();
            for (int i = 0; i < invocationList.Length; ++i)
            {
                var eventItem = invocationList[i];
                if ((eventItem.Target == handler.Target)
                    && (eventItem.Method == handler.Method))
                {
                    UpdateMigratingDocumentEvent -= handler;
                }
            }

            return;
        }

        /// <summary>
        /// Raises the event with this editor as sender and does nothing when there are no
        /// subscribers.
        /// </summary>
        public void OnUpdateMigratingDocument(string fullDocumentName)
        {
            if (UpdateMigratingDocumentEvent is not null)
            {
                UpdateMigratingDocumentEvent(this, fullDocumentName);
            }
        }

        public virtual bool IncludeInLogicalTree
        {
            get
            {
                return false;
            }
        }

        public virtual bool IncludeDocsInLogicalTree { get { return false; } }

        public virtual ELogicalTreeOrder getLogicalTreeOrder { get { return ELogicalTreeOrder.None; } }

        #region Devica

        /// <summary>
        /// Default device document extension; editors with another device format override it.
        /// </summary>
        public virtual string DeviceExtention
        {
            get
            {
                return "chnl";
            }
        }

        public virtual Uri EditorIconUri { get { return null; } }

        public abstract Uri DocumentIconUri { get; }

        /// <summary>
        /// Empty by default.
        /// </summary>
        public virtual string ComboName { get { return ""; } }

        public virtual void UpdateFolderPath()
        {

        }

        /// <summary>
        /// Does nothing by default; editors that create device documents override it.
        /// </summary>
        public virtual void CreateDeviceDocument(string path, object info = null)
        {

        }

        #endregion

    }
}
