namespace RecipeEditor
{
    /// <summary>
    /// Raised with the name of a dynamic vector whose members a recipe changed, for the multi-tag
    /// viewers that show it (RecipeDocument.UpdateMTVDynamicEvent).
    /// </summary>
    public delegate void UpdateMTVDynamicHandler(string tagName);

    public partial class RecipeDocument
    {
        /// <summary>Asks the views to fill themselves from the document (RegisterFillViewEvent).</summary>
        public delegate void FillView(RecipeDocument document);

        /// <summary>
        /// What the property window shows for a recipe (TypeIndex): the document's properties for
        /// a recipe of tags (0), the smart configuration for a recipe over a text file (1).
        /// </summary>
        public enum TypeRecipe
        {
            DocProperties = 0,
            Recipe = 1,
        }
    }
}
