/*
 * Holds one tags document: either a regular tag list or a DTE-type definition, depending on the
 * owning TEditor. It is backed by a TagManager found or created under a name derived from the file
 * path. Open, reached from the Path setter, loads that manager or shares it with an already open
 * view. Save rebuilds the manager from the view's changed rows, rejects duplicate names, may ask
 * whether references to renamed tags should be replaced, writes the manager and then notifies
 * listeners and refreshes the grids. The SaveAs methods choose a new path through a file dialog
 * and finish through Save. The FindTags overloads walk nested managers and vectors to build
 * old-to-new name pairs for ReplaceTagsEvent, and the remaining overrides give names, icons and
 * search results for tags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows;
using ConfigSuite.Internationalization;
using Editors;
using Editors.Controls;
using Kernel;
using Kernel.Helpers;
using Kernel.Logic;
using Kernel.Messages;
using Kernel.Tag;
using Microsoft.Win32;
using TagsEditor.Controls;
using TagsEditor.Controls.TagsList;
using TagsEditor.PropertyObjects;
using WPFHelpers;
using WPFHelpers.Dialogs;
using DocumentManager = Editors.DocumentManager;

namespace TagsEditor
{
    /// <summary>
    /// The manager field is the live tag model that views read and that Save clears and refills.
    /// Assigning Path reloads it, so any code that sets Path also replaces or shares the manager.
    /// </summary>
    [DataContract(Name = "TDocument", Namespace = "TagsEditor")]
    public class TDocument : AbstractDocument
    {
        /// <summary>
        /// Created empty by the constructor; Dispose nulls its entries, clears it and drops the
        /// reference.
        /// </summary>
        private IList<object> list;
        /// <summary>
        /// Replaced by Open, the SaveAs overload taking lists, RefreshOnDocumentDeleted and
        /// ReloadManager. After Open it can be the same instance that another open view of the same
        /// path holds.
        /// </summary>
        private TagManager manager;

        /// <summary>
        /// Written only as a side effect of GetDocumentName, from the editor's IsDTE. Save chooses
        /// its branch from the editor directly, while manager.Save and GetEditorReference use this
        /// cached copy.
        /// </summary>
        private bool isDTE;
        /// <summary>
        /// Raised at the end of a successful Save so views can reload. RegisterFillViewEvent
        /// removes handlers with the same method before adding one.
        /// </summary>
        public event FillView FillViewEvent;

        public delegate void FillView();

        /// <summary>
        /// Starts true. Save sets it false while the replace dialog is open and whenever an
        /// exception aborts the save. It becomes true again only when the dialog is declined, or
        /// accepted with replacement allowed.
        /// </summary>
        private bool isSaved;

        private bool disposed;

        // callback before saving the file
        public event CanReplaceTagsHandler CanReplaceTags;

        /// <summary>
        /// The handler's return value decides whether references may be replaced. OnCanReplaceTags
        /// returns false when no handler is registered, which makes Save stop before writing.
        /// </summary>
        public delegate bool CanReplaceTagsHandler();

        /// <summary>
        /// Static, so a subscriber hears saves from every TDocument. Save raises it with names of
        /// tags whose dimensions changed: for regular documents the names collected from the rows,
        /// and for a dirty DTE save every key found through TagManager.FindTags.
        /// </summary>
        public static event SaveMTVTagHandler SaveMTVTagEvent;

        public delegate void SaveMTVTagHandler(List<string> tagNames);

        /// <summary>
        /// Tells whether the last Save attempt completed; see isSaved for when it turns false.
        /// </summary>
        public bool IsSaved
        {
            get { return isSaved; }
        }

        /// <summary>
        /// Raised through OnReplaceTags with a map from old qualified tag names to new ones.
        /// </summary>
        public event ReplaceTagsHandler ReplaceTagsEvent;

        public delegate void ReplaceTagsHandler(Dictionary<string, string> tagsToReplace);

        /// <summary>
        /// A new document counts as saved until a Save attempt changes isSaved.
        /// </summary>
        public TDocument()
        {
            list = new List<object>();

            isSaved = true;
        }

        public TagManager Manager
        {
            get { return manager; }
        }

        /// <summary>
        /// Reflects the most recent GetDocumentName call, so it reads false until that method has
        /// run at least once.
        /// </summary>
        public bool IsDTE
        {
            get { return isDTE; }
        }

        /// <summary>
        /// Strips the root folder (UDTPath for DTE editors, TagsPath otherwise) and the dot plus
        /// Extension from Path. For example, with a 10-character root, Extension "tg" and an
        /// 18-character Path ending in "Pumps.tg", the length is 18 - 10 - 3 = 5, giving "Pumps".
        /// Path must begin with that root and end with the extension, or Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        string GetDocumentName()
        {
            string nameUDT;
            if (((TEditor)Editor).IsDTE)
            {
                nameUDT = Path.Substring(Paths.UDTPath.Length, Path.Length - Paths.UDTPath.Length - (Extension.Length + 1));
                isDTE = true;
            }
            else
            {
                nameUDT = Path.Substring(Paths.TagsPath.Length, Path.Length - Paths.TagsPath.Length -
                                                          (Extension.Length + 1));
                isDTE = false;
            }
            return nameUDT;
        }

        /// <summary>
        /// This parameterless SaveAs works only for DTE editors; for other editors it returns at
        /// once. When mocking is enabled the new path comes from the mock helper; otherwise it
        /// comes from a SaveFileDialog that validates names with SaveFileDialog_FileOk.
        /// </summary>
        public override void SaveAs()
        {
            if (!((TEditor)Editor).IsDTE)
                return;
            try
            {
                // The old path is kept so it can be restored if CannotSave refuses. Assigning Path
                // goes through the override below, which calls Open unless _isRenaming is set.
                var oldPath = this.Path;
                if (MockHelper.Mock.IsEnabled)
                {
                    this.Path = WPFHelpers.MockHelper.Mock.notification.saveFileDlgWFFileName;
                }
                else
                {
                    var saveFileDialog = new SaveFileDialog();
                    saveFileDialog.InitialDirectory = Paths.GetFolderFromPath(this.Path);
                    saveFileDialog.DefaultExt = "." + base.Editor.Extention;
                    saveFileDialog.Filter = base.Editor.Name + " document (*." +
                                            base.Editor.Extention + ") | *." +
                                            base.Editor.Extention;
                    saveFileDialog.FilterIndex = 0;
                    saveFileDialog.FileOk += SaveFileDialog_FileOk;
                    var result = saveFileDialog.ShowDialog();
                    // A cancelled or closed dialog returns a null or false result, and the
                    // document is left unchanged.
                    if (!(result.HasValue && result.Value))
                        return;
                    this.Path = saveFileDialog.FileName;
                }
                // CannotSave is checked after Path has already been assigned, so the old Path
                // is restored when the save is refused.
                if (CannotSave())
                {
                    // Restoring the path also goes through the Path setter, so Open runs again for
                    // the old path.
                    this.Path = oldPath;
                    return;
                }
                // The comparison ignores case, so a rename that changes only letter case keeps the
                // manager name as it is.
                var name = Paths.GetNameFromPath((this.Path));
                if (string.Compare(name, manager.Name, true) != 0)
                    TagManager.RenameManager(manager.Name, name, true);
                // Save writes the document under the new path before the base class is told about
                // the rename.
                Save();
                OnRenameDocument(this.Path, null);
            }
            catch (PathTooLongException)
            {
                CustomMessageBox.Show(Application.Current.MainWindow, StringTable.SaveFile_PathTooLong,
                    StringTable.SaveFile_InvalidDirectory_Caption);
                return;
            }
        }

        /// <summary>
        /// Delegates to the full overload with empty change and original lists and replaceTagsName
        /// true. With no changed rows, the duplicate checks and the replace dialog are skipped.
        /// </summary>
        public override void Save()
        {
            Save(new List<IndexTagWrapper>(), new List<object>(), true);
        }

        /// <summary>
        /// Save calls this when the document has no file yet. It first makes sure the folder of the
        /// current Path exists. If no file is there yet, it removes the manager registered under
        /// the document's full name, with backslashes turned into slashes and upper-cased:
        /// "Tags\Pumps" becomes "TAGS/PUMPS".
        /// </summary>
        public void SaveAs(IList<IndexTagWrapper> changedTags, IList<object> originalTags)
        {
            if (!Directory.Exists(System.IO.Path.GetDirectoryName(this.Path)))
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(this.Path));
            }
            if (!File.Exists(this.Path))
                TagManager.RemoveManager(this.FullNameDocument.Replace("\\", "/").ToUpper(), IsDTE, true);
            try
            {
                // FileName is preset to the document name, so the dialog opens on the current name
                // in the current folder.
                var saveFileDialog = new SaveFileDialog
                                     {
                                         // This line make the path its the same from old file
                                         // and saved this in the same folder without changing any char on name.  
                                         InitialDirectory = Paths.GetFolderFromPath(this.Path),
                                         DefaultExt = "." + base.Editor.Extention,
                                         Filter = base.Editor.Name + " document (*." +
                                                  base.Editor.Extention + ") | *." +
                                                  base.Editor.Extention,
                                         FilterIndex = 0,
                                         FileName = Name,
                                     };
                // The same FileOk check as the other SaveAs rejects names that collide with tag
                // type names.
                saveFileDialog.FileOk += SaveFileDialog_FileOk;
                var result = saveFileDialog.ShowDialog();
                if (result.HasValue && result.Value)
                {
                    // Choosing SystemTags.tg directly in the initial folder is refused with a
                    // message, and the dialog is reopened by calling this method again, so the
                    // recursion ends only on another name or a cancel. The match is exact and
                    // case-sensitive.
                    if (saveFileDialog.FileName.Equals(saveFileDialog.InitialDirectory + "SystemTags.tg"))
                    {
                        CustomMessageBox.Show(Application.Current.MainWindow, StringTable.overSystemTagError);
                        SaveAs(changedTags, originalTags);
                        return;
                    }

                    // Path is assigned before CannotSave is asked, which also runs Open through
                    // the setter. IsDirty stays true through that check and through the restore on
                    // refusal, and is cleared only when the save goes ahead.
                    var temp = this.Path;
                    this.Path = saveFileDialog.FileName;
                    IsDirty = true;
                    if (CannotSave())
                    {
                        this.Path = temp;
                        IsDirty = true;
                        return;
                    }

                    IsDirty = false;

                    // Rows that carry only an index get a TagWrapper over Manager.Tags at that
                    // index, using the view of the first row that has one. That view is looked up
                    // once, at the first such row. Rows whose index lies beyond Manager.Tags stay
                    // without a wrapper.
                    TView newEditorView = null;
                    foreach (IndexTagWrapper tag in changedTags)
                    {
                        if (tag.Wrapper == null && tag.Index >= 0)
                        {
                            if (newEditorView == null)
                                newEditorView =
                                    changedTags.Where(oIndex => (oIndex.Wrapper != null) && (oIndex.Wrapper.View != null))
                                        .Select(oIndex => oIndex.Wrapper.View)
                                        .FirstOrDefault();

                            if (newEditorView != null)
                            {
                                if (this.Manager.Tags.Count > tag.Index)
                                    tag.Wrapper = new TagWrapper(newEditorView, this.Manager.Tags[tag.Index]);
                            }
                        }
                    }

                    // A fresh manager is created under the name derived from the new Path. Because
                    // originalTags is then cleared, only rows that hold a wrapper can supply tags
                    // to the nested Save.
                    this.manager = TagManager.CreateManager(this.GetDocumentName(), ((TEditor)Editor).IsDTE);
                    originalTags.Clear();
                    // HasFile is set first so the nested Save writes the file instead of calling
                    // this method again. replaceTagsName false skips the rename prompt.
                    base.HasFile = true;
                    Save(changedTags, originalTags, false);
                    OnRenameDocument(this.Path, null);
                }
            }
            catch (PathTooLongException)
            {
                CustomMessageBox.Show(Application.Current.MainWindow, StringTable.SaveFile_PathTooLong,
                    StringTable.SaveFile_InvalidDirectory_Caption);
            }
        }

        /// <summary>
        /// Runs as the dialog's FileOk handler, after the base checks. It cancels the dialog when
        /// the chosen name, with its first letter upper-cased, is a member name of EnumTagType, or
        /// when it upper-cases to DATE; for example, a name of "int" becomes "Int", an EnumTagType
        /// member, so the dialog stays open.
        /// </summary>
        public override void SaveFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            var parent = sender as SaveFileDialog;
            // A sender that is not a SaveFileDialog is ignored, and the base checks are not run
            // either.
            if (parent == null)
                return;
            base.SaveFileDialog_FileOk(sender, e);
            // When the base checks have already cancelled, the type-name test is skipped.
            if (e.Cancel)
                return;

            string name = Paths.GetNameFromPath(parent.FileName);
            string tempName = WPFHelper.ToUpperFirst(name);

            if (Enum.IsDefined(typeof (EnumTagType), tempName) ||
                tempName.ToUpper().Equals(EnumTagType.Date.ToString().ToUpper(), StringComparison.Ordinal))
            {
                CustomMessageBox.Show(Application.Current.MainWindow,
                    string.Format(StringTable.TDocument_NameError_PredefinedType, name),
                    StringTable.Invalid_DocumentName, MessageBoxButton.OK, MessageBoxImage.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rebuilds the manager from the view's rows and writes it. Each IndexTagWrapper either
        /// carries an edited TagWrapper or an Index into originalTags for an unchanged tag. All
        /// work sits inside the try, so every exception, including the duplicate-name one thrown
        /// below, reaches the catch that sets isSaved false and returns; the mutex is released in
        /// finally.
        /// </summary>
        public void Save(IList<IndexTagWrapper> changedTags, IList<object> originalTags, bool replaceTagsName = true)
        {
            // Names are compared with case ignored under the current culture, so "Pump" and "PUMP"
            // count as duplicates in the DTE check.
            var tagNamesSet = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
            // The view of the first row whose wrapper has one. It is used to build missing
            // wrappers and to select a duplicated row.
            var edit = changedTags.Where(oIndex => (oIndex.Wrapper != null) && (oIndex.Wrapper.View != null))
                .Select(oIndex => oIndex.Wrapper.View).FirstOrDefault();
            string name = null;
            // Declared once for all loops, so a row that is null or has neither a wrapper nor a
            // valid index keeps the previous row's value.
            object tagToSave = null;
            TagWrapper wrapper = null;
            //New List for DimensionChange
            var dimensionChanged = new List<string>();


            // A named mutex shared across processes. If another thread or process already holds
            // it, created is false and WaitOne blocks until it is released, so Save calls using
            // this name run one at a time. The mutex is reentrant for its owning thread, so a
            // nested Save reached through SaveAs can take it again.
            Mutex mutex = null;

            try
            {
                bool created;
                mutex = new Mutex(true, "ReloadPersistentTagManager", out created);
                while (!created)
                {
                    created = mutex.WaitOne();
                }

                // originalNameMap holds old-to-new names in the regular branch and collects the
                // qualified replacement pairs in both branches. mapNames holds the DTE renames.
                // NeedToChange becomes true only when the user accepts replacement and
                // OnCanReplaceTags approves.
                var originalNameMap = new Dictionary<string, string>();
                var mapNames = new Dictionary<string, string>();
                bool NeedToChange = false;
                // Rows lacking a wrapper, or whose wrapper has no name, get a TagWrapper over the
                // tag at the row's index in the edit view's document manager. Those indices must
                // be valid positions in that Manager.Tags.
                if (edit != null)
                {
                    var doc = edit.Document as TDocument;
                    if (doc != null)
                    {
                        var tags = doc.Manager.Tags;
                        for (var i = 0; i < changedTags.Count; i++)
                        {
                            if (((changedTags[i].Wrapper == null) || (changedTags[i].Wrapper.Name == null)))
                            {
                                changedTags[i].Wrapper = new TagWrapper(edit, tags[changedTags[i].Index]);
                            }
                        }
                    }
                }
                // DTE documents: renames go to mapNames, and duplicate names are checked only
                // among the rows themselves.
                if (((TEditor)Editor).IsDTE)
                {
                    //Check for valid tag and save modified names
                    for (var i = 0; i < changedTags.Count; i++)
                    {
                        if (changedTags[i] != null)
                        {
                            if (changedTags[i].Wrapper != null)
                            {
                                tagToSave = changedTags[i].Wrapper;
                                // A rename is recorded only for a wrapper that is not new, still
                                // has an OriginalName, and whose Index lies inside originalTags.
                                // Dictionary.Add throws on a repeated OriginalName, which aborts
                                // the save through the outer catch.
                                if (!((TagWrapper) tagToSave).IsNew && ((TagWrapper) tagToSave).OriginalName != null &&
                                    ((TagWrapper) tagToSave).Index < originalTags.Count)
                                {
                                    mapNames.Add(((TagWrapper) tagToSave).OriginalName, ((TagWrapper) tagToSave).Name);
                                }
                                // A tag is listed when any of its dimension flags is set.
                                if (((TagWrapper) tagToSave).DimensionChange || ((TagWrapper) tagToSave).Size1c ||
                                    ((TagWrapper) tagToSave).Size2c || ((TagWrapper) tagToSave).Size3c)
                                {
                                    dimensionChanged.Add(((TagWrapper) tagToSave).Name);
                                }
                            }
                            else if (changedTags[i].Index >= 0 && changedTags[i].Index < originalTags.Count)
                            {
                                tagToSave = originalTags[changedTags[i].Index];
                            }
                        }

                        if (tagToSave != null)
                        {
                            name = GetName(tagToSave);

                            // The first repeated name is reported, its row is selected in the
                            // view, and the thrown exception aborts the save before manager.Clear
                            // runs, so the stored tags stay as they were.
                            if (!tagNamesSet.Add(name))
                            {
                                CustomMessageBox.Show(Application.Current.MainWindow,
                                    string.Format(StringTable.Tag_SameName, name),
                                    StringTable.InvalidTagName_Message);
                                if (tagToSave is TagWrapper)
                                    wrapper = (TagWrapper) tagToSave;
                                else
                                    wrapper = new TagWrapper(edit, tagToSave);
                                edit.SetSelectedItem(wrapper, false);
                                isSaved = false;
                                throw new Exception(string.Format(StringTable.Tag_Duplicated, name));
                            }
                        }
                    }
                    //Document is new
                    if (!HasFile)
                    {
                        // SaveAs shows the dialog and calls Save again with HasFile true. This
                        // outer call then returns without touching the manager.
                        SaveAs(changedTags, originalTags);
                        return;
                    }

                    //Ask for replace tag names.
                    if (replaceTagsName && mapNames.Count > 0)
                    {
                        isSaved = false;
                        var tagsToReplaceDialog = new TagsToReplaceDialog(mapNames, true);
                        tagsToReplaceDialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        tagsToReplaceDialog.ShowDialog();
                        // Result true asks for replacement and needs OnCanReplaceTags to approve,
                        // otherwise the save stops with isSaved false. Result null also stops it.
                        // Result false continues saving without replacing anything.
                        if (tagsToReplaceDialog.Result == true)
                        {
                            if (OnCanReplaceTags())
                            {
                                NeedToChange = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else if (tagsToReplaceDialog.Result == null)
                        {
                            return;
                        }
                        isSaved = true;
                    }

                    //Update Manager
                    manager.Clear();
                    // OriginalName is cleared on each saved wrapper, so the same rename is not
                    // collected again on the next save. The manager stores the wrapper's
                    // TagObject, not the wrapper itself.
                    for (var i = 0; i < changedTags.Count; i++)
                    {
                        if (changedTags[i] != null)
                        {
                            if (changedTags[i].Wrapper != null)
                            {
                                tagToSave = changedTags[i].Wrapper;
                            }
                            else if (changedTags[i].Index >= 0 && changedTags[i].Index < originalTags.Count)
                            {
                                tagToSave = originalTags[changedTags[i].Index];
                            }
                        }

                        if (tagToSave is TagWrapper)
                            (tagToSave as TagWrapper).OriginalName = null;

                        manager.Add(GetName(tagToSave),
                            (tagToSave is TagWrapper) ? ((TagWrapper) tagToSave).TagObject : tagToSave);
                    }
                    // Writes using the cached isDTE flag rather than the editor's.
                    manager.Save(IsDTE);

                    // Only a dirty document goes on to this step. OnUDTChanged receives the
                    // document's full name twice together with mapNames, and the map it returns
                    // drives TagManager.FindTags, which fills vaporTags.
                    if (IsDirty)
                    {
                        Dictionary<string, string> tagsMap = TagManager.OnUDTChanged(Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention),
                            Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention), mapNames);

                        if (NeedToChange)
                        {
                            // Each found object is searched once for every old/new pair in
                            // mapNames by the five-argument FindTags. The qualified pairs that
                            // search adds to originalNameMap are then passed to ReplaceTagsEvent.
                            var vaporTags = new Dictionary<string, object>();
                            TagManager.FindTags(vaporTags, tagsMap);
                            for (var i = 0; i < vaporTags.Values.Count; i++)
                            {
                                var manager = vaporTags.Values.ElementAt(i);
                                foreach (var srcTags in mapNames)
                                    FindTags(originalNameMap, manager, tagsMap, srcTags.Key, srcTags.Value);
                            }
                            OnReplaceTags(originalNameMap);
                        }
                        // The list is rebuilt from every key TagManager.FindTags returns,
                        // replacing the names collected from the rows, before SaveMTVTagEvent is
                        // raised.
                        if ((dimensionChanged != null))
                        {
                            var vaporTags = new Dictionary<string, object>();
                            TagManager.FindTags(vaporTags, tagsMap);
                            dimensionChanged = new List<string>(); // changed to avoid modify while foreach
                            foreach (var ntag in vaporTags.Keys)
                            {
                                dimensionChanged.Add(ntag);
                            }
                            if(SaveMTVTagEvent != null)
                                SaveMTVTagEvent(dimensionChanged);
                          
                        }
                    }
                }
                else
                {
                    //Check for valid tag and save modified names
                    var cnames = TagManager.RetrieveOtherTagsMap(this.manager.Name);

                    for (var i = 0; i < changedTags.Count; i++)
                    {
                        if (changedTags[i] != null)
                        {
                            if (changedTags[i].Wrapper != null)
                            {
                                tagToSave = changedTags[i].Wrapper;
                                if (!((TagWrapper) tagToSave).IsNew && ((TagWrapper) tagToSave).OriginalName != null &&
                                    ((TagWrapper) tagToSave).Index < originalTags.Count)
                                {
                                    // Same rename rule as the DTE branch, except that the pairs go
                                    // into originalNameMap.
                                    originalNameMap.Add(((TagWrapper) tagToSave).OriginalName,
                                        ((TagWrapper) tagToSave).Name);
                                }

                                if (((TagWrapper) tagToSave).DimensionChange || ((TagWrapper) tagToSave).Size1c ||
                                    ((TagWrapper) tagToSave).Size2c || ((TagWrapper) tagToSave).Size3c)
                                {
                                    dimensionChanged.Add(((TagWrapper) tagToSave).Name);
                                }
                            }
                            else if (changedTags[i].Index >= 0 && changedTags[i].Index < originalTags.Count)
                            {
                                tagToSave = originalTags[changedTags[i].Index];
                            }
                        }
                        name = GetName(tagToSave);
                        if (cnames.ContainsKey(name.ToUpper()))
                        {
                            CustomMessageBox.Show(Application.Current.MainWindow,
                                string.Format(StringTable.Tag_SameName, name),
                                StringTable.InvalidTagName_Message);
                            if (tagToSave is TagWrapper)
                                wrapper = (TagWrapper) tagToSave;
                            else
                                wrapper = new TagWrapper(edit, tagToSave);
                            edit.SetSelectedItem(wrapper, false);
                            isSaved = false;
                            throw new Exception(string.Format(StringTable.Tag_Duplicated, name));
                        }
                        cnames.Add(name.ToUpper(),
                            (tagToSave is TagWrapper) ? ((TagWrapper) tagToSave).TagObject : tagToSave);
                    }

                    // Unlike the DTE branch, a new document goes to SaveAs only when the editor is
                    // not initializing. During initialization it is written to its current Path.
                    if (!HasFile && !((TEditor)Editor).IsInitializing)
                    {
                        SaveAs(changedTags, originalTags);
                        return;
                    }
                    if (replaceTagsName && originalNameMap.Count > 0)
                    {
                        isSaved = false;
                        var tagsToReplaceDialog = new TagsToReplaceDialog(originalNameMap, false)
                                                  {
                                                      // default window startup position
                                                      WindowStartupLocation = WindowStartupLocation.Manual,
                                                      Left = 50,
                                                      Top = 100
                                                  };


                        tagsToReplaceDialog.ShowDialog();
                        // Same answer handling as the DTE dialog above.
                        if (tagsToReplaceDialog.Result == true)
                        {
                            if (OnCanReplaceTags())
                            {
                                NeedToChange = true;
                            }
                            else
                            {
                                return;
                            }
                        }
                        else if (tagsToReplaceDialog.Result == null)
                        {
                            return;
                        }
                        isSaved = true;
                    }

                    for (var i = 0; i < changedTags.Count; i++)
                    {
                        if (changedTags[i] != null)
                        {
                            if (changedTags[i].Wrapper != null)
                            {
                                tagToSave = changedTags[i].Wrapper;
                            }
                        }
                    }

                    // After the manager is cleared, TagManager.TagsMap is replaced by a fresh map
                    // for this manager's name. Each row is then added both there, under its
                    // upper-cased name, and to the manager, before the shared tag map and the
                    // picker feeder are updated and the file is written.
                    manager.Clear();

                    TagManager.TagsMap = TagManager.RetrieveOtherTagsMap(this.manager.Name);

                    for (var i = 0; i < changedTags.Count; i++)
                    {
                        if (changedTags[i] != null)
                        {
                            if (changedTags[i].Wrapper != null)
                            {
                                tagToSave = changedTags[i].Wrapper;
                            }
                            else if (changedTags[i].Index >= 0 && changedTags[i].Index < originalTags.Count)
                            {
                                tagToSave = originalTags[changedTags[i].Index];
                            }
                        }

                        if (tagToSave is TagWrapper)
                            (tagToSave as TagWrapper).OriginalName = null;

                        name = GetName(tagToSave);
                        TagManager.TagsMap.Add(name.ToUpper(), ((tagToSave is TagWrapper) ? ((TagWrapper) tagToSave).TagObject : tagToSave));
                        
                        manager.Add(name, ((tagToSave is TagWrapper) ? ((TagWrapper)tagToSave).TagObject : tagToSave));
                    }
                    TagManager.AddTagsinTagsMap(manager.Tags);

                    TagPickerFeeder.Instance.UpdateTagsPickerFeeder(Manager);
                    manager.Save(IsDTE);

                    if (NeedToChange)
                    {
                        // originalNameMap is copied first because FindTags adds entries to it, and
                        // changing a Dictionary while enumerating it throws
                        // InvalidOperationException. Each new name is looked up in the manager and
                        // its nested tags are searched.
                        var oldManagerNames = new Dictionary<string, string>();
                        foreach (var map in originalNameMap)
                        {
                            oldManagerNames.Add(map.Key, map.Value);
                        }
                        foreach (var srcTags in oldManagerNames)
                        {
                            FindTags(originalNameMap, (manager.Get(srcTags.Value)), srcTags.Key,
                                srcTags.Value);
                        }
                        OnReplaceTags(originalNameMap);
                    }

                    // Raised even when the list is empty.
                    if ((dimensionChanged != null))
                    {
                        if(SaveMTVTagEvent != null)
                            SaveMTVTagEvent(dimensionChanged);
                    }
                }

                //set the IsNew flag of all modified tags
                for (var i = 0; i < changedTags.Count; i++)
                {
                    if (changedTags[i] != null && changedTags[i].Wrapper != null)
                        changedTags[i].Wrapper.IsNew = false;
                }
                // After a successful save: dirty flag cleared, then Saved with null arguments,
                // then FillViewEvent, then the static grid refreshes of the tags, OPC HDA and
                // driver views.
                IsDirty = false;

                if (Saved != null)
                    Saved(this, null);

                if (FillViewEvent != null)
                    FillViewEvent();

                TagsGrid.RefreshGrid();
                OPCHDAClientEditor.OPCHDAView.RefreshGrid();
                DriverEditor.DriverView.RefreshGrid();
            }
            catch (Exception)
            {
                isSaved = false;
                return;
            }
            finally
            {
                // Early returns inside the try, such as the SaveAs hand-off or a refused
                // replacement, also pass through here and release the mutex.
                if (mutex != null)
                {
                    mutex.ReleaseMutex();
                    mutex = null;
                }
            }
        }

        // find udt instances and declaration and types that use the udt
        private void FindTags(Dictionary<string, string> replaceTags, object Obj, Dictionary<string, string> tagsMap,
            string oldName, string newName)
        {
            // Obj must implement ITypeString. When its StringType is a key of tagsMap, a manager
            // is scanned for a direct child named newName whose parent's StringType is this
            // document's full name. The names are then prefixed with every ancestor except the
            // root: for root R > Line1 > Motor > Speed, the pair "Old" → "Speed" becomes
            // "Line1.Motor.Old" → "Line1.Motor.Speed".
            if (tagsMap.ContainsKey(((ITypeString) Obj).StringType))
            {
                if (Obj is TagManager)
                {
                    for (var i = 0; i < ((TagManager) Obj).Tags.Count; i++)
                    {
                        var tempTag = (((TagManager) Obj).Tags[i]) as ITypeString;
                        if ((tempTag.AtomicName.Equals(newName)) &&
                            ((tempTag.GetParent().StringType ==
                              (Paths.GetDocumentFullNameFromPath(Path, Editor.Path, Editor.Extention)))))
                        {
                            var oldNameConcat = oldName;
                            var newNameConcat = newName;
                            var pattern = tempTag.GetParent();
                            while (pattern.GetParent() != null)
                            {
                                oldNameConcat = string.Format("{0}.{1}", pattern.AtomicName, oldNameConcat);
                                newNameConcat = string.Format("{0}.{1}", pattern.AtomicName, newNameConcat);
                                pattern = pattern.GetParent();
                            }
                            // Add throws if the qualified old name is already present. The return
                            // stops scanning this manager at the first match, after that tag's own
                            // nested names have been added.
                            replaceTags.Add(oldNameConcat, newNameConcat);
                            FindTags(replaceTags, tempTag, oldNameConcat, newNameConcat);
                            return;
                        }
                        FindTags(replaceTags, tempTag, tagsMap, oldName, newName);
                    }
                }
                else if (Obj is AbstractVector)
                {
                    ((AbstractVector) Obj).Reset();
                    while (((AbstractVector) Obj).MoveNext())
                    {
                        var tempObj = ((AbstractVector) Obj).Current;
                        FindTags(replaceTags, tempObj, tagsMap, oldName, newName);
                    }
                }
            }
            else
            {
                // Objects whose type is not in tagsMap are still searched: vectors element by
                // element, with managers flattened through FlatTags, and managers through
                // FlatTags.
                if (Obj is AbstractVector)
                {
                    ((AbstractVector) Obj).Reset();
                    while (((AbstractVector) Obj).MoveNext())
                    {
                        var Element = ((AbstractVector) Obj).Current;
                        if (Element is TagManager)
                        {
                            IList<ITag> aux3 = ((TagManager) Element).FlatTags;
                            for (int i = 0; i < aux3.Count; i++)
                            {
                                ITag vTagE = aux3[i];
                                FindTags(replaceTags, vTagE, tagsMap, oldName, newName);
                            }
                        }
                        else
                        {
                            FindTags(replaceTags, Element, tagsMap, oldName, newName);
                        }
                    }
                }
                else if (Obj is TagManager)
                {
                    IList<ITag> aux2 = ((TagManager) Obj).FlatTags;
                    for (int i = 0; i < aux2.Count; i++)
                    {
                        object temp = aux2[i];
                        FindTags(replaceTags, temp, tagsMap, oldName, newName);
                    }
                }
            }
        }

        /// <summary>
        /// Replace Old/New for new/old values 
        /// </summary>
        private void FindTags(Dictionary<string, string> replaceTags, object Obj, string old, string New)
        {
            // For a tag, the part of its name after the first '/' has its first occurrence of New
            // swapped for old, and the pair (rebuilt old name → current name) is added unless that
            // key exists. For example "X/A.Speed.Min" with New "A.Speed" and old "A.Rpm" gives
            // "A.Rpm.Min" → "A.Speed.Min". The name must contain New, or Remove receives -1 and
            // throws.
            if (Obj is ITag)
            {
                var auxName = ((ITag) Obj).Name.ValueString;
                auxName = auxName.Substring(auxName.IndexOf('/') + 1);
                var index = auxName.IndexOf(New);
                auxName = auxName.Remove(index, New.Length);
                auxName = auxName.Insert(index, old);

                var auxOldName = ((ITag) Obj).Name.ValueString;
                auxOldName = auxOldName.Substring(auxOldName.IndexOf('/') + 1);

                if (!replaceTags.ContainsKey(auxName))
                {
                    replaceTags.Add(auxName, auxOldName);
                }
            }
            else
            {
                // Containers recurse the same way as in the other overload, without the tagsMap
                // filter.
                if (Obj is AbstractVector)
                {
                    ((AbstractVector) Obj).Reset();
                    while (((AbstractVector) Obj).MoveNext())
                    {
                        var tempObj = ((AbstractVector) Obj).Current;
                        if (tempObj is TagManager)
                        {
                            IList<ITag> aux3 = ((TagManager) tempObj).FlatTags;
                            for (int i = 0; i < aux3.Count; i++)
                            {
                                ITag vTagE = aux3[i];
                                FindTags(replaceTags, vTagE, old, New);

                            }
                        }
                        else
                        {
                            FindTags(replaceTags, tempObj, old, New);
                        }
                    }
                }
                else if (Obj is TagManager)
                {
                    IList<ITag> aux2 = ((TagManager) Obj).FlatTags;
                    for (int i = 0; i < aux2.Count; i++)
                    {
                        object temp = aux2[i];
                        FindTags(replaceTags, temp, old, New);
                    }
                }
            }
        }

        public void OnReplaceTags(Dictionary<string, string> tagsToReplace)
        {
            // Nothing happens when no handler is registered.
            if (ReplaceTagsEvent != null)
            {
                ReplaceTagsEvent(tagsToReplace);
            }
        }

        // returns the name of tag
        string GetName(object a)
        {
            object obj = null;
            string name = null;
            // A TagWrapper gives its Name. An Array gives the name of its first element. An
            // ITypeString gives AtomicName cut at the first '[' past position 0, so "Temp[3]"
            // becomes "Temp" while "[x]" stays whole. Anything else gives ToString.
            if (a is TagWrapper)
                return ((TagWrapper)a).Name;
            if (a is Array)
            {
                foreach (var o in (Array) a)
                {
                    obj = o;
                    break;
                }
            }
            else
                obj = a;
            if (obj is ITypeString)
            {
                name = ((ITypeString)obj).AtomicName;
                int index = name.IndexOf('[');
                if (index > 0)
                    name = name.Substring(0, index);
            }
            else
                name = obj.ToString();
            return name;
        }

        /// <summary>
        /// Every assignment reloads the document through Open unless _isRenaming is set, so the
        /// path assignments in the SaveAs methods also replace the manager.
        /// </summary>
        public override string Path
        {
            get { return base.Path; }
            set
            {
                base.Path = value;
                if (!_isRenaming)
                    Open(value);
            }
        }

        public override IDocument Open(string path)
        {
            IView view;
            // base.Path is set directly so the overridden setter does not call Open a second time.
            base.Path = path;
            base.HasFile = true;

            // If a view of the same path is open and this document is not dirty, the manager is
            // shared with that view's document, and that document is returned instead of this one.
            if ((base.Editor.Container != null) && (((view = base.Editor.Container.IsViewOpened(path)) != null)) && !IsDirty)
            {
                manager = ((TDocument)view.Document).Manager;
                return view.Document;
            }

            // The manager is fetched by name and created when none exists. HasFile ends false if
            // the file is missing or the manager had to be created.
            manager = TagManager.GetManager(this.GetDocumentName(), ((TEditor)Editor).IsDTE);
            if (!File.Exists(Path))
            {
                base.HasFile = false;
            }
            if (manager == null)
            {
                manager = TagManager.CreateManager(this.GetDocumentName(), ((TEditor)Editor).IsDTE);
                base.HasFile = false;
            }

            string name = this.GetDocumentName();
            // A document named SystemTags is made read-only, and its CurrentUser and
            // CurrentUserProfile tags are marked as viewer tags.
            if (name != null && name.Equals("SystemTags"))
            {
                var aux3 = manager.FlatTags;

                foreach (var vTag in aux3.Where(tag => tag.AtomicName.Equals("CurrentUser") || 
                tag.AtomicName.Equals("CurrentUserProfile")).ToList())
                {
                    vTag.IsViewerTag = true;
                }
                base.IsReadOnly = true;
            }
            IsDirty = false;
            return this;
        }

        /// <summary>
        /// Disposes the current manager and replaces it with a newly created one under the same
        /// name, marking the document as having no file.
        /// </summary>
        public void RefreshOnDocumentDeleted()
        {
            if (this.manager != null)
            {
                manager.Dispose();
            }
            manager = TagManager.CreateManager(this.GetDocumentName(), ((TEditor)Editor).IsDTE);
            base.HasFile = false;
        }

        /// <summary>
        /// For regular editors, the old manager is disposed only when it is no longer among
        /// TagManager.Managers; a DTE manager is never disposed here. GetManager's result is stored
        /// as is, without the CreateManager fallback that Open uses.
        /// </summary>
        public void ReloadManager()
        {
            if (manager != null)
            {
                if (!((TEditor)Editor).IsDTE && TagManager.Managers.Values.Contains(manager) == false)
                {
                    manager.Dispose();
                }

                manager = null;
            }
            this.manager = TagManager.GetManager(this.GetDocumentName(), ((TEditor)Editor).IsDTE);
        }

        /// <summary>
        /// Returns the item unchanged; this document offers no browsing.
        /// </summary>
        public override string BrowseItem(Window parent, string item)
        {
            return item;
        }

        /// <summary>
        /// Raised by Save after a successful write, with null event arguments.
        /// </summary>
        public override event EventHandler Saved;

        /// <summary>
        /// Ignored while LogicalCompiler.ValidatingApplication is true. Handlers are matched by
        /// Method only, not by target, so registering removes every handler of the same method,
        /// even one bound to another instance.
        /// </summary>
        public void RegisterFillViewEvent(FillView handler)
        {
            if (!LogicalCompiler.ValidatingApplication)
            {
                if (FillViewEvent != null)
                    UnregisterFillViewEvent(handler);
                FillViewEvent += handler;
            }
        }

        /// <summary>
        /// Removes every listener whose method equals handler.Method, whatever object it is bound
        /// to.
        /// </summary>
        public void UnregisterFillViewEvent(FillView handler)
        {
            if (FillViewEvent != null)
            {
                var oListeners = FillViewEvent.GetInvocationList();
                for (var j = 0; j < oListeners.Length; j++)
                {
                    var d = oListeners[j];
                    if (d.Method == handler.Method)
                        FillViewEvent -= (FillView) d;
                }
            }
        }

        /// <summary>
        /// Same replace-by-method rule as RegisterFillViewEvent, but without the validation guard.
        /// </summary>
        public virtual void RegisterCanReplaceTags(CanReplaceTagsHandler handler)
        {
            if (CanReplaceTags != null)
                UnregisterCanReplaceTags(handler);
            CanReplaceTags += handler;
        }

        public virtual void UnregisterCanReplaceTags(CanReplaceTagsHandler handler)
        {
            if (CanReplaceTags != null)
            {
                var oListeners = CanReplaceTags.GetInvocationList();
                for (var j = 0; j < oListeners.Length; j++)
                {
                    var d = oListeners[j];
                    if (d.Method == handler.Method)
                        CanReplaceTags -= (CanReplaceTagsHandler) d;
                }
            }
        }

        /// <summary>
        /// With several handlers, invoking the delegate returns only the last handler's result;
        /// with none, it returns false.
        /// </summary>
        public bool OnCanReplaceTags()
        {
            if (CanReplaceTags != null)
            {
                return CanReplaceTags();
            }
            return false;
        }

        /// <summary>
        /// Same replace-by-method rule as the other Register methods.
        /// </summary>
        public virtual void RegisterReplaceTagsEvent(ReplaceTagsHandler handler)
        {
            if (ReplaceTagsEvent != null)
            {
                UnregisterReplaceTagsEvent(handler);
            }
            ReplaceTagsEvent += handler;
        }

        public virtual void UnregisterReplaceTagsEvent(ReplaceTagsHandler handler)
        {
            if (ReplaceTagsEvent == null) return;
            var oListeners = ReplaceTagsEvent.GetInvocationList();
            for (var i = 0; i < oListeners.Length; i++)
            {
                var d = oListeners[i];
                if (d.Method == handler.Method)
                    ReplaceTagsEvent -= (ReplaceTagsHandler) d;
            }
        }

        /// <summary>
        /// Drops every FillViewEvent handler at once, whatever method it uses.
        /// </summary>
        public void zeraEventoFillView()
        {
            FillViewEvent = null;
        }

        /// <summary>
        /// Copies only the top-level tags of the manager into a new list, so changes to the
        /// returned list do not affect the manager.
        /// </summary>
        public override IList<object> getLogicalObjects()
        {
            var result = new List<object>();
            foreach (var item in manager.Tags)
            {
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// A TProperty is unwrapped to its TagObject first. An ITag, TagManager or AbstractVector
        /// gives its AtomicName, and anything else its ToString.
        /// </summary>
        public override string getLogicalObjectDescription(object logicalObject)
        {
            //Regras relacionadas com passar nome atraves da associação:
            object tagObject = null;
            if (logicalObject is TProperty)
            {
                tagObject = ((TProperty) logicalObject).TagObject;
            }
            else
            {
                tagObject = logicalObject;
            }
            
            if (tagObject is ITag)
                return ((ITag)tagObject).AtomicName;
            if (tagObject is TagManager)
                return ((TagManager)tagObject).AtomicName;
            if (tagObject is AbstractVector)
                return ((AbstractVector)tagObject).AtomicName;

            return tagObject.ToString();
        }

        /// <summary>
        /// A vector is shown through its getSample element. An ITag picks an icon by Type, with
        /// Tags.ico as the fallback; a TagManager gets Udt.ico, and anything else UDTs.ico.
        /// getLogicalObjectIconUri uses the same mapping.
        /// </summary>
        public override System.Windows.Media.Imaging.BitmapImage getLogicalObjectIcon(object oTag)
        {
            object a = null;
            if (!(oTag is Kernel.Tag.AbstractVector))
            {
                a = oTag;
            }
            else
            {
                a = ((Kernel.Tag.AbstractVector)oTag).getSample();
            }

            if (a is Kernel.Tag.ITag)
            {

                EnumTagType type = ((Kernel.Tag.ITag)a).Type;
                switch (type)
                {
                    case EnumTagType.Int:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Int.ico", "TagsEditor");
                    case EnumTagType.String:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/String.ico", "TagsEditor");
                    case EnumTagType.Float:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Float.ico", "TagsEditor");
                    case EnumTagType.Bool:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Boolean.png", "TagsEditor");
                    case EnumTagType.Date:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/DateTime.ico", "TagsEditor");
                    default:
                        return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Tags.ico", "TagsEditor");
                }
            }
            else if (a is Kernel.Tag.TagManager)
            {
                return WPFHelpers.Res.LoadBmpPackedImage("/Icons/Udt.ico", "TagsEditor");
            }
            return WPFHelpers.Res.LoadBmpPackedImage("/Icons/UDTs.ico", "TagsEditor");
        }

        /// <summary>
        /// Returns the URIs of the same images that getLogicalObjectIcon loads.
        /// </summary>
        public override System.Uri getLogicalObjectIconUri(object oTag)
        {
            object a = null;
            if (!(oTag is Kernel.Tag.AbstractVector))
            {
                a = oTag;
            }
            else
            {
                a = ((Kernel.Tag.AbstractVector)oTag).getSample();
            }

            if (a is Kernel.Tag.ITag)
            {

                EnumTagType type = ((Kernel.Tag.ITag)a).Type;
                switch (type)
                {
                    case EnumTagType.Int:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Int.ico", "TagsEditor");
                    case EnumTagType.String:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/String.ico", "TagsEditor");
                    case EnumTagType.Float:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Float.ico", "TagsEditor");
                    case EnumTagType.Bool:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Boolean.png", "TagsEditor");
                    case EnumTagType.Date:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/DateTime.ico", "TagsEditor");
                    default:
                        return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Tags.ico", "TagsEditor");
                }
            }
            else if (a is Kernel.Tag.TagManager)
            {
                return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/Udt.ico", "TagsEditor");
            }
            return WPFHelpers.Res.GetBmpPackedImageUri("/Icons/UDTs.ico", "TagsEditor");
        }

        /// <summary>
        /// Searches each top-level tag of the manager by its AtomicName, tagging every match with
        /// that tag's editor reference. The replace and newName arguments are not used here.
        /// </summary>
        public override List<MessageData> GetTagReferences(string searchEntry, 
            bool isCaseSensitive, 
            bool isMatchWholeWord, 
            bool replace, 
            string newName)
        {
            var result = new List<MessageData>();
            foreach (var tag in this.Manager.Tags)
            {
                SearchTags(searchEntry,
                    tag.AtomicName, 
                    result, 
                    tag.GetEditorReference(), 
                    isCaseSensitive, 
                    isMatchWholeWord);
            }
            return result;
        }

        /// <summary>
        /// Enumerates the tags under "@" + property and compares each TagFull with the search text.
        /// Both are upper-cased when the search is case-insensitive, and one leading '@' is
        /// stripped from each.
        /// </summary>
        public override void SearchTags(string searchEntry, 
            string property, 
            List<MessageData> list,
            EditorReference ed,
            bool isCaseSensitive,
            bool isMatchWholeWord,
            int line = -1, 
            int column = -1,
            int rowGroup = -1, 
            int tableLine = -1,
            int tableColumn = -1, 
            int Inline = -1,
            int TableCellInline = -1)
        {
            var tagEnum = new Kernel.Tag.TagEnumerator("@" + property, null);
            while (tagEnum.MoveNext())
            {
                var tagString = "";
                var entryString = "";

                if (isCaseSensitive == false)
                {
                    tagString = tagEnum.Current.TagFull.ToUpper();
                    entryString = searchEntry.ToUpper();
                }
                else
                {
                    tagString = tagEnum.Current.TagFull;
                    entryString = searchEntry;
                }
                if (tagString.StartsWith('@'.ToString()))
                    tagString = tagString.Substring(1);
                if (entryString.StartsWith('@'.ToString()))
                    entryString = entryString.Substring(1);

                // Whole-word mode needs an exact match; a raw entry of "*" matches every tag.
                if (isMatchWholeWord == true)
                {
                    if (tagString.Equals(entryString) || searchEntry == "*")
                    {
                        list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                    }
                    continue;
                }
                else
                {
                    // Otherwise the pattern decides. A second leading '@' means prefix match
                    // ("@@Pu" becomes "Pu"). "*x*" means contains x, after all '*' are removed.
                    // "*x" means ends with x; "x*" means starts with x; plain text means contains.
                    // "@*" reaches the "*x*" case as an empty string, which every tag contains.
                    if (entryString.StartsWith('@'.ToString()))
                    {
                        entryString = entryString.Substring(1);
                        if (tagString.StartsWith(entryString) || searchEntry == "@*")
                        {
                            list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                        }
                        continue;
                    }
                    else if (entryString.StartsWith("*") && entryString.EndsWith("*"))
                    {
                        entryString = entryString.Replace("*", "");
                        if (tagString.Contains(entryString))
                        {
                            list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                        }
                        continue;
                    }
                    else if (entryString.StartsWith("*"))
                    {
                        entryString = entryString.Substring(1);
                        if (tagString.EndsWith(entryString))
                        {
                            list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                        }
                        continue;
                    }
                    else if (entryString.EndsWith("*"))
                    {
                        entryString = entryString.Replace("*", "");
                        if (tagString.StartsWith(entryString))
                        {
                            list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                        }
                        continue;
                    }
                    else
                    {
                        if (tagString.Contains(entryString) || searchEntry == "*")
                        {
                            list.Add(CreateTagReference(tagEnum.Current.TagFull, ed));
                        }
                        continue;
                    }
                }

            }
            // The enumerator is disposed once the search has finished.
            tagEnum.Dispose();
            tagEnum = null;
        }

        /// <summary>
        /// Uses the manager name for both name arguments, together with the cached isDTE flag.
        /// </summary>
        public override EditorReference GetEditorReference()
        {
            return new TagEditorReference(manager.Name, manager.Name, isDTE);
        }

        /// <summary>
        /// Runs its cleanup only once. When disposing, it empties and drops the list and drops the
        /// manager reference without disposing the manager, unlike RefreshOnDocumentDeleted. The
        /// base class is disposed before the flag is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                if (list != null)
                {
                    for (var i = 0; i < list.Count; i++)
                    {
                        list[i] = null;
                    }
                    list.Clear();

                    list = null;
                }

                manager = null;
            }
            base.Dispose(disposing);
            disposed = true;
        }
    }
}
