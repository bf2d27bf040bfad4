using System.Windows.Controls;

namespace Graphics
{
    /// <summary>
    /// GView members the core slice calls (thumbs, mementos, the script undo steps) and no piece declares,
    /// written from those callers.
    /// </summary>
    public partial class GView
    {
        /// <summary>
        /// The canvas the screen's objects stand on; the thumbs and mementos reach it through the view
        /// (Children, Cursor, mouse capture, positions).
        /// </summary>
        internal Canvas topCanvas;

        /// <summary>
        /// The script editor of the screen shown beside the designer (ScriptViewUpdate, the event code
        /// undo steps); null until the view opens one and again after it is released.
        /// </summary>
        public ScriptObject ScriptView { get; set; }

        /// <summary>
        /// The step, in view units, of one automatic scroll while an object is dragged or resized past an
        /// edge of the view (GView.8, CenterThumb).
        /// </summary>
        public double ScrollMovementLimit { get; set; } = 10d;

        /// <summary>
        /// The factor applied to ScrollMovementLimit by those automatic scrolls.
        /// </summary>
        public double ResizeMultiplier { get; set; } = 1d;
    }
}
