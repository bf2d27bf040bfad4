/*
 * Edits one tag file: the document loads a TagManager whose name comes from its path, checks and
 * saves tag edits, and tells other parts of the program so that views and tag references stay
 * current. Setting Path runs Open, which gets the manager through GetManagerName, or shares the
 * manager of a view already open on that path. The Save overloads and SaveAs all end in the
 * three-argument Save. That Save holds a named mutex, checks for duplicate names, may ask whether
 * to rewrite references to renamed tags, rebuilds the manager and writes it. It then raises Saved
 * and FillViewEvent and refreshes the grids. Saving takes one of two branches, chosen by the
 * editor's IsDTE flag; the shared state is manager, isSaved, IsDirty and HasFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Editors;
using System.Reflection;
using Memento;
using Kernel.Tag;
using Kernel.Helpers;
using WPFHelpers.Dialogs;
using ConfigSuite.Internationalization;
using System.Windows;
using Kernel.Messages;
using System.Runtime.Serialization;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using Microsoft.Win32;
using TagsEditor.PropertyObjects;
using Kernel.Logic;
using System.Windows.Controls.Primitives;
using System.Threading;

namespace TagsEditor {
    /// <summary>
    /// The class is serialized under the contract name "TDocument" in the "TagsEditor" namespace,
    /// so renaming the class in code does not change its serialized form.
    /// </summary>
    [DataContract(Name = "TDocument", Namespace = "TagsEditor")]
    public class TDocument : AbstractDocument {

        /// <summary>
        /// Created empty in the constructor; Dispose nulls each entry, clears the list and drops
        /// it.
        /// </summary>
        private IList<object> items;
        /// <summary>
        /// The tag set this document edits. Open, SaveAs, RefreshOnDocumentDeleted and
        /// ReloadManager replace it, and Dispose drops it. Open may point it at another document's
        /// manager.
        /// </summary>
        private TagManager manager;
        /// <summary>
        /// Written only by GetManagerName, which copies the editor's IsDTE flag each time it runs.
        /// </summary>
        private bool isDTE;
        /// <summary>
        /// Starts true. It becomes false when a duplicate name or any other exception stops Save,
        /// and while the rename dialog is pending. It only returns to true if Save goes past that
        /// dialog.
        /// </summary>
        private bool isSaved;
        /// <summary>
        /// Makes Dispose run its cleanup once only.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Raised near the end of a successful Save so that views can reload their rows.
        /// </summary>
        public event FillView FillViewEvent;

        /// <summary>
        /// Does nothing while LogicalCompiler.ValidatingApplication is set. Otherwise it first
        /// removes any subscriber with the same method and then adds the handler, so each method is
        /// subscribed at most once.
        /// </summary>
        public void RegisterFillViewEvent(FillView handler) {
            if (LogicalCompiler.ValidatingApplication) {
                return;
            } else if (FillViewEvent == null) {
                FillViewEvent += handler;
            } else {
                // Matching is by method only, so a handler with the same method on another object
                // is replaced by this one.
                UnregisterFillViewEvent(handler);
                FillViewEvent += handler;
            }
        }

        public void UnregisterFillViewEvent(FillView handler) {
            if (FillViewEvent != null) {
                // GetInvocationList takes a snapshot, so handlers can be removed inside the loop
                // without disturbing it.
                Delegate[] handlers = FillViewEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++) {
                    Delegate item = handlers[i];
                    // Compares MethodInfo and not Target, so every subscriber that uses this
                    // method is removed, whatever object it belongs to.
                    if (item.Method == handler.Method) {
                        FillViewEvent -= (FillView)item;
                    }
                }   // end of for
            }   // end of if
        }

        /// <summary>
        /// Asked by Save after the user accepts reference replacement in the rename dialog. A false
        /// answer stops the save.
        /// </summary>
        public event CanReplaceTagsHandler CanReplaceTags;

        /// <summary>
        /// Same pattern as for FillView: an earlier subscriber with the same method is removed
        /// first, so the method ends up subscribed once.
        /// </summary>
        public virtual void RegisterCanReplaceTags(TDocument.CanReplaceTagsHandler handler) {
            if (CanReplaceTags != null) {
                UnregisterCanReplaceTags(handler);
            }   
            CanReplaceTags += handler;
        }

        public virtual void UnregisterCanReplaceTags(TDocument.CanReplaceTagsHandler handler) {
            if (CanReplaceTags != null) {
                Delegate[] handlers = CanReplaceTags.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++) {
                    Delegate item = handlers[i];
                    if (item.Method == handler.Method) {
                        CanReplaceTags -= (CanReplaceTagsHandler)item;
                    }
                }   // end of for
            }   // end of if
        }

        /// <summary>
        /// With several subscribers, invoking the delegate returns the last handler's result. With
        /// none it returns false, and Save then stops before writing whenever replacement was
        /// accepted.
        /// </summary>
        public bool OnCanReplaceTags() {
            if (CanReplaceTags != null) {
                return CanReplaceTags();
            }
            return false;
        }

        /// <summary>
        /// Static, so one set of subscribers is shared by all documents. It receives the names Save
        /// collects for tags with dimension or size changes.
        /// </summary>
        public static event TDocument.SaveMTVTagHandler SaveMTVTagEvent;

        public bool IsSaved {
            get {
                return isSaved;
            }
        }

        /// <summary>
        /// Receives a map from former names to current names, both as dotted paths, so that
        /// subscribers can rewrite references.
        /// </summary>
        public event TDocument.ReplaceTagsHandler ReplaceTagsEvent;

        public virtual void RegisterReplaceTagsEvent(TDocument.ReplaceTagsHandler handler) {
            if (ReplaceTagsEvent != null) {
                UnregisterReplaceTagsEvent(handler);
            }   
            ReplaceTagsEvent += handler;
        }

        public virtual void UnregisterReplaceTagsEvent(TDocument.ReplaceTagsHandler handler) {
            if (ReplaceTagsEvent != null) {
                Delegate[] handlers = ReplaceTagsEvent.GetInvocationList();
                for (int i = 0; i < handlers.Length; i++) {
                    Delegate item = handlers[i];
                    if (item.Method == handler.Method) {
                        ReplaceTagsEvent -= (ReplaceTagsHandler)item;
                    }
                }   // end of for
            }   // end of if
        }

        /// <summary>
        /// isSaved starts true, so a new document counts as saved until a save attempt fails.
        /// </summary>
        public TDocument() 
              : base() {
            this.items = new List<object>();
            isSaved = true;
        }

        public TagManager Manager {
            get {
                return manager;
            }
        }

        public bool IsDTE {
            get {
                return isDTE;
            }
        }

        /// <summary>
        /// Cuts the root folder prefix and the "." plus extension suffix off Path. For example,
        /// with a tags root "C:\P\Tags\", Path "C:\P\Tags\Area\Motors.tg" and extension "tg", the
        /// start is 10 and the length is 25 - 10 - 3 = 12, giving "Area\Motors". Path must start
        /// with that root and end with the extension; otherwise Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private string GetManagerName() {
            string name;
            if (((TEditor)Editor).IsDTE) {
                name = Path.Substring(Paths.UDTPath.Length, Path.Length - Paths.UDTPath.Length - (Extension.Length + 1));
            } else {
                name = Path.Substring(Paths.TagsPath.Length, Path.Length - Paths.TagsPath.Length - (Extension.Length + 1));
            }
            // A side effect that every caller depends on: the IsDTE property reflects the editor
            // at the time of the last name lookup.
            isDTE = ((TEditor)Editor).IsDTE;
            return name;
        }

        /// <summary>
        /// Does nothing for a DTE editor. Otherwise it asks for a file name, renames the manager if
        /// the name changed, moves Path, saves, and raises the document-rename notice.
        /// </summary>
        public override void SaveAs() {
            if (((TEditor)Editor).IsDTE) {
                return;
            }   
            try {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                if (Path != null) {
                    dlg.InitialDirectory = Paths.GetFolderFromPath(Path);
                }
                // Checked before the dialog opens. When it blocks, SaveCancel is left untouched.
                if (CannotSave()) {
                    return;
                }
                dlg.DefaultExt = "." + Editor.Extention;
                dlg.Filter = Editor.Name + " document (*." + Editor.Extention + ") | *." + Editor.Extention;
                dlg.FilterIndex = 0;
                bool? result = null;
                // When the mock helper supplies a file name, the dialog is skipped and the name is
                // accepted, so the FileOk name checks are not run on it.
                string mockFileName = WPFHelpers.MockHelper.Mock.notification.saveFileDlgWFFileName;
                if (mockFileName == null) {
                    dlg.FileOk += new System.ComponentModel.CancelEventHandler(this.SaveFileDialog_FileOk);
                    result = dlg.ShowDialog();
                } else {
                    dlg.FileName = mockFileName;
                    result = true; // auto accept filename
                }
                if (result == true) {
                    SaveCancel = false;
                    string docName = Paths.GetNameFromPath(dlg.FileName);
                    // string.Compare with true ignores case, so "motors" to "Motors" causes no
                    // manager rename.
                    if (!string.Compare(docName, manager.Name, true).Equals(0)) {
                        TagManager.RenameManager(manager.Name, docName, true);
                    }   // end of if
                    // The Path setter runs Open for the new file before Save is called.
                    Path = dlg.FileName;
                    Save();
                    AbstractDocument.OnRenameDocument(Path, null);
                } else {
                    SaveCancel = true;
                }
            } catch (System.IO.PathTooLongException) {
                string message = null;
                message = ConfigSuite.Internationalization.StringTable.SaveFile_PathTooLong;
                CustomMessageBox.Show(Application.Current.MainWindow, message, ConfigSuite.Internationalization.StringTable.SaveFile_InvalidDirectory_Caption);
            }
        }

        /// <summary>
        /// Passes empty change lists and keeps the default replaceTagsName, so no rename swaps can
        /// be collected and the rename dialog never opens.
        /// </summary>
        public override void Save() {
            Save(new List<IndexTagWrapper>(), new List<object>());
        }

        /// <summary>
        /// Used for a document with no file yet. It asks for a name, moves the document there,
        /// builds a fresh manager for the new name, and then saves the given changes without the
        /// rename dialog.
        /// </summary>
        public void SaveAs(IList<IndexTagWrapper> changedTags, IList<object> originalTags) {
            // Makes sure the folder of the current Path exists before the dialog opens with it as
            // its starting folder.
            if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(Path))) {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path));
            }
            if (!System.IO.File.Exists(Path)) {
                // With no file on disk, any manager registered under the document's full name is
                // dropped; the key uses forward slashes and upper case.
                TagManager.RemoveManager(FullNameDocument.Replace("\\", "/").ToUpper(), IsDTE, true);
            }
            try {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.InitialDirectory = Paths.GetFolderFromPath(Path);
                dlg.DefaultExt = "." + Editor.Extention;
                dlg.Filter = Editor.Name + " document (*." + Editor.Extention + ") | *." + Editor.Extention;
                dlg.FilterIndex = 0;
                dlg.FileName = Name;
                dlg.FileOk += new System.ComponentModel.CancelEventHandler(this.SaveFileDialog_FileOk);
                bool? result = dlg.ShowDialog();
                if (result == true) {
                    SaveCancel = false;
                    // Exact string match against SystemTags.tg in the starting folder. The method
                    // calls itself again until another name is chosen or the dialog is cancelled.
                    if (dlg.FileName.Equals(dlg.InitialDirectory + "SystemTags.tg")) {
                        CustomMessageBox.Show(Application.Current.MainWindow, StringTable.overSystemTagError);
                        SaveAs(changedTags, originalTags);
                        return;
                    }
                    string oldPath = Path;
                    // The setter runs Open, which sets IsDirty to false.
                    Path = dlg.FileName;
                    // Set back to true so that CannotSave judges the document as changed.
                    IsDirty = true;
                    if (CannotSave()) {
                        // If saving is blocked, the old path comes back through the setter, which
                        // runs Open again, and IsDirty is set to true once more.
                        Path = oldPath;
                        IsDirty = true;
                        return;
                    }
                    IsDirty = false;
                    TView view = null;
                    // Entries that have only an index get a wrapper built on the view of the first
                    // entry that has one. If no entry has a view, or the index is past the end of
                    // the manager's tags, the entry keeps no wrapper.
                    foreach (IndexTagWrapper item in changedTags) {
                        if (item.Wrapper == null && item.Index >= 0) {
                            if (view == null) {
                                view = changedTags.Where(oIndex => oIndex != null && oIndex.Wrapper != null && oIndex.Wrapper.View != null).Select(oIndex => oIndex.Wrapper.View).FirstOrDefault();
                            }
                            if (view != null && Manager.Tags.Count > item.Index) {
                                item.Wrapper = new TagWrapper(view, Manager.Tags[item.Index], -1);
                            }
                        }
                    }   // end of foreach
                    // Clearing originalTags means Save records no rename swaps and cannot fall
                    // back to original entries by index.
                    manager = TagManager.CreateManager(GetManagerName(), ((TEditor)Editor).IsDTE);
                    originalTags.Clear();
                    HasFile = true;
                    // replaceTagsName false keeps the rename dialog from opening during this first
                    // save.
                    Save(changedTags, originalTags, false);
                    AbstractDocument.OnRenameDocument(Path, null);
                } else {
                    SaveCancel = true;
                }
            } catch (System.IO.PathTooLongException) {
                CustomMessageBox.Show(Application.Current.MainWindow, StringTable.SaveFile_PathTooLong, StringTable.SaveFile_InvalidDirectory_Caption);
            }
        }

        /// <summary>
        /// The base checks run first. Then a name that, after ToUpperFirst, exactly matches an
        /// EnumTagType member is refused, because tag type names are reserved.
        /// </summary>
        override public void SaveFileDialog_FileOk(object sender, CancelEventArgs e) {
            if (sender != null) {
                Microsoft.Win32.SaveFileDialog dlg = sender as Microsoft.Win32.SaveFileDialog;
                if (dlg != null) {
                    base.SaveFileDialog_FileOk(sender, e);
                    if (e.Cancel) {
                        return;
                    }   
                    string docName = Paths.GetNameFromPath(dlg.FileName);
                    string tagTypeName = WPFHelpers.WPFHelper.ToUpperFirst(docName);
                    if (System.Enum.IsDefined(typeof(EnumTagType), tagTypeName)) {
                        CustomMessageBox.Show(Application.Current.MainWindow,
                          String.Format(StringTable.TDocument_NameError_PredefinedType, docName),
                          StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Cancel = true;
                        return;
                    } else if (tagTypeName.ToUpper().Equals(EnumTagType.DateTime.ToString().ToUpper(), StringComparison.Ordinal)) {
                        CustomMessageBox.Show(Application.Current.MainWindow,
                          String.Format(StringTable.TDocument_NameError_PredefinedType, docName),
                          StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                        e.Cancel = true;
                        return;
                    }
                } // end of if
            }   // end of if
        }

        /// <summary>
        /// The core save. Its steps are: take the mutex, fill in missing wrappers, collect rename
        /// swaps and dimension changes, reject duplicates, route a document with no file to SaveAs,
        /// optionally ask about reference replacement, rebuild and write the manager, and raise
        /// events. Any exception ends in the catch below, so callers never see one.
        /// </summary>
        public void Save(IList<IndexTagWrapper> changedTags, IList<object> originalTags, bool replaceTagsName = true) {
            System.Diagnostics.Stopwatch totalWatch = System.Diagnostics.Stopwatch.StartNew();
            System.Diagnostics.Stopwatch stageWatch = System.Diagnostics.Stopwatch.StartNew();
            // Each stage is timed and traced, but LogSaveTrace has an empty body, so these
            // messages are only built.
            LogSaveTrace("tdocument-save-start name=" + Name + " path=" + Path + " isDTE=" + IsDTE.ToString() + " changedTags=" + (changedTags != null ? changedTags.Count : 0).ToString() + " originalTags=" + (originalTags != null ? originalTags.Count : 0).ToString() + " managerTags=" + (manager?.Tags?.Count).GetValueOrDefault().ToString());
            // Used only by the DTE branch to find duplicate names inside the document, ignoring
            // case under the current culture.
            HashSet<string> origNames = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            // The first view that owns any changed wrapper, or null when no entry has a wrapper
            // with a view.
            TView viewDoc = changedTags.Where(oIndex => oIndex != null && oIndex.Wrapper != null && oIndex.Wrapper.View != null).Select(oIndex => oIndex.Wrapper.View).FirstOrDefault();
            string nameTag = null;
            object logicalOriginalObject = null;
            TagWrapper wrapper = null;
            List<string> changedList = new List<string>();
            Mutex mutex = null;
            try {
                bool createdNew;
                // A named mutex, so saves in other threads and processes that use the same name
                // wait for each other. Ownership belongs to the thread, so the nested Save reached
                // through SaveAs can take it again on the same thread.
                mutex = new Mutex(true, "ReloadPersistentTagManager", out createdNew);
                if (!createdNew) {
                    // When the mutex already existed, the constructor does not grant ownership, so
                    // this call blocks until it is free.
                    createdNew = mutex.WaitOne();
                }
                Dictionary<string, string> tagsToReplace = new Dictionary<string, string>();
                Dictionary<string, string> repTagsSwap = new Dictionary<string, string>();
                bool canReplace = false;
                if (viewDoc != null) {
                    TDocument td = viewDoc.Document as TDocument;
                    if (td != null) {
                        IList<object> list = td.Manager.Tags;
                        // Fills missing or unnamed wrappers from the view document's tags by
                        // index. The index must be valid in that list, because nothing checks it
                        // here.
                        for (int x = 0; x < changedTags.Count; x++) { 
                            if(changedTags[x].Wrapper == null || changedTags[x].Wrapper.Name == null) {
                                TagWrapper nope = new TagWrapper(viewDoc, list[changedTags[x].Index], -1);
                                changedTags[x].Wrapper = nope;
                            }
                        }
                    } // end of if
                } // end of if
                // The DTE branch: duplicates are checked only inside this document, and other
                // documents learn of the change through TagManager.OnUDTChanged.
                if (((TEditor)Editor).IsDTE) {
                    for(int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                        if(changedTags[iIndex] != null) {
                            if(changedTags[iIndex].Wrapper != null) {
                                logicalOriginalObject = changedTags[iIndex].Wrapper;
                                wrapper = (TagWrapper)logicalOriginalObject;
                                // A swap is recorded only for an existing tag whose OriginalName
                                // is set and whose index lies inside originalTags. Adding the same
                                // OriginalName twice throws ArgumentException, which ends in the
                                // catch below.
                                if (!wrapper.IsNew && wrapper.OriginalName != null && wrapper.Index < originalTags.Count) {
                                    repTagsSwap.Add(wrapper.OriginalName, wrapper.Name);
                                }   // end of if
                                // Tags whose dimensions or sizes changed are gathered for
                                // SaveMTVTagEvent.
                                if(wrapper.DimensionChange || wrapper.Size1c || wrapper.Size2c || wrapper.Size3c) {
                                    changedList.Add(wrapper.Name);
                                }
                            } else if (changedTags[iIndex].Index >= 0 && changedTags[iIndex].Index < originalTags.Count) {
                                logicalOriginalObject = originalTags[changedTags[iIndex].Index];
                            }
                        }
                        // logicalOriginalObject is not reset between passes. An entry that is
                        // null, or that has no wrapper and no valid index, reuses the object from
                        // the pass before it.
                        if (logicalOriginalObject != null) {
                            nameTag = TagNameLogicalObject(logicalOriginalObject);
                            // HashSet.Add returns false for a name already seen. The tag is
                            // selected in the view, the document is marked unsaved, and the
                            // exception ends the save.
                            if (!origNames.Add(nameTag)) {
                                CustomMessageBox.Show(Application.Current.MainWindow,
                                   String.Format(StringTable.Tag_SameName, nameTag), StringTable.InvalidTagName_Message);
                                if (logicalOriginalObject is TagWrapper) {
                                    wrapper = (TagWrapper)logicalOriginalObject;
                                } else {
                                    wrapper = new TagWrapper(viewDoc, logicalOriginalObject, -1);
                                }
                                viewDoc.SetSelectedItem(wrapper, false);
                                isSaved = false;
                                throw new Exception(String.Format(StringTable.Tag_Duplicated, nameTag));
                            } // end of if
                        }
                    }   // end of for
                    // A document with no file goes through SaveAs, which calls this method again
                    // with replaceTagsName false. The finally block still releases the mutex on
                    // return.
                    if (!HasFile) {
                        SaveAs(changedTags, originalTags);
                        return;
                    }
                    // Dialog result true: the save goes on only if CanReplaceTags agrees. Null:
                    // the save stops. False: the save goes on without rewriting references.
                    // isSaved becomes true again only when the save continues.
                    if (replaceTagsName && repTagsSwap.Count > 0) {
                        isSaved = false;
                        TagsToReplaceDialog dlg1 = new TagsToReplaceDialog(repTagsSwap, true);
                        dlg1.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        dlg1.ShowDialog();
                        if (dlg1.Result == true) {
                            bool bOk = OnCanReplaceTags();
                            if (bOk) {
                                canReplace = true;
                            } else {
                                return;
                            }
                        } else if (dlg1.Result == null) {
                            return;
                        }
                        isSaved = true;
                    }
                    // The manager is rebuilt in the order of changedTags. OriginalName is cleared
                    // so that the next save does not record the same rename again.
                    manager.Clear();
                    for(int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                        if(changedTags[iIndex] != null) {
                            if(changedTags[iIndex].Wrapper != null) {
                                logicalOriginalObject = changedTags[iIndex].Wrapper;
                            }else if(changedTags[iIndex].Index >= 0 && changedTags[iIndex].Index < originalTags.Count) {
                                logicalOriginalObject = originalTags[changedTags[iIndex].Index];
                            }
                        }
                        TagWrapper tW = logicalOriginalObject as TagWrapper;
                        if (tW != null) {
                            tW.OriginalName = null;
                        }
                        // Wrappers put their underlying TagObject into the manager; raw entries go
                        // in as they are.
                        manager.Add(TagNameLogicalObject(logicalOriginalObject), (logicalOriginalObject is TagWrapper ? ((TagWrapper)logicalOriginalObject).TagObject : logicalOriginalObject));
                    }
                    manager.Save(IsDTE);
                    // Only a dirty document tells other documents. The same full name is passed as
                    // old and new, together with the swaps, and the returned map drives the tag
                    // search below.
                    if (IsDirty) {
                        Dictionary<string, string> replaces = TagManager.OnUDTChanged(Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention), Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention), repTagsSwap);
                        // For each tag found, every swap is looked up recursively, and the
                        // collected full-path pairs go to ReplaceTagsEvent.
                        if(canReplace) {
                            Dictionary<string, object> tagsToBeReplaced = new Dictionary<string, object>();
                            TagManager.FindTags(tagsToBeReplaced, replaces);
                            for(int t = 0; t < tagsToBeReplaced.Values.Count; t++) {
                                object tag = tagsToBeReplaced.Values.ElementAt(t);
                                foreach(KeyValuePair<string, string> pair in repTagsSwap) {
                                    CollectReplacements(tagsToReplace, tag, replaces, pair.Key, pair.Value);
                                }
                            }
                            OnReplaceTags(tagsToReplace);
                        }
                        // changedList is never null here, so this always runs. It replaces the
                        // names collected from dimension flags with the keys FindTags returns.
                        if (changedList != null) {
                            Dictionary<string, object> tagsList = new Dictionary<string, object>();
                            TagManager.FindTags(tagsList, replaces);
                            changedList = new List<string>();
                            foreach (string key in tagsList.Keys) {
                                changedList.Add(key);
                            }
                            if(SaveMTVTagEvent != null) {
                                SaveMTVTagEvent(changedList);
                            }
                        }
                    }   // end of if
                } else {
                    // persistent logic ... much more complicated. Must consider file tags
                    // retrieve all tags except tags in doc
                    stageWatch.Restart();
                    // Holds every tag outside this manager, keyed by upper-case name. Each changed
                    // name is checked against it and then added, so a clash with another document
                    // or inside this one is caught.
                    Dictionary<string, object> tMap = TagManager.RetrieveOtherTagsMap(manager.Name);
                    LogSaveTrace("tdocument-stage=retrieve-other-tags name=" + Name + " count=" + tMap.Count.ToString() + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    // only changed
                    for(int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                        if(changedTags[iIndex] != null) {
                            if(changedTags[iIndex].Wrapper != null) {
                                logicalOriginalObject = changedTags[iIndex].Wrapper;
                                // Same swap rule as in the DTE branch.
                                if (!((TagWrapper)logicalOriginalObject).IsNew && ((TagWrapper)logicalOriginalObject).OriginalName != null && ((TagWrapper)logicalOriginalObject).Index < originalTags.Count) {
                                    repTagsSwap.Add(((TagWrapper)logicalOriginalObject).OriginalName, ((TagWrapper)logicalOriginalObject).Name);
                                }   // end of if
                                if (((TagWrapper)logicalOriginalObject).DimensionChange || ((TagWrapper)logicalOriginalObject).Size1c || ((TagWrapper)logicalOriginalObject).Size2c || ((TagWrapper)logicalOriginalObject).Size3c) {
                                    changedList.Add(((TagWrapper)logicalOriginalObject).Name);
                                }
                            } else if (changedTags[iIndex].Index >= 0 && changedTags[iIndex].Index < originalTags.Count) {
                                logicalOriginalObject = originalTags[changedTags[iIndex].Index];
                            }
                        }
                        nameTag = TagNameLogicalObject(logicalOriginalObject);
                        // Keys are compared in upper case, so "Pump" and "PUMP" count as the same
                        // name.
                        if (tMap.ContainsKey(nameTag.ToUpper())) {
                            CustomMessageBox.Show(Application.Current.MainWindow,
                               String.Format(StringTable.Tag_SameName, nameTag), StringTable.InvalidTagName_Message);
                            if (logicalOriginalObject is TagWrapper) {
                                wrapper = (TagWrapper)logicalOriginalObject;
                            } else {
                                wrapper = new TagWrapper(viewDoc, logicalOriginalObject, -1);
                            }
                            viewDoc.SetSelectedItem(wrapper, false);
                            isSaved = false;
                            throw new Exception(String.Format(StringTable.Tag_Duplicated, nameTag));
                        } // end of if
                        tMap.Add(nameTag.ToUpper(), (logicalOriginalObject is TagWrapper ? ((TagWrapper)logicalOriginalObject).TagObject : logicalOriginalObject));
                    }   // end of for
                    LogSaveTrace("tdocument-stage=validate-duplicates name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    // New/changed
                    if (!HasFile && !((TEditor)Editor).IsInitializing) {
                        SaveAs(changedTags, originalTags);
                        return;
                    }
                    // Same result handling as in the DTE branch. Here the dialog opens at a fixed
                    // screen position of 50, 100, because both offsets are zero.
                    if (replaceTagsName && repTagsSwap.Count > 0) {
                        isSaved = false;
                        TagsToReplaceDialog dlg1 = new TagsToReplaceDialog(repTagsSwap, false);
                        int lOff = 0;
                        int tOff = 0;
                        dlg1.WindowStartupLocation = WindowStartupLocation.Manual;
                        dlg1.Left = (lOff + 50);
                        dlg1.Top = (tOff + 100);
                        dlg1.ShowDialog();
                        if (dlg1.Result == true) {
                            bool bOk = OnCanReplaceTags();
                            if(bOk) {
                                canReplace = true;
                            } else {
                                return;
                            }
                        } else if (dlg1.Result == null) {
                            return;
                        }
                        isSaved = true;
                    } // end of if
                    for(int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                        if(changedTags[iIndex] != null && changedTags[iIndex].Wrapper != null) {
                            logicalOriginalObject = changedTags[iIndex].Wrapper;
                        }
                    } // end of for
                    stageWatch.Restart();
                    // The global TagsMap is rebuilt from the other documents' tags, and then each
                    // tag of this document is added to both the map and the manager.
                    manager.Clear();
                    TagManager.TagsMap = TagManager.RetrieveOtherTagsMap(manager.Name);
                    LogSaveTrace("tdocument-stage=rebuild-tagsmap-base name=" + Name + " count=" + TagManager.TagsMap.Count.ToString() + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    for (int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                        if (changedTags[iIndex] != null) {
                            if (changedTags[iIndex].Wrapper != null) {
                                logicalOriginalObject = changedTags[iIndex].Wrapper;
                            } else if (changedTags[iIndex].Index >= 0 && changedTags[iIndex].Index < originalTags.Count) {
                                logicalOriginalObject = originalTags[changedTags[iIndex].Index];
                            }
                        }
                        if(logicalOriginalObject is TagWrapper) {
                            (logicalOriginalObject as TagWrapper).OriginalName = null;
                        }
                        nameTag = TagNameLogicalObject(logicalOriginalObject);
                        TagManager.TagsMap.Add(nameTag.ToUpper(), (logicalOriginalObject is TagWrapper ? ((TagWrapper)logicalOriginalObject).TagObject : logicalOriginalObject));
                        manager.Add(nameTag, (logicalOriginalObject is TagWrapper ? ((TagWrapper)logicalOriginalObject).TagObject : logicalOriginalObject));
                    }   // end of for
                    LogSaveTrace("tdocument-stage=rebuild-current-manager name=" + Name + " managerTags=" + manager.Tags.Count.ToString() + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    // The order after the rebuild: register the tags in the map, update the tag
                    // picker, write the file, then refresh the manifest for the saved path.
                    TagManager.AddTagsinTagsMap(manager.Tags);
                    LogSaveTrace("tdocument-stage=add-tags-map name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    Editors.Controls.TagPickerFeeder.Instance.UpdateTagsPickerFeeder(Manager);
                    LogSaveTrace("tdocument-stage=tagpicker-feeder name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    manager.Save(IsDTE);
                    LogSaveTrace("tdocument-stage=manager-save name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    stageWatch.Restart();
                    Kernel.Security.FR3.ManifestHelper.RefreshManifestAfterFileSave(Path, null);
                    LogSaveTrace("tdocument-stage=manifest-refresh name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
                    if (canReplace) {
                        // The swaps are copied first because AddReplacement adds to repTagsSwap,
                        // and changing a Dictionary during foreach throws
                        // InvalidOperationException.
                        Dictionary<string, string> TagNameSubst = new Dictionary<string, string>();
                        foreach (KeyValuePair<string, string> kvpItems in repTagsSwap) {
                            TagNameSubst.Add(kvpItems.Key, kvpItems.Value);
                        }
                        foreach (KeyValuePair<string, string> kvpItems in TagNameSubst) {
                            // Looks up the renamed tag under its new name and adds full-path pairs
                            // for it and its members. Pairs already present keep their first
                            // value.
                            AddReplacement(repTagsSwap, manager.Get(kvpItems.Value), kvpItems.Key, kvpItems.Value);
                        }
                        OnReplaceTags(repTagsSwap);
                    }
                    if(changedList != null) {
                        // changedList is never null, so the event is raised whenever it has
                        // subscribers.
                        SaveMTVTagEvent?.Invoke(changedList);
                    }
                } // end of if
                // Marks every saved wrapper as existing, so that a later rename of it is recorded
                // as a swap.
                for(int iIndex = 0; iIndex < changedTags.Count; iIndex++) {
                    if(changedTags[iIndex] != null && changedTags[iIndex].Wrapper != null) {
                        changedTags[iIndex].Wrapper.IsNew = false; // false para os tags que vieram como isnew
                    }
                } // end of for
                // After the state is settled, Saved and FillViewEvent are raised, and then the
                // three static grids are refreshed.
                IsDirty = false;
                LogSaveTrace("tdocument-save-before-events name=" + Name + " elapsedMs=" + totalWatch.ElapsedMilliseconds.ToString());
                if (Saved != null) {
                    Saved(this, null);
                }
                if (FillViewEvent != null) {
                    FillViewEvent();
                }
                stageWatch.Restart();
                Editors.Controls.TagsGrid.RefreshGrid();
                OPCHDAClientEditor.OPCHDAView.RefreshGrid();
                DriverEditor.DriverView.RefreshGrid();
                LogSaveTrace("tdocument-stage=refresh-grids name=" + Name + " elapsedMs=" + stageWatch.ElapsedMilliseconds.ToString());
            } catch(Exception ex) {
                isSaved = false;
                CustomMessageBox.Show(Application.Current.MainWindow, ex.Message);
            } finally {
                // Runs on every exit, including the early returns, so this thread's hold on the
                // named mutex is released.
                if (mutex != null) { 
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
            LogSaveTrace("tdocument-save-end name=" + Name + " elapsedMs=" + totalWatch.ElapsedMilliseconds.ToString());
        }

        /// <summary>
        /// Empty body: calls have no effect beyond building their argument strings.
        /// </summary>
        private static void LogSaveTrace(string message) {
        }

        /// <summary>
        /// Searches recursively for members renamed from o to r inside tags whose type name is a
        /// key of tagNames. A match adds a dotted-path pair from the former name to the current
        /// name. Tags of other types are only walked through, to reach nested instances.
        /// </summary>
        private void CollectReplacements(Dictionary<string, string> tagsToReplace, object auxTag, Dictionary<string, string> tagNames, string o, string r) {
            if (tagNames.ContainsKey(((ITypeString)auxTag).StringType)) {
                if (auxTag is TagManager) {
                    for (var j = 0; j < ((TagManager)auxTag).Tags.Count; j++) {
                        var tagMatch = ((TagManager)auxTag).Tags[j] as ITypeString;
                        // A match needs the new atomic name, and a parent whose type name is this
                        // document's full name.
                        if (tagMatch.AtomicName.Equals(r) && tagMatch.GetParent().StringType == Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention)) {
                            string newN = o;
                            string oldN = r;
                            var pai = tagMatch.GetParent();
                            // Ancestor names are prefixed up to, but not including, the topmost
                            // one. For a member "Rate" with parent "Motor1" whose parent "Line"
                            // has no parent, the pair is "Motor1.Speed" to "Motor1.Rate".
                            while (pai.GetParent() != null) {
                                newN = $"{pai.AtomicName}.{newN}";
                                oldN = $"{pai.AtomicName}.{oldN}";
                                pai = pai.GetParent();
                            }
                            // Dictionary.Add throws if this former path is already a key. After
                            // the pair is added, nested member paths are added and the search
                            // stops at the first match.
                            tagsToReplace.Add(newN, oldN);
                            AddReplacement(tagsToReplace, tagMatch, newN, oldN);
                            break;
                        } else {
                            // Members that do not match are searched in turn, to reach deeper
                            // nested structures.
                            CollectReplacements(tagsToReplace, tagMatch, tagNames, o, r);
                        }
                    } // end of for
                } else if (auxTag is AbstractVector) {
                    ((AbstractVector)auxTag).Reset();
                    // Each element of an array of this type is searched separately.
                    while (((AbstractVector)auxTag).MoveNext()) {
                        ITypeString tagSample = ((AbstractVector)auxTag).Current;
                        CollectReplacements(tagsToReplace, tagSample, tagNames, o, r);
                    }   // end of while
                }
            } else {
                // This tag is not of a changed type, but its elements or flattened members may be,
                // so they are searched too. Plain tags end the recursion here.
                if (auxTag is AbstractVector) {
                    ((AbstractVector)auxTag).Reset();
                    while (((AbstractVector)auxTag).MoveNext()) {
                        object auxTag2 = ((AbstractVector)auxTag).Current;
                        if (auxTag2 is TagManager) {
                            IList<ITag> subTags = (auxTag2 as TagManager).FlatTags;
                            for(int k = 0; k < subTags.Count; k++) {
                                var subTag = subTags[k];
                                CollectReplacements(tagsToReplace, subTag, tagNames, o, r);
                            }
                        } else {
                            CollectReplacements(tagsToReplace, auxTag2, tagNames, o, r);
                        }
                    }   // end of while
                } else if (auxTag is TagManager) {
                    IList<ITag> flatt = (auxTag as TagManager).FlatTags;
                    for(int i = 0; i < flatt.Count; i++) {
                        var item = flatt[i] as object;
                        CollectReplacements(tagsToReplace, item, tagNames, o, r);
                    }
                } // end of if
            }
        }

        /// <summary>
        /// For a single tag, it drops everything up to the first '/', builds the former name by
        /// putting o in place of the first occurrence of r, and maps former to current. Vectors and
        /// managers are walked down to their single tags.
        /// </summary>
        private void AddReplacement(Dictionary<string, string> tagsToReplace, object auxTag, string o, string r) {
            if (auxTag is ITag) {
                string finalName1 = ((ITag)auxTag).Name.ValueString;
                finalName1 = finalName1.Substring(finalName1.IndexOf('/') + 1);
                // For "Doc/Motor1.Rate" with r "Rate" and o "Speed", the trimmed name is
                // "Motor1.Rate", r is found at 7, and the result is "Motor1.Speed". If r does not
                // appear, IndexOf returns -1 and Remove throws.
                int startIndex = finalName1.IndexOf(r);
                finalName1 = finalName1.Remove(startIndex, r.Length);
                finalName1 = finalName1.Insert(startIndex, o);
                string finalName2 = ((ITag)auxTag).Name.ValueString;
                finalName2 = finalName2.Substring(finalName2.IndexOf('/') + 1);
                // An existing key is kept, so the first pair for a former name wins.
                if (!tagsToReplace.ContainsKey(finalName1)) {
                    tagsToReplace.Add(finalName1, finalName2);
                }
            } else {
                if (auxTag is AbstractVector) {
                    ((AbstractVector)auxTag).Reset();
                    while (((AbstractVector)auxTag).MoveNext()) {
                        object tagSample = ((AbstractVector)auxTag).Current;
                        if (tagSample is TagManager) {
                            foreach (ITag tag in (tagSample as TagManager).FlatTags) {
                                AddReplacement(tagsToReplace, tag, o, r);
                            }
                        } else {
                            AddReplacement(tagsToReplace, tagSample, o, r);
                        }
                    }   // end of while
                } else if (auxTag is TagManager) {
                    foreach (object tag in (auxTag as TagManager).FlatTags) {
                        AddReplacement(tagsToReplace, tag, o, r);
                    }   // end of foreach
                } // end of if
            }  // end of if        
        }

        /// <summary>
        /// Passes the former-to-current map to every subscriber, if there is any.
        /// </summary>
        public void OnReplaceTags(Dictionary<string, string> tagsToReplace) {
            if (ReplaceTagsEvent != null) {
                ReplaceTagsEvent(tagsToReplace);
            }
        }

        /// <summary>
        /// Gives the name used for duplicate checks and manager keys. A wrapper gives its Name; an
        /// array gives its first element; an ITypeString gives AtomicName cut before any '['. An
        /// empty array leaves val null, and ToString then throws.
        /// </summary>
        private string TagNameLogicalObject(object logicalObject) {
            if (logicalObject is TagWrapper) {
                return ((TagWrapper)logicalObject).Name;
            }   // end of if
            object val = null;
            if (logicalObject is Array) {
                foreach (object subValue in ((Array)logicalObject)) {
                    val = subValue;
                    break;
                }
            } else {
                val = logicalObject;
            }
            if (val is ITypeString) {
                string result = ((ITypeString)val).AtomicName;
                // "Pump[3]" becomes "Pump". A '[' at position 0 is left as it is, because the loop
                // needs a positive index.
                int idx = result.IndexOf('[');
                while (idx > 0) {
                    result = result.Substring(0, idx);
                    idx = result.IndexOf('[');
                }
                return result;
            }
            return val.ToString();
        }

        public override string Path {
            get {
                return base.Path;
            }
            // Setting Path reloads the document from that path, unless a rename is in progress.
            set {
                base.Path = value;
                if (!_isRenaming) {
                    Open(value);
                }
            }
        }

        /// <summary>
        /// Writes base.Path directly so that it does not run the setter again. When a view for this
        /// path is already open and this document is clean, it shares that view's manager and
        /// returns that view's document instead of this one.
        /// </summary>
        public override IDocument Open(string path) {
            base.Path = path;
            HasFile = true;
            if (Editor.Container != null) {
                IView view = Editor.Container.IsViewOpened(path);
                if (view != null && !IsDirty) {
                    manager = (view.Document as TDocument).Manager;
                    return view.Document;
                }   // end of if
            }
            // GetManagerName runs again on each later use and updates isDTE every time.
            manager = TagManager.GetManager(GetManagerName(), ((TEditor)Editor).IsDTE);
            // A manager can exist without a file. HasFile false sends the next save through
            // SaveAs.
            if (!System.IO.File.Exists(Path)) {
                HasFile = false;
            }
            if (manager == null) {
                manager = TagManager.CreateManager(GetManagerName(), ((TEditor)Editor).IsDTE);
                HasFile = false;
            }
            // SystemTags is opened read-only, and its two user tags are marked as viewer tags.
            // ToList takes a copy before the flags are changed.
            if (GetManagerName() != null && GetManagerName().Equals("SystemTags")) {
                foreach (ITag tag in manager.FlatTags.Where(tag => tag.AtomicName == "CurrentUser" || tag.AtomicName == "CurrentUserProfile").ToList()) {
                    tag.IsViewerTag = true;
                }   // end of foreach
                IsReadOnly = true;
            }
            IsDirty = false;
            return this;
        }

        /// <summary>
        /// Disposes the current manager and starts an empty one under the same name, with no file,
        /// so the next save asks for a path.
        /// </summary>
        public void RefreshOnDocumentDeleted() {
            if (manager != null) {
                manager.Dispose();
            }
            manager = TagManager.CreateManager(GetManagerName(), ((TEditor)Editor).IsDTE);
            HasFile = false;
        }

        /// <summary>
        /// For a non-DTE editor, the old manager is disposed only when TagManager.Managers no
        /// longer holds it, so a registered manager stays usable elsewhere. For DTE, the reference
        /// is simply replaced. Both then look the manager up again by name.
        /// </summary>
        public void ReloadManager() {
            if (manager != null && !((TEditor)Editor).IsDTE) {
                if (!TagManager.Managers.Values.Contains(manager)) {
                    manager.Dispose();
                }
                manager = null;
            }
            manager = TagManager.GetManager(GetManagerName(), ((TEditor)Editor).IsDTE);
        }

        /// <summary>
        /// Returns the item as given; this document offers no browse step.
        /// </summary>
        public override string BrowseItem(Window parent, string item) {
            return item;
        }

        public override event EventHandler Saved;

        /// <summary>
        /// Drops every FillView subscriber at once, unlike UnregisterFillViewEvent, which removes
        /// them by method.
        /// </summary>
        public void zeraEventoFillView() {
            FillViewEvent = null;
        }

        /// <summary>
        /// Returns a copy, so callers can change the list without touching manager.Tags.
        /// </summary>
        public override IList<object> getLogicalObjects() {
            List<object> retList = new List<object>();
            foreach (object tag in manager.Tags) {
                retList.Add(tag);
            }   // end of foreach
            return retList;
        }

        /// <summary>
        /// Unwraps a TProperty to its TagObject, then uses AtomicName for tags, managers and
        /// vectors, or ToString for anything else. A null object makes ToString throw.
        /// </summary>
        public override string getLogicalObjectDescription(object logicalObject) {
            object objToDescr = null;
            if(logicalObject is TProperty) {
                objToDescr = ((TProperty)logicalObject).TagObject;
            }else {
                objToDescr = logicalObject;
            }
            if(objToDescr is ITag) {
                return ((ITag)objToDescr).AtomicName;
            } else {
                if(objToDescr is TagManager) {
                    return ((TagManager)objToDescr).AtomicName;
                } else {
                    if (objToDescr is AbstractVector) {
                        return ((AbstractVector)objToDescr).AtomicName;
                    } else {
                        return objToDescr.ToString();
                    }
                }
            }
        }

        public override BitmapImage getLogicalObjectIcon(object oTag) {
            #region fix nullref
            // A vector is shown with the icon of its sample element.
            object oTag2 = null;
            if (oTag is AbstractVector) {
                oTag2 = ((AbstractVector)oTag).getSample();
            } else {
                oTag2 = oTag;
            }
            #endregion
            // Known tag types get their own icons; a tag of any other type falls through to
            // Tags.ico.
            if (oTag2 is ITag) {
                switch(((ITag)oTag2).Type) {
                    case EnumTagType.Boolean:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Boolean.png", "TagsEditor");
                    case EnumTagType.DateTime:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/DateTime.ico", "TagsEditor");
                    case EnumTagType.Float:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Float.ico", "TagsEditor");
                    case EnumTagType.Integer:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Int.ico", "TagsEditor");
                    case EnumTagType.String:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/String.ico", "TagsEditor");
                }
            } else {
                // A manager gets Udt.ico; anything else, including a vector whose sample is null,
                // gets UDTs.ico.
                if (oTag2 is TagManager) {
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Udt.ico", "TagsEditor");
                } else {
                    return WPFHelpers.Res.LoadBmpPackedImage("/Icons/UDTs.ico", "TagsEditor");
                }   // end of if
            } // end of if
            return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Tags.ico", "TagsEditor");
        }

        public override Uri getLogicalObjectIconUri(object oTag) {
            #region fix nullref
            // Same selection as getLogicalObjectIcon, but returns the resource Uri instead of a
            // loaded image.
            object oTag2 = null;
            if (oTag is AbstractVector) {
                oTag2 = ((AbstractVector)oTag).getSample();
            } else {
                oTag2 = oTag;
            }
            #endregion
            if(oTag2 is ITag) {
                EnumTagType tT = ((ITag)oTag2).Type;
                switch(tT) {
                    case EnumTagType.Boolean:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Boolean.png", "TagsEditor");
                    case EnumTagType.DateTime:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/DateTime.ico", "TagsEditor");
                    case EnumTagType.Float:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Float.ico", "TagsEditor");
                    case EnumTagType.Integer:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Int.ico", "TagsEditor");
                    case EnumTagType.String:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/String.ico", "TagsEditor");
                }
            } else {
                if(oTag2 is TagManager) {
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Udt.ico", "TagsEditor");
                } else {
                    return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/UDTs.ico", "TagsEditor");
                }
            }
            return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Tags.ico", "TagsEditor");
        }

        /// <summary>
        /// Searches only the top-level tags of the manager, giving each its own editor reference.
        /// Every match is gathered in a new list.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, bool isCaseSensitive, bool isMatchWholeWord, bool replace, string newName) {
            List<MessageData> messages = new List<MessageData>();
            foreach(var tag in Manager.Tags) {
                SearchTags(searchEntry, ((ITypeString)tag).AtomicName, messages, ((IReferencedObject)tag).GetEditorReference(), isCaseSensitive, isMatchWholeWord);
            }
            return messages;
        }

        /// <summary>
        /// Walks the names from a TagEnumerator started at "@" plus property. It strips a leading
        /// '@' from both sides, upper-cases both when the search ignores case, and adds a reference
        /// for each match.
        /// </summary>
        public override void SearchTags(string searchEntry, string property, List<MessageData> list, EditorReference ed, bool isCaseSensitive, bool isMatchWholeWord, int line = -1, int column = -1, int rowGroup = -1, int tableLine = -1, int tableColumn = -1, int Inline = -1, int TableCellInline = -1) {
            TagEnumerator enumTag = new TagEnumerator("@" + property, null);
            while (enumTag.MoveNext()) {
                string currentTagName = "";
                string searchTagEntry = "";
                if (isCaseSensitive) {
                    currentTagName = enumTag.Current.TagFull;
                    searchTagEntry = searchEntry;
                } else {
                    currentTagName = enumTag.Current.TagFull.ToUpper();
                    searchTagEntry = searchEntry.ToUpper();
                }
                if (currentTagName.StartsWith('@'.ToString())) {
                    currentTagName = currentTagName.Substring(1);
                }
                if (searchTagEntry.StartsWith('@'.ToString())) {
                    searchTagEntry = searchTagEntry.Substring(1);
                }
                // Whole-word mode needs an exact name, unless the raw entry is "*", which matches
                // every name.
                if (isMatchWholeWord) {
                    if (currentTagName.Equals(searchTagEntry) || searchEntry == "*") {
                        list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                    }
                }else {
                    // Only a search entry that began with two '@' still starts with one here; it
                    // is then a prefix match.
                    if(searchTagEntry.StartsWith('@'.ToString())) {
                        searchTagEntry = searchTagEntry.Substring(1);
                        if(currentTagName.StartsWith(searchTagEntry) || searchEntry == "@*") {
                            list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                        }
                    }else if(searchTagEntry.StartsWith("*") && searchTagEntry.EndsWith("*")) {
                        // "*Temp*" becomes "Temp", a contains match. Replace removes every '*',
                        // including ones in the middle, and a bare "*" becomes "", which matches
                        // every name.
                        searchTagEntry = searchTagEntry.Replace("*", "");
                        if(currentTagName.Contains(searchTagEntry)) {
                            list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                        }
                    }else if(searchTagEntry.StartsWith("*")) {
                        // "*Temp" matches names ending in "Temp", for example "Line.MotorTemp".
                        searchTagEntry = searchTagEntry.Substring(1);
                        if(currentTagName.EndsWith(searchTagEntry)) {
                            list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                        }
                    }else if(searchTagEntry.EndsWith("*")) {
                        // "Temp*" matches names starting with "Temp".
                        searchTagEntry = searchTagEntry.Replace("*", "");
                        if(currentTagName.StartsWith(searchTagEntry)) {
                            list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                        }
                    } else if (currentTagName.Contains(searchTagEntry) || searchEntry == "*") {  // generic strategy
                        list.Add(CreateTagReference(enumTag.Current.TagFull, ed));
                    } 
                }
            }
            // The enumerator is disposed only after the loop ends normally.
            enumTag.Dispose();
            enumTag = null;
        }

        /// <summary>
        /// The manager name is used for both name arguments, together with the DTE flag.
        /// </summary>
        public override EditorReference GetEditorReference() {
            return new TagEditorReference(manager.Name, manager.Name, IsDTE);
        }

        /// <summary>
        /// Runs once. It clears and drops items and lets go of the manager without disposing it,
        /// since Open may share that manager with another document.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (isDisposed) {
                return;
            }   
            if (disposing) {
                if (items != null) {
                    for (int iIndex = 0; iIndex < items.Count; iIndex++) {
                        items[iIndex] = null;
                    }   // end of for
                    items.Clear();
                    items = null;
                }   // end of if
                manager = null;
            }   // end of if
            base.Dispose(disposing);
            isDisposed = true;
        }
 
        /// <summary>
        /// The answer decides whether a confirmed reference replacement may go ahead.
        /// </summary>
        public delegate bool CanReplaceTagsHandler();

        /// <summary>
        /// Raised with no arguments after a save, so that views reload.
        /// </summary>
        public delegate void FillView();

        /// <summary>
        /// Receives former-to-current name pairs.
        /// </summary>
        public delegate void ReplaceTagsHandler(Dictionary<string, string> tagsToReplace);

        /// <summary>
        /// Receives the names that Save collected for dimension or size changes.
        /// </summary>
        public delegate void SaveMTVTagHandler(List<string> changedTags);

    }

}
