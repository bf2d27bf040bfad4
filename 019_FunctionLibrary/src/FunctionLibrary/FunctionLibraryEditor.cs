/*
 * Defines the editor for function library documents. It supplies the document and view factories,
 * the icons, the display name, the resource folder and the flb extension, and it places these
 * documents in the logical tree. CreateDocument gives each new document a free numbered file name.
 * UpgradeVersion recompiles libraries that have no source code when migrating from a version older
 * than 0.15. LoadAllFunctions maps each library without errors to its function names.
 */
using Editors;
using Kernel.Messages;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Linq;
using System;
using static FunctionLibrary.FunctionLibraryManager;
using WPFHelpers;
using ConfigSuite.Internationalization;
using Kernel.Tag;
using Kernel.Helpers;

namespace FunctionLibrary
{
    /// <summary>
    /// FunctionLibraryEditor class content all logic of the document in domain function
    /// </summary>
    public class FunctionLibraryEditor : AbstractEditor
    {
        /// <summary>
        /// Holds a manager instance for this editor; no member here reads or assigns it.
        /// </summary>
        private FunctionLibraryManager functionLibraryManager;

        public FunctionLibraryEditor() : base(new FunctionLibraryDocumentFactory(), new FunctionLibraryEditors.FunctionLibraryViewFactory())
        {
        }

        public override BitmapImage DocumentIcon
        {
            get
            {
                // Icons are looked up inside the DocDirectory folder, so renaming that folder
                // changes where both icons and both icon URIs are resolved.
                return Res.LoadBmpPackedImage(@"\FLib.ico", this.DocDirectory);
            }
        }

        public override string Name
        {
            get
            {
                return StringTable.FunctionLibraryEditor_Name;
            }
        }

        public override string Extention
        {
            get
            {
                // The extension is used without a dot, so CreateDocument adds "." when building
                // file names and "*." when building search patterns.
                return "flb";
            }
        }

        public override BitmapImage EditorIcon
        {
            get
            {
                return Res.LoadBmpPackedImage(@"\FLEditor.ico", this.DocDirectory);
            }
        }

        public override string DocDirectory
        {
            get
            {
                return "FunctionLibrary";
            }
        }

        public override bool IncludeInLogicalTree
        {
            get
            {
                return true;
            }
        }

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get
            {
                return ELogicalTreeOrder.AfterWithScript;
            }
        }


        public override bool IncludeDocsInLogicalTree
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// CreateDocument create the document in the file system
        /// </summary>
        /// <param name="path">directory of the document</param>
        public override IDocument CreateDocument(string path)
        {
            try
            {
                IDocument oDoc = base.CreateDocument(path);

                // If the base factory returns null, the method falls through and returns null as
                // well.
                if (oDoc != null)
                {
                    // A document whose path already names an existing file, either as given or
                    // with the extension added, keeps its path and is not renamed.
                    if (System.IO.File.Exists(oDoc.Path))
                    {
                        return oDoc;
                    }

                    if (File.Exists(oDoc.Path + "." + Extention))
                    {
                        return oDoc;
                    }

                    IList<string> oListOpenedDocuments = base.OnGetOpenedDocuments();
                    var listOfDocuments = new List<string>();
                    string strDocPath;

                    // Collects the names of existing documents with this extension, so that a new
                    // name cannot clash with a document that is not yet open.
                    Paths.GetDocuments(Path, listOfDocuments, "*." + Extention);
                    // The two loops differ only in whether names of open documents also count as
                    // taken.
                    if (oListOpenedDocuments != null)
                    {
                        for (; ; )
                        {
                            // Builds a candidate from the editor name with spaces turned into
                            // underscores and diacritics removed, then the counter and the
                            // extension. For example, if the cleaned name were Function_Library
                            // and Function_Library1.flb existed, the counter would rise to 2 and
                            // Function_Library2.flb would be tried next.
                            strDocPath = path + Paths.RemoveDiacritics(Paths.getValidEditorName(Name).Replace(" ", "_")) + _unnamedIndex + "." + Extention;
                            if (File.Exists(strDocPath) ||
                                oListOpenedDocuments.Contains(Paths.GetNameFromPath(strDocPath)) ||
                                listOfDocuments.Contains(Paths.GetNameFromPath(strDocPath)))
                                ++_unnamedIndex;
                            else
                            {
                                oDoc.Path = strDocPath;
                                // Resetting the counter to 1 makes the next call start its search
                                // again from the lowest number.
                                _unnamedIndex = 1;
                                return oDoc;
                            }
                        }
                    }
                    else
                    {
                        for (; ; )
                        {
                            strDocPath = path + Paths.RemoveDiacritics(Paths.getValidEditorName(Name).Replace(" ", "_")) + _unnamedIndex + "." + Extention;
                            if (File.Exists(strDocPath) ||
                                listOfDocuments.Contains(Paths.GetNameFromPath(strDocPath)))
                                ++_unnamedIndex;
                            else
                            {
                                oDoc.Path = strDocPath;
                                _unnamedIndex = 1;
                                return oDoc;
                            }
                        }
                    }
                }

                return null;
            }
            catch (Exception)
            {
                // Any failure while naming the document is reported to the caller as null, not as
                // an exception.
                return null;
            }
        }

