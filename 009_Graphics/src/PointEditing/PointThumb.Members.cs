namespace PointEditing
{
    /// <summary>
    /// PointThumb's members that its pieces use under their own names and declare nowhere, written from
    /// those uses.
    /// </summary>
    internal partial class PointThumb
    {
        // The vertical change of the drag in progress (scaled by the zoom), or of the shape's height
        // while its bounds are applied.
        private double verticalChange;
    }
}
