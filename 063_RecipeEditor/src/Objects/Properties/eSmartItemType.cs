namespace RecipeEditor.Objects.Properties
{
    /// <summary>
    /// What a smart item (SmartItem.TypeIndex) takes from the text: one token, a run of columns on
    /// its line, a run of lines in its column, or an area of columns by lines (RecipeDocument.SelectText,
    /// SetTAnchorv2).
    /// </summary>
    public enum eSmartItemType
    {
        Token = 0,
        Columns = 1,
        Lines = 2,
        Area = 3,
    }
}
