namespace TunnelingEditor
{
    /// <summary>
    /// The way a tunneling item copies its value: from the left tag to the right one ("->"), from
    /// the right to the left ("<-"), both ways ("<->"), or not at all. The first three are the
    /// items of the view's direction combo box in this order (TunItemDirectionConverter and the
    /// paste give the value as the index); None selects no item.
    /// </summary>
    public enum TunDirection
    {
        None = -1,
        FromTo = 0,
        ToFrom = 1,
        Both = 2
    }
}
