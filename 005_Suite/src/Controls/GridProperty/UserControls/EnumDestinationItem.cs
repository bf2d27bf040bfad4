namespace Suite.Controls.GridProperty.UserControls
{
    /// <summary>
    /// Where the configuration lists move their selected entry: one place up or down (written from its
    /// callers, which name the two directions Up/Down, Anterior/Posterior and Previous/Next).
    /// </summary>
    public enum EnumDestinationItem
    {
        Up,
        Down,
        Anterior = Up,
        Posterior = Down,
        Previous = Up,
        Next = Down
    }
}
