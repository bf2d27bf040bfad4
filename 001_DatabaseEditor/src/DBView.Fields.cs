using System.Collections;

namespace DatabaseEditor
{
    public partial class DBView
    {
        /// <summary>
        /// Raised when the view is clicked, so its dock shows the document's properties.
        /// </summary>
        public delegate void SelectDocPropertiesHandler();
    }
}
