using System.Windows.Media;
using Graphics.Objects.Properties;

namespace App.Graphics.Thumbs
{
    /// <summary>
    /// DraggableThumb's members that its pieces use under their own names and declare nowhere, written
    /// from those uses; DragResizeThumb (App.Canvas) is the same thumb under other names.
    /// </summary>
    internal partial class DraggableThumb
    {
        // The object's location while a point is dragged (the point's child thumbs keep their object's).
        private object targetLocation;

        // The object's translation as the drag started (a clone of translateTransform).
        private TranslateTransform startTranslateTransform;

        // A saved property container released with the thumb.
        private object savedPropertyContainer;
    }
}
