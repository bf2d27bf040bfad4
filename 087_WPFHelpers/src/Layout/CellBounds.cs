namespace Layout
{
    /// <summary>
    /// One edge (start or end) of a LayoutData.GridCell; the cell holds it, nothing reads into it.
    /// </summary>
    internal struct CellBounds
    {
    }
}
