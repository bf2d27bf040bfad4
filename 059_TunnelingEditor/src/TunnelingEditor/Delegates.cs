namespace TunnelingEditor
{
    /// <summary>
    /// Asks whether an item may take a new direction (TunItem.OnCanConfigureDirection; the view
    /// answers false when the item would repeat another one).
    /// </summary>
    public delegate bool CanConfigureDirectionHandler(TunItem item, TunDirection newDirection);
}
