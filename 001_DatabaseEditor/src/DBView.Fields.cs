using System.Collections;

namespace DatabaseEditor
{
    public partial class DBView
    {
        /// <summary>
        /// Raised when the view is clicked, so its dock shows the document's properties.
        /// </summary>
        public delegate void SelectDocPropertiesHandler();

        /// <summary>
        /// The undo history's list of undoable controls and objects (UndoableControls), under the
        /// name the mementos' indexes are taken with.
        /// </summary>
        private ref ArrayList iLoUBsynQHr => ref UndoableControls;
    }
}
