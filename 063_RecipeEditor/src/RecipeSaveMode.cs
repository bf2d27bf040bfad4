namespace RecipeEditor
{
    /// <summary>
    /// The format a recipe's values are written in (RecipeDocument.SaveRecipe) and read from
    /// (LoadRecipe): File is the recipe's own text file (.rpf), XML the serialized Recipe (.xml).
    /// Its values are the view's save-mode combo box indexes (SaveModeConverter) and the save mode
    /// number of RecipeUtil.CreateRecipe (0 gives .rpf).
    /// </summary>
    public enum RecipeSaveMode
    {
        File = 0,
        XML = 1,
    }
}
