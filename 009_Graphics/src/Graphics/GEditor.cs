using System;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Editors;

namespace Graphics
{
    /// <summary>
    /// The editor of the screens (".gra" files in the project's Graphics folder) and, made with
    /// isUserObject, of the user objects (the same files in its Templates folder). Declared nowhere in
    /// the first commit; written from its callers: the studio registers it (005 Main.InitializeProject.cs AddEditor), the
    /// screens, the tab and group screen objects and the studio's dialogs open documents through its
    /// CreateDocument, object keys use its Extention, and the expressions ask whether screens are being
    /// migrated or exported to the web.
    /// </summary>
    public class GEditor : AbstractEditor
    {
        private readonly bool isUserObject;

        /// <summary>
        /// Raised while saved screens are brought to the present version: expressions are not compiled
        /// then.
        /// </summary>
        public static bool IsMigrating { get; set; }

        /// <summary>
        /// Raised while a screen is exported to the web (GDocument's HTML export).
        /// </summary>
        public static bool IsGeneratingHTML { get; set; }

        public GEditor()
            : this(false)
        {
        }

        public GEditor(bool isUserObject)
            : base(new GraphicsEditors.GraphicsDocumentFactory(isUserObject), new GraphicsEditors.GraphicsViewFactory())
        {
            this.isUserObject = isUserObject;
        }

        /// <summary>
        /// True for the editor of the user objects.
        /// </summary>
        public bool IsUserObject
        {
            get { return isUserObject; }
        }

        // No icon file of the screens is in the sources.
        public override BitmapImage DocumentIcon
        {
            get { return null; }
        }

        public override Uri DocumentIconUri
        {
            get { return null; }
        }

        public override string Name
        {
            get { return StringTable.Editor_Graphics; }
        }

        // Screens are ".gra" files; user objects ".tplt" files (GUserObject, GDocument's template lists).
        public override string Extention
        {
            get { return isUserObject ? "tplt" : "gra"; }
        }

        public override string DocDirectory
        {
            get { return isUserObject ? "Templates" : "Graphics"; }
        }
    }
}
