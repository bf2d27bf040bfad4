namespace RecipeEditor.Objects.Properties
{
    public partial class AnchorItem
    {
        /// <summary>Gives the anchor's index text within its smart item (SmartItem.GetAnchorItemIndex).</summary>
        public delegate string GetItemIndexHandler(AnchorItem item);
    }
}
