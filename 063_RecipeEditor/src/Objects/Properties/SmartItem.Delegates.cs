using System.Windows.Media;

namespace RecipeEditor.Objects.Properties
{
    public partial class SmartItem
    {
        /// <summary>
        /// Tells the view to colour (or, with a null brush, clear) the item's text, or one of its
        /// anchors when one is given.
        /// </summary>
        public delegate void BrushEditor(SmartItem item, Brush brush, AnchorItem anchor = null);

        /// <summary>Gives the item's position in its configuration (SmartConfig.GetItemIndex).</summary>
        public delegate int GetItemIndexHandler(SmartItem item);
    }
}