        public override System.Uri DocumentIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri(@"\FLib.ico", this.DocDirectory);
            }
        }

        public override System.Uri EditorIconUri
        {
            get
            {
                return Res.GetBmpPackedImageUri(@"\FLEditor.ico", this.DocDirectory);
            }
        }

        public override bool CheckVersion()
        {
            // Reads the file version of the assembly that contains this editor, not the
            // application's version.
            string assemblyVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;
            return ConfigSuite.Configuration.Version.CompareVersion(assemblyVersion) < 0;
        }

        /// <summary>
        /// Migration of old versions 
        /// </summary>
        public override void UpgradeVersion()
        {
            // The base migration runs before the library-specific step.
            base.UpgradeVersion();
            try
            {
                // Only projects whose configured version compares below 0.15 are migrated.
                if (ConfigSuite.Configuration.Version.CompareVersion("0.15") < 0)
                {
                    IList<IDocument> oDocuments = LoadAllDocuments();
                    if (oDocuments != null && oDocuments.Count > 0)
                    {
                        using (IEnumerator<IDocument> iter = oDocuments.GetEnumerator())
                        {
                            IDocument oItem = null;
                            string oldSource;
                            bool oldStatus;

                            while (iter.MoveNext())
                            {
                                oItem = iter.Current;

                                base.OnUpdateMigratingDocument(oItem.FullNameDocument);
                                FunctionLibraryDocument oFLib = oItem as FunctionLibraryDocument;

                                if (oFLib == null)
                                    continue;

                                // Libraries that already have source code are skipped; only those
                                // with no logical unit or empty source get recompiled.
                                if (oFLib.LogicalUnit != null && string.IsNullOrEmpty(oFLib.LogicalUnit.SourceCode) == false)
                                    continue;

                                // The error flag and source are saved first so that the document
                                // is written back only if compiling changes one of them.
                                oldStatus = oFLib.HasError;

                                if (oFLib.LogicalUnit != null)
                                    oldSource = oFLib.LogicalUnit.SourceCode;
                                else
                                    oldSource = "";

                                var oFactory = new LogicalLibraryFactory();
                                LogicalLibraryCompiler logicalLibraryCompiler = (LogicalLibraryCompiler)oFactory.CreateLogicalLibraryCompiler();

                                // Groups every loaded document that has the same name as this
                                // library; the first group is the set passed to Compile.
                                var oGroups = oDocuments.Where(oDoc => oDoc.Name.Equals(oFLib.Name)).GroupBy(oDoc => oDoc.Name, oDoc => oDoc).ToList();

                                // Log messages are cleared before each compile, so messages from
                                // one library do not carry over to the next.
                                LogMessages.Clear();

                                if (oGroups != null && oGroups.Count > 0)
                                {
                                    // The document is passed by ref, so Compile may replace oFLib
                                    // before the status and source checks below.
                                    Compile(ref oFLib, oGroups[0], false, logicalLibraryCompiler);

                                    if (oFLib.HasError != oldStatus)
                                        oFLib.Save();
                                    else if (oFLib.LogicalUnit != null && oldSource != oFLib.LogicalUnit.SourceCode)
                                        oFLib.Save();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Load all the function names in the project.
        /// </summary>
        /// <returns>Dictionary that contains a key as function library name and value as list of the function name</returns>
        public Dictionary<string, List<string>> LoadAllFunctions()
        {
            Dictionary<string, List<string>> oList = new Dictionary<string, List<string>>();

            var oDoc = LoadAllDocuments();
            // The foreach casts each loaded document to FunctionLibraryDocument.
            foreach (FunctionLibraryDocument oFLib in oDoc)
            {
                if (oFLib.HasError == false)
                {
                    List<string> names = new List<string>();
                    // Elements are loaded explicitly before FunctionLibraryElements is read.
                    oFLib.LoadFunctionLibraryElements();

                    foreach (var oItem in oFLib.FunctionLibraryElements)
                    {
                        names.Add(oItem.FunctionName);
                    }

                    // When two libraries share a name, the first one loaded keeps its list and
                    // later ones are ignored.
                    if (oList.ContainsKey(oFLib.Name) == false)
                        oList.Add(oFLib.Name, names);
                }
            }
            return oList;
        }

    }
}
