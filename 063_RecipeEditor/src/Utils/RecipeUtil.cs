/*
 * Finds recipe documents by name and loads, saves, creates, deletes or edits their tag lists, all
 * through static methods. Almost every entry point first calls GetRecipeDocument, which searches
 * the names listed by the shared _recEditor and builds a new document object for the first match.
 * Documents with TypeIndex 0 are loaded or saved directly on the calling thread. Other documents
 * go through LoadSaveSmart. The void Load and Save overloads start it on a new STA thread and
 * return at once, while the bool-returning variants run it through Mock.CurrentDispatcher.Invoke
 * and return its result. Tag edits change RecipeItems and then call doc.Save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;

using Editors;

using Kernel;
using Kernel.Engine;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;

using WPFHelpers.MockHelper;

namespace RecipeEditor.Utils
{
    public class RecipeUtil
    {
        #region Members 
        /// <summary>
        /// Static engine reference shared by every caller in the process, read and written only
        /// through RecipeEngine.
        /// </summary>
        private static IEngine _engine;
        #endregion

        #region Public Properties 
        public static IEngine RecipeEngine
        {
            get { return _engine; }
            set { _engine = value; }
        }
        #endregion

        #region Save methods
        /// <summary>
        /// Saves a recipe without reporting a result. A lookup miss or a missing .rcp file is
        /// logged as an error. TypeIndex 0 saves on the caller's thread; other types are handed to
        /// a worker thread, and this method returns before that save finishes.
        /// </summary>
        public static void Save(string recipe)
        {
            RecipeDocument doc = GetRecipeDocument(recipe);

            if (doc == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                return;
            }

            // The existence check joins Folder, Name and ".rcp" with plain concatenation, and
            // Path.Combine with one argument returns that string unchanged, so Folder is expected
            // to end with a separator already.
            if (File.Exists(Path.Combine(doc.Folder + doc.Name + ".rcp")))
            {
                if (doc.TypeIndex == 0)
                {
                    doc.SaveRecipe();
                    doc = null;
                    return;
                }
                else
                {
                    // The apartment state must be set before Start, because it cannot be changed
                    // once the thread runs. The caller's UI culture is copied so that localized
                    // text produced on the worker matches the caller's language.
                    Thread t = new Thread(LoadSaveSmart);
                    t.SetApartmentState(ApartmentState.STA);
                    t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                    // LoadSaveSmart(object) reads slot 0 as the document and slot 1 as the
                    // direction flag; true selects a save.
                    object[] parameters = { doc, true };
                    t.Start(parameters);
                    return;
                }
            }

            RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
        }

        /// <summary>
        /// Same as Save(recipe), but writes to the given path. The existence check still looks at
        /// the document's own .rcp file, not at path. For the worker thread, path travels as a
        /// third array slot, which makes LoadSaveSmart(object) put it into RecipePath.
        /// </summary>
        public static void Save(string recipe, string path)
        {
            RecipeDocument doc = GetRecipeDocument(recipe);

            // check if file exists
            if (doc == null || !File.Exists(Path.Combine(doc.Folder + doc.Name + ".rcp")))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                return;
            }

            if (doc.TypeIndex == 0)
            {
                doc.SaveRecipe(path);
                doc = null;
                return;
            }
            else
            {
                Thread t = new Thread(LoadSaveSmart);
                t.SetApartmentState(ApartmentState.STA);
                t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                object[] parameters = { doc, true, path };
                t.Start(parameters);
            }
        }

        /// <summary>
        /// Blocking save that returns whether it succeeded. TypeIndex 0 returns
        /// doc.SaveResult.Value after SaveRecipe. Other types run LoadSaveSmart through the
        /// dispatcher. A lookup miss, a missing .rcp file or any exception, which is logged, all
        /// yield false.
        /// </summary>
        public static bool SaveAndWait(string recipe)
        {
            bool ret = false;
            try
            {
                // Get recipe document
                RecipeDocument doc = GetRecipeDocument(recipe);

                if (doc != null)
                {
                    // check if file exists
                    if (!File.Exists(Path.Combine(doc.Folder + doc.Name + ".rcp")))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                        return ret;
                    }

                    if (doc.TypeIndex == 0)
                    {
                        doc.SaveRecipe();
                        ret = doc.SaveResult.Value;

                        // clear doc
                        doc = null;

                        return ret;
                    }
                    else
                    {
                        ret = false;
                        // ret is captured by the lambda and written through ref inside
                        // LoadSaveSmart, so whatever ret holds when Invoke returns is the value
                        // this method returns.
                        Mock.CurrentDispatcher.Invoke(() =>
                        {
                            LoadSaveSmart(doc, true, ref ret);
                        });
                        
                        return ret;
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Blocking save to a given path. Unlike SaveAndWait(recipe), a lookup miss or a missing
        /// .rcp file is logged with RecipeUtil_EmptyRpfPathError under the Framework source and
        /// returns false.
        /// </summary>
        public static bool SaveAndWait(string recipe, string path)
        {
            bool ret = false;
            try
            {
                // Get recipe document
                RecipeDocument doc = GetRecipeDocument(recipe);

                if (doc != null)
                {
                    // check if file exists
                    if (!File.Exists(Path.Combine(doc.Folder + doc.Name + ".rcp")))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, StringTable.RecipeUtil_EmptyRpfPathError);
                        ret = false;
                        return ret;
                    }

                    if (doc.TypeIndex == 0)
                    {
                        doc.SaveRecipe(path);
                        ret = doc.SaveResult.Value;

                        return ret;
                    }
                    else
                    {
                        ret = false;
                        // The ref overload of LoadSaveSmart takes no path, so the target is passed
                        // by overwriting RecipePath on this call's own document object.
                        doc.RecipePath = path;
                        Mock.CurrentDispatcher.Invoke(() =>
                        {
                            LoadSaveSmart(doc, true, ref ret);
                        });

                        return ret;
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, StringTable.RecipeUtil_EmptyRpfPathError);
                    ret = false;
                    return ret;
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
                ret = false;
            }
            return ret;
        }
        #endregion

        #region Load methods
        /// <summary>
        /// Loads a recipe without reporting a result, mirroring Save(recipe): TypeIndex 0 loads in
        /// place and other types load on a new STA worker thread. The file check concatenates
        /// Folder, Name and ".rcp" directly.
        /// </summary>
        public static void Load(string recipe)
        {
            RecipeDocument doc = GetRecipeDocument(recipe);

            if (doc == null)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                return;
            }

            if (File.Exists(doc.Folder + doc.Name + ".rcp"))
            {
                if (doc.TypeIndex == 0)
                {
                    doc.LoadRecipe();
                    doc = null;
                }
                else
                {
                    Thread t = new Thread(LoadSaveSmart);
                    t.SetApartmentState(ApartmentState.STA);
                    t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                    // false in slot 1 makes LoadSaveSmart load rather than save.
                    object[] parameters = { doc, false };
                    t.Start(parameters);
                }
            }
            else
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
            }
        }


        /// <summary>
        /// Load from a given path. TypeIndex 0 passes path to LoadRecipe. Otherwise path goes in
        /// the third slot so the worker sets RecipePath before loading.
        /// </summary>
        public static void Load(string recipe, string path)
        {
            RecipeDocument doc = GetRecipeDocument(recipe);

            if (doc == null || !File.Exists(doc.Folder + doc.Name + ".rcp"))
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                return;
            }

            if (doc.TypeIndex == 0)
            {
                doc.LoadRecipe(path);
                doc = null;
            }
            else
            {
                Thread t = new Thread(LoadSaveSmart);
                t.SetApartmentState(ApartmentState.STA);
                t.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;

                object[] parameters = { doc, false, path };
                t.Start(parameters);
            }
        }

        /// <summary>
        /// Blocking load that returns doc.LoadResult.Value for TypeIndex 0, or the smart load's
        /// result through the dispatcher. A lookup miss, a missing .rcp file or a logged exception
        /// give false.
        /// </summary>
        public static bool LoadSync(string recipe)
        {
            bool ret = false;
            try
            {
                // Obtém o documento da receita
                RecipeDocument doc = GetRecipeDocument(recipe);

                if (doc != null)
                {
                    if (!File.Exists(doc.Folder + doc.Name + ".rcp"))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                        return ret;
                    }

                    if (doc.TypeIndex == 0)
                    {
                        doc.LoadRecipe();
                        ret = doc.LoadResult.Value;
                        doc = null;

                        return ret;
                    }
                    else
                    {
                        ret = false;
                        Mock.CurrentDispatcher.Invoke(() =>
                        {
                            LoadSaveSmart(doc, false, ref ret);
                        });

                        return ret;
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Blocking load from an explicit path. The default type passes path to LoadRecipe; the
        /// smart type receives it through RecipePath, because the ref overload has no path
        /// parameter.
        /// </summary>
        public static bool LoadExSync(string recipe, string path)
        {
            bool ret = false;
            try
            {
                // Obtém o documento da receita
                RecipeDocument doc = GetRecipeDocument(recipe);

                if (doc != null)
                {
                    // Check if file exists
                    if (!File.Exists(doc.Folder + doc.Name + ".rcp"))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                        return ret;
                    }

                    if (doc.TypeIndex == 0)
                    {
                        doc.LoadRecipe(path);
                        ret = doc.LoadResult.Value;

                        return ret;
                    }
                    else
                    {
                        ret = false;
                        doc.RecipePath = path;
                        Mock.CurrentDispatcher.Invoke(() =>
                        {
                            LoadSaveSmart(doc, false, ref ret);
                        });

                        return ret;
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Labels_Status, StringTable.RecipeDocument_ErrorFileNotFound);
                }
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
                ret = false;
            }
            return ret;
        }
        #endregion

        #region Métodos Privados
        /// <summary>
        /// Worker-thread entry point; it takes object so it can serve as the thread's start
        /// delegate. The casts run before the try block, so the array must hold a RecipeDocument at
        /// 0, a bool at 1 and, when present, a string at 2. Exceptions from the operation are
        /// logged here, since nothing above this method on the worker thread would catch them.
        /// </summary>
        public static void LoadSaveSmart(object parameters)
        {
            object[] args = (object[])parameters;
            RecipeDocument doc = (RecipeDocument)args[0];
            bool isSave = (bool)args[1];

            string path = "";
            // Only the three-slot arrays built by the path overloads of Load and Save reach this
            // branch.
            if (args.Length == 3)
            {
                path = (string)args[2];
                // The given path stands in for the recipe path; the document is the one the
                // lookup made for this call, so the change is not kept.
                doc.RecipePath = path;
            }

            // ok only serves as the ref target the other overload needs; the threads that start
            // here have no way to pass it back.
            bool ok = false;

            try
            {
                LoadSaveSmart(doc, isSave, ref ok);
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
            }
        }

        /// <summary>
        /// Runs the document's smart load or save on the calling thread. It then copies
        /// SaveResult.Value or LoadResult.Value into ret, depending on isSave, so callers read the
        /// result through the ref argument.
        /// </summary>
        public static void LoadSaveSmart(RecipeDocument doc, bool isSave, ref bool ret)
        {
            doc.LoadSaveSmart(isSave);

            if (isSave)
                ret = doc.SaveResult.Value;
            else
                ret = doc.LoadResult.Value;
        }

        /// <summary>
        /// Loads every .rcp file in the "Aplicativos" folder under Paths.RecipePath. If the folder
        /// is missing, it returns without logging.
        /// </summary>
        public static void LoadRecipeApplications()
        {
            string appsPath = Path.Combine(Paths.RecipePath, "Aplicativos");

            if (Paths.DirectoryExists(appsPath) == false)
                return;

            string[] lstapps = Paths.GetFiles(appsPath, "*.rcp");
            new RecipeEditor();
            RecipeDocument doc = new RecipeDocument();

            for (int i = 0; i < lstapps.Length; i++)
            {
                string recipeName = lstapps[i];

                // Open is called on the instance left over from the previous pass, and its result
                // replaces doc.
                doc = (doc.Open(recipeName) as RecipeDocument);

                // When Open fails, doc is replaced with a new instance so the next file still has
                // an object to call Open on; the failed file is skipped silently.
                if (doc == null)
                {
                    doc = new RecipeDocument();
                    continue;
                }

                doc.LoadRecipe();
            }
        }

        /// <summary>
        /// Accepts only non-blank relative names without "..", where every non-empty segment
        /// between / or \ passes the reserved-word check. Examples: "Line1/Mix" checks "Line1" and
        /// "Mix"; "a//b" skips the empty middle segment; "C:\x" fails as rooted; "a..b" fails on
        /// the substring test even though it is not a parent reference.
        /// </summary>
        public static bool CheckPathName(string docName)
        {
            if (string.IsNullOrWhiteSpace(docName))
                return false;

            if (Path.IsPathRooted(docName))
            {
                return false;
            }
            else if (docName.Contains(".."))
            {
                return false;
            }

            string[] list = docName.Split(new char[] { '/', '\\' });

            for (int i = 0; i < list.Length; i++)
            {
                string name = list[i];

                if (string.IsNullOrEmpty(name))
                    continue;

                if (!IsValidName(name))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Builds a new ReservedWords on each call and returns its IsValid verdict for this single
        /// segment.
        /// </summary>
        private static bool IsValidName(string name)
        {
            return new ReservedWords().IsValid(name, true);
        }

        #endregion

        #region Recipe methods
        /// <param name="rpfPath">Caminho do arquivo de bancada (.rpf). É recomendável que este caminho seja absoluto ou relativo à pasta de bancadas!</param>
        public static bool CreateRecipe(string recipeName, string rpfPath, RecipeSaveMode saveMode, string[] tags, bool relativeRpfPath = false)
        {
            // Creates or overwrites a recipe document and returns true once SaveAs completes
            // without throwing. If a document with this name already exists, that document is
            // reused; otherwise a new one is made. Any exception, such as a null rpfPath reaching
            // EndsWith, is logged and gives false.
            bool ret = false;
            try
            {
                if (!string.IsNullOrEmpty(recipeName))
                {
                    // Check if this is a valid filename or path
                    if (CheckPathName(recipeName) == false)
                    {
                        string msg = string.Format(StringTable.CreateRecipe_Error_InvalidDocName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);

                        return ret;
                    }

                    RecipeEditor reditor = new RecipeEditor();

                    RecipeDocument newdoc = GetRecipeDocument(recipeName);

                    // check if new doc not exits
                    if (newdoc == null)
                    {
                        // Cria novo documento
                        newdoc = new RecipeDocument();
                    }

                    newdoc.IsRelativePath = relativeRpfPath;
                    newdoc.Editor = reditor;
                    // The full relative name, folders included, is placed under Paths.RecipePath
                    // here, which is why SaveAs later needs only the file name.
                    newdoc.Path = Path.Combine(Paths.RecipePath, recipeName);

                    // Exactly one of these two blocks runs. Mode 0 ensures a .rpf ending and every
                    // other mode ensures .xml; both checks ignore case. Example: "bench1" becomes
                    // "bench1.rpf" in mode 0 and "bench1.xml" otherwise, "BENCH1.RPF" stays as it
                    // is in mode 0, and "a.rpf" becomes "a.rpf.xml" in a non-zero mode.
                    if (saveMode == 0)
                    {
                        // Add rpf extension if it does not exists
                        if (!rpfPath.EndsWith(".rpf", StringComparison.CurrentCultureIgnoreCase))
                            rpfPath += ".rpf";
                    }

                    if (saveMode != 0)
                    {
                        // Save mode smart
                        if (!rpfPath.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                            rpfPath += ".xml";
                    }

                    // Set the XML Save recipe path
                    if (newdoc.IsRelativePath)
                    {
                        // For relative paths, the name is first rooted under Paths.RecipePath and
                        // then converted with Paths.GetPathRelativeFromProjectPath against the
                        // document's Folder; that converted value is what gets stored.
                        rpfPath = Path.Combine(Paths.RecipePath, rpfPath);
                        newdoc.RecipePath = Paths.GetPathRelativeFromProjectPath(rpfPath, newdoc.IsRelativePath, newdoc.Folder);
                    }
                    else
                        newdoc.RecipePath = rpfPath;

                    // Set the XML Save mode
                    newdoc.SaveMode = saveMode;

                    // With null or empty tags, the existing items are kept as they are. Otherwise
                    // only names that resolve to a real, non-dummy runtime tag are added, so the
                    // list can end up empty. Repeated names are not filtered here, and each
                    // occurrence adds an item.
                    if (tags != null && tags.Length != 0)
                    {
                        // Limpa todos itens para incluir somente os especificados e que realmente existam
                        newdoc.RecipeItems.Clear();

                        // Set all input RCP tags
                        foreach (String id in tags)
                        {
                            // If this input tag is NOT in the table?
                            ITag tag = TagManager.GetRuntimeTagFromTagName(id) as ITag;
                            if (tag == null || TagManager.IsDummyTag(tag))
                            {
                                string msg = string.Format(StringTable.SVRecipe_AppendTags_InvalidTag, "SVRecipe.CreateRecipe", id, recipeName);
                                RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Framework, msg);
                                continue;
                            }

                            RcpItem xitm = new RcpItem(id);

                            // add tag
                            newdoc.RecipeItems.Add(xitm);
                        }
                    }

                    // Overwriting is allowed; an existing .rcp file at the target only raises a
                    // warning.
                    if (File.Exists(Path.Combine(Paths.RecipePath, recipeName) + ".rcp"))
                    {
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Framework, StringTable.CreateRecipe_Warning_OverwritingFile);
                    }

                    // Only the last path segment is passed on, for example "Line1/Mix" becomes
                    // "Mix"; the folder part is already in newdoc.Path.
                    recipeName = Path.GetFileName(recipeName);
                    newdoc.SaveAs(recipeName);

                    ret = true; // success
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, StringTable.CreateRecipe_Error_EmptyDocName);
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format(StringTable.SVRecipe_Exception, "SVRecipe.CreateRecipe", ex.Message); 
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                ret = false;
            }            
            return ret;
        }

        /// <summary>
        /// Deletes the document file and the data file named by RecipePath. It returns true even
        /// when neither file existed; only an empty name, a lookup miss or an exception give false.
        /// </summary>
        public static bool RemoveRecipe(string recipeName)
        {
            bool ret = false;
            try
            {
                if (!string.IsNullOrEmpty(recipeName))
                {
                    RecipeDocument doc = GetRecipeDocument(recipeName);
                    if (doc != null)
                    {
                        string path = "";
                        if (string.IsNullOrEmpty(doc.RecipePath) == false)
                        {
                            path = doc.RecipePath;
                        }

                        if (File.Exists(doc.Path))
                        {
                            File.Delete(doc.Path);                            
                        }

                        // For relative documents, the raw RecipePath is replaced by the absolute
                        // path that Paths.GetPathAbsolutFromProjectPath builds from it and the
                        // document's Folder.
                        if (doc.IsRelativePath)
                            path = Paths.GetPathAbsolutFromProjectPath(doc.RecipePath, doc.Folder);

                        // With an empty RecipePath on a non-relative document, path stays "" and
                        // File.Exists returns false, so nothing more is deleted.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                    }
                    else
                    {
                        string msg = string.Format(StringTable.RemoveRecipe_Error_DocNotFound, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                        return false;
                    }
                }
                else
                {
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, StringTable.RemoveRecipe_Error_EmptyDocName);
                    return false;
                }

                ret = true;
            }
            catch (Exception ex)
            {
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, ex);
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Returns the tag names of the recipe's items in document order. Errors are logged and
        /// give an empty list rather than null.
        /// </summary>
        public static List<string> GetRecipeTags(string recipeName)
        {
            List<string> lst = new List<string>();
            if (string.IsNullOrEmpty(recipeName))
            {
                string msg = string.Format(StringTable.SVRecipe_Error_EmptyDocName, "SVRecipe.GetRecipeTags");
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return lst;
            }

            RecipeDocument doc = GetRecipeDocument(recipeName);
            if (doc == null)
            {
                string msg = string.Format(StringTable.SVRecipe_Error_DocNotFound, "SVRecipe.GetRecipeTags", recipeName);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return lst;
            }

            // Items with an empty TagName are skipped and not reported as tags.
            foreach (RcpItem item in doc.RecipeItems)
            {
                // Spare item testing
                if (!string.IsNullOrEmpty(item.TagName))
                {
                    lst.Add(item.TagName);
                }
            }

            return lst;
        }

        /// <summary>
        /// Single-tag convenience overload that wraps the name in a one-element list.
        /// </summary>
        public static void AppendTagsToRecipe(string recipeName, string tagName)
        {
            AppendTagsToRecipe(recipeName, new List<string> { tagName });
        }

        /// <summary>
        /// Adds each valid tag that is not yet in the recipe, comparing names case-insensitively
        /// through ToUpper. Invalid or dummy tags are logged as warnings and skipped. The document
        /// is saved only when tagNames is non-empty; a null or empty list changes nothing and
        /// writes nothing.
        /// </summary>
        public static void AppendTagsToRecipe(string recipeName, List<string> tagNames)
        {
            if (string.IsNullOrEmpty(recipeName))
            {
                string msg = string.Format(StringTable.SVRecipe_Error_EmptyDocName, "SVRecipe.AppendTagsToRecipe");
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            RecipeDocument doc = GetRecipeDocument(recipeName);
            if (doc == null)
            {
                string msg = string.Format(StringTable.SVRecipe_Error_DocNotFound, "SVRecipe.AppendTagsToRecipe", recipeName);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            if (tagNames != null && tagNames.Count > 0)
            {
                foreach (string tagName in tagNames)
                {
                    ITag tag = TagManager.GetRuntimeTagFromTagName(tagName) as ITag;
                    if (tag == null || TagManager.IsDummyTag(tag))
                    {
                        string msg = string.Format(StringTable.SVRecipe_AppendTags_InvalidTag, "SVRecipe.AppendTagsToRecipe", tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Framework, msg);

                        // Append next tag
                        continue;
                    }
                    else if (doc.RecipeItems.Any(r => r.TagName.ToUpper() == tagName.ToUpper()) == false)
                    {
                        // item is new, append to file
                        RcpItem tagItem = new RcpItem(tagName);

                        // if ok, then append tag into recipe document
                        int lastIndex = doc.RecipeItems.Count;

                        // A trailing item with an empty TagName is kept last: new tags go just
                        // before it. Example: items [A, B, ""] plus C gives [A, B, C, ""]; items
                        // [A, B] plus C gives [A, B, C].
                        if (lastIndex > 0)
                        {
                            if (String.IsNullOrEmpty(doc.RecipeItems[doc.RecipeItems.Count - 1].TagName))
                            {
                                doc.RecipeItems.Insert(lastIndex - 1, tagItem);
                            }
                            else
                            {
                                doc.RecipeItems.Add(tagItem);
                            }
                        }
                        else
                        {
                            doc.RecipeItems.Add(tagItem);
                        }

                        string msgDebug = string.Format(StringTable.AppendTagsFromRecipe_DebugLog, tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Framework, msgDebug);
                    }
                    else if (doc.RecipeItems.Any(r => r.TagName.ToUpper() == tagName.ToUpper()) == true)
                    {
                        // item was included, skip it!
                        string msgDebug = string.Format(StringTable.AppendTagsFromRecipe_AddAlreadyIncludedTag, tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Framework, msgDebug);
                    }
                }

                // One save after the whole loop, so all accepted tags are written together, even
                // if none was actually added.
                doc.Save();
            }
        }

        /// <summary>
        /// Single-tag convenience overload for removal.
        /// </summary>
        public static void RemoveTagsFromRecipe(string recipeName, string tagName)
        {
            RemoveTagsFromRecipe(recipeName, new List<string>() { tagName } );
        }

        /// <summary>
        /// Removes, for each non-empty name, the first item whose TagName matches it
        /// case-insensitively. Later duplicates of the same name stay. Names not found are logged
        /// as warnings. The document is saved even if nothing was removed, and tagNames must not be
        /// null.
        /// </summary>
        public static void RemoveTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            if (string.IsNullOrEmpty(recipeName))
            {
                string msg = string.Format(StringTable.SVRecipe_Error_EmptyDocName, "SVRecipe.RemoveTagsFromRecipe");
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            RecipeDocument doc = GetRecipeDocument(recipeName);
            if (doc == null)
            {
                string msg = string.Format(StringTable.SVRecipe_Error_DocNotFound, "SVRecipe.RemoveTagsFromRecipe", recipeName);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            foreach(string tagName in tagNames)
            { 
                if (!string.IsNullOrEmpty(tagName))
                {
                    // pega o item da receita que possui o tagName desejado
                    RcpItem tag = doc.RecipeItems.FirstOrDefault(r => r.TagName.ToUpper().Equals(tagName.ToUpper()));
                    if (tag != null)
                    {
                        doc.RecipeItems.Remove(tag);
                        string msg = string.Format(StringTable.RemoveTagsFromRecipe_DebugLog, tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Framework, msg);
                    }
                    else
                    {
                        // se tag não existir, envia a mensagem de erro.
                        string msg = string.Format(StringTable.RemoveTagsFromRecipe_Error_TagNotFound, tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Warning, RuntimeSource.Framework, msg);
                    }
                }
            }

            doc.Save();
        }

        /// <summary>
        /// Replaces the whole item list with the given names, in order. Empty names are skipped,
        /// and a name already added, compared case-insensitively, is skipped too. Example: ["A",
        /// "a", "", "B"] gives items A and B. Unlike the append path, names are not checked against
        /// the tag manager.
        /// </summary>
        public static void ReplaceTagsFromRecipe(string recipeName, List<string> tagNames)
        {
            if (string.IsNullOrEmpty(recipeName))
            {
                string msg = string.Format(StringTable.SVRecipe_Error_EmptyDocName, "SVRecipe.ReplaceTagsFromRecipe");
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            RecipeDocument doc = GetRecipeDocument(recipeName);
            if (doc == null)
            {
                string msg = string.Format(StringTable.SVRecipe_Error_DocNotFound, "SVRecipe.ReplaceTagsFromRecipe", recipeName);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                return;
            }

            // Clearing first means the FirstOrDefault test below only sees items added in this
            // loop, which is what removes duplicates.
            doc.RecipeItems.Clear();
            string msgDebug = string.Format(StringTable.ReplaceTagsFromRecipe_DebugLog, recipeName);
            RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Framework, msgDebug);
            // adiciona tags selecionadas.
            foreach (string tagName in tagNames)
            {
                if (!string.IsNullOrEmpty(tagName))
                {
                    // pega o item da receita que possui o tagName desejado
                    RcpItem tag = doc.RecipeItems.FirstOrDefault(r => r.TagName.ToUpper().Equals(tagName.ToUpper()));
                    if (tag == null)
                    {
                        // cria e adiciona um novo item a receita
                        RcpItem newTag = new RcpItem(tagName);
                        doc.RecipeItems.Add(newTag);
                        msgDebug = string.Format(StringTable.ReplaceTagsFromRecipe_DebugLog1, tagName, recipeName);
                        RuntimeLogger.Log(LogLevel.MessageSeverity.Debug, RuntimeSource.Framework, msgDebug);
                    }
                }
            }

            doc.Save();
        }

        /// <summary>
        /// Lists recipe documents under the given subfolder of Paths.RecipePath, letting the shared
        /// editor fill the list.
        /// </summary>
        public static List<string> GetRecipeNames(string folderName)
        {
            List<string> lst = new List<string>();

            // Get recipe path
            string path = Path.Combine(Paths.RecipePath, folderName);

            _recEditor.GetDocuments(path, lst);

            return lst;
        }

        /// <summary>
        /// Each read asks the shared editor again, so the list reflects documents present at that
        /// moment.
        /// </summary>
        public static IList<string> RecipeDocs
        {
            get
            {
                return _recEditor.GetAllDocuments();
            }
        }
        #endregion

        #region Métodos privados
        /// <summary>
        /// A single editor created once for the type and used by every lookup and listing in this
        /// class.
        /// </summary>
        private static readonly RecipeEditor _recEditor = new RecipeEditor();
        /// <summary>
        /// Returns a new document object for the first listed name that matches, or null. Because
        /// every call builds a fresh object, changes made to it persist only if that object is
        /// saved.
        /// </summary>
        public static RecipeDocument GetRecipeDocument(string RecipeFile)
        {
            if (!string.IsNullOrEmpty(RecipeFile))
            {                
                // Remove extension if any
                RecipeFile = RecipeFile.Split('.')[0];

                using (IEnumerator<string> enumerator = RecipeDocs.GetEnumerator())
                {                        
                    while (enumerator.MoveNext())
                    {
                        #region Obtem o nome dos docs
                        string retorno = enumerator.Current;

                        string docName = retorno.Replace("\\", "/");

                        // Checks if document name contains path info
                        if (docName.Contains("/"))
                            docName = docName.Split(new char[] { '/' })[docName.Split(new char[] { '/' }).Length - 1];
                        #endregion

                        #region Matching this document
                        // The bare-name test runs before the full-path test, so a request for
                        // "Mix" returns whichever listed "…/Mix" comes first. A request for
                        // "B/Mix" fails the bare-name test for every entry and matches "B/Mix"
                        // only through the full-path test below.
                        if (docName.Equals(RecipeFile, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // If the created object is not a RecipeDocument, the as cast makes the
                            // method return null, even though a name matched.
                            object docFile = _recEditor.CreateDocument(retorno);

                            // Returns this document
                            return (docFile as RecipeDocument);
                        }

                        if (retorno.Replace("\\", "/").Equals(RecipeFile.Replace("\\", "/"), StringComparison.CurrentCultureIgnoreCase))
                        {
                            object docFile = _recEditor.CreateDocument(retorno);

                            // Returns this document
                            return (docFile as RecipeDocument);
                        }
                        #endregion
                    }
                }
            }

            // document not found
            return null;
        }

        /// <summary>
        /// Returns a fixed six-entry list, where position carries the meaning: RecipePath,
        /// IsRelativePath, "Default" or "Smart", the SaveMode text (empty for Smart), TriggerSave
        /// and TriggerLoad. Any error gives an empty list, so callers should check Count before
        /// indexing.
        /// </summary>
        public static List<string> GetRecipeHeader(string recipeName)
        {
            try
            {
                if(string.IsNullOrEmpty(recipeName))
                {
                    string msg = string.Format(StringTable.SVRecipe_Error_EmptyDocName, "SVRecipe.GetRecipeHeader");
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                    return new List<string>();
                }

                RecipeDocument doc = GetRecipeDocument(recipeName);
                if(doc == null)
                {
                    string msg = string.Format(StringTable.SVRecipe_Error_DocNotFound, "SVRecipe.GetRecipeHeader", recipeName);
                    RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
                    return new List<string>();
                }

                List<string> lst = new List<string>();
                lst.Add(doc.RecipePath);
                lst.Add(doc.IsRelativePath.ToString());

                if(doc.TypeIndex == 0)
                {
                    lst.Add("Default");
                    lst.Add(doc.SaveMode.ToString());
                }
                else
                {
                    lst.Add("Smart");
                    lst.Add("");
                }

                lst.Add(doc.TriggerSave.ToString());
                lst.Add(doc.TriggerLoad.ToString());

                return lst;
            }
            catch(Exception ex)
            {
                string msg = string.Format(StringTable.SVRecipe_Exception, "SVRecipe.GetRecipeHeader", ex.Message);
                RuntimeLogger.Log(LogLevel.MessageSeverity.Error, RuntimeSource.Framework, msg);
            }
            
            return new List<string>();
        }
        
        /// <summary>
        /// Collects the data files of all recipe documents that exist on disk, using a new editor
        /// that loads every document. Relative RecipePath values are joined to Paths.RecipePath.
        /// Documents that are not RecipeDocument, and files that do not exist, are left out.
        /// </summary>
        public static List<string> GetRecipesFilesToSync()
        {
            List<string> result = new List<string>();

            RecipeEditor recEditor = new RecipeEditor();
            IList<IDocument> docs = recEditor.LoadAllDocuments();
            foreach (IDocument doc in docs)
            {
                RecipeDocument recipeDoc = doc as RecipeDocument;

                if (recipeDoc != null)
                {
                    string rpFile = recipeDoc.IsRelativePath ? Path.Combine(Paths.RecipePath, recipeDoc.RecipePath) : recipeDoc.RecipePath;
                    if (File.Exists(rpFile))
                    {
                        result.Add(rpFile);
                    }
                }
            }

            return result;
        }

        #endregion
    }
}
