/*
 * Builds function library documents by reflecting over this editor's own assembly. Each exported
 * type marked with BriteDexAttribute becomes one document, and each of its public static methods
 * marked with DrasaLin becomes one element whose signature and code text come from that attribute.
 * The editor scans the assembly once and keeps the document list and the path list in static
 * fields, so every later call returns those same lists. CreateDocument goes the other way, from a
 * file path back to a type in ZentaDex.Libs. Users cannot create, delete, rename or save-as these
 * documents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;
using ConfigSuite;
using ConfigSuite.Internationalization;
using ConfigSuite.ProjectSettings;
using Editors;
using Kernel;
using Kernel.Helpers;
using Kernel.Messages;
using Kernel.Tag;
using ZentaDex.Libs;
using WPFHelpers;

namespace ZentaDex
{
    /// <summary>
    /// Create returns an empty document, while CreateDocFromClass fills one from a type; the editor
    /// casts its factory back to this class to reach CreateDocFromClass.
    /// </summary>
    public class PHIFunctionLibraryDocumentFactory : IDocumentFactory
    {
        #region IDocumentFactory Members

        IDocument IDocumentFactory.Create()
        {
            return new PHIFunctionLibraryDocument();
        }

        public Type DocumentType
        {
            get { return typeof (PHIFunctionLibraryDocument); }
        }

        #endregion

        /// <summary>
        /// Returns null only when GetMethods yields nothing at all. A type that has methods but
        /// none that qualify gives an empty document, not null.
        /// </summary>
        public PHIFunctionLibraryDocument CreateDocFromClass(Type tClass)
        {
            var lDocument = new PHIFunctionLibraryDocument();
            var methodInfos = tClass.GetMethods();
            if (methodInfos == null || methodInfos.Length == 0)
                return null;
            for (var i = 0; i < methodInfos.Length; i++)
            {
                var methodInfo = methodInfos[i];
                if(!methodInfo.IsPublic)
                    continue;
                // Instance methods are skipped, so only static methods can become elements.
                if (!methodInfo.IsStatic)
                    continue;
                // Only methods marked with DrasaLin are listed; the first attribute
                // found supplies both the shown signature and the description.
                var attributes = methodInfo.GetCustomAttributes(typeof (DrasaLin), false);
                if (attributes.Length == 0)
                    continue;
                // When the project setting UseNumericDll is off, methods whose attribute has
                // IsDotNumerics set are left out, so the element list depends on project settings
                // at load time.
                if( !ProjectSettingsHandler.UseNumericDll )
                    if( ((DrasaLin)attributes[0]).IsDotNumerics )
                        continue;
                // The signature shown is the attribute's MethodName, not one reflected from the
                // method. The code text wraps the attribute's Comments in a region, so Comments
                // "adds two" gives "#region\nadds two\n#endregion\n".
                var lLibraryElement = new PHIFunctionLibraryElement
                                          {
                                              Signature = ((DrasaLin)attributes[0]).MethodName,
                                              Code = "#region\n"
                                          };
                lLibraryElement.Code += ((DrasaLin)attributes[0]).Comments;
                lLibraryElement.Code += "\n#endregion\n";
                lDocument.FunctionLibraryElements.Add(lLibraryElement);
                
            }
            return lDocument;
        }

        /// <summary>
        /// Builds a signature from reflection using short type names and commas without spaces, so
        /// a method Add(double a, double b) returning double gives "Double Add(Double a,Double b)".
        /// </summary>
        private string PrepareMethodSignature(MethodInfo mi)
        {
            var sParameters = mi.GetParameters().Select(p => string.Format("{0} {1}", p.ParameterType.Name, p.Name)).ToArray();
            return string.Format("{0} {1}({2})", mi.ReturnType.Name, mi.Name, string.Join(",", sParameters));
        }
    }

    /// <summary>
    /// Editor for the so called PHI Function Libraries
    /// The library files are normal C# classes with static methods
    /// Every static method with the attribute (DrasaLin)
    /// will appear as a function code block in the corresponding library file
    /// </summary>
    public class PHIFunctionLibraryEditor : AbstractEditor
    {
        /// <summary>
        /// The factory passed here must be a PHIFunctionLibraryDocumentFactory, because
        /// LoadAllDocuments and CreateDocument cast m_docFactory to that type.
        /// </summary>
        public PHIFunctionLibraryEditor()
            : base(new PHIFunctionLibraryDocumentFactory(), new PhiDockViews.PhiDockViewFactory())
        {
        }

        #region private static List<IDocument> m_lDocs;

        /// <summary>
        /// Shared by all editor instances. It is filled by the first LoadAllDocuments call and is
        /// never reset here, so types added afterwards would not appear.
        /// </summary>
        private static List<IDocument> m_lDocs;

        #endregion

        #region private static List<string> m_lsPaths;

        /// <summary>
        /// Path cache for GetAllDocuments, filled on first call and kept for the process like
        /// m_lDocs.
        /// </summary>
        private static List<string> m_lsPaths;

        #endregion

        #region public override BitmapImage DocumentIcon

        public override BitmapImage DocumentIcon
        {
            get { return Res.LoadBmpPackedImage("\\Icons\\PHIFLib.ico", "Suite"); }
        }

        #endregion

        #region public override string Name

        public override string Name
        {
            get { return StringTable.PHIFunctionLibraryEditor_Name; }
        }

        #endregion

        #region public override string Extention

        /// <summary>
        /// Used to form document paths as "&lt;TypeName&gt;.plb" under the editor's Path.
        /// </summary>
        public override string Extention
        {
            get { return "plb"; }
        }

        #endregion

        #region public override BitmapImage EditorIcon

        public override BitmapImage EditorIcon
        {
            get { return Res.LoadBmpPackedImage("\\Icons\\PHIFLEditor.ico", "Suite"); }
        }

        #endregion

        #region public override string DocDirectory

        public override string DocDirectory
        {
            get { return "PHIFunctionLibrary"; }
        }

        #endregion

        #region public override bool IncludeInLogicalTree

        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        #endregion

        #region public override ELogicalTreeOrder getLogicalTreeOrder

        public override ELogicalTreeOrder getLogicalTreeOrder
        {
            get { return ELogicalTreeOrder.FirstAfterTagEditor; }
        }

        #endregion

        #region public override bool IncludeDocsInLogicalTree

        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }

        #endregion

        #region public override Uri DocumentIconUri

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri("\\Icons\\PHIFLib.ico", "Suite"); }
        }

        #endregion

        #region public override Uri EditorIconUri

        public override Uri EditorIconUri
        {
            get { return Res.GetBmpPackedImageUri("\\Icons\\PHIFLEditor.ico", "Suite"); }
        }

        #endregion

        #region public override IList<IDocument> LoadAllDocuments()

        /// <summary>
        /// The first call scans the assembly and later calls return the cached list. Because the
        /// list is static, the Editor set on each document is the instance that made the first
        /// call.
        /// </summary>
        public override IList<IDocument> LoadAllDocuments()
        {
            if (m_lDocs != null)
                return m_lDocs;
            m_lDocs = new List<IDocument>();
            // Every exported type marked with BriteDexAttribute becomes one read-only
            // document named "<TypeName>.plb" under this editor's path.
            var exportedTypes = GetType().Assembly.GetExportedTypes();
            foreach (var type in exportedTypes)
            {
                var attrib = type.GetCustomAttributes(typeof (BriteDexAttribute), false);
                if (attrib != null && attrib.Length > 0)
                {
                    var lDoc = ((PHIFunctionLibraryDocumentFactory) m_docFactory).CreateDocFromClass(type);
                    lDoc.Editor = this;
                    // The path is built from the type name, which is what CreateDocument later
                    // reads back from the path to find the type again.
                    lDoc.Path = Paths.FormPath(Path, string.Format("{0}.{1}", type.Name, Extention));
                    m_lDocs.Add(lDoc);
                }
            }
            return m_lDocs;
        }

        #endregion

        #region public override IDocument CreateDocument(string path)

        public override IDocument CreateDocument(string path)
        {
            // Both strings are upper-cased, so the path must contain the editor's Path regardless
            // of case. Any other path yields null instead of a document.
            if (path.ToUpper().Contains(Path.ToUpper()))
            {
                // The file name maps to a type in the ZentaDex.Libs namespace, looked up
                // without regard to case and without throwing. An unknown name returns null.
                var type = GetType().Assembly.GetType(string.Format("ZentaDex.Libs.{0}", Paths.GetNameFromPath(path)), false, true);
                if (type == null)
                    return null;
                var lDoc = ((PHIFunctionLibraryDocumentFactory) m_docFactory).CreateDocFromClass(type);
                // This path is the one the caller gave, not one rebuilt from the type name, so it
                // keeps the caller's casing.
                lDoc.Path = path;
                lDoc.Editor = this;
                return lDoc;
            }
            return null;
        }

        #endregion

        #region public override bool CanCreateDocument

        /// <summary>
        /// The Editor does not support creation of documents by the user
        /// </summary>
        public override bool CanCreateDocument
        {
            get { return false; }
        }

        #endregion

        #region public override bool CanDeleteDocument

        /// <summary>
        /// The Editor does not support deletion of documents by the user
        /// </summary>
        public override bool CanDeleteDocument
        {
            get { return false; }
        }

        #endregion

        #region public override bool CanRenameDocument

        /// <summary>
        /// The Editor does not support renaming of documents by the user
        /// </summary>
        public override bool CanRenameDocument
        {
            get { return false; }
        }

        #endregion

        #region public override bool CanCreateFolderDoc

        /// <summary>
        /// The Editor does not support creation of folders by the user
        /// </summary>
        public override bool CanCreateFolderDoc
        {
            get { return false; }
        }

        #endregion

        #region public override bool CanSaveAsDocument

        /// <summary>
        /// The Editor does not support 'SaveAs'
        /// </summary>
        public override bool CanSaveAsDocument
        {
            get { return false; }
        }

        #endregion

        #region public override IList<string> GetAllDocuments()

        /// <summary>
        /// Uses the same BriteDexAttribute filter as LoadAllDocuments but only forms paths, without
        /// building documents or reading method attributes. It has its own separate cache.
        /// </summary>
        public override IList<string> GetAllDocuments()
        {
            if (m_lsPaths != null)
                return m_lsPaths;
            m_lsPaths = new List<string>();
            var exportedTypes = GetType().Assembly.GetExportedTypes();
            foreach (var type in exportedTypes)
            {
                var attrib = type.GetCustomAttributes(typeof (BriteDexAttribute), false);
                if (attrib != null && attrib.Length > 0)
                    m_lsPaths.Add(Paths.FormPath(Path, string.Format("{0}.{1}", type.Name, Extention)));
            }
            return m_lsPaths;
        }

        #endregion
    }

    /// <summary>
    /// One function entry in a library document. It holds a signature and code text and hands both
    /// to an editor reference.
    /// </summary>
    public class PHIFunctionLibraryElement : IReferencedObject
    {
        #region private fields

        private string m_sSignature;
        private string m_sCode;

        #endregion

        #region public const string m_sDefaultCode

        /// <summary>
        /// Fallback text returned by Code whenever no code has been stored.
        /// </summary>
        public const string m_sDefaultCode = "//JallaTra";

        #endregion

        #region public string m_sComentarios

        /// <summary>
        /// E: Added field for comments
        /// </summary>
        public string m_sComentarios;

        #endregion

        #region public PHIFunctionLibraryElement():base() { }

        /// <summary>
        /// Both fields stay null until set, so a new element reads back a null Signature and the
        /// default Code.
        /// </summary>
        public PHIFunctionLibraryElement() : base() { }

        #endregion

        #region public string Signature { get; set; }

        public string Signature
        {
            get { return m_sSignature; }
            set
            {
                m_sSignature = value;
            }
        }

        #endregion

        #region public string Code { get; set; }

        public string Code
        {
            // Null or empty stored code reads back as m_sDefaultCode; setting Code to "" and
            // reading it gives the default. Elements built by CreateDocFromClass always have
            // non-empty code, so the fallback only applies to elements made elsewhere.
            get { return string.IsNullOrEmpty(m_sCode) ? m_sDefaultCode : m_sCode; }
            set
            {
                m_sCode = value;
            }
        }

        #endregion

        #region public EditorReference GetEditorReference()

        /// <summary>
        /// Builds a new reference on each call from the current Signature and Code, so an element
        /// with no stored code passes the default code text.
        /// </summary>
        public EditorReference GetEditorReference()
        {
            return new PHILibraryEditorReference(Signature,Code);
        }

        #endregion
    }
}
