namespace App.Canvas
{
    /// <summary>
    /// A step the thumb's timer runs on the thumb's dispatcher (the scroll while a point is dragged past
    /// the view's edge).
    /// </summary>
    internal delegate void ResetHandler();

    /// <summary>
    /// DragResizeThumb's members that its pieces use and declare nowhere, written from those uses.
    /// </summary>
    internal partial class DragResizeThumb
    {
        // The point being dragged.
        private object draggedPoint;
    }
}
