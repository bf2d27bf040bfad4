using System;
using System.Windows.Media.Imaging;
using ConfigSuite.Internationalization;
using Editors;
using Kernel.Helpers;
using WPFHelpers;

namespace RecipeEditor
{
    /// <summary>
    /// The studio's recipe editor: recipe documents (.rcp) in the project's Recipe folder, shown in a
    /// RecipeDock. The studio adds it (005 Main.InitializeProject.cs); RecipeUtil creates its own to find and
    /// open recipes at run time.
    /// </summary>
    public class RecipeEditor : AbstractEditor
    {
        public RecipeEditor()
            : base(new RecipeDocumentFactory(), new RecipeViewFactory())
        {
        }

        public override BitmapImage DocumentIcon
        {
            get { return Res.LoadBmpPackedImage(@"\Icons\Recipe.ico", @"RecipeEditor"); }
        }

        public override Uri DocumentIconUri
        {
            get { return Res.GetBmpPackedImageUri(@"\Icons\Recipe.ico", @"RecipeEditor"); }
        }

        public override BitmapImage EditorIcon
        {
            get { return DocumentIcon; }
        }

        public override Uri EditorIconUri
        {
            get { return DocumentIconUri; }
        }

        public override string Name
        {
            get { return StringTable.DisplayName_RecipeDocument; }
        }

        public override string Extention
        {
            get { return "rcp"; }
        }

        public override string DocDirectory
        {
            get { return Paths.DOC_DIRECTORY_RECIPE; }
        }

        public override bool IncludeInLogicalTree
        {
            get { return true; }
        }

        public override bool IncludeDocsInLogicalTree
        {
            get { return true; }
        }
    }

    /// <summary>The recipe editor's documents.</summary>
    public class RecipeDocumentFactory : IDocumentFactory
    {
        public IDocument Create()
        {
            return new RecipeDocument();
        }

        public Type DocumentType
        {
            get { return typeof(RecipeDocument); }
        }
    }
}
