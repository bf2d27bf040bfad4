namespace TunnelingEditor
{
    /// <summary>
    /// Members of the item the view calls and no piece declares.
    /// </summary>
    public partial class TunItem
    {
        /// <summary>
        /// The text of the item's left side, the source of its left expression (a pasted row is
        /// refused when its first field is the left side of an item already there).
        /// </summary>
        public string Script
        {
            get { return TagLeft; }
        }

        /// <summary>
        /// True when other is another row (its ItemRow differs) that links the same left tag, in
        /// the same direction, to the same right tag: the view's check of a repeated link.
        /// </summary>
        public bool Compare(TunItem other)
        {
            if (other == null || other.ItemRow == ItemRow)
            {
                return false;
            }
            return CompareTo(other) == 0;
        }
    }
}
